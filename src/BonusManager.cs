/*
 * Runs the timed pickup effects for the player's blob. Bonus names passed to ActivateBonus or
 * DelayBonus become either one-off rewards (coins, diamonds, mass) or timed effects (trail, slow
 * motion, rocket, magnet). Each timed effect runs as a coroutine stored in activeCoroutines at its
 * BonusType slot, so starting the same effect again replaces the running one, and StopAll can
 * cancel them together. AppendBlob must run first for each spawned blob, because the effects read
 * blob, trail, startTrailTime and magnetField. Slow motion changes the global Time.timeScale and
 * fixedDeltaTime, which StopAll and the end of the SlowMo coroutine set back to 1 and 0.015.
 */
using System.Collections;
using UnityEngine;
using System;

public class BonusManager : MonoBehaviour
{
    /// <summary>
    /// The values double as indexes into activeCoroutines: Trail 0, Slowmo 1, Rocket 2, Magnet 3,
    /// which is why that array has four slots.
    /// </summary>
    public enum BonusType
    {
        Trail,
        Slowmo,
        Rocket,
        Magnet
    }

    public StatsManager blobStats;
    public GameObject[] bonusList;
    BlobBehaviour blob;
    public GameObject magnetFieldPrefab;
    public GameObject CoinParticlePrefab;
    MagnetField magnetField;
    TrailRenderer trail;
    float startTrailTime;
    /// <summary>
    /// False for the first compulsoryRocketTime seconds of each rocket; while it is false,
    /// StopRocket refuses to end the rocket.
    /// </summary>
    bool mayStopRocket;

    /// <summary>
    /// Holds one running coroutine per BonusType slot; a null slot means that effect is not
    /// running, which CheckRocketActive relies on.
    /// </summary>
    public Coroutine[] activeCoroutines = new Coroutine[4];
    //BONUSES PROPERTIES

    //SlowMo
    public float SlowMoDuration = 5f;
    public float SlowMoFactor = 4f;

    //Rocket
    public float rocketPower = 7f;
    /// <summary>
    /// RocketDuration is scaled by blobStats.RocketDurationMultiplier on each launch;
    /// compulsoryRocketTime is measured in scaled time.
    /// </summary>
    public float RocketDuration = 3f, compulsoryRocketTime = .8f;

    //MAGNET
    public float magnetDuration = 5f, magnetPower = 1f;

    //Random Bonus Spawn Properties
    public float randomPitch = 0.2f;
    public float MinimumSpawnChance = 15f;
    public float CurrentSpawnClamp = 15f;

    public float FuelMass = 1f;

    public void ResetBonusChance()
    {
        CurrentSpawnClamp = MinimumSpawnChance;
    }

    /// <summary>
    /// Must be called for each newly spawned blob before any bonus fires. startTrailTime comes from
    /// the spawned object's own TrailRenderer and later serves as the full length the trail grows
    /// back to. The magnet field is created as an inactive child centred on the blob, so it moves
    /// with the blob.
    /// </summary>
    public void AppendBlob(GameObject spawnedBlob)
    {
        blob = spawnedBlob.GetComponent<BlobBehaviour>();
        trail = blob.GetComponentInChildren<TrailRenderer>();
        startTrailTime = spawnedBlob.GetComponent<TrailRenderer>().time;
        if (magnetFieldPrefab)
        {
            magnetField = Instantiate(magnetFieldPrefab, spawnedBlob.transform).GetComponent<MagnetField>();
            magnetField.transform.localPosition = Vector3.zero;
            magnetField.gameObject.SetActive(false);
        }
    }

    #region DirectBonusLaunch

