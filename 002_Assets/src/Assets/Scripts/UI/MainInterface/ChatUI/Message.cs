/*
 * Renders one chat entry. Init turns a ChatCenter.Chat into an HTML string for the NGUIHTML
 * component, made of a channel tag, a sender or wisper phrase and a body chosen by message type,
 * all coloured from the parent ChatUI. ChatUI calls SetWidth before Init and reads Height,
 * MaxWidth and Counter to stack, size and trim entries. onLinkClicked parses the event: links that
 * this class and ChatUI.ProcessLink emit, and opens card or rune details or a menu of actions on
 * another user.
 */
using UnityEngine;
using LitJson;
using HTMLEngine;
using HTMLEngine.NGUI;

public class ChatMessage : MonoBehaviour
{
	private int m_n32Counter;
	protected ChatCenter.Chat m_pobjChat;
	protected ChatUI m_pobjParent;
	protected NGUIHTML m_pobjHtml;
	
	/// <summary>
	/// These getters fetch NGUIHTML on demand, as does SetWidth, which ChatUI calls before Init.
	/// </summary>
	public float Height
	{
		get
		{
			if(m_pobjHtml == null)
				m_pobjHtml = GetComponent<NGUIHTML>();
			return m_pobjHtml.Height;
		}
	}
	
	public float MaxWidth
	{
		get
		{
			if(m_pobjHtml == null)
				m_pobjHtml = GetComponent<NGUIHTML>();
			return m_pobjHtml.maxLineWidth;
		}
	}
	
	/// <summary>
	/// Height less one default font size; ChatUI uses it to find the last message's lower edge. A
	/// height of 60 with font size 20 gives 40.
	/// </summary>
	public float CheckHeight
	{
		get{
			return Height - HtEngine.DefaultFontSize;
		}
	}
	
	public int Counter
	{
		get { return m_n32Counter; }
	}

