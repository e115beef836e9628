/*
 * Exercises the game's editor-only tools and debug hooks by starting a game, invoking context-menu
 * commands or cheat methods directly, then checking the resulting quest, upgrade, chest, card and
 * cheat state. GameTestBase provides startup, clicking and frame stepping, and three of the five
 * tests end with AssertNoErrors so that any logged error fails them.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolsTests : GameTestBase
{
    /// <summary>Runs a component's context-menu entry as the editor's menu would.</summary>
    static void RunContextMenu(object target, string item)
    {
        // Matches on the first ContextMenu constructor argument; Single throws when no method, or
        // more than one, carries that label, and Invoke passes no arguments, so only parameterless
        // menu methods can be run this way.
        target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Single(m => m.GetCustomAttributesData().Any(a => a.AttributeType == typeof(ContextMenu) && (string)a.ConstructorArguments[0].Value == item))
            .Invoke(target, null);
    }

    [Fact]
    public void TestQuestRegenerationDealsFreshDailyAndWeeklyQuests()
    {
        StartGame();
        var quests = GM.questManager;
        // Marks every active daily and weekly quest as finished with progress 1, so the assertions
        // below can tell regenerated quests from stale ones; testDays is set to -7 before
        // regeneration runs.
        foreach (var quest in quests.ActiveDailyQuests.Concat(quests.ActiveWeeklyQuests))
        {
            quest.CurrentAmount = 1;
            quest.Finished = true;
        }
        quests.testDays = -7;

        RunContextMenu(quests, "Test quest regeneration");

        Assert.Equal(3, quests.ActiveDailyQuests.Count);
        Assert.Equal(3, quests.ActiveWeeklyQuests.Count);
        // A regenerated quest must carry neither the Finished flag nor any progress left over from
        // the loop above.
        Assert.All(quests.ActiveDailyQuests.Concat(quests.ActiveWeeklyQuests), q => Assert.False(q.Finished || q.CurrentAmount > 0));
        Assert.Equal(new[] { quests.AllPermanentQuests[0] }, quests.ActivePermanentQuests);
        AssertNoErrors();
    }

    [Fact]
    public void ResetStatsClearsEveryUpgradeLevel()
    {
        StartGame();
        var stats = GM.upgradeManager.blobStats;
        // Raises two different arrays at different blob indexes, so the reset is checked on more
        // than one array and slot.
        stats.CoinMultiplierLevel[0] = 3;
        stats.MagnetUpgradeLevel[2] = 1;

        RunContextMenu(GM.upgradeManager, "Reset Stats");

        // Each of the six level arrays must become all zeros with one slot per blob; with four
        // blobs, for example, each must equal {0,0,0,0}.
        Assert.All(new[] { stats.CoinMultiplierLevel, stats.MassMultiplierLevel, stats.MagnetUpgradeLevel,
            stats.RocketBonusLevel, stats.WaterResistanceLevel, stats.BlackholeResistanceLevel },
            levels => Assert.Equal(new int[GM.BlobManager.Blobs.Length], levels));
    }

    [Fact]
    public void TestSpawnBurstsThirtyCoinsFromTheChestThenClearsThem()
    {
        StartGame();
        Click("Play");
        Frames(5);
        var chest = Object.FindObjectOfType<Chest>();
        Assert.NotNull(chest);

        RunContextMenu(chest, "TestSpawn");
        Frames(30);
        // After 30 frames the count may fall anywhere from 10 up to the 30 the burst spawns.
        Assert.InRange(Object.FindObjectsOfType<ChestCoin>().Length, 10, 30);
        Frames(60);
        // Uses == rather than Assert.Null, because Unity's overloaded equality reports a destroyed
        // object as null while the C# reference itself stays set.
        Assert.True(chest == null);
        Assert.Empty(Object.FindObjectsOfType<ChestCoin>());
        AssertNoErrors();
    }

    [Fact]
    public void CardShowsTheUserAndInvites()
    {
        StartGame();
        // Wires the card's Text, Image and Button fields by hand, so SetVariables and
        // SetUserReadyToInvite have components to write to.
        var card = new GameObject("Card").AddComponent<Card>();
        card.FirstName = new GameObject("Name").AddComponent<Text>();
        card.AvatarImage = new GameObject("Avatar").AddComponent<Image>();
        card.InviteButton = new GameObject("Invite").AddComponent<Button>();
        var user = new VKUser { id = 42, first_name = "Anna", PhotoImage = Sprite.Create(null, default, default) };
        int invited = 0;

        card.SetVariables(user, 3, () => invited++);
        card.SetUserReadyToInvite(true);
        // EngineHost.Click returns whether a button named Invite was found and clicked; the
        // callback given to SetVariables must then have run exactly once.
        Assert.True(EngineHost.Click("Invite"));

        Assert.Equal((42, 3, "Anna"), (card.Id, card.index, card.FirstName.text));
        Assert.Same(user.PhotoImage, card.AvatarImage.sprite);
        Assert.True(user.ReadyForInvite);
        Assert.Equal(1, invited);
    }

    [Fact]
    public void CheatsGrantNothingOnThisDevice()
    {
        StartGame();
        GM.Cheat();
        Assert.Equal(0, GM.Coins);
        // Exactly one blob may be available, so the cheat must not make any further blob
        // available.
        Assert.Equal(1, GM.BlobManager.Blobs.Count(b => b.GetComponent<BlobValues>().isAvilable));

        Click("Play");
        Frames(5);
        GM.Teleport50meters();
        // Two simultaneous touches held for ten frames must neither make the blob kinematic nor
        // start a rocket.
        EngineHost.SetTouchCount(2);
        Frames(10);
        Assert.False(GM.blob.GetComponent<Rigidbody2D>().isKinematic);
        Assert.False(GM.bonusManager.CheckRocketActive());
        Assert.Equal(0, PerTryInfo.Rockets);
        AssertNoErrors();
    }
}
