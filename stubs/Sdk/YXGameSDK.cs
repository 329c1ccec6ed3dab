// Stand-in for the YX game platform SDK.
public class YXGameSDK : PlatformSdk<YXGameSDK>
{
    public static string loginUserName = string.Empty;
}
