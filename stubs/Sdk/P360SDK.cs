// Stand-in for the 360 platform SDK.
public class P360SDK : PlatformSdk<P360SDK>
{
    public static bool m_bInit;
    public static bool m_bInitCompleted;
    public static bool isFromLogout;
    public static string authorization = string.Empty;

    public void Init()
    {
        m_bInit = true;
    }

    public void Logout(CallbackInt callback)
    {
        callback(-1);
    }
}
