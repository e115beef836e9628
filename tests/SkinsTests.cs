/*
 * Checks the skin shop: buying a coin skin, being sent to the store when coins are short, opening
 * an ad skin by watching its ads, and a money skin that stays locked. Open counts a skin as owned
 * only when both the saved OpenedSkins flag and the blob prefab's isAvilable flag are set, which
 * separates a grant from a mere selection.
 */
using UnityEngine;
using Xunit;

public class SkinsTests : GameTestBase
{
    SkinManager Skins => UI.GetComponent<SkinManager>();

    bool Open(int id) => GM.OpenedSkins[id] && BlobManager.Instance.Blobs[id].GetComponent<BlobValues>().isAvilable;

    [Fact]
    public void CoinSkinIsBoughtPagedToAndUsedByTheNextRun()
    {
        StartGame();
        GM.Coins = 1000;
        Click("Skins");
        // The list's second page holds 12 skins, and a leftward swipe scrolls the list to the
        // middle, 0.5.
        Assert.Equal(12, Skins.skinList[1].childCount);
        Swipe(900, 1000, 200, 1000);
        Frames(100);
        Assert.Equal(0.5f, Skins.SkinRect.horizontalNormalizedPosition, 3);

        // Skin 3 and then skin 2 are selected before skin 1; after skin 2, the skill icon must
        // show the water resistance sprite.
        Click("Skin 3");
        Click("Skin 2");
        Assert.Same(Skins.WaterResistanceSprite, EngineHost.Find("SpecialSkillIcon").GetComponent<UnityEngine.UI.Image>().sprite);
        Click("Skin 1");
        Assert.Equal("Flaky 1", Text("SkinName"));
        Assert.Equal("  300", Text("SkinCost"));
        Assert.Equal(Color.white, Skins.CoinBar[1].color);
        Assert.NotEqual(Color.white, Skins.CoinBar[2].color);
        Assert.Equal(0.467f, Skins.FuelBar.fillAmount, 3);
        // Skin 1 costs 300, so buying it with 1000 leaves 700, shows the play button and hides the
        // skin's cost label.
        Click("BuySkin");
        Assert.Equal(700, GM.Coins);
        Assert.True(Open(1));
        Assert.True(Skins.playButton.activeSelf);
        Assert.False(EngineHost.Find("Skin 1").transform.Find("cost").gameObject.activeSelf);

        Click("Home");
        // The next try must spawn the bought skin.
        Click("Play");
        Frames(5);
        Assert.Equal("Flaky 1", GM.spawnedBlob.GetComponent<BlobValues>().blobName);
        AssertNoErrors();
    }

    [Fact]
    public void TooFewCoinsOpenTheStoreAndNearThePriceTheWatchAdsTutorialOnce()
    {
        StartGame();
        // With 200 coins, skin 3 only opens the store. Skin 2 also shows the watch-ads tutorial
        // once and marks it watched, while coins and the skin stay unchanged.
        GM.Coins = 200;
        Click("Skins");
        Click("Skin 3");
        Click("BuySkin");
        Assert.True(UI.StoreMenu.activeSelf);
        Assert.Null(EngineHost.Find("WatchAdsTutorial(Clone)"));

        Click("Skins");
        Click("Skin 2");
        Click("BuySkin");
        Assert.True(UI.StoreMenu.activeSelf);
        Assert.NotNull(EngineHost.Find("WatchAdsTutorial(Clone)"));
        Assert.True(UI.tutorialManager.WatchAdsTutorialWatched);
        Assert.Equal(200, GM.Coins);
        Assert.False(Open(2));
    }

    [Fact]
    public void AdSkinCountsItsAdsDownAndOpensAtZero()
    {
        StartGame();
        Click("Skins");
        Click("Skin 8");
        Click("SkinAd");
        Frames(2);
        Click("SkinAd");
        Frames(2);
        // After two of three ads the stored count is 2 and the skin's badge shows 1 left; the
        // third ad opens and selects it.
        Assert.Equal(2, GM.AdsSkinsWatched[8]);
        Assert.Equal("1", EngineHost.Find("Skin 8").transform.Find("ads").GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        Assert.False(Open(8));

        Click("SkinAd");
        Frames(2);
        Assert.True(Open(8));
        Assert.True(Skins.playButton.activeSelf);
        Assert.Equal(8, GM.SelectedSkinId);
    }

    [Fact]
    public void MoneySkinGoesToTheStoreAndIsNotGranted()
    {
        StartGame();
        Click("Skins");
        Click("Skin 16");
        Assert.Equal("0.99$", Text("SkinPrice"));
        // The money button gives no grant without a paid purchase, and the selection stays at 0.
        Click("BuySkinMoney");
        Frames(10);
        Assert.False(Open(16));
        Assert.Equal(0, GM.SelectedSkinId);
    }
}
