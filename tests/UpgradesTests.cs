/*
 * Checks the upgrade screen's prices, texts and level arrays when a coin upgrade is bought,
 * refused for too few coins or refused at the top level, and that a bought coin level raises the
 * value of coins picked up during a try. Stats reads the upgrade manager's blobStats afresh on
 * each use, after StartGame has set GM up.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class UpgradesTests : GameTestBase
{
    StatsManager Stats => GM.upgradeManager.blobStats;

    void OpenUpgrades()
    {
        // Upgrades is reached from the skins screen, so Skins must be clicked first.
        Click("Skins");
        Click("Upgrades");
    }

    [Fact]
    public void CoinUpgradeSpendsItsCostAndEveryCoinPaysOneMore()
    {
        StartGame();
        GM.Coins = 5000;
        OpenUpgrades();
        Assert.Equal("Every coin you pick up is worth more", Text("UpgradeDescription"));
        Assert.Equal("Coins + 0", Text("UpgradeInfo"));
        // The first coin level costs exactly the 5000 coins given, so buying it leaves 0.
        Assert.Equal("5000", Text("UpgradeCost"));

        Click("Upgrade");
        Assert.Equal(0, GM.Coins);
        Assert.Equal(1, Stats.CoinMultiplierLevel[0]);
        Assert.Equal("Coins + 1", Text("UpgradeInfo"));
        // The next level costs 10000, and the fill of 0.2 is one of five levels, five being the
        // top level checked in MaxLevelIsNotRaisedNorPaid.
        Assert.Equal("10000", Text("UpgradeCost"));
        Assert.Equal(0.2f, GM.upgradeManager.CoinUpgrade.fillAmount, 3);

        // Switching to the mass upgrade replaces the info and cost texts with its own.
        Click("MassUpgrade");
        Assert.Equal("Fuel x 1.0", Text("UpgradeInfo"));
        Assert.Equal("3000", Text("UpgradeCost"));

        Click("Home");
        Click("Play");
        Frames(5);
        var coin = Object.FindObjectsOfType<Transform>().First(t => t.name == "Coin(Clone)");
        // Moving the blob onto the first spawned coin and stepping three frames collects it; with
        // the coin level at 1 the coin counts as 2.
        GM.blob.transform.position = coin.position;
        Frames(3);
        Assert.Equal(2, PerTryInfo.Coins);
        AssertNoErrors();
    }

    [Fact]
    public void CoinMultiplierFollowsTheSelectedSkinsCoinLevel()
    {
        StartGame();
        // Index 0 of CoinMultiplierLevel belongs to Skin 0, so after buying Skin 1 with 300 coins
        // the multiplier is 0.
        Stats.CoinMultiplierLevel[0] = 3;
        GM.Coins = 300;
        Click("Skins");
        Click("Skin 1");
        Click("BuySkin");
        Assert.Equal(0, Stats.CoinMultiplier);
        Click("Upgrades");
        Assert.Equal("Coins + 0", Text("UpgradeInfo"));

        // Escape leaves the upgrades view, and 20 frames are stepped before Skin 0 is picked
        // again.
        EngineHost.PressKey(KeyCode.Escape);
        Frames(20);
        Click("Skin 0");
        Assert.Equal(3, Stats.CoinMultiplier);
        Click("Upgrades");
        Assert.Equal("Coins + 3", Text("UpgradeInfo"));
    }

    [Fact]
    public void TooFewCoinsChangeNothing()
    {
        StartGame();
        // One coin short of the 5000 cost, so nothing is spent and no level is raised.
        GM.Coins = 4999;
        OpenUpgrades();
        Click("Upgrade");
        Assert.Equal(4999, GM.Coins);
        Assert.Equal(0, Stats.CoinMultiplierLevel[0]);
        Assert.Equal("5000", Text("UpgradeCost"));
    }

    [Fact]
    public void MaxLevelIsNotRaisedNorPaid()
    {
        StartGame();
        // Level 5 is the top, so the click only logs a message and spends nothing.
        Stats.CoinMultiplierLevel[0] = 5;
        GM.Coins = 100000;
        OpenUpgrades();
        Click("Upgrade");
        Assert.Equal(100000, GM.Coins);
        Assert.Equal(5, Stats.CoinMultiplierLevel[0]);
        Assert.True(WasLogged("Upgrade is already max level"));
    }
}
