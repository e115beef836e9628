/*
 * Checks store purchases, rewarded and interstitial ads, achievements and the leaderboard,
 * sharing, local reminders, the review popup and the timed menu chest. Purchases pay only after
 * UnityPurchasing.TestPurchasePaid marks a product. Ads and outside calls are checked through
 * WasLogged messages. The notification service exposes its scheduled list and a LaunchFrom hook.
 * Several tests restart with StartGame to check that a choice or a daily limit outlasts the
 * session.
 */
using System.Linq;
using DailyRewardSystem;
using UnityEngine;
using UnityEngine.Purchasing;
using VoxelBusters.NativePlugins;
using Xunit;

public class ServicesTests : GameTestBase
{
    /// <summary>
    /// Null when no active review popup is in the scene.
    /// </summary>
    RateUsPopup ReviewPopup => Object.FindObjectOfType<RateUsPopup>();

    [Fact]
    public void StorePurchasesAreUnpaidUnlessATestPaysForThem()
    {
        StartGame();
        Click("Store");
        Click("BuyCoins");
        Click("BuyColorBundle");
        Assert.Equal(0, GM.Coins);
        Assert.False(GM.PurchasedSomething);
        // EngineHost.Click reports failure for RestorePurchases, so no such button can be clicked
        // here.
        Assert.False(EngineHost.Click("RestorePurchases"));

        // Marking a product id as paid lets the next matching click complete, and the coin pack
        // then pays 50000.
        UnityPurchasing.TestPurchasePaid("money150000");
        Click("BuyCoins");
        Assert.Equal(50000, GM.Coins);
        UnityPurchasing.TestPurchasePaid("color_dragons_bundle");
        Click("BuyColorBundle");
        // The bundle unlocks skins 0 through 6.
        Assert.All(Enumerable.Range(0, 7), id => Assert.True(BlobManager.Instance.Blobs[id].GetComponent<BlobValues>().isAvilable));
        Assert.True(GM.PurchasedSomething);
        // Another click after the paid one adds nothing, so one paid mark covers a single
        // purchase.
        Click("BuyCoins");
        Assert.Equal(50000, GM.Coins);
        AssertNoErrors();
    }

    [Fact]
    public void WatchAdCoinsPay999OnceADayThen100()
    {
        StartGame();
        Click("Store");
        // The first ad of the day pays 999. After that, the label and each ad pay 100, and a
        // restart keeps the lower rate.
        Assert.Equal("999", UI.StoreAdsCoinsText.text);
        Click("WatchAdCoins");
        Frames(2);
        Assert.Equal(999, GM.Coins);
        Assert.Equal("100", UI.StoreAdsCoinsText.text);
        Click("WatchAdCoins");
        Frames(2);
        Assert.Equal(1099, GM.Coins);

        StartGame();
        Click("Store");
        Assert.Equal("100", UI.StoreAdsCoinsText.text);
        AssertNoErrors();
    }

    [Fact]
    public void EverySecondFailedTryShowsAnInterstitial()
    {
        StartGame();
        // The first failed try shows no interstitial; the second, started with Retry, shows one.
        PlayATry(900);
        Assert.False(WasLogged("Ad is loaded, showing interstitial"));
        PlayATry(900, "Retry");
        Assert.True(WasLogged("Ad is loaded, showing interstitial"));
        AssertNoErrors();
    }

    [Fact]
    public void AchievementsAndTheBestScoreAreReportedWithTheAndroidIdsAndShown()
    {
        StartGame();
        Assert.True(Social.localUser.authenticated);
        Click("Settings");
        Click("Share");
        Click("Facebook");

        PlayATry(900);
        // The second, shorter try must not lower the reported best, so the leaderboard gets the
        // first try's height truncated to a long.
        long best = (long)GM.HighScore;
        PlayATry(500, "Retry");
        Assert.True(GM.blob.ReachedHeight < best);
        Click("EndHome");
        Click("Achievements");
        // Sharing and the follow button each unlock an achievement at 100%, two in all.
        Assert.True(WasLogged("Achievements: 2"));
        Assert.True(WasLogged("ACHIEVEMENT_ID_SHARE 100%"));
        Assert.True(WasLogged("ACHIEVEMENT_ID_FACEBOOK 100%"));
        Click("Leaderboards");
        Assert.True(WasLogged("LEADERBOARD_ID_HEIGHT " + best));
        AssertNoErrors();
    }

