using UnityEngine;

public class ChestCoin : MonoBehaviour
{
    private Rigidbody2D coinBody;
    bool Sleeping = false;

    // Start is called before the first frame update
    void Start()
    {
        coinBody = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        // Once under 0.1 speed the coin is stopped and put to sleep; until then it loses about 9
        // percent of its speed each frame, so the slowdown depends on frame rate.
        if (coinBody.velocity.magnitude < .1f && !Sleeping)
        {
            coinBody.velocity = Vector2.zero;
            Sleeping = true;
            coinBody.Sleep();
        }

        else
        {
            if (!Sleeping)
            {
                coinBody.velocity /= 1.1f;
            }
        }

        

    }
}
