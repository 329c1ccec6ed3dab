// Stand-in for the UC platform SDK's settings.
public static class UCConfig
{
    public static bool debugMode;
    public static int logLevel;
    public static int cpid;
    public static int gameid;
    public static int serverid;
    public static string servername = string.Empty;
    public static bool enablePayHistory;
    public static bool enableLogout;
}
