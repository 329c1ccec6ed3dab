// Stand-in for the new Lenovo platform SDK.
public class LenovoNewSDK : PlatformSdk<LenovoNewSDK>
{
    public static string serviceTicket = string.Empty;
}
