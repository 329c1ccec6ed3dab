// Stand-in for the Youku platform SDK.
public class YoukuSDK : PlatformSdk<YoukuSDK>
{
    public static string loginToken = string.Empty;
    public static string loginUerId = string.Empty;
    public static string loginUerName = string.Empty;

    public void SendServerId(string serverId)
    {
    }
}
