/*
 * Drives the game menu screen. OnLoad shows or hides buttons based on platform, language, online
 * config and a function-control table, updates the month-card and new-mail indicators, then
 * reports to UISystem through OnLoadOK. OnRefresh only re-checks the mail badge.
 * m_objLabelNewEmail is shared by OnLoad, OnRefresh and the badge helpers. The click handlers open
 * UI layers by resource path, open web views, or log out.
 */
using UnityEngine;
using LitJson;
using System;

public class GameMenu : MonoBehaviour
{
    /// <summary>
    /// The badge prefab is instantiated under this parent. m_objLabelNewEmail holds the live
    /// instance and is null when no badge is shown.
    /// </summary>
    public GameObject m_labelNewEmailParent;
    public GameObject m_labelNewEmailPrefab;
    GameObject m_objLabelNewEmail;

    public UILabel m_labelMonthCard;
    /// <summary>
    /// Shown only when the month card has days remaining.
    /// </summary>
    public GameObject vipObject;

    /// <summary>
    /// Being NonSerialized, the inspector cannot override this value, so the initializer value is
    /// the one used.
    /// </summary>
    [System.NonSerialized]
    public string m_FacebookUrl = @"https://social.example/game-fans";
    [System.NonSerialized]
    public string m_vkUrl       = @"https://social.example/game-fans";

    /// <summary>
    /// Static, so every instance opens the same address.
    /// </summary>
    public static string m_ForumUrl = @"http://forum.example/game";

    public static string m_WeiBoUrl = @"http://microblog.example/u/game";

    public UIButton m_btnCardsCollection;   //卡牌集
    public UIButton m_btnScrollsCollection; //魔咒集
    public UIButton m_btnAchievement;       //成就
    public UIButton m_btnBattleRecord;      //战报
    public UIButton m_btnGiftCode;          //礼品码
    public UIButton m_btnHelp;              //帮助
    public UIButton m_btnEmail;             //邮件
    public UIButton m_btnWeibo;             //微博
    public UIButton m_btnForum;             //BBS

