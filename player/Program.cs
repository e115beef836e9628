// The console host: plays the engine's part for the game (see README).
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        EngineHost.Reset();
        Application.logMessageReceived += (message, stackTrace, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                Console.WriteLine(type + ": " + message);
            }
        };
        EngineHost.RegisterScene(0, "Loading", LoadingScene.Build);
        EngineHost.RegisterScene(1, "Main", MainScene.Build);
        SceneManager.LoadScene(0);
        EngineHost.RunFrames(1);
        string scene = SceneManager.GetActiveScene().name;
        Console.WriteLine("scene: " + scene);
        Console.WriteLine("Ready. Commands: frames N, click NAME, swipe X1 Y1 X2 Y2, slider NAME VALUE, key escape, notification ID, screen, sprite NAME, quit");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "quit":
                        return;
                    case "frames":
                        EngineHost.RunFrames(int.Parse(words[1]));
                        break;
                    case "click":
                        string name = line.Trim().Substring(words[0].Length).Trim();
                        Console.WriteLine(EngineHost.Click(name) ? "clicked " + name : "no active button " + name);
                        EngineHost.RunFrames(1);
                        break;
                    case "swipe":
                        EngineHost.Swipe(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
                        break;
                    case "slider":
                        EngineHost.Find(words[1]).GetComponent<UnityEngine.UI.Slider>().value = Number(words[2]);
                        EngineHost.RunFrames(1);
                        break;
                    case "key":
                        if (words[1].ToLowerInvariant() != "escape") throw new ArgumentException("only escape");
                        EngineHost.PressKey(KeyCode.Escape);
                        EngineHost.RunFrames(1);
                        break;
                    case "sprite":
                        string spriteOwner = line.Trim().Substring(words[0].Length).Trim();
                        GameObject owner = EngineHost.Find(spriteOwner);
                        Sprite sprite = owner == null ? null : owner.GetComponent<SpriteRenderer>() != null ? owner.GetComponent<SpriteRenderer>().sprite : owner.GetComponent<UnityEngine.UI.Image>()?.sprite;
                        Console.WriteLine(spriteOwner + ": " + (owner == null ? "no object" : sprite == null ? "no sprite" : "sprite " + sprite.name));
                        break;
                    case "notification":
                        NPBinding.NotificationService.LaunchFrom(words[1]);
                        EngineHost.RunFrames(1);
                        break;
                    case "screen":
                        foreach (string screenLine in EngineHost.DescribeScreen())
                        {
                            Console.WriteLine(screenLine);
                        }
                        break;
                    default:
                        Console.WriteLine("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
            }
            if (SceneManager.GetActiveScene().name != scene)
            {
                scene = SceneManager.GetActiveScene().name;
                Console.WriteLine("scene: " + scene);
            }
            if (EngineHost.QuitRequested)
            {
                Console.WriteLine("The game quit.");
                return;
            }
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
