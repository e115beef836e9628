/*
 * Pulls coins and diamonds inside its circle trigger toward its own centre while they stay in
 * range, using the power that BonusManager sets.
 */
using UnityEngine;

public class MagnetField : MonoBehaviour
{
    float radius;
    float relativeDistance;
    [HideInInspector]
    public float power = 3f;
    void Start()
    {
        radius = GetComponent<CircleCollider2D>().radius;
    }
    void Magnetize(Transform target)
    {
        if (target.gameObject.activeSelf)
        {
            relativeDistance = Vector3.Distance(target.position, transform.position) / radius;
            // The Lerp step grows as items get closer: radius 2, distance 1, power 1 and a 0.016 s
            // frame give 0.016 / 0.5 = 0.032 of the gap.
            target.position = Vector3.Lerp(target.position, transform.position, Time.deltaTime * power / relativeDistance);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name.ToLower().Contains("coin") || other.name.ToLower().Contains("diamond"))
        {
            // Moves the item directly under the nearest AdaptiveBlock above it; the item must
            // already have a parent.
            if (!other.transform.parent.GetComponent<AdaptiveBlock>())
            {
                other.transform.SetParent(other.transform.GetComponentInParent<AdaptiveBlock>().transform);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.name.ToLower().Contains("coin") || other.name.ToLower().Contains("diamond"))
        {
            Magnetize(other.transform);
        }
    }
}
