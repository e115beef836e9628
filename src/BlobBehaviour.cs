/*
 * Drives the player-controlled blob. It reads a press-drag-release gesture and turns the drag into
 * a velocity and a mass cost, and it tracks mass as the blob's fuel and health. Start pulls tuning
 * values from the BlobValues component on the same object and prefabs from the BlobManager
 * singleton, then registers the blob with GameManager and the camera. Mass changes through AddMass
 * or SetMass, which call Repaint to rescale the flame, light and sprite brightness and update the
 * health bars. At zero mass a first swipe blocks input briefly and a second starts a slowed
 * countdown that ends in GameOver unless mass returns or RefuseDeath stops it.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public delegate void FuelEvent(float currentMass);

public class BlobBehaviour : MonoBehaviour
{
    #region Fields

    private FuelEvent fuelEvent;

    /// <summary>
    /// Upward vertical speed above which the blob turns toward its velocity; at or below it, the
    /// blob turns back upright.
    /// </summary>
    public float noRotationLimit = 1f;

    /// <summary>
    /// RotateTowards gets rotateSpeed * deltaTime * 20 degrees per frame, so the default 40 allows
    /// 800 degrees per second.
    /// </summary>
    public float rotateSpeed = 40f;

    /// <summary>
    /// AddMass clamps this to [0, 2 * BaseMass]; SetMass writes it unclamped.
    /// </summary>
    public float CurrentMass = 3f;

    [HideInInspector] public int CoinMultiplier = 1;

    public float CameraOffset;

    [HideInInspector] public Rigidbody2D rBody;

    private Vector2 FirstInputPosition;

    private Vector2 LastInputPosition;

    public GameObject PowerMeter;

    private Light dragonLight; //dragon's main Light
    
    private GameManager GM;

    [SerializeField] private bool gameOver;
    private PowerMeter powerMeterReference;

    public float coinUpperPitch;
    public float coinLowerPitch;

    /// <summary>
    /// BaseMass is the reference for the mass ratio passed to Repaint, MassDivider scales the mass
    /// cost of a throw, and ForceMultiplier scales throw velocity.
    /// </summary>
    [HideInInspector] public float BaseMass;
    [HideInInspector] public float MassDivider;
    [HideInInspector] public float ForceMultiplier;
    /// <summary>
    /// Fractions of incoming damage that are cancelled: 0.25 removes a quarter of each hit.
    /// </summary>
    private float BlackholeResistance;
    private float WaterResistance;

    private bool isImmortal;

    /// <summary>
    /// Highest y reached so far; it only grows and is passed to GameManager.GameOver.
    /// </summary>
    [HideInInspector] public float ReachedHeight = 0f;

    /// <summary>
    /// Counts throws made at zero mass; the second such throw starts the death countdown.
    /// </summary>
    private int SwipeAfterDeathCount;
    private bool PreDeathBlock;

    private SpriteRenderer renderer;

    [HideInInspector] public ParticleSystem flame;
    
    private float originalParticleSize;

    private float originalEmissionRate;

    private float originaFlameValue;

    private BlobValues bValues;

    private GameObject steamPrefab;

    private ParticleSystem steamParticles;

    private SpriteRenderer lightSprite;

    private GameObject lightPrefab;

    
    // flame size multiplier left as min. 
    private float repaintLimit;

    /// <summary>
    /// Screen diagonal in pixels, used to make drag length independent of resolution.
    /// </summary>
    public float screenBaseVector;

    private LayerMask defaultLayerMask;
    
    private Vector2 FingerOffset;
    
    #endregion
    
    void Start()
    {
        ReachedHeight = 0;
        // For a 1080x1920 screen this is about 2203.
        screenBaseVector = new Vector2(Screen.width, Screen.height).magnitude;
        defaultLayerMask = LayerMask.GetMask("Default");
        GM = GameManager.Instance;
        steamPrefab = BlobManager.Instance.steamPrefab;
        
        // Steam runs as a child of the blob and stays stopped until TouchWater plays it.
        steamParticles = Instantiate(steamPrefab, this.transform).GetComponent<ParticleSystem>();
        steamParticles.transform.localPosition = Vector3.zero;
        steamParticles.Stop();
        
        lightPrefab = BlobManager.Instance.lightPrefab;

        lightSprite = Instantiate(lightPrefab, this.transform, true).GetComponent<SpriteRenderer>();
        // Centres the light on the blob while keeping the light's own z for draw order.
        lightSprite.transform.localPosition = new Vector3(0f, 0f, lightSprite.transform.position.z);
        // repaintLimit is added to the mass ratio in Repaint, so with the default 0.4 an empty
        // blob still shows a flame at 0.4 of its original size.
        repaintLimit = BlobManager.Instance.repaintLimit;
        bValues = transform.GetComponent<BlobValues>();

        // MassDivider keeps the skin's mass and is read only by ThrowBlob; BaseMass ends at 3,
        // which CurrentMass also starts from.
        BaseMass = bValues.mass;
        MassDivider = bValues.mass;
        BaseMass = 3f;
        
        ForceMultiplier = bValues.forceMultiplier;
        BlackholeResistance = bValues.BaseBlackHoleResistance;
        WaterResistance = bValues.BaseWaterResistance;
        flame = bValues.flame;
        dragonLight = bValues.dragonLight;

        lightSprite.color = bValues.hightlightColor;
        CoinMultiplier = bValues.CoinMultiplier;


        CameraControl.target = this.transform;

        rBody = GetComponent<Rigidbody2D>();
        rBody.gravityScale = 1f;
        renderer = GetComponent<SpriteRenderer>();

        CurrentMass = BaseMass;

        // Captured before any Repaint call, since Repaint scales from these originals.
        originalParticleSize = flame.startSize;
        originalEmissionRate = flame.emissionRate;

        if (dragonLight.gameObject.activeSelf)
        {
            originaFlameValue = dragonLight.intensity;
        }
        
        if(GM)
            GM.blob = this;
    }

    private void Update()
    {
        if(gameOver || PreDeathBlock)
            return;
        
           Touch[] touches = Input.touches;
           
        if (touches.Length == 2)
        {
            if (SystemInfo.deviceUniqueIdentifier == "00000000000000000000000000000001"
                || SystemInfo.deviceUniqueIdentifier == "00000000-0000-0000-0000-000000000002"
                || SystemInfo.deviceUniqueIdentifier == "00000000000000000000000000000003") 
            {
                GameManager.Instance.bonusManager.ActivateBonus("rocket", 5);
            }
        }
        
                //gravity graduation
        if (transform.position.y < 200f && GameManager.Instance.isEndless)
        {
            // In endless mode below y = 200, gravity rises linearly from 0.7 at y = 0 to 1.0 at y
            // = 200; at y = 100 it is 0.85. Higher up, the last value set is kept.
            rBody.gravityScale = 0.7f + transform.position.y / 200 * 0.3f;
        }
        
        if (ReachedHeight < transform.position.y)
        {
            ReachedHeight = transform.position.y;
        }

        // GameManager receives both the current height and the best height every frame.
        GM.onPlayerPositionChange(transform.position.y);
        GM.onPlayerRealPositionChange(ReachedHeight);

        RotateToVelosity();

        if (Input.GetMouseButtonDown(0))
        {
            FirstInputPosition = Input.mousePosition;
            // Offset from the press point to the blob, so the aiming line is drawn from the blob
            // rather than under the finger.
            FingerOffset =  (Vector2) transform.position - (Vector2) Camera.main.ScreenToWorldPoint(FirstInputPosition);
            // The first press creates the power meter; later presses reuse it, collapse its two
            // points together and hide it.
            if(powerMeterReference == null)
                powerMeterReference = Instantiate(PowerMeter,Camera.main.ScreenToWorldPoint(FirstInputPosition),Quaternion.identity).GetComponent<PowerMeter>();
            else
            {
                powerMeterReference.transform.position = Camera.main.ScreenToWorldPoint(FirstInputPosition);
                powerMeterReference.PositionPoints( Camera.main.ScreenToWorldPoint(FirstInputPosition+ FingerOffset), Camera.main.ScreenToWorldPoint(FirstInputPosition+ FingerOffset));
                powerMeterReference.gameObject.SetActive(false);
            }
        }

        if (Input.GetMouseButton(0))
        {
            // Recomputed each frame because the blob keeps moving while the finger is held.
            FingerOffset =  (Vector2) transform.position - (Vector2) Camera.main.ScreenToWorldPoint(FirstInputPosition);
            LastInputPosition = Input.mousePosition;
            if(powerMeterReference != null)
                powerMeterReference.PositionPoints(Camera.main.ScreenToWorldPoint(FirstInputPosition) + (Vector3) FingerOffset,
                    Camera.main.ScreenToWorldPoint(LastInputPosition) + (Vector3) FingerOffset);   //drawing aiming line
        }

        // Release hides the meter if shown and throws with the press point and the last held
        // position.
        if (Input.GetMouseButtonUp(0))
        {
            if (powerMeterReference != null && powerMeterReference.gameObject.activeInHierarchy)
            {
                powerMeterReference.Reset(transform.position);
            }

            ThrowBlob(FirstInputPosition, LastInputPosition);
        }
    }
    
    /// <summary>
    /// Calculates the throw force by the buffed force multiplier
    /// </summary>
    /// <param name="firstpos">First (pressing up) finger's screen coordinates</param>
    /// <param name="lastPos">Last(releasing) finger's screen coordinates</param>
    public void ThrowBlob(Vector2 firstpos, Vector2 lastPos)
    {
        CameraControl.PlaySound(2, 1);

        // Worked example: drag 771 px on a 2203 px diagonal gives lerpRatio 1.0, since a drag of
        // 35% of the diagonal maps to 1.
        var vector = lastPos - firstpos;
        var lerpRatio = vector.magnitude / screenBaseVector / 0.35f;
        //should drag horizontaly to a third of the screen to result with lack of mass
        var power = vector.magnitude;
        
        // The mass cost is capped at 0.165 before scaling; dividing by MassDivider / 3 leaves it
        // unchanged at 3 and halves it at 6. With ThrowSensitivity 0.1 and lerpRatio 1.0 it costs
        // 0.1.
        var thrustMass = Mathf.Clamp(lerpRatio * GameManager.Instance.ThrowSensitivity, 0, 0.165f);

        thrustMass /= (MassDivider / 3);

        AddMass(-thrustMass);
        

        vector.Normalize();

        vector *= lerpRatio;

        // Velocity is replaced, not added, and points along the drag: a ForceMultiplier of 1000
        // with lerpRatio 1.0 gives 10, and the magnitude is capped at 20. A zero-length drag
        // normalizes to zero and stops the blob.
        rBody.velocity = Vector2.ClampMagnitude((vector * ForceMultiplier) / 100, 20);

        if (CurrentMass <= 0)
        {
            vector /= 5;
            // The first throw at zero mass blocks input for 0.75 s; the second resets the count
            // and starts the death countdown.
            if (SwipeAfterDeathCount == 0)
            {
                StartCoroutine(PreDeathBlocking());
            }

            SwipeAfterDeathCount++;

            if (SwipeAfterDeathCount > 1)
            {
                SwipeAfterDeathCount = 0;
                OnDie();
            }
        }

        Repaint(CurrentMass / BaseMass);

        // While the rocket bonus is active and StopRocket returns false, the mass taken by this
        // throw is added back.
        if (GM.bonusManager.CheckRocketActive())
            if(!GM.bonusManager.StopRocket())
                AddMass(thrustMass);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only colliders that are touching the Default layer count as a pickup.
        if (!other.IsTouchingLayers(defaultLayerMask.value)) return;

        if (other.CompareTag("Bonus"))
        {
            // The bonus is chosen by the object's name; names containing "coin" also spawn coin
            // particles under the pickup's parent before the pickup is hidden.
            GM.bonusManager.ActivateBonus(other.name);

            if (other.name.ToLower().Contains("coin"))
            {
                
                Instantiate(GM.bonusManager.CoinParticlePrefab, other.transform.position, Quaternion.identity, other.transform.parent);
            }

            other.gameObject.SetActive(false);
        }
        else if (other.CompareTag("Boost"))
        {
            // Both Bonus overloads are called: one with this blob, one without.
            IBonusObject boost = other.GetComponent<IBonusObject>();
            boost.Bonus(this);
            boost.Bonus();
            
            other.enabled = false; //to make sure other object will not act weird
        }
    }

    #region Abilities
    
    /// <summary>
    /// adds given value to incremented mass and changes flame sprite
    /// </summary>
    /// <param name="massAmount"></param>
    public float AddMass(float massAmount)
    {
        // While immortal, losses are ignored and 0 is returned instead of the mass ratio; gains
        // still apply.
        if (isImmortal)
        {
            if (massAmount < 0)
                return 0;
        }

        CurrentMass += massAmount;
        // The result is the mass ratio: with BaseMass 3, adding 2 to 5 clamps to 6 and returns
        // 2.0.
        CurrentMass = Mathf.Clamp(CurrentMass, 0, BaseMass * 2);

        float currentLimit = CurrentMass / BaseMass;

        Repaint(currentLimit);

        return currentLimit;
    }

    public float SetMass(float newMass)
    {
        // Unlike AddMass, this skips the immortality check and the clamp.
        CurrentMass = newMass;

        float currentLimit = CurrentMass / BaseMass;

        Repaint(currentLimit);

        return currentLimit;
    }

    public void SetImmortal(bool value)
    {
        isImmortal = value;
    }

    /// <summary>
    /// reducing the mass value by given amount of hit value
    /// </summary>
    /// <param name="hitValue">the amount that will be deducted from the mass by same amout("hit value")</param>
    public void TouchWater(float hitValue)
    {
        // The per-type stat calculation comes first, then resistance: a damage of 1 with
        // WaterResistance 0.2 removes 0.8 mass.
        float damage = GameManager.Instance.upgradeManager.blobStats.CalculateDamageByType(hitValue, StatsManager.DamageType.Water);

        damage = damage - (damage * WaterResistance);
        AddMass(-damage);
        
        CameraControl.PlaySound(3, 1);
        steamParticles.Play();
    }

    /// <summary>
    /// reducing the mass value by given amount of hit value
    /// </summary>
    /// <param name="hitValue">the amount that will be deducted from the mass by same amout("hit value")</param>
    public void TouchBlackhole(float hitValue)
    {
        // Same resistance rule as water, but without the stat calculation, sound or steam.
        float damage = hitValue - (hitValue * BlackholeResistance);
        AddMass(-damage);
    }
    
    public void StopSteam()
    {
        steamParticles.Stop();
    }

    /// <summary>
    /// Shortcut function for calling Gamemanager's same method.
    /// </summary>
    public void GameOver()
    {
        GM.GameOver(ReachedHeight);
        // Setting gameOver makes Update return early from then on.
        gameOver = true;
    }

    /// <summary>
    /// Clears the game over state and reactivates the blob.
    /// </summary>
    public void Revive()
    {
        gameOver = false;
        // Clears both death-sequence counters so the next empty-mass throw starts over.
        SwipeAfterDeathCount = 0;
        PreDeathBlock = false;
        gameObject.SetActive(true);
    }

    private Coroutine deathCoroutine;

    public void OnDie()
    {
        // Kept so RefuseDeath can stop this countdown.
        deathCoroutine = StartCoroutine(GameOverWait());
    }

    public void RefuseDeath()
    {
        if(deathCoroutine != null)
            StopCoroutine(deathCoroutine);
        // A stopped countdown lifts its slow motion and input block as its end would.
        if (gameOver)
        {
            gameOver = false;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.015f * Time.timeScale;
        }
    }

    #endregion
    private void OnEnable()
    {
        // Re-enabling a nearly empty blob (0.1 mass or less) starts the death countdown.
        if (CurrentMass <= 0.1f)
        {
            OnDie();
        }
    }

    private void Repaint(float percent)
    {
        // With repaintLimit 0.4, flame size runs from 0.4x at empty to 1.4x at full. Emission uses
        // the ratio alone, so an empty blob emits no particles.
        flame.startSize = originalParticleSize * (percent + repaintLimit);
        flame.emissionRate = originalEmissionRate * percent;
        
        GameManager.Instance.UpdateHealthBars(percent);

         lightSprite.color = Color.Lerp(Color.clear, bValues.hightlightColor, (percent + repaintLimit));
         // Sprite brightness follows the mass ratio plus repaintLimit, with hue and saturation at
         // zero.
         renderer.color = Color.HSVToRGB(0, 0, (percent + repaintLimit));
    }

    private void RotateToVelosity()
    {
        if (rBody.velocity.y > noRotationLimit)
        {
            // LookRotation with Vector3.forward turns the sprite's up axis toward the velocity.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(Vector3.forward, rBody.velocity), rotateSpeed * Time.deltaTime * 20);
        }
        else
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(Vector3.forward, Vector2.up), rotateSpeed * Time.deltaTime * 20);
        }
    }

    IEnumerator PreDeathBlocking()
    {
        PreDeathBlock = true;
        // WaitForSeconds uses scaled time, so the slow motion in GameOverWait also lengthens this
        // block.
        yield return new WaitForSeconds(.75f);
        PreDeathBlock = false;
    }
    
        
    IEnumerator GameOverWait()
    {
        gameOver = true;
        // Halving timeScale makes the one-second wait last two real seconds; fixedDeltaTime
        // follows timeScale so physics steps stay in proportion.
        Time.timeScale = .5f;
        Time.fixedDeltaTime = 0.015f * Time.timeScale;
        yield return new WaitForSeconds(1f);

        // Mass restored during the wait, by a pickup or revive, cancels the game over.
        if (CurrentMass <= 0.01f)
        {
            GameOver();
        }
        else
        {
            gameOver = false;
        }
        
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.015f * Time.timeScale;
    }

    public IEnumerator CheckPlatformOverlap()
    {
        // First, check if we are actually inside a platform
        var inPlatform = gameObject.GetComponent<Collider2D>().IsTouchingLayers(LayerMask.GetMask("Solid"));

        // If not, return
        if (!inPlatform)
            yield break;
        
        // Turn on the trigger colider to temporarily disable contact physics and reulting jitter
        gameObject.GetComponent<Collider2D>().isTrigger = true;
        // Bump up the blob until it is out of the platform
        
        for(int i = 0; i < 30; i++)
        {
            // At most 30 steps of 0.1, lifting the blob up to 3 units over 30 frames.
            inPlatform = gameObject.GetComponent<Collider2D>().IsTouchingLayers(LayerMask.GetMask("Solid"));
            
            if (!inPlatform)
                break;
            
            gameObject.transform.position += Vector3.up * 0.1f;
            // Sleeping the body each step keeps physics from pulling the blob back between nudges.
            rBody.Sleep();
            yield return new WaitForEndOfFrame();
        }

        // Physics and contacts are restored whether or not the blob got clear.
        rBody.WakeUp();
        gameObject.GetComponent<Collider2D>().isTrigger = false;
    }
}
