// Stand-in for the Baidu Duoku platform SDK.
public class BaiduDkSDK : PlatformSdk<BaiduDkSDK>
{
    public static string loginUid = string.Empty;
    public static string loginUname = string.Empty;
    public static string loginSession = string.Empty;

    public void GetPatmentOrderId(CallbackJsonData callback)
    {
        callback(null);
    }
}
