/*
 * Static DOTween helpers that animate blocks, score labels, menus and colour palettes, and report
 * back to the GameManager in the static field when moves, matches, score displays and game over
 * finish. activeGameManager must be set before any helper that converts grid positions or calls
 * back. Tween groups append the first tween and join the rest, so all run together and a callback
 * appended after them fires once the longest is done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class TweenManager : MonoBehaviour
{
    //reference for game manager object
    private static GameManager gameManager;

    public static GameManager activeGameManager { get { return gameManager; } set { gameManager = value; } }

    public static void ShowEdgeBlocks(List<Block> blocks, float time)
    {
        Sequence sequence = DOTween.Sequence();

        for (int i = 0; i < blocks.Count; i++)
        {
            if(i == 0)
            {
                // Grid coordinates are truncated to int before GridTo2DPos turns them into a world
                // position.
                sequence.Append(blocks[i].transform.DOMove(gameManager.GridTo2DPos((int)blocks[i].gridPosition.x, (int)blocks[i].gridPosition.y, 0), time));
            }
            else
            {
                sequence.Join(blocks[i].transform.DOMove(gameManager.GridTo2DPos((int)blocks[i].gridPosition.x, (int)blocks[i].gridPosition.y, 0), time));
            }          
        }

        sequence.Play();
    }

    public static void scaleBlock (Block block, float time = 0.1f)
    {
        // From() runs the tween from zero up to the current scale, so the block pops in.
        block.transform.DOScale(Vector2.zero, time).From().SetEase(Ease.OutCirc);
    }

    public static void MoveBlocks (List<Block> blocks, FromDirection fromDirection, float timeToMove = 0.5f)
    {
        // An empty list returns at once, and OnBlockMoveComplete is not called for it.
        if(blocks.Count == 0)
        {
            return;
        }

        Sequence sequence = DOTween.Sequence();

        for (int i = 0; i < blocks.Count; i++)
        {
            if(i == 0)
            {
               sequence.Append(blocks[i].transform.DOMove(gameManager.GridTo2DPos((int)blocks[i].gridPosition.x, (int)blocks[i].gridPosition.y, 0), timeToMove).SetEase(Ease.OutCirc));
            }
            else
            {
                sequence.Join(blocks[i].transform.DOMove(gameManager.GridTo2DPos((int)blocks[i].gridPosition.x, (int)blocks[i].gridPosition.y, 0), timeToMove).SetEase(Ease.OutCirc));
            }
        }

        // Runs after every move has finished, telling the GameManager which side the blocks came
        // from.
        sequence.AppendCallback(() => 
        {
            gameManager.OnBlockMoveComplete(fromDirection);
        });

        sequence.Play();
    }

    public static void RemoveBlocks (List<Block> matches, float scaleTime = 0.3f)
    {
        for (int i = 0; i < matches.Count; i++)
        {

            if (i == 0)
            {
                matches[i].transform.DOScale(Vector3.zero, scaleTime).SetEase(Ease.OutCirc);

            }
            else if (i != matches.Count - 1)
            {
                // Delays grow by a quarter of scaleTime per block: with 0.3, blocks start at 0,
                // 0.075, 0.15 seconds and so on.
                matches[i].transform.DOScale(Vector3.zero, scaleTime).SetEase(Ease.OutCirc).SetDelay(i * (scaleTime / 4f));

            }
            else if (i == matches.Count - 1)
            {
                // The last block has the largest delay and the same duration, so it finishes last
                // and is the one that reports the matches complete.
                matches[i].transform.DOScale(Vector3.zero, scaleTime).SetEase(Ease.OutCirc).SetDelay(i * (scaleTime / 4f)).OnComplete(() =>
                {
                    gameManager.OnMatchesComplete(matches);
                });
            }

        }
    }

    public static void ScoreLabels (List<ScoreLabel> labels, float time = 1f)
    {


        // Reads labels[0], so the list must not be empty; every label fades to this one colour
        // with alpha zero.
        Color alphaOne = labels[0].initialColour;
        alphaOne.a = 0f;

        Sequence scaleSequence = DOTween.Sequence();
        Sequence fadeSequence = DOTween.Sequence();

        for (int i = 0; i < labels.Count; i++)
        {
            if (i == 0)
            {
                // With time = 1, labels scale from 0.1 to 1.1 seconds and fade from 0.9 to 1.3
                // seconds.
                scaleSequence.AppendInterval(time * 0.1f);
                scaleSequence.Append(labels[i].transform.DOScale(Vector3.one, time).SetEase(Ease.OutCirc));

                fadeSequence.AppendInterval(time * 0.9f);
                fadeSequence.Append(labels[i].textMesh.DOColor(alphaOne, time * 0.4f));
            }
            else
            {
                scaleSequence.Join(labels[i].transform.DOScale(Vector3.one, time).SetEase(Ease.OutCirc));
                fadeSequence.Join(labels[i].textMesh.DOColor(alphaOne, time * 0.4f));
            }
        }

        // The fade ends at 1.3 × time, after the scale ends at 1.1 × time, so this callback comes
        // once both are done.
        fadeSequence.AppendCallback(() =>
        {
            gameManager.OnScoreDisplayComplete(labels);
        });

        scaleSequence.Play();
        fadeSequence.Play();

    }



    public static void GameOver(List<Block> blocks, List<Block> backgroundBlocks, CanvasGroup gameOverGroup, CanvasGroup ingameGroup, bool showGameOverMenu, float time)
    {
        Sequence sequence = DOTween.Sequence();


        if (blocks.Count > 0)
        {
            for (int i = 0; i < blocks.Count; i++)
            {
                if (i == 0)
                {
                    sequence.Append(blocks[i].transform.DOScale(Vector3.zero, time).SetEase(Ease.OutCirc));
                }
                else
                {
                    // Joined tweens with a 0.02 second delay start just after the first block;
                    // otherwise all shrink together.
                    sequence.Join(blocks[i].transform.DOScale(Vector3.zero, time).SetEase(Ease.OutCirc).SetDelay(0.02f));
                }
            }
        }

        // With an empty blocks list the sequence holds only this callback, so the background hides
        // straight away.
        sequence.AppendCallback(() => 
        {
            HideGridBackground(backgroundBlocks, gameOverGroup, 0.3f, showGameOverMenu);
            FadeCanvasGroup(ingameGroup, time, false);
        });

    }

    static void HideGridBackground(List<Block> backgroundBlocks, CanvasGroup gameOverGroup, float time = 0.3f, bool showGameOverMenu = false)
    {
        // Uses the first background block's colour with alpha zero, so the list must not be empty
        // and every block fades to that colour.
        Color colour = backgroundBlocks[0].getRenderer.color;
        colour.a = 0f;

        Sequence sequence = DOTween.Sequence();

        for (int i = 0; i < backgroundBlocks.Count; i++)
        {
            if(i == 0)
            {
                sequence.Append(backgroundBlocks[i].getRenderer.DOColor(colour, time));
            }
            else
            {
                sequence.Join(backgroundBlocks[i].getRenderer.DOColor(colour, time));
            }
        }

        // Edge masks are hidden at once, before the fade has run.
        for (int i = 0; i < activeGameManager.gridEdgeMasks.Length; i++)
        {
            activeGameManager.gridEdgeMasks[i].gameObject.SetActive(false);
        }

        sequence.AppendCallback(() => {

            // OnGameOverComplete always runs here; the game over menu and ad follow only when
            // showGameOverMenu is true.
            activeGameManager.OnGameOverComplete();

            if (showGameOverMenu)
            {
                FadeMenu(gameOverGroup, time);
                activeGameManager.ShowAd();
            }
         
        });
    }

    public static void FadeMenu (CanvasGroup groupToFade, float time = 0.5f, bool hideOnComplete = false, CanvasGroup activeMenu = null)
    {
        RectTransform groupRect = groupToFade.GetComponent<RectTransform>();
        Vector3 start = groupRect.anchoredPosition;

        // Toggles on the current alpha: below 0.1 the group fades in and slides from anchored Y
        // -50 to its position; above 0.1 it fades out and slides down. An alpha of exactly 0.1
        // matches neither branch.
        if(groupToFade.alpha < 0.1)
        {
            //if null-> wont execute anything
            if(activeMenu)
            {
                activeMenu.DOFade(0f, time);
            }

            groupToFade.DOFade(1f, time);
            groupRect.DOAnchorPosY(-50f, time).From();
        }
        
        if(groupToFade.alpha > 0.1)
        {
            groupToFade.DOFade(0f, time);
            // After sliding out, the anchored position is put back so the next fade in starts from
            // the same place.
            groupRect.DOAnchorPosY(-50f, time).OnComplete(() => { ResetGroupPosition(groupRect, start); });

            //if null-> wont execute anything
            if (activeMenu)
            {
                activeMenu.DOFade(1f, time);
            }
        }


    }

    static void ResetGroupPosition (RectTransform group, Vector3 position)
    {
        group.anchoredPosition = position;
    }

    public static void FadeCanvasGroup(CanvasGroup group, float time = 0.3f, bool disableInteraction = false)
    {
        float fadeValue;

        // Toggles: a group above 0.1 alpha fades to 0.001, anything else fades to 1.
        if(group.alpha > 0.1)
        {
            fadeValue = 0.001f;
        }
        else
        {
            fadeValue = 1f;
        }

        group.DOFade(fadeValue, time);

        // Raycasts and interaction switch off at once, not after the fade; nothing here turns them
        // back on.
        if (disableInteraction)
        {
            group.blocksRaycasts = false;
            group.interactable = false;
        }

    }

    public static void ChangeColourPalette (SpriteRenderer background, TextMeshProUGUI[] uiFontArray, Text[] uguiTextArray, Block[] backgroundBlocks, Block[] activeBlocks, SpriteRenderer[] gridEdgeMasks, Image[] buttons, Image[] colouredMenuImages, Image[] basicMenuImages,  ColourPalette palette, float time)
    {
        // Every array must be non-null; empty arrays are simply skipped by their loops.
        background.DOColor(palette.backgroundColour, time);

        if (uiFontArray.Length > 0)
        {
            for (int i = 0; i < uiFontArray.Length; i++)
            {
                uiFontArray[i].DOColor(palette.fontColour, time);
            }
        }

        if (uguiTextArray.Length > 0)
        {
            for (int i = 0; i < uguiTextArray.Length; i++)
            {
                uguiTextArray[i].DOColor(palette.fontColour, time);
            }
        }


        if (backgroundBlocks.Length > 0)
        {
            for (int i = 0; i < backgroundBlocks.Length; i++)
            {
                SpriteRenderer rend = backgroundBlocks[i].getRenderer;

                rend.DOColor(palette.backgroundBlockColour, time);
            }
        }

        for (int i = 0; i < activeBlocks.Length; i++)
        {
            // blockColourIndex must be a valid index into the palette's activeBlockColours.
            Color newColour = palette.activeBlockColours[activeBlocks[i].blockColourIndex];

            activeBlocks[i].getRenderer.DOColor(newColour, time);
        }

        for (int i = 0; i < gridEdgeMasks.Length; i++)
        {
            gridEdgeMasks[i].DOColor(palette.backgroundColour, time);
        }

        for (int i = 0; i < colouredMenuImages.Length; i++)
        {
            int paletteIndex = 0;

            // Indexes wrap once at 5: images 0 to 4 and 5 to 9 both use colours 0 to 4, so image 7
            // gets colour 2.
            if(i < 5)
            {
                paletteIndex = i;
            }
            else
            {
                paletteIndex = i - 5;
            }

            colouredMenuImages[i].DOColor(palette.activeBlockColours[paletteIndex], time);
        }

        for (int i = 0; i < basicMenuImages.Length; i++)
        {
            basicMenuImages[i].DOColor(palette.fontColour, time);
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            int paletteIndex = 0;

            if (i < 5)
            {
                paletteIndex = i;
            }
            else
            {
                paletteIndex = i - 5;
            }

            // Each button also retints the coloured menu image at its index, so colouredMenuImages
            // needs at least as many entries as buttons.
            colouredMenuImages[i].DOColor(palette.activeBlockColours[paletteIndex], time);
            buttons[i].DOColor(palette.activeBlockColours[paletteIndex], time);
        }
    }

}

/// <summary>
/// The side of the grid blocks come from; InputController picks the side opposite the swipe.
/// </summary>
public enum FromDirection { top, right, bottom, left}
public enum GameMode { primary, secondary}
public enum ActiveMenu { main, inGame, paletteSelection, gameOver, ads}
