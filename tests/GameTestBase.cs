/*
 * Base class for scene-level tests. Each instance gets its own temp data folder, starts the engine
 * on it with the loading and main scenes registered, and waits until the menu is up before the
 * test clicks anything. Helpers wrap the engine host's click, swipe, frame and log calls with
 * assertions, so a missing button or a logged error fails the test at the step that caused it.
 * Static game state is wiped by reflection before each start and on disposal, so values from an
 * earlier start do not carry into the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A fresh engine per test with its own data folder; the game's statics are cleared first.
/// </summary>
public abstract class GameTestBase : IDisposable
{
    /// <summary>
    /// The folder is readonly per instance, so repeated StartGame calls in one test reuse it and
    /// see what the previous run saved.
    /// </summary>
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameManager GM => GameManager.Instance;
    protected MainInterfaceManager UI => GameManager.Instance.interfaceReference;

    /// <summary>Starts the engine on DataFolder (again, for save/load tests) and loads the given scene.</summary>
    protected void StartGame(int sceneIndex = 1)
    {
        // Reset comes before ClearStatics and scene registration. Loading scene 1 goes straight to
        // the main scene, and only that scene waits for the menu.
        EngineHost.Reset(DataFolder);
        ClearStatics();
        EngineHost.RegisterScene(0, "Loading", LoadingScene.Build);
        EngineHost.RegisterScene(1, "Main", MainScene.Build);
        SceneManager.LoadScene(sceneIndex);
        if (sceneIndex == 1)
        {
            WaitForMenu();
        }
    }

    protected void WaitForMenu()
    {
        // Polls for up to 600 frames until the manager exists, the menu is shown and the skin
        // manager is ready. Two extra frames then let the menu settle before logged errors are
        // checked.
        for (int i = 0; i < 600 && !(GM != null && GM.isMenuShow && UI.GetComponent<SkinManager>().Ready); i++)
        {
            Frames(1);
        }
        Assert.True(GM != null && GM.isMenuShow, "the menu did not come up");
        Frames(2);
        AssertNoErrors();
    }

    static void ClearStatics()
    {
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Clears writable static fields of two kinds: fields in any type holding engine
                // objects or delegates, and every static of PerTryInfo and the localization
                // service. Value types get their default, so an int counter becomes 0, and
                // reference types get null.
                bool unityOrEvent = typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || typeof(Delegate).IsAssignableFrom(field.FieldType);
                if (!field.IsLiteral && !field.IsInitOnly && (unityOrEvent || type == typeof(PerTryInfo) || type == typeof(ZaldeTra.Localization.LocalizationService)))
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
        }
    }

    protected void Frames(int n) => EngineHost.RunFrames(n);

    protected void Click(string name)
    {
        // EngineHost.Click returns false when no active, interactable button has the name. One
        // frame follows so the click's effects show in the next assertion.
        Assert.True(EngineHost.Click(name), "no active, interactable button " + name);
        Frames(1);
    }

    protected void Swipe(float x1, float y1, float x2, float y2) => EngineHost.Swipe(x1, y1, x2, y2);

    /// <summary>Plays a try with one throw up to the given screen height until the end popup; a chest's refill is declined if asked.</summary>
    protected void PlayATry(float swipeTo, string start = "Play", bool declineRefill = false)
    {
        Click(start);
        Frames(10);
        Swipe(540, 400, 540, swipeTo);
        for (int i = 0; i < 1200 && !UI.EndLevelPopup.activeInHierarchy; i++)
        {
            if (declineRefill && UI.RefillPopup.activeInHierarchy)
            {
                Click("RefillNo");
            }
            Frames(1);
        }
        Assert.True(UI.EndLevelPopup.activeInHierarchy);
    }

    protected string Text(string name) => EngineHost.Find(name).GetComponent<Text>().text;

    protected bool WasLogged(string message) => EngineHost.Logged.Any(l => l.Item2 == message);

    protected void AssertNoErrors()
    {
        // Log entries pair a type with a message. Only errors and exceptions fail the check;
        // warnings pass.
        var errors = EngineHost.Logged.Where(l => l.Item1 == LogType.Exception || l.Item1 == LogType.Error).Select(l => l.Item2);
        Assert.Empty(errors);
    }

    public void Dispose()
    {
        // Statics are cleared again so the next test does not see this one's objects. The folder
        // delete ignores IO failures.
        ClearStatics();
        try
        {
            Directory.Delete(DataFolder, true);
        }
        catch (IOException)
        {
        }
    }
}
