// Stand-in for the UC platform SDK.
public static class UCGameSdk
{
    public static void initSDK(bool debugMode, int logLevel, int cpid, int gameid, int serverid, string servername, bool enablePayHistory, bool enableLogout)
    {
    }

    public static void login(bool enableGuest, string account)
    {
    }

    public static void pay(bool allowContinuousPay, float amount, int serverId, string roleId, string roleName, string grade, string customInfo, string notifyUrl)
    {
    }

    public static void exitSDK()
    {
    }
}
