// Stand-in for the Kudong platform SDK.
public class KudongSDK : PlatformSdk<KudongSDK>
{
    public string loginUmid = string.Empty;
    public string loginUtoken = string.Empty;

    public void SendServerId(string serverId)
    {
    }
}