	public void Init(ChatUI parent, ChatCenter.Chat pobjChat)
	{
		this.m_pobjParent = parent;
		this.m_pobjChat = pobjChat;
		this.m_n32Counter = this.m_pobjChat.counter;
		if(this.m_pobjHtml == null)
			m_pobjHtml = GetComponent<NGUIHTML>();
		var strChannelName = string.Empty;
		string strContent = string.Empty;
		switch(this.m_pobjChat.channelName)
		{
		case "sys":
			strChannelName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Chat_sys");
			m_pobjHtml.m_FontColor = m_pobjParent.m_colorSystem;
			break;
		case "world":
			strChannelName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Chat_world");
			m_pobjHtml.m_FontColor = m_pobjParent.m_colorCommon;
			break;
		case "legion":
			strChannelName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Chat_gonghui");
			m_pobjHtml.m_FontColor = m_pobjParent.m_colorLegion;
			break;
		case "wisper":
			strChannelName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Chat_pri");
			m_pobjHtml.m_FontColor = m_pobjParent.m_colorWisper;
			break;
		}

		// The system flag overrides the channel's label and colour, whatever the channel.
		if(m_pobjChat.bIsSystem)
		{
			strChannelName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Chat_sys");
			m_pobjHtml.m_FontColor = m_pobjParent.m_colorSystem;
		}
		
		// English uses square brackets around the channel tag; other languages use full-width
		// ones.
		if(this.m_pobjChat.bNeedChannelName)
		{
		    if (GameClient.Instance.m_strLanguage == "en")
            {
                strContent = "[" + strChannelName + "]";
            }
		    else
            {
                strContent = "【" + strChannelName + "】";
		    }
		}
		else
		{
			strContent = string.Empty;
		}

		if (this.m_pobjChat.channelName == "wisper")
		{
			//我发送的
			if (this.m_pobjChat.srcUID == UserData.Instance.Info.UID)
			{
				// For your own wisper, the Chat_pri_tip template is filled with a link whose uid
				// part is dstName and whose name comes from ChatUI's cache, which is empty if not
				// cached.
				strContent += Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Chat_pri_tip");
				var strDstName = m_pobjParent.GetUserName(m_pobjChat.dstName);
				string[] aryParam = { "<a href=\"event:user_" + m_pobjChat.dstName + "##" + strDstName + "\"><u>" + strDstName + "</u></a>" };
				strContent = Common.FillString(strContent, aryParam);
			}
			else
			{
				// A received wisper links the sender before the Chat_pri_tip2 text; without a
				// sender uid, the whole line is dropped, channel tag included.
				if (!string.IsNullOrEmpty(this.m_pobjChat.srcUID))
				{
					strContent += "<a href=\"event:user_" + this.m_pobjChat.srcUID + "##" + this.m_pobjChat.srcName + "\"><u>" + this.m_pobjChat.srcName + "</u></a>";
					strContent += Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Chat_pri_tip2");
				}
				else
				{
					strContent = string.Empty;
				}
			}
		}
		//不是系统信息
		else if (this.m_pobjChat.bIsSystem == false)
		{
			// Your own messages show the sender name as plain text; other senders get a user link
			// carrying uid and name joined by '##'.
			if ((m_pobjChat.srcUID == UserData.Instance.Info.UID))
			{
				strContent += m_pobjChat.srcName;
			}
			else
			{
				strContent += "<a href=\"event:user_" + this.m_pobjChat.srcUID + "##" + this.m_pobjChat.srcName + "\"><u>" + this.m_pobjChat.srcName + "</u></a>";
			}
		}
		
		// A broadcast boss notice replaces everything built so far. The content is split on '_';
		// index 0 is kept and each later id that names a card becomes a card link, so 'x_101_102'
		// fills the template with 'x' and two links.
		if (m_pobjChat.type == Common.ChatMessageType.ChatMessageType_BossComingNotice && m_pobjChat.bBroadCast)
		{
			string[] aryParam = m_pobjChat.content.Split(new char[] { '_' });

			for (int i = 1; i < aryParam.Length; i++)
			{
				var pobjCardInfo = Singleton<CardDataBase>.Instance.GetCardForID(aryParam[i]);
				if (pobjCardInfo == null)
					continue;
				aryParam[i] = "<a href=\"event:card_" + pobjCardInfo.CardId + "\"><u>" + pobjCardInfo.CardName + "</u></a>";
			}

			strContent = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("bossComing");
			strContent = Common.FillString(strContent, aryParam);                        
		}
		else if (m_pobjChat.type == Common.ChatMessageType.ChatMessageType_CheckInLegionBattleEnding)
		{
			// The content is JSON; Id is looked up as a map to get its name, and the filled
			// template is appended after the prefix.
			JsonData pobjData = JsonMapper.ToObject(m_pobjChat.content);
			var str = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("legionFightBMResult");
			string[] aryParam = { pobjData["AtkName"].ToString(), pobjData["DefName"].ToString(),
								 Singleton<MapDataBase>.Instance.GetMapData(pobjData["Id"].ToString()).Name, pobjData["Date"].ToString()
								};
			str = Common.FillString(str, aryParam);

			strContent += str;
		}
		else if (m_pobjChat.type == Common.ChatMessageType.ChatMessageType_LegionBattleEnd)
		{
			JsonData pobjData = JsonMapper.ToObject(m_pobjChat.content);
			var str = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("legionFightResult");
			string[] aryParam = { pobjData["WinLegionName"].ToString(), pobjData["LoseLegionName"].ToString(),
								 Singleton<MapDataBase>.Instance.GetMapData(pobjData["Id"].ToString()).Name
								};
			str = Common.FillString(str, aryParam);

			strContent += str;
		}
		else
		{
			// The colon separator is added only when a prefix exists on a non-system, non-wisper
			// line, and it is full-width outside English.
			if(this.m_pobjChat.bIsSystem == false && this.m_pobjChat.channelName != "wisper" && !string.IsNullOrEmpty(strContent))
			{
			    if (GameClient.Instance.m_strLanguage == "en")
                {
                    strContent += ":";
                }
			    else
                {
                    strContent += "：";
                }

			}
			strContent += this.m_pobjChat.content;
		}

		// Existing <br> tags are removed and newlines then become <br>, so line breaks come only
		// from the text's own newlines.
		strContent = strContent.Replace("<br>",string.Empty);
		strContent = strContent.Replace("<br/>",string.Empty);
		strContent = strContent.Replace("\n","<br>");

	    // Both branches call ReplaceIllegalChar with '*'; they differ only in the font passed, the
	    // English one coming from Font_msyh_entai.
	    var font = HtEngine.Device.LoadFont(HtEngine.DefaultFontFace, HtEngine.DefaultFontSize, false, false) as NGUIFont;
        if (GameClient.Instance.m_strLanguage == "en")
        {
            font = HtEngine.Device.LoadFont("Font_msyh_entai", HtEngine.DefaultFontSize, false, false) as NGUIFont;
            strContent = UILabel.ReplaceIllegalChar(strContent, '*', font.uiFont);
        }
        else
        {
            strContent = UILabel.ReplaceIllegalChar(strContent, '*', font.uiFont);
        }

		m_pobjHtml.html = strContent;
		m_pobjHtml.Process();
	}
	
	public void SetWidth(int width)
	{
		if(m_pobjHtml == null)
			m_pobjHtml = GetComponent<NGUIHTML>();
		m_pobjHtml.maxLineWidth = width;
	}
	
