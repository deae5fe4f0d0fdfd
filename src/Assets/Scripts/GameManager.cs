/*
 * Runs a grid block game in Unity. The board is a square whose outer ring holds spawn slots. A
 * drag slides the interior blocks, and each same-coloured connected group of three or more is
 * cleared and scored. The game ends when every interior cell is full. A drag goes from ProcessDrag
 * to MoveBlocks and UpdateBlockPosition, which rewrite the blocks array before TweenManager
 * animates the move. OnBlockMoveComplete then runs CheckForMatches and either refills an edge or
 * calls GameOver. InputController.processInput is off while a move or match animates. High scores
 * and the palette index are saved as a binary GameData file, which Awake loads.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using TMPro;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Values kept between sessions: one high score per game mode and the selected palette index.
/// Serializable is what lets BinaryFormatter write and read it.
/// </summary>
[Serializable]
public class GameData
{
    //High Scores
    public int primary_HighScore;
    public int secondary_HighScore;

    //Palette Data
    public int colourPaletteIndex;


    /// <summary>
    /// Parameter order matches the call in SaveGame: primary score, secondary score, palette index.
    /// </summary>
    public GameData (int classicHighScore, int stepHighScore,int paletteIndex)
    {
        primary_HighScore = classicHighScore;
        secondary_HighScore = stepHighScore;

        colourPaletteIndex = paletteIndex;


    }
}

/// <summary>
/// LoadGame installs this binder so the formatter resolves only GameData. Any other type name in
/// the stream raises SerializationException, which LoadGame catches and logs.
/// </summary>
sealed class GameDataBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        // Only the type's full name is compared; the assembly name is ignored.
        if (typeName == typeof(GameData).FullName)
            return typeof(GameData);

        throw new SerializationException("Unexpected type in save data");
    }
}

public class GameManager : MonoBehaviour {

    public GameMode gameMode = GameMode.primary;
    FromDirection fromDirection;
    public ActiveMenu activeMenu;
    AdManager ads;
    ColourManager colourManager;

    public Block blockPrefab;
    public ScoreLabel scorePrefab;

    [Header("Housekeeping:")]
    public Transform backgroundBlockParent;
    public Transform foregroundBlockParent;
    public Transform scorePrefabParent;
    /// <summary>
    /// Target number of blocks on each edge after a spawn. Blocks already sitting in that edge
    /// count toward it.
    /// </summary>
    public int edgeSpawns = 3;
    int lastStageIncrease;
    /// <summary>
    /// The stage advances once score exceeds lastStageIncrease + stageIncreaseStep * currentStage,
    /// so each stage needs a larger gain than the last.
    /// </summary>
    public int stageIncreaseStep = 200;
    int score;
    int highScore;
    int currentStage = 1;
    bool gameStarted;

    //Grid generation
    [Header("Grid Generation:")]
    public int gridSize = 7;
    public float blockSize = 1;
    public float additionalBlockSpacing = 1f;
    public float spawnGap = 0.3f;
    List<Block> backgroundBlocks = new List<Block>();
    /// <summary>
    /// Index order is top, bottom, left, right, matching gridEdgePositions.
    /// </summary>
    public Transform[] gridEdgeMasks = new Transform[4];
    //Top,Bottom,Left,Right
    public Vector2[] gridEdgePositions = new Vector2[4];
    /// <summary>
    /// World position of cell (0,0) before the ring offsets in GridTo2DPos; StartGameIE sets it.
    /// </summary>
    Vector3 gridGenerationStart;
    /// <summary>
    /// Foreground blocks indexed by cell, with null meaning empty. Unity's implicit bool test on
    /// these entries is what the code uses to check occupancy.
    /// </summary>
    Block[,] blocks;

    bool midnightSkinPurchased = false;
    bool autumnSkinPurchased = false;
    bool removeAdsPurchased = false;

    [Header("UI Components:")]
    public TextMeshProUGUI currentScoreLabel;
    public TextMeshProUGUI bestScoreLabel;
    public TextMeshProUGUI finalScoreLabel;
    public CanvasGroup mainMenuGroup;
    public CanvasGroup inGameGroup;
    public CanvasGroup gameOverGroup;
    public CanvasGroup paletteSelection;
    public CanvasGroup adGroup;
    [HideInInspector] public Vector3 mainMenuStartPosition;
    bool backButtonPressed = false;
    /// <summary>
    /// The main menu or in-game group that last became active. Overlay menus hand interaction back
    /// to it when they close.
    /// </summary>
    public CanvasGroup lastReturnableGroup;

    [Header("Audio Components:")]
    public AudioSource audioSource;
    /// <summary>
    /// Incremented once per matched group. StartGameIE does not reset it, so it accumulates across
    /// games.
    /// </summary>
    int matchCounter;
    public AudioClip[] MatchSounds;
    [SerializeField] public Image muteImage;
    [SerializeField] public Image unmuteImage;

    //Start Menu Functions:
    public void SelectGameMode(int mode)
    {
        // Values other than 0 and 1 leave the current mode unchanged.
        if (mode == 0)
        {
            gameMode = GameMode.primary;
        }
        if (mode == 1)
        {
            gameMode = GameMode.secondary;
        }
    }

    public void BackButtonPressed()
    {
        // OnGameOverComplete reads this flag to choose between the main menu and the game-over
        // screen, then clears it.
        backButtonPressed = true;
    }

    public void MuteAudio(AudioSource source)
    {
        // Any volume below 0.1 counts as muted, so the toggle always jumps between 0 and 1 rather
        // than restoring an earlier level.
        if (source.volume < 0.1f)
        {
            source.volume = 1;

            muteImage.gameObject.SetActive(true);
            unmuteImage.gameObject.SetActive(false);
        }
        else
        {
            source.volume = 0;
            muteImage.gameObject.SetActive(false);
            unmuteImage.gameObject.SetActive(true);
        }
    }

    public void PlayMatchClip()
    {
        // Random.Range(0, 0) returns 0, so an empty array would throw on indexing without this
        // guard.
        if (MatchSounds.Length == 0) return;
        AudioClip targetClip = MatchSounds[UnityEngine.Random.Range(0, MatchSounds.Length)];
        audioSource.clip = targetClip;
        audioSource.Play();
    }

    public void ProcessDrag(FromDirection fromDirection)
    {
        // Drags are dropped until a game has started and while an overlay such as the palette or
        // ad menu is active.
        if (gameStarted && activeMenu == ActiveMenu.inGame)
            MoveBlocks(fromDirection);
    }

    //Save variables
    [Header("Save")]
    public string SaveGameName;
    public string SaveGameExtension;
    /// <summary>
    /// Per-mode high scores, filled by LoadGame, raised by UpdateHighScore and written by SaveGame.
    /// </summary>
    int primaryHighScore;
    int secondaryHighScore;

    private void Awake()
    {
        // Sizes the orthographic camera so the board's width fills the screen width. The span is
        // (gridSize + additionalBlockSpacing * gridSize - 2 * spawnGap) units, scaled by
        // height/width and halved, because orthographicSize is half the view height. With the
        // defaults 7, 1 and 0.3 the span is 13.4. On a 1080x1920 screen that gives 13.4 * 1920 /
        // 1080 * 0.5 ≈ 11.91.
        Camera.main.orthographicSize = (gridSize + additionalBlockSpacing * gridSize - (spawnGap * 2)) * Screen.height / Screen.width * 0.5f;
        PoolManager.SetParentObjects(backgroundBlockParent, foregroundBlockParent, scorePrefabParent);
        // Each pool gets gridSize squared objects (49 at the default size), enough for one per
        // cell.
        PoolManager.InitialisePools(blockPrefab, scorePrefab, gridSize * gridSize, gridSize * gridSize);

        ads = GetComponent<AdManager>();
        colourManager = GetComponent<ColourManager>();
        TweenManager.activeGameManager = this;

        // The bypass only records mainMenuGroup as lastReturnableGroup. Interaction flags keep
        // their scene settings.
        ChangeActiveMenu(mainMenuGroup, inGameGroup, true);

        mainMenuStartPosition = mainMenuGroup.transform.position;

        // Loading restores the palette through ColourManager, so colourManager must be fetched
        // first.
        LoadGame();

        TweenManager.FadeMenu(mainMenuGroup, 0.75f, false, null);
    }

    //Grid setup and spawning
    IEnumerator StartGameIE(float optionalDelay = 0)
    {
        // Disables the in-game UI while the grid is built; it is re-enabled at the end of the
        // coroutine. The interactable check stops the toggle from flipping an already-disabled
        // group back on.
        if (inGameGroup.interactable)
            ToggleInteraction(inGameGroup);

        activeMenu = ActiveMenu.inGame;
        score = 0;
        lastStageIncrease = 0;
        currentStage = 1;
        currentScoreLabel.text = "0";

        if (gameMode == GameMode.primary)
        {
            bestScoreLabel.text = primaryHighScore.ToString();
        }
        else if (gameMode == GameMode.secondary)
        {
            bestScoreLabel.text = secondaryHighScore.ToString();
        }

        gameStarted = true;

        // A fresh array each game. OnGameOverComplete has already returned the previous game's
        // blocks to the pool.
        blocks = new Block[gridSize, gridSize];

        // Integer division centres odd-sized grids. With gridSize 7 and a pitch of 2, cell 0 sits
        // 6 units left of the manager and 5.5 units below it, so the grid is 0.5 higher than the
        // x-axis symmetry would give.
        gridGenerationStart = new Vector3(transform.position.x - (gridSize / 2) * (additionalBlockSpacing + blockSize)
                                         , transform.position.y - ((gridSize / 2) * (additionalBlockSpacing + blockSize) - 0.5f)
                                         , 0);

        // StartGameFade passes 0.5, matching its menu fade, so the tiles appear only after the
        // fade ends.
        if (optionalDelay > 0)
            yield return new WaitForSeconds(optionalDelay);

        //Spawn Background Blocks:
        for (int x = 0; x < gridSize; x++)
        {
            for (int y = 0; y < gridSize; y++)
            {
                // Builds every cell column by column, waiting 0.025 s after each. 49 cells take
                // about 1.2 s.
                Block block = PoolManager.GetBackgroundBlock();
                block.blockColour = colourManager.backgroundBlockColour;

                block.transform.localPosition = GridTo2DPos(x, y, additionalBlockSpacing);
                block.transform.localScale = new Vector3(blockSize, blockSize, 1);

                block.isBackgroundBlock = true;

                // The four corners are marked redundant. The spawn and move loops only use indices
                // 1 to gridSize - 2 along an edge, so no foreground block can reach them.
                if (x == 0 && y == 0)
                {
                    block.isRedundant = true;
                }
                else if (x == 0 && y == gridSize - 1)
                {
                    block.isRedundant = true;
                }
                else if (x == gridSize - 1 && y == 0)
                {
                    block.isRedundant = true;
                }
                else if (x == gridSize - 1 && y == gridSize - 1)
                {
                    block.isRedundant = true;
                }

                // Ring cells, corners included, are hidden. Only interior tiles stay visible and
                // get the scale-in tween.
                if (x == 0 || x == gridSize - 1)
                {
                    block.isOnEdge = true;
                }
                if (y == 0 || y == gridSize - 1)
                {
                    block.isOnEdge = true;
                }

                if (block.isOnEdge)
                    block.gameObject.SetActive(false);

                // Hidden tiles are kept too, so OnGameOverComplete returns every background block
                // to the pool in one list.
                backgroundBlocks.Add(block);

                if (block.isRedundant)
                {
                    block.gameObject.SetActive(false);
                }
                if (!block.isRedundant && !block.isOnEdge)
                {
                    TweenManager.scaleBlock(block, 0.1f);
                }
                // Captures one world position per edge, only while the slot is still zero, so
                // later games keep the first values. Top comes from (0, gridSize - 1), bottom and
                // left from (0, 0), and right from (gridSize - 1, 0). Only the y of top and bottom
                // and the x of left and right are used below.
                if (y == gridSize - 1 && gridEdgePositions[0] == Vector2.zero)
                {
                    gridEdgePositions[0] = block.transform.position;
                }

                if (y == 0 && gridEdgePositions[1] == Vector2.zero)
                {
                    gridEdgePositions[1] = block.transform.position;
                }

                if (x == 0 && gridEdgePositions[2] == Vector2.zero)
                {
                    gridEdgePositions[2] = block.transform.position;
                }

                if (x == gridSize - 1 && gridEdgePositions[3] == Vector2.zero)
                {
                    gridEdgePositions[3] = block.transform.position;
                }


                yield return new WaitForSeconds(0.025f);
            }
        }

        // Each mask is centred on world 0 along its edge and pushed 0.25 units outward from the
        // captured edge line.
        for (int x = 0; x < gridEdgeMasks.Length; x++)
        {
            var targetPosition = gridEdgePositions[x];

            if (x == 0||x==1)
            {
                targetPosition.x = 0;
            }
            else if (x == 2||x == 3)
            {
                targetPosition.y = 0;
            }

            if (x == 0)
            {
                targetPosition.y += 0.25f;
            }
            if (x == 1)
            {
                targetPosition.y -= 0.25f;
            }
            if (x == 2)
            {
                targetPosition.x -= 0.25f;
            }
            if (x == 3)
            {
                targetPosition.x += 0.25f;
            }

            gridEdgeMasks[x].position = targetPosition;

            gridEdgeMasks[x].gameObject.SetActive(true);
        }



        // Seeds all four edges before input is enabled.
        SpawnEdgeBlocks(FromDirection.top);
        SpawnEdgeBlocks(FromDirection.bottom);
        SpawnEdgeBlocks(FromDirection.left);
        SpawnEdgeBlocks(FromDirection.right);

        InputController.processInput = true;

        if (!inGameGroup.interactable)
            ToggleInteraction(inGameGroup);
    }

    /// <summary>
    /// The direction argument is ignored; a restart always fades out the game-over menu.
    /// </summary>
    void RestartGame(FromDirection fromDirection)
    {
        StartGameFade(gameOverGroup);
    }

    /// <summary>
    /// Tops up one edge to edgeSpawns blocks. It counts the occupied non-corner slots, subtracts
    /// them from the target, and fills random empty slots. Example with gridSize 7 and edgeSpawns
    /// 3: slots run 1 to 5. If 2 and 4 are occupied, one block spawns in a slot drawn from {1, 3,
    /// 5}.
    /// </summary>
    void SpawnEdgeBlocks(FromDirection edge)
    {

        List<int> edgeSlots = new List<int>();

        int numberOfBlocksToSpawn = edgeSpawns;

        if (edge == FromDirection.top)
        {
            //TopLeft to TopRight
            for (int x = 1; x < gridSize - 1; x++)
            {
                if (blocks[x, gridSize - 1])
                {
                    numberOfBlocksToSpawn--;
                }
                else
                {
                    edgeSlots.Add(x);
                }
            }
        }

        if (edge == FromDirection.bottom)
        {
            //BottomLeft to BottomRight
            for (int x = 1; x < gridSize - 1; x++)
            {
                if (blocks[x, 0])
                {
                    numberOfBlocksToSpawn--;
                }
                else
                {
                    edgeSlots.Add(x);
                }
            }
        }

        if (edge == FromDirection.left)
        {
            //BottomLeft to TopLeft
            for (int y = 1; y < gridSize - 1; y++)
            {
                if (blocks[0, y])
                {
                    numberOfBlocksToSpawn--;
                }
                else
                {
                    edgeSlots.Add(y);
                }
            }
        }

        if (edge == FromDirection.right)
        {
            //BottomRight to TopRight
            for (int y = 1; y < gridSize - 1; y++)
            {
                if (blocks[gridSize - 1, y])
                {
                    numberOfBlocksToSpawn--;
                }
                else
                {
                    edgeSlots.Add(y);
                }
            }
        }

        // A full edge spawns nothing and starts no tween.
        if (edgeSlots.Count > 0)
        {
            // Slots are drawn without replacement, so no two new blocks share a cell.
            List<int> spawnSlots = GetRandomSelection<int>(edgeSlots, numberOfBlocksToSpawn);
            List<Block> newBlocks = new List<Block>();

            if (edge == FromDirection.top)
            {
                //TopLeft to TopRight
                for (int x = 0; x < numberOfBlocksToSpawn; x++)
                {
                    Block block = CreateBlock(spawnSlots[x], gridSize - 1);
                    newBlocks.Add(block);
                }

            }

            if (edge == FromDirection.bottom)
            {
                //BottomLeft to BottomRight
                for (int x = 0; x < numberOfBlocksToSpawn; x++)
                {
                    Block block = CreateBlock(spawnSlots[x], 0);
                    newBlocks.Add(block);

                }
            }

            if (edge == FromDirection.left)
            {

                //BottomLeft to TopLeft
                for (int x = 0; x < numberOfBlocksToSpawn; x++)
                {
                    Block block = CreateBlock(0, spawnSlots[x]);
                    newBlocks.Add(block);

                }
            }

            if (edge == FromDirection.right)
            {

                //BottomRight to TopRight
                for (int x = 0; x < numberOfBlocksToSpawn; x++)
                {
                    Block block = CreateBlock(gridSize - 1, spawnSlots[x]);
                    newBlocks.Add(block);

                }
            }

            // All blocks new to this edge animate in together.
            TweenManager.ShowEdgeBlocks(newBlocks, 0.3f);
        }
    }

    Block CreateBlock(int x, int y)
    {
        // The block is registered in the blocks array here, so callers only need the returned
        // reference for animation.
        Block block = PoolManager.GetBlock();
        // Ring cells get 0.3 of extra outward offset beyond spawnGap, so new blocks sit just
        // outside the visible grid.
        block.transform.localPosition = GridTo2DPos(x, y, 0.3f);
        block.transform.localScale = Vector3.one * blockSize;

        block.gridPosition = new Vector2(x, y);
        // GetStageColourCount may advance the stage as a side effect, so stages only change when
        // blocks spawn.
        colourManager.AssignNewBlockColour(block, GetStageColourCount());

        blocks[x, y] = block;

        return block;
    }

    /// <summary>
    /// Moves every block away from the dragged edge. The interior is processed first, starting with
    /// the blocks nearest their destination, so each block slides into space already settled by the
    /// ones ahead. The ring row or column on the dragged side is processed last, so its blocks
    /// enter behind them.
    /// </summary>
    void MoveBlocks(FromDirection fromDirection)
    {
        List<Block> movingBlocks = new List<Block>();
        Block targetBlock = null;

        switch (fromDirection)
        {
            case FromDirection.top:
                // Blocks travel toward y = 1, so rows are visited from y = 1 upward.
                for (int x = 1; x < gridSize - 1; x++)
                {
                    for (int y = 1; y < gridSize - 1; y++)
                    {
                        if (blocks[x, y])
                        {
                            targetBlock = UpdateBlockPosition(x, y, FromDirection.top);
                            if (targetBlock)
                            {
                                movingBlocks.Add(targetBlock);
                            }
                        }
                    }
                }

                // Top edge blocks step into the interior only after the interior has settled.
                for (int x = 1; x < gridSize - 1; x++)
                {
                    if (blocks[x, gridSize - 1])
                    {
                        targetBlock = UpdateBlockPosition(x, gridSize - 1, FromDirection.top);
                        if (targetBlock)
                        {
                            movingBlocks.Add(targetBlock);
                        }
                    }
                }
                break;

            case FromDirection.bottom:
                // Blocks travel toward y = gridSize - 2, so rows are visited downward from there.
                for (int x = 1; x < gridSize - 1; x++)
                {
                    for (int y = gridSize - 2; y > 0; y--)
                    {
                        if (blocks[x, y])
                        {
                            targetBlock = UpdateBlockPosition(x, y, FromDirection.bottom);
                            if (targetBlock)
                            {
                                movingBlocks.Add(targetBlock);
                            }
                        }
                    }
                }

                for (int x = 1; x < gridSize - 1; x++)
                {
                    if (blocks[x, 0])
                    {
                        targetBlock = UpdateBlockPosition(x, 0, FromDirection.bottom);
                        if (targetBlock)
                        {
                            movingBlocks.Add(targetBlock);
                        }
                    }
                }
                break;

            case FromDirection.left:
                // Blocks travel toward x = gridSize - 2, so columns are visited from there down to
                // 1.
                for (int x = gridSize - 2; x > 0; x--)
                {
                    for (int y = 1; y < gridSize - 1; y++)
                    {
                        if (blocks[x, y])
                        {
                            targetBlock = UpdateBlockPosition(x, y, FromDirection.left);
                            if (targetBlock)
                            {
                                movingBlocks.Add(targetBlock);
                            }
                        }
                    }
                }
                for (int y = 1; y < gridSize - 1; y++)
                {
                    if (blocks[0, y])
                    {
                        targetBlock = UpdateBlockPosition(0, y, FromDirection.left);
                        if (targetBlock)
                        {
                            movingBlocks.Add(targetBlock);
                        }
                    }
                }

                break;

            case FromDirection.right:
                // Blocks travel toward x = 1, so columns are visited upward from 1.
                for (int x = 1; x < gridSize - 1; x++)
                {
                    for (int y = 1; y < gridSize - 1; y++)
                    {
                        if (blocks[x, y])
                        {
                            targetBlock = UpdateBlockPosition(x, y, FromDirection.right);
                            if (targetBlock)
                            {
                                movingBlocks.Add(targetBlock);
                            }
                        }
                    }
                }

                for (int y = 1; y < gridSize - 1; y++)
                {
                    if (blocks[gridSize - 1, y])
                    {
                        targetBlock = UpdateBlockPosition(gridSize - 1, y, FromDirection.right);
                        if (targetBlock)
                        {
                            movingBlocks.Add(targetBlock);
                        }
                    }
                }
                break;
        }

        // If nothing moved, input stays enabled and no match check runs. Otherwise input is
        // blocked until CheckForMatches or OnMatchesComplete turns it back on.
        if (movingBlocks.Count != 0)
        {
            InputController.processInput = false;
            TweenManager.MoveBlocks(movingBlocks, fromDirection, 0.5f);
        }
    }

    Block UpdateBlockPosition(int x, int y, FromDirection fromDirection)
    {
        // The offset points away from the named edge, so a drag from the top moves blocks down (y
        // - 1).
        int horizontalOffset = 0;
        int verticalOffset = 0;

        switch (fromDirection)
        {
            case FromDirection.top:
                horizontalOffset = 0;
                verticalOffset = -1;
                break;

            case FromDirection.bottom:
                horizontalOffset = 0;
                verticalOffset = 1;
                break;

            case FromDirection.left:
                horizontalOffset = 1;
                verticalOffset = 0;
                break;

            case FromDirection.right:
                horizontalOffset = -1;
                verticalOffset = 0;
                break;
        }

        int targetX = x;
        int targetY = y;

        int checkX = targetX + horizontalOffset;
        int checkY = targetY + verticalOffset;

        if (gameMode == GameMode.primary)
        {
            // Primary mode slides a block until the next cell is occupied or lies in the ring.
            // Example, drag from top, gridSize 7: a block at (2,6) with (2,5) and (2,4) empty and
            // (2,3) occupied stops at (2,4). In secondary mode it would stop at (2,5).
            while (checkX > 0 && checkX < gridSize - 1 && checkY < gridSize - 1 && checkY > 0)
            {
                if (blocks[checkX, checkY])
                {
                    break;
                }
                else
                {
                    targetX = checkX;
                    targetY = checkY;
                    checkX += horizontalOffset;
                    checkY += verticalOffset;
                }

            }
        }

        // Secondary mode moves at most one cell per drag.
        if (gameMode == GameMode.secondary)
        {
            if (checkX > 0 && checkX < gridSize - 1 && checkY < gridSize - 1 && checkY > 0 && !blocks[checkX, checkY])
            {
                targetX = checkX;
                targetY = checkY;
                checkX += horizontalOffset;
                checkY += verticalOffset;
            }

        }

        // Returns null when the cell is empty, when the block cannot move, or when the target is
        // occupied. A block is returned only after the array has been updated.
        Block activeBlock = blocks[x, y];

        if (!activeBlock)
        {
            return null;
        }

        if (targetX == x && targetY == y)
        {
            return null;
        }

        if (blocks[targetX, targetY])
        {
            return null;
        }

        // The array is updated before any animation, so later calls within the same MoveBlocks
        // pass see the new layout.
        blocks[x, y] = null;
        blocks[targetX, targetY] = activeBlock;

        activeBlock.gridPosition = new Vector2(targetX, targetY);

        return activeBlock;
    }

    /// <summary>
    /// Scans every interior block and flood-fills its colour group. Groups of 3 or more leave the
    /// array at once, so later scans skip their cells. The score is the square of all blocks
    /// cleared in this pass: groups of 3 and 4 give 7, and 7 * 7 = 49. Each matched block also gets
    /// a "+N" label, where N is its own group's size.
    /// </summary>
    public void CheckForMatches()
    {
        List<Block> block_adjacency_group = new List<Block>();
        List<Block> joinedMatches = new List<Block>();

        List<ScoreLabel> scoreLabels = new List<ScoreLabel>();

        for (int x = 1; x < gridSize - 1; x++)
        {
            for (int y = 1; y < gridSize - 1; y++)
            {
                Block block = blocks[x, y];
                if (block)
                {
                    block_adjacency_group = TestAdjacent(block.blockColour, x, y);

                    if (block_adjacency_group.Count >= 3)
                    {
                        for (int i = 0; i < block_adjacency_group.Count; i++)
                        {
                            // Clearing the cell now keeps later iterations from matching the same
                            // block again.
                            blocks[(int)block_adjacency_group[i].gridPosition.x, (int)block_adjacency_group[i].gridPosition.y] = null;
                            joinedMatches.Add(block_adjacency_group[i]);

                            ScoreLabel tempScore = PoolManager.GetLabel();
                            tempScore.transform.position = block_adjacency_group[i].transform.position;
                            tempScore.transform.localScale = Vector3.zero;
                            tempScore.labelText = "+" + block_adjacency_group.Count.ToString();
                            tempScore.UpdateColour(block_adjacency_group[i].blockColour);

                            scoreLabels.Add(tempScore);
                        }

                        matchCounter++;
                    }
                    // Flags are cleared after every search, so a small group is searched again
                    // from each of its members. That repeats work but does not change the result.
                    ResetBlockCheckStatus();
                }
            }
        }

        // At least 3 means some group matched, because blocks are only added in groups of 3 or
        // more.
        if (joinedMatches.Count >= 3)
        {
            int scoreToAdd = joinedMatches.Count * joinedMatches.Count;

            UpdateScore(scoreToAdd);

            // Selecting the full count returns the blocks in shuffled order.
            TweenManager.RemoveBlocks(GetRandomSelection<Block>(joinedMatches, joinedMatches.Count), 0.3f);

            TweenManager.ScoreLabels(scoreLabels, 1);
            PlayMatchClip();

        }
        else
        {
            // With no match the move is finished, so input is released here. After a match,
            // OnMatchesComplete releases it.
            InputController.processInput = true;
        }
    }

    List<Block> TestAdjacent(Color colour, int x, int y)
    {
        // Recursive flood fill. It stops at ring cells, empty cells, blocks already visited and
        // blocks of another colour. checkedForMatches ensures each block is added only once. Depth
        // is bounded by the interior cell count, 25 for gridSize 7.
        List<Block> adjacentMatches = new List<Block>();

        if (x == 0 || x == gridSize - 1 || y == 0 || y == gridSize - 1)
        {
            return adjacentMatches;
        }

        Block block = blocks[x, y];

        if (!block)
        {
            return adjacentMatches;
        }

        if (block.checkedForMatches == true || block.blockColour != colour)
        {
            return adjacentMatches;
        }

        block.checkedForMatches = true;
        adjacentMatches.Add(block);

        adjacentMatches.AddRange(TestAdjacent(colour, x + 1, y));
        adjacentMatches.AddRange(TestAdjacent(colour, x - 1, y));
        adjacentMatches.AddRange(TestAdjacent(colour, x, y - 1));
        adjacentMatches.AddRange(TestAdjacent(colour, x, y + 1));

        return adjacentMatches;
    }

    //Game Over Funtions:
    public void GameOver(bool backButton = false)
    {
        // A back-button exit skips the ad and leaves high scores unsaved.
        bool showAd = false;

        gameStarted = false;

        List<Block> blocksInPlay = new List<Block>();

        // The final score label is set before the blocks animate away.
        PopulateFinalScore(score);

        // Collects ring blocks as well as interior ones, so every foreground block animates out.
        for (int x = 0; x < gridSize; x++)
        {
            for (int y = 0; y < gridSize; y++)
            {
                Block block = blocks[x, y];
                if (block)
                {
                    blocksInPlay.Add(block);
                }
            }
        }

        if (!backButton)
        {
            showAd = true;
            UpdateHighScore();
        }
        else
        {
            showAd = false;
        }


        // Shuffled order for the exit animation.
        List<Block> outgoingBlocks = GetRandomSelection<Block>(blocksInPlay, blocksInPlay.Count);

        TweenManager.GameOver(outgoingBlocks, backgroundBlocks, gameOverGroup, inGameGroup, showAd, 0.3f);
    }

    bool GameOverCheck()
    {
        // Only interior cells count; waiting edge blocks do not. It runs after CheckForMatches has
        // cleared matches, so a full board that still has a match is not game over.
        for (int x = 1; x < gridSize - 1; x++)
        {
            for (int y = 1; y < gridSize - 1; y++)
            {
                if (!blocks[x, y])
                {
                    return false;
                }
            }
        }

        return true;
    }

    //Helper Functions:
    List<T> GetRandomSelection<T>(List<T> toSelectFrom, int selectionSize)
    {
        // Works on a copy so the caller's list is untouched. Each pick removes the chosen item, so
        // results never repeat. Passing Count returns the whole list shuffled.
        List<T> tempOptions = new List<T>(toSelectFrom);
        List<T> randomOptions = new List<T>();

        for (int i = 0; i < selectionSize; i++)
        {
            int randomIndex = UnityEngine.Random.Range(0, tempOptions.Count);
            randomOptions.Add(tempOptions[randomIndex]);
            tempOptions.RemoveAt(randomIndex);
        }
        return randomOptions;
    }

    int GetStageColourCount()
    {
        Debug.Log(lastStageIncrease + (stageIncreaseStep * currentStage));

        // With stageIncreaseStep 200, stage 1 ends once score exceeds 200. At a score of 210,
        // lastStageIncrease becomes 210 and the next threshold is 210 + 400 = 610. At most one
        // stage is gained per call.
        if (score > lastStageIncrease + (stageIncreaseStep * currentStage))
        {
            lastStageIncrease = score;
            currentStage++;
        }

        // The colour count is stage + 2 capped at 6: stage 1 gives 3, stage 2 gives 4, stage 3
        // gives 5, and later stages give 6.
        if (currentStage + 2 > 5)
            return 6;

        return currentStage + 2;
    }

    public Vector3 GridTo2DPos(int x, int y, float additionalOffset)
    {
        // The cell pitch is blockSize + additionalBlockSpacing. Ring cells are then pushed outward
        // by spawnGap + additionalOffset, and corners shift on both axes. With defaults,
        // foreground blocks on x = 0 sit 0.6 further left than the plain grid position.
        Vector3 position = gridGenerationStart + new Vector3((additionalBlockSpacing + blockSize) * x, (additionalBlockSpacing + blockSize) * y, 0);

        if (x == 0)
        {
            position.x -= spawnGap + additionalOffset;
        }
        else if (x == gridSize - 1)
        {
            position.x += spawnGap + additionalOffset;
        }

        if (y == 0)
        {
            position.y -= spawnGap + additionalOffset;
        }
        else if (y == gridSize - 1)
        {
            position.y += spawnGap + additionalOffset;
        }

        return position;
    }

    void ResetBlockCheckStatus()
    {
        // Only interior blocks are reset, because TestAdjacent never flags ring blocks.
        for (int x = 1; x < gridSize - 1; x++)
        {
            for (int y = 1; y < gridSize - 1; y++)
            {
                Block block = blocks[x, y];
                if (block)
                {
                    block.checkedForMatches = false;
                }
            }
        }
    }

    void UpdateScore(int scoreToAdd)
    {
        score += scoreToAdd;
        currentScoreLabel.text = score.ToString();
    }

    void UpdateHighScore()
    {
        // Only the current mode's record can change. The file is saved whether or not a record was
        // beaten.
        if (gameMode == GameMode.primary)
        {
            if (score > primaryHighScore)
            {
                primaryHighScore = score;
            }
        }
        else if (gameMode == GameMode.secondary)
        {
            if (score > secondaryHighScore)
            {
                secondaryHighScore = score;
            }
        }

        SaveGame();
    }

    public void SaveGame()
    {
        // SaveGame and LoadGame build the path the same way, so they always use the same file.
        string path = Application.persistentDataPath + "/" + SaveGameName + "." + SaveGameExtension;
        FileStream file;

        if (File.Exists(path))
            file = File.OpenWrite(path);
        else
            file = File.Create(path);

        // Stores both modes' scores and the palette currently selected in ColourManager.
        GameData data = new GameData(primaryHighScore, secondaryHighScore, colourManager.selectedColourPalette.paletteIndex);

        BinaryFormatter formatter = new BinaryFormatter();

        formatter.Serialize(file, data);
        file.Close();
    }

    public void LoadGame()
    {
        string path = Application.persistentDataPath + "/" + SaveGameName + "." + SaveGameExtension;
        FileStream file;

        // With no save file, the high scores stay at zero and the palette keeps its default.
        if (File.Exists(path))
            file = File.OpenRead(path);
        else
        {
            Debug.LogError("File not found");
            return;
        }

        BinaryFormatter formatter = new BinaryFormatter();
        // The binder rejects any type other than GameData in the stream.
        formatter.Binder = new GameDataBinder();
        GameData data;
        try
        {
            data = (GameData)formatter.Deserialize(file);
        }
        catch (SerializationException e)
        {
            Debug.LogError(e.Message);
            return;
        }
        finally
        {
            // The stream is closed on every path, including the failed-deserialization return.
            file.Close();
        }

        primaryHighScore = data.primary_HighScore;
        secondaryHighScore = data.secondary_HighScore;


        GetComponent<ColourManager>().RestoreColourPalette(data.colourPaletteIndex);

        Debug.Log(data.primary_HighScore);
        Debug.Log(data.secondary_HighScore);
        Debug.Log(data.colourPaletteIndex);

        // Offline purchases are enabled only after a successful load; both early returns skip this
        // line.
        GetComponent<IAPManager>().EnableOfflinePurchases();



    }

    //Animation events
    public void OnBlockMoveComplete(FromDirection fromDirection)
    {
        // Matches are resolved first so that cells freed by a clear count before the full-board
        // test.
        CheckForMatches();

        if (!GameOverCheck())
        {
            // Only the edge the drag came from gets new blocks.
            SpawnEdgeBlocks(fromDirection);
        }
        else
        {
            GameOver();
        }
    }

    public void OnMatchesComplete(List<Block> usedBlocks)
    {
        // The flag is cleared before pooling so a reused block starts clean.
        for (int i = 0; i < usedBlocks.Count; i++)
        {
            usedBlocks[i].hasBeenChecked = false;
        }

        PoolManager.RegisterBlocksToPool(usedBlocks);
        InputController.processInput = true;
    }

    public void OnGameOverComplete()
    {
        List<Block> usedBlocks = new List<Block>();

        // Collects and clears every cell, ring included, so the next game starts from an empty
        // array.
        for (int x = 0; x < gridSize; x++)
        {
            for (int y = 0; y < gridSize; y++)
            {
                Block block = blocks[x, y];
                if (block)
                {
                    usedBlocks.Add(block);
                }
                blocks[x, y] = null;
            }
        }

        PoolManager.RegisterBackgroundBlocksToPool(backgroundBlocks);
        backgroundBlocks.Clear();
        PoolManager.RegisterBlocksToPool(usedBlocks);

        // Back-button exits go to the main menu; finished games show the game-over screen.
        if (backButtonPressed)
        {
            backButtonPressed = false;
            Menu_ReturnToMainMenu(inGameGroup);
        }
        else
        {
            ChangeActiveMenu(gameOverGroup, inGameGroup);
        }
    }

    public void OnScoreDisplayComplete(List<ScoreLabel> usedLabels)
    {
        PoolManager.RegisterLabelsToPool(usedLabels);
    }

    public void ShowAd()
    {
        ads.ShowNormalAd();
    }

    //Button functions:
    public void StartGameFade(CanvasGroup activeCanvasGroup)
    {
        // Fades out whichever menu started the game; other groups are passed straight to
        // ChangeActiveMenu.
        if (activeCanvasGroup == mainMenuGroup)
        {
            TweenManager.FadeMenu(mainMenuGroup, 0.5f, false, inGameGroup);
        }
        else if (activeCanvasGroup == gameOverGroup)
        {
            TweenManager.FadeMenu(gameOverGroup, 0.5f, false, inGameGroup);
        }

        ChangeActiveMenu(inGameGroup, activeCanvasGroup);

        // The 0.5 s delay matches the fade duration above.
        StartCoroutine(StartGameIE(0.5f));
    }

    public void Menu_PaletteSelection()
    {
        // Acts as a toggle. When the palette menu is already active, interaction goes back to the
        // main menu or in-game group recorded in lastReturnableGroup. Otherwise that group gives
        // up interaction to the palette menu.
        if (activeMenu == ActiveMenu.paletteSelection)
        {
            if (lastReturnableGroup == inGameGroup)
            {
                ChangeActiveMenu(inGameGroup, paletteSelection);
            }
            else
            {
                ChangeActiveMenu(mainMenuGroup, paletteSelection);
            }
        }
        else
        {
            ChangeActiveMenu(paletteSelection, lastReturnableGroup);
        }

        TweenManager.FadeMenu(paletteSelection, 0.5f, true, lastReturnableGroup);
    }

    public void Menu_ReturnToMainMenu(CanvasGroup callingGroup)
    {
        TweenManager.FadeMenu(mainMenuGroup, 0.5f, true, callingGroup);

        ChangeActiveMenu(mainMenuGroup, callingGroup);
    }

    public void ChangeActiveMenu(CanvasGroup newMenu, CanvasGroup currentMenu, bool bypassInterationChange = false)
    {
        // Only the main menu and in-game group are recorded, so overlays never replace the group
        // they must return to.
        if (newMenu == mainMenuGroup)
            lastReturnableGroup = mainMenuGroup;
        if (newMenu == inGameGroup)
            lastReturnableGroup = inGameGroup;

        // Toggles both groups, so the new menu must start non-interactive and the current one
        // interactive. Otherwise the pair ends up in the wrong state.
        if (!bypassInterationChange)
        {
            ToggleInteraction(newMenu);
            ToggleInteraction(currentMenu);
        }
    }

    void ToggleInteraction(CanvasGroup group)
    {
        // interactable and blocksRaycasts are flipped together so a disabled group also stops
        // catching clicks.
        if (group.interactable)
        {
            group.interactable = false;
            group.blocksRaycasts = false;
        }
        else
        {
            group.interactable = true;
            group.blocksRaycasts = true;
        }
    }

    private void PopulateFinalScore(int score)
    {
        finalScoreLabel.text = score.ToString();
    }

    public void Menu_ADMenu()
    {
        // Same toggle as Menu_PaletteSelection, applied to the ad menu.
        if (activeMenu == ActiveMenu.ads)
        {
            if (lastReturnableGroup == inGameGroup)
            {
                ChangeActiveMenu(inGameGroup, adGroup);
            }
            else
            {
                ChangeActiveMenu(mainMenuGroup, adGroup);
            }
        }
        else
        {
            ChangeActiveMenu(adGroup, lastReturnableGroup);
        }

        TweenManager.FadeMenu(adGroup, 0.5f, true, lastReturnableGroup);
    }

}
