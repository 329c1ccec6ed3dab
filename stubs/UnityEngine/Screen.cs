// Stand-in for UnityEngine.Screen (Unity engine): a 960x640 window.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 960;
        public static int height => 640;
    }
}
