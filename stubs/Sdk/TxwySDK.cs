// Stand-in for the TXWY Android platform SDK.
public class TxwySDK : PlatformSdk<TxwySDK>
{
    public static string loginUid = string.Empty;
    public static string loginUname = string.Empty;
    public static string loginSid = string.Empty;
    public int m_n32LoingCount;

    public void facebookShareFeed(string info)
    {
    }
}
