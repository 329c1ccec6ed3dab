// Stand-in for the 91 Android platform SDK.
public class P91SDK : PlatformSdk<P91SDK>
{
    public static bool m_bInit;
    public static bool m_bInitCompleted;
    public static string loginUIN = string.Empty;
    public static string loginUNick = string.Empty;
    public static string loginSession = string.Empty;

    public void Init()
    {
        m_bInit = true;
    }
}
