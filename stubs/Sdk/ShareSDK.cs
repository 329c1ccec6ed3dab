// Stand-in for ShareSDK (social sharing); nothing is shared.
using System.Collections;

namespace cn.sharesdk.unity3d
{
    public delegate void ShareResultEvent(int ret);

    public enum MenuArrowDirection
    {
        Up,
    }

    public static class ShareSDK
    {
        public static void showShareMenu(int[] platforms, Hashtable content, int x, int y, MenuArrowDirection direction, ShareResultEvent callback)
        {
            // The callback runs at once with -1, before this returns, whereas ShareSDK reports
            // only after its share menu has been used.
            callback(-1);
        }
    }
}
