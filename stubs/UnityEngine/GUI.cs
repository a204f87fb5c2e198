// Stand-in for the Unity engine: immediate-mode GUI (measures plainly; draws nothing).
namespace UnityEngine
{

    public partial class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public partial class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            // This copies only the normal state's text colour and background plus the font size,
            // unlike Unity's copy constructor, which copies every property of the style.
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            fontSize = other.fontSize;
        }
        // One line per text line, at the font size (13 when unset).
        public float CalcHeight(GUIContent content, float width)
            => ((content?.text ?? "").Split('\n').Length) * (fontSize > 0 ? fontSize : 13) * 1.2f;
    }

    public partial class GUIContent
    {
        public string text;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    public sealed partial class GUISkin : ScriptableObject
    {
        public GUIStyle label = new GUIStyle();
    }

    public partial class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }
}
