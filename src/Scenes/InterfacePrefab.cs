/*
 * Builds the interface prefab in code. One root carries the manager components, and helper methods
 * create RectTransform nodes, Texts, Images, Buttons, Sliders, scroll views and short legacy clips
 * beneath it, storing each in the manager field that uses it. CreateInterfacePrefab sets the
 * shared blank sprite first, then builds the top panel, HUD, the screens under Menu, the popups
 * and the end screens in a fixed order. Clicks are persistent listeners added through
 * EngineHost.Wire. UiCall invokes a method by name, by reflection, with an optional int or bool
 * argument.
 */
using System.Reflection;
using System.Runtime.ExceptionServices;
using DailyRewardSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using ZaldeTra.Localization;

/// <summary>
/// The interface prefab (GameManager.interfacePrefab): the managers on its root, the top panel, the in-run
/// HUD, the menu screens under Menu and the popups, with the prefabs and the tutorial asset they use.
/// Buttons are wired as the Inspector would have wired them (persistent calls, kept on every copy).
/// </summary>
public static partial class MainScene
{
    /// <summary>
    /// Reassigned on every CreateInterfacePrefab call. Every UiImage and UiButton reads it, so it
    /// must be set before any of them run.
    /// </summary>
    static Sprite uiSprite;

    public static GameObject CreateInterfacePrefab(StatsManager stats, LevelManager levels)
    {
        using (EngineHost.Assets())
        {
            // This must come first, because all images and buttons made below take uiSprite.
            uiSprite = Blank("Blank");
            var root = UiNode(null, "Interface");
            var mim = root.AddComponent<MainInterfaceManager>();
            var upgrades = root.AddComponent<UpgradeManager>();
            var skins = root.AddComponent<SkinManager>();
            var environments = root.AddComponent<EnvironmentScreenManager>();
            root.AddComponent<AdManager>();
            var store = root.AddComponent<StoreManager>();
            root.AddComponent<GooglePlayManaging>();
            root.AddComponent<VKManager>();
            root.AddComponent<TimedRewards>();
            var timedRewards = root.AddComponent<TimedRewardsInterface>();
            upgrades.blobStats = stats;
            // The tutorial asset, rate popup, loading circle, confirmation window and
            // finished-quest row are created with no parent, outside the root.
            mim.tutorialManager = UiTutorials();
            RateMyApp.ReviewView = UiRateUsPopup();
            mim.LoadingCircle = UiImage(null, "LoadingCircle").gameObject;
            mim.ConfirmationWindowPrefab = UiConfirmationWindow();
            mim.FinishedQuestObject = UiFinishedQuest();
            mim.coinsSprite = Blank("Coin");
            mim.ChestIcon = Blank("ChestIcon");
            mim.FinishIcon = Blank("FinishIcon");
            var t = root.transform;

            var top = UiNode(t, "TopPanel").transform;
            mim.HomeButton = UiButton(top, "Home", mim.PressHomeButton).gameObject;
            // The home button starts hidden.
            mim.HomeButton.SetActive(false);
            mim.SettingsButton = UiButton(top, "Settings", mim.PressSettingsButton).gameObject;
            // One Button is shared by MainInterfaceManager and SkinManager.
            mim.StoreButton = skins.StoreButton = UiButton(top, "Store", mim.PressStoreButton);
            mim.OverallCoins = UiText(top, "Coins", "0");
            // Each coin counter gets a disappear clip ending in Deactivate and a pulse clip with
            // no end event.
            mim.OverallCoinsAnimation = UiClips(mim.OverallCoins.gameObject, ("TopCoinsDisappear", "Deactivate"), ("TopCoinPulse", null));
            mim.PerTryCoins = UiText(top, "RunCoins", "0");
            mim.PerTryCoinsAnimation = UiClips(mim.PerTryCoins.gameObject, ("TopCoinsDisappear", "Deactivate"), ("TopCoinPulse", null));
            // RunCoins starts hidden; Coins stays visible.
            mim.PerTryCoins.gameObject.SetActive(false);

            var hud = UiNode(t, "Hud").transform;
            // Both fuel bars start hidden. The first is full (1 of 1) and the second is empty.
            mim.HealthBar = UiSlider(hud, "FuelBar", 1, 1);
            mim.HealthBar.gameObject.SetActive(false);
            mim.SecondHealthBar = UiSlider(hud, "ExtraFuelBar", 1, 0);
            mim.SecondHealthBar.gameObject.SetActive(false);
            mim.CurrentHeight = UiText(hud, "Height", "0m");
            mim.ProgressBar = UiSlider(hud, "Progress", 9, 0);
            mim.ProgressBarImage = UiImage(mim.ProgressBar.transform, "ProgressIcon");

            mim.Menu = UiNode(t, "Menu");
            var menu = mim.Menu.transform;
            // The order of these calls matters. UiPopups puts the menu chest button on
            // mim.MainPage, which UiMainPage creates first.
            UiMainPage(mim, menu);
            UiBottomPanel(mim, skins, environments, menu);
            UiStore(mim, store, menu);
            UiSkins(mim, skins, menu);
            UiUpgrades(mim, upgrades, menu);
            UiSettings(mim, menu);
            UiEnvironments(mim, environments, menu);
            mim.VKMenu = UiScreen(menu, "VKMenu", "VKTitle", "UI/VK/Title");
            UiLevelSelect(mim, levels, menu);
            UiQuests(mim, menu);
            UiPopups(mim, timedRewards, menu);
            // NextLevelScreen and ExitPopup go under the root, beside Menu rather than inside it.
            UiEndScreens(mim, t);

            mim.OnScreenMessage = UiNode(t, "OnScreenMessage");
            // None of the four clips has an end event, so this node gets no
            // InterfaceAnimationEventReciever.
            UiClips(mim.OnScreenMessage, ("ShowMessage", null), ("ShowMessage2", null), ("HideMessage", null), ("HideMessage2", null));
            UiImage(mim.OnScreenMessage.transform, "MessageIcon").gameObject.SetActive(false);
            // The empty key adds a UILocalization with nothing to look up, so the message starts
            // empty and is not overwritten until a key is set.
            UiText(mim.OnScreenMessage.transform, "Message", "", "");
            // Logs starts inactive.
            mim.Logs = UiNode(t, "Logs", false);
            mim.LogText = UiText(mim.Logs.transform, "LogText");
            return root;
        }
    }

