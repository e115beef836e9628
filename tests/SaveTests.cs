/*
 * Checks that progress survives restarts and that older save files still load. WriteSave creates
 * the game's save file, using ShippedGameBinder so GameData and SaveData are recorded under the
 * scripts assembly name; StartGame then loads that file. Items builds the array strings that
 * SaveData stores. The other tests change state in one session, leave through the menu, restart
 * and compare the values, or count sessions and play time across StartGame calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests : GameTestBase
{
    /// <summary>Writes the game's types under the name the shipped game's scripts had.</summary>
    sealed class ShippedGameBinder : SerializationBinder
    {
        /// <summary>
        /// Returning null leaves type resolution to the formatter; this binder is only used for
        /// writing.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) => null;

        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            bool game = serializedType == typeof(GameData) || serializedType == typeof(SaveData);
            // The two save types are written under the scripts assembly name. Null keeps the
            // default for every other type, and a null typeName keeps each type's own name.
            assemblyName = game ? "Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null" : null;
            typeName = null;
        }
    }

    void WriteSave(object save)
    {
        EngineHost.Reset(DataFolder);
        using (var file = File.Create(GameManager.pathForDocumentsFile(GameManager.FileName)))
        {
            new BinaryFormatter { Binder = new ShippedGameBinder() }.Serialize(file, save);
        }
    }

    /// <summary>
    /// Builds '}' followed by each item and '|'; for example, Items(2, i =&gt; i) gives "}0|1|".
    /// </summary>
    static string Items(int count, Func<int, object> item) => "}" + string.Concat(Enumerable.Range(0, count).Select(i => item(i) + "|"));

    [Fact]
    public void WhatASessionChangesIsThereAtTheNextStart()
    {
        StartGame();
        GM.OpenedSkins[5] = true;
        GM.AdsSkinsWatched[8] = 1;
        GM.upgradeManager.blobStats.CoinMultiplierLevel[0] = 2;
        GM.CurrentLevel = 2;
        GM.lastUncompleteLevel = 3;
        GM.environmentManager.UnlockEnvironment(2);
        GM.PYRO1 = GM.SHARE = true;
        GM.ratedApp = true;
        GM.totalPlayTime = new TimeSpan(2, 30, 0);
        // Plays a try, declining any refill, so coins and a high score exist to be saved.
        PlayATry(1000, declineRefill: true);
        Frames(30);
        Click("EndHome");
        int coins = GM.Coins;
        float highScore = GM.HighScore;
        Assert.True(coins > 0 && highScore > 0);

        StartGame();
        Assert.Equal(coins, GM.Coins);
        Assert.Equal(highScore, GM.HighScore);
        Assert.Equal("highscore :  " + (int)highScore, UI.HighScoreText.text);
        Assert.True(GM.BlobManager.Blobs[5].GetComponent<BlobValues>().isAvilable);
        Assert.Equal(1, GM.AdsSkinsWatched[8]);
        Assert.Equal(2, GM.upgradeManager.blobStats.CoinMultiplierLevel[0]);
        Assert.Equal((2, 3), (GM.CurrentLevel, GM.lastUncompleteLevel));
        Assert.True(GM.environmentManager.kits[2].isOpen);
        Assert.True(GM.PYRO1 && GM.SHARE);
        Assert.True(GM.ratedApp);
        // Play time must hold the 2.5 hours set above plus at most ten minutes from this test.
        Assert.InRange(GM.totalPlayTime, new TimeSpan(2, 30, 0), new TimeSpan(2, 40, 0));
    }

    [Fact]
    public void OldFormatSaveLoadsAndIsPaddedToTheGamesSkins()
    {
        // An older GameData save whose skin arrays have 32 slots.
        var old = new GameData { Coins = 1234, HighScore = 321, OpenedSkins = new bool[32], AdsSkinsWatched = new int[32], CurrentLevel = 2, lastCompleteLevel = 3, GameSessions = 4, PYRO1 = true };
        old.OpenedSkins[0] = old.OpenedSkins[3] = true;
        old.AdsSkinsWatched[8] = 1;
        WriteSave(old);

        StartGame();
        Assert.Equal(1234, GM.Coins);
        Assert.Equal(321, GM.HighScore);
        // GameSessions was 4 in the file and is 5 after this start. lastCompleteLevel is read back
        // as lastUncompleteLevel.
        Assert.Equal((2, 3, 5), (GM.CurrentLevel, GM.lastUncompleteLevel, GM.GameSessions));
        Assert.True(GM.PYRO1);
        // Arrays shorter than the game's skin list are padded to MainScene.SkinCount and keep
        // their stored entries.
        Assert.Equal(MainScene.SkinCount, GM.OpenedSkins.Length);
        Assert.Equal(MainScene.SkinCount, GM.AdsSkinsWatched.Length);
        Assert.Equal(1, GM.AdsSkinsWatched[8]);
        Assert.True(GM.BlobManager.Blobs[3].GetComponent<BlobValues>().isAvilable);
        Assert.Equal(MainScene.SkinCount, GM.upgradeManager.blobStats.CoinMultiplierLevel.Length);

        // The second start reads the re-saved game: sessions reach 6, and the padded skin array
        // still marks skin 3 open.
        StartGame();
        Assert.Equal(1234, GM.Coins);
        Assert.Equal(6, GM.GameSessions);
        Assert.True(GM.OpenedSkins[3]);
    }

    [Fact]
    public void SaveWithFewerSkinsThanTheGameHasIsPadded()
    {
        // Every array has 32 items; skins 0 and 4 are open, and skin 4 has coin upgrade level 3.
        WriteSave(new SaveData
        {
            ints = "Coins:70",
            boolArrays = "OpenedSkin:" + Items(32, i => i == 0 || i == 4),
            intArrays = "AdsSkinsWatched:" + Items(32, i => 0) + ",CoinsUpgradeLevel:" + Items(32, i => i == 4 ? 3 : 0) + ",MassUpgradeLevel:" + Items(32, i => 0),
        });

        StartGame();
        Assert.Equal(70, GM.Coins);
        Assert.Equal(MainScene.SkinCount, GM.OpenedSkins.Length);
        Assert.True(GM.BlobManager.Blobs[4].GetComponent<BlobValues>().isAvilable);
        var stats = GM.upgradeManager.blobStats;
        Assert.Equal(MainScene.SkinCount, stats.CoinMultiplierLevel.Length);
        // RocketBonusLevel is absent from the file but is still sized to the skin count.
        Assert.Equal(MainScene.SkinCount, stats.RocketBonusLevel.Length);
        Assert.Equal(3, stats.CoinMultiplierLevel[4]);
    }

    [Fact]
    public void TutorialFlagsAndChestsFoundSurviveARestart()
    {
        StartGame();
        var tutorials = UI.tutorialManager;
        tutorials.BuyFlakyTutorialWatched = tutorials.WatchAdsTutorialWatched = tutorials.EnvironmentTutorialWatched = true;
        PlayATry(1200, declineRefill: true);
        Frames(30);
        // The try must have found exactly one chest; after the restart the count is kept and
        // CHEST1 is set.
        Assert.Equal(1, GM.ChestsFound);
        Click("EndHome");

        StartGame();
        tutorials = UI.tutorialManager;
        Assert.True(tutorials.BuyFlakyTutorialWatched && tutorials.WatchAdsTutorialWatched && tutorials.EnvironmentTutorialWatched);
        Assert.Equal(1, GM.ChestsFound);
        Assert.True(GM.CHEST1);
    }

    [Fact]
    public void OneLaunchCountsOneGameSession()
    {
        StartGame();
        StartGame();
        // The count is read after two starts, and each following StartGame must add exactly one.
        int sessions = GM.GameSessions;
        StartGame();
        Assert.Equal(sessions + 1, GM.GameSessions);
        StartGame();
        Assert.Equal(sessions + 2, GM.GameSessions);
    }

    [Fact]
    public void PlayTimeGrowsByTheTimePlayedOnly()
    {
        StartGame();
        var before = GM.totalPlayTime;
        Frames(600);
        GM.SaveGame();
        GM.SaveGame();
        Frames(600);
        GM.SaveGame();

        // 1200 frames of play must add 19 to 20 seconds, so the repeated SaveGame between them
        // adds no extra time.
        Assert.InRange((GM.totalPlayTime - before).TotalSeconds, 19, 20);
    }
}
