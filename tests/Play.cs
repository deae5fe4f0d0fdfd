using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The scene and the engine's state are static, as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game scene as the start builds it, in a data folder of its own, and keeps what it logs.
public class Play : IDisposable
{
    static readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();
    protected readonly string data = Directory.CreateTempSubdirectory("blockslide").FullName;
    protected GameScene scene;

    public Play()
    {
        Console.SetOut(log);
        Environment.SetEnvironmentVariable("BLOCKSLIDE_DATA", data);
        UnityEngine.Random.InitState(7);
    }

    protected string SaveFile
    {
        get { return Path.Combine(data, "BlockSlide.save"); }
    }

    protected void Save(object saved)
    {
        using (FileStream file = File.Create(SaveFile))
        {
            new BinaryFormatter().Serialize(file, saved);
        }
    }

    // Loads the scene and lets the start's first three seconds pass.
    protected string Load()
    {
        scene = GameScene.Load();
        Player.Run(3);
        return scene.Screen();
    }

    // Each command as the start takes it, then its three seconds; the screen after the last.
    protected string Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            scene.Command(command);
            Player.Run(3);
        }
        return scene.Screen();
    }

    // The grid's rows, top row first.
    protected string[] Grid()
    {
        return scene.Screen().Split('\n').Where(l => l.StartsWith("|")).Select(l => l.Trim('|')).ToArray();
    }

    protected static string Middle(string[] grid)
    {
        return string.Concat(grid.Skip(1).Take(5).Select(row => row.Substring(1, 5)));
    }

    protected static string Text(string screen, string name)
    {
        return screen.Split('\n').Single(l => l.StartsWith(name + ": ")).Substring(name.Length + 2);
    }

    // Swipes round the board until the game-over menu shows.
    protected string PlayToGameOver(Action<string> inGame = null)
    {
        string[] swipes = { "up", "left", "down", "right" };
        for (int i = 0; i < 2000; i++)
        {
            string screen = Do(swipes[i % 4]);
            if (screen.Contains("[game over]"))
            {
                return screen;
            }
            inGame?.Invoke(screen);
        }
        throw new Exception("no game over after 2000 swipes");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.DoesNotContain("Exception:", log.ToString());
        PlayerPrefs.DeleteAll();
        StandInStore.paid = false;
        UnityEngine.Advertisements.Advertisement.ready = true;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Directory.Delete(data, true);
    }
}