    static void UiMainPage(MainInterfaceManager mim, Transform menu)
    {
        mim.MainPage = UiNode(menu, "MainPage");
        var page = mim.MainPage.transform;
        mim.HighScoreText = UiText(page, "HighScore");
        mim.PlayButton = UiButton(page, "Play", mim.RestartButton);
        UiText(mim.PlayButton.transform, "PlayLabel", "", "UI/Menu/Play");
        // ModeLeft and ModeRight call ChangeGameMode with -1 and 1 through UiCall.
        UiArg(UiButton(page, "ModeLeft"), mim, nameof(mim.ChangeGameMode), -1);
        mim.EndlessModeText = UiText(page, "EndlessMode", "", "UI/Menu/Endless").gameObject;
        mim.LevelsModeText = UiText(page, "LevelsMode", "", "UI/Menu/Levels").gameObject;
        UiArg(UiButton(page, "ModeRight"), mim, nameof(mim.ChangeGameMode), 1);
        var quests = UiButton(page, "Quests", mim.PressQuestMenuButton);
        // The quest marker is a child of the Quests button and starts hidden.
        mim.QuestButtonMarker = UiImage(quests.transform, "QuestMarker").gameObject;
        mim.QuestButtonMarker.SetActive(false);
    }

    static void UiBottomPanel(MainInterfaceManager mim, SkinManager skins, EnvironmentScreenManager environments, Transform menu)
    {
        mim.BottomPanel = UiNode(menu, "BottomPanel");
        var panel = mim.BottomPanel.transform;
        mim.SkinsButton = UiButton(panel, "Skins", mim.PressSkinsButton);
        // SkinManager gets the Skins button's Image, not the Button itself.
        skins.menuSkinButton = mim.SkinsButton.image;
        mim.AvailableFlakyAnimation = UiClips(mim.SkinsButton.gameObject, ("SkinAvailable", null));
        // The skin-available clip is set to loop.
        mim.AvailableFlakyAnimation.clip.wrapMode = WrapMode.Loop;
        mim.EnvironmentButton = UiButton(panel, "Environment", mim.PressEnvironmentButton);
        // The environment button holds two child images that EnvironmentScreenManager keeps.
        environments.BottomEnvBgImage = UiImage(mim.EnvironmentButton.transform, "BottomEnvBackground");
        environments.BottomEnvPlatformImage = UiImage(mim.EnvironmentButton.transform, "BottomEnvPlatform");
        mim.AchievementsButton = UiButton(panel, "Achievements", mim.PressAchievementsButton);
        mim.LeaderboardsButton = UiButton(panel, "Leaderboards", mim.PressLeaderboardButton);
    }

    static void UiStore(MainInterfaceManager mim, StoreManager store, Transform menu)
    {
        mim.StoreMenu = UiScreen(menu, "StoreMenu", "StoreTitle", "UI/Store/Title", "FadeInStore", "FadeOutStore");
        var s = mim.StoreMenu.transform;
        mim.WatchAdsButton = UiButton(s, "WatchAdCoins", mim.ShowCoinsAd);
        // The ad coin text is a child of its button and starts at "999".
        mim.StoreAdsCoinsText = UiText(mim.WatchAdsButton.transform, "AdCoins", "999");
        // Each purchase button calls a StoreManager method on the root, so the listener stays
        // inside the prefab.
        UiButton(s, "BuyCoins", store.BuyCoins);
        UiButton(s, "BuyStarterPack", store.BuyStarterPack);
        UiButton(s, "BuyColorBundle", store.BuyColorBundle);
        UiButton(s, "BuyAnimalPack", store.BuyAnimalPack);
        UiButton(s, "BuyFruitBundle", store.BuyFruitBundle);
        UiButton(s, "BuySweetBundle", store.BuySweetBundle);
        UiButton(s, "BuyHolidayBundle", store.BuyHolidayBundle);
        UiButton(s, "BuyCrystalDragon", store.BuyCrystalDragon);
        UiButton(s, "BuyRoboDragon", store.BuyRoboDragon);
        UiButton(s, "BuyWatermelonDragon", store.BuyWatermeloDragon);
        // Only the restore button's object is kept.
        store.RestorePurchases = UiButton(s, "RestorePurchases", store.RestorePurchasesIOS).gameObject;
    }

