// Stand-in for the Huawei platform SDK.
public class HuaweiSDK : PlatformSdk<HuaweiSDK>
{
    public static string loginUtoken = string.Empty;
}
