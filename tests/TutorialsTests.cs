/*
 * Drives the tutorial slide sequences through the menus and checks that each one starts at its
 * trigger, applies its purchase or coin change, then sets a watched flag so it does not appear
 * again. The first test calls StartGame twice to check that the flag survives a restart.
 */
using UnityEngine;
using Xunit;

public class TutorialsTests : GameTestBase
{
    [Fact]
    public void BuySkinSlidesRunAfterATryWithEnoughCoinsAndStayAwayAfterARestart()
    {
        StartGame();
        GM.Coins = 400;
        PlayATry(1200);
        int coins = GM.Coins;
        var slides = Object.FindObjectOfType<TutorialSlides>();
        Assert.NotNull(slides);

        // Walks all five slides, checking the active index and slide before each TutorialNext
        // click; the first click opens the skins menu and the third spends 300 coins.
        for (int slide = 0; slide < 5; slide++)
        {
            Assert.Equal(slide, slides.CurrentSlideIndex);
            Assert.True(slides.Slides[slide].activeSelf);
            Click("TutorialNext");
            if (slide == 0) Assert.True(UI.SkinsMenu.activeInHierarchy);
            if (slide == 2) Assert.Equal(coins - 300, GM.Coins);
        }
        Frames(2);
        // Unity equality is needed because the destroyed slides object keeps a non-null C#
        // reference.
        Assert.True(slides == null);
        Assert.True(GM.OpenedSkins[1]);
        Assert.True(UI.tutorialManager.BuyFlakyTutorialWatched);
        Assert.False(GM.isMenuShow);
        AssertNoErrors();

        StartGame();
        Assert.True(UI.tutorialManager.BuyFlakyTutorialWatched);
        GM.Coins = 400;
        PlayATry(1200);
        Assert.Null(Object.FindObjectOfType<TutorialSlides>());
    }

    [Fact]
    public void WatchAdsSlidesShowOnceWhenASkinIsJustOutOfReach()
    {
        StartGame();
        Click("Skins");
        // Skin 3 only opens the store, while Skin 2 below triggers the watch-ads slides.
        Click("Skin 3");
        Click("BuySkin");
        Assert.True(UI.StoreMenu.activeInHierarchy);
        Assert.Null(Object.FindObjectOfType<TutorialSlides>());

        Click("Skins");
        Click("Skin 2");
        Click("BuySkin");
        var slides = Object.FindObjectOfType<TutorialSlides>();
        Assert.NotNull(slides);
        Click("TutorialNext");
        // After the first slide the balance must be 999, checked before the second TutorialNext
        // closes the slides.
        Assert.Equal(999, GM.Coins);
        Click("TutorialNext");
        Frames(2);
        Assert.True(slides == null);
        Assert.True(UI.SkinsMenu.activeInHierarchy);

        // Trying to buy Skin 3 again must not bring the slides back, so they show only once.
        Click("Skin 3");
        Click("BuySkin");
        Assert.Null(Object.FindObjectOfType<TutorialSlides>());
        AssertNoErrors();
    }

    [Fact]
    public void EnvironmentArrowMarksTheEnvironmentTutorialWatched()
    {
        StartGame();
        Click("Environment");
        Assert.False(UI.tutorialManager.EnvironmentTutorialWatched);
        // Opening the Environment menu leaves the flag unset; only the EnvRight arrow sets it.
        Click("EnvRight");
        Assert.True(UI.tutorialManager.EnvironmentTutorialWatched);
    }
}
