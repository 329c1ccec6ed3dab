// Stand-in for the 91 iOS platform SDK.
public static class SdkConector_91ios
{
    public static void NdLogin()
    {
    }

    public static void NdLoginEx()
    {
    }

    public static void NdShowToolBar(int place)
    {
    }

    public static void NdUniPayAsyn(string cooOrderSerial, string productId, string productName, float price, int count, string serverId)
    {
    }

    public static void OpenForum()
    {
    }

    public static string loginUin()
    {
        return string.Empty;
    }

    public static string nickName()
    {
        return string.Empty;
    }

    public static string sessionId()
    {
        return string.Empty;
    }
}
