/*
 * Gives a level platform one of six behaviours chosen by platformType. SetPlatformBehaviour copies
 * settings from a given CustomPlatform, records the rest position and adds the matching
 * decoration. After that, the trigger callbacks react to the blob, and Update drives moving,
 * falling or healing only while enableUpdate is set. Moving platforms update from setup; falling
 * and healing ones start only after contact, and healing stops when the blob leaves. Contact is
 * ignored while a rocket is running, but leaving is still handled.
 */
using System.Linq;
using UnityEngine;

public enum PlatformType { moving, falling, stick, ice, bounce, regenerateHp }

public class CustomPlatform : MonoBehaviour
{
    public CustomPlatformClass customPlatformProps;
    /// <summary>
    /// For moving platforms this is the swing amplitude: the platform moves between
    /// originalPosition minus and plus this vector.
    /// </summary>
    public Vector2 positionOffset = Vector2.one;
    public PlatformType platformType;
    public float speed = 1;
    /// <summary>
    /// For moving platforms this is a phase shift in radians; for falling ones it is the hold time
    /// before the drop, negated during setup.
    /// </summary>
    public float delay;
    Vector2 originalPosition;

    bool enableUpdate;
    BlobBehaviour blob;
    Collider2D collider;
    SpriteRenderer objectSprite;
    /// <summary>
    /// Set after the first contact, so Breaks and StickyPlatforms are counted once per platform.
    /// </summary>
    bool triggered;