    /// <summary>
    /// Names are matched case-insensitively by substring, in this order. A name containing
    /// massbonus, coin or diamond returns early without the shared sound. The slowmo, rocket and
    /// magnet checks are independent, so one name can trigger several of them. A rocket also starts
    /// the magnet, but the Magnets counter only rises for a name containing magnet. Any name that
    /// reaches the end, even an unmatched one, plays sound index 4.
    /// </summary>
    public void ActivateBonus(string bonusName, float additionalPower = 0)
    {
        if (bonusName.ToLower().Contains("massbonus"))
        {
            PerTryInfo.Flames++;
            MassBonus();
            return;
        }
        else if (bonusName.ToLower().Contains("coin"))
        {
            Coin();
            return;
        }
        else if (bonusName.ToLower().Contains("diamond"))
        {
            Diamond();
            return;
        }
        else
        if (bonusName.ToLower().Contains("slowmo"))
        {
            SlowMo();
        }
        if (bonusName.ToLower().Contains("rocket"))
        {
            PerTryInfo.Rockets++;
            Rocket(additionalPower);
            Magnet(magnetPower);
        }
        if (bonusName.ToLower().Contains("magnet"))
        {
            PerTryInfo.Magnets++;
            Magnet(magnetPower);
        }

        CameraControl.PlaySound(4);
    }

    #endregion DirectBonusLaunch

    #region DelayBonus

    /// <summary>
    /// The delay uses scaled time, so slow motion lengthens it. The coroutine is not stored in
    /// activeCoroutines, so StopAll does not cancel it.
    /// </summary>
    public void DelayBonus(string bonusName, float secondsDelay)
    {
        StartCoroutine(LaunchBonusAfterSeconds(secondsDelay, bonusName));
    }

    #endregion DelayBonus

    #region BonusStopping

    /// <summary>
    /// Undoes the rocket's trigger collider and immortality, hides the magnet field and restores
    /// normal time, then cancels every stored effect. The trail renderer is left as it is.
    /// </summary>
    public void StopAll()
    {
        if (blob != null)
        {
            blob.GetComponent<CircleCollider2D>().isTrigger = false;
            blob.gameObject.GetComponent<BlobBehaviour>().enabled = true;
            blob.SetImmortal(false);

            magnetField.gameObject.SetActive(false);
        }

        Time.timeScale = 1;
        // 0.015 is the same base step that SlowMo multiplies by timeScale, so this value matches
        // unscaled time.
        Time.fixedDeltaTime = 0.015f;

        for (int index = 0; index < activeCoroutines.Length; ++index)
        {
            if (activeCoroutines[index] != null)
            {
                StopCoroutine(activeCoroutines[index]);
                activeCoroutines[index] = null;
            }
        }
        Debug.Log("Stop ALL");
    }

    /// <summary>
    /// Stops the previous coroutine of the same type first, so picking up a bonus again restarts
    /// its full duration instead of running two copies.
    /// </summary>
    private void CheckCoroutine(IEnumerator enumerator, BonusType type)
    {
        if (activeCoroutines[(int)type] != null)
        {
            StopCoroutine(activeCoroutines[(int)type]);
        }
        activeCoroutines[(int)type] = StartCoroutine(enumerator);
    }

    /// <summary>
    /// Each effect coroutine calls this as its last step, so the slot reads null once the effect
    /// has finished.
    /// </summary>
    private void ClearCoroutine(BonusType type)
    {
        StopCoroutine(activeCoroutines[(int)type]);
        activeCoroutines[(int)type] = null;
    }

    #endregion BonusStopping

    

    #region BonusesEffects

    public void TurnOnTrail(float seconds)
    {
        CheckCoroutine(TurnOnBonusTrail(seconds), BonusType.Trail);
    }

    private void Coin()
    {
        // Coins added are the sum of both multipliers, e.g. 1 from the game's blob plus 2 from
        // blobStats adds 3.
        int coinMulti = GameManager.Instance.blob.CoinMultiplier + blobStats.CoinMultiplier;
        GameManager.Instance.AddPerTryCoin(coinMulti);
        // A slight random volume keeps repeated pickups from sounding identical.
        float randomVolume = UnityEngine.Random.Range(0.995f, 1.001f);
        CameraControl.PlaySound((int)SOUND.COIN_COLLECT, randomVolume);
    }

