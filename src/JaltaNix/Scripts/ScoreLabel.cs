/*
 * Wraps a TextMeshPro label so pooled score text can be set, recoloured and restored to the colour
 * it had at Awake.
 */
using UnityEngine;
using TMPro;

public class ScoreLabel : MonoBehaviour
{

    public TextMeshPro textMesh;
    public Color initialColour;

    private void Awake()
    {
        initialColour = textMesh.color;
    }

    public string labelText
    {
        get
        {
            return textMesh.text;
        }
        set
        {
            textMesh.SetText(value);
        }
    }

    public void ResetColour ()
    {
        textMesh.color = initialColour;
    }

    public void UpdateColour (Color colour)
    {
        textMesh.color = colour;
    }
}
