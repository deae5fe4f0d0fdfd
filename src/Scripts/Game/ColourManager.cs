using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ColourManager : MonoBehaviour
{
    private GameManager gameManager; // Reference to Game Manager

    public ColourPalette selectedColourPalette; // This is the colour palette we are using for this session

    [Header("The Game Camera:")]

    public Camera gameCamera; // The puzzle scene camera

    [Header("TextMesh Pro objects:")]

    public TextMeshProUGUI[] uiFontObjects; // Canvas text objects

    public Text[] uguiTextObjects; // Canvas Text objects

    [Header("Grid Objects:")]

    public SpriteRenderer backgroundObject; // The background

    public SpriteRenderer[] gridEdgeMasks; // The edges of the grid

    public Block[] backgroundBlockObjects; // Grid blocks

    public Block[] activeBlockObjects; // Grid blocks

    public List<ColourPalette> colourPalettes = new List<ColourPalette>(); // The colour palettes to choose from

    [Header("UI Objects:")]

    public Image[] buttonObjects;

    public Image[] coloured_MenuImages;

    public Image[] basic_MenuImages;

    /// <summary>
    /// These arrays replace any inspector values with the pool's blocks, so the palette tweens
    /// reach the pooled Blocks.
    /// </summary>
    void Start () {
        gameManager = GetComponent<GameManager>();

        // Store the list of background objects from the pool.
        backgroundBlockObjects = PoolManager.BackgroundBlocks();

        // Store the list of active block objects from the pool.
        activeBlockObjects = PoolManager.ActiveBlocks();
    }

    // Getter for the backgroundBlockColour
    public Color backgroundBlockColour
    {
        get { return selectedColourPalette.backgroundBlockColour; }
    }

    // Getter for the colour palette Index
    public int GetColourPaletteIndex
    {
        get { return selectedColourPalette.paletteIndex; }
    }


    // Assign a colour to a Block, based on the colour palette
    public void AssignNewBlockColour(Block block, int numColours)
    {
        // The upper bound is exclusive, so numColours 4 gives slots 0 to 3. numColours must not
        // exceed activeBlockColours.Count. A value of 0 always gives slot 0.
        int randomNumber = Random.Range(0, numColours);
        block.blockColour = selectedColourPalette.activeBlockColours[randomNumber];

        // Colour and index come from the same slot, so they stay in step.
        block.blockColourIndex = randomNumber;
    }

    // Changes the colour palette
    public void ChangeColourPalette(ColourPalette palette)
    {
        // Changes the colour scheme of the game with a half-second colour tween; dependent on the colour shemes selected fonts, colours, edge masks, block colours etc...
        selectedColourPalette.ToggleParticleSystem(false); // turn off the last colour palettes particle system.
        // The old palette's particles must be stopped before the field is replaced. Reversing
        // these lines would stop the new palette's system instead.
        selectedColourPalette = palette;
        TweenManager.ChangeColourPalette(backgroundObject, uiFontObjects, uguiTextObjects, backgroundBlockObjects, activeBlockObjects, gridEdgeMasks, buttonObjects, coloured_MenuImages, basic_MenuImages, palette, 0.5f);
        palette.ToggleParticleSystem(true); // turn this one's particle system on.
    }

    // Restores a colour palette from a saved game; dependent on the colour shemes selected fonts, colours, edge masks, block colours etc...
    public void RestoreColourPalette(int index)
    {
        // If no palette matches the index, this falls back to the first one. If several match, the
        // last one wins. An empty list throws here.
        ColourPalette myCP = colourPalettes[0];

        for (int i = 0; i < colourPalettes.Count; i++)
        {
            if (colourPalettes[i].paletteIndex == index)
            {
                myCP = colourPalettes[i];
            }
        }

        selectedColourPalette = myCP;
        // The near-zero duration applies the restored colours almost at once. No previous particle
        // system is stopped here.
        TweenManager.ChangeColourPalette(backgroundObject, uiFontObjects, uguiTextObjects, backgroundBlockObjects, activeBlockObjects, gridEdgeMasks, buttonObjects, coloured_MenuImages, basic_MenuImages, myCP, 0.01f);
        myCP.ToggleParticleSystem(true); // turn this one's particle system on.
    }
}
