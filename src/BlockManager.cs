/*
 * Chooses, spawns and tracks the blocks that make up the climb, as a scene singleton reached
 * through Instance. Awake sorts levelManager's prefabs into easy, medium and hard arrays by
 * Difficulty. In endless mode SpawnFirstEndlessBlocks places two blocks, and each AdaptiveBlock
 * then calls GetNextBlock for its successor; SpawnTheLevelQueue lays out a fixed level instead.
 * Spawned blocks go into BlocksPool so ClearOtherBlocksOnRestart can destroy them, and one dead
 * zone is created on first request and reused.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class BlockManager : MonoBehaviour
{

    public static BlockManager Instance;

    public LevelManager levelManager;

    private List<AdaptiveBlock> BlocksPool = new List<AdaptiveBlock>();

    public GameObject massBonusPrefab;
    public GameObject coinPrefab;
    public GameObject diamondPrefab;
    public GameObject PitStop;
    public GameObject DeadZone;
    private GameObject deadZoneRef;

    public GameObject StartingBlock;
    public GameObject FinishingCheckerboard;
    public GameObject heightRecordFlag;
    private GameObject spawnedRecordFlag;

    public float MediumDistanceTreshold = 125f;
    public float HardDistanceTreshold = 300f;
    public float InfiniteDistanceTreshold = 500f;

    private GameObject[] EasyBlocks;
    private GameObject[] MediumBlocks;
    private GameObject[] HardBlocks;

    public Vector3 StartingBlockSpawnPosition = new Vector3(0.41f, 0, 1.92f);

    private int LastBlockIndex;
    private GameObject NextBlockToSpawn;
    private int NumberOfBlocksSpawned;
    private System.Random round;

    void Awake()
    {
        // A later instance does not replace the first one.
        if (Instance == null)
        {
            Instance = this;
        }

        // The System.Random used for prefab choice is seeded from a Unity roll of 0 to 99, so it
        // yields one of 100 possible sequences.
        round = new System.Random(UnityEngine.Random.Range(0, 100));

        EasyBlocks = levelManager.AllBlocks.Where((block) => { return block.GetComponent<AdaptiveBlock>().Difficulty == 0; }).ToArray();
        MediumBlocks = levelManager.AllBlocks.Where((block) => { return block.GetComponent<AdaptiveBlock>().Difficulty == 1; }).ToArray();
        HardBlocks = levelManager.AllBlocks.Where((block) => { return block.GetComponent<AdaptiveBlock>().Difficulty == 2; }).ToArray();
    }
    public GameObject GetDeadZone()
    {
        if (deadZoneRef == null)
        {
            deadZoneRef = Instantiate(DeadZone);
        }

        deadZoneRef.SetActive(true);

        return deadZoneRef;
    }

    public void AddBlockToPool(AdaptiveBlock block)
    {
        BlocksPool.Add(block);
    }

    public void ClearOtherBlocksOnRestart()
    {
        for (int i = 0; i < BlocksPool.Count; i++)
        {
            // Blocks already destroyed, such as those AdaptiveBlock removes below the player,
            // compare equal to null and are skipped.
            if (BlocksPool[i] != null)
            {
                Destroy(BlocksPool[i].gameObject);
            }
        }
        BlocksPool = new List<AdaptiveBlock>();
    }

    public void ResetBlocks()
    {
        // Resetting the count restarts the pit stop schedule in GetNextBlock.
        NumberOfBlocksSpawned = 0;
        GetDeadZone().SetActive(false);
    }

    /// <summary>
    /// Picks a prefab uniformly from the tier, and an unknown difficulty falls back to easy. The
    /// tier used must not be empty, or the index throws.
    /// </summary>
    GameObject RoundRobin(int difficulty)
    {
        switch (difficulty)
        {
            case 0:
                return EasyBlocks[round.Next(0, EasyBlocks.Length)];
            case 1:
                return MediumBlocks[round.Next(0, MediumBlocks.Length)];
            case 2:
                return HardBlocks[round.Next(0, HardBlocks.Length)];
            default:
                return EasyBlocks[round.Next(0, EasyBlocks.Length)];
        }
    }

    int DifficultyRobin(params int[] difficulties)
    {
        // Duplicated entries weight the result: {0, 1, 1, 2, 2} gives easy 1 in 5, and medium and
        // hard 2 in 5 each.
        return difficulties[UnityEngine.Random.Range(0, difficulties.Length)];
    }

    //START GAME ENDLESS
    public void SpawnFirstEndlessBlocks()
    {
        if (spawnedRecordFlag)
        {
            Destroy(spawnedRecordFlag);
        }


        // Both blocks are populated before being moved, which works because everything they spawn
        // is parented to them; SpawnStartingPlatform must follow GenerateStuff.
        var block1 = Instantiate(StartingBlock);
        var block2 = Instantiate(GetNextBlock(0f));

        var b1 = block1.GetComponent<AdaptiveBlock>();
        var b2 = block2.GetComponent<AdaptiveBlock>();

        b1.RenderInFront = true;
        b2.RenderInFront = false;

        b1.GenerateStuff();
        b2.GenerateStuff();

        b1.SpawnStartingPlatform();

        block1.transform.position = StartingBlockSpawnPosition;
        // The second block sits 11.5 above the first, while blocks spawned later by AdaptiveBlock
        // go 23 above the block that spawned them.
        block2.transform.position = (Vector2)StartingBlockSpawnPosition + new Vector2(0, 11.5f);

        AddBlockToPool(b1);
        AddBlockToPool(b2);
        if(GameManager.Instance.HighScore > 10)
        {
            spawnedRecordFlag = SpawnHeightRecordObject(GameManager.Instance.HighScore);
        }
    }

    //START GAME LEVELS
    public float SpawnTheLevelQueue(int LevelNumber)
    {
        // Interstitials are requested for one-based level 7, every third level from 13 to 49 and
        // every even level above 50; level 16, for example, gives (16 - 10) % 3 == 0.
        if (LevelNumber+1 == 7)
        {
            GameManager.Instance.interfaceReference.GetComponent<AdManager>().RequestInterstitial();
        }
        else if (LevelNumber + 1 > 10 && LevelNumber + 1 <= 50)
        {
            if ((LevelNumber + 1 - 10) % 3 == 0)
            {
                GameManager.Instance.interfaceReference.GetComponent<AdManager>().RequestInterstitial();
            }
        }
        else if (LevelNumber + 1 > 50)
        {
            if ((LevelNumber + 1 ) % 2 == 0)
            {
                GameManager.Instance.interfaceReference.GetComponent<AdManager>().RequestInterstitial();
            }
        }

        ClearOtherBlocksOnRestart();
        var Blocks = levelManager.GetBlocks(LevelNumber);

        
        for (int i = 0; i < Blocks.Count; i++)
        {
            var b = Instantiate(levelManager.GetBlockPrefab(Blocks[i].index));
            b.transform.position = (StartingBlockSpawnPosition + new Vector3(0, 11.5f) * i);
            // Level blocks have their trigger colliders off, so leaving them never spawns endless
            // successors, and they always roll coins at chance 100.
            b.GetComponent<BoxCollider2D>().enabled = false;
            var block = b.GetComponent<AdaptiveBlock>();
            block.CoinSpawnChance = 100;
            block.fuelAmount = Blocks[i].fuelAmount;
            AddBlockToPool(block);
            block.GenerateStuff();
            // A one-block level gets both the starting and the finishing platform.
            if (i == 0)
                block.SpawnStartingPlatform();
            if(i == Blocks.Count -1)
            {
                block.SpawnFinishingPlatform();
            }
        }

        return levelManager.GetLevelHeight(LevelNumber);
    }

    public void SpawnBlocksOnLevel()
    {
        // Repopulates every active block in the scene and gives a starting platform to those below
        // y 10.
        var spawnedBlocks = FindObjectsOfType<AdaptiveBlock>();
        for (int i = 0; i < spawnedBlocks.Length; i++)
        {
            spawnedBlocks[i].GenerateStuff();
            if (spawnedBlocks[i].transform.position.y < 10f)
                spawnedBlocks[i].SpawnStartingPlatform();
        }
    }

    #region "SPAWN PITSTOP ON RESTART"

    private UnityEngine.GameObject SpawnHeightRecordObject(float hightScore)
    {
        if (hightScore > 10)
        {
            // The flag stands 0.25 above the high score height.
            return Instantiate(heightRecordFlag, Vector3.up * (hightScore + 0.25f), Quaternion.identity);
        }
        return null;
    }
    #endregion


    #region "SPAWN NEXT BLOCK ON PAST TREASH"
    public GameObject GetNextBlock(float currentPosition)
    {
        NumberOfBlocksSpawned++;
        GameObject NextBlock;

        // && binds tighter than ||, so pit stops come at spawn counts 16, 34, 51, 68 and so on,
        // while 17 is excluded.
        if (NumberOfBlocksSpawned == 16 || NumberOfBlocksSpawned % 17 == 0 && NumberOfBlocksSpawned != 17)
        {
            NextBlock = PitStop;
        }
        else if (NextBlockToSpawn != null)
        {
            // A successor queued by the previous pick takes priority over a random one. A due pit
            // stop overrides it and leaves it queued, unless the pit stop queues its own.
            NextBlock = NextBlockToSpawn;
            NextBlockToSpawn = null;
        }
        else
        {
            int difficulty = 0;

            // With the default thresholds: below 125 only easy blocks, up to 300 easy or medium,
            // up to 500 any tier evenly, and beyond that weighted toward harder tiers.
            if (currentPosition < MediumDistanceTreshold)
            {
                NextBlock = RoundRobin(0);
            }
            else if (currentPosition >= MediumDistanceTreshold && currentPosition < HardDistanceTreshold)
            {
                difficulty = DifficultyRobin(new[] {0, 1});
                NextBlock = RoundRobin(difficulty);
            }
            else if (currentPosition >= HardDistanceTreshold && currentPosition < InfiniteDistanceTreshold)
            {
                difficulty = DifficultyRobin(new[] {0, 1, 2});
                NextBlock = RoundRobin(difficulty);
            }
            else
            {
                difficulty = DifficultyRobin(new[] {0, 1, 1, 2, 2});
                NextBlock = RoundRobin(difficulty);
            }
        }

        // These settings are written on the returned prefab itself, so each instance made from it
        // starts with them. At height 350 the coin chance is 50, at 560 it is 80, and from 700 up
        // it is 100.
        NextBlock.GetComponent<BoxCollider2D>().enabled = true;

        var adaptiveBlock = NextBlock.GetComponent<AdaptiveBlock>();

        adaptiveBlock.CoinSpawnChance = Mathf.Clamp((int)(100 * (currentPosition / 700f)), 50, 100);

        // When the chosen prefab lists NextPossibleBlocks, one of them is queued to be the
        // following block.
        if(adaptiveBlock.NextPossibleBlocks != null && adaptiveBlock.NextPossibleBlocks.Length > 0)
        {
            int index = UnityEngine.Random.Range(0, adaptiveBlock.NextPossibleBlocks.Length);
            NextBlockToSpawn = adaptiveBlock.NextPossibleBlocks[index];
        }
        
        return NextBlock;
    }

    #endregion
}