    private void Diamond()
    {
        // Works like Coin plus the current diamond multiplier, e.g. 1 + 2 + 5 adds 8.
        int coinMulti = GameManager.Instance.blob.CoinMultiplier + blobStats.CoinMultiplier + GameManager.Instance.CurrentDiamondMultiplier;

        GameManager.Instance.AddPerTryCoin(coinMulti);

        float randomVolume = UnityEngine.Random.Range(0.995f, 1.01f);
        CameraControl.PlaySound((int)SOUND.COIN_COLLECT, randomVolume);
    }

    private void MassBonus()
    {
        GameManager.Instance.INCREMENT_PYRO_ACHIEVEMENT();
        // Mass gained is MassMultiplier times FuelMass, e.g. 1.5 × 1 = 1.5.
        blob.AddMass((blobStats.MassMultiplier * FuelMass));
        CameraControl.PlaySound((int)SOUND.FISH_COLLECT);
    }

    private void SlowMo()
    {
        TurnOnTrail(SlowMoDuration);
        CheckCoroutine(SlowMo(SlowMoDuration), BonusType.Slowmo);
        CameraControl.PlaySound((int)SOUND.FISH_COLLECT, 0.5f);
    }

    private void Rocket(float additionalPower = 0)
    {
        // The trail and the flight share one duration, e.g. 3 s × 1.5 = 4.5 s. Immortality stays
        // on until StopRocket or StopAll clears it.
        TurnOnTrail(RocketDuration * blobStats.RocketDurationMultiplier);
        CheckCoroutine(Rocket(RocketDuration * blobStats.RocketDurationMultiplier, additionalPower), BonusType.Rocket);
        blob.SetImmortal(true);
    }

    /// <summary>
    /// During the compulsory window it returns false and changes nothing. Otherwise it returns
    /// true, first ending the rocket if one is running: the collider turns solid, immortality ends,
    /// the blob's CheckPlatformOverlap starts on this manager and the Rocket slot is cleared.
    /// </summary>
    public bool StopRocket()
    {
        if (!mayStopRocket)
            return false;
        if (activeCoroutines[(int)BonusType.Rocket] != null)
        {
            blob.GetComponent<CircleCollider2D>().isTrigger = false;
            blob.SetImmortal(false);

            StartCoroutine(blob.CheckPlatformOverlap());
            ClearCoroutine(BonusType.Rocket);
        }
        return true;
    }

    public bool CheckRocketActive()
    {
        if (activeCoroutines[(int)BonusType.Rocket] == null)
            return false;
        else return true;
    }

    /// <summary>
    /// Magnet time is magnetDuration times the stats multiplier, e.g. 5 × 2 = 10 seconds. Power is
    /// applied to the field before the field is enabled.
    /// </summary>
    private void Magnet(float power)
    {
        magnetField.power = power;
        magnetField.gameObject.SetActive(true);
        CheckCoroutine(MagnetEffect(magnetDuration * blobStats.MagnetDurationMultiplier), BonusType.Magnet);
    }

    #endregion BonusesEffects

    #region BonusesCoroutines

    IEnumerator MagnetEffect(float seconds)
    {
        // Waits in real time, so slow motion does not stretch the magnet.
        yield return new WaitForSecondsRealtime(seconds);
        if (magnetField)
        {
            magnetField.gameObject.SetActive(false);
        }

        ClearCoroutine(BonusType.Magnet);
    }

