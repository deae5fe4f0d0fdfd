/*
 * Turns a finished drag into one of four swipe directions and tells the GameManager, found at
 * start, which side of the grid blocks come from. The static processInput flag pauses this for
 * every instance at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour, IEndDragHandler, IDragHandler
{
    private GameManager gameManager;
    public static bool processInput = true;
    private enum DragDirection { Up, Down, Right, Left };

    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    /// <summary>
    /// Left empty, but implementing IDragHandler is what makes the EventSystem treat this object as
    /// a drag target, so OnEndDrag gets called.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {

        Vector3 dragVector = (eventData.position - eventData.pressPosition).normalized;

        if (processInput)
        {
            ProcessDrag(GetDragDirection(dragVector));
        }
    }

    private DragDirection GetDragDirection(Vector3 dragVector)
    {
        // positive X is right
        // positive Y is up
        float positiveX = Mathf.Abs(dragVector.x);
        float positiveY = Mathf.Abs(dragVector.y);
        DragDirection draggedDir;
        // Ties go vertical, and a zero-length drag reads as Down; for example (0.6, -0.8) has the
        // larger Y magnitude, so it is Down.
        if (positiveX > positiveY)
        {
            // Horizontal
            draggedDir = (dragVector.x > 0) ? DragDirection.Right : DragDirection.Left;
        }
        else
        {
            // Vertical
            draggedDir = (dragVector.y > 0) ? DragDirection.Up : DragDirection.Down;
        }
        return draggedDir;
    }

    void ProcessDrag (DragDirection direction)
    {
        // Blocks enter from the side opposite the swipe: a swipe down feeds them in from the top.
        switch (direction)
        {
            case DragDirection.Down:
                gameManager.ProcessDrag(FromDirection.top);
                break;

            case DragDirection.Up:
                gameManager.ProcessDrag(FromDirection.bottom);
                break;

            case DragDirection.Right:
                gameManager.ProcessDrag(FromDirection.left);
                break;

            case DragDirection.Left:
                gameManager.ProcessDrag(FromDirection.right);
                break;

            default:
                break;
        }

    }
}
