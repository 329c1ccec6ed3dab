// Stand-in for the Anzhi platform SDK.
public class AnzhiSDK : PlatformSdk<AnzhiSDK>
{
    public string loginUsid = string.Empty;
}