    static void UiSkins(MainInterfaceManager mim, SkinManager skins, Transform menu)
    {
        mim.SkinsMenu = UiScreen(menu, "SkinsMenu", "SkinsTitle", "UI/Skins/Title", "FadeInSkins", "FadeOutSkins");
        var s = mim.SkinsMenu.transform;
        mim.SkinsScroll = skins.SkinRect = UiScroll(s, "SkinsScroll", "SkinPages");
        // Three pages. The content is 1080 wide per page, 3240 by 1000 in all, while the scroll
        // rect itself is 1080 by 1000, one page.
        skins.skinList = new Transform[3];
        ((RectTransform)skins.SkinRect.transform).sizeDelta = new Vector2(1080, 1000);
        skins.SkinRect.content.sizeDelta = new Vector2(1080 * skins.skinList.Length, 1000);
        for (int i = 0; i < skins.skinList.Length; i++)
        {
            // Pages are children of the content, so a skin button's page index is its parent's
            // sibling index, which UiCloneName reads.
            skins.skinList[i] = UiNode(skins.SkinRect.content, "Page " + (i + 1)).transform;
        }
        skins.ScrollLerpSpeed = 1.5f;
        // The skin button prefab is built unparented. Its cost and moneyCost texts start hidden,
        // and its ads node starts inactive.
        skins.blobButtonPrefab = UiButton(null, "SkinButton").gameObject;
        var button = skins.blobButtonPrefab.transform;
        UiImage(button, "sprite");
        UiText(button, "cost").gameObject.SetActive(false);
        UiText(button, "moneyCost").gameObject.SetActive(false);
        UiText(UiNode(button, "ads", false).transform, "adsCount");
        // With 12 per page, the second button on the second page is named 0 + 1 * 12 + 1 = "Skin
        // 13".
        UiCloneNames(button.gameObject, "Skin ", 0, 12);

        skins.border = UiNode(s, "SkinBorder").transform;
        skins.selectedDragon = UiImage(s, "SkinPreview");
        skins.dragonName = UiText(s, "SkinName");
        skins.dragonHighlight = UiImage(s, "SkinHighlight");
        skins.backLight1 = UiImage(s, "SkinBackLight1");
        skins.backLight2 = UiImage(s, "SkinBackLight2");
        // Five coin bar images, named "SkinCoins 1" to "SkinCoins 5".
        skins.CoinBar = new Image[5];
        for (int i = 0; i < skins.CoinBar.Length; i++)
        {
            skins.CoinBar[i] = UiImage(s, "SkinCoins " + (i + 1));
        }
        skins.FuelBar = UiImage(s, "SkinFuel");
        skins.SpecialSkillIcon = UiNode(s, "SpecialSkill");
        UiImage(skins.SpecialSkillIcon.transform, "SpecialSkillIcon");
        // The pop-out clip ends in Deactivate, so the icon hides itself when that clip ends. It
        // starts hidden.
        UiClips(skins.SpecialSkillIcon, ("PopUpIcon", null), ("PopOutIcon", "Deactivate"));
        skins.SpecialSkillIcon.SetActive(false);
        skins.WaterResistanceSprite = Blank("WaterResistance");
        skins.BlackholeResistanceSprite = Blank("BlackholeResistance");
        // The "Upgrades" button's object becomes playButton. No call is wired to it here.
        skins.playButton = UiButton(s, "Upgrades").gameObject;
        mim.BuyButton = UiButton(s, "BuySkin");
        skins.buyButton = mim.BuyButton.gameObject;
        // The cost text is a child of the buy button that is shared with MainInterfaceManager.
        skins.buyButtonCost = UiText(mim.BuyButton.transform, "SkinCost");
        skins.adsButton = UiButton(s, "SkinAd").gameObject;
        skins.moneyButton = UiButton(s, "BuySkinMoney").gameObject;
        skins.buyWithMoneyButtonCost = UiText(skins.moneyButton.transform, "SkinPrice");
        skins.rewardButton = UiButton(s, "SkinReward").gameObject;
        skins.rewardButtonText = UiText(skins.rewardButton.transform, "SkinRewardDay");
    }

    static void UiUpgrades(MainInterfaceManager mim, UpgradeManager upgrades, Transform menu)
    {
        mim.UpgradeMenu = UiScreen(menu, "UpgradeMenu", "UpgradesTitle", "UI/Upgrades/Title", "FadeInUpgrade", "FadeOutUpgrades");
        var s = mim.UpgradeMenu.transform;
        upgrades.DragonImage = UiImage(s, "UpgradeSkin");
        // Only each upgrade button's Image is kept. No click calls are wired here.
        upgrades.CoinUpgrade = UiButton(s, "CoinUpgrade").image;
        upgrades.MassUpgrade = UiButton(s, "MassUpgrade").image;
        upgrades.MagnetUpgrade = UiButton(s, "MagnetUpgrade").image;
        upgrades.RocketUpgrade = UiButton(s, "RocketUpgrade").image;
        upgrades.WaterUpgrade = UiButton(s, "WaterUpgrade").image;
        upgrades.BlackholeUpgrade = UiButton(s, "BlackholeUpgrade").image;
        // The cast holds because UiNode always creates its node with a RectTransform.
        upgrades.SelectedBorder = (RectTransform)UiNode(s, "UpgradeBorder").transform;
        upgrades.BorderMoveIterations = 10;
        upgrades.BorderMoveSpeed = 0.3f;
        // An empty key still adds a UILocalization, and that component is what UpgradeManager
        // keeps. With no key it writes nothing.
        upgrades.Description = UiText(s, "UpgradeDescription", "", "").GetComponent<UILocalization>();
        upgrades.Info = UiText(s, "UpgradeInfo", "", "").GetComponent<UILocalization>();
        upgrades.UpgradeCostText = UiText(s, "UpgradeCost");
        upgrades.UpgradeButton = UiButton(s, "Upgrade");
    }

