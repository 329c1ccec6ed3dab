// Stand-in for the Oppo platform SDK.
public class OppoSDK : PlatformSdk<OppoSDK>
{
    public static string loginToken = string.Empty;
    public static string loginSecret = string.Empty;

    public void GetPaymentOrderId(CallbackJsonData callback)
    {
        callback(null);
    }
}
