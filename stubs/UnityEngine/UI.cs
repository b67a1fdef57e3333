// Stand-in for the Unity engine: text and canvas types (UnityEngine) and the uGUI components
// (UnityEngine.UI). Nothing is laid out or drawn; text, sprites, colours and font settings are stored.
namespace UnityEngine
{
    public class Font : Object { }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
        MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8
    }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

    public class Canvas : Behaviour { }

    public class GUIText : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        // As in Unity, null is stored as the empty string.
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
    }
}