    /// <summary>
    /// Lowers timeScale by the scaled frame time each frame, a step that shrinks as time slows,
    /// until it drops below 1/SlowMoFactor (0.25 for a factor of 4). It then holds for seconds of
    /// real time, ramps back above 1 and snaps to exactly 1. fixedDeltaTime follows timeScale so
    /// physics steps stay proportional. The 3000-iteration caps bound each ramp.
    /// </summary>
    IEnumerator SlowMo(float seconds)
    {
        for (int i = 0; i < 3000; i++)
        {
            Time.timeScale -= Time.deltaTime;
            Time.fixedDeltaTime = Time.timeScale * 0.015f;
            if (Time.timeScale < (1 / SlowMoFactor))
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSecondsRealtime(seconds);
        for (int i = 0; i < 3000; i++)
        {
            Time.timeScale += Time.deltaTime;
            Time.fixedDeltaTime = Time.timeScale * 0.015f;
            if (Time.timeScale > 1)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.015f;

        ClearCoroutine(BonusType.Slowmo);
    }

    /// <summary>
    /// Unparents the blob so a moving platform no longer carries it, and makes its collider a
    /// trigger. It then gives an upward impulse of 3 × power, e.g. 3 × (7 + 0) = 21. elapsedTime
    /// adds scaled deltaTime, so slow motion lengthens the flight in real time.
    /// </summary>
    IEnumerator Rocket(float seconds, float additionalPower = 0)
    {
        Rigidbody2D rBody = blob.GetComponent<Rigidbody2D>();
        // Reset on every launch, so a restarted rocket gets a fresh compulsory window.
        mayStopRocket = false;
        float elapsedTime = 0;

        blob.GetComponent<CircleCollider2D>().isTrigger = true;

        blob.transform.SetParent(null);
        rBody.AddForce(Vector2.up * 3f * (rocketPower + additionalPower), ForceMode2D.Impulse);
        ChangeBlobVelocity(rocketPower + additionalPower, rBody);

        elapsedTime = 0;
        while (elapsedTime < seconds)
        {
            if (!mayStopRocket && elapsedTime > compulsoryRocketTime)
            {
                mayStopRocket = true;
            }

            ChangeBlobVelocity(rocketPower + additionalPower, rBody);
            yield return new WaitForEndOfFrame();
            elapsedTime += Time.deltaTime;
        }

        // Ends the flight through the same path as a manual stop, which clears the Rocket slot
        // when stopping is allowed.
        StopRocket();
    }

    /// <summary>
    /// Removes horizontal velocity. It then either takes 0.1 per call off an upward speed above
    /// power, or raises a slower speed straight to power. E.g. with power 7, a speed of 21 after
    /// the impulse falls by 0.1 each frame, while a speed of 3 becomes 7.
    /// </summary>
    private void ChangeBlobVelocity(float power, Rigidbody2D rBody)
    {
        if (rBody == null)
            return;
        rBody.velocity = Vector2.up * rBody.velocity.y;
        if (power < rBody.velocity.y)
        {
            rBody.velocity -= Vector2.up * 0.1f;
        }
        else
        {
            rBody.velocity = new Vector2(0, power);
        }
    }

    /// <summary>
    /// Grows trail.time from 0 up past startTrailTime, holds it for seconds of real time, then
    /// shrinks it to 0 and disables the renderer. A trail already at full length skips the reset to
    /// 0, so overlapping bonuses do not restart the growth. Without a blob it only clears its slot.
    /// </summary>
    IEnumerator TurnOnBonusTrail(float seconds)
    {
        if (blob != null)
        {
            if (trail.time < startTrailTime)
                trail.time = 0;
            trail.enabled = true;
            for (int i = 0; i < 3000; i++)
            {
                trail.time += Time.deltaTime;
                if (trail.time > startTrailTime)
                    break;
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSecondsRealtime(seconds);
            for (int i = 0; i < 3000; i++)
            {
                trail.time -= Time.deltaTime;
                if (trail.time <= 0)
                    break;
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("Trail End");
            trail.enabled = false;
        }
        ClearCoroutine(BonusType.Trail);
    }

    IEnumerator LaunchBonusAfterSeconds(float seconds, string bonusName)
    {
        yield return new WaitForSeconds(seconds);
        ActivateBonus(bonusName, 0);
    }

    #endregion BonusesCoroutines

}