    static void UiSettings(MainInterfaceManager mim, Transform menu)
    {
        mim.SettingsMenu = UiScreen(menu, "SettingsMenu", "SettingsTitle", "UI/Settings/Title", "FadeInSettings", "FadeOutSettings");
        var s = mim.SettingsMenu.transform;
        UiText(s, "MusicLabel", "", "UI/Settings/Music");
        // The slider calls onVolumeChange by name. The slider value is not passed on, because
        // UiCall.Call(float) drops it.
        mim.VolumeSlider = UiSlider(s, "MusicVolume", 1, 1, mim, nameof(mim.onVolumeChange));
        UiText(s, "SoundLabel", "", "UI/Settings/Sound");
        mim.SoundSlider = UiSlider(s, "SoundVolume", 1, 1, mim, nameof(mim.onSoundVolumeChange));
        // LanguageLeft and LanguageRight pass -1 and 1 to SwitchLocalization.
        UiArg(UiButton(s, "LanguageLeft"), mim, nameof(mim.SwitchLocalization), -1);
        UiText(s, "Language", "", "UI/Settings/Language");
        UiArg(UiButton(s, "LanguageRight"), mim, nameof(mim.SwitchLocalization), 1);
        // Each share button calls a MainInterfaceManager method on the root with no argument.
        UiButton(s, "Share", mim.GenericShare);
        UiButton(s, "Facebook", mim.FacebookShare);
        UiButton(s, "Twitter", mim.TwitterShare);
        UiButton(s, "Youtube", mim.YoutubeShare);
        UiButton(s, "VK", mim.PressVKButton);
    }

    static void UiEnvironments(MainInterfaceManager mim, EnvironmentScreenManager environments, Transform menu)
    {
        mim.EnvironmentMenu = UiScreen(menu, "EnvironmentMenu", "EnvironmentsTitle", "UI/Environments/Title", "FadeInEnvironment", "FadeOutEnvironment");
        var s = mim.EnvironmentMenu.transform;
        environments.scrollArea = UiScroll(s, "EnvScroll", "EnvButtons");
        // The button container is the scroll view's content node.
        environments.buttonsContainer = environments.scrollArea.content;
        environments.border = UiNode(s, "EnvBorder").transform;
        environments.buttonPrefab = UiButton(null, "EnvButton").gameObject;
        var mask = UiNode(environments.buttonPrefab.transform, "Mask").transform;
        UiImage(mask, "BackgroundSprite");
        UiImage(mask, "PlatformSprite");
        UiImage(mask, "PlatformSprite 2");
        UiImage(mask, "LockSprite");
        // With perPage 0, the name depends only on the button's own sibling index: "Env 0", "Env
        // 1".
        UiCloneNames(environments.buttonPrefab, "Env ", 0, 0);

        environments.env_bgImage = UiImage(s, "EnvPreview");
        environments.oldEnv_bgImage = UiImage(s, "OldEnvPreview");
        // There are separate current and old preview sets, each with two platform images and two
        // wall images.
        environments.env_platformImages = new[] { UiImage(s, "EnvPlatform 1"), UiImage(s, "EnvPlatform 2") };
        environments.oldEnv_platformImages = new[] { UiImage(s, "OldEnvPlatform 1"), UiImage(s, "OldEnvPlatform 2") };
        environments.env_wallImages = new[] { UiImage(s, "EnvWall 1"), UiImage(s, "EnvWall 2") };
        environments.oldEnv_wallImages = new[] { UiImage(s, "OldEnvWall 1"), UiImage(s, "OldEnvWall 2") };
        var nameBox = UiNode(s, "EnvNameBox");
        UiClips(nameBox, ("ShowEnvName", null));
        environments.env_NameText = UiText(nameBox.transform, "EnvName", "", "");
        UiArg(UiButton(s, "EnvLeft"), mim, nameof(mim.SwitchEnvironmentOutlook), -1);
        // Only EnvRight's Button is kept, as SwitchEnvironmentButton.
        mim.SwitchEnvironmentButton = UiArg(UiButton(s, "EnvRight"), mim, nameof(mim.SwitchEnvironmentOutlook), 1);
    }

