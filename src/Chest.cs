/*
 * Pays out coins from a chest. Bonus registers OnChestReached with the GameManager, and the
 * handler removes itself from the interface's gameEvent so it pays only once. It then starts a
 * coroutine that sprays 30 coins upward while the chest fades and its fire dies down. At the end
 * the coroutine destroys the coins and the chest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IBonusObject
{
    void Bonus(BlobBehaviour blob);
    void Bonus();
}

public class Chest : MonoBehaviour, IBonusObject
{
    private int CoinAmount;
    public GameObject CoinPrefab;

    public float SkinChance = 15;

    public float AngleSpread = 30;

    public GameObject SkinObject;

    private SpriteRenderer[] renderer;
    private ParticleSystem fire;

    /// <summary>
    /// Number of end-of-frame waits after each coin; with 2, the 30 coins take about 60 frames.
    /// </summary>
    public int AmountOfFramesDelayBetweenInstantiates = 2;

    private float OriginalParticlesAmount;


    // Start is called before the first frame update
    void Start()
    {
        renderer = GetComponentsInChildren<SpriteRenderer>();
        fire = GetComponent<ParticleSystem>();

        OriginalParticlesAmount = fire.emissionRate;
    }

    public void Bonus(BlobBehaviour blob)
    {
        
    }

    public void Bonus()
    {
        GameManager.Instance.onChestReached(OnChestReached);
    }

    void OnChestReached()
    {
        Debug.Log("Chest debug");

        GameManager.Instance.interfaceReference.gameEvent -= OnChestReached;
        GameManager.Instance.INCREMENT_CHESTS_ACHIEVEMENT();

        GetComponent<Collider2D>().enabled = false;

        GameManager.Instance.bonusManager.DelayBonus("magnet", 2f);

        // Pays 75 per ChestCounter, with 0 treated as 3: a counter of 0 pays 225 and a counter of
        // 2 pays 150.
        CoinAmount = 75 * (GameManager.Instance.ChestCounter == 0 ? 3: GameManager.Instance.ChestCounter);

        GameManager.Instance.interfaceReference.ShowOnScreenMessage(MainInterfaceManager.MessageType.Coins, "+" + CoinAmount, 2f);

        SpawnStuff();
        GameManager.Instance.AddPerTryCoin(CoinAmount);

        GameManager.Instance.interfaceReference.HideRevivePopup();
    }

    [ContextMenu("TestSpawn")]
    void SpawnStuff()
    {
        StartCoroutine(SpawnStuffAnimation());
    }

    IEnumerator SpawnStuffAnimation()
    {
        // Each coin prefab must have one or two sprite renderers, because coins are stored two
        // renderers per row and removed through column 0.
        SpriteRenderer[,] coins = new SpriteRenderer[30, 2];
        for (int i = 0; i < 30; i++)
        {
            // Plays the coin sound on every third coin, ten times in all.
            if (i % 3 == 0)
            {
                CameraControl.PlaySound((int)SOUND.COIN_COLLECT);
            }

            GameObject coin = GameObject.Instantiate(CoinPrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity, transform.parent);
            
            SpriteRenderer[] coinrenders = coin.GetComponentsInChildren<SpriteRenderer>();
            for (int y = 0; y < coinrenders.Length; y++)
            {
                coins[i, y] = coinrenders[y];
            }

            // With no gravity, each coin leaves at an upward speed of 3 to 5, turned by up to
            // AngleSpread degrees either way; ChestCoin then slows it to rest.
            Rigidbody2D coinBody = coin.AddComponent<Rigidbody2D>();

            coinBody.mass = .1f;
            coinBody.gravityScale = 0;
            coinBody.freezeRotation = true;

            float angle = Random.Range(-AngleSpread, AngleSpread);

            Vector2 velocity = Quaternion.Euler(0, 0, angle) * new Vector2(0, Random.Range(3f, 5f));

            coinBody.velocity = velocity;

            coin.AddComponent<ChestCoin>();

            // Fades the fire by the share of the 30 coins spawned.
            fire.emissionRate = (OriginalParticlesAmount - ((float)i / (float)coins.GetLength(0)) * OriginalParticlesAmount);

            Destroy(coin.GetComponent<Collider2D>());

            Color col = Color.white;

            // The chest's sprites lose 2 × deltaTime of alpha per coin, and col ends up as the
            // last sprite's color.
            for (int x = 0; x < renderer.Length; x++)
            {
                col = renderer[x].color;
                col.a -= Time.deltaTime * 2;
                renderer[x].color = col;
            }

            for (int x = 0; x < coins.GetLength(0); x++)
            {
                for (int y = 0; y < coins.GetLength(1); y++)
                {
                    if (coins[x, y] != null)
                    {
                        // Coins get a grey equal to the chest's alpha on every channel, so they
                        // darken along with the chest; if the chest has no sprites, col stays
                        // white.
                        Color initalcol = col;
                        initalcol.r = initalcol.g = initalcol.b = initalcol.a;

                        coins[x, y].color = initalcol;
                    }
                    else
                        break;
                }
            }
            

            for (int x = 0; x < AmountOfFramesDelayBetweenInstantiates; x++)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // Coins are parented to the chest's parent, so destroying the chest alone would leave them
        // behind.
        for (int i = 0; i < coins.GetLength(0); i++)
        {
            Destroy(coins[i, 0].gameObject);
        }


        Destroy(gameObject);
    }
}
