/*
 * Checks the first screens and basic controls: the loading scene's bar and blink before the menu,
 * a full endless try from throw to dead zone, the volume sliders and their saved values, and the
 * back key's exit popup. StartGame(0) begins at the loading scene, whereas plain StartGame goes to
 * the menu. The loading test polls the scene's LoadingScript every frame until the build index
 * changes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTestBase
{
    [Fact]
    public void LoadingScreenFillsBlinksAndOpensTheMenu()
    {
        StartGame(0);
        float bar = 0;
        string percent = "";
        bool blinked = false;
        // Polls for up to 300 frames while scene 0 is active and keeps the bar's maximum, since
        // the script can be gone on the frame the menu loads.
        for (int i = 0; i < 300 && SceneManager.GetActiveScene().buildIndex == 0; i++)
        {
            Frames(1);
            var loading = Object.FindObjectOfType<LoadingScript>();
            if (loading != null)
            {
                bar = Mathf.Max(bar, loading.LoadingBar.value);
                percent = loading.LoadingText.text;
                blinked |= loading.EyeAnimation.IsPlaying("Blink");
            }
        }
        // The bar tops out at 99.9, shown as "99.9%", and the eye animation must have blinked.
        Assert.Equal(99.9f, bar, 2);
        Assert.Equal("99.9%", percent);
        Assert.True(blinked);

        WaitForMenu();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("0", UI.OverallCoins.text.Trim());
        Assert.Equal("highscore :  0", UI.HighScoreText.text);
        Assert.True(UI.EndlessModeText.activeInHierarchy);
        Assert.False(UI.LevelsModeText.activeInHierarchy);
    }

    [Fact]
    public void EndlessRunThrowsTheBlobAndEndsInTheDeadZone()
    {
        StartGame();
        Click("Play");
        Frames(10);
        var blob = GM.blob;
        float fuel = blob.CurrentMass;
        float height = blob.transform.position.y;

        // An upward swipe spends fuel, lowers the health bar and raises the reached height by more
        // than 3. The height label shows that value with a space between thousands and an "m".
        Swipe(540, 400, 540, 900);
        Frames(20);
        Assert.True(blob.CurrentMass < fuel);
        Assert.True(UI.HealthBar.value < 1);
        Assert.True(blob.ReachedHeight > height + 3);
        Assert.Equal(string.Format("{0:### ##0}m", blob.ReachedHeight), UI.CurrentHeight.text);

        // With no more swipes the blob falls to the dead zone; waits up to 1200 frames for the end
        // popup, and no refill popup may be offered.
        for (int i = 0; i < 1200 && !UI.EndLevelPopup.activeInHierarchy; i++)
        {
            Frames(1);
        }
        Assert.True(UI.EndLevelPopup.activeInHierarchy);
        Assert.False(UI.RefillPopup.activeInHierarchy);
        Assert.Equal(string.Format("{0:# ##0} m!!!", blob.ReachedHeight), UI.NewHighScoreText.text);
        Assert.Equal(PerTryInfo.Coins.ToString(), UI.EndlevelCoinsText.text);
        AssertNoErrors();
    }

    [Fact]
    public void VolumeSlidersChangeTheVolumesAndAreKept()
    {
        StartGame();
        Click("Settings");
        UI.VolumeSlider.value = 0.5f;
        UI.SoundSlider.value = 0.25f;
        // Slider values are scaled on the sources: music 0.5 gives 0.3 and sound 0.25 gives 0.2.
        // Both are kept across a restart.
        Assert.Equal(0.3f, GM.GetComponents<AudioSource>()[0].volume, 3);
        Assert.Equal(0.2f, CameraControl.soundSource.volume, 3);
        EngineHost.PressKey(KeyCode.Escape);
        Frames(2);

        StartGame();
        Assert.Equal(0.5f, UI.VolumeSlider.value, 3);
        Assert.Equal(0.25f, UI.SoundSlider.value, 3);
        Assert.Equal(0.3f, GM.GetComponents<AudioSource>()[0].volume, 3);
        Assert.Equal(0.2f, CameraControl.soundSource.volume, 3);
    }

    [Fact]
    public void BackKeyOpensTheExitPopupWhoseYesQuits()
    {
        StartGame();
        EngineHost.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.True(UI.ExitPopup.activeInHierarchy);
        Click("ExitNo");
        Assert.False(UI.ExitPopup.activeInHierarchy);

        EngineHost.PressKey(KeyCode.Escape);
        Frames(1);
        Click("ExitYes");
        // ExitYes must leave EngineHost.QuitRequested set.
        Assert.True(EngineHost.QuitRequested);
    }
}
