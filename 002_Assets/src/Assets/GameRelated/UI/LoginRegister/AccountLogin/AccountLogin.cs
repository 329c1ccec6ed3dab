/*
 * Entry menu of the account screens. Start resizes text sprites and ends the loading state, and
 * each button handler opens another login-register layer or steps back. Registration goes through
 * ShowPrivacy, which opens the register layer directly. The two other privacy methods first show
 * an agree/cancel box and open the register layer only when it returns 1.
 */
using UnityEngine;

public class AccountLogin : MonoBehaviour {
	void Start ()
	{
        UISprite[] sprites = gameObject.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite sp in sprites)
        {
            // Only sprites from the "ui_text" atlas are set to their pixel size; sprites from
            // other atlases keep their layout size.
            if (sp.atlas.name != "ui_text")
            {
                continue;
            }

            sp.MakePixelPerfect();
        }

        UISystem.Instance.OnLoadOK(gameObject);
	}

    void OnLogin()
    {
        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_Login");
    }

    void OnRegister()
    {
        ShowPrivacy();
    }

    void OnAccountManager()
    {
        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountManager");
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void ShowMetroPrivacy()
    {
        string resuri = "Language/service_chs";
        ResourceSystem.OnResourceLoad cb = delegate(UnityEngine.Object asset)
        {
            TextAsset ta = asset as TextAsset;
            // The text is read into a string before the asset is unloaded, so the message box
            // callback still has the HTML afterwards.
            string htmlStr = ta.text;
            Resources.UnloadAsset(ta);

            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_HtmlMsgBox", delegate(GameObject layer)
            {
                Agree_Cancel_HtmlMsgBox msgbox = layer.GetComponent<Agree_Cancel_HtmlMsgBox>();
                msgbox.Init(htmlStr);
                msgbox.SetCallback(delegate(int ret)
                {
                    if (ret == 1)
                    {
                        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_Register");
                    }
                });
            });
        };

        ResourceSystem.Load(resuri, cb);
    }

    void ShowWP8Privacy()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
        {
            Agree_Cancel_MsgBox msgbox = layer.GetComponent<Agree_Cancel_MsgBox>();
            msgbox.Init("policy_age");
            msgbox.SetCallback(delegate(int ret)
            {
                if (ret == 1)
                {
                    UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_Register");
                }
            });
        });
    }

    void ShowPrivacy()
    {
        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_Register");
    }
}
