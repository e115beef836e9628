/*
 * Ramps global time down, holds it, ramps it back up and then destroys its own GameObject; Bonus
 * has an empty body.
 */
using UnityEngine;

public class SlowMoBonus : MonoBehaviour
{
    /// <summary>
    /// Never assigned, so it stays 0.
    /// </summary>
    public int SlowMoFactor { get; private set; }
    public void Bonus(BlobBehaviour blob)
    {
    }

    System.Collections.IEnumerator SlowMo(float seconds)
    {
        for (int i = 0; i < 3000; i++)
        {
            Time.timeScale -= Time.deltaTime;
            // Uses 0.02 as the unscaled physics step, unlike the 0.015 used by BonusManager.
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
            if (Time.timeScale < (1f / SlowMoFactor))
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSecondsRealtime(seconds);
        for (int i = 0; i < 3000; i++)
        {
            Time.timeScale += Time.deltaTime;
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
            if (Time.timeScale > 1)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
        // Time is restored before the object removes itself.
        Destroy(gameObject);
    }
}
