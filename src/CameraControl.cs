/*
 * Makes the camera follow a target vertically with a dead band and gives the background and both
 * side walls a parallax effect. The parallax comes from growing the tiled height of their sprites
 * and from sliding them sideways with the target's x. Awake caches the child transforms, their
 * start x positions and renderers. It also exposes the transform, clips and AudioSource through
 * static fields, so other scripts can call PlaySound without a reference. Motion runs from
 * FixedUpdate only after other code assigns the static target.
 */
using UnityEngine;

public enum SOUND { FISH_COLLECT = 0, COIN_COLLECT = 1 }

public class CameraControl : MonoBehaviour
{
    public bool ShowGizmos = false;
    private Transform Background;
    private Transform LeftWall;
    private Transform RightWall;

    public static Transform transform; //is equal to its own transform, but static for easier access

    //SpriteRenderers
    private SpriteRenderer BackgroundRenderer;
    private SpriteRenderer LeftWallRenderer;
    private SpriteRenderer RightWallRenderer;

    //initial background height
    private float initialBgHeight;
    //initial dynamic background position
    private float initialBackgroundXposition;
    //initial foreground left position
    private float initialLeftWallXposition;
    //initial foreground right position
    private float initialRightWallXposition;

    //Camera Control Sounds
    public static AudioClip[] SFX;
    public AudioClip[] clips;
    //sound that is currently playing, if any
    public static int currentPlayingNumber;

    //camera background to left wall paralax speed
    public float FrontParallaxSpeed = 0;
    //camera background to back paralax speed
    public float BackParallaxSpeed = 0;

    /// <summary>
    /// Horizontal travel of the walls (Front) and the background (Back) once the target's x reaches
    /// MaxBlobXoffset.
    /// </summary>
    public float MaxFrontXoffset = 0;
    public float MaxBackXoffset = 0;

    /// <summary>
    /// Extra height above the initial background height at which the tiled size wraps around;
    /// SetBackground replaces both values from the kit.
    /// </summary>
    public float ySizeTileOffsetBack = 0;
    public float ySizeTileOffsetFront = 0;

    //the max x value that the player can be at, from which the camera repositions the sprites
    private const float MaxBlobXoffset = 2.5f;

    public static AudioSource soundSource;
    public static float DefaultSoundVolume = 0;

    /// <summary>
    /// The camera stays still while the target is no more than UpperOffset above and no more than
    /// LowerOffset below the camera's y.
    /// </summary>
    public float UpperOffset = 1.9f;
    public float LowerOffset = 5f;

    /// <summary>
    /// While this is null, FixedUpdate does nothing; Awake clears it, so other code must assign it.
    /// </summary>
    public static Transform target = null;


    void Awake()
    {
        transform = base.transform;

        Background = transform.Find("Background");
        LeftWall = transform.Find("LeftWall");
        RightWall = transform.Find("RightWall");

        initialBackgroundXposition = Background.position.x;
        initialLeftWallXposition = LeftWall.position.x;
        initialRightWallXposition = RightWall.position.x;

        BackgroundRenderer = Background.GetComponent<SpriteRenderer>();
        LeftWallRenderer = LeftWall.GetComponent<SpriteRenderer>();
        RightWallRenderer = RightWall.GetComponent<SpriteRenderer>();

        target = null;


        //Sound
        SFX = clips;
        soundSource = GetComponent<AudioSource>();
        DefaultSoundVolume = soundSource.volume;

        initialBgHeight = BackgroundRenderer.size.y;
    }

    void FixedUpdate()
    {
        if (target)
        {
            CameraParallax();
        }
    }

    /// <summary>
    /// Each physics step eases the camera an eighth of the way toward the band edge and adds the
    /// distance actually moved to the sprite heights. Example: camera at 0, target at 10 and
    /// UpperOffset 1.9 give a goal of 8.1, so the camera moves 1.0125. With BackParallaxSpeed 0.5,
    /// the background height then grows by 0.125 × 1.0125 × 0.5 ≈ 0.063.
    /// </summary>
    void CameraParallax()
    {
        if (target.position.y > transform.position.y + UpperOffset)
        {
            float initialCamY = transform.position.y;
            transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, target.position.y - UpperOffset, transform.position.z), 0.125f);

            float camDeltay = transform.position.y - initialCamY;

            Vector2 initialSize = BackgroundRenderer.size;

            initialSize.y = Mathf.Lerp(initialSize.y, initialSize.y + camDeltay * BackParallaxSpeed, 0.125f);

            // Past the initial height plus the tile offset, the height wraps back to the start, so
            // the tiling can loop while the camera climbs.
            if (initialSize.y > initialBgHeight + ySizeTileOffsetBack)
            {
                initialSize = new Vector2(initialSize.x, initialBgHeight);
            }

            BackgroundRenderer.size = initialSize;

            Vector2 initialSizef = LeftWallRenderer.size;

            initialSizef.y = Mathf.Lerp(initialSizef.y, initialSizef.y + camDeltay * FrontParallaxSpeed, 0.125f);

            if (initialSizef.y > initialBgHeight + ySizeTileOffsetFront)
            {
                initialSizef = new Vector2(initialSizef.x, initialBgHeight);
            }

