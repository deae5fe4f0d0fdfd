// Stand-ins for Unity's UI (UnityEngine.UI), its event system (UnityEngine.EventSystems) and
// TextMeshPro (TMPro): the components hold their colour and text; nothing is drawn.

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";

        public void SetText(string value)
        {
            text = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
