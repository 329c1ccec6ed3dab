// Stand-in for the Lenovo store platform SDK.
public class LenovoSDK : PlatformSdk<LenovoSDK>
{
    public static string serviceTicket = string.Empty;
    public static string realm = string.Empty;

    public void GetPaymentOrderId(CallbackJsonData callback)
    {
        callback(null);
    }
}