	internal void onLinkClicked( GameObject senderGo )
	{
		NGUILinkText linkText = senderGo.GetComponent<NGUILinkText>();
		UILabel tworkingLabel = senderGo.GetComponent<UILabel>();
		
		if( linkText != null && tworkingLabel != null )
		{
			Debug.Log("OnClick link text " + tworkingLabel.text + " " + linkText.linkText);
			var strLink = linkText.linkText;
			// Only event: links are handled, and they are lowercased before matching.
			if(!strLink.StartsWith("event:"))
				return;
			strLink = strLink.Replace("event:",string.Empty);
			strLink = strLink.ToLower();
			if(strLink.StartsWith("card_"))
			{
				// Card links accept card_ID, card_ID_grow, or up to
				// card_ID_grow_rid_illusion_break, with missing fields taking defaults. For
				// card_12_3_55_1_2, that gives grow 3, rid 55, illusion true and break level 2.
				var arySplits = strLink.Replace("card_",string.Empty).Split(new char[]{'_'});
			    if (arySplits.Length == 1)
			    {
			        IxleniaCardDetails.CreateBaseCardID(arySplits[0], null, null);
			    }
			    else if (arySplits.Length == 2)
			    {
			        int grow_level = (string.IsNullOrEmpty(arySplits[1])) ? 0 : int.Parse(arySplits[1]);
			        IxleniaCardDetails.CreateBaseCardID(arySplits[0], grow_level, 0, null, null);
			    }
			    else
			    {
			        int grow_level = (string.IsNullOrEmpty(arySplits[1])) ? 0 : int.Parse(arySplits[1]);
			        string szRid =   ( arySplits.Length >= 3 ) ? arySplits[2] : "0";
			        bool bIllusion = (arySplits.Length >= 4) ? (string.IsNullOrEmpty(arySplits[3])) ? false : arySplits[3] == "1" : false;
			        int breakLv = arySplits.Length >= 5 ? (string.IsNullOrEmpty(arySplits[4])) ? 0 : int.Parse(arySplits[4]) : 0;
			        IxleniaCardDetails.CreateBaseCardID(arySplits[0], grow_level, 0, null, null, false, bIllusion, breakLv, szRid, null);
			    }
			}
			else if(strLink.StartsWith("rune_"))
			{
			    // rune_ID opens the base rune; an extra part is parsed as the integer second
			    // argument.
			    var arySplits = strLink.Replace("rune_", string.Empty).Split(new char[] { '_' });
			    if (arySplits.Length == 1)
			    {
					IxleniaCardDetails.CreateBaseRuneID(arySplits[0], null, null);
			    }
			    else
			    {
					IxleniaCardDetails.CreateBaseRuneID(arySplits[0], int.Parse(arySplits[1]), 0, null, null);
			    }
			}
			else if(strLink.StartsWith("user_"))
			{
				// Takes the uid before '##', and clicking your own uid does nothing. The display
				// name comes from the clicked label's text.
				var userID = strLink.Replace("user_",string.Empty).Split(new string[]{"##"}, System.StringSplitOptions.RemoveEmptyEntries)[0];
				if(userID == UserData.Instance.Info.UID)
					return;
				var userName = string.Empty;
				userName = tworkingLabel.text;
				UISystem.Instance.CreateMessageBox("CommonWindows/UserOperationMsgBox", (layer) => {
					var script = layer.GetComponent<MessageBox>();
					script.SetCallback((ret)=>{
						// Box results: 0 and 1 close, 2 sends a friend request, 3 starts a wisper,
						// and 4 starts a free battle against the user.
						if(ret == 0 || ret == 1)
							return;
						if(ret == 2)
						{
							var form = new WWWForm();
							form.AddField("FUid", userID);
							HttpClient.Instance.Request("friend.php?do=Apply", form, (response)=>{
								UISystem.Instance.OnLoadOK(gameObject);
								if (!response.Success)
								{
									DebugLog.Log("Apply Friend is error");
									return;
								}

								UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", resbox =>{
									var temp = resbox.GetComponent<Alpha_MsgBox>();
									temp.Init("havesendapplay", "dialog_sclose");
								});
							});
							// The loading indicator is shown after the request is issued and is
							// hidden by OnLoadOK in its response handler.
							UISystem.Instance.ShowLoading(gameObject);
						}
						else if(ret == 3)
						{
							m_pobjParent.WisperToTarget(userID, userName);
						}
						else if(ret == 4)
						{
							UISystem.Instance.CreateLayer("Battle/BattleGround",(bg)=>{
								var bgScript = bg.GetComponent<BattleGround>();
								bgScript.StartFreeBattle(null, userID, false);
							});
						}
					});
				});
			}
		}
	}
}