            LeftWallRenderer.size = RightWallRenderer.size = initialSizef;
        }
        

        else if (target.position.y < transform.position.y - LowerOffset)
        {
            // Mirrors the upward case; here camDeltay is negative, so the heights shrink.
            float initialCamY = transform.position.y;
            transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, target.position.y + LowerOffset, transform.position.z), 0.125f);

            float camDeltay = transform.position.y - initialCamY;

            Vector2 initialSize = BackgroundRenderer.size;

            initialSize.y = Mathf.Lerp(initialSize.y, initialSize.y + camDeltay * BackParallaxSpeed, 0.125f);

            // Below the initial height, the height jumps to the top of the wrap range, the reverse
            // of the upward wrap.
            if (initialSize.y < initialBgHeight)
            {
                initialSize = new Vector2(initialSize.x, initialBgHeight + ySizeTileOffsetBack);
            }

            BackgroundRenderer.size = initialSize;

            Vector2 initialSizef = LeftWallRenderer.size;

            initialSizef.y = Mathf.Lerp(initialSizef.y, initialSizef.y + camDeltay * FrontParallaxSpeed, 0.125f);

            if (initialSizef.y < initialBgHeight)
            {
                initialSizef = new Vector2(initialSizef.x, initialBgHeight + ySizeTileOffsetFront);
            }

            LeftWallRenderer.size = RightWallRenderer.size = initialSizef;
        }


        // Horizontal parallax runs on every step, even inside the vertical band. The ratio is 1 at
        // x = 2.5 and is not clamped. For example, x = 1.25 gives 0.5, which aims the background
        // at its start x plus half of MaxBackXoffset.
        float normalizedXoffset = target.position.x;

        float normalization = normalizedXoffset / MaxBlobXoffset;



        Background.position = Vector3.Lerp(Background.position, new Vector3(initialBackgroundXposition + normalization * MaxBackXoffset, Background.position.y, Background.position.z), 0.125f);
        LeftWall.position = Vector3.Lerp(LeftWall.position, new Vector3(initialLeftWallXposition + normalization * MaxFrontXoffset, LeftWall.position.y, LeftWall.position.z), 0.125f);
        RightWall.position = Vector3.Lerp(RightWall.position, new Vector3(initialRightWallXposition + normalization * MaxFrontXoffset, RightWall.position.y, RightWall.position.z), 0.125f);
    }

    /// <summary>
    /// A FISH_COLLECT request is dropped while the source is still playing an earlier fish sound,
    /// so fish sounds don't stack. Other sounds are layered over it through PlayOneShot. The pitch
    /// stays set on the shared source until the next call.
    /// </summary>
    public static void PlaySound(int soundNumber, float pitch = 1)
    {
        if (soundNumber == ((int)SOUND.FISH_COLLECT))
        {
            if (currentPlayingNumber == ((int)SOUND.FISH_COLLECT) && soundSource.isPlaying)
            {
                return;
            }
        }

        if (soundSource == null)
        {
            return;
        }

        currentPlayingNumber = soundNumber;
        soundSource.pitch = pitch;
        soundSource.PlayOneShot(SFX[soundNumber]);
    }

    /// <summary>
    /// Uses the kit's wall width but keeps the current wall height, and updates the wrap limits
    /// that CameraParallax checks.
    /// </summary>
    public void SetBackground(EnvironmentKit kit)
    {
        BackgroundRenderer.sprite = kit.background;
        
        {
            LeftWallRenderer.size = RightWallRenderer.size = new Vector2(kit.foreGroundSizeX, RightWallRenderer.size.y);
            LeftWallRenderer.sprite = RightWallRenderer.sprite = kit.foreground == null ? null : kit.foreground;
        }

        ySizeTileOffsetFront = kit.sizeTileOffsetFront;

        ySizeTileOffsetBack = kit.sizeTileOffsetBack;
    }

    /// <summary>
    /// White marks the follow band, magenta the background's horizontal range and yellow each
    /// wall's range. It reads base.transform and Find, so it doesn't depend on fields filled in
    /// Awake.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (ShowGizmos)
        {
            Gizmos.color = Color.white;

            Vector2 lowOff = base.transform.position + new Vector3(0, -LowerOffset);
            Vector2 hiOff = base.transform.position + new Vector3(0, UpperOffset);

            Gizmos.DrawLine(hiOff + new Vector2(-3, 0), hiOff + new Vector2(3, 0));
            Gizmos.DrawLine(lowOff + new Vector2(-3, 0), lowOff + new Vector2(3, 0));

            Gizmos.color = Color.magenta;

            Gizmos.DrawLine(base.transform.position + new Vector3(MaxBackXoffset, 5), base.transform.position + new Vector3(MaxBackXoffset, -5));
            Gizmos.DrawLine(base.transform.position + new Vector3(-MaxBackXoffset, 5), base.transform.position + new Vector3(-MaxBackXoffset, -5));
            Gizmos.color = Color.yellow;

            Gizmos.DrawLine(base.transform.Find("RightWall").position + new Vector3(MaxFrontXoffset, 5), base.transform.Find("RightWall").position + new Vector3(MaxFrontXoffset, -5));
            Gizmos.DrawLine(base.transform.Find("RightWall").position + new Vector3(-MaxFrontXoffset, 5), base.transform.Find("RightWall").position + new Vector3(-MaxFrontXoffset, -5));
            Gizmos.DrawLine(base.transform.Find("LeftWall").position + new Vector3(MaxFrontXoffset, 5), base.transform.Find("LeftWall").position + new Vector3(MaxFrontXoffset, -5));
            Gizmos.DrawLine(base.transform.Find("LeftWall").position + new Vector3(-MaxFrontXoffset, 5), base.transform.Find("LeftWall").position + new Vector3(-MaxFrontXoffset, -5));
        }

    }
}
