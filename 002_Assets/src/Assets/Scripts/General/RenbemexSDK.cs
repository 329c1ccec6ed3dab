using UnityEngine;

// The publisher's SDK glue. Facebook, VK and Xsolla are device SDKs the desktop player does not have:
// their calls answer with a failure code (non-zero), as the SDK does when the user is not signed in.
public class RenbemexSDK
{
    private const int m_cn32NoSdk = 1;

    public static RenbemexSDK Instance
    {
        get { return Singleton<RenbemexSDK>.Instance; }
    }

    public static void ShowAlphaMsgBox(string strID)
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
            box.Init(strID, "dialog_sclose");
        });
    }

    public static void OpenWebView(string url, GameObject caller)
    {
        DebugLog.Log("OpenWebView " + url);
        Application.OpenURL(url);
    }

    public static void ShareData()
    {
    }

    public void ClearCookie()
    {
        HttpClient.Instance.ClearCookie();
    }

    public void GetOAuth_Facebook(CallbackInt cb)
    {
        cb(m_cn32NoSdk);
    }

    public void LoginGameByFacebook(CallbackInt cb)
    {
        cb(m_cn32NoSdk);
    }

    public void LoginGameByVK(CallbackInt cb)
    {
        cb(m_cn32NoSdk);
    }

    public void BandFacebook(string password, CallbackInt cb)
    {
        cb(m_cn32NoSdk);
    }

    public void BandVK(string password, CallbackInt cb)
    {
        cb(m_cn32NoSdk);
    }

    public void UnBandVK(string password, CallbackInt cb)
    {
        cb(m_cn32NoSdk);
    }

    public void CleanFacebookToken()
    {
    }

    public void XsollaPay(CallbackInt cb)
    {
        cb(m_cn32NoSdk);
    }
}