    void Update()
    {
        if (!enableUpdate)
            return;

        switch (platformType)
        {
            case PlatformType.falling:
                Falling();
                break;
            case PlatformType.moving:
                Move(positionOffset);
                break;
            case PlatformType.regenerateHp:
                RegenerateHP();
                break;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Blob"))
        {
            // blob is stored before the rocket check, so later Update calls and exits use the
            // current blob.
            blob = other.GetComponent<BlobBehaviour>();
            if (GameManager.Instance.bonusManager.CheckRocketActive())
            {
                return;
            }
            switch (platformType)
            {
                case PlatformType.falling:
                    enableUpdate = true;
                    if (!triggered)
                        PerTryInfo.Breaks++;
                    // The destroy time uses the current delay, which starts negative, e.g. a
                    // configured delay of 2 gives -2 + 5 = 3 seconds. Each new contact schedules
                    // another destroy.
                    Destroy(gameObject, delay + 5);
                    break;
                case PlatformType.moving:
                    // Only a platform tilted less than 35 degrees either way carries the blob as a
                    // child.
                    if (transform.localEulerAngles.z < 35 || transform.localEulerAngles.z > 325)
                    {
                        blob.transform.SetParent(transform);
                    }
                    break;
                case PlatformType.stick:
                    if (!triggered)
                        PerTryInfo.StickyPlatforms++;
                    // Runs on every contact, even when the counter does not rise.
                    MakeSticky();
                    break;
                case PlatformType.regenerateHp:
                    enableUpdate = true;
                    break;
            }
            triggered = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Blob"))
        {
            blob = other.GetComponent<BlobBehaviour>();
            switch (platformType)
            {
                case PlatformType.moving:
                    if (blob.gameObject.activeInHierarchy)
                    {
                        blob.transform.SetParent(null);
                    }
                    break;
                case PlatformType.stick:
                    // Resets the drag of 50 set by MakeSticky.
                    blob.rBody.drag = 0;
                    break;
                case PlatformType.regenerateHp:
                    enableUpdate = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Must run before Update or the trigger callbacks, because it sets objectSprite, collider and
    /// originalPosition. Passing another platform copies its settings; passing this one keeps its
    /// own. The collider used is the first non-trigger Collider2D, and the call throws if there is
    /// none.
    /// </summary>
    public void SetPlatformBehaviour(CustomPlatform customPlatform)
    {
        objectSprite = GetComponent<SpriteRenderer>();

        //на случай пересоздания свойств не через редактор, а в рантайме
        customPlatformProps = customPlatform.customPlatformProps;
        positionOffset = customPlatform.positionOffset;
        platformType = customPlatform.platformType;
        speed = customPlatform.speed;
        delay = customPlatform.delay;

        originalPosition = transform.position;

        collider = GetComponents<Collider2D>().Where(collider => !collider.isTrigger).ToArray()[0];

        switch (platformType)
        {
            case PlatformType.moving:
                enableUpdate = true;
                break;

            case PlatformType.ice:
                SpawnCustomSprite(customPlatformProps.icePrefab, new Vector2(1.05f, 1.5f));
                break;

            case PlatformType.stick:                
                collider.sharedMaterial = customPlatformProps.stickMaterial;
                SpawnCustomSprite(customPlatformProps.stickPrefab, Vector2.one);
                break;

            case PlatformType.bounce:
                SpawnCustomSprite(customPlatformProps.jumpPrefab, new Vector2(0.75f, 1f));
                break;

            case PlatformType.falling:
                SpawnHightlight(customPlatformProps.hightlightSprite, customPlatformProps.hightlightColor, true, false);
                AddSpriteMask(customPlatformProps.fallingMaskSprite);
                // Negated so the clamp in Falling stays at 0 for the configured delay. E.g. 0.5
                // becomes -0.5: half a second of hold, then one second of speeding up to full fall
                // speed.
                delay = -delay;
                break;
            case PlatformType.regenerateHp:
                SpawnCustomSprite(customPlatformProps.regeneratePrefab, Vector2.one);
                break;
        }
    }

    #region Moving

    void Move(Vector2 positionOffset)
    {
        // Sine offset around the rest position; with speed 1, one full swing takes about 6.28
        // seconds.
        transform.position = originalPosition + positionOffset * Mathf.Sin(Time.time * speed + delay);
    }

    #endregion Moving

    #region Falling

    void Falling()
    {
        delay += Time.deltaTime;
        // Full fall speed is speed × 5 units per second, reached once delay has climbed to 1.
        transform.position += Vector3.down * speed * 5 * Time.deltaTime * Mathf.Clamp(delay, 0, 1);
    }

    #endregion Falling

    #region Stick

    void MakeSticky()
    {
        blob.rBody.velocity = Vector2.zero;
        blob.rBody.drag = 50;
    }

    #endregion Stick

    #region Regeneration

    void RegenerateHP()
    {
        // Mass is added every frame, so healing per second rises with frame rate: speed 1 at 60
        // fps gives 0.6 per second.
        blob.AddMass(0.01f * speed);
    }

    #endregion Regeneration

    #region Highlight And Masks

    /// <summary>
    /// Adds a child sprite on the same sorting layer, one order above or below the platform.
    /// Platforms tagged platform lift it by hightlightOffset, and a tiled highlight is switched to
    /// Sliced and sized to the platform sprite.
    /// </summary>
    private void SpawnHightlight(Sprite sprite, Color color, bool tiled = true, bool isOver = true)
    {
        GameObject overSprite = new GameObject("Additional Sprite");
        overSprite.transform.SetParent(transform);
        overSprite.transform.localPosition = Vector3.zero;
        overSprite.transform.localRotation = Quaternion.identity;

        SpriteRenderer overRenderer = overSprite.AddComponent<SpriteRenderer>();
        overRenderer.sprite = sprite;
        overRenderer.color = color;
        overRenderer.sortingLayerID = objectSprite.sortingLayerID;
        if (isOver)
        {
            overRenderer.sortingOrder = objectSprite.sortingOrder + 1;//выводим спрайт перед объектом
        }
        else
        {
            overRenderer.sortingOrder = objectSprite.sortingOrder - 1;
        }
        if (tag.ToLower() == "platform")//если спрайт на платформe, то смещаем выше
        {
            overSprite.transform.Translate(Vector3.up*customPlatformProps.hightlightOffset);
        }

        if (tiled)
        {
            overRenderer.drawMode = SpriteDrawMode.Sliced;
            overRenderer.size = objectSprite.size;
        }
    }

    private void AddSpriteMask(Sprite maskSprite)
    {
        // Parts of the platform sprite covered by the mask are hidden.
        objectSprite.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        gameObject.AddComponent<SpriteMask>().sprite = maskSprite;
    }

#endregion Highlight And Masks

    #region CustomSprite

    /// <summary>
    /// Places a decoration prefab as a centred child and stretches its SpriteRenderer to fit the
    /// platform. Tiled sprites take the scaled width and keep their height; Sliced sprites scale
    /// both, e.g. a 4×1 platform with (0.75, 1) gives 3×1. Other draw modes keep their size. The
    /// prefab needs a SpriteRenderer.
    /// </summary>
    private void SpawnCustomSprite(GameObject customObject, Vector2 scaleFactor)
    {
        var customPlatform = Instantiate(customObject, transform);
        customPlatform.transform.localPosition = Vector3.zero;

        SpriteRenderer customSprite = customPlatform.GetComponent<SpriteRenderer>();
        if (customSprite.drawMode == SpriteDrawMode.Tiled)
        {
            customSprite.size = new Vector2(objectSprite.size.x * scaleFactor.x, customSprite.size.y);
        }
        else if (customSprite.drawMode == SpriteDrawMode.Sliced)
        {
            customSprite.size = Vector2.Scale(objectSprite.size, scaleFactor);
        }
    }

    #endregion CustomSprite

    /// <summary>
    /// Draws the swing range of a moving platform, with short perpendicular ticks one fifth of the
    /// offset long at both ends. Before setup originalPosition is zero, so the current position is
    /// used as the centre.
    /// </summary>
    void OnDrawGizmos()
    {
        if (platformType == PlatformType.moving)
        {
            Vector2 size = GetComponent<SpriteRenderer>().size;
            Gizmos.color = Color.green;
            if (originalPosition == new Vector2(0, 0))
            {
                Gizmos.DrawLine(transform.position, (Vector2)transform.position + positionOffset);
                Gizmos.DrawLine(transform.position, (Vector2)transform.position - positionOffset);
                Gizmos.DrawRay((Vector2)transform.position + positionOffset, Quaternion.Euler(0, 0, -90) * positionOffset / 5);
                Gizmos.DrawRay((Vector2)transform.position - positionOffset, Quaternion.Euler(0, 0, -90) * positionOffset / 5);
            }
            else
            {
                Gizmos.DrawLine(originalPosition, originalPosition + positionOffset);
                Gizmos.DrawLine(originalPosition, originalPosition - positionOffset);
                Gizmos.DrawRay(originalPosition + positionOffset, Quaternion.Euler(0, 0, -90) * positionOffset / 5);
                Gizmos.DrawRay(originalPosition - positionOffset, Quaternion.Euler(0, 0, -90) * positionOffset / 5);
            }
        }
    }
}
