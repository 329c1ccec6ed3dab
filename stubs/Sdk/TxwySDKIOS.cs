// Stand-in for the TXWY iOS platform SDK.
public static class TxwySDKIOS
{
    public static string GetUid()
    {
        return string.Empty;
    }

    public static string GetSid()
    {
        return string.Empty;
    }

    public static string GetUname()
    {
        return string.Empty;
    }

    public static void OnBtnLoginClick()
    {
    }

    public static void OnBtnFeedClick(string title, string link, string picture, string message)
    {
    }

    public static void Pay(string serverId, string info, int level)
    {
    }

    public static void showCenterView(string serverId, string roleName, string gameVersion)
    {
    }
}
