/*
 * Covers the daily, weekly and permanent quest lists through the main menu and real tries: drawing
 * on first start, saving progress, finished-quest popups and their payment, the permanent chain
 * with its environment and skin rewards, and redrawing once stored dates age. Tests edit quest
 * amounts directly on the live manager, then click Home or Play so the game saves. Each then calls
 * StartGame again on the same data folder to check what was kept. Dates are written to PlayerPrefs
 * in round-trip format, so a restart sees the lists as drawn a day or a week earlier.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestsTests : GameTestBase
{
    QuestManager Quests => GM.questManager;

    /// <summary>
    /// Finds the one finished-quest popup that is active with a claim button still interactable.
    /// Single fails if none or two qualify, so popups must come one at a time.
    /// </summary>
    QuestObject Popup() => UnityEngine.Object.FindObjectsOfType<QuestObject>().Single(q => q.name.StartsWith("FinishedQuest") && q.gameObject.activeInHierarchy && q.GetRewardButton.interactable);

    static void SetDate(string key, TimeSpan back)
    {
        // Stores now minus the given span in round-trip "O" format, matching the ParseExact with
        // "O" used below, and saves at once.
        PlayerPrefs.SetString(key, (DateTime.Now - back).ToString("O"));
        PlayerPrefs.Save();
    }

    [Fact]
    public void QuestsAreDrawnOnTheFirstStartAndComeBackWithTheirProgress()
    {
        StartGame();
        // A first start draws three daily quests with the mid-air one first, three weekly quests
        // of distinct types, and the first permanent quest. It also shows the quest button marker.
        Assert.Equal(3, Quests.ActiveDailyQuests.Count);
        Assert.Equal(TargetType.SpendTimeInMidAir, Quests.ActiveDailyQuests[0].questType);
        Assert.Equal(3, Quests.ActiveWeeklyQuests.Select(q => q.questType).Distinct().Count());
        Assert.Same(Quests.AllPermanentQuests[0], Quests.ActivePermanentQuests.Single());
        Assert.True(UI.QuestButtonMarker.activeSelf);

        // A try to screen height 1000 gives daily progress and EndHome saves it. The id-keyed
        // dictionaries are compared again after a restart.
        PlayATry(1000);
        Frames(30);
        Click("EndHome");
        var daily = Quests.ActiveDailyQuests.ToDictionary(q => q.Id, q => q.CurrentAmount);
        var weekly = Quests.ActiveWeeklyQuests.ToDictionary(q => q.Id, q => q.CurrentAmount);
        Assert.Contains(daily.Values, v => v > 0);

        StartGame();
        Assert.Equal(daily, Quests.ActiveDailyQuests.ToDictionary(q => q.Id, q => q.CurrentAmount));
        Assert.Equal(weekly, Quests.ActiveWeeklyQuests.ToDictionary(q => q.Id, q => q.CurrentAmount));
        Click("Quests");
        var airQuest = Quests.ActiveDailyQuests.First(q => daily[q.Id] > 0);
        var row = UI.questMenu.DailyQuests[Quests.ActiveDailyQuests.IndexOf(airQuest)];
        Assert.Equal(airQuest.CurrentAmount, row.ProgressBar.value);
        // The "### ##0" format puts a space before the last three digits, so 123456 is shown as
        // "123 456".
        Assert.Equal(string.Format("{0:### ##0}", airQuest.CurrentAmount), row.CurrentProgress.text);
    }

    [Fact]
    public void FinishedQuestsPopUpOneAfterAnotherAndPayWhenClaimed()
    {
        StartGame();
        var air = Quests.ActiveDailyQuests[0];
        // Both quests are one short of their targets, so one try to 1000 finishes both. The die
        // quest is swapped into the weekly list if it was not drawn.
        air.CurrentAmount = air.TargetAmount - 1;
        var falls = Quests.AllWeeklyQuests.First(q => q.questType == TargetType.DieXTimes);
        if (!Quests.ActiveWeeklyQuests.Contains(falls))
        {
            Quests.ActiveWeeklyQuests[0] = falls;
        }
        falls.CurrentAmount = falls.TargetAmount - 1;

        PlayATry(1000);
        Frames(30);
        // Popups come in order, air then falls. Each claim must add exactly the reward and mark
        // the quest finished, and 20 frames let the next popup appear.
        foreach (var quest in new[] { air, falls })
        {
            var popup = Popup();
            Assert.Equal(quest.LocalizationKey, popup.Description.Key);
            Assert.Equal(string.Format("{0:### ##0}", quest.RewardAmount), popup.RewardAmountText.text);
            int coins = GM.Coins;
            Click(popup.GetRewardButton.name);
            Assert.Equal(coins + quest.RewardAmount, GM.Coins);
            Assert.True(quest.Finished);
            Frames(20);
        }
        // After both claims, no finished-quest popup is left active.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<QuestObject>(), q => q.name.StartsWith("FinishedQuest") && q.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AQuestOfferedByTwoPopupsPaysOnce()
    {
        StartGame();
        var air = Quests.ActiveDailyQuests[0];
        air.CurrentAmount = air.TargetAmount - 1;
        PlayATry(1000);
        Frames(30);
        // Going home after the end popup brings a second popup for the same quest, so two exist.
        // Claiming twice must pay the reward only once.
        Click("EndHome");
        Frames(30);
        var popups = UnityEngine.Object.FindObjectsOfType<QuestObject>().Where(q => q.name.StartsWith("FinishedQuest") && q.Description.Key == air.LocalizationKey).ToList();
        Assert.Equal(2, popups.Count);

        int coins = GM.Coins;
        Click("FinishedQuestClaim");
        Click("FinishedQuestClaim");
        Assert.Equal(coins + air.RewardAmount, GM.Coins);
    }

    [Fact]
    public void ClaimedPermanentQuestPaysAndTheNextOfTheChainTakesItsPlace()
    {
        StartGame();
        // The first permanent quest completes at 1 and pays 300. The second quest in the chain
        // then takes the slot, with a view reward and its target shown as "/" plus the grouped
        // number.
        Quests.ActivePermanentQuests[0].CurrentAmount = 1;
        Click("Quests");
        int coins = GM.Coins;
        Click("ClaimPermanent 1");
        Assert.Equal(coins + 300, GM.Coins);
        var next = Quests.ActivePermanentQuests[0];
        Assert.Same(Quests.AllPermanentQuests[1], next);
        Assert.Equal(RewardType.View, next.rewardType);
        Assert.Equal(string.Format("/{0:### ##0}", next.TargetAmount), UI.questMenu.PermanentQuests[0].TargetProgress.text);

        next.CurrentAmount = next.TargetAmount;
        Click("Quests");
        Click("ClaimPermanent 1");
        // A view reward's amount is an environment id, opened both in the saved flags and on the
        // kit.
        Assert.True(GM.OpenedEnvironments[next.RewardAmount]);
        Assert.True(GM.environmentManager.kits[next.RewardAmount].isOpen);
        // The claim saves before the next quest takes the slot; the next save (here Play, Home) keeps the chain.
        Click("Play");
        Click("Home");

        // After the restart, the third quest of the chain is the only active one and the
        // environment is still open.
        StartGame();
        Assert.Same(Quests.AllPermanentQuests[2], Quests.ActivePermanentQuests.Single());
        Assert.True(GM.environmentManager.kits[next.RewardAmount].isOpen);
    }

    [Fact]
    public void FlakyRewardOpensTheSkin()
    {
        StartGame();
        var skinQuest = Quests.AllPermanentQuests.First(q => q.rewardType == RewardType.Flaky);
        Quests.ActivePermanentQuests[0] = skinQuest;
        skinQuest.CurrentAmount = skinQuest.TargetAmount;
        // A flaky reward's amount is a skin index. The skin is opened and its blob made available,
        // both before and after a restart.
        int skin = skinQuest.RewardAmount;
        Assert.False(GM.OpenedSkins[skin]);

        Click("Quests");
        Click("ClaimPermanent 1");
        Assert.True(GM.OpenedSkins[skin]);
        Assert.True(GM.BlobManager.Blobs[skin].GetComponent<BlobValues>().isAvilable);

        StartGame();
        Assert.True(GM.OpenedSkins[skin]);
        Assert.True(GM.BlobManager.Blobs[skin].GetComponent<BlobValues>().isAvilable);
    }

    [Fact]
    public void HomeAfterAnEndedTryDoesNotCountItAgain()
    {
        StartGame();
        var distance = Quests.AllWeeklyQuests.First(q => q.questType == TargetType.FlyXDistance);
        Quests.ActiveWeeklyQuests = new System.Collections.Generic.List<IQuest> { distance };

        PlayATry(1000);
        // Clicking Home right after the end popup and running 60 frames must leave the distance
        // quest at the try's reached height as an int, counted once.
        Click("EndHome");
        Frames(60);
        Assert.Equal((int)GM.blob.ReachedHeight, distance.CurrentAmount);
        Assert.True(distance.CurrentAmount > 0);
    }

    [Fact]
    public void DailyQuestsAreDrawnAgainAfterADayAndWeeklyOnesAfterAWeek()
    {
        StartGame();
        // Every daily and weekly quest gets progress 1, which Play then Home saves.
        foreach (var quest in Quests.ActiveDailyQuests.Concat(Quests.ActiveWeeklyQuests))
        {
            quest.CurrentAmount = 1;
        }
        Click("Play");
        Click("Home");

        // A daily date 25 hours old redraws the daily list with amounts reset, while a 6-day-old
        // weekly date keeps weekly progress. The new daily date is stored as the current time,
        // within a minute.
        SetDate(GameManager.DailyQuestDateString, TimeSpan.FromHours(25));
        SetDate(GameManager.WeeklyQuestString, TimeSpan.FromDays(6));
        StartGame();
        Assert.Equal(TargetType.SpendTimeInMidAir, Quests.ActiveDailyQuests[0].questType);
        Assert.All(Quests.ActiveDailyQuests, q => Assert.Equal(0, q.CurrentAmount));
        Assert.All(Quests.ActiveWeeklyQuests, q => Assert.Equal(1, q.CurrentAmount));
        var drawn = DateTime.ParseExact(PlayerPrefs.GetString(GameManager.DailyQuestDateString), "O", CultureInfo.InvariantCulture);
        Assert.True(DateTime.Now - drawn < TimeSpan.FromMinutes(1));

        // Seven days back redraws the weekly list with three fresh quests.
        SetDate(GameManager.WeeklyQuestString, TimeSpan.FromDays(7));
        StartGame();
        Assert.Equal(3, Quests.ActiveWeeklyQuests.Count);
        Assert.All(Quests.ActiveWeeklyQuests, q => Assert.Equal(0, q.CurrentAmount));
    }

    [Fact]
    public void QuestScreenPagesByItsArrowsAndBySwipes()
    {
        StartGame();
        Click("Quests");
        var menu = UI.questMenu;
        Click("QuestRight");
        Frames(60);
        // The pages sit at normalized positions 0, 0.5 and 1, and 60 frames let each scroll
        // finish. The right arrow hides on the last page.
        Assert.Equal(0.5f, menu.questRect.horizontalNormalizedPosition, 3);
        Click("QuestRight");
        Frames(60);
        Assert.Equal(1f, menu.questRect.horizontalNormalizedPosition, 3);
        Assert.False(menu.RightScrollButton.activeSelf);

        // Each left-to-right swipe goes back one page. On the first page the left arrow hides and
        // the right one returns.
        Swipe(200, 1000, 800, 1000);
        Frames(60);
        Assert.Equal(0.5f, menu.questRect.horizontalNormalizedPosition, 3);
        Swipe(200, 1000, 800, 1000);
        Frames(60);
        Assert.Equal(0f, menu.questRect.horizontalNormalizedPosition, 3);
        Assert.False(menu.LeftScrollButton.activeSelf);
        Assert.True(menu.RightScrollButton.activeSelf);
    }
}
