/*
 * Changes the account password through the SDK after local checks on the three inputs. Start
 * resizes the text sprites and ends the loading indicator. OnClickOk validates the inputs, shows
 * loading and reports the SDK result in a message box. The window closes only on success.
 */
using System;
using UnityEngine;
using Renbemex;

public class ChangePwdPrefab : MonoBehaviour
{
  public UIInput m_objPassword1;
  public UIInput m_objPassword2;
  public UIInput m_objPasswordOld;

	public void Init(GameObject obj)
	{

	}

	void Start()
	{
    var uiSprites = gameObject.transform.GetComponentsInChildren<UISprite>();
		foreach(var uiSprite in uiSprites)
		{
      // Only sprites from the ui_text atlas are resized to their pixel size.
      if(uiSprite.atlas.name != "ui_text") continue;

			uiSprite.MakePixelPerfect();
		}

		if(GameClient.Instance.m_strLanguage == "en")
		{
			var tranSlbs = gameObject.transform.GetComponentsInChildren<StringIDLabel>();
			foreach(var tranSlb in tranSlbs)
			{
				tranSlb.FontSize = new Vector2(30f, 30f);
			}
		}

		UISystem.Instance.OnLoadOK(this.gameObject);
	}

	void OnClickOk()
	{
    string pwdOld = m_objPasswordOld.text;
    if (string.IsNullOrEmpty(pwdOld))
    {
      RenbemexSDK.ShowAlphaMsgBox("passport_passwordEmpty");
      return;
    }

    string pwd1 = m_objPassword1.text;
    if (string.IsNullOrEmpty(pwd1))
    {
      RenbemexSDK.ShowAlphaMsgBox("passport_newpassword");
      return;
    }

    // New passwords shorter than 4 characters are rejected; for example abc fails and abcd passes.
    if (pwd1.Length < 4)
    {
      RenbemexSDK.ShowAlphaMsgBox("passport_passwordLength");
      return;
    }

    string pwd2 = m_objPassword2.text;
    if (string.IsNullOrEmpty(pwd2))
    {
      RenbemexSDK.ShowAlphaMsgBox("passport_passwordagain");
      return;
    }

    // The checks run in this order: old, new, length, confirmation, match. The first failure shows
    // its own message and stops.
    if (pwd1.Equals(pwd2) == false)
    {
      RenbemexSDK.ShowAlphaMsgBox("passport_pwdNotSame");
      return;
    }

    UISystem.Instance.ShowLoading(this.gameObject);
    Renbemex.SPP.ChangePwd(pwdOld, pwd1, (ret) =>
    {
      UISystem.Instance.OnLoadOK(this.gameObject);

      if (ret.Success)
      {
        RenbemexSDK.ShowAlphaMsgBox("passport_ChgPasswordOK");
        GameObject.Destroy(this.gameObject);
      }
      else if (ret.NetError)
      {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
        {
          var msgBox = layer.GetComponent<Alpha_MsgBox>();
          msgBox.Init("http_io", "dialog_sclose");
        });
      }
      else
      {
        // Any other failure shows the error text returned with the result.
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
        {
          var msgBox = layer.GetComponent<Alpha_MsgBox>();
          msgBox.setInfoText(ret.ErrorMessage);
        });
      }
    });
	}


	void OnReturn()
	{
		GameObject.Destroy(this.gameObject);
	}
}
