// Stand-in for the Baidu platform SDK.
public class BaiduSDK : PlatformSdk<BaiduSDK>
{
    public string BaiduAppID = string.Empty;
    public string loginUtoken = string.Empty;

    public void Logout(CallbackInt callback)
    {
        callback(0);
    }
}
