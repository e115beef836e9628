/*
 * Ends the game when a Blob-tagged collider enters, then deactivates itself so this happens once.
 */
using UnityEngine;

public class DeadZone : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Blob"))
        {
            other.GetComponent<BlobBehaviour>().GameOver();
            gameObject.SetActive(false);
        }
    }
}