    static void UiLevelSelect(MainInterfaceManager mim, LevelManager levels, Transform menu)
    {
        mim.LevelSelectMenu = UiScreen(menu, "LevelSelectMenu", "LevelsTitle", "UI/Levels/Title");
        var s = mim.LevelSelectMenu.transform;
        var screen = mim.LevelSelectMenu.AddComponent<LevelScreenManager>();
        // levelManager is a private field, set by reflection to the same LevelManager that was
        // passed in.
        UiSet(screen, "levelManager", levels);
        screen.scrollArea = UiScroll(s, "LevelScroll", "LevelList");
        screen.levelList = screen.scrollArea.content;
        screen.border = UiNode(s, "LevelBorder").transform;
        screen.completedLevelIcon = Blank("LevelCompleted");
        screen.openedLevelIcon = Blank("LevelOpen");
        screen.closedLevelIcon = Blank("LevelLocked");
        screen.selectedLevelNumberText = UiText(s, "SelectedLevel");
        screen.selectedLevelRewardText = UiText(s, "SelectedLevelReward");
        // LevelPlay calls RestartButton, the same method as the main Play button.
        UiButton(s, "LevelPlay", mim.RestartButton);
        screen.levelButtonPrefab = UiButton(null, "LevelButton").gameObject;
        UiText(screen.levelButtonPrefab.transform, "levelNumber");
        UiImage(screen.levelButtonPrefab.transform, "stateIcon");
        // With first 1 and perPage 0, the first copy is named "Level 1".
        UiCloneNames(screen.levelButtonPrefab, "Level ", 1, 0);
    }

    static void UiQuests(MainInterfaceManager mim, Transform menu)
    {
        var s = UiScreen(menu, "QuestMenu", "QuestsTitle", "UI/Quests/Title", "FadeInQuests", "FadeOutQuests").transform;
        mim.questMenu = s.gameObject.AddComponent<QuestMenu>();
        mim.questMenu.questRect = UiScroll(s, "QuestScroll", "QuestPages");
        var pages = mim.questMenu.questRect.content;
        // The pages hold three daily rows, three weekly rows and one permanent row.
        mim.questMenu.DailyQuests = UiQuestPage(pages, "Daily", 3);
        mim.questMenu.WeeklyQuests = UiQuestPage(pages, "Weekly", 3);
        mim.questMenu.PermanentQuests = UiQuestPage(pages, "Permanent", 1);
        // QuestLeft and QuestRight pass -1 and 1 to ScrollButton. Only their objects are kept.
        mim.questMenu.LeftScrollButton = UiArg(UiButton(s, "QuestLeft"), mim.questMenu, nameof(QuestMenu.ScrollButton), -1).gameObject;
        mim.questMenu.RightScrollButton = UiArg(UiButton(s, "QuestRight"), mim.questMenu, nameof(QuestMenu.ScrollButton), 1).gameObject;
    }

    static QuestObject[] UiQuestPage(Transform pages, string kind, int count)
    {
        var page = UiNode(pages, kind + "Quests").transform;
        UiText(page, kind + "Title", "", "UI/Quests/" + kind);
        var rows = new QuestObject[count];
        for (int i = 0; i < count; i++)
        {
            // Rows are numbered from 1: "Daily 1" has the claim button "ClaimDaily 1".
            rows[i] = UiQuestRow(page, kind + " " + (i + 1), "Claim" + kind + " " + (i + 1));
        }
        return rows;
    }

    static QuestObject UiQuestRow(Transform parent, string name, string claim)
    {
        // The parent may be null, as it is for the finished-quest row.
        var row = UiNode(parent, name).AddComponent<QuestObject>();
        var t = row.transform;
        row.InfoIcon = UiImage(t, "QuestIcon");
        // The description gets a UILocalization with an empty key, so the row's key can be set
        // later.
        row.Description = UiText(t, "QuestText", "", "").GetComponent<UILocalization>();
        row.RewardIcon = UiImage(t, "QuestRewardIcon");
        row.RewardAmountText = UiText(t, "QuestReward");
        row.ProgressBar = UiSlider(t, "QuestProgress", 1, 0);
        row.CurrentProgress = UiText(t, "QuestCurrent");
        row.TargetProgress = UiText(t, "QuestTarget");
        row.GetRewardButton = UiButton(t, claim);
        // The claim button and the done block start hidden.
        row.GetRewardButton.gameObject.SetActive(false);
        row.FinishedQuestBlock = UiText(t, "QuestDone", "", "UI/Quests/Done").gameObject;
        row.FinishedQuestBlock.SetActive(false);
        return row;
    }

