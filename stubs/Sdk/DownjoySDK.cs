// Stand-in for the Downjoy platform SDK.
public class DownjoySDK : PlatformSdk<DownjoySDK>
{
    public static string loginMid = string.Empty;
    public static string loginToken = string.Empty;
}
