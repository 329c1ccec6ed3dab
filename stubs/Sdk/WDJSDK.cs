// Stand-in for the Wandoujia platform SDK.
public class WDJSDK : PlatformSdk<WDJSDK>
{
    public static string loginUid = string.Empty;
    public static string loginUNick = string.Empty;
    public static string loginToken = string.Empty;

    public void GetPatmentOrderId(CallbackJsonData callback)
    {
        callback(null);
    }
}