    static void UiPopups(MainInterfaceManager mim, TimedRewardsInterface timedRewards, Transform menu)
    {
        mim.RefillPopup = UiScreen(menu, "RefillPopup", "RefillText", "UI/Popups/Refill");
        // RefillAd passes 1 and RefillNo passes 0 to ShowChestMassRefillAd, each converted to the
        // method's parameter type. OnChestButtonPressed is wired afterwards, so it runs second on
        // each click.
        var refillAd = UiArg(UiButton(mim.RefillPopup.transform, "RefillAd"), mim, nameof(mim.ShowChestMassRefillAd), 1);
        EngineHost.Wire(refillAd.onClick, mim.OnChestButtonPressed);
        var refillNo = UiArg(UiButton(mim.RefillPopup.transform, "RefillNo"), mim, nameof(mim.ShowChestMassRefillAd), 0);
        EngineHost.Wire(refillNo.onClick, mim.OnChestButtonPressed);

        mim.ReviveScreen = UiScreen(menu, "ReviveScreen", "ReviveText", "UI/Popups/Revive");
        var revive = mim.ReviveScreen.transform;
        mim.ReviveTimerText = UiText(revive, "ReviveTimer");
        mim.ReviveBonusCoins = UiText(revive, "ReviveBonus");
        UiButton(revive, "ReviveAccept", mim.ShowReviveAd);
        // ReviveDecline runs HideRevivePopup, then ShowEndLevelPopup.
        UiButton(revive, "ReviveDecline", mim.HideRevivePopup, mim.ShowEndLevelPopup);

        mim.ChestPopup = UiScreen(menu, "ChestPopup", "ChestText", "UI/Chest/Remind");
        // Each chest choice calls its notification method first, then SetActive on the popup with
        // 0, which converts to false and closes it.
        UiArg(UiButton(mim.ChestPopup.transform, "ChestRemind", mim.SetNotificationForNextChest), mim.ChestPopup, "SetActive", 0);
        UiArg(UiButton(mim.ChestPopup.transform, "ChestNoRemind", mim.DoNotSetNotificationForNextChest), mim.ChestPopup, "SetActive", 0);
        // The menu chest sits on the main page and opens the popup with SetActive(true). This
        // needs UiMainPage to have run first.
        mim.ChestButton = UiArg(UiButton(mim.MainPage.transform, "MenuChest"), mim.ChestPopup, "SetActive", 1);
        // One Animator on the chest button is shared by MainInterfaceManager and
        // TimedRewardsInterface.
        mim.Chest = timedRewards.AnimatedChest = mim.ChestButton.gameObject.AddComponent<Animator>();

        mim.EndLevelPopup = UiScreen(menu, "EndLevelPopup", "EndTitle", "UI/EndLevel/Title");
        // UiClips turns automatic play off; it is turned back on for this popup, whose clip ends
        // in FinishedPopingUpFinishLevel.
        UiClips(mim.EndLevelPopup, ("PopUpEndLevel", "FinishedPopingUpFinishLevel")).playAutomatically = true;
        var end = mim.EndLevelPopup.transform;
        mim.NewHighScoreObject = UiText(end, "NewRecord", "", "UI/Popups/New record").gameObject;
        mim.NewHighScoreText = UiText(mim.NewHighScoreObject.transform, "NewRecordScore");
        mim.HighScoreShareButton = UiButton(end, "HighScoreShare");
        mim.NotNewHighScoreObject = UiNode(end, "NoRecord");
        mim.EndLevelScoreText = UiText(mim.NotNewHighScoreObject.transform, "Score");
        UiText(end, "EndCoinsLabel", "", "UI/EndLevel/Coins");
        mim.EndlevelCoinsText = UiText(end, "EndCoins");
        mim.EndlessInfoObject = UiNode(end, "EndlessInfo");
        UiText(mim.EndlessInfoObject.transform, "PlayersLabel", "", "UI/EndLevel/Players");
        mim.PlayersLiePercent = UiText(mim.EndlessInfoObject.transform, "PlayersPercent");
        // The cast holds because every UiText node has a RectTransform.
        mim.TipText = (RectTransform)UiText(end, "Tip", "", "UI/EndLevel/Tip").transform;
        // Retry restarts first, then hides the popup.
        UiArg(UiButton(end, "Retry", mim.RestartButton), mim.EndLevelPopup, "SetActive", 0);
        UiButton(end, "EndHome", mim.PressHomeButton);
    }

    static void UiEndScreens(MainInterfaceManager mim, Transform root)
    {
        mim.NextLevelScreen = UiScreen(root, "NextLevelScreen", "NextLevelTitle", "UI/NextLevel/Title");
        UiClips(mim.NextLevelScreen, ("PopUpNextLevel", "FinishedPopingUpFinishLevel")).playAutomatically = true;
        var next = mim.NextLevelScreen.transform;
        mim.levelNumberText = UiText(next, "LevelNumber");
        mim.levelCoinsText = UiText(next, "LevelCoins");
        mim.chestRewardText = UiText(next, "LevelReward");
        mim.totalRewardText = UiText(next, "LevelTotal");
        mim.NextLevelPanel = UiNode(next, "NextLevelPanel");
        mim.nextLevelNumberText = UiText(mim.NextLevelPanel.transform, "NextLevelNumber");
        mim.nextLevelRewardText = UiText(mim.NextLevelPanel.transform, "NextLevelReward");
        mim.ComingSoonPanel = UiText(next, "ComingSoon", "", "UI/NextLevel/ComingSoon").gameObject;
        // NextLevel also calls RestartButton.
        UiButton(next, "NextLevel", mim.RestartButton);
        UiButton(next, "NextHome", mim.PressHomeButton);

        mim.ExitPopup = UiScreen(root, "ExitPopup", "ExitText", "UI/Popups/Exit");
        UiButton(mim.ExitPopup.transform, "ExitYes", mim.ExitApp);
        // ExitNo closes the popup through SetActive(false).
        UiArg(UiButton(mim.ExitPopup.transform, "ExitNo"), mim.ExitPopup, "SetActive", 0);

        var coins = UiImage(root, "CoinsFly").gameObject;
        // Both coin clips end in Deactivate. The node starts hidden.
        mim.CoinAnimation = UiClips(coins, ("CoinsAnimationGameover", "Deactivate"), ("CoinsAnimationNextLevel", "Deactivate"));
        coins.SetActive(false);
    }

