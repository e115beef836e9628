/*
 * Builds the main scene in code. A level manager and the interface, blob, bonus and environment
 * prefabs are created inside the EngineHost.Assets() scope first. Then the camera with its walls
 * and kill zone is built, then GameManager, which receives those prefabs. Last comes the
 * EventSystem object, whose BlockManager gets the same LevelManager instance that the interface
 * prefab got. One StatsManager instance is handed to both the interface prefab and the bonus
 * manager. Every visual is a tiled blank sprite from Tile and Blank, and every effect is a bare
 * particle object from Particles.
 */
using UnityEngine;

/// <summary>
/// Build index 1: the camera first (GameManager's start reads Camera.main inside its Awake), then
/// GameManager with its prefabs, and the EventSystem object with BlockManager and GestureSystem
/// (ShowMenu destroys every scene root not tagged MainCamera or EventSystem).
/// </summary>
public static partial class MainScene
{
    public const int SkinCount = 36;
    /// <summary>
    /// A skin's position in these lists sets its terms. In MoneySkins, 16, 33 and 35 cost 0.99,
    /// 1.99 and 2.99. In AdSkins, 8, 13, 21 and 27 need 3, 5, 7 and 9 ads.
    /// </summary>
    static readonly int[] MoneySkins = { 16, 33, 35 };
    static readonly int[] AdSkins = { 8, 13, 21, 27 };
    const int RewardSkin = 30;

    public static void Build()
    {
        var stats = ScriptableObject.CreateInstance<StatsManager>();
        GameObject interfacePrefab, blobManagerPrefab, bonusManagerPrefab, environmentManagerPrefab;
        LevelManager levels;
        using (EngineHost.Assets())
        {
            levels = CreateLevelManager();
            interfacePrefab = CreateInterfacePrefab(stats, levels);
            blobManagerPrefab = CreateBlobManager();
            bonusManagerPrefab = CreateBonusManager(stats);
            environmentManagerPrefab = CreateEnvironmentManager();
        }

        CreateCamera();

        var gmObject = new GameObject("GameManager");
        gmObject.AddComponent<AudioSource>().volume = 0.6f;
        gmObject.AddComponent<AudioSource>().volume = 0.4f;
        var spawnPoint = new GameObject("SpawnPoint");
        spawnPoint.transform.SetParent(gmObject.transform);
        // The camera is orthographic with size 8 at y 0, so the view spans y -8 to 8, and the
        // spawn point sits 2.5 units above the bottom edge.
        spawnPoint.transform.position = new Vector3(0, -5.5f, 0);
        var gm = gmObject.AddComponent<GameManager>();
        gm.gameMode = GameManager.GameMode.Endless;
        gm.spawnPoint = spawnPoint.transform;
        gm.interfacePrefab = interfacePrefab;
        gm.blobManagerPrefab = blobManagerPrefab;
        gm.bonusManagerPrefab = bonusManagerPrefab;
        gm.environmentManagerPrefab = environmentManagerPrefab;
        gm.questManager = CreateQuestManager();

        var eventSystem = new GameObject("EventSystem");
        eventSystem.tag = "EventSystem";
        eventSystem.AddComponent<GestureSystem>().GestureThreshold = 100;
        var blocks = new GameObject("BlockManager");
        blocks.transform.SetParent(eventSystem.transform);
        // The BlockManager is a child of EventSystem, so it stays alive whenever that object does.
        var blockManager = blocks.AddComponent<BlockManager>();
        blockManager.levelManager = levels;
        FillBlockManager(blockManager);
    }

    static void CreateCamera()
    {
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        var camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 8;
        cam.AddComponent<AudioSource>().volume = 0.8f;
        // These tiles are children of the camera, so they scroll with it. At camera z -10, local z
        // 20 and 10 put the background at world z 10, behind the walls at z 0. The walls at x ±3.2
        // with width 2.56 leave inner edges at ±1.92.
        Tile("Background", cam.transform, new Vector3(0, 0, 20), new Vector2(9, 16));
        Tile("LeftWall", cam.transform, new Vector3(-3.2f, 0, 10), new Vector2(2.56f, 16));
        Tile("RightWall", cam.transform, new Vector3(3.2f, 0, 10), new Vector2(2.56f, 16));

        var control = cam.AddComponent<CameraControl>();
        // Clip indices follow the order of the sounds array. Each clip is 4410 samples of mono at
        // 44100 Hz, which is 0.1 s, and no sample data is set.
        control.clips = new AudioClip[6];
        string[] sounds = { "Fuel", "Coin", "Throw", "Water", "Bonus", "Button" };
        for (int i = 0; i < sounds.Length; i++)
        {
            control.clips[i] = AudioClip.Create(sounds[i], 4410, 1, 44100, false);
        }
        control.UpperOffset = 1.9f;
        control.LowerOffset = 5f;
        control.BackParallaxSpeed = 0.5f;
        control.FrontParallaxSpeed = 1f;
        control.MaxBackXoffset = 0.2f;
        control.MaxFrontXoffset = 0.4f;
        control.ySizeTileOffsetBack = control.ySizeTileOffsetFront = 6;

        var killZone = new GameObject("KillZone");
        killZone.transform.SetParent(cam.transform);
        // Local z 10 places the kill zone at world z 0, the same plane as the walls, and it
        // follows the camera.
        killZone.transform.localPosition = new Vector3(0, 0, 10);
        killZone.AddComponent<KillZone>();
    }