    [Fact]
    public void SharingPaysAndFollowingOpensThePage()
    {
        StartGame();
        Click("Settings");
        Click("Share");
        Assert.Equal(100, GM.Coins);
        Assert.True(GM.SHARE);
        Click("Facebook");
        Assert.True(WasLogged("OpenURL: https://facebook.example/studio/"));

        PlayATry(900);
        int coins = GM.Coins;
        Click("HighScoreShare");
        // Sharing a high score pays 50 on top of the 100 from the settings share.
        Assert.Equal(coins + 50, GM.Coins);
        Assert.True(WasLogged("Share sheet: I flew " + string.Format("{0:### ###}", GM.HighScore) + " m! Can you fly higher? http://link.example/share"));
        AssertNoErrors();
    }

    [Fact]
    public void FirstStartSchedulesRemindersThatLaunchTheGameAfterARestart()
    {
        StartGame();
        var scheduled = NPBinding.NotificationService.Scheduled;
        // The first start schedules two weekly reminders whose "days" values are "3" and "7", with
        // the title checked on the first.
        Assert.Equal(new[] { "3", "7" }, scheduled.Select(n => (string)n.UserInfo["days"]));
        Assert.All(scheduled, n => Assert.Equal(eNotificationRepeatInterval.WEEK, n.RepeatInterval));
        Assert.Equal("Your flame is waiting", scheduled[0].AndroidProperties.ContentTitle);

        Click("MenuChest");
        // The chest reminder is added last and does not repeat.
        Click("ChestRemind");
        var chest = scheduled.Last();
        Assert.Equal("chest", chest.UserInfo["type"]);
        Assert.Equal(eNotificationRepeatInterval.NONE, chest.RepeatInterval);

        StartGame();
        // After a restart exactly three notifications are scheduled, so starting again adds no
        // duplicates.
        Assert.Equal(3, NPBinding.NotificationService.Scheduled.Count);
        Assert.True(NPBinding.NotificationService.LaunchFrom("1"));
        Assert.True(WasLogged("Launched app from 3 days"));
        Assert.True(WasLogged("Analytics event: Click notification  {day=3}"));
        // Launching from the chest reminder's own id is logged separately from the day reminders.
        Assert.True(NPBinding.NotificationService.LaunchFrom(chest.GetNotificationID()));
        Assert.True(WasLogged("Launched app from chest notification"));
        Assert.True(WasLogged("Analytics event: Click notification  {chest=}"));
        AssertNoErrors();
    }

    [Fact]
    public void ReviewPopupRatesWithFiveStarsAndIsNotAskedAgain()
    {
        StartGame();
        // On a first start the review popup is shown in the menu.
        Assert.True(ReviewPopup.gameObject.activeInHierarchy);
        Click("Rate");
        Assert.True(WasLogged("RateMyApp: rate it"));
        Assert.Null(ReviewPopup);
        Click("Store");
        Click("Home");
        Assert.Null(ReviewPopup);

        StartGame();
        Assert.True(GM.ratedApp);
        Assert.Null(ReviewPopup);
    }

    [Fact]
    public void FourStarsOnlyCloseTheReviewPopupAndFewerOpenTheFeedbackMail()
    {
        StartGame();
        // Four stars with Rate only close the popup without marking the app rated. Back at home
        // the popup can be used again, and two stars with Rate open a feedback mail and do mark it
        // rated.
        Click("Star 4");
        Click("Rate");
        Assert.Null(ReviewPopup);
        Assert.False(GM.ratedApp);

        Click("Store");
        Click("Home");
        Click("Star 2");
        Click("Rate");
        Assert.True(WasLogged("OpenURL: mailto:feedback@example.com?subject=Feedback&body="));
        Assert.True(GM.ratedApp);
        Assert.Null(ReviewPopup);
    }

    [Fact]
    public void LaterIsRemembered()
    {
        StartGame();
        Click("Later");
        Assert.True(WasLogged("RateMyApp: remind me later"));
        Assert.Null(ReviewPopup);
        Click("Store");
        Click("Home");
        Assert.Null(ReviewPopup);

        StartGame();
        // Later sets notNowPressed, which survives the restart and keeps the popup away.
        Assert.True(GM.notNowPressed);
        Assert.Null(ReviewPopup);
    }

    [Fact]
    public void MenuChestShowsReadyOnlyWhenTheTimedRewardIsAvailable()
    {
        StartGame();
        Assert.True(UI.GetComponent<TimedRewardsInterface>().AnimatedChest.GetBool("Ready"));

        // Stores the next reward time one hour ahead in round-trip format, so the chest is not
        // ready on the next start.
        PlayerPrefs.SetString(TimedRewards.NextRewardTimeKey, System.DateTime.Now.AddHours(1).ToString("O"));
        PlayerPrefs.Save();
        StartGame();
        Assert.False(UI.GetComponent<TimedRewardsInterface>().AnimatedChest.GetBool("Ready"));
    }
}
