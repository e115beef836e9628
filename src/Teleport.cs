/*
 * Moves any Player- or Blob-tagged object that enters this trigger to the receiver transform and
 * counts each jump in PerTryInfo.Teleports. The object keeps its speed, but its velocity is turned
 * to point along the receiver's right axis. Editor gizmos draw both directions as arrows.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{
    public Transform reciever;
    public float VelocityTurnAngle;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(transform.position, transform.right);
        Gizmos.DrawRay(transform.position + transform.right, Quaternion.Euler(0, 0, 120) * transform.right / 2f);
        Gizmos.DrawRay(transform.position + transform.right, Quaternion.Euler(0, 0, -120) * transform.right / 2f);

        if (reciever == null)
            return;
        Gizmos.color = Color.red;
        Gizmos.DrawRay(reciever.position, reciever.right);
        Gizmos.DrawRay(reciever.position + reciever.right, Quaternion.Euler(0, 0, 120) * reciever.right / 2f);
        Gizmos.DrawRay(reciever.position + reciever.right, Quaternion.Euler(0, 0, -120) * reciever.right / 2f);

        Vector3 normal = Vector3.Cross(-transform.right, reciever.right);
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(transform.position, normal);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player" || other.tag == "Blob")
        {
            SendThisBlob(other.transform);
        }
          
    }

    private void SendThisBlob(Transform blobchik)
    {
        if (reciever == null)
            return;
        // Speed is read before the move, and the entering object must have a Rigidbody2D. For
        // example, a speed of 5 into a receiver turned 90 degrees about Z gives a velocity of (0,
        // 5).
        float velocity = blobchik.GetComponent<Rigidbody2D>().velocity.magnitude;
        blobchik.SetPositionAndRotation(reciever.position, blobchik.rotation);

        PerTryInfo.Teleports++;

        Vector2 normal = reciever.right;
        blobchik.GetComponent<Rigidbody2D>().velocity = normal * velocity;
    }

}
