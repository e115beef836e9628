/*
 * Adds one to PerTryInfo.Bouncies the first time the Blob enters this trigger, ignoring entries
 * while a rocket is active.
 */
using UnityEngine;

public class BounceTrigger : MonoBehaviour
{
    private bool triggered;

    void OnTriggerEnter2D(Collider2D other)
    {
        if(GameManager.Instance.bonusManager.CheckRocketActive())
        {
            return;
        }
        if (!triggered && other.CompareTag("Blob"))
        {
            triggered = true;
            PerTryInfo.Bouncies++;
        }
    }
}
