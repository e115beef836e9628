// TEMPORARY: deleted once scenes-ui and scenes-data land.
using UnityEngine;

public static partial class MainScene
{
    const string PlatformTag = "Platform";
    const string WallTag = "Wall";

    static GameObject CreateInterfacePrefab(StatsManager stats, LevelManager levels) { return new GameObject("Interface"); }
    static LevelManager CreateLevelManager() { return ScriptableObject.CreateInstance<LevelManager>(); }
    static QuestManager CreateQuestManager() { return ScriptableObject.CreateInstance<QuestManager>(); }
    static void AssignLevelPrefabs(BlockManager blockManager) { }
}
