/*
 * When an object tagged "Blob" enters this trigger, it calls SetNextTarget with GetTargetHeight()
 * and 200, then deactivates itself so it fires once.
 */
using UnityEngine;

public class PitStopTrigger : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag == "Blob")
		{
			GameManager.Instance.SetNextTarget(GameManager.Instance.GetTargetHeight(), 200);
            gameObject.SetActive(false);
        }
	}
}
