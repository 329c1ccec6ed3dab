/*
 * Runs the chat window as a lazily created singleton that mirrors ChatCenter's chats into a
 * scrolling list of ChatMessage objects, filtered by channel. Update polls ChatCenter each frame,
 * drops messages older than its oldest chat and appends new ones through CreateMessage. It keeps
 * the view at the bottom unless the user is looking further up. Channel, wisper target and the
 * uid-to-name cache are static, so they outlive Shutdown and are reapplied on the next Open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChatUI : MonoBehaviour
{
	public Transform m_pobjGrid;
	public UIDraggablePanel m_pobjPanel;
	public UISprite m_pobjBackground;
	public UISprite[] m_pobjButtons;
	public Transform m_pobjBottonLine;
	public UIInput m_pobjInput;
	public UILabel m_pobjInputIdlabel;
	public UILabel m_pobjPrefix;
	public Color m_colorCommon;
	public Color m_colorSystem;
	public Color m_colorLegion;
	public Color m_colorWisper;
	
	private Transform m_pobjContent;
	
	private List<ChatMessage> m_listMessages;
	
	/// <summary>
	/// Counter of the last ChatCenter chat that Update has handled, passed to GetNewChatIndex;
	/// OnSwitchChannel resets it to 0 when it clears the list.
	/// </summary>
	private int m_n32LastChatCounter = 0;
	
	private static string m_strChannel;
	
	private static string m_strWisperTargetUID;

	private static string m_strWipserInputPrefix;

    [SerializeField]
	public float m_fInputHeight = 500;
	
	private static ChatUI _instance;	

	/// <summary>
	/// Lets Update skip its first frame after creation.
	/// </summary>
	private bool m_bFirstBlood = true;

    public GameObject[] buttonTag = new GameObject[5];

	/// <summary>
	/// Static uid-to-name cache filled by WisperToTarget and read by GetUserName and the wisper
	/// paths; the first name stored for a uid is kept.
	/// </summary>
	private static Dictionary<string, string> m_dictTempUserNames = new Dictionary<string, string>();
	public static ChatUI Instance
	{
		get
		{
			// On first access, loads and instantiates the ChatUI prefab under the UI camera;
			// Shutdown clears the reference, so the next access builds a new one.
			if(_instance == null)
			{
				var prefab = Resources.Load("GUI/MainInterface/ChatUI", typeof(GameObject));
				GameObject go = Instantiate(prefab) as GameObject;
				go.transform.parent = UISystem.Instance.uiCamera.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				_instance = go.GetComponent<ChatUI>();
			}
			
			return _instance;
		}
	}

    void Start()
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            var fontExtern = HTMLEngine.HtEngine.Device.LoadFont("Font_msyh_entai", HTMLEngine.HtEngine.DefaultFontSize, false, false) as HTMLEngine.NGUI.NGUIFont;
            m_pobjInputIdlabel.font = fontExtern.uiFont;
        }

    }


	public void Open(float z)
	{
		gameObject.name = "ChatUI";
		gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, z);
		m_listMessages = new List<ChatMessage>();
		m_pobjContent  = transform.GetChild(0);
		// The stored channel is blanked before switching back to it because OnSwitchChannel
		// returns early when the name is unchanged, which would leave the freshly created message
		// list unset up.
		if(string.IsNullOrEmpty(m_strChannel))
		{
			OnSwitchChannel("all");
		}
		else
		{
			string tmp = m_strChannel;
			m_strChannel = string.Empty;
			OnSwitchChannel(tmp);
		}

	    if (GameClient.Instance.m_strLanguage == "en")
	    {
	        for (int i = 0; i < buttonTag.Length - 1; i++)
	        {
                var stringIDLabel = buttonTag[i].GetComponent<StringIDLabel>();
                stringIDLabel.FontSize = new Vector2(32, 32);
	        }

	        var sizeBgUISprite = buttonTag[4].GetComponent<UISprite>();
	        sizeBgUISprite.transform.localScale = new Vector3(134.5f, 50f, 1f);
	    }
	}

	public string GetUserName(string uid)
	{
		string name;
		if (m_dictTempUserNames.TryGetValue(uid, out name))
			return name;
		else
			return string.Empty;
	}
	
	void Update()
	{
		if (m_bFirstBlood == true)
		{
			m_bFirstBlood = false;
			return;
		}

		var n32LastIndex = ChatCenter.Instance.GetNewChatIndex(m_n32LastChatCounter);
		if(ChatCenter.Instance.Dirty || n32LastIndex < ChatCenter.Instance.Chats.Count)
		{
			var focusToBottom = true;
			// Destroys shown messages whose counter is below that of ChatCenter's oldest chat,
			// keeping the list in step with what ChatCenter still holds.
			while(m_listMessages.Count > 0 && m_listMessages[0].Counter < ChatCenter.Instance.Chats[0].counter)
			{
				Destroy(m_listMessages[0].gameObject);
				m_listMessages.RemoveAt(0);
			}

			// If a point CheckHeight below the last message's origin, in this window's space, lies
			// under the bottom line, the end of the list is out of view, so the view is not
			// snapped down.
			if(m_listMessages.Count > 0)
			{
				ChatMessage last = m_listMessages[m_listMessages.Count - 1];
				Vector3 position = last.transform.TransformPoint(new Vector3(0, -last.CheckHeight));
				Vector3 localPosition = transform.InverseTransformPoint(position);
				if (localPosition.y < m_pobjBottonLine.transform.localPosition.y)
				{
					focusToBottom = false;
				}
			}

		    for (; n32LastIndex < ChatCenter.Instance.Chats.Count; ++n32LastIndex )
		    {
		        // The counter advances even for chats the channel filter skips, so they are not
		        // examined again.
		        m_n32LastChatCounter = ChatCenter.Instance.Chats[n32LastIndex].counter;
		        if ((m_strChannel != "all") &&
		            (m_strChannel != ChatCenter.Instance.Chats[n32LastIndex].channelName))
		            continue;
		        CreateMessage(ChatCenter.Instance.Chats[n32LastIndex]);
		    }
		    ChatCenter.Instance.Dirty = false;

			if (focusToBottom) {
				GameClient.Instance.NextTick (() => {
					m_pobjPanel.ResetPosition ();
				});
			}
			m_pobjPanel.RestrictWithinBounds(true);
		}

		Vector3 objListPos = m_pobjContent.localPosition;
		// While the input has focus, the content is raised to m_fInputHeight (500 by default);
		// otherwise it returns to 0.
		if (m_pobjInput.selected) {
			objListPos.y = m_fInputHeight;
		}
		else {
			objListPos.y = 0;
		}
		this.m_pobjContent.localPosition = objListPos;
	}

	public void ShutdownSelf()
	{
		Shutdown();
	}

	public static void Shutdown()
	{
		if(_instance != null)
		{
			Destroy(_instance.gameObject);
			_instance = null;
		}
	}
	
	void OnSwitchChannel(string channelName)
	{
		// Switching to the current channel does nothing, and WisperToTarget relies on this when it
		// re-enters from below.
		if(m_strChannel == channelName)
			return;
		m_strChannel = channelName;
		
		foreach(UISprite pobjButton in m_pobjButtons)
		{
			pobjButton.spriteName = "button_0_gray";
		}
		
		switch(m_strChannel)
		{
		case "all":
			m_pobjButtons[0].spriteName = "button_0";
			m_pobjInput.activeColor = m_colorCommon;
			break;
		case "world":
			m_pobjButtons[1].spriteName = "button_0";
			m_pobjInput.activeColor = m_colorCommon;
			break;
		case "legion":
			m_pobjButtons[2].spriteName = "button_0";
			m_pobjInput.activeColor = m_colorLegion;
			break;
		case "wisper":
			m_pobjButtons[3].spriteName = "button_0";
			m_pobjInput.activeColor = m_colorWisper;
			break;
		}
		// Clears the list and the counter, so Update's next pass starts from counter 0 under the
		// new filter.
		m_n32LastChatCounter = 0;
		foreach( ChatMessage pobjMsg in m_listMessages)
		{
			Destroy(pobjMsg.gameObject);
		}
		m_listMessages.Clear();
		m_pobjInput.text = string.Empty;
		m_pobjPrefix.color = this.m_pobjInput.activeColor;

		// This name lookup cannot miss, because WisperToTarget stores the uid in the cache before
		// setting it as target. Its own call back into this method returns at once, since the
		// channel is already wisper.
		if(m_strChannel == "wisper" && !string.IsNullOrEmpty(m_strWisperTargetUID))
		{
			WisperToTarget(m_strWisperTargetUID, m_dictTempUserNames[m_strWisperTargetUID]);
		}
		else
		{
			m_pobjPrefix.text = string.Empty;
			m_pobjPrefix.transform.localScale = Vector3.one;
		}
	}

	void OnChannelAll() 			{	OnSwitchChannel("all");		}
	void OnChannelWorld() 			{	OnSwitchChannel("world");	}
	void OnChannelLegion() 			{	OnSwitchChannel("legion");	}
	void OnChannelWisper() 			{	OnSwitchChannel("wisper");	}

	void CreateMessage(ChatCenter.Chat pobjChat)
	{
		ResourceSystem.Load("GUI/MainInterface/Message", (prefab) => {
			GameObject go = Instantiate(prefab) as GameObject;
			go.transform.parent = m_pobjGrid;
			go.transform.localScale = Vector3.one;
			ChatMessage message = go.GetComponent<ChatMessage>();
			// Message width is the background's x scale minus 50, so a scale of 600 gives 550.
			message.SetWidth((int)m_pobjBackground.transform.localScale.x - 50);
			message.Init(this, pobjChat);

			if(m_listMessages.Count == 0)
				message.transform.localPosition = Vector3.zero;
			else
			{				
				ChatMessage pobjPrev = m_listMessages[m_listMessages.Count - 1];
				message.transform.localPosition = pobjPrev.transform.localPosition + new Vector3(0,-pobjPrev.Height,0);
			}

			// On the next tick a collider is added and stretched to the message's MaxWidth, with
			// its centre at half that, so it spans from x 0; for 550 the centre is 275.
			GameClient.Instance.NextTick(()=>{
				NGUITools.AddWidgetCollider(go);
				BoxCollider boxCollider = go.collider as BoxCollider;
				boxCollider.size = new Vector3(message.MaxWidth, boxCollider.size.y, 1);
                boxCollider.center = new Vector3(boxCollider.size.x / 2, boxCollider.center.y, 0);
			});

			m_listMessages.Add(message);
		});
	}

	void OnSubmit()
	{
        UISystem.Instance.OnLoadOK(gameObject);

		if (string.IsNullOrEmpty (m_pobjInput.text))
			return;

        if (Singleton<OnlineConfig>.Instance.LimitLv6Chat && UserData.Instance.Info.Level < 6 )
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
            {
                var msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("chat_level6", "dialog_sclose");
            });
            return;
        }

		var strText = m_pobjInput.text;
		m_pobjInput.text = string.Empty;
		// Angle brackets are escaped before ProcessLink, so typed tags stay text while the link
		// markup that ProcessLink adds remains real HTML.
		strText = strText.Replace("<", "&lt;");
		strText = strText.Replace(">", "&gt;");

        strText = ProcessLink(strText);

	    // The all and world tabs both send to the world channel. Wisper without a target sends
	    // nothing, though the input was already cleared.
	    if ((m_strChannel == "all") || (m_strChannel == "world") )
	    {
	        ChatCenter.Instance.SendToWorldChannel(strText);
	    }
	    else if (m_strChannel == "legion")
	    {
	        ChatCenter.Instance.SendToLegion(strText);
	    }
	    else if ((m_strChannel == "wisper") && (!string.IsNullOrEmpty(m_strWisperTargetUID)))
	    {
	        ChatCenter.Instance.SendToTarget(m_strWisperTargetUID, strText);
	        WisperToTarget(m_strWisperTargetUID, m_dictTempUserNames[m_strWisperTargetUID]);
	    }
	}

	/// <summary>
	/// Copies text, turning each bracketed name that matches a card, or failing that a rune, into
	/// an event link while keeping the brackets. For 'hi [Foo] x' with card Foo of id 7, the result
	/// is 'hi [&lt;a href="event:card_7"&gt;&lt;u&gt;Foo&lt;/u&gt;&lt;/a&gt;] x'. Unmatched or
	/// empty names are copied as is, and text after the last complete pair is appended unchanged.
	/// </summary>
	string ProcessLink(string text)
	{
		if(string.IsNullOrEmpty(text))
			return text;
		string strR = string.Empty;
		int i = 0;
		while(i < text.Length)
		{
			int nIndex = text.IndexOf('[',i);
			if(nIndex < 0 || nIndex + 1>= text.Length)
				break;
			int nIndex2 = text.IndexOf(']',nIndex);
			if(nIndex2 < 0)
				break;
			strR += text.Substring(i, nIndex - i + 1);
			i = nIndex2 + 1;
			// When several '[' precede one ']', this loop copies text up to the last of them, so
			// in '[a[B]' only B is looked up.
			int nIndex3 = nIndex;
			while(nIndex3 >=0 && nIndex3 < nIndex2)
			{
				if(nIndex3 > nIndex)
				{
					strR += text.Substring(nIndex + 1, nIndex3 - nIndex);
					nIndex = nIndex3;
				}
				nIndex3 = text.IndexOf('[', nIndex + 1);
			}
			string cmd = text.Substring(nIndex + 1, nIndex2 - nIndex - 1);
			if(string.IsNullOrEmpty(cmd))
				strR += text.Substring(nIndex + 1, nIndex2 - nIndex);
			else 
			{
				CardInfo card = Singleton<CardDataBase>.Instance.GetCardForName(cmd);
				if(card != null)
				{
					strR += "<a href=\"event:card_"+ card.CardId + "\"><u>" + cmd + "</u></a>]";
				}
				else
				{
					RuneInfo rune = Singleton<RuneDataBase>.Instance.GetRuneForName(cmd);
					if(rune != null)
					{
						strR += "<a href=\"event:rune_"+ rune.RuneId + "\"><u>" + cmd + "</u></a>]";
					}
					else
					{
						strR += text.Substring(nIndex + 1, nIndex2 - nIndex);
					}
				}
			}
		}
		
		if(i < text.Length)
			strR += text.Substring(i, text.Length - i);
		return strR;
	}

	public void WisperToTarget(string uid, string name)
	{
		if(!m_dictTempUserNames.ContainsKey(uid))
		{
			m_dictTempUserNames[uid] = name;
		}

		m_strWisperTargetUID = uid;
		m_pobjInput.text = string.Empty;
		m_strWipserInputPrefix = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Chat_pri_input");
		string[] aryParam = {name};
		m_strWipserInputPrefix = Common.FillString(m_strWipserInputPrefix, aryParam);
		m_pobjPrefix.text = m_strWipserInputPrefix;
		m_pobjPrefix.MakePixelPerfect();
		m_pobjInput.label.color = m_colorWisper;
		// If the channel was not wisper, this runs the full switch, which clears the input and
		// calls back into this method. Otherwise it returns at once and the prefix set here stays.
		OnSwitchChannel("wisper");
	}

	public void OnWisperToFriend(string uid)
	{
		Friend friend = UserData.Instance.Friends.GetFriend(uid);
		WisperToTarget(uid, friend.Name);
	}
}
