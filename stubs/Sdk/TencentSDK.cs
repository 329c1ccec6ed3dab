// Stand-in for the Tencent MSDK.
public class TencentSDK
{
    public static readonly TencentSDK Instance = new TencentSDK();
    public string openid = string.Empty;
    public string openkey = string.Empty;
    public string qqPayToken = string.Empty;
}
