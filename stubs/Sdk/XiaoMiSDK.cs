// Stand-in for the Xiaomi platform SDK.
public class XiaoMiSDK : PlatformSdk<XiaoMiSDK>
{
    public static bool m_bInit;
    public static bool m_bInitCompleted;
    public static string loginUid = string.Empty;
    public static string loginSessionId = string.Empty;

    public void Init()
    {
        m_bInit = true;
    }
}
