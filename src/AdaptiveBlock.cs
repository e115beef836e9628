/*
 * Fills one vertical block of the climb with pickups and environment art, and spawns the block
 * above it when the player's Blob leaves its trigger. GenerateStuff places fuel, coins or
 * diamonds, a random bonus in endless mode, platform and wall copies over tagged placeholder
 * sprites, a teleporter pair and custom prefabs. It records each spawned object in
 * ObjectsToDestroyOnRegenerate so that OnDisable can remove them. GenerateBlock asks BlockManager
 * for the next prefab, places it 23 units higher, pools and populates it, moves the dead zone
 * under the current block and destroys the block below. RegenerateStuff re-arms a block and
 * repopulates it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AdaptiveBlock : MonoBehaviour
{

    public int Difficulty;
    /// <summary>
    /// Only y is used: it is the next block's offset above this one, and half of it places the dead
    /// zone below this block.
    /// </summary>
    private Vector2 NextBlockPosition = new Vector2(0, 23);
    private GameObject previousBlock;
    /// <summary>
    /// Guards against spawning more than one successor; only RegenerateStuff clears it.
    /// </summary>
    private bool DidSpawnNextBlock;
    public bool RenderInFront;

    public Vector2[] FuelPositions;
    public int fuelAmount = 1;

    public Vector2[] CoinPositions;
    public int CoinSpawnChance;
    public Vector2[] BonusPositions;
    public float BonusSpawnChance = 10f;

    [HideInInspector]
    public GameObject platform;
    [HideInInspector]
    public GameObject wall;

    public GameObject[] NextPossibleBlocks;
    /// <summary>
    /// Holds every object that GenerateStuff, SpawnPrefabOnSprite and SpawnStartingPlatform create;
    /// OnDisable destroys them and starts a fresh list.
    /// </summary>
    private List<GameObject> ObjectsToDestroyOnRegenerate;

    /// <summary>
    /// Wall width taken from the environment kit in SelectEnvironment and applied to each spawned
    /// wall copy.
    /// </summary>
    private float WallSizeX;

    /// <summary>
    /// PrefabsPosition and PrefabsRotations are read by the same index as CustomElements, so each
    /// needs at least as many entries as CustomElements.
    /// </summary>
    public List<Vector2> PrefabsPosition;
    public List<Quaternion> PrefabsRotations;
    public List<GameObject> CustomElements;

    public bool hasTeleport;
    public GameObject TeleportPrefab;
    public Transform TeleportSenderPosition;
    public Transform TeleportRecieverPosition;

    public void SetBlockToFront()
    {
        RenderInFront = true;
    }

    public void SetPreviousBlock(GameObject block)
    {
        previousBlock = block;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Blob"))
        {
            // The collider is disabled as well, so later exits cannot fire this trigger again
            // until RegenerateStuff enables it.
            if (!DidSpawnNextBlock)
            {
                DidSpawnNextBlock = true;
                GetComponent<Collider2D>().enabled = false;
                GenerateBlock();
            }
        }
    }

    public void GenerateStuff()
    {
        if (ObjectsToDestroyOnRegenerate == null)
        {
            ObjectsToDestroyOnRegenerate = new List<GameObject>();
        }

        if (FuelPositions != null)
        {
            if (FuelPositions.Length > 0)
            {
                
                // In endless mode the count is rerolled each time, from 0 up to one less than the
                // number of slots; with 3 slots it is 0, 1 or 2.
                if (GameManager.Instance.isEndless)
                {
                    fuelAmount = Random.Range(0, FuelPositions.Length);
                }
                else if (fuelAmount > FuelPositions.Length)
                {
                    // Outside endless mode the preset amount is only capped at the number of
                    // slots.
                    fuelAmount = FuelPositions.Length;
                }
               
                // Slots are filled in order, so only the first fuelAmount positions are ever used.
                for (int i = 0; i < fuelAmount; i++)
                {
                    // Each endless slot rolls 0 to 100. A roll above BonusSpawnChance skips the
                    // slot and raises CurrentSpawnClamp, which GenerateBlock uses as the floor for
                    // the next block's chance. A spawn resets the bonus chance instead, and
                    // outside endless mode every counted slot spawns.
                    if(GameManager.Instance.isEndless && Random.Range(0, 101) > BonusSpawnChance)
                    {
                        GameManager.Instance.bonusManager.CurrentSpawnClamp++;
                        continue;
                    }
                    else
                    {
                        GameManager.Instance.bonusManager.ResetBonusChance();
                        ObjectsToDestroyOnRegenerate.Add(Instantiate(BlockManager.Instance.massBonusPrefab, (Vector2)transform.position + FuelPositions[i], Quaternion.identity, transform));
                    }
                }
            }
        }

        // Below 1000 units only coins appear, each slot spawning when a 0 to 100 roll falls under
        // CoinSpawnChance.
        if (transform.position.y < 1000f)
        {
            for (int i = 0; i < CoinPositions.Length; i++)
            {
                if (Random.Range(0, 101) < CoinSpawnChance)
                {
                    ObjectsToDestroyOnRegenerate.Add(Instantiate(BlockManager.Instance.coinPrefab, (Vector2)transform.position + CoinPositions[i], Quaternion.identity, transform));
                }
            }
        }
        else
        {
            // For example, at y 1500 diamondChance is 15, so a slot that passes the coin roll
            // becomes a diamond when a second 0 to 100 roll is below 15.
            float diamondChance = transform.position.y * 0.01f; //increase 1f every 100 meters, with a max of 100% diamonds
            for (int i = 0; i < CoinPositions.Length; i++)
            {
                if (Random.Range(0, 101) < CoinSpawnChance)
                {
                    if (Random.Range(0, 101) < diamondChance)
                        ObjectsToDestroyOnRegenerate.Add(Instantiate(BlockManager.Instance.diamondPrefab, (Vector2)transform.position + CoinPositions[i], Quaternion.identity, transform));
                    else
                        ObjectsToDestroyOnRegenerate.Add(Instantiate(BlockManager.Instance.coinPrefab, (Vector2)transform.position + CoinPositions[i], Quaternion.identity, transform));
                }
            }
        }

        if (GameManager.Instance.isEndless)
        {
            RequestBonus();
        }

        // The kit has to be applied before the two spawn calls, since it swaps in the platform and
        // wall prefabs and the wall width those calls use.
        SelectEnvironment(EnvironmentManager.currentEnvironment);

        SpawnPrefabOnSprite(platform);
        // Walls take the kit's width and the placeholder's height; platforms take the
        // placeholder's width and keep their own height.
        SpawnPrefabOnSprite(wall, true, true);

        // Spawn Teleporters
        if (TeleportPrefab != null)
        {
            var teleport = Instantiate(TeleportPrefab, transform);
            ObjectsToDestroyOnRegenerate.Add(teleport);

            // The Teleport found in the new prefab acts as the sender and is moved to the sender
            // anchor; its reciever reference is moved to the second anchor.
            var teleportSender = teleport.GetComponentInChildren<Teleport>().transform;
            teleportSender.transform.position = TeleportSenderPosition.position;
            teleportSender.transform.rotation = TeleportSenderPosition.rotation;

            var teleportReciever = teleportSender.GetComponent<Teleport>().reciever;
            teleportReciever.transform.position = TeleportRecieverPosition.position;
            teleportReciever.transform.rotation = TeleportRecieverPosition.rotation;
        }

        if (CustomElements.Count > 0)
        {
            for (int i = 0; i < CustomElements.Count; i++)
            {
                ObjectsToDestroyOnRegenerate.Add(Instantiate(CustomElements[i], (Vector2)transform.position + PrefabsPosition[i], PrefabsRotations[i], transform));
            }
        }
    }

    /// <summary>
    /// Destroys everything this block spawned and resets the list, so a later GenerateStuff starts
    /// from an empty list.
    /// </summary>
    public void OnDisable()
    {
        if (ObjectsToDestroyOnRegenerate != null)
        {
            for (int i = ObjectsToDestroyOnRegenerate.Count - 1; i >= 0; i--)
            {
                Destroy(ObjectsToDestroyOnRegenerate[i].gameObject);
            }
        }

        ObjectsToDestroyOnRegenerate = new List<GameObject>();
    }

    /// <summary>
    /// Reactivating every child matters because SpawnPrefabOnSprite hid the placeholder sprites and
    /// SearchSprites only finds active renderers. Without it, a regenerated block would get no
    /// platforms or walls.
    /// </summary>
    public void RegenerateStuff()
    {
        GetComponent<Collider2D>().enabled = true;
        DidSpawnNextBlock = false;
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }

        GenerateStuff();
    }

    private void GenerateBlock()
    {
        // GetNextBlock has already set the prefab's collider and CoinSpawnChance, so the new
        // instance carries those values.
        var block = Instantiate(BlockManager.Instance.GetNextBlock(transform.position.y), new Vector3(transform.position.x, transform.position.y + NextBlockPosition.y), Quaternion.identity).GetComponent<AdaptiveBlock>();
        BlockManager.Instance.AddBlockToPool(block);
        block.SetPreviousBlock(gameObject);

        if (RenderInFront)
            block.SetBlockToFront();

        // The new block's bonus chance falls with height and never drops below CurrentSpawnClamp.
        // A base of 10 at y 250 gives 10 - 0.5 * 10 * 0.5 = 7.5, and at y 1000 it reaches 0 before
        // clamping.
        block.BonusSpawnChance = Mathf.Clamp(block.BonusSpawnChance - 0.5f * block.BonusSpawnChance * (block.transform.position.y / 500f),GameManager.Instance.bonusManager.CurrentSpawnClamp, float.MaxValue);

        block.GenerateStuff();
        // The dead zone sits half a block spacing (11.5) below this block, so it follows the
        // player upward.
        BlockManager.Instance.GetDeadZone().transform.position = new Vector3(transform.position.x, transform.position.y - (NextBlockPosition.y / 2));
        // Only the block below this one is removed, after a one second delay, leaving this block
        // and the new one in place.
        if (previousBlock != null)
            Destroy(previousBlock, 1f);
    }

    /// <summary>
    /// Replaces each child sprite tagged like spawnedObject with a parented copy of spawnedObject
    /// at the same position and rotation, resizing the copy according to the two flags.
    /// </summary>
    private void SpawnPrefabOnSprite(GameObject spawnedObject, bool resizeX = true, bool resizeY = false)
    {
        if (!spawnedObject) return;

        var sprites = SearchSprites(spawnedObject.tag);

        if (ObjectsToDestroyOnRegenerate == null)
        {
            ObjectsToDestroyOnRegenerate = new List<GameObject>();
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            GameObject go = Instantiate(spawnedObject, sprites[i].transform.position, sprites[i].transform.rotation, transform);

            // remove object on regeneration on restart
            ObjectsToDestroyOnRegenerate.Add(go);

            var spriteRenderer = go.GetComponent<SpriteRenderer>();

            // Raising the sorting order by one draws this block's copies over those of blocks not
            // marked RenderInFront.
            if (RenderInFront)
                spriteRenderer.sortingOrder++;

            if (resizeX && resizeY)
            {
                spriteRenderer.size = new Vector2(WallSizeX, sprites[i].size.y);
            }
            else if (resizeX)
            {
                spriteRenderer.size = new Vector2(sprites[i].size.x, spriteRenderer.size.y);
            }
            else
            {
                spriteRenderer.size = new Vector2(spriteRenderer.size.x, sprites[i].size.y);
            }

            // Deactivate only on generation on start
            sprites[i].gameObject.SetActive(false);

            // A placeholder with CustomPlatform passes its behaviour to a new CustomPlatform on
            // the copy. Otherwise a platform copy becomes KillZone.SafePlatform, so with several
            // platforms the last one processed wins.
            var platTemp = sprites[i].GetComponent<CustomPlatform>();
            if (platTemp)
            {
                var cpltf = go.AddComponent<CustomPlatform>();
                cpltf.SetPlatformBehaviour(platTemp);
            }
            else if(spawnedObject.tag == platform.tag)
            {
                KillZone.SafePlatform = go;
            }

            var pSystem = go.GetComponentInChildren<ParticleSystem>();

            if(pSystem != null)
            {
                var shape = pSystem.shape;
                // The particle shape is stretched to the placeholder's height, and the first child
                // is offset 1.172 units on x toward the block origin's side: left for copies at
                // positive local x, right otherwise.
                shape.scale = new Vector3(shape.scale.x, sprites[i].size.y);

                go.transform.GetChild(0).localPosition = new Vector3(go.transform.localPosition.x > 0 ? -1.172f : 1.172f, 0f);
            }
        }
    }

    private SpriteRenderer[] SearchSprites(string tag)
    {
        // This includes this object's own renderer if it has the tag, and it skips inactive
        // children.
        return GetComponentsInChildren<SpriteRenderer>().Where(obj => obj.CompareTag(tag)).ToArray();
    }

    private void RequestBonus()
    {
        if (GameManager.Instance.bonusManager != null)
        {
            // When a 0 to 100 roll is under BonusSpawnChance, a random entry of bonusList is
            // placed at a random bonus slot; a block without bonus slots gets nothing.
            if (Random.Range(0, 101) < BonusSpawnChance)
            {
                var index = Random.Range(0, BonusPositions.Length);
                if (BonusPositions.Length > 0)
                {
                    ObjectsToDestroyOnRegenerate.Add(Instantiate(GameManager.Instance.bonusManager.bonusList[Random.Range(0, GameManager.Instance.bonusManager.bonusList.Length)], (Vector2)transform.position + BonusPositions[index], Quaternion.identity, transform));
                }
            }
        }
    }

    /// <summary>
    /// Needs ObjectsToDestroyOnRegenerate to exist, which GenerateStuff creates. It adds a platform
    /// 10 units wider under the block, then lengthens every child renderer whose name contains
    /// "wall", in any case, by 10 units and shifts it 5 down.
    /// </summary>
    public void SpawnStartingPlatform()
    {
        var platformObject = Instantiate(platform);
        platformObject.transform.SetParent(transform);
        platformObject.transform.localPosition = new Vector3(-2.65f, -6.5f);
        platformObject.name = "_STARTING PLATFORM";
        var platformSprite = platformObject.GetComponent<SpriteRenderer>();
        platformSprite.size += Vector2.right * 10f;
        ObjectsToDestroyOnRegenerate.Add(platformObject);

        var walls = GetComponentsInChildren<SpriteRenderer>().Where(obj => obj.name.ToLower().Contains("wall")).ToArray();

        for (int i = 0; i < walls.Length; i++)
        {
            walls[i].size += new Vector2(0, 10);
            walls[i].transform.localPosition -= Vector3.up * 5f;
        }
    }

    public void SpawnFinishingPlatform()
    {
        var checkerBoard = Instantiate(BlockManager.Instance.FinishingCheckerboard);
        checkerBoard.transform.SetParent(transform);
        checkerBoard.transform.localPosition = new Vector3(-2.75f, 6f);
    }

    /// <summary>
    /// The kit replaces wall, platform and wall width only when it supplies both prefabs; otherwise
    /// the current ones stay.
    /// </summary>
    void SelectEnvironment(EnvironmentKit environmentKit)
    {
        if (environmentKit.wall != null && environmentKit.platform != null)
        {
            WallSizeX = environmentKit.wallSizeX;
            wall = environmentKit.wall;
            platform = environmentKit.platform;
        }
    }
}
