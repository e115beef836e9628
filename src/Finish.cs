/*
 * When a Blob-tagged object enters, disables the first trigger BoxCollider2D found in Start so
 * this fires once, shows both fanfares and calls GameManager.ReachedFinish.
 */
using System.Linq;
using UnityEngine;

public class Finish : MonoBehaviour
{
    public GameObject FanfareLeft;
    public GameObject FanfareRight;

    BoxCollider2D TriggerCollider;

    private void Start()
    {
        TriggerCollider = GetComponents<BoxCollider2D>().Where(col => col.isTrigger).ToArray()[0];
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Blob")
        {
            TriggerCollider.enabled = false;
            FanfareLeft.SetActive(true);
            FanfareRight.SetActive(true);
            GameManager.Instance.ReachedFinish();
        }
    }
}
