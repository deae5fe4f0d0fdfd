using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Play
{
    static string Column(string[] grid, int x)
    {
        return string.Concat(grid.Select(row => row[x])).Substring(1, 5);
    }

    static int Letters(string line)
    {
        return line.Count(char.IsLetter);
    }

    [Fact]
    public void StartFadesInTheMainMenuAndBringsBackASavedGame()
    {
        string screen = Load();
        Assert.Contains("Error: File not found", log.ToString());
        Assert.Contains("[main menu] classic step palettes ads mute", screen);
        Assert.InRange(Camera.main.orthographicSize * Screen.width / Screen.height, 6.5f, 7f);

        Save(new GameData(12, 34, 1));
        Load();
        Assert.Equal(1, scene.colourManager.selectedColourPalette.paletteIndex);
        Assert.True(scene.colourManager.backgroundObject.color == scene.palettes[1].backgroundColour);
        Assert.Contains("[particles] Midnight Particles play", log.ToString());
        Assert.Equal("12", Text(Do("classic"), "best"));
        Assert.Equal("34", Text(Do("back", "step"), "best"));
    }

    [Fact]
    public void StartingAGameShowsTheGridCellByCellAndThreeBlocksOnEachEdge()
    {
        Save(new GameData(5, 0, 0));
        Load();
        scene.Command("classic");
        Player.Run(1.5f);
        Assert.InRange(Middle(Grid()).Count(c => c == '.'), 1, 24);
        Player.Run(1.5f);
        string screen = scene.Screen();
        Assert.DoesNotContain("[main menu]", screen);
        Assert.Contains("[in game] back palettes mute", screen);
        Assert.Equal("0", Text(screen, "score"));
        Assert.Equal("5", Text(screen, "best"));
        string[] grid = Grid();
        Assert.Equal(new string('.', 25), Middle(grid));
        Assert.All(new[] { grid[0].Substring(1, 5), grid[6].Substring(1, 5), Column(grid, 0), Column(grid, 6) }, edge => Assert.Equal(3, Letters(edge)));
        Assert.Equal("    ", "" + grid[0][0] + grid[0][6] + grid[6][0] + grid[6][6]);
    }

    // The drag direction a swipe maps to, and how far the blocks go: classic as far as they can, step one cell.
    [Fact]
    public void SwipesSlideTheEdgeTheyComeFromClassicToTheFarSideStepOneCell()
    {
        Load();
        Do("up");
        Assert.Empty(Grid());
        foreach (string mode in new[] { "classic", "step" })
        {
            bool classic = mode == "classic";
            var swipes = new (string swipe, Func<string[], string> from, Func<string[], string> to)[]
            {
                ("up", g => g[6].Substring(1, 5), g => g[classic ? 1 : 5].Substring(1, 5)),
                ("down", g => g[0].Substring(1, 5), g => g[classic ? 5 : 1].Substring(1, 5)),
                ("left", g => Column(g, 6), g => Column(g, classic ? 1 : 5)),
                ("right", g => Column(g, 0), g => Column(g, classic ? 5 : 1))
            };
            foreach (var (swipe, from, to) in swipes)
            {
                Do(mode);
                string edge = from(Grid());
                Do(swipe);
                Assert.Equal(edge.Replace(' ', '.'), to(Grid()));
                Assert.Equal(3, Letters(from(Grid())));
                Do("back");
            }
        }

        Do("classic", "up");
        string top = Grid()[0];
        scene.Command("left");
        scene.Command("down");
        Player.Run(3);
        Assert.Equal(top, Grid()[0]);
    }

    [Fact]
    public void MatchesVanishScoreTheSquareOfAllThatVanishAndRaiseALabelOnEach()
    {
        Load();
        List<Color> colours = scene.palettes[0].activeBlockColours;
        for (int i = 1; i < colours.Count; i++)
        {
            colours[i] = colours[0];
        }
        Do("classic");
        string[] swipes = { "up", "left", "down", "right" };
        for (int i = 0; scene.gameManager.currentScoreLabel.text == "0"; i++)
        {
            scene.Command(swipes[i % 4]);
            Player.Run(1.2f);
        }
        List<string> labels = UnityEngine.Object.FindObjectsOfType<ScoreLabel>().Select(l => l.labelText).Where(t => t.StartsWith("+")).ToList();
        Assert.InRange(labels.Count, 3, 25);
        Assert.Equal(labels.Count * labels.Count, int.Parse(scene.gameManager.currentScoreLabel.text));
        Assert.All(labels.GroupBy(t => t), group => Assert.Equal(0, group.Count() % int.Parse(group.Key)));
        Assert.Contains("[audio] match", log.ToString());
    }

    // Also the stage colour count: 3 colours, a fourth once the score passes stageIncreaseStep, up to 6.
    [Fact]
    public void ClassicGamesEndWithAFinalScoreAnAdAndABestAndRetryOrGoHome()
    {
        Load();
        Do("classic");
        Dictionary<char, int> firstSeen = new Dictionary<char, int>();
        string screen = PlayToGameOver(s =>
        {
            foreach (char letter in string.Concat(Grid()).Where(char.IsLetter))
            {
                firstSeen.TryAdd(letter, int.Parse(Text(s, "score")));
            }
        });
        Assert.Equal("ABCDEF", string.Concat(firstSeen.Keys.OrderBy(c => c)));
        Assert.True(firstSeen['D'] > 200 && firstSeen['E'] > 600 && firstSeen['F'] > 1200);
        Assert.Contains("[game over] retry home", screen);
        Assert.Empty(Grid());
        string final = Text(screen, "final");
        Assert.Contains("[ads stand-in] an ad played to its end", log.ToString());
        Assert.Equal(1, Time.timeScale);

        screen = Do("retry");
        Assert.Equal("0", Text(screen, "score"));
        Assert.Equal(final, Text(screen, "best"));
        Assert.Equal(new string('.', 25), Middle(Grid()));
        PlayToGameOver();
        Block[] pool = PoolManager.BackgroundBlocks();
        Assert.Equal(pool.Length, pool.Distinct().Count());
        Assert.Contains("[main menu]", Do("home"));
        Do("classic");
        Assert.Equal(new string('.', 25), Middle(Grid()));
        Do("up");
        Assert.Equal(3, Letters(Middle(Grid())));
    }

    [Fact]
    public void HighScoresSurviveARestartAndASaveOfAnotherTypeIsRefused()
    {
        Load();
        Do("step");
        string final = Text(PlayToGameOver(), "final");
        Load();
        Assert.Equal(final, Text(Do("step"), "best"));
        Assert.Equal("0", Text(Do("back", "classic"), "best"));

        Save(new List<int> { 1 });
        string screen = Load();
        Assert.Contains("Unexpected type in save data", log.ToString());
        Assert.Contains("[main menu]", screen);
        Assert.Equal("0", Text(Do("step"), "best"));
    }

    [Fact]
    public void BackEndsTheGameWithoutAHighScoreOrAnAd()
    {
        Load();
        Do("classic", "up", "left");
        string screen = Do("back");
        Assert.Contains("[main menu]", screen);
        Assert.Empty(Grid());
        Assert.DoesNotContain("an ad played", log.ToString());
        Assert.False(File.Exists(SaveFile));
    }

    [Fact]
    public void PalettesRecolourTheGameSwapParticlesAndComeBackAfterARestart()
    {
        PlayerPrefs.SetInt("midnight", 1);
        Save(new GameData(0, 0, 0));
        Load();
        Assert.Contains("[palettes] default midnight autumn close", Do("palettes"));
        Do("close", "classic", "up", "palettes", "midnight");
        ColourPalette midnight = scene.palettes[1];
        Assert.True(scene.colourManager.backgroundObject.color == midnight.backgroundColour);
        Assert.True(scene.colourManager.gridEdgeMasks[0].color == midnight.backgroundColour);
        Assert.True(scene.gameManager.currentScoreLabel.color == midnight.fontColour);
        Assert.True(scene.gameManager.muteImage.color == midnight.fontColour);
        Assert.DoesNotContain('?', string.Concat(Grid()));
        Assert.Contains("[particles] Midnight Particles play", log.ToString());

        Do("default");
        Assert.Contains("[particles] Midnight Particles stop", log.ToString());
        Assert.True(scene.colourManager.backgroundObject.color == scene.palettes[0].backgroundColour);
        Do("midnight", "close");
        Load();
        Assert.Equal(1, scene.colourManager.selectedColourPalette.paletteIndex);
    }

    [Fact]
    public void MuteSwapsTheImagesAndSilences()
    {
        Load();
        Assert.Contains("image: unmute image", Do("mute"));
        Assert.Equal(0, scene.audioSource.volume);
        Assert.Contains("image: mute image", Do("mute"));
        Assert.Equal(1, scene.audioSource.volume);
    }
}
