/*
 * Shows the player's nickname, avatar and a filled share text, then either shares that text or is
 * dismissed. Init fills the label from a string ID and values, keeps the filled string for sharing
 * and loads the avatar asynchronously. OnClickShare destroys the box, reports 4 to the callback
 * and posts the text through the matching platform SDK. Cancel and close destroy it once and
 * report 5.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

public class SoftBlogMsgBox : MessageBox
{
    public StringIDLabel m_objStrLabel = null;
    public UITexture m_objTexHeader = null;

    /// <summary>
    /// The filled text from Init, which the share handlers send instead of the label's rendered
    /// text.
    /// </summary>
    private string m_strText = null;
    /// <summary>
    /// Set by the first OnClickCanel, so later calls neither destroy the box again nor repeat the
    /// callback.
    /// </summary>
    private bool m_bCanceled = false;
    public UILabel m_strName = null;
    public StringIDLabel m_strLabelTip = null;
    public StringIDLabel m_strLabelTitle = null;

    /// <summary>
    /// When show is true the tip label appears with the tip string ID; type 1 swaps the title
    /// string ID and other types keep it.
    /// </summary>
    public void Init(string id, string[] values, bool show, int type,string tip)
    {
        m_objStrLabel.stringID = id;
        m_strName.text = UserData.Instance.Info.NickName;
        m_objStrLabel.Format(values);
        m_strText = Common.FillString(m_objStrLabel.text, values);

        // The texture may arrive after Init returns; a null or non-texture asset leaves it empty
        // and is only logged.
        ResourceSystem.Load(Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()),
        delegate(UnityEngine.Object asset)
        {
            m_objTexHeader.mainTexture = asset as Texture;
            if (m_objTexHeader.mainTexture == null)
            {
                DebugLog.Log("header pic " + UserData.Instance.Info.Avatar + " is Null");
            }
        });
        
        if (show)
        {
            m_strLabelTip.gameObject.SetActive(true);
            m_strLabelTip.stringID = tip;
        }
        
        if (type == 1)
        {
            m_strLabelTitle.stringID = "weixinfenxiang1";
        }

        // Only sprites from the "ui_text" atlas are reset to their native pixel size.
        UISprite[] all_pobjLabel = gameObject.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite pobjLabel in all_pobjLabel)
        {
            if (pobjLabel.atlas.name != "ui_text")
                continue;
            pobjLabel.MakePixelPerfect();
        }

        // For English, every StringIDLabel gets size 30 and the box is cancelled at once, so the
        // callback receives 5 during Init.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            StringIDLabel[] all_pobj = this.gameObject.transform.GetComponentsInChildren<StringIDLabel>();
            foreach (StringIDLabel pobj in all_pobj)
            {
                pobj.FontSize = new Vector2(30, 30);
            }

            OnClickCanel();
        }

    }

    public void Init(string id, params string[] values)
    {
        Init(id, values, false, 0, string.Empty);

        // Init has already cancelled for English, so this OnClickCanel returns early on
        // m_bCanceled and only the font sizes are applied again.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            StringIDLabel[] all_pobjLabel = this.gameObject.transform.GetComponentsInChildren<StringIDLabel>();
            foreach (StringIDLabel pobjLabel in all_pobjLabel)
            {
                pobjLabel.FontSize = new Vector2(30, 30);
            }

            OnClickCanel();
        }
    }

    void OnClickCanel()
    {
        if (m_bCanceled)
            return;
        m_bCanceled = true;
        UISystem.Instance.DestroyMessageBox(this.gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback(5);
        }
    }

    void OnClickShare()
    {
		// The box is destroyed and the callback told 4 before any share call starts.
		UISystem.Instance.DestroyMessageBox(this.gameObject);	
		
		if(m_pfunCallback != null)
		{
			m_pfunCallback(4);
		}
        DebugLog.Log("OnClickShare");

        // The iOS check comes first, so if both platforms match only the iOS feed is used.
        if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY))
        {
            TxwySDKIOS.OnBtnFeedClick(string.Empty, string.Empty, string.Empty, m_strText);
        }
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY))
		{
			JsonData jsonData = new JsonData();
	        jsonData["type"] = "2";
            jsonData["titlelink"] = "www.facebook.com";
			jsonData["message"] = m_strText;
			
			string strData = jsonData.ToJson();
			TxwySDK.Instance.facebookShareFeed(strData);
        }
        else
        {
			//分享使用的参数
            System.Collections.Hashtable content = new System.Collections.Hashtable();
            content["content"] = m_strText;
            content["image"] = "http://t2.qpic.cn/mblogpic/c25f447890a71a0e4702/2000";
            content["title"] = string.Empty;
            content["description"] = string.Empty;
            content["url"] = string.Empty;
            content["type"] = Convert.ToString(0);
            content["siteUrl"] = string.Empty;
            content["site"] = string.Empty;
            content["musicUrl"] = string.Empty;
			
			// Share results go to GameClient.ShareResultHandler.
			cn.sharesdk.unity3d.ShareResultEvent ds = new cn.sharesdk.unity3d.ShareResultEvent(GameClient.ShareResultHandler);
				
			cn.sharesdk.unity3d.ShareSDK.showShareMenu(null, content, 100, 100, cn.sharesdk.unity3d.MenuArrowDirection.Up, ds);
		}
    }

    /// <summary>
    /// Closing behaves exactly like cancelling.
    /// </summary>
    void OnClickClose()
    {
        OnClickCanel();
    }
}
