// Stand-in for the Vivo platform SDK.
public class VivoSDK : PlatformSdk<VivoSDK>
{
    public string loginUtoken = string.Empty;
    public string loginUopenid = string.Empty;
    public string orderDesc = string.Empty;

    public void GetVivoOrder(string billno, string openId, string price, string productName, CallbackJsonData callback)
    {
        callback(null);
    }
}
