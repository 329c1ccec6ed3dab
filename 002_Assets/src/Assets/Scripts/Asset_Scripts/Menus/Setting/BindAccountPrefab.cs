/*
 * Handles a popup that binds an account name and password through SPP. Start makes "ui_text"
 * sprites pixel-perfect, reports loading done and, for "en", enlarges every StringIDLabel.
 * OnClickOk checks both fields and shows loading. The reply then confirms and closes, reports a
 * network error, or shows the server's error text. OnReturn closes without binding.
 */
using UnityEngine;
using LitJson;


public class BindAccountPrefab : MonoBehaviour
{
    public UIInput m_objAccount;
    public UIInput m_objPassword1;

    public void Init(GameObject obj)
    {

    }

    void Start()
    {
        UISprite[] allSprite = gameObject.transform.GetComponentsInChildren<UISprite>();

        foreach (UISprite sprite in allSprite)
        {
            if (sprite.atlas.name != "ui_text")
                continue;

            sprite.MakePixelPerfect();
        }

        // Loading for this popup is cleared as soon as Start runs.
        UISystem.Instance.OnLoadOK(gameObject);
        if (GameClient.Instance.m_strLanguage == "en")
        {
            StringIDLabel[] agentInfo = gameObject.transform.GetComponentsInChildren<StringIDLabel>();
            foreach (StringIDLabel label in agentInfo)
            {
                // English labels get a fixed font size of 35 by 35.
                label.FontSize = new Vector2(35, 35);
            }
        }
    }
    void OnClickOk()
    {
        string account = m_objAccount.text;
        // The account is checked first. An empty account or password stops before any request and
        // shows the matching message.
        if (string.IsNullOrEmpty(account))
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_accountEmpty");
            return;
        }

        string password = m_objPassword1.text;
        if (string.IsNullOrEmpty(password))
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_newpassword");
            return;
        }

        UISystem.Instance.ShowLoading(gameObject);

        Renbemex.SPP.BindAccount(account, password, (ret) =>
        {
            // Loading is cleared before branching, so every outcome removes it.
            UISystem.Instance.OnLoadOK(gameObject);
            if (ret.Success)
            {
                RenbemexSDK.ShowAlphaMsgBox("facebook_connectOK");
                // Only success closes the popup; after either error it stays open for another try.
                Destroy(gameObject);
            }
            else if (ret.NetError)
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
                {
                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                    msgBox.Init("http_io", "dialog_sclose");
                });
            }
            else
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
                {
                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                    msgBox.setInfoText(ret.ErrorMessage);
                });
            }
        });
    }

    void OnReturn()
    {
        Destroy(gameObject);
    }
}
