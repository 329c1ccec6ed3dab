// Stand-in for UnityEngine.GUILayout (Unity engine): immediate-mode GUI with no pointer, so no button is ever pressed.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static bool Button(string text)
        {
            return false;
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }
    }
}
