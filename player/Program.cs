// The console host: plays the engine's part for the game (see README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        // Reset is called before the log handler is attached and before any scene is registered or
        // loaded.
        EngineHost.Reset();
        // Only errors, exceptions and asserts are printed. Ordinary logs and warnings never reach
        // the console, so it shows command replies and failures.
        Application.logMessageReceived += (message, stackTrace, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                Console.WriteLine(type + ": " + message);
            }
        };
        // LoadScene takes these indices. Index 0 is the first scene loaded.
        EngineHost.RegisterScene(0, "Loading", LoadingScene.Build);
        EngineHost.RegisterScene(1, "Main", MainScene.Build);
        SceneManager.LoadScene(0);
        // One frame runs after the load, and the active scene's name is read only after that
        // frame.
        EngineHost.RunFrames(1);
        // scene holds the last name reported. After every command it is compared with the active
        // scene, so each change is printed once.
        string scene = SceneManager.GetActiveScene().name;
        Console.WriteLine("scene: " + scene);
        Console.WriteLine("Ready. Commands: frames N, click NAME, swipe X1 Y1 X2 Y2, slider NAME VALUE, key escape, notification ID, screen, sprite NAME, world, place X Y, quit");

        string line;
        // ReadLine returns null at the end of input, which ends the program the same way quit
        // does.
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries tolerates extra spaces between words. A blank line gives no words
            // and is skipped.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "quit":
                        return;
                    case "frames":
                        // A missing count throws IndexOutOfRangeException and a non-number throws
                        // FormatException. Both are reported as a bad command below.
                        EngineHost.RunFrames(int.Parse(words[1]));
                        break;
                    case "click":
                        // The name is the whole rest of the line, not just words[1], so names with
                        // spaces work: "click Skin 13" clicks "Skin 13".
                        string name = line.Trim().Substring(words[0].Length).Trim();
                        Console.WriteLine(EngineHost.Click(name) ? "clicked " + name : "no active button " + name);
                        EngineHost.RunFrames(1);
                        break;
                    case "swipe":
                        // Takes four numbers, parsed in invariant culture. Unlike click, no extra
                        // frame is run here.
                        EngineHost.Swipe(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
                        break;
                    case "slider":
                        // The slider name is words[1], so it cannot contain spaces. The value goes
                        // through Number.
                        EngineHost.Find(words[1]).GetComponent<UnityEngine.UI.Slider>().value = Number(words[2]);
                        EngineHost.RunFrames(1);
                        break;
                    case "key":
                        // Any key other than escape raises ArgumentException, which is printed as
                        // a bad command.
                        if (words[1].ToLowerInvariant() != "escape") throw new ArgumentException("only escape");
                        EngineHost.PressKey(KeyCode.Escape);
                        EngineHost.RunFrames(1);
                        break;
                    case "sprite":
                        string spriteOwner = line.Trim().Substring(words[0].Length).Trim();
                        GameObject owner = EngineHost.Find(spriteOwner);
                        // A SpriteRenderer takes precedence over a UI Image on the same object. An
                        // object with neither reports "no sprite".
                        Sprite sprite = owner == null ? null : owner.GetComponent<SpriteRenderer>() != null ? owner.GetComponent<SpriteRenderer>().sprite : owner.GetComponent<UnityEngine.UI.Image>()?.sprite;
                        Console.WriteLine(spriteOwner + ": " + (owner == null ? "no object" : sprite == null ? "no sprite" : "sprite " + sprite.name));
                        break;
                    case "notification":
                        // When LaunchFrom returns false, only a message is printed and no frame
                        // runs.
                        if (!NPBinding.NotificationService.LaunchFrom(words[1]))
                        {
                            Console.WriteLine("no scheduled notification " + words[1]);
                            break;
                        }
                        Console.WriteLine("opened from notification " + words[1]);
                        EngineHost.RunFrames(1);
                        break;
                    case "screen":
                        foreach (string screenLine in EngineHost.DescribeScreen())
                        {
                            Console.WriteLine(screenLine);
                        }
                        break;
                    case "world":
                        DescribeWorld();
                        break;
                    case "place":
                        // Without a GameManager or its blob, the command prints a hint and runs no
                        // frame.
                        if (GameManager.Instance == null || GameManager.Instance.blob == null)
                        {
                            Console.WriteLine("no blob: start a try first");
                            break;
                        }
                        // z is set to 0 and the velocity is zeroed, so the blob starts the next
                        // frame at rest at the given point.
                        GameManager.Instance.blob.transform.position = new Vector3(Number(words[1]), Number(words[2]), 0);
                        GameManager.Instance.blob.rBody.velocity = Vector2.zero;
                        EngineHost.RunFrames(1);
                        break;
                    default:
                        Console.WriteLine("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                // IndexOutOfRangeException (a missing word), FormatException (a bad number) and
                // any ArgumentException, including the escape check, are treated as input
                // mistakes. The loop continues after them.
                Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
            }
            catch (Exception e)
            {
                // Any other exception, for example one from game code during a frame, is printed
                // with its type name, and reading continues.
                Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message);
            }
            // This check runs after every command, including failed ones, so a scene change caused
            // by a click or a frame is still reported.
            if (SceneManager.GetActiveScene().name != scene)
            {
                scene = SceneManager.GetActiveScene().name;
                Console.WriteLine("scene: " + scene);
            }
            // When the host reports a quit request, the loop ends after this message.
            if (EngineHost.QuitRequested)
            {
                Console.WriteLine("The game quit.");
                return;
            }
        }
    }

    /// <summary>The world the screen does not show: the blob, the live sections and what is in them, the try's counters.</summary>
    static void DescribeWorld()
    {
        // The blob counts as absent when GameManager or its blob is null, or when the blob's
        // object is inactive in the hierarchy.
        var blob = GameManager.Instance?.blob;
        if (blob == null || !blob.gameObject.activeInHierarchy)
        {
            Console.WriteLine("blob: none");
        }
        else
        {
            // Position and velocity are shown with two decimals and CurrentMass with three. " on
            // NAME" is appended when the blob has a parent transform.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "blob: ({0:0.00}, {1:0.00}) velocity ({2:0.00}, {3:0.00}) fuel {4:0.000} timeScale {5:0.00}{6}",
                blob.transform.position.x, blob.transform.position.y, blob.rBody.velocity.x, blob.rBody.velocity.y, blob.CurrentMass, Time.timeScale,
                blob.transform.parent != null ? " on " + blob.transform.parent.name : ""));
        }
        // Sections are listed from the lowest y to the highest. FindObjectsOfType returns only
        // active objects, so inactive sections are not listed.
        foreach (var block in UnityEngine.Object.FindObjectsOfType<AdaptiveBlock>().OrderBy(b => b.transform.position.y))
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "section {0} at {1:0.00}", block.name, block.transform.position.y));
            // GetComponentsInChildren skips inactive children by default, so only active chest
            // coins are counted.
            int chestCoins = block.GetComponentsInChildren<ChestCoin>().Length;
            if (chestCoins > 0)
            {
                Console.WriteLine("  " + chestCoins + " chest coins");
            }
            // The enumeration includes the section's own transform and all its active descendants.
            // Only Bonus or Boost tags, custom platforms and teleport parts are printed.
            foreach (Transform item in block.GetComponentsInChildren<Transform>())
            {
                var go = item.gameObject;
                if (go.CompareTag("Bonus") || go.CompareTag("Boost") || go.GetComponent<CustomPlatform>() || go.GetComponent<Teleport>() || go.GetComponent<TeleportReciever>())
                {
                    var platform = go.GetComponent<CustomPlatform>();
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} at ({1:0.00}, {2:0.00})",
                        platform != null ? platform.platformType + " platform" : go.name, item.position.x, item.position.y));
                }
            }
        }
        // Only Platform-tagged sprites that are not inside any AdaptiveBlock are listed here.
        foreach (var platform in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.CompareTag("Platform") && r.GetComponentInParent<AdaptiveBlock>() == null))
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "platform {0} at ({1:0.00}, {2:0.00})", platform.name, platform.transform.position.x, platform.transform.position.y));
        }
        // At most one DeadZone is reported, the first active one found.
        var deadZone = UnityEngine.Object.FindObjectOfType<DeadZone>();
        Console.WriteLine(deadZone == null ? "dead zone: off" : string.Format(CultureInfo.InvariantCulture, "dead zone at {0:0.00}", deadZone.transform.position.y));
        Console.WriteLine("try: coins " + PerTryInfo.Coins + ", flames " + PerTryInfo.Flames + ", rockets " + PerTryInfo.Rockets + ", magnets " + PerTryInfo.Magnets
            + ", breaks " + PerTryInfo.Breaks + ", sticky " + PerTryInfo.StickyPlatforms + ", bounces " + PerTryInfo.Bouncies + ", teleports " + PerTryInfo.Teleports);
    }

    static float Number(string text)
    {
        // Invariant culture parses "1.5" the same way on every machine locale. A malformed number
        // throws FormatException, which is reported as a bad command.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