    static TutorialManager UiTutorials()
    {
        var tutorials = ScriptableObject.CreateInstance<TutorialManager>();
        // BuySkinTutorial has five slides, with its own buttons in slots 1 and 4. WatchAdsTutorial
        // has two slides and no own buttons.
        tutorials.BuyFlakyTutorial = UiTutorial("BuySkinTutorial", 5, 1, 4);
        tutorials.WatchAdsTutorial = UiTutorial("WatchAdsTutorial", 2);
        return tutorials;
    }

    /// <summary>Slides with a "TutorialNext" button each; ownSlots get the prefab's own buttons.</summary>
    static GameObject UiTutorial(string name, int count, params int[] ownSlots)
    {
        var tutorial = UiNode(null, name);
        var slides = tutorial.AddComponent<TutorialSlides>();
        slides.ActiveButton = new Button[count];
        slides.Slides = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // Only the first slide starts active.
            slides.Slides[i] = UiNode(tutorial.transform, "Slide " + (i + 1), i == 0);
            // Keys take the form "UI/Tutorial/" + name + slide number, for example
            // "UI/Tutorial/WatchAdsTutorial2".
            UiText(slides.Slides[i].transform, "TutorialText", "", "UI/Tutorial/" + name + (i + 1));
            // Every slide's next button calls ClickTheActiveButton on the same TutorialSlides.
            UiButton(slides.Slides[i].transform, "TutorialNext", slides.ClickTheActiveButton);
        }
        // Slots not in ownSlots stay null. A slot at or beyond count throws
        // IndexOutOfRangeException.
        foreach (int slot in ownSlots)
        {
            // Target buttons are children of the tutorial root and start hidden.
            slides.ActiveButton[slot] = UiButton(tutorial.transform, "TutorialTarget " + slot);
            slides.ActiveButton[slot].gameObject.SetActive(false);
        }
        return tutorial;
    }

    static GameObject UiRateUsPopup()
    {
        var view = UiNode(null, "RateUsPopup");
        var popup = view.AddComponent<RateUsPopup>();
        UiText(view.transform, "RateText", "", "UI/Rate/Title");
        popup.Stars = new Image[5];
        for (int i = 0; i < popup.Stars.Length; i++)
        {
            // Star i calls SelectAmountOfStars with i + 1, so the stars pass 1 to 5. Each star's
            // Image goes into Stars.
            popup.Stars[i] = UiArg(UiButton(view.transform, "Star " + (i + 1)), popup, nameof(popup.SelectAmountOfStars), i + 1).image;
        }
        UiButton(view.transform, "Rate", popup.RateButtonAction);
        UiButton(view.transform, "Later", popup.NotRateNow);
        popup.ActiveStarColor = Color.yellow;
        popup.InactiveStarColor = Color.gray;
        popup.FeedbackLink = "feedback@example.com?subject=Feedback";
        return view;
    }

    static GameObject UiConfirmationWindow()
    {
        var window = UiNode(null, "ConfirmationWindow");
        UiText(UiNode(window.transform, "Panel").transform, "ConfirmationText");
        // The OK button gets no call here.
        UiButton(window.transform, "ConfirmationOk");
        return window;
    }

    static GameObject UiFinishedQuest()
    {
        var quest = UiQuestRow(null, "FinishedQuest", "FinishedQuestClaim");
        // The hide clip ends in AnimationCallback at 0.25. Deactivate is added as a second event
        // at 0.3.
        var hide = UiClips(quest.gameObject, ("ShowFinishedQuest", null), ("HideFinishedQuest", "AnimationCallback")).GetClip("HideFinishedQuest");
        hide.AddEvent(new AnimationEvent { time = 0.3f, functionName = "Deactivate" });
        // UiClips adds the receiver only for a Deactivate or FinishedPopingUpFinishLevel end event
        // in its list. Deactivate was added afterwards, so the receiver is added here.
        quest.gameObject.AddComponent<InterfaceAnimationEventReciever>();
        return quest.gameObject;
    }

    static GameObject UiNode(Transform parent, string name, bool active = true)
    {
        // Creating the node with a RectTransform is what makes the RectTransform casts elsewhere
        // hold.
        var node = new GameObject(name, typeof(RectTransform));
        // With worldPositionStays false, the node keeps its local layout values under the new
        // parent.
        node.transform.SetParent(parent, false);
        // The active state is set after parenting.
        node.SetActive(active);
        return node;
    }

    /// <summary>An inactive menu screen with a title; the fade-out clip ends in Deactivate.</summary>
    static GameObject UiScreen(Transform parent, string name, string title, string titleKey, string fadeIn = null, string fadeOut = null)
    {
        var screen = UiNode(parent, name, false);
        UiText(screen.transform, title, "", titleKey);
        // Without fadeIn the screen gets no Animation. fadeIn and fadeOut are always passed
        // together.
        if (fadeIn != null)
        {
            UiClips(screen, (fadeIn, null), (fadeOut, "Deactivate"));
        }
        return screen;
    }

    static ScrollRect UiScroll(Transform parent, string name, string content)
    {
        var scroll = UiNode(parent, name).AddComponent<ScrollRect>();
        // The content node is a child of the scroll view node.
        scroll.content = (RectTransform)UiNode(scroll.transform, content).transform;
        return scroll;
    }

    /// <summary>A Text; a key (even empty) adds UILocalization, which fills it in on Awake.</summary>
    static Text UiText(Transform parent, string name, string text = "", string key = null)
    {
        var label = UiNode(parent, name).AddComponent<Text>();
        label.text = text;
        // A null key means no UILocalization. An empty string still adds one, with an empty key.
        if (key != null)
        {
            // The private field is set by reflection, which bypasses the Key setter. Nothing
            // registers at that moment, so registration is left to Awake.
            UiSet(label.gameObject.AddComponent<UILocalization>(), "key", key);
        }
        return label;
    }

    static Image UiImage(Transform parent, string name)
    {
        var image = UiNode(parent, name).AddComponent<Image>();
        // Every image shares the one uiSprite.
        image.sprite = uiSprite;
        return image;
    }

    /// <summary>calls must be methods of objects inside the prefab (persistent calls follow the copy).</summary>
    static Button UiButton(Transform parent, string name, params UnityAction[] calls)
    {
        var node = UiNode(parent, name);
        var button = node.AddComponent<Button>();
        // The button's target graphic is a separate Image on the same node.
        button.image = node.AddComponent<Image>();
        button.image.sprite = uiSprite;
        foreach (var call in calls)
        {
            // Calls are wired in the order given, and a click runs them in that order.
            EngineHost.Wire(button.onClick, call);
        }
        return button;
    }

    /// <summary>A persistent call with an int (or bool) argument, as the Inspector makes one.</summary>
    static Button UiArg(Button button, Object target, string method, int argument)
    {
        // Each argument call gets its own UiCall component, so one button can carry several. These
        // are wired after any calls given to UiButton and run after them.
        var call = button.gameObject.AddComponent<UiCall>();
        call.target = target;
        call.method = method;
        call.argument = argument;
        call.hasArgument = true;
        EngineHost.Wire(button.onClick, call.Call);
        return button;
    }

    static Slider UiSlider(Transform parent, string name, float max, float value, Object target = null, string method = null)
    {
        var slider = UiNode(parent, name).AddComponent<Slider>();
        slider.maxValue = max;
        slider.value = value;
        // Without a target, no listener is added.
        if (target != null)
        {
            var call = slider.gameObject.AddComponent<UiCall>();
            call.target = target;
            call.method = method;
            // The float from onValueChanged reaches Call(float) and is dropped there.
            EngineHost.Wire<float>(slider.onValueChanged, call.Call);
        }
        return slider;
    }

    /// <summary>Short legacy clips; a clip with an end event sends it to InterfaceAnimationEventReciever or the object's script.</summary>
    static Animation UiClips(GameObject target, params (string name, string endEvent)[] clips)
    {
        var animation = target.AddComponent<Animation>();
        // Off means no clip plays when the object activates, unless a caller turns it back on.
        animation.playAutomatically = false;
        foreach (var (name, endEvent) in clips)
        {
            var clip = new AnimationClip { legacy = true, name = name };
            // The curve holds localScale.x at 1 from 0 to 0.25 s. Each clip changes nothing
            // visible and only gives its end event a 0.25 s length.
            clip.SetCurve(string.Empty, typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.25f, 1f)));
            if (endEvent != null)
            {
                // The end event fires at 0.25, the clip's last key.
                clip.AddEvent(new AnimationEvent { time = 0.25f, functionName = endEvent });
            }
            // The receiver is added at most once per object.
            if ((endEvent == "Deactivate" || endEvent == "FinishedPopingUpFinishLevel") && target.GetComponent<InterfaceAnimationEventReciever>() == null)
            {
                target.AddComponent<InterfaceAnimationEventReciever>();
            }
            animation.AddClip(clip, name);
        }
        return animation;
    }

    static void UiSet(object target, string field, object value)
    {
        // Only non-public instance fields are found. A wrong name makes GetField return null, and
        // SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    static void UiCloneNames(GameObject prefab, string prefix, int first, int perPage)
    {
        var names = prefab.AddComponent<UiCloneName>();
        names.prefix = prefix;
        names.first = first;
        names.perPage = perPage;
    }

    /// <summary>Names a copy made by the screens' scripts after its place: "Skin 13", "Level 2", "Env 0".</summary>
    class UiCloneName : MonoBehaviour
    {
        public string prefix;
        public int first;
        public int perPage;

        void Awake()
        {
            // Example: the second button on the second skin page gives "Skin " + (0 + 1 * 12 + 1)
            // = "Skin 13". With perPage 0, only the button's own index counts.
            gameObject.name = prefix + (first + transform.parent.GetSiblingIndex() * perPage + transform.GetSiblingIndex());
        }
    }

    /// <summary>A persistent call by method name on a target inside the prefab, with an optional int/bool argument.</summary>
    class UiCall : MonoBehaviour
    {
        public Object target;
        public string method;
        public int argument;
        public bool hasArgument;

        public void Call()
        {
            // GetMethod with only a name finds public methods.
            var info = target.GetType().GetMethod(method);
            // ChangeType turns the stored int into the first parameter's type: 0 becomes false and
            // 1 becomes true for SetActive, and an int parameter keeps the number. Without an
            // argument, null is passed, so the method must take no parameters.
            var arguments = hasArgument ? new[] { System.Convert.ChangeType(argument, info.GetParameters()[0].ParameterType) } : null;
            try
            {
                info.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the invoked method's own exception with its original stack, so callers
                // see its real type instead of the reflection wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public void Call(float value)
        {
            // The slider value is ignored, and the call runs with the stored settings only.
            Call();
        }
    }
}