    static GameObject CreateBlobManager()
    {
        var powerMeter = new GameObject("PowerMeter");
        var meter = powerMeter.AddComponent<PowerMeter>();
        meter.Points = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            meter.Points[i] = Tile("Point" + i, powerMeter.transform, Vector3.zero, new Vector2(0.2f, 0.2f)).transform;
        }
        // A single flame particle object becomes the flamePrefab of every skin.
        var flame = Particles("Flame");

        var go = new GameObject("BlobManager");
        var manager = go.AddComponent<BlobManager>();
        manager.steamPrefab = Particles("Steam");
        manager.lightPrefab = Tile("Light", null, Vector3.zero, new Vector2(2, 2));
        manager.Blobs = new GameObject[SkinCount];
        for (int i = 0; i < SkinCount; i++)
        {
            // Blobs[i] holds the skin with id i, so the array index and the skin id match.
            manager.Blobs[i] = CreateSkin(i, meter.gameObject, flame);
        }
        return go;
    }

    /// <summary>
    /// Skin 0 is open; 16, 33 and 35 are bought with money, AdSkins unlock by ads, RewardSkin is a
    /// quest reward ("day" cost), the rest cost coins (skin 1: 300).
    /// </summary>
    static GameObject CreateSkin(int id, GameObject powerMeter, GameObject flame)
    {
        var skin = Tile("Flaky " + id, null, Vector3.zero, new Vector2(1, 1));
        skin.tag = "Blob";
        skin.AddComponent<Rigidbody2D>();
        skin.AddComponent<CircleCollider2D>().radius = 0.4f;
        var trail = skin.AddComponent<TrailRenderer>();
        trail.time = 0.5f;
        trail.enabled = false;
        var flamePosition = new GameObject("FlamePosition");
        flamePosition.transform.SetParent(skin.transform);
        flamePosition.transform.localPosition = new Vector3(0, -0.5f, 0);
        var light = new GameObject("Light");
        light.transform.SetParent(skin.transform);

        var values = skin.AddComponent<BlobValues>();
        values.blobName = id == 0 ? "Flaky" : "Flaky " + id;
        values.isAvilable = id == 0;
        values.openType = BlobValues.OpenType.Coin;
        // Skin 0 costs 0 and skin 5 costs 2500. Ad and money skins keep this coin cost but change
        // openType. The reward skin keeps Coin and gets 1000007 instead.
        values.cost = id == 1 ? 300 : 500 * id;
        int adIndex = System.Array.IndexOf(AdSkins, id);
        int moneyIndex = System.Array.IndexOf(MoneySkins, id);
        // AdSkins, MoneySkins and RewardSkin share no id, so at most one branch applies and the
        // order of the checks changes nothing.
        if (adIndex >= 0)
        {
            values.openType = BlobValues.OpenType.Ads;
            values.adsCount = 3 + 2 * adIndex;
        }
        else if (moneyIndex >= 0)
        {
            values.openType = BlobValues.OpenType.Money;
            values.moneyCost = 0.99f + moneyIndex;
        }
        else if (id == RewardSkin)
        {
            values.cost = 1000007;
        }
        // For id 7: mass 6, force 1840, coin multiplier 2, water resistance 0.25 (since 7 % 5 ==
        // 2), black hole resistance 0. Id 10 gets 0.25 black hole resistance because 10 % 7 == 3.
        values.mass = 3 + id % 4;
        values.forceMultiplier = 1800 + 20 * (id % 5);
        values.CoinMultiplier = 1 + id % 3;
        values.BaseWaterResistance = id % 5 == 2 ? 0.25f : 0;
        values.BaseBlackHoleResistance = id % 7 == 3 ? 0.25f : 0;
        // The hue is id / 36, so skin 0 is at hue 0 and skin 18 at 0.5, and the hue stays below 1.
        values.hightlightColor = Color.HSVToRGB(id / (float)SkinCount, 0.8f, 0.9f);
        // The multiplier grows by 0.05 per id, so skin 20 gets 2.0.
        values.CoinUpgradeCostMultiplier = 1 + id * 0.05f;
        values.flamePrefab = flame;
        values.flamePosition = flamePosition.transform;
        values.dragonLight = light.AddComponent<Light>();
        values.dragonLight.intensity = 1;

        // Every skin points at the same PowerMeter object.
        skin.AddComponent<BlobBehaviour>().PowerMeter = powerMeter;
        return skin;
    }

    static GameObject CreateBonusManager(StatsManager stats)
    {
        var go = new GameObject("BonusManager");
        var bonus = go.AddComponent<BonusManager>();
        bonus.blobStats = stats;
        bonus.bonusList = new[] { BonusPrefab("SlowMo", 0.4f), BonusPrefab("Rocket", 0.4f), BonusPrefab("Magnet", 0.4f) };
        var field = new GameObject("MagnetField");
        // Layer 2 is Unity's built-in Ignore Raycast layer. The trigger circle has a radius of 3
        // units.
        field.layer = 2;
        var collider = field.AddComponent<CircleCollider2D>();
        collider.isTrigger = true;
        collider.radius = 3;
        field.AddComponent<MagnetField>();
        bonus.magnetFieldPrefab = field;
        bonus.CoinParticlePrefab = Particles("CoinParticles");
        return go;
    }

    static GameObject CreateEnvironmentManager()
    {
        var go = new GameObject("EnvironmentManager");
        var manager = go.AddComponent<EnvironmentManager>();
        // Only Winter gets weather particles; Forest and Mountains get null.
        manager.kits = new[]
        {
            Kit(go.transform, "Forest", null),
            Kit(go.transform, "Mountains", null),
            Kit(go.transform, "Winter", Particles("Snow")),
        };
        return go;
    }

    /// <summary>
    /// The kit's platform and wall prefabs carry the tags of the sections' placeholder sprites
    /// (AdaptiveBlock.SpawnPrefabOnSprite replaces the placeholders with them); a platform has a
    /// solid collider and a trigger one for CustomPlatform.
    /// </summary>
    static EnvironmentKit Kit(Transform parent, string name, GameObject weather)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        var kit = go.AddComponent<EnvironmentKit>();
        // For example, the Forest kit's key is "UI/Environment/Forest".
        kit.key = "UI/Environment/" + name;
        kit.background = Blank(name + "Background");
        kit.foreground = Blank(name + "Foreground");
        kit.platform = Tile(name + "Platform", null, Vector3.zero, new Vector2(2.5f, 0.5f));
        kit.platform.tag = PlatformTag;
        kit.platform.layer = LayerMask.NameToLayer("Solid");
        kit.platform.AddComponent<BoxCollider2D>().size = new Vector2(2.5f, 0.5f);
        // Both colliders are centred on the platform. The 0.7-high trigger reaches 0.1 beyond the
        // 0.5-high solid box above and below it.
        var landing = kit.platform.AddComponent<BoxCollider2D>();
        landing.size = new Vector2(2.5f, 0.7f);
        landing.isTrigger = true;
        // wallSizeX is read before this method sets it, so the component's own value sizes both
        // the tile and its collider.
        kit.wall = Tile(name + "Wall", null, Vector3.zero, new Vector2(kit.wallSizeX, 11.5f));
        kit.wall.tag = WallTag;
        // The wall is put on the same layer the platform got.
        kit.wall.layer = kit.platform.layer;
        kit.wall.AddComponent<BoxCollider2D>().size = new Vector2(kit.wallSizeX, 11.5f);
        kit.weatherParticles = weather;
        return kit;
    }

    static GameObject Particles(string name)
    {
        var go = new GameObject(name);
        var particles = go.AddComponent<ParticleSystem>();
        particles.startSize = 0.5f;
        particles.emissionRate = 20;
        return go;
    }

    static GameObject Tile(string name, Transform parent, Vector3 localPosition, Vector2 size)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the scene root, where localPosition is also its world
        // position.
        go.transform.SetParent(parent);
        go.transform.localPosition = localPosition;
        var renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Blank(name);
        // Tiled mode lets the given size set the rendered extent no matter how big the 4x4 texture
        // is.
        renderer.drawMode = SpriteDrawMode.Tiled;
        renderer.size = size;
        return go;
    }

    static Sprite Blank(string name)
    {
        // The pivot is centred, so a tile is positioned by its middle. The texture is created
        // fresh for each call, so no two sprites share one.
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }
}
