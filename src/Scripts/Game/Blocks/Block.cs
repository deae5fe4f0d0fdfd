using UnityEngine;

public class Block : MonoBehaviour {

    private bool backgroundBlock = false;

    // Is this Block redundant?
    public bool redundant = false;

    // Is this Block on the edge of the grid?
    public bool onEdgeOfGrid = false;

    // The X position of this Block
    public int x;
    // The Y position of this Block
    public int y;

    // The colour index of this Block.
    private int colourIndex;

    // Has this Block been checked for a match?
    public bool hasBeenChecked = false;

    // The SpriteRenderer of this Block
    private SpriteRenderer sRenderer;

    // Called when the Block is instantiated.
    void Awake() {
        // If the yes the Block is redundant, deactivate it (because it'll be outside the bounds on the Grid anyway - hidden).
        if (redundant) {
            // This only sees a redundant flag already set when Awake runs, such as from the
            // inspector. Setting isRedundant later does not deactivate the Block.
            this.gameObject.SetActive(false);
        }

        // Store this Block's SpriteRenderer.
        sRenderer = GetComponent<SpriteRenderer>();
    }

    // Gettter and setter for a Block's redundancy
    public bool isRedundant {
        get { return redundant; }
        set { redundant = value; }
    }

    // Gettter and setter for whether a Block is on the Grid edge
    public bool isOnEdge {
        get { return onEdgeOfGrid; }
        set { onEdgeOfGrid = value; }
    }

    public bool isBackgroundBlock {
        get { return backgroundBlock; }
        set { backgroundBlock = value; }
    }

    // Getter and setter for a Block's colour
    public Color blockColour {
        // This uses the renderer cached in Awake, so it only works after Awake has run.
        get { return sRenderer.color; }
        set {
            sRenderer.color = value;
        }
    }

    // Getter and setter for a Block's ID (the colourIndex we pass when creating a Block).
    public int blockColourIndex {
        get { return colourIndex; }
        set { colourIndex = value; }
    }

    // Getter and setter for a Block's position on the Grid
    public Vector2 gridPosition {
        get { return new Vector2(x,y); }
        // The casts truncate toward zero, so (2.7, -1.5) gives x = 2 and y = -1.
        set { x = (int)value.x; y = (int)value.y; }
    }

    // Getter and setter for a Block's checked status
    public bool checkedForMatches {
        get {
            return hasBeenChecked;
        }
        set {
            hasBeenChecked = value;
        }
    }

    // Getter for the Block's renderer (components lookups are expensive).
    public SpriteRenderer getRenderer {
        get { return sRenderer; }
    }

    public void SetSortingLayer(string layerName) {
        sRenderer.sortingLayerName = layerName;
    }

    /// <summary>
    /// This clears the flags and reactivates the Block, but leaves x, y, the colour index and
    /// hasBeenChecked unchanged.
    /// </summary>
    public void ResetBlock() {
        this.redundant = false;
        this.onEdgeOfGrid = false;
        this.isBackgroundBlock = false;
        if(!this.gameObject.activeInHierarchy)
            this.gameObject.SetActive(true);
    }
}
