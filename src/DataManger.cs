/*
 * SaveData keeps six strings, each one a dictionary written as text: "key:value" pairs joined by
 * commas, with int, float or bool values or arrays of them. Its static ToString methods build that
 * text and the matching StringTo methods parse it back, so a string written by one parser's
 * partner can be read by it. Floats use the invariant culture in both directions, so the decimal
 * point is always '.'. GameData is a snapshot that CollectData fills from GameManager.Instance,
 * SaveIds holds fixed key strings, and PerTryInfo holds static counters for one attempt, whose
 * Reset hands any collected coins to GameManager before zeroing them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

[System.Serializable]
public class SaveData {

    /// <summary>
    /// Each field starts as an empty string rather than null, so its parser returns an empty
    /// dictionary without the null warning: splitting "" with RemoveEmptyEntries gives zero parts
    /// and the loop never runs.
    /// </summary>
    public string ints = string.Empty;
    public string floats = string.Empty;
    public string bools = string.Empty;
    public string intArrays = string.Empty;
    public string boolArrays = string.Empty;
    public string floatArrays = string.Empty;

    /// <summary>
    /// Appends "key:value," for each pair, then trims the final comma, so {a=1, b=2} becomes
    /// "a:1,b:2" and an empty dictionary becomes "". Keys must not contain ':' or ',', because
    /// StringToIntDict splits on both characters.
    /// </summary>
    public static string IntDictToString(Dictionary<string, int> dict) {
        string result = string.Empty;
        foreach (KeyValuePair<string, int> pair in dict) {
            result = result + pair.Key + ":" + pair.Value + ",";
        }
        result = result.TrimEnd(',');
        return result;
    }

    /// <summary>
    /// Values are written with the invariant culture; under a culture that writes 1.5 as "1,5", the
    /// comma would be read as a pair separator and the pairs would fall out of step.
    /// </summary>
    public static string FloatDictToString(Dictionary<string, float> dict) {
        string result = string.Empty;
        foreach (KeyValuePair<string, float> pair in dict) {
            result = result + pair.Key + ":" + pair.Value.ToString(CultureInfo.InvariantCulture) + ",";
        }
        result = result.TrimEnd(',');
        return result;
    }

    /// <summary>
    /// bool.ToString writes "True" or "False", which bool.Parse in StringToBoolDict reads back, so
    /// {on=true} becomes "on:True".
    /// </summary>
    public static string BoolDictToString(Dictionary<string, bool> dict) {
        string result = string.Empty;
        foreach (KeyValuePair<string, bool> pair in dict) {
            result = result + pair.Key + ":" + pair.Value + ",";
        }
        result = result.TrimEnd(',');
        return result;
    }

    /// <summary>
    /// Each array is written as '}' followed by every item and a trailing '|', so {u=[1,2]} becomes
    /// "u:}1|2|" and {u=[]} becomes "u:}". A null array throws on its Length.
    /// </summary>
    public static string IntArrayDictToString(Dictionary<string, int[]> dict) {
        string result = string.Empty;
        foreach (KeyValuePair<string, int[]> pair in dict) {
            // The leading '}' keeps the value text non-empty even for an empty array. Without it
            // "u:" would leave no value entry after the parser drops empty parts, and every later
            // key would be paired with the wrong value.
            string values = "}";
            for (int i = 0; i < pair.Value.Length; i++) {
                values = values + pair.Value[i].ToString() + '|';
            }
            result = result + pair.Key + ":" + values + ",";
        }
        result = result.TrimEnd(',');
        return result;
    }

    /// <summary>
    /// Works like IntArrayDictToString, but writes items with the invariant culture, so [0.5, 2]
    /// becomes "}0.5|2|".
    /// </summary>
    public static string FloatArrayDictToString(Dictionary<string, float[]> dict) {
        string result = string.Empty;
        foreach (KeyValuePair<string, float[]> pair in dict) {
            string values = "}";
            for (int i = 0; i < pair.Value.Length; i++) {
                values = values + pair.Value[i].ToString(CultureInfo.InvariantCulture) + '|';
            }
            result = result + pair.Key + ":" + values + ",";
        }
        result = result.TrimEnd(',');
        return result;
    }

    public static string BoolArrayDictToString(Dictionary<string, bool[]> dict) {
        string result = string.Empty;
        foreach (KeyValuePair<string, bool[]> pair in dict) {
            string values = "}";
            for (int i = 0; i < pair.Value.Length; i++) {
                values = values + pair.Value[i].ToString() + '|';
            }
            result = result + pair.Key + ":" + values + ",";
        }
        result = result.TrimEnd(',');
        return result;
    }

    /// <summary>
    /// Splitting on both ':' and ',' gives a flat list that alternates key and value, so the loop
    /// steps by two: "a:1,b:2" yields [a, 1, b, 2] and the dictionary {a=1, b=2}. A duplicate key
    /// makes Add throw, a key with no value makes parts[i + 1] run past the end, and text that is
    /// not an integer makes int.Parse throw.
    /// </summary>
    public static Dictionary<string, int> StringToIntDict(string data) {
        Dictionary<string, int> dict = new Dictionary<string, int>();
        if (data == null) {
            Debug.LogWarning("Could not create dictionary, because string is null!");
            return dict;
        }
        // RemoveEmptyEntries also drops an empty value, so "a:,b:2" gives [a, b, 2] and pairs "a"
        // with "b"; keys and values must both be non-empty for the pairs to stay aligned.
        string[] parts = data.Split(new char[] { ':', ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parts.Length; i += 2) {
            dict.Add(parts[i], int.Parse(parts[i + 1]));
        }
        return dict;
    }

    /// <summary>
    /// Parses with the invariant culture to match FloatDictToString, so "x:1.5" gives 1.5 whatever
    /// the device culture is.
    /// </summary>
    public static Dictionary<string, float> StringToFloatDict(string data) {
        Dictionary<string, float> dict = new Dictionary<string, float>();
        if (data == null) {
            Debug.LogWarning("Could not create dictionary, because string is null!");
            return dict;
        }
        string[] parts = data.Split(new char[] { ':', ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parts.Length; i += 2) {
            dict.Add(parts[i], float.Parse(parts[i + 1], CultureInfo.InvariantCulture));
        }
        return dict;
    }

    /// <summary>
    /// bool.Parse ignores case and accepts "True" or "False"; any other text throws a
    /// FormatException.
    /// </summary>
    public static Dictionary<string, bool> StringToBoolDict(string data) {
        Dictionary<string, bool> dict = new Dictionary<string, bool>();
        if (data == null) {
            Debug.LogWarning("Could not create dictionary, because string is null!");
            return dict;
        }
        string[] parts = data.Split(new char[] { ':', ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parts.Length; i += 2) {
            dict.Add(parts[i], bool.Parse(parts[i + 1]));
        }
        return dict;
    }

    /// <summary>
    /// Each value part is split again on '}' and '|' with empty entries dropped, so "}1|2|" gives
    /// [1, 2] and a bare "}" gives an empty array, the inverse of IntArrayDictToString.
    /// </summary>
    public static Dictionary<string, int[]> StringToIntArrayDict(string data) {
        Dictionary<string, int[]> dict = new Dictionary<string, int[]>();
        if (data == null) {
            Debug.LogWarning("Could not create dictionary, because string is null!");
            return dict;
        }
        string[] parts = data.Split(new char[] { ':', ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parts.Length; i += 2) {
            string[] items = parts[i + 1].Split(new char[] { '}', '|' }, StringSplitOptions.RemoveEmptyEntries);
            int[] values = new int[items.Length];
            for (int j = 0; j < values.Length; j++) {
                values[j] = int.Parse(items[j]);
            }
            dict.Add(parts[i], values);
        }
        return dict;
    }

    /// <summary>
    /// Same two-level split as StringToIntArrayDict, with bool.Parse per item: "}True|False|" gives
    /// [true, false].
    /// </summary>
    public static Dictionary<string, bool[]> StringToBoolArrayDict(string data) {
        Dictionary<string, bool[]> dict = new Dictionary<string, bool[]>();
        if (data == null) {
            Debug.LogWarning("Could not create dictionary, because string is null!");
            return dict;
        }
        string[] parts = data.Split(new char[] { ':', ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parts.Length; i += 2) {
            string[] items = parts[i + 1].Split(new char[] { '}', '|' }, StringSplitOptions.RemoveEmptyEntries);
            bool[] values = new bool[items.Length];
            for (int j = 0; j < values.Length; j++) {
                values[j] = bool.Parse(items[j]);
            }
            dict.Add(parts[i], values);
        }
        return dict;
    }

    /// <summary>
    /// Same two-level split as StringToIntArrayDict, with items parsed in the invariant culture:
    /// "}0.5|2|" gives [0.5, 2].
    /// </summary>
    public static Dictionary<string, float[]> StringToFloatArrayDict(string data) {
        Dictionary<string, float[]> dict = new Dictionary<string, float[]>();
        if (data == null) {
            Debug.LogWarning("Could not create dictionary, because string is null!");
            return dict;
        }
        string[] parts = data.Split(new char[] { ':', ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parts.Length; i += 2) {
            string[] items = parts[i + 1].Split(new char[] { '}', '|' }, StringSplitOptions.RemoveEmptyEntries);
            float[] values = new float[items.Length];
            for (int j = 0; j < values.Length; j++) {
                values[j] = float.Parse(items[j], CultureInfo.InvariantCulture);
            }
            dict.Add(parts[i], values);
        }
        return dict;
    }
}

[System.Serializable]
public class GameData {

    public int Coins;
    public float HighScore;
    public bool[] OpenedSkins;
    public int SelectedSkinId;
    public int[] AdsSkinsWatched;
    /// <summary>
    /// Only month and day are kept, both read from the local clock in CollectData; no year is
    /// stored with them.
    /// </summary>
    public int lastLoginMonth;
    public int lastLoginDay;
    private int lastChestYear, lastChestMonth, lastChestDay, lastChestHour, lastChestMinute, lastChestSecond;
    public int selectedEnvironmentId;

    public bool DailyAdWatched;

    public int FlamesCollected;
    public int DrakesCollected;
    public int ChestsFound;

    public int totalPlayTimeSeconds;
    public int totalPlayTimeHours;
    public int totalPlayTimeMinutes;

    public bool PYRO1;
    public bool PYRO2;
    public bool PYRO3;
    public bool PYRO4;

    public bool DRAKE1;
    public bool DRAKE2;
    public bool DRAKE3;
    public bool DRAKE4;

    public bool CHEST1;
    public bool CHEST2;
    public bool CHEST3;

    public bool METERS1;
    public bool METERS2;
    public bool METERS3;
    public bool METERS4;

    public bool GAME20;
    public bool SHARE;
    public bool TWITTER;
    public bool YOUTUBE;
    public bool FACEBOOK;

    public int GameSessions;

    public int CurrentLevel;
    public int lastCompleteLevel;

    public bool PreviouslyLoggedInVK;

    public int[] UpgradeLevel;

    public int[] CoinsUpgradeLevel;

    public int[] MassUpgradeLevel;

    public int[] MagnetUpgradeLevel;

    public int[] RocketUpgradeLevel;

    public int[] WaterUpgradeLevel;

    public int[] BlackholeUpgradeLevel;

    /// <summary>
    /// Reads every value from GameManager.Instance and its upgradeManager.blobStats, so both must
    /// exist when this runs or the first access throws a NullReferenceException.
    /// </summary>
    public void CollectData()
    {
        Coins = GameManager.Instance.Coins;
        HighScore = GameManager.Instance.HighScore;
        OpenedSkins = GameManager.Instance.OpenedSkins;
        SelectedSkinId = GameManager.Instance.SelectedSkinId;
        AdsSkinsWatched = GameManager.Instance.AdsSkinsWatched;
        lastLoginMonth = System.DateTime.Now.Month;
        lastLoginDay = System.DateTime.Now.Day;
        selectedEnvironmentId = GameManager.Instance.selectedEnvironmentId;

        FlamesCollected = GameManager.Instance.TotalFlamesCollected;

        DrakesCollected = GameManager.Instance.DrakesCollected;

        ChestsFound = GameManager.Instance.ChestsFound;

        //Achievements
        PYRO1 = GameManager.Instance.PYRO1;
        PYRO2 = GameManager.Instance.PYRO2;
        PYRO3 = GameManager.Instance.PYRO3;
        PYRO4 = GameManager.Instance.PYRO4;

        DRAKE1 = GameManager.Instance.DRAKE1;
        DRAKE2 = GameManager.Instance.DRAKE2;
        DRAKE3 = GameManager.Instance.DRAKE3;
        DRAKE4 = GameManager.Instance.DRAKE4;

        METERS1 = GameManager.Instance.METERS1;
        METERS2 = GameManager.Instance.METERS2;
        METERS3 = GameManager.Instance.METERS3;
        METERS4 = GameManager.Instance.METERS4;

        CHEST1 = GameManager.Instance.CHEST1;
        CHEST2 = GameManager.Instance.CHEST2;
        CHEST3 = GameManager.Instance.CHEST3;

        GAME20 = GameManager.Instance.GAME20;
        SHARE = GameManager.Instance.SHARE;
        GameSessions = GameManager.Instance.GameSessions;

        DailyAdWatched = GameManager.Instance.DailyAdWatched;

        // Stores the whole hours, then the Minutes and Seconds components of the TimeSpan, each in
        // its own field.
        totalPlayTimeHours = (int)GameManager.Instance.totalPlayTime.TotalHours;
        // Example: a play time of 1 day, 2 h, 3 min, 4 s has TotalHours 26.05, which the cast
        // truncates to 26; Minutes is 3 and Seconds is 4, the remainder inside that last hour, so
        // no time is counted twice.
        totalPlayTimeMinutes = GameManager.Instance.totalPlayTime.Minutes;
        totalPlayTimeSeconds = GameManager.Instance.totalPlayTime.Seconds;

        CurrentLevel = GameManager.Instance.CurrentLevel;
        lastCompleteLevel = GameManager.Instance.lastUncompleteLevel;

        PreviouslyLoggedInVK = GameManager.Instance.PreviouslyLoggedInVK;

        //Upgrades
        UpgradeLevel = GameManager.Instance.upgradeManager.blobStats.Level;

        CoinsUpgradeLevel = GameManager.Instance.upgradeManager.blobStats.CoinMultiplierLevel;

        MassUpgradeLevel = GameManager.Instance.upgradeManager.blobStats.MassMultiplierLevel;

        MagnetUpgradeLevel = GameManager.Instance.upgradeManager.blobStats.MagnetUpgradeLevel;

        RocketUpgradeLevel = GameManager.Instance.upgradeManager.blobStats.RocketBonusLevel;

        WaterUpgradeLevel = GameManager.Instance.upgradeManager.blobStats.WaterResistanceLevel;

        BlackholeUpgradeLevel = GameManager.Instance.upgradeManager.blobStats.BlackholeResistanceLevel;
    }
}

/// <summary>
/// Only the string values form the key text, and several differ from their constant names
/// (OpenedSkins is "OpenedSkin", DailyAdWatched is "DailyAd"); renaming a constant leaves its key
/// unchanged, while editing a value creates a different key.
/// </summary>
public class SaveIds {

    public const string Coins = "Coins";
    public const string HighScore = "HighScore";
    public const string OpenedSkins = "OpenedSkin";
    public const string OpenedEnvironments = "OpenedEnvironment";
    public const string SelectedSkinId = "SelectedSkinId";
    public const string AdsSkinsWatched = "AdsSkinsWatched";
    public const string lastLoginMonth = "LastLoginMonth";
    public const string lastLoginDay = "LastLoginDay";
    public const string SelectedEnvironment = "SelectedEnvironment";

    public const string DailyAdWatched = "DailyAd";

    public const string FlamesCollected = "FlamesCollected";
    public const string DrakesCollected = "DrakesCollected";
    public const string ChestsFound = "ChestsFound";

    public const string TotalPlayTimeSeconds = "TotalPlayTimeSeconds";
    public const string TotalPlayTimeMinutes = "TotalPlayTimeMinutes";
    public const string TotalPlayTimeHours = "TotalPlayTimeHours";

    //Achievements
    public const string PYRO1 = "PYRO1";
    public const string PYRO2 = "PYRO2";
    public const string PYRO3 = "PYRO3";
    public const string PYRO4 = "PYRO4";

    public const string DRAKE1 = "DRAKE1";
    public const string DRAKE2 = "DRAKE2";
    public const string DRAKE3 = "DRAKE3";
    public const string DRAKE4 = "DRAKE4";

    public const string CHEST1 = "CHEST1";
    public const string CHEST2 = "CHEST2";
    public const string CHEST3 = "CHEST3";

    public const string METERS1 = "METERS1";
    public const string METERS2 = "METERS2";
    public const string METERS3 = "METERS3";
    public const string METERS4 = "METERS4";

    public const string GAME20 = "GAME20";
    public const string SHARE = "SHARE";
    public const string TWITTER = "TWITTER";
    public const string YOUTUBE = "YOUTUBE";
    public const string FACEBOOK = "FACEBOOK";

    public const string GameSessions = "GameSessions";

    public const string CurrentLevel = "CurrentLevel";
    public const string LastUncompleteLevel = "LastCompleteLevel";

    public const string PreviouslyLoggedVK = "VKCheck";

    public const string CoinsUpgradeLevel= "CoinsUpgradeLevel";
    public const string MassUpgradeLevel = "MassUpgradeLevel";
    public const string MagnetUpgradeLevel = "MagnetUpgradeLevel";
    public const string RocketUpgradeLevel = "RocketUpgradeLevel";
    public const string WaterUpgradeLevel = "WaterUpgradeLevel";
    public const string BlackholeUpgradeLevel = "BlackholeUpgradeLevel";

    //Tutorials
    public const string BuyFlakyTutorial = "BuyFlakyTutorial";
    public const string WatchAdsTutorial = "WatchAdsTutorial";
    public const string EnvironmentTutorial = "EnvironmentTutorial";

    //Rate
    public const string RatedApp = "RatedApp";
    public const string NotNowPressed = "NotNowPressed";

    //Quests
    public const string DailyQuestIds = "DailyQuestIds";
    public const string DailyQuestProgresses = "DailyQuestProgresses";
    public const string DailyQuestFinished = "DailyFinished";
    public const string WeeklyQuestIds = "WeeklyQuestIds";
    public const string WeeklyQuestProgresses = "WeeklyQuestProgresses";
    public const string WeeklyQuestFinished = "WeeklyFinished";
    public const string PermanentQuestIds = "PermanentQuestIds";
    public const string PermanentQuestProgresses = "PermanentQuestProgresses";
    public const string PermanentQuestFinished= "PermanentFinished";


    //Target analytics
    public const string TotalSecondsInMidAir = "TotalSecondsInAir";
    public const string TotalDistance = "TotalDistance";
    public const string TotalBouncies = "TotalBounces";
    public const string TotalTeleports = "TotalTeleports";
    public const string TotalBrokenPlatforms = "TotalBrokenPlatforms";
    public const string TotalStickyPlatforms = "TotalStickyPlatforms";
    public const string TotalCoins = "TotalCollectedCoins";
    public const string TotalFlames = "TotalCollectedFlames";
    public const string TotalRockets = "TotalCollectedRockets";
    public const string TotalMagnets = "TotalCollectedMagnets";
    public const string TotalFails = "TotalFails";

    public const string PurchasedSomething = "PurchasedSomethiing";
}

/// <summary>
/// Static fields live for the whole run and are shared by every caller until Reset clears them.
/// </summary>
public static class PerTryInfo {
    public static int Fail;
    public static float SecondsInMidAir;
    public static float Distance;
    public static int Bouncies;
    public static int Teleports;
    public static int Breaks;
    public static int StickyPlatforms;
    public static int Coins;
    public static int Flames;
    public static int Rockets;
    public static int Magnets;

    public static void Reset () {
        Fail = 0;
        SecondsInMidAir = 0;
        Distance = 0;
        Bouncies = 0;
        Teleports = 0;
        Breaks = 0;
        StickyPlatforms = 0;
        // The coin count is handed to GameManager.AddMoney before it is zeroed; doing the steps
        // the other way round would lose the coins. A zero count skips the call.
        if(Coins != 0) {
            GameManager.Instance.AddMoney(Coins);
        }
        Coins = 0;
        // Sets the coin display to 0 to match the cleared counter; this requires
        // GameManager.Instance.interfaceReference to be set.
        GameManager.Instance.interfaceReference.RefreshPerTryCoins(0);
        Flames = 0;
        Rockets = 0;
        Magnets = 0;
    }
}
