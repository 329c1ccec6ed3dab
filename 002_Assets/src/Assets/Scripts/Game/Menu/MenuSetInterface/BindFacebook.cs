/*
 * Links or unlinks the player's account to a social login, Facebook or VK, chosen by the client
 * language. OnLoad picks the bind type and reads from stored passport data whether it is already
 * bound. OnClickOK then routes to the Facebook or VK handler, which calls the SDK with the typed
 * password. On a zero result a handler updates m_bIsBind and the stored login types together
 * through chgPassportPlayerPrefs, then shows a confirmation box whose dismissal steps back out of
 * this window.
 */
using UnityEngine;
using Renbemex;
using LitJson;

public class BindFacebook : MonoBehaviour
{
  public UIInput m_objName;
  public UIInput m_objPwd;

  /// <summary>
  /// Cached bound state for m_strBindType; it decides whether the VK handler binds or unbinds, and
  /// it must stay in step with the login types stored by chgPassportPlayerPrefs.
  /// </summary>
  private bool m_bIsBind;
  /// <summary>
  /// Login type key passed to the passport data; it stays facebook unless OnLoad sees the ru
  /// language.
  /// </summary>
  string m_strBindType = "facebook";

  void OnLoad()
  {
    if (GameClient.Instance.m_strLanguage == "ru")
    {
      m_strBindType = "vk";
    }

		if (UserData.Instance.Info != null)
		{
			m_objName.text = UserData.Instance.Info.UserName;
		}
    // Read after m_strBindType is chosen, so a ru client checks the vk entry and others check
    // facebook.
    m_bIsBind = UserPassportData.isBindType(m_strBindType);
  }


  void OnClickCancel()
  {
    UISystem.Instance.Backward(gameObject);
  }


  void OnClickOK()
  {

    // Only en and ru are routed; with any other language the button does nothing.
    if(GameClient.Instance.m_strLanguage == "en")
    {
      OnClickOK_facebook();
    }
    else if(GameClient.Instance.m_strLanguage == "ru")
    {
      OnClickOK_vk();
    }

  }


  void OnClickOK_facebook()
  {
    string pwd = m_objPwd.text;

    if (m_bIsBind == false)
    {
      // An OAuth token is fetched first; a nonzero result shows the server error and stops before
      // binding is attempted.
      RenbemexSDK.Instance.GetOAuth_Facebook(
        delegate(int retgetoauth)
        {

          if (retgetoauth != 0)
          {
            RenbemexSDK.ShowAlphaMsgBox("passport_svrerror");
            return;
          }

          UISystem.Instance.ShowLoading(gameObject);
          RenbemexSDK.Instance.BandFacebook(pwd, delegate(int ret)
          {
            // The loading indicator is cleared before the result is checked, so it is removed on
            // failure as well.
            UISystem.Instance.OnLoadOK(gameObject); 

            if (ret == 0)
            {
              m_bIsBind = true;
              chgPassportPlayerPrefs(true);

              // The message box is opened on the next tick rather than inside the SDK callback,
              // and closing it schedules Backward on a further tick.
              GameClient.Instance.NextTick(() =>
              {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
                {
                  var msgBox = layer.GetComponent<Alpha_MsgBox>();
                  msgBox.Init("facebook_connectOK", "dialog_sclose");
                  msgBox.SetCallback((cb) =>
                  {
                    GameClient.Instance.NextTick(() =>
                    {
                        UISystem.Instance.Backward(gameObject);
                    });

                  });

                });

              });
            }
          });
        });
    }
    else
    {
      RenbemexSDK.Instance.GetOAuth_Facebook(
          delegate(int retgetoauth)
          {

            if (retgetoauth != 0)
            {
              RenbemexSDK.ShowAlphaMsgBox("passport_svrerror");
              return;
            }
            UISystem.Instance.ShowLoading(gameObject);
          });
    }
  }

  void OnClickOK_vk()
  {
    string pwd = m_objPwd.text;


    // The cached state picks the call: when unbound BandVK is sent, when bound UnBandVK is sent,
    // both with the typed password.
    if (m_bIsBind == false)
    {
        UISystem.Instance.ShowLoading(gameObject);

        DebugLog.Log("OnClickOK_vk");

        RenbemexSDK.Instance.BandVK(pwd, delegate(int ret)
        {
            UISystem.Instance.OnLoadOK(gameObject);

            DebugLog.Log("Instance.BandVK ret");

            if (ret == 0)
            {
                m_bIsBind = true;
                chgPassportPlayerPrefs(true);

                GameClient.Instance.NextTick(() =>
                {
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
                    {
                        var msgBox = layer.GetComponent<Alpha_MsgBox>();
                        msgBox.Init("facebook_connectOK", "dialog_sclose");
                        msgBox.SetCallback((cb) =>
                        {
                            GameClient.Instance.NextTick(() =>
                            {
                                UISystem.Instance.Backward(gameObject);
                            });
                        });
                    });
                });
            }
            else
            {
                // A failed bind is only logged; no message is shown to the player.
                DebugLog.Log("ret != 0   : " + ret.ToString());
            }
        });
    }
    else
    {

        UISystem.Instance.ShowLoading(gameObject);

        RenbemexSDK.Instance.UnBandVK(pwd, delegate(int ret)
        {                        
            DebugLog.Log("un bandvk...");
            UISystem.Instance.OnLoadOK(gameObject);

            if (ret == 0)
            {
                m_bIsBind = false;
                chgPassportPlayerPrefs(false);
                // After a successful unbind the stored login type is removed and the SDK's
                // Facebook token is cleared as well.
                RenbemexSDK.Instance.CleanFacebookToken();

                GameClient.Instance.NextTick(() =>
                {
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
                    {
                        var msgBox = layer.GetComponent<Alpha_MsgBox>();
                        msgBox.Init("facebook_disconnectOK", "dialog_sclose");
                        msgBox.SetCallback((cb) =>
                        {
                            GameClient.Instance.NextTick(() =>
                            {
                                UISystem.Instance.Backward(gameObject);
                            });
                        });
                    });
                });
            }
            else
            {
                RenbemexSDK.ShowAlphaMsgBox("passport_svrerror");
            }
        });
    }

  }


  /// <summary>
  /// Adds or removes m_strBindType in the stored passport login types, so isBindType reports the
  /// new state the next time OnLoad runs.
  /// </summary>
  void chgPassportPlayerPrefs(bool isBind)
  {
    if (isBind)
    {
      UserPassportData.addLoginType(m_strBindType);
    }
    else
    {
      UserPassportData.delLoginType(m_strBindType);
    }
  }


}
