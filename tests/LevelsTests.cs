/*
 * Exercises levels mode from the main menu: the mode arrow, the level select screen, the level
 * built from stacked sections, and the finish screen with its rewards and progress. The blob is
 * moved straight into the finish, and the game's own trigger handling brings up the next-level
 * screen. The expected numbers follow one rule: the full reward rises by 50 per level from 100,
 * and a replay of a finished level pays half. Level indices are zero-based, so lastUncompleteLevel
 * 1 means level 1 is done.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelsTests : GameTestBase
{
    void OpenLevelSelect()
    {
        // One right press from the default mode selects levels, and Play then opens level select
        // instead of a run.
        Click("ModeRight");
        Assert.Equal(GameManager.GameMode.Levels, GM.gameMode);
        Assert.True(UI.LevelsModeText.activeInHierarchy);
        Click("Play");
        Assert.True(UI.LevelSelectMenu.activeInHierarchy);
    }

    /// <summary>Puts the blob in the finish's trigger; the game's own trigger and clip events do the rest.</summary>
    void ReachFinish()
    {
        // Ten frames let the level spawn before the finish is looked up. The offset (2.75, 0.5)
        // from the finish's origin puts the blob inside its trigger.
        Frames(10);
        var finish = Object.FindObjectOfType<Finish>();
        GM.blob.transform.position = finish.transform.position + new Vector3(2.75f, 0.5f);
        // Waits up to 120 frames for the screen, then 60 more so its counters and clip events
        // finish before values are read.
        for (int i = 0; i < 120 && !UI.NextLevelScreen.activeInHierarchy; i++)
        {
            Frames(1);
        }
        Assert.True(UI.NextLevelScreen.activeInHierarchy);
        Frames(60);
    }

    [Fact]
    public void FirstClearOfLevelOneShowsAndPaysTheFullReward()
    {
        StartGame();
        OpenLevelSelect();
        Assert.Equal("1", Text("SelectedLevel"));
        Assert.Equal(" 100", Text("SelectedLevelReward"));
        Click("LevelPlay");

        // Sorted by height, level 1 has three sections 11.5 units apart, with the starting
        // platform in the lowest and the finish in the highest.
        var sections = Object.FindObjectsOfType<AdaptiveBlock>().OrderBy(b => b.transform.position.y).ToArray();
        Assert.Equal(3, sections.Length);
        Assert.Equal(11.5f, sections[1].transform.position.y - sections[0].transform.position.y, 3);
        Assert.Equal(11.5f, sections[2].transform.position.y - sections[1].transform.position.y, 3);
        Assert.Equal(sections[0].transform, EngineHost.Find("_STARTING PLATFORM").transform.parent);
        Assert.Equal(sections[2].transform, Object.FindObjectOfType<Finish>().transform.parent);

        ReachFinish();
        // Level numbers are shown one-based with a leading space. Finishing CurrentLevel 0 shows "
        // 1", and the next level shows " 2" with a reward of 150 = 100 + 50.
        Assert.Equal(" 1", UI.levelNumberText.text);
        Assert.Equal("0", UI.levelCoinsText.text);
        Assert.Equal("100", UI.chestRewardText.text);
        Assert.Equal("100", UI.totalRewardText.text);
        Assert.Equal(" 2", UI.nextLevelNumberText.text);
        Assert.Equal("150", UI.nextLevelRewardText.text);
        // The 100 coins come only from the chest reward, since no coins were picked up.
        Assert.Equal(100, GM.Coins);
        // A first clear moves lastUncompleteLevel from 0 to 1, which makes Level 2 selectable.
        Assert.Equal(1, GM.lastUncompleteLevel);

        Click("NextHome");
        Click("Play");
        Assert.Equal("2", Text("SelectedLevel"));
        Assert.True(EngineHost.Find("Level 2").GetComponent<Button>().interactable);
        AssertNoErrors();
    }

    [Fact]
    public void NextLevelStartsLevelTwoWithoutTheOldBlobTouchingItsFinish()
    {
        StartGame();
        OpenLevelSelect();
        Click("LevelPlay");
        ReachFinish();

        // After NextLevel and 30 frames, no second finish has fired. Coins stay at 100 and
        // progress at 1, and CurrentLevel is 1, the zero-based second level.
        Click("NextLevel");
        Frames(30);
        Assert.False(UI.NextLevelScreen.activeInHierarchy);
        Assert.Equal(100, GM.Coins);
        Assert.Equal(1, GM.lastUncompleteLevel);
        Assert.Equal(1, GM.CurrentLevel);
    }

    [Fact]
    public void FinishThatCompletesALevelQuestCountsTheTrysFlamesOnce()
    {
        StartGame();
        // Only the flame quest is active in the weekly list, so its count comes from this try
        // alone. The single permanent quest must be the finish-a-level one.
        var flames = GM.questManager.AllWeeklyQuests.First(q => q.questType == TargetType.CollectXFlames);
        GM.questManager.ActiveWeeklyQuests = new System.Collections.Generic.List<IQuest> { flames };
        var levelQuest = GM.questManager.ActivePermanentQuests.Single();
        Assert.Equal(TargetType.FinishXLevel, levelQuest.questType);
        OpenLevelSelect();
        Click("LevelPlay");
        Frames(10);
        // Touching each mass bonus in the first section gives two flames. ToList fixes the list
        // before the blob moves.
        foreach (var bonus in EngineHost.Find("_STARTING PLATFORM").transform.parent.GetComponentsInChildren<Transform>().Where(t => t.name == "MassBonus(Clone)").ToList())
        {
            GM.blob.transform.position = bonus.position;
            Frames(2);
        }
        Assert.Equal(2, PerTryInfo.Flames);

        ReachFinish();
        // Flames are still 2 after the finish completes the level quest, so the try's flames are
        // counted once. A finished-quest popup for the level quest must also be present.
        Assert.Equal(2, flames.CurrentAmount);
        Assert.Contains(Object.FindObjectsOfType<QuestObject>(), q => q.name.StartsWith("FinishedQuest") && q.Description.Key == levelQuest.LocalizationKey);
    }

    [Fact]
    public void ReplayPaysHalfTheFinishedLevelsReward()
    {
        StartGame();
        // lastUncompleteLevel 2 means levels 1 and 2 are done. Replaying level 1 pays 50, half of
        // 100, and the next reward shows 75, half of level 2's 150, while progress stays at 2.
        GM.lastUncompleteLevel = 2;
        OpenLevelSelect();
        Click("Level 1");
        Assert.Equal(" 50", Text("SelectedLevelReward"));
        Click("Play");

        ReachFinish();
        Assert.Equal("50", UI.chestRewardText.text);
        Assert.Equal("75", UI.nextLevelRewardText.text);
        Assert.Equal(50, GM.Coins);
        Assert.Equal(2, GM.lastUncompleteLevel);
        Assert.Equal(1, GM.CurrentLevel);
    }

    [Fact]
    public void LevelSelectIconsFollowTheFirstUnfinishedLevel()
    {
        StartGame();
        GM.lastUncompleteLevel = 2;
        OpenLevelSelect();
        var screen = UI.LevelSelectMenu.GetComponent<LevelScreenManager>();
        // Levels up to lastUncompleteLevel show the completed icon and the one after it shows the
        // opened icon. Later levels show the closed icon and are not interactable, so clicking
        // Level 4 returns false.
        for (int i = 1; i <= 7; i++)
        {
            var button = EngineHost.Find("Level " + i);
            var expected = i <= 2 ? screen.completedLevelIcon : i == 3 ? screen.openedLevelIcon : screen.closedLevelIcon;
            Assert.Same(expected, button.transform.Find("stateIcon").GetComponent<Image>().sprite);
            Assert.Equal(i <= 3, button.GetComponent<Button>().interactable);
        }
        Assert.False(EngineHost.Click("Level 4"));
        Click("Level 3");
        Assert.Equal("3", Text("SelectedLevel"));
        // Level 3 is index 2 and still unfinished, so it shows its full reward, 100 + 2 × 50 =
        // 200.
        Assert.Equal(" 200", Text("SelectedLevelReward"));
        Assert.Equal(2, GM.CurrentLevel);
    }

    [Fact]
    public void LastLevelShowsComingSoonPlaysTheInterstitialAndReturnsToEndless()
    {
        StartGame();
        // Index 6 is the last of the seven level buttons. Finishing it pays 100 + 6 × 50 = 400,
        // shows the coming-soon panel instead of the next-level panel, switches back to endless
        // mode and logs an interstitial.
        GM.CurrentLevel = GM.lastUncompleteLevel = 6;
        OpenLevelSelect();
        Click("LevelPlay");

        ReachFinish();
        Assert.True(UI.ComingSoonPanel.activeInHierarchy);
        Assert.False(UI.NextLevelPanel.activeInHierarchy);
        Assert.Equal(400, GM.Coins);
        Assert.Equal(GameManager.GameMode.Endless, GM.gameMode);
        Assert.Contains(EngineHost.Logged, l => l.Item2.StartsWith("Interstitial ad plays"));
        Click("NextHome");
        Assert.True(UI.EndlessModeText.activeInHierarchy);
    }
}
