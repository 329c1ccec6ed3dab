// Stand-in for the Meizu platform SDK.
public class MeizuSDK : PlatformSdk<MeizuSDK>
{
    public string MeizuAppID = string.Empty;
    public string loginUtoken = string.Empty;
}
