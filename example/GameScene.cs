// The game scene as the Unity scene held it, built in code (scenes are not written), and the player's
// part: clicks on its buttons, swipes on the board, the app's pause, and the screen printed as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Build fills three lists: every object it makes goes in objects, every canvas group in groups,
/// and every button's action in clicks. Load then hands objects to LoadScene. Command, Click and
/// Screen read these lists and the public manager fields afterwards.
/// </summary>
public class GameScene
{
    public GameManager gameManager;
    public AdManager adManager;
    public ColourManager colourManager;
    public InputController inputController;
    public AudioSource audioSource;
    public List<ColourPalette> palettes = new List<ColourPalette>();

    /// <summary>
    /// Holds every object made through Make, in creation order. The prefabs are made with new
    /// GameObject instead, so they are never loaded into the scene and never printed by Screen.
    /// </summary>
    readonly List<GameObject> objects = new List<GameObject>();
    readonly List<CanvasGroup> groups = new List<CanvasGroup>();
    /// <summary>
    /// Holds the action each typed click runs, keyed by the Button itself. Click calls it directly,
    /// and the Button's own onClick is never wired.
    /// </summary>
    readonly Dictionary<Button, Action> clicks = new Dictionary<Button, Action>();
    /// <summary>
    /// Cell reads these non-public GameManager fields by reflection: blocks is cast to a Block[,]
    /// indexed [x, y], and backgroundBlocks to a List&lt;Block&gt;.
    /// </summary>
    static readonly FieldInfo gridBlocks = typeof(GameManager).GetField("blocks", BindingFlags.Instance | BindingFlags.NonPublic);
    static readonly FieldInfo gridCells = typeof(GameManager).GetField("backgroundBlocks", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>
    /// Build must run before LoadScene, because LoadScene receives the objects list that Build
    /// fills.
    /// </summary>
    public static GameScene Load()
    {
        GameScene scene = new GameScene();
        scene.Build();
        SceneManager.LoadScene(scene.objects);
        return scene;
    }

    /// <summary>
    /// Every scene object passes through here so that it lands in objects; a null parent leaves it
    /// at the root.
    /// </summary>
    GameObject Make(string name, Transform parent = null)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent);
        objects.Add(g);
        return g;
    }

    T Make<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Each group starts hidden (alpha 0) and neither takes clicks nor blocks raycasts. Screen
    /// lists a group only once its alpha reaches 0.5, and Click only reaches it once it is
    /// interactable.
    /// </summary>
    CanvasGroup Group(string name, Transform canvas)
    {
        GameObject g = Make(name, canvas);
        g.AddComponent<RectTransform>();
        CanvasGroup group = g.AddComponent<CanvasGroup>();
        group.alpha = 0;
        group.interactable = group.blocksRaycasts = false;
        groups.Add(group);
        return group;
    }

    /// <summary>
    /// Sets the text for either TextMesh Pro or uGUI Text; for any other Graphic type the text
    /// argument is dropped.
    /// </summary>
    T Label<T>(string name, Component parent, string text) where T : Graphic, new()
    {
        T label = Make<T>(name, parent.transform);
        (label as TMP_Text)?.SetText(text);
        if (label is Text uguiText)
        {
            uguiText.text = text;
        }
        return label;
    }

    /// <summary>
    /// The key is the Button, not its name, so two buttons with the same name each keep their own
    /// action.
    /// </summary>
    Button Button(string name, CanvasGroup group, Action click)
    {
        GameObject g = Make(name, group.transform);
        g.AddComponent<Image>();
        Button button = g.AddComponent<Button>();
        clicks[button] = click;
        return button;
    }

    // Colours as hex: six block colours, then font, background and grid block colour.
    void Palette(int index, string name, string particleSystemName, string colours)
    {
        // Each hex word gives red, green and blue from its three byte pairs; for example, E74C3C
        // gives 231/255, 76/255 and 60/255. At least nine words are needed, because indices 6 to 8
        // are read below.
        List<Color> rgb = colours.Split(' ').Select(h => new Color(Convert.ToInt32(h.Substring(0, 2), 16) / 255f,
            Convert.ToInt32(h.Substring(2, 2), 16) / 255f, Convert.ToInt32(h.Substring(4, 2), 16) / 255f)).ToList();
        ColourPalette palette = Make<ColourPalette>(name + " palette");
        palette.paletteName = name;
        palette.paletteIndex = index;
        palette.activeBlockColours = rgb.Take(6).ToList();
        palette.fontColour = rgb[6];
        palette.backgroundColour = rgb[7];
        palette.backgroundBlockColour = rgb[8];
        palette.particleSystemName = particleSystemName;
        // When particleSystemName is empty no particle object is made; otherwise one
        // ParticleSystem object is made under exactly that name.
        if (particleSystemName != string.Empty)
        {
            Make<ParticleSystem>(particleSystemName);
        }
        palettes.Add(palette);
    }

    /// <summary>
    /// Builds in dependency order: first the managers, then the prefabs, parents and palettes, then
    /// the canvas groups, then the buttons whose actions capture those managers. The colour
    /// manager's lists come last, because they need the labels and buttons already made.
    /// </summary>
    void Build()
    {
        Camera camera = Make<Camera>("Main Camera");
        GameObject manager = Make("GameManager");
        // The managers share one object. GameManager, AdManager and ColourManager are also kept in
        // the public fields so Command and Screen can reach them later.
        GameManager gm = gameManager = manager.AddComponent<GameManager>();
        AdManager ads = adManager = manager.AddComponent<AdManager>();
        ColourManager colours = colourManager = manager.AddComponent<ColourManager>();
        // The IAP manager gets no field; it is reached only through the buttons, prices and
        // actions wired into it below.
        IAPManager store = manager.AddComponent<IAPManager>();
        inputController = Make<InputController>("Input");

        // The prefabs are assets, not objects of the scene.
        GameObject blockPrefab = new GameObject("Block");
        blockPrefab.AddComponent<SpriteRenderer>();
        gm.blockPrefab = blockPrefab.AddComponent<Block>();
        GameObject labelPrefab = new GameObject("ScoreLabel");
        TextMeshPro labelText = labelPrefab.AddComponent<TextMeshPro>();
        gm.scorePrefab = labelPrefab.AddComponent<ScoreLabel>();
        // The ScoreLabel is pointed at the TextMeshPro that sits on the same prefab object.
        gm.scorePrefab.textMesh = labelText;

        gm.backgroundBlockParent = Make("Background Blocks").transform;
        gm.foregroundBlockParent = Make("Blocks").transform;
        gm.scorePrefabParent = Make("Score Labels").transform;
        colours.backgroundObject = Make<SpriteRenderer>("Background");
        colours.gridEdgeMasks = new SpriteRenderer[4];
        string[] edges = { "Top", "Bottom", "Left", "Right" };
        // The four masks follow the order Top, Bottom, Left, Right, and both managers receive the
        // same transform at the same index; all four start inactive.
        for (int i = 0; i < 4; i++)
        {
            colours.gridEdgeMasks[i] = Make<SpriteRenderer>(edges[i] + " Edge Mask");
            colours.gridEdgeMasks[i].gameObject.SetActive(false);
            gm.gridEdgeMasks[i] = colours.gridEdgeMasks[i].transform;
        }

        colours.gameCamera = camera;
        // Palette indices 0 to 2 match the palettes' list positions, which choose(i) below relies
        // on when it indexes palettes.
        Palette(0, "Default", string.Empty, "E74C3C 2ECC71 3498DB F1C40F 9B59B6 E67E22 2C3E50 ECF0F1 D0D6DB");
        Palette(1, "Midnight", "Midnight Particles", "66D9EF F92672 A6E22E FD971F AE81FF E6DB74 F8F8F2 101226 2A2E48");
        Palette(2, "Autumn", "Autumn Particles", "C0392B D35400 8E5B2A F4C542 6B8E23 9A2540 4A2C1A FAEBD7 E3CBA8");
        colours.colourPalettes = palettes;
        // Cell maps block colours against whichever palette is selected at the moment the screen
        // is printed.
        colours.selectedColourPalette = palettes[0];

        Transform canvas = Make("Canvas").transform;
        CanvasGroup mainMenu = gm.mainMenuGroup = Group("main menu", canvas);
        // Of the five groups, only the main menu takes clicks at first. All five still have alpha
        // 0, so Screen prints none of them until some alpha is raised.
        mainMenu.interactable = mainMenu.blocksRaycasts = true;
        CanvasGroup inGame = gm.inGameGroup = Group("in game", canvas);
        CanvasGroup gameOver = gm.gameOverGroup = Group("game over", canvas);
        CanvasGroup paletteMenu = gm.paletteSelection = Group("palettes", canvas);
        CanvasGroup adMenu = gm.adGroup = Group("ads", canvas);

        audioSource = gm.audioSource = Make<AudioSource>("Audio");
        gm.MatchSounds = new[] { new AudioClip { name = "match 1" }, new AudioClip { name = "match 2" } };

        // Each mode button selects its mode (0 or 1) before StartGameFade and passes the group it
        // belongs to; retry below passes the game-over group instead.
        Button classic = Button("classic", mainMenu, () => { gm.SelectGameMode(0); gm.StartGameFade(mainMenu); });
        Button step = Button("step", mainMenu, () => { gm.SelectGameMode(1); gm.StartGameFade(mainMenu); });
        Button("palettes", mainMenu, gm.Menu_PaletteSelection);
        store.adsGroupButton = Button("ads", mainMenu, gm.Menu_ADMenu);
        Button mute = Button("mute", mainMenu, () => gm.MuteAudio(audioSource));
        gm.muteImage = Make<Image>("mute image", mute.transform);
        gm.unmuteImage = Make<Image>("unmute image", mute.transform);
        // The unmute image starts inactive, so Screen prints only "image: mute image" under the
        // mute button at first.
        gm.unmuteImage.gameObject.SetActive(false);

        gm.currentScoreLabel = Label<TextMeshProUGUI>("score", inGame, "0");
        gm.bestScoreLabel = Label<TextMeshProUGUI>("best", inGame, "0");
        // Back runs BackButtonPressed first and then GameOver(true).
        Button("back", inGame, () => { gm.BackButtonPressed(); gm.GameOver(true); });
        Button("palettes", inGame, gm.Menu_PaletteSelection);
        Button("mute", inGame, () => gm.MuteAudio(audioSource));

        gm.finalScoreLabel = Label<TextMeshProUGUI>("final", gameOver, "0");
        Button("retry", gameOver, () => gm.StartGameFade(gameOver));
        Button("home", gameOver, () => gm.Menu_ReturnToMainMenu(gameOver));

        // choose applies the palette at index i and saves straight away; for example, i = 1 picks
        // Midnight.
        Action<int> choose = i => { colours.ChangeColourPalette(palettes[i]); gm.SaveGame(); };
        Button defaultButton = Button("default", paletteMenu, () => choose(0));
        store.midnightNormalButton = Button("midnight", paletteMenu, () => choose(1));
        // Two buttons are named midnight. The normal one was made inactive below, so a typed
        // "midnight" reaches only this purchase button until the normal one is activated.
        store.midnightPurchaseButton = Button("midnight", paletteMenu, () => store.BuyProductID("_midnightskin"));
        // The price label is a child of the purchase button, so it is active only while that
        // button is.
        store.midnightLocalisedPrice = Label<TextMeshProUGUI>("midnight price", store.midnightPurchaseButton, "");
        store.autumnNormalButton = Button("autumn", paletteMenu, () => choose(2));
        store.AutumnPurchaseButton = Button("autumn", paletteMenu, () => store.BuyProductID("_autumnskin"));
        store.autumnLocalisedPrice = Label<TextMeshProUGUI>("autumn price", store.AutumnPurchaseButton, "");
        store.midnightNormalButton.gameObject.SetActive(false);
        store.autumnNormalButton.gameObject.SetActive(false);
        Button("close", paletteMenu, gm.Menu_PaletteSelection);

        ads.adStatusText = Label<TextMeshProUGUI>("ad status", adMenu, "Ads Active");
        Button watch = Button("watch", adMenu, ads.ShowDisableAd);
        Button removeAds = Button("removeads", adMenu, () => store.BuyProductID("_removeads"));
        // This price is a uGUI Text, not TextMesh Pro, which is why it goes into uguiTextObjects
        // rather than uiFontObjects.
        store.adsLocalisedPrice = Label<Text>("remove ads price", removeAds, "");
        Button("restore", adMenu, store.RestorePurchases);
        Button("close", adMenu, gm.Menu_ADMenu);

        gm.SaveGameName = "BlockSlide";
        gm.SaveGameExtension = "save";

        colours.uiFontObjects = new[] { gm.currentScoreLabel, gm.bestScoreLabel, gm.finalScoreLabel, ads.adStatusText, store.midnightLocalisedPrice, store.autumnLocalisedPrice };
        colours.uguiTextObjects = new[] { store.adsLocalisedPrice };
        // Only the Image on each button is handed over, the one that Button() adds alongside it.
        colours.buttonObjects = new[] { classic, step }.Select(b => b.GetComponent<Image>()).ToArray();
        colours.coloured_MenuImages = new[] { defaultButton, store.midnightNormalButton, store.autumnNormalButton, watch, removeAds }.Select(b => b.GetComponent<Image>()).ToArray();
        colours.basic_MenuImages = new[] { gm.muteImage, gm.unmuteImage };
        // The block lists start as empty arrays, not null.
        colours.backgroundBlockObjects = new Block[0];
        colours.activeBlockObjects = new Block[0];
    }

    // One typed line: a swipe, a wait, the app's pause or resume, or the name of a button to click.
    public void Command(string line)
    {
        // RemoveEmptyEntries drops repeated spaces. A blank line selects the empty case, which
        // falls through to default and reports that no button is called ''.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length == 0 ? "" : words[0])
        {
            case "up":
                Swipe(0, 1);
                break;
            case "down":
                Swipe(0, -1);
                break;
            case "left":
                Swipe(-1, 0);
                break;
            case "right":
                Swipe(1, 0);
                break;
            case "wait":
                // The number must use a dot, as in "wait 1.5". With no number, words[1] throws
                // IndexOutOfRangeException; a malformed number throws FormatException.
                Player.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "pause":
                // Pause sends focus loss before pause, and resume undoes the two in reverse order.
                Player.Broadcast("OnApplicationFocus", false);
                Player.Broadcast("OnApplicationPause", true);
                break;
            case "resume":
                Player.Broadcast("OnApplicationPause", false);
                Player.Broadcast("OnApplicationFocus", true);
                break;
            default:
                // Any other line is taken whole, trimmed, as a button name, so "retry now" looks
                // for a button called "retry now".
                Click(line.Trim());
                break;
        }
    }

    /// <summary>
    /// Fakes a drag of 300 units from the screen centre, calling only OnEndDrag. For example, "up"
    /// on a 1920x1080 screen goes from (960, 540) to (960, 840). The centre uses integer halves, so
    /// an odd width of 1081 gives 540.
    /// </summary>
    void Swipe(float x, float y)
    {
        Vector2 press = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
        inputController.OnEndDrag(new PointerEventData { pressPosition = press, position = new Vector2(press.x + x * 300, press.y + y * 300) });
    }

    // A click reaches a button only where it is active and its canvas group is interactable.
    void Click(string name)
    {
        List<Button> named = clicks.Keys.Where(b => b.gameObject.name == name).ToList();
        // Inactive matches are skipped, as are matches whose nearest canvas group is not
        // interactable. A hidden duplicate name therefore never runs its action.
        Button button = named.FirstOrDefault(b => b.gameObject.activeInHierarchy && GroupOf(b.transform).interactable);
        if (button)
        {
            clicks[button]();
        }
        else
        {
            // The two messages tell an unknown name apart from a button that exists but cannot
            // take clicks now.
            Console.WriteLine(named.Count == 0 ? "no command or button called '" + name + "'" : "'" + name + "' cannot be clicked now");
        }
    }

    /// <summary>
    /// Walks from t itself up through its parents to the nearest CanvasGroup. Screen calls it only
    /// for objects with a Graphic, and Build places every such object under a group.
    /// </summary>
    CanvasGroup GroupOf(Transform t)
    {
        return t.GetComponent<CanvasGroup>() ?? GroupOf(t.parent);
    }

    // What the renderer would show: the canvas groups shown, their buttons and texts, and the grid.
    public string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // Groups print in creation order. A group counts as shown from alpha 0.5, which is halfway
        // through a fade from 0 to 1.
        foreach (CanvasGroup group in groups.Where(g => g.alpha >= 0.5f))
        {
            // Objects are attributed to their nearest group, so a price label under a purchase
            // button belongs to that button's group.
            List<GameObject> shown = objects.Where(g => g.activeInHierarchy && g.GetComponent<Graphic>() && GroupOf(g.transform) == group).ToList();
            // The first line holds the group name and its button names. Buttons are not repeated
            // below, but their text and image children are.
            screen.AppendLine("[" + group.gameObject.name + "] " + string.Join(" ", shown.Where(g => g.GetComponent<Button>()).Select(g => g.name)));
            foreach (GameObject g in shown)
            {
                // TextMesh Pro text is checked first, then uGUI Text. Any other Graphic that is
                // not a button prints as an image.
                if (g.GetComponent<TMP_Text>() is TMP_Text tmp)
                {
                    screen.AppendLine(g.name + ": " + tmp.text);
                }
                else if (g.GetComponent<Text>() is Text text)
                {
                    screen.AppendLine(g.name + ": " + text.text);
                }
                else if (!g.GetComponent<Button>())
                {
                    screen.AppendLine("image: " + g.name);
                }
            }
        }
        string grid = "";
        // Rows print from the top (y = gridSize - 1) downward, so the board reads as it lies on
        // screen, each row framed by bars.
        for (int y = gameManager.gridSize - 1; y >= 0; y--)
        {
            grid += "|";
            for (int x = 0; x < gameManager.gridSize; x++)
            {
                grid += Cell(x, y);
            }
            grid += "|\n";
        }
        // Trimming bars, blanks and newlines leaves nothing when no cell is shown, so menu screens
        // get no empty frame.
        if (grid.Trim('|', ' ', '\n').Length > 0)
        {
            screen.Append(grid);
        }
        return screen.ToString();
    }

    // A letter for a block (A for the palette's first colour), '.' for a grid cell, a blank elsewhere:
    // what the game holds in its grid and places on the screen there.
    char Cell(int x, int y)
    {
        // This is the world position of grid cell (x, y) at depth 0, against which block positions
        // are compared.
        Vector3 cell = gameManager.GridTo2DPos(x, y, 0);
        // If the blocks field holds null, the conditional index gives null and the cell falls
        // through to the background check.
        Block block = ((Block[,])gridBlocks.GetValue(gameManager))?[x, y];
        if (block && Shown(block, cell))
        {
            // The colour must match a palette entry: entry 0 prints A and entry 3 prints D, and a
            // colour outside the palette prints '?'.
            int colour = colourManager.selectedColourPalette.activeBlockColours.FindIndex(c => c == block.blockColour);
            return colour < 0 ? '?' : (char)('A' + colour);
        }
        // A cell prints '.' only when some background block is shown within half a unit of it.
        return ((List<Block>)gridCells.GetValue(gameManager)).Any(b => Shown(b, cell)) ? '.' : ' ';
    }

    /// <summary>
    /// A block counts as shown only when it is active, at least half scaled on x, at least half
    /// opaque, and within half a unit of the cell on both axes. For example, a block at (1.4, 2.0)
    /// matches the cell at (1, 2) but not the cell at (2, 2). Blocks that are mid-scale or mid-fade
    /// switch at the halfway point.
    /// </summary>
    static bool Shown(Block block, Vector3 cell)
    {
        Vector3 d = block.transform.position - cell;
        return block.gameObject.activeInHierarchy && block.transform.localScale.x >= 0.5f && block.blockColour.a >= 0.5f
            && Math.Abs(d.x) < 0.5f && Math.Abs(d.y) < 0.5f;
    }
}