    /// <summary>
    /// On the matching platform, logout goes through its SDK without a confirmation box, and the
    /// client logs out only when the SDK reports 0. On every other platform, a confirmation box
    /// logs out only when its callback returns 1.
    /// </summary>
    void OnExitGame() {
        // 如果是百度的用户， 需要先logout百度
        if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Baidu)) {
            BaiduSDK.Instance.Logout((int ret) => {
                if (ret == 0) {
                    GameClient.Instance.Logout();
                }
            });
        } else {
            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", (GameObject layer) => {
                Agree_Cancel_MsgBox cAgree_Cancel_MsgBox = layer.GetComponent<Agree_Cancel_MsgBox>();
                cAgree_Cancel_MsgBox.Init("exitLogin");
                cAgree_Cancel_MsgBox.SetCallback((int ret) => {
                    if( ret == 1 )
                    {
                        GameClient.Instance.Logout();
                    }
                });
            });
        }
    }

    void OnRetrun()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnLoad(UISystem.LoadOperation op)
    {
        // For example, 12 remaining days puts "12" on the label and shows vipObject.
        if (UserData.Instance.Info.CardResidueDay>0)
        {
            m_labelMonthCard.text = UserData.Instance.Info.CardResidueDay.ToString();
            vipObject.SetActive(true);
        }
        else
        {
            vipObject.SetActive(false);
        }


        // hide weibo button on these platforms.
        if (GameClient.Instance.hasPlatform (GameClient.MasterPlatform.UC) 
            || GameClient.Instance.hasPlatform (GameClient.MasterPlatform.Android91)
            || GameClient.Instance.hasPlatform (GameClient.MasterPlatform.BaiduDk)
            || GameClient.Instance.hasPlatform (GameClient.MasterPlatform.DL)
            || GameClient.Instance.hasPlatform (GameClient.MasterPlatform.IOS_91)
            || GameClient.Instance.hasPlatform (GameClient.MasterPlatform.PP)
            || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi)) {
            // Nothing later in OnLoad reactivates the weibo button, so this hide is final.
            m_btnWeibo.gameObject.SetActive (false);
        }
        if( GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY))
        {
            m_btnWeibo.gameObject.SetActive(false);
            m_btnForum.gameObject.SetActive(false);
        }
        // The forum is shown on this platform only if the online config's "ForumCanOpen" entry
        // contains the platform's key and that value compares equal to 1. Null config data keeps
        // it hidden. The language check further down can still hide it afterwards.
        if( GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk) )
        {
            bool bForumCanOpen = false;
            if (Singleton<OnlineConfig>.Instance.Data != null)
            {
                JsonData jdForumCanOpen = Singleton<OnlineConfig>.Instance.Data["ForumCanOpen"];
                bForumCanOpen = jdForumCanOpen.Contains("BaiduDk")
                    && jdForumCanOpen["BaiduDk"].Equals(1);
            }
            m_btnForum.gameObject.SetActive( bForumCanOpen );
        }
        if( GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY) )
        {
            m_btnWeibo.gameObject.SetActive(false);
            m_btnForum.gameObject.SetActive(false);
        }

        webviewInited = false;

        #region	//	function control system
        
        // Each key's value is parsed as an int. A value of 0 disables the matching button by
        // clearing isEnabled and its BoxCollider, but the button stays visible. Any other number
        // leaves the button alone. A missing key only logs an error, and a non-numeric value makes
        // int.Parse throw.
        if(FunctionCtlSystem.m_objLanguageTable != null)
        {
            if(FunctionCtlSystem.m_objLanguageTable.Contains("cards_collection"))
            {
                // Example: "cards_collection" set to 0 gives bCardCollectionShow = 1, which
                // disables both the cards and scrolls collection buttons. A value of 1 gives 0 and
                // leaves them usable.
                int bCardCollectionShow = int.Parse(FunctionCtlSystem.m_objLanguageTable["cards_collection"].ToString()) == 0 ? 1 : 0;
                if(bCardCollectionShow == 1)
                {
                    m_btnCardsCollection.isEnabled = false;
                    // This requires a BoxCollider on the button object, because GetComponent
                    // returns null without one.
                    m_btnCardsCollection.gameObject.GetComponent<BoxCollider>().enabled = false;
                    m_btnScrollsCollection.isEnabled = false;
                    m_btnScrollsCollection.gameObject.GetComponent<BoxCollider>().enabled = false;

                }
            }
            else
            {
                Debug.LogError("Can't find key: cards_collection in FunctionCtlSystem");
            }

            if(FunctionCtlSystem.m_objLanguageTable.Contains("achievement"))
            {
                int bAchievementShow = int.Parse(FunctionCtlSystem.m_objLanguageTable["achievement"].ToString()) == 0 ? 1 : 0;
                if(bAchievementShow == 1)
                {
                    m_btnAchievement.isEnabled = false;
                    m_btnAchievement.gameObject.GetComponent<BoxCollider>().enabled = false;
                }
            }
            else
            {
                Debug.LogError("Can't find key: achievement in FunctionCtlSystem");
            }
            if(FunctionCtlSystem.m_objLanguageTable.Contains("help"))
            {
                int bHelpShow = int.Parse(FunctionCtlSystem.m_objLanguageTable["help"].ToString()) == 0 ? 1 : 0;
                if(bHelpShow == 1)
                {
                    m_btnHelp.isEnabled = false;
                    m_btnHelp.gameObject.GetComponent<BoxCollider>().enabled = false;
                }
            }
            else
            {
                Debug.LogError("Can't find key: help in FunctionCtlSystem");
            }
            if(FunctionCtlSystem.m_objLanguageTable.Contains("email"))
            {
                int bEmailShow = int.Parse(FunctionCtlSystem.m_objLanguageTable["email"].ToString()) == 0 ? 1 : 0;
                if(bEmailShow == 1)
                {
                    m_btnEmail.isEnabled = false;
                    m_btnEmail.gameObject.GetComponent<BoxCollider>().enabled = false;
                }
            }
            else
            {
                Debug.LogError("Can't find key: email in FunctionCtlSystem");
            }
            if(FunctionCtlSystem.m_objLanguageTable.Contains("weibo"))
            {
                int bWeiboShow = int.Parse(FunctionCtlSystem.m_objLanguageTable["weibo"].ToString()) == 0 ? 1 : 0;
                if(bWeiboShow == 1)
                {
                    m_btnWeibo.isEnabled = false;
                    m_btnWeibo.gameObject.GetComponent<BoxCollider>().enabled = false;
                }
            }
            else
            {
                Debug.LogError("Can't find key: weibo in FunctionCtlSystem");
            }
            if(FunctionCtlSystem.m_objLanguageTable.Contains("forum"))
            {
                int bForumShow = int.Parse(FunctionCtlSystem.m_objLanguageTable["forum"].ToString()) == 0 ? 1 : 0;
                if(bForumShow == 1)
                {
                    m_btnForum.isEnabled = false;
                    m_btnForum.gameObject.GetComponent<BoxCollider>().enabled = false;
                }
            }
            else
            {
                Debug.LogError("Can't find key: forum in FunctionCtlSystem");
            }
        }
        #endregion	//	function control system

        // Same badge logic as OnRefresh. The null checks here and inside the helpers stop a second
        // badge from being created.
        if (UserData.Instance.Info.NewEmail > 0)
        {
            // show new email sign.
            if( m_objLabelNewEmail == null )
                CreateNewMailLabel();
        }else{
            if( m_objLabelNewEmail != null )
                DestroyNewMailLabel();
        }
        
        // This runs after the platform checks, so an "en" client hides the forum even if the
        // config check above turned it on.
        if (GameClient.Instance.m_strLanguage == "ru") {
            m_btnWeibo.gameObject.SetActive(false);
        } else if (GameClient.Instance.m_strLanguage == "en") {
            m_btnForum.gameObject.SetActive(false);
            m_btnWeibo.gameObject.SetActive(false);
        }

        // The gift-code button is visible exactly when the online config's LimitGiftCode flag is
        // true.
        m_btnGiftCode.gameObject.SetActive(Singleton<OnlineConfig>.Instance.LimitGiftCode);

        // Reports the menu as loaded only after all the visibility setup above has finished.
        UISystem.Instance.OnLoadOK(gameObject);
    }

    /// <summary>
    /// Unlike OnLoad, this touches only the new-mail badge.
    /// </summary>
    void OnRefresh()
    {
        // check  new email sign.
        if (UserData.Instance.Info.NewEmail > 0)
        {
            if( m_objLabelNewEmail == null )
                CreateNewMailLabel();
        }else{
            if( m_objLabelNewEmail != null )
                DestroyNewMailLabel();
        }
    }

    private void CreateNewMailLabel() {
        if (m_objLabelNewEmail != null) {
            return;
        }
        // Setting transform.parent keeps the world position, so the local position and scale are
        // reset afterwards. z = -2 places the badge at a fixed depth offset within its parent.
        m_objLabelNewEmail = (GameObject)Instantiate(m_labelNewEmailPrefab);
        m_objLabelNewEmail.transform.parent = m_labelNewEmailParent.transform;
        m_objLabelNewEmail.transform.localPosition = new Vector3(0, 0, -2);
        m_objLabelNewEmail.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The field is not cleared here. Once Unity finishes the destruction at the end of the frame,
    /// its overloaded null comparison reports the field as null, so CreateNewMailLabel can build a
    /// new badge.
    /// </summary>
    private void DestroyNewMailLabel() {
        if (m_objLabelNewEmail != null) {
            Destroy(m_objLabelNewEmail);
        }
    }

    /// <summary>
    /// Each of these handlers asks UISystem to create the layer found at the given resource path.
    /// </summary>
    void OnClickMenuCards ()
    {
        UISystem.Instance.CreateLayer("Menu_Cards/Menu_Cards");
    }

    void OnClickMenuRune() {
        UISystem.Instance.CreateLayer("Menu_Runes/Menu_Runes");
    }

    void OnClickUpdateRecord ()
    {
        UISystem.Instance.CreateLayer( "Menu_UpdateRecord/Menu_UpdateRecord");
    }

	void OnClickHelp ()
	{
		UISystem.Instance.CreateLayer( "Menu_Help/Menu_Help");
	}

    void OnClickAchievement ()
    {
        UISystem.Instance.CreateLayer( "Menu_Achievement/Menu_Achievement");
    }

    void OnClickSetting ()
    {
        UISystem.Instance.CreateLayer( "Menu_Set/Menu_Set");
    }

    void OnClickEmail ()
    {
        UISystem.Instance.CreateLayer( "Menu_Mail/Menu_Mail");
    }

    void OnClickThieveList()
    {
        UISystem.Instance.CreateLayer("ThieveWar/ThieveList");
    }
    
    void OnClickFightRecords()
    {
        UISystem.Instance.CreateLayer("Menu_FightRecords/Menu_FightRecords");
    }

    void OnClickGiftCode() {
        // Players below level 10, for example level 9, get a message box with the "use_level10"
        // text and no gift layer opens.
        if (UserData.Instance.Info.Level < 10) {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox alpha_MsgBox = layer.GetComponent<Alpha_MsgBox>();
                alpha_MsgBox.Init("use_level10", "dialog_sclose");
            });
        } else {
            UISystem.Instance.CreateLayer("Menu_Gift/Menu_Gift");
        }
    }

    void OnClickForum()
    {
        // The matching platform opens the forum through its own SDK call. Every other platform
        // opens m_ForumUrl in a web view tied to this game object.
        if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91)) {
            SdkConector_91ios.OpenForum();
        } else {
            RenbemexSDK.OpenWebView(m_ForumUrl, gameObject);
        }

    }

    void OnClickSoftBlog()
    {
        // The language chooses the page: "en" opens m_FacebookUrl, "ru" opens m_vkUrl, and any
        // other language opens m_WeiBoUrl.
        if(GameClient.Instance.m_strLanguage == "en") {
             RenbemexSDK.OpenWebView(m_FacebookUrl, gameObject);
        }else if(GameClient.Instance.m_strLanguage == "ru") {
             RenbemexSDK.OpenWebView(m_vkUrl, gameObject);
        }else{
            RenbemexSDK.OpenWebView(m_WeiBoUrl, gameObject);
        }
    }
    
    public WebviewBehavior webview;
    /// <summary>
    /// Reset to false on every OnLoad.
    /// </summary>
    bool webviewInited;	
}
