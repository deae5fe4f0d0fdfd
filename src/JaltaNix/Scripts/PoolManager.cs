/*
 * Keeps three static pools of pre-made objects: background grid blocks, foreground blocks and
 * score labels. SetParentObjects must run before InitialisePools so new objects land under the
 * right transforms. Get methods hand out the first pooled item and remove it; Register methods
 * park returned items, reset them and append them. Because the lists and parents are static, every
 * instance shares them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PoolManager : MonoBehaviour
{
    /// <summary>
    /// Items in these lists are idle; an item handed out by a Get method is absent from its list
    /// until it is registered back.
    /// </summary>
    static List<Block> backgroundPool = new List<Block>();
    static List<Block> blockPool = new List<Block>();
    static List<ScoreLabel> labelPool = new List<ScoreLabel>();


    static Transform backgroundBlockParent;
    static Transform foregroundBlockParent;
    static Transform scorePrefabParent;

    void Start()
    {

    }

    public static void SetParentObjects (Transform background, Transform foreground, Transform score)
    {
        backgroundBlockParent = background;
        foregroundBlockParent = foreground;
        scorePrefabParent = score;
    }


    /// <summary>
    /// Both block loops use numBlocks, so the background and foreground pools start the same size.
    /// </summary>
    public static void InitialisePools (Block blockPrefab, ScoreLabel labelPrefab, int numBlocks, int numLabels)
    {
        //initialise background blocks
        for (int i = 0; i < numBlocks; i++)
        {
            Block newBlock = Instantiate(blockPrefab);
            newBlock.transform.SetParent(backgroundBlockParent);
            // Only background blocks get this sorting layer; foreground blocks keep the prefab's
            // layer.
            newBlock.SetSortingLayer("BackgroundBlocks");
            // Vector2.left * 10f parks the object at (-10, 0, 0) until it is used.
            newBlock.transform.position = Vector2.left * 10f;
            backgroundPool.Add(newBlock);
        }


        //initialise Block array
        for (int i = 0; i < numBlocks; i++)
        {
            Block newBlock = Instantiate(blockPrefab);
            newBlock.transform.SetParent(foregroundBlockParent);
            newBlock.transform.position = Vector2.left * 10f;
            blockPool.Add(newBlock);
        }

        //initialise label array
        for (int i = 0; i < numLabels; i++)
        {
            ScoreLabel newLabel = Instantiate(labelPrefab);
            newLabel.transform.SetParent(scorePrefabParent);
            newLabel.transform.position = Vector2.left * 10f;
            labelPool.Add(newLabel);
        }
    }

    public static void RegisterBlocksToPool (List<Block> blocksToRegister)
    {
        // An empty list only logs a warning and leaves the pool unchanged.
        if(blocksToRegister.Count == 0)
        {
            Debug.LogWarning("No Blocks provided, Retuning.");
            return;
        }

        if(blocksToRegister.Count > 0)
        {
            // No duplicate check is made, so a block must not be returned while it is still pooled
            // or it would be handed out twice.
            for (int i = 0; i < blocksToRegister.Count; i++)
            {
                blockPool.Add(blocksToRegister[i]);
                blocksToRegister[i].transform.position = Vector2.left * 10f;
                blocksToRegister[i].blockColour = Color.black;
            }
        }
    }

    public static void RegisterLabelsToPool(List<ScoreLabel> labelsToRegister)
    {
        if (labelsToRegister.Count == 0)
        {
            Debug.LogWarning("No Blocks provided, Retuning.");
            return;
        }

        if (labelsToRegister.Count > 0)
        {
            for (int i = 0; i < labelsToRegister.Count; i++)
            {
                labelPool.Add(labelsToRegister[i]);
                labelsToRegister[i].transform.position = Vector2.left * 10f;             
                // Labels get back their Awake colour and placeholder text before reuse.
                labelsToRegister[i].ResetColour();
                labelsToRegister[i].labelText = "!";
            }
        }
    }

    public static void RegisterBackgroundBlocksToPool (List<Block> blocksToRegister)
    {
        if (blocksToRegister.Count == 0)
        {
            Debug.LogWarning("No Blocks provided, Retuning.");
            return;
        }

        if (blocksToRegister.Count > 0)
        {
            for (int i = 0; i < blocksToRegister.Count; i++)
            {
                backgroundPool.Add(blocksToRegister[i]);
                blocksToRegister[i].transform.position = Vector2.left * 10f;
                blocksToRegister[i].blockColour = Color.black;
                // Background blocks are also reset through ResetBlock, which foreground blocks
                // skip on return.
                blocksToRegister[i].ResetBlock();
            }
        }
    }

    public static Block GetBackgroundBlock ()
    {

        // An empty pool logs an error and returns null, so callers must handle null when they ask
        // for more items than exist.
        if(backgroundPool.Count == 0)
        {
            Debug.LogError("There are no blocks in the backgroundkPool. Have the object pools been initialised properly? GameManager -> Awake");
            return null;
        }

        Block objectToReturn = backgroundPool[0];

        //update background block array to remove block
        backgroundPool.Remove(objectToReturn);

        return objectToReturn;
    }

    public static Block GetBlock()
    {

        if(blockPool.Count == 0)
        {
            Debug.LogError("There are no blocks in the blockPool. Have the object pools been initialised properly? GameManager -> Awake");
            return null;
        }


        Block objectToReturn = blockPool[0];

        blockPool.Remove(objectToReturn);

        return objectToReturn;
    }

    public static ScoreLabel GetLabel()
    {
        if (labelPool.Count == 0)
        {
            Debug.LogError("There are no labels in the labelPool. Have the object pools been initialised properly? GameManager -> Awake");
            return null;
        }

        ScoreLabel objectToReturn = labelPool[0];

        labelPool.Remove(objectToReturn);

        return objectToReturn;
    }

    /// <summary>
    /// Returns a copy holding only blocks currently idle in the pool; changing the array leaves the
    /// pool alone.
    /// </summary>
    public static Block[] BackgroundBlocks ()
    {
        return backgroundPool.ToArray();
    }

    public static Block[] ActiveBlocks ()
    {
        return blockPool.ToArray();
    }
}
