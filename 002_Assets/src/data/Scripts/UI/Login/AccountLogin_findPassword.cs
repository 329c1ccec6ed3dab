/*
 * Password recovery screen. Start snaps text sprites, enlarges the button fonts for English and
 * reports loading finished. OnClickOk rejects an empty account and, only in SPP mode without
 * passport mode, sends a find-password request. It then shows a success message, a network-error
 * box or the server's error message.
 */
using UnityEngine;
using System;

public class AccountLogin_findPassword : MonoBehaviour
{
    public UIInput m_objAccount;
    public GameObject[] buttonTag = new GameObject[3];
    // Use this for initialization
    void Start()
    {
        UISprite[] objUISprites = gameObject.transform.GetComponentsInChildren<UISprite>();

        foreach (UISprite sp in objUISprites)
        {
            if (sp.atlas.name != "ui_text")
                continue;

            sp.MakePixelPerfect();
        }

        if (GameClient.Instance.m_strLanguage == "en")
        {
            // Each buttonTag slot must hold an object with a StringIDLabel.
            for (int i = 0; i < buttonTag.Length; i++)
            {
                StringIDLabel label = buttonTag[i].GetComponent<StringIDLabel>();
                label.FontSize = new Vector2(40, 40);
            }
        }

        UISystem.Instance.OnLoadOK(gameObject);
    }

    void OnClickOk()
    {
        string username = m_objAccount.text;
        if (String.IsNullOrEmpty(username))
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_accountEmpty");
            return;
        }

        // Outside that mode combination, a non-empty account makes no request.
        if (!GameClient.Instance.isPassport && GameClient.Instance.isSpp)
        {
            UISystem.Instance.ShowLoading(gameObject);
            Renbemex.SPP.FindPassword(username, delegate(Response ret)
            {
                // Loading is ended before whichever result box is shown.
                UISystem.Instance.OnLoadOK(gameObject);
                if (ret.Success)
                {
                    RenbemexSDK.ShowAlphaMsgBox("passport_FindPasswordOK");
                }
                else
                {
                    if (ret.NetError)
                    {
                        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                        {
                            Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                            mb.Init("http_io", "dialog_sclose");
                        });
                    }
                    else
                    {
                        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                        {
                            Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                            mb.setInfoText(ret.ErrorMessage);
                        });
                    }
                }
            });
        } 
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
