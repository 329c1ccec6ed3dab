/*
 * Runs the account registration screen. When the UI system loads it, OnLoad fills in the localized
 * labels, picks the starting server (the SPP NewServer entry in SPP mode) and decides whether the
 * server picker is shown. OnClickSelectServer opens the server list layer, whose OK button later
 * calls SetSelect with the chosen id. OnRegister validates the email and passwords, then, from a
 * confirmation box, calls RegistUserName. On success the SPP reply's user info is saved with any
 * invite code and the game server login runs into OnLogin. OnLogin then either loads the update
 * scene or runs Flashback. Separately, GetCaptcha loads a captcha image into the texture, and
 * Update raises the panel while certain inputs have focus.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class AccountLogin_Register : MonoBehaviour
{
    private const string m_strName = "LoginName";
    private const string m_strPassword = "LoginPassword";
    private const string m_strCaptchaKey = "YOUR_RECAPTCHA_SITE_KEY";
    /// <summary>
    /// The site key is appended to this URL; the reply text contains the challenge token that
    /// GetCaptcha cuts out.
    /// </summary>
    private const string m_strChallengeURL = "http://www.google.com/recaptcha/api/challenge?k=";
    /// <summary>
    /// The challenge token is appended to this URL to fetch the captcha picture as a texture.
    /// </summary>
    private const string m_strImageURL = "http://www.google.com/recaptcha/api/image?c=";
    public UIInput m_objAccount;
    public UIInput m_objPassword1;								// 密码
    public UIInput m_objPassword2;                              // 确认密码
    public UIInput m_objResponse;
    public UIInput m_objCode;
    public UITexture m_pobjCaptchaTex;							// 验证码图片
    public UILabel m_labelAccount;						        // 邮箱地址lab
    public UILabel m_labelCode;						            // 推荐人Code lab

    public GameObject m_objServer;                              // 服务器
    public UILabel m_labelNowServer;                            // 当前服务器    

    /// <summary>
    /// Local y the panel moves to while the invite code input has focus; the response input uses
    /// 100 less, so the default gives 320 and 220.
    /// </summary>
    public float m_fKeyboardHeight = 320.0f;

    /// <summary>
    /// Searched by gsId in SetSelect when running in passport mode.
    /// </summary>
    List<GameServer> m_GameServers = new List<GameServer>();

    /// <summary>
    /// Holds the passport-mode selection made by SetSelect; SPP mode keeps its selection in
    /// curSelectID instead.
    /// </summary>
    private string m_strDefaultServer = string.Empty;            // 默认服务器
    
    /// <summary>
    /// Challenge token parsed from the first captcha reply and then appended to the image URL.
    /// </summary>
    string m_strCaptchaChallange;

    /// <summary>
    /// SPP server id sent with the registration; it stays "-1" until OnLoad (SPP mode) or a
    /// matching SetSelect sets it.
    /// </summary>
    private string curSelectID = "-1";

    /// <summary>
    /// Every slot must hold an object with a StringIDLabel, because the English branch of OnLoad
    /// calls GetComponent on each one.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[9];

    /// <summary>
    /// Only sprites from the "ui_text" atlas are snapped to their native pixel size; sprites from
    /// other atlases keep their layout size.
    /// </summary>
    private void Awake()
    {
        UISprite[] objUISprites = gameObject.transform.GetComponentsInChildren<UISprite>();

        foreach (UISprite sp in objUISprites)
        {
            if (sp.atlas.name != "ui_text")
                continue;

            sp.MakePixelPerfect();
        }
    }

    void OnLoad(UISystem.LoadOperation op)
    {
        m_labelAccount.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("inputMail");
        m_labelCode.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("optional");
        op.bResetSprite = false;


        // SPP mode takes its default server from the SPP NewServer entry and reports loading
        // finished at once. Passport mode instead marks the load operation as still loading before
        // calling GetLoginGameServers.
        if (GameClient.Instance.isSpp)
        {
            JsonData data = Renbemex.SPP.NewServer; 
            curSelectID = data["ServerId"].ToString();
            m_labelNowServer.text = data["ServerName"].ToString(); 
            UISystem.Instance.OnLoadOK(gameObject);
        }
        else if (GameClient.Instance.isPassport)
        {
            op.bInLoading = true;
            GetLoginGameServers();
        }

        // The Windows player and the editor always show the picker. On other platforms only the
        // "ru" language shows it, unless SPP mode is on, in which case the online config below
        // overrides that.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.isEditor)
        {
            m_objServer.gameObject.SetActive(true);
            m_bEnableUserSelectServer = true;
        }
        else
        {
            if (GameClient.Instance.m_strLanguage == "ru")
            {
                m_objServer.gameObject.SetActive(true);
                m_bEnableUserSelectServer = true;
            }
            else
            {
                m_objServer.gameObject.SetActive(false);
                m_bEnableUserSelectServer = false;
            }

            if (GameClient.Instance.isSpp)
            {
                //根据在线配置判定  true：有服务器选择界面  false: 无服务器选择界面 
                bool cSelectServer = true;
                if (Singleton<OnlineConfig>.Instance.Data != null)
                {
                    JsonData cSelectServerData = Singleton<OnlineConfig>.Instance.Data["CanSelectServer"]; 
                    string language = GameClient.Instance.m_strLanguage.ToLower();
                    string platform = GameClient.Instance.m_strClientType.ToLower();
                    if (cSelectServerData.Contains(language))
                    {
                        if (cSelectServerData[language].Contains(platform))
                        {
                            if (cSelectServerData[language][platform].Equals(new JsonData(0)))
                            {
                                cSelectServer = false;
                            }
                        } 
                    } 
                }

                m_objServer.gameObject.SetActive(cSelectServer);
                m_bEnableUserSelectServer = cSelectServer;
            }  
        }

        if (GameClient.Instance.m_strLanguage == "en")
        {
            for (int i = 0; i < buttonTag.Length; i++)
            {
                StringIDLabel label = buttonTag[i].GetComponent<StringIDLabel>();
                label.FontSize = new Vector2(40, 40);
            } 
        }
    }

    void GetLoginGameServers()
    {
    }

    /// <summary>
    /// Disables the texture's collider while the two chained requests run, so the captcha can't be
    /// clicked again meanwhile. If the challenge request fails, the method returns with the
    /// collider still disabled; if the image request fails, the whole sequence restarts with a
    /// fresh challenge.
    /// </summary>
    void GetCaptcha()
    {
        if (m_pobjCaptchaTex.collider != null)
        {
            m_pobjCaptchaTex.collider.enabled = false;
        }

        HttpClient.Instance.RequestUrl(m_strChallengeURL + m_strCaptchaKey, delegate(WWW www)
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                return;
            }

            // The token is the text between the marker "challenge : '" and the next "',"; for
            // example, a reply containing "challenge : 'abc'," yields "abc".
            int startPos = www.text.IndexOf("challenge : '");
            startPos += "challenge : '".Length;
            int endPos = www.text.IndexOf("',", startPos);
            m_strCaptchaChallange = www.text.Substring(startPos, endPos - startPos);

            HttpClient.Instance.RequestUrl(m_strImageURL + m_strCaptchaChallange, delegate(WWW www2)
            {
                if (!string.IsNullOrEmpty(www2.error))
                {
                    GetCaptcha();
                    return;
                }

                m_pobjCaptchaTex.mainTexture = www2.texture;
                m_pobjCaptchaTex.MakePixelPerfect();

                // A collider is added on the first successful load so the texture can take clicks
                // (OnChangeCaptcha), and it is re-enabled on every load.
                if (m_pobjCaptchaTex.collider == null)
                {
                    NGUITools.AddWidgetCollider(m_pobjCaptchaTex.gameObject);
                }
                m_pobjCaptchaTex.collider.enabled = true;
            });
        });
    }

    void CheckCaptcha(Callback cb)
    {
    }

    /// <summary>
    /// Called by the server list when its OK button is pressed. SPP mode looks the id up in the SPP
    /// serverlist and updates curSelectID; passport mode looks it up in m_GameServers and updates
    /// m_strDefaultServer. Both update the label, and an id with no match changes nothing.
    /// </summary>
    public void SetSelect(string id)
    {
        DebugLog.Log("AccountLogin_Register SetSelect " + id);
        if (GameClient.Instance.isSpp)
        {
            JsonData list = Renbemex.SPP.m_serverlist_data["serverlist"]; 
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i]["ServerId"].ToString().Equals(id))
                {
                    curSelectID = id;
                    m_labelNowServer.text = list[i]["ServerName"].ToString();
                    break;
                }
            }
  
        }
        else if (GameClient.Instance.isPassport)
        {
            GameServer[] gamList = m_GameServers.ToArray();

            for (int i = 0; i < gamList.Length; i++)
            {
                if (gamList[i].gsId.Equals(id))
                {
                    m_strDefaultServer = id;
                    m_labelNowServer.text = gamList[i].gsName;
                    break;
                }
            }
        } 
    }

    /// <summary>
    /// Runs every frame. The code input takes priority over the response input, and with neither
    /// focused the panel returns to y 0; x and z are kept as they are.
    /// </summary>
    void Update()
    {
        Vector3 pos = transform.localPosition;
        if (m_objCode.selected)
        {
            pos.y = m_fKeyboardHeight;
        }
        else if (m_objResponse.selected)
        {
            pos.y = m_fKeyboardHeight - 100.0f;
        }
        else
        {
            pos.y = 0.0f;
        }

        transform.localPosition = pos;
    }

    /// <summary>
    /// In SPP mode the new layer is filled from the SPP server list and the current curSelectID is
    /// highlighted; in other modes this callback does not fill it.
    /// </summary>
    void OnClickSelectServer()
    {
        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_ServerList", delegate(GameObject layer)
        {
            AccountLogin_ServerList objLayer = layer.GetComponent<AccountLogin_ServerList>();

            if (GameClient.Instance.isSpp)
            {
                objLayer.SPPInit();
                objLayer.SetSelect(curSelectID);
            }
        });
    }


    /// <summary>
    /// Checks run in order and stop at the first failure with a message: account empty, account
    /// shorter than 4, no email-shaped match, password empty, password too short, confirmation
    /// empty, confirmation different.
    /// </summary>
    void OnRegister()
    {
        string name = m_objAccount.text;
        if (String.IsNullOrEmpty(name))
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_accountEmpty");
            return;
        }
        else if (name.Length < 4)
        {
            //用户名长度<4 
            RenbemexSDK.ShowAlphaMsgBox("passport_nameLength");
            return;
        }
        else
        {
            // The pattern has no anchors, so IsMatch accepts a string that merely contains an
            // address; "abcd" fails for lack of "@" and a dotted domain.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
            if (!reg.IsMatch(name))
            {
                // This failure ends the loading state and builds its own box from the
                // "InputLegalMail" string; the other failures use ShowAlphaMsgBox.
                UISystem.Instance.OnLoadOK(gameObject);
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                {
                    Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                    string info = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("InputLegalMail");
                    mb.setInfoText(info);
                });
                return;
            }
        }


        string password1 = m_objPassword1.text;
        if (String.IsNullOrEmpty(password1))
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_passwordEmpty");
            return;
        }
        else if (password1.Length < 4 && GameClient.Instance.isPassport)
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_passwordLength");
            return;
        }
        else if (password1.Length < 6 && GameClient.Instance.isSpp)
        {
            RenbemexSDK.ShowAlphaMsgBox("spp_passwordLength");
            return;
        }

        string password2 = m_objPassword2.text;
        if (String.IsNullOrEmpty(password2))
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_passwordagain");
            return;
        } 
        else if(!password1.Equals(password2))
        {
            //两次密码不一致 
            RenbemexSDK.ShowAlphaMsgBox("passport_pwdNotSame");
            return;
        }

        // Registration starts from the box's callback whatever button id it reports. In SPP mode
        // the chosen server is stored as both the selected and saved id, then RegistUserName is
        // called with empty challenge and captcha. The loading overlay is shown in every mode.
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
        {
            Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();

            mb.Init("tips_wifi", "dialog_sclose");
            mb.SetCallback(delegate(int id)
            {
                if (GameClient.Instance.isSpp)
                {
                    //选择的服务器 ID 
                    Renbemex.SPP.SelectServerId = curSelectID;
                    Renbemex.SPP.SaveServerId = Renbemex.SPP.SelectServerId;
                    RegistUserName(name, password1, Renbemex.SPP.SelectServerId, string.Empty, string.Empty);
                }
 
                UISystem.Instance.ShowLoading(gameObject);
            });
        });
    }


    protected bool m_bNeedCaptcha = false;
    /// <summary>
    /// Set by OnLoad to match whether the server picker is active.
    /// </summary>
    protected bool m_bEnableUserSelectServer = false;

    /// <summary>
    /// Success needs no network error and a body retcode of "0". Then data.puinfo is saved through
    /// saveSPP and the game server login continues in OnLogin. A success without data, a nonzero
    /// retcode (shows the body's message) or a network error each end loading and show a box.
    /// </summary>
    void RegistUserName(string username, string password, string serverID, string challenge, string captcha)
    {
        if (GameClient.Instance.isSpp)
        {
            Renbemex.SPP.RegistUserName(username, password, serverID, delegate(Response callback)
           { 
               //成功后再返回值包中返回userinfo
               if (!callback.NetError)
               {  //使用mob-interface()成功与否均返回retcode 且retcode==0 为成功  
                   if (callback.Body.Contains("retcode")
                       && callback.Body["retcode"].ToString().Equals("0"))
                   {
                       if (callback.Body.Contains("data") && callback.Body["data"] != null)
                       {
                           DebugLog.Log(callback.Body["data"]["puinfo"].ToJson());
                           saveSPP(callback.Body["data"]["puinfo"]); 
                           GameServerLogin.Login(OnLogin);
                       }
                       else
                       {
                           UISystem.Instance.OnLoadOK(gameObject);
                           UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                           {
                               Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                               mb.setInfoText("spp register return null");
                           });
                       }

                     
                   }
                   else
                   {
                       UISystem.Instance.OnLoadOK(gameObject);
                       UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                       {
                           Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                           mb.setInfoText(callback.Body["message"].ToString()); 
                       });
                   } 
               }
               else
               {
                    UISystem.Instance.OnLoadOK(gameObject);
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                    {
                        Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
                        mb.Init("http_io", "dialog_sclose");
                    });
               }
           });
        }

    }

    void ReLoginPassPord()
    {
    }

    /// <summary>
    /// Adds the typed invite code to the given user info before writing it through writePassPort.
    /// The rule is the same as saveSPP, and the passed JsonData object itself is modified.
    /// </summary>
    void savePassPort(JsonData pp)
    {
        string codeText = m_objCode.text;
        JsonData puinfo = pp;
        if (!String.IsNullOrEmpty(codeText))
        {
            string myCode = string.Empty;
            if (codeText.Length >= 9)
            {
                myCode = codeText.Substring(3);
            }
            else
            {
                myCode = codeText;
            }
            puinfo["invite_code"] = myCode;
        }
       
         
        UserPassportData.writePassPort(puinfo.ToJson());
    }

    /// <summary>
    /// Codes of 9 or more characters lose their first 3 (e.g. "ABC123456" becomes "123456");
    /// shorter codes are kept whole, and an empty field adds no invite_code key. The passed
    /// JsonData object itself is modified.
    /// </summary>
    void saveSPP(JsonData spp)
    {
        string codeText = m_objCode.text;
        JsonData puinfo = spp;
        if (!String.IsNullOrEmpty(codeText))
        {
            string myCode = string.Empty;
            if (codeText.Length >= 9)
            {
                myCode = codeText.Substring(3);
            }
            else
            {
                myCode = codeText;
            }
            puinfo["invite_code"] = myCode;
        }


        UserPassportData.writeSPP(puinfo.ToJson());
    }

    void OnChangeCaptcha()
    {
        GetCaptcha();
    }

    /// <summary>
    /// A failed login is only logged. When isSetNick is 0, user info is requested and
    /// OnCheckVersion loads the update scene on success; any other value goes to Flashback.
    /// </summary>
    void OnLogin(Response ret)
    {


        if (!ret.Success)
        {
            DebugLog.Log("Login Game Server Failed!");
            return;
        }
         
        if (int.Parse(ret.Data["isSetNick"].ToString()) == 0)
        {
            DebugLog.Log("isSetNick 0, prepare to change scene"); 
            HttpClient.Instance.Request( "user.php?do=GetUserinfo&OpenCardChip=1", null, OnCheckVersion);
            return;
        }

        Flashback(gameObject);
    }

    /// <summary>
    /// Static so the server list screen can reuse it after its own login. The CDN request and
    /// resource check run in the background, while the next screen is chosen at once without
    /// waiting for them.
    /// </summary>
    public static void Flashback(GameObject g)
    {
        HttpClient.Instance.Request("login.php?do=cdnurl", null, delegate(Response ret3)
        {
            if (!ret3.Success)
            {
                return;
            }

            DebugLog.Log("cdnurl:" + ret3.Data["cdnurl"].ToString());
            ResourceSystem.Instance.SetUpdateUrl(ret3.Data["cdnurl"].ToString());

            ResourceSystem.Instance.Check(delegate()
            {
            });
        });
        // GuideBattle 0 goes straight to the nickname layer. Values 1 and 2 take the guide path,
        // and 2 also sets the skip flag; any other value takes the guide path too, since isNewData
        // starts true.
        bool isNewData = true;
        if (Singleton<OnlineConfig>.Instance.GuideBattle == 0)
        {
            isNewData = false;
        }
        else if (Singleton<OnlineConfig>.Instance.GuideBattle == 1)
        {
            isNewData = true;
        }
        else if (Singleton<OnlineConfig>.Instance.GuideBattle == 2)
        {
            SkipButton.s_isSKip = true;
            isNewData = true;
        }

        if (isNewData)
        {
            MainInterface.s_IsCompletionFlash = false;
            Singleton<GuideSystem>.Instance.InitGuideData();

            // On the guide path the background is parented to the UI camera and faded in from
            // alpha 0 to 1 over 0.5 seconds. After that, the update and nickname layers are
            // opened, and ClickBattle is added to the passed object.
            ResourceSystem.Load("GUI/CommonWindows/Background_1", delegate(UnityEngine.Object prefab)
            {
                GameObject obj = GameObject.Instantiate(prefab) as GameObject;
                obj.transform.parent = UISystem.Instance.uiCamera.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(0, 0, -800);
                obj.transform.localEulerAngles = Vector3.zero;
                ClickBattle.m_Background = obj;
                TweenAlpha tweenalpha = TweenAlpha.Begin(obj, 0.5f, 1);
                tweenalpha.from = 0f;
                UISystem.Instance.CreateLayer("Update/UpdateUI");
                UISystem.Instance.CreateLayer("LoginRegister/SetNickUI");
            });
            g.AddComponent<ClickBattle>();
        }
        else
        {
            UISystem.Instance.CreateLayer("LoginRegister/SetNickUI");
        }
    }

    /// <summary>
    /// Loads the update scene only when the user info request succeeded; a failure leaves the
    /// screen as it is.
    /// </summary>
    private void OnCheckVersion(Response ret)
    {
        if (ret.Success)
        {
            GameClient.Instance.LoadScene("update");
       }
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
