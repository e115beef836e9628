/*
 * Builds the main scene's game data in code: seven sections, the seven levels that refer to them
 * by index, the BlockManager's pickups and special pieces, and the three quest pools. Section
 * gives every section the same trigger, walls and spawn positions. AddCustom, AddChest and
 * AddTeleport then add the extras. Node, Placeholder, Box and Circle are the small builders that
 * everything else is made from, so positions are always local to the given parent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main scene's game data: the sections and levels (LevelManager), the BlockManager's prefabs
/// and the quests. A section is 11.5 tall around its origin; its placeholder sprites carry the
/// kits' platform and wall tags, and AdaptiveBlock puts the selected kit's prefabs in their place.
/// </summary>
public static partial class MainScene
{
    const string PlatformTag = "Platform";
    const string WallTag = "Wall";
    /// <summary>
    /// This value is also the height of each section's trigger and of both wall placeholders.
    /// </summary>
    const float SectionHeight = 11.5f;

    public static LevelManager CreateLevelManager()
    {
        using (EngineHost.Assets())
        {
            var props = CreatePlatformProperties();
            // After the difficulty, each triple is x, y, width. This section gets platforms at
            // (-1.5, -3) and (1.5, 1), both 2.5 wide.
            var plain = Section("Section Plain", 0, -1.5f, -3f, 2.5f, 1.5f, 1f, 2.5f);

            var chest = Section("Section Chest", 0, 0f, -1f, 3f);
            // The chest sits at the section's centre, above the single 3-wide platform at y -1.
            AddChest(chest.transform, 0f, 0f);

            var sticky = Section("Section Sticky", 0, 1.5f, 3f, 2.5f);
            AddCustom(sticky, props, PlatformType.stick, -1.5f, -3f);
            AddCustom(sticky, props, PlatformType.falling, 1.5f, 0f);

            var teleport = Section("Section Teleport", 0, -1.5f, -3f, 2.5f, 1.5f, 3f, 2.5f);
            AddTeleport(teleport, new Vector2(1.5f, -2.5f), new Vector2(-1.5f, 2f));

            var moving = Section("Section Moving", 1, 1.5f, 3f, 2.5f);
            AddCustom(moving, props, PlatformType.moving, 0f, -3f);
            AddCustom(moving, props, PlatformType.ice, -1.5f, 0.5f);

            var bounce = Section("Section Bounce", 1, -1.5f, 3f, 2.5f);
            AddCustom(bounce, props, PlatformType.bounce, 1.5f, -3f);
            AddCustom(bounce, props, PlatformType.regenerateHp, -1f, 0f);

            var hard = Section("Section Hard", 2, 1.5f, -1.5f, 2f);
            // Replaces the three fuel positions that Section gives every section with these two.
            hard.FuelPositions = new[] { new Vector2(0f, 1f), new Vector2(1.5f, 4f) };
            AddCustom(hard, props, PlatformType.falling, -1.5f, -3f);
            AddCustom(hard, props, PlatformType.moving, 1f, 0.5f);
            AddCustom(hard, props, PlatformType.bounce, -1f, 3.5f);

            var manager = ScriptableObject.CreateInstance<LevelManager>();
            manager.name = "LevelManager";
            manager.AllBlocks = new List<GameObject>();
            // The order here sets the indices the levels use: 0 plain, 1 chest, 2 sticky, 3
            // teleport, 4 moving, 5 bounce, 6 hard.
            foreach (var block in new[] { plain, chest, sticky, teleport, moving, bounce, hard })
            {
                manager.AllBlocks.Add(block.gameObject);
            }
            // NewLevel takes the number, the reward, then section indices in order. Level 3, for
            // example, is sticky, teleport, bounce, plain, with reward 200.
            manager.Levels = new List<Level>
            {
                NewLevel(1, 100, 0, 2, 0),
                NewLevel(2, 150, 0, 1, 3),
                NewLevel(3, 200, 2, 3, 4, 0),
                NewLevel(4, 250, 4, 5, 1, 6),
                NewLevel(5, 300, 5, 6, 4, 6, 3),
                NewLevel(6, 350, 1, 4, 2, 5, 0),
                NewLevel(7, 400, 3, 5, 6, 2, 4, 0),
            };
            return manager;
        }
    }

    /// <summary>
    /// Sets the BlockManager's prefabs; the LevelManager is created here unless the scene has set
    /// one already (the level select screen must share it).
    /// </summary>
    public static void FillBlockManager(BlockManager bm)
    {
        using (EngineHost.Assets())
        {
            if (bm.levelManager == null)
            {
                bm.levelManager = CreateLevelManager();
            }
            // Each tile is twice the radius across: 0.8 for the mass bonus, 0.6 for coin and
            // diamond.
            bm.massBonusPrefab = BonusPrefab("MassBonus", 0.4f);
            bm.coinPrefab = BonusPrefab("Coin", 0.3f);
            bm.diamondPrefab = BonusPrefab("Diamond", 0.3f);

            // The pit stop is a full section with one 6-wide platform at y -4.5. Its trigger child
            // sits 1 higher and spans 9, the section's full width.
            var pitStop = Section("PitStop", 0, 0f, -4.5f, 6f);
            var pitTrigger = Node("PitStopTrigger", pitStop.transform, 0f, -3.5f);
            Box(pitTrigger, 9f, 1f, true);
            pitTrigger.AddComponent<PitStopTrigger>();
            bm.PitStop = pitStop.gameObject;

            // The dead zone is unparented, placed at the origin, and 40 wide, much wider than a
            // section's 9.
            var deadZone = Node("DeadZone", null, 0f, 0f);
            Box(deadZone, 40f, 2f, true);
            deadZone.AddComponent<DeadZone>();
            bm.DeadZone = deadZone;

            bm.StartingBlock = Section("StartingBlock", 0, 1.5f, 1f, 2.5f).gameObject;

            var board = Placeholder("FinishingCheckerboard", null, "Untagged", 0f, 0f, 6f, 0.5f);
            Box(board, 6f, 0.5f, false);
            // A trigger 12 by 1 is offset 2.75 right and 0.5 up, so it covers x from -3.25 to 8.75
            // and y from 0 to 1. It sits beside the solid 6 by 0.5 box.
            Box(board, 12f, 1f, true).offset = new Vector2(2.75f, 0.5f);
            var finish = board.AddComponent<Finish>();
            // Both fanfares start inactive: the left one at x -2, the right one at x 2.
            finish.FanfareLeft = ParticlesChild("FanfareLeft", board.transform, -2f);
            finish.FanfareRight = ParticlesChild("FanfareRight", board.transform, 2f);
            bm.FinishingCheckerboard = board;

            var flag = Placeholder("HeightRecordFlag", null, "Untagged", 0f, 0f, 0.5f, 1f);
            // The record trigger is 40 wide but only 0.5 tall.
            Box(flag, 40f, 0.5f, true);
            flag.AddComponent<HeightRecord>().particles = ParticlesChild("RecordParticles", flag.transform, 0f);
            bm.heightRecordFlag = flag;
        }
    }

    public static QuestManager CreateQuestManager()
    {
        using (EngineHost.Assets())
        {
            var manager = ScriptableObject.CreateInstance<QuestManager>();
            manager.name = "QuestManager";
            // Eleven daily quests get ids 0 to 10 in this order. The same target can appear twice
            // with different amounts.
            manager.AllDailyQuests = Quests(QuestType.Daily,
                Quest(TargetType.SpendTimeInMidAir, 15, RewardType.Coins, 100),
                Quest(TargetType.FlyXDistance, 200, RewardType.Coins, 100),
                Quest(TargetType.CollectXFlames, 15, RewardType.Coins, 150),
                Quest(TargetType.BounceOnXPlatforms, 3, RewardType.Coins, 150),
                Quest(TargetType.GetStuckInXPlatforms, 3, RewardType.Coins, 150),
                Quest(TargetType.TeleportXTimes, 2, RewardType.Coins, 200),
                Quest(TargetType.BreakXPlatforms, 3, RewardType.Coins, 150),
                Quest(TargetType.CollectXMagnet, 2, RewardType.Coins, 200),
                Quest(TargetType.CollectXRocket, 2, RewardType.Flaky, RewardSkin),
                Quest(TargetType.SpendTimeInMidAir, 60, RewardType.Coins, 250),
                Quest(TargetType.DieXTimes, 5, RewardType.Coins, 100));
            // Six weekly quests get ids 0 to 5.
            manager.AllWeeklyQuests = Quests(QuestType.Weekly,
                Quest(TargetType.FlyXDistance, 5000, RewardType.Coins, 1000),
                Quest(TargetType.CollectXFlames, 150, RewardType.Coins, 1000),
                Quest(TargetType.SpendTimeInMidAir, 600, RewardType.Coins, 1000),
                Quest(TargetType.TeleportXTimes, 20, RewardType.Coins, 1500),
                Quest(TargetType.CollectXRocket, 10, RewardType.Coins, 1500),
                Quest(TargetType.DieXTimes, 50, RewardType.Coins, 800));
            // One chain: each claimed quest is replaced by the next. RewardAmount of a View quest is
            // the kit it opens (EnvironmentScreenManager shows that quest's target for a locked kit).
            manager.AllPermanentQuests = Quests(QuestType.Permanent,
                Quest(TargetType.FinishXLevel, 1, RewardType.Coins, 300),
                Quest(TargetType.FlyXDistance, 500, RewardType.View, 1),
                Quest(TargetType.CollectXFlames, 50, RewardType.Flaky, RewardSkin),
                Quest(TargetType.FinishXLevel, 5, RewardType.View, 2));
            // Links the quests 0→1→2→3. The i + 1 bound stops one short, so the last quest gets no
            // next quest.
            for (int i = 0; i + 1 < manager.AllPermanentQuests.Length; i++)
            {
                manager.AllPermanentQuests[i].nextQuest = manager.AllPermanentQuests[i + 1];
            }
            return manager;
        }
    }

    static IQuest Quest(TargetType target, float amount, RewardType reward, int rewardAmount)
    {
        var quest = ScriptableObject.CreateInstance<IQuest>();
        quest.questType = target;
        quest.TargetAmount = amount;
        quest.rewardType = reward;
        quest.RewardAmount = rewardAmount;
        // The text holds "15" where QuestObject puts the target.
        quest.LocalizationKey = "UI/Quests/" + target;
        return quest;
    }

    /// <summary>
    /// Ids run 0 to n-1 in each pool: QuestManager.GetRandomQuests draws an index and looks it up
    /// as an id.
    /// </summary>
    static IQuest[] Quests(QuestType type, params IQuest[] quests)
    {
        for (int i = 0; i < quests.Length; i++)
        {
            // Id, type and name are set only here, so quests made by Quest lack them until they
            // pass through this method. Names read "Daily 0", "Weekly 5".
            quests[i].Id = i;
            quests[i].type = type;
            quests[i].name = type + " " + i;
        }
        return quests;
    }

    static Level NewLevel(int number, int reward, params int[] blocks)
    {
        // Each listed index becomes one Block with fuelAmount 2. Indices are not checked against
        // AllBlocks here.
        var level = new Level { Name = "Level " + number, Reward = reward };
        foreach (int index in blocks)
        {
            level.blocks.Add(new Block { index = index, fuelAmount = 2 });
        }
        return level;
    }

    /// <summary>
    /// A section: the trigger whose exit spawns the next one, two wall placeholders, plain
    /// platform placeholders (x, y, width triples), fuel, coin and bonus positions.
    /// </summary>
    static AdaptiveBlock Section(string name, int difficulty, params float[] platforms)
    {
        // A section is built at the origin with no parent. Its trigger is 9 wide and SectionHeight
        // tall.
        var go = Node(name, null, 0f, 0f);
        Box(go, 9f, SectionHeight, true);
        // Walls centred at x ±3.4 and 2.4 wide leave the open space between x -2.2 and 2.2.
        Placeholder("LeftWall", go.transform, WallTag, -3.4f, 0f, 2.4f, SectionHeight);
        Placeholder("RightWall", go.transform, WallTag, 3.4f, 0f, 2.4f, SectionHeight);
        // Only whole triples are read. One or two leftover values are ignored, and with no values
        // the section has walls but no plain platforms.
        for (int i = 0; i + 2 < platforms.Length; i += 3)
        {
            Placeholder("Platform", go.transform, PlatformTag, platforms[i], platforms[i + 1], platforms[i + 2], 0.5f);
        }

        var block = go.AddComponent<AdaptiveBlock>();
        block.Difficulty = difficulty;
        block.fuelAmount = 2;
        // These are defaults shared by every section; a caller may replace them afterwards, as the
        // hard section does.
        block.FuelPositions = new[] { new Vector2(-1.5f, -1f), new Vector2(1.5f, 1.5f), new Vector2(0f, 4.5f) };
        block.CoinSpawnChance = 50;
        block.CoinPositions = new[]
        {
            new Vector2(-1f, -4.5f), new Vector2(0f, -4.5f), new Vector2(1f, -4.5f),
            new Vector2(-1f, 2.5f), new Vector2(0f, 2.5f), new Vector2(1f, 2.5f),
        };
        block.BonusPositions = new[] { new Vector2(0f, 4f) };
        // The lists and arrays are empty rather than null.
        block.NextPossibleBlocks = new GameObject[0];
        block.PrefabsPosition = new List<Vector2>();
        block.PrefabsRotations = new List<Quaternion>();
        block.CustomElements = new List<GameObject>();
        return block;
    }

    static CustomPlatformClass CreatePlatformProperties()
    {
        var props = ScriptableObject.CreateInstance<CustomPlatformClass>();
        props.name = "PlatformProperties";
        props.stickMaterial = new PhysicsMaterial2D();
        // One blank sprite serves as both the highlight sprite and the falling mask.
        props.hightlightSprite = props.fallingMaskSprite = Blank("Blank");
        props.hightlightOffset = 0.1f;
        props.icePrefab = Placeholder("Ice", null, "Untagged", 0f, 0f, 2.5f, 0.6f);
        props.stickPrefab = Placeholder("Sticky", null, "Untagged", 0f, 0f, 2.5f, 0.6f);
        props.regeneratePrefab = Placeholder("Regenerate", null, "Untagged", 0f, 0f, 2.5f, 0.6f);
        props.jumpPrefab = Placeholder("Jump", null, "Untagged", 0f, 0f, 2.5f, 0.6f);
        // The jump prefab is the only one given a collider: a 2.5 by 0.8 trigger, taller than its
        // 0.6 tile, plus BounceTrigger.
        Box(props.jumpPrefab, 2.5f, 0.8f, true);
        props.jumpPrefab.AddComponent<BounceTrigger>();
        return props;
    }

    /// <summary>
    /// A platform placeholder with its behaviour; SpawnPrefabOnSprite copies it onto the kit's
    /// platform (which brings the solid and trigger colliders).
    /// </summary>
    static void AddCustom(AdaptiveBlock block, CustomPlatformClass props, PlatformType type, float x, float y)
    {
        // Named after the type, for example "bouncePlatform", with the same 2.5 by 0.5 size as
        // plain platforms.
        var go = Placeholder(type + "Platform", block.transform, PlatformTag, x, y, 2.5f, 0.5f);
        var platform = go.AddComponent<CustomPlatform>();
        platform.customPlatformProps = props;
        platform.platformType = type;
        platform.positionOffset = new Vector2(1f, 0f);
        platform.speed = 1f;
        // Falling platforms get a delay of 0.5. Every other type gets 0.
        platform.delay = type == PlatformType.falling ? 0.5f : 0f;
    }

    static void AddChest(Transform section, float x, float y)
    {
        var go = Placeholder("Chest", section, "Boost", x, y, 1f, 1f);
        go.AddComponent<ParticleSystem>().emissionRate = 20;
        Box(go, 1f, 1f, true);
        // The coin prefab is unparented and 0.5 across, with a trigger of radius 0.25.
        var coin = Placeholder("ChestCoin", null, "Untagged", 0f, 0f, 0.5f, 0.5f);
        Circle(coin, 0.25f);
        go.AddComponent<Chest>().CoinPrefab = coin;
    }

    /// <summary>
    /// The teleport prefab (sender with Teleport, receiver) and the section's two marks where
    /// GenerateStuff puts them; the receiver's right axis (up here) is the exit direction.
    /// </summary>
    static void AddTeleport(AdaptiveBlock block, Vector2 sender, Vector2 reciever)
    {
        // The prefab is its own root object. The section keeps a reference to it plus two marks,
        // and only the marks are its children.
        var prefab = Node("Teleport", null, 0f, 0f);
        var senderObject = Placeholder("Sender", prefab.transform, "Untagged", 0f, 0f, 1f, 1f);
        Circle(senderObject, 0.5f);
        var recieverObject = Placeholder("Reciever", prefab.transform, "Untagged", 0f, 0f, 1f, 1f);
        recieverObject.AddComponent<TeleportReciever>();
        // The sender is given the receiver's transform from the same prefab.
        senderObject.AddComponent<Teleport>().reciever = recieverObject.transform;

        block.hasTeleport = true;
        block.TeleportPrefab = prefab;
        block.TeleportSenderPosition = Node("TeleportSender", block.transform, sender.x, sender.y).transform;
        block.TeleportRecieverPosition = Node("TeleportReciever", block.transform, reciever.x, reciever.y).transform;
        block.TeleportRecieverPosition.rotation = Quaternion.Euler(0f, 0f, 90f);
    }

    /// <summary>
    /// A pickup the blob collects: tag Bonus, a trigger on the Default layer, named as
    /// BonusManager.ActivateBonus matches it.
    /// </summary>
    static GameObject BonusPrefab(string name, float radius)
    {
        var go = Placeholder(name, null, "Bonus", 0f, 0f, 2 * radius, 2 * radius);
        Circle(go, radius);
        return go;
    }

    static GameObject ParticlesChild(string name, Transform parent, float x)
    {
        var go = Node(name, parent, x, 0f);
        go.AddComponent<ParticleSystem>();
        go.SetActive(false);
        return go;
    }

    static GameObject Node(string name, Transform parent, float x, float y)
    {
        var go = new GameObject(name);
        // SetParent keeps the world position, but localPosition is set right after, so x and y
        // always end up relative to the parent, or to the world when the parent is null.
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static GameObject Placeholder(string name, Transform parent, string tag, float x, float y, float width, float height)
    {
        var go = Tile(name, parent, new Vector3(x, y, 0f), new Vector2(width, height));
        // The tag is applied after Tile has made the sprite object.
        go.tag = tag;
        return go;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        // The trigger flag decides whether the box blocks movement or only detects overlaps.
        box.isTrigger = trigger;
        return box;
    }

    static void Circle(GameObject go, float radius)
    {
        var circle = go.AddComponent<CircleCollider2D>();
        circle.radius = radius;
        // Circles built here are always triggers.
        circle.isTrigger = true;
    }
}
