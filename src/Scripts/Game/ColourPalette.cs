using System.Collections.Generic;
using UnityEngine;

public class ColourPalette : MonoBehaviour
{

    public string paletteName; // Written information about the palette
    public int paletteIndex; // Global palette index - used for saving, and admin purposes
    public List<Color> activeBlockColours = new List<Color>(); // Colours of the game blocks
    public Color fontColour;        // The text colour
    public Color backgroundColour;  // The background colour
    public Color backgroundBlockColour;   // Grid block colour
    public string particleSystemName; // Name of the scene object holding the palette's particle system
    private ParticleSystem system; // the particle system

    // Returns a colour from the palette
    public Color GetColour(int stage)
    {
        // stage is an exclusive upper bound, so stage 3 picks from colours 0 to 2. It must not
        // exceed the number of colours.
        int colourVariant = Random.Range(0, stage);
        return activeBlockColours[colourVariant];
    }

    public void ToggleParticleSystem(bool state)
    {
        // An empty name means the palette has no particle system.
        if(particleSystemName == string.Empty)
        {
            return;
        }

        Debug.Log("Toggling Particle System.");

        // The object is looked up by name on every call. GameObject.Find only returns active
        // objects, so it must be active in the scene.
        system = GameObject.Find(particleSystemName).GetComponent<ParticleSystem>();

        if (!state)
        {
            Debug.Log("System is playing, stopping now.");
            system.Stop();
        }
        else if (state)
        {
            Debug.Log("System is stopped, starting now.");
            system.Play();
        }
    }
}
