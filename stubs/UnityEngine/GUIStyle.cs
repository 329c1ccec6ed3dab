// Stand-in for UnityEngine.GUIStyle (Unity engine).
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic,
    }

    public class GUIStyle
    {
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; }
    }
}
