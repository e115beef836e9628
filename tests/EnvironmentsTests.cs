/*
 * Drives the environment screen through real button clicks on the main scene. A kit unlocked by a
 * claimed permanent quest becomes selectable. Selecting it changes the camera background, the
 * screen's bottom image, the weather effect, and the platform and wall sprites spawned in play,
 * and the choice survives a restart on the same data folder. A locked kit can be previewed but is
 * not selected.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EnvironmentsTests : GameTestBase
{
    /// <summary>
    /// Kits are indexed by environment id, and id 0 is the one in use on a first start.
    /// </summary>
    EnvironmentKit Kit(int id) => GM.environmentManager.kits[id];

    Sprite Background => Camera.main.transform.Find("Background").GetComponent<SpriteRenderer>().sprite;

    [Fact]
    public void QuestRewardUnlocksAKitWhichTheArrowSelectsForTheNextSectionsAndIsKept()
    {
        StartGame();
        // Permanent quest 3 is marked complete and put in the first active slot, so
        // "ClaimPermanent 1" claims it. Its reward opens kit 2.
        var quest = GM.questManager.AllPermanentQuests[3];
        quest.CurrentAmount = quest.TargetAmount;
        GM.questManager.ActivePermanentQuests[0] = quest;
        Click("Quests");
        Click("ClaimPermanent 1");
        Assert.True(Kit(2).isOpen);
        Click("Home");

        Click("Environment");
        // Env 1 stays gray while Env 2 shows no lock, and one press of EnvLeft from id 0 selects
        // id 2.
        Assert.Equal(Color.gray, EngineHost.Find("Env 1").GetComponent<Image>().color);
        Assert.False(EngineHost.Find("Env 2").transform.Find("Mask/LockSprite").gameObject.activeSelf);
        Click("EnvLeft");
        Assert.Equal("Winter", Text("EnvName"));
        Assert.Equal(2, EnvironmentManager.currentEnvironmentID);
        Assert.Same(Kit(2).background, Background);
        Assert.Same(Kit(2).background, UI.GetComponent<EnvironmentScreenManager>().BottomEnvBgImage.sprite);
        Assert.NotNull(Camera.main.transform.Find("Snow(Clone)"));

        Click("Home");
        Click("Play");
        Frames(5);
        // Collects every sprite in the scene after five frames of play. Kit 2's platform and wall
        // must be among them and kit 0's platform must not.
        var sprites = Object.FindObjectsOfType<SpriteRenderer>().Select(r => r.sprite).ToList();
        Assert.Contains(Kit(2).platform.GetComponent<SpriteRenderer>().sprite, sprites);
        Assert.Contains(Kit(2).wall.GetComponent<SpriteRenderer>().sprite, sprites);
        Assert.DoesNotContain(Kit(0).platform.GetComponent<SpriteRenderer>().sprite, sprites);
        AssertNoErrors();

        // Restarting on the same data folder checks that the selected id and background were
        // saved.
        StartGame();
        Assert.Equal(2, EnvironmentManager.currentEnvironmentID);
        Assert.Same(Kit(2).background, Background);
    }

    [Fact]
    public void LockedKitIsPreviewedWithItsQuestMessageAndNotSelected()
    {
        StartGame();
        Click("Environment");
        Click("Env 1");
        Assert.Equal("Mountains", Text("EnvName"));
        // Clicking a locked kit shows its name and unlock message but leaves the current id and
        // background at kit 0.
        Assert.Equal("Complete the quest: 500", Text("Message"));
        Assert.Equal(0, EnvironmentManager.currentEnvironmentID);
        Assert.Same(Kit(0).background, Background);
    }
}
