/*
 * Central chat client that other code reaches through the static Instance property, which creates
 * or finds the component, registers its protocol handlers, opens the MsgHandler connection and
 * loads the auto-tip strings. Incoming target and channel packets are parsed and switched on their
 * message type. Some types become Chat entries appended to a list that is capped in length and
 * flagged Dirty for readers. Others only update UserData or broadcast a UI message. Outgoing chat
 * is dropped while banned, passed through the sensitive-word filter and sent through MsgHandler.
 * Update pumps MsgHandler every frame and injects a locally built tip packet into the channel
 * handler every 300 seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using LitJson;

public class ChatCenter : MonoBehaviour
{
    /// <summary>
    /// Set only by the Instance getter. Awake removes any second ChatCenter once this is set. A
    /// ChatCenter already in the scene before the first access is found by FindObjectOfType and
    /// adopted.
    /// </summary>
    private static ChatCenter _instance = null;

    /// <summary>
    /// True exactly when the last ban time received in OnBan was positive. While true,
    /// SendToTarget, SendToWorldChannel and SendToLegion return without sending anything.
    /// </summary>
    private bool m_bIsBan;
    private int m_n32BanTime;

    /// <summary>
    /// Oldest entry first, capped at Common.CHAT_MAX_KEEP by AddChat. It stays null until Init runs
    /// from the Instance getter.
    /// </summary>
    private List<Chat> m_listChats;
    /// <summary>
    /// Backing field for Dirty. AddChat sets it and ClearChat clears it.
    /// </summary>
    private bool m_bNoticeNewChat;

    /// <summary>
    /// Loaded by InitAutoTips. It stays null when the language resource is missing, which disables
    /// UpdateAutoTips.
    /// </summary>
    private string[] m_arrAutoTips;
    /// <summary>
    /// Next tip to inject. It wraps to 0 after the last element.
    /// </summary>
    private int m_iAutoTipIndex;
    /// <summary>
    /// realtimeSinceStartup at load time or at the last injected tip. UpdateAutoTips compares the
    /// current time against it.
    /// </summary>
    private float m_fAutoTipTimer;

    void Awake()
    {
        // The duplicate's whole GameObject is destroyed immediately so it does none of its own
        // work. The check is skipped until Instance has assigned _instance.
        if (_instance != null && _instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
    }

    /// <summary>
    /// Returns the live list, so callers see later additions and trims. Use GetNewChatIndex to find
    /// entries newer than a remembered counter.
    /// </summary>
    public List<Chat> Chats
    {
        get
        {
            return m_listChats;
        }
    }

	/// <summary>
	/// One chat line as shown to the UI. Its counter gives a creation order across all entries.
	/// </summary>
	public class Chat
	{
        /// <summary>
        /// When above zero, OnServerToChannel passes it to GameClient.NextTick and appends the
        /// entry only when that callback fires. The LegionBattleEnd case sets it to 600.
        /// </summary>
        public float delay = 0.0f;
        
		public Chat()
		{
			// Field initializers run before the constructor body, so the 0 below is overwritten.
			// The first Chat ever created gets 1, the next 2, and so on.
			counter = ++s_counter;
		}
		
		public int counter = 0;
		/// <summary>
		/// Shared by every Chat and not reset by ClearChat, so counters keep rising across clears.
		/// </summary>
		static public int s_counter = 0;

		public Common.ChatMessageType type;
        public string channelName = null;
        public bool bIsSystem = false;
        /// <summary>
        /// Set false for every entry built from ServerToTarget, for the welcome line and for the
        /// private-message failure line.
        /// </summary>
        public bool bBroadCast = true;
        /// <summary>
        /// Cleared for the private-message failure line and for boss award lines.
        /// </summary>
        public bool bNeedChannelName = true;
		public string srcUID;
		public string srcName;
		public string dstName;
		public string content;
        public System.DateTime time;
	}
    
    /// <summary>
    /// Appends and marks Dirty, then trims from the front. For example, adding the 101st entry when
    /// CHAT_MAX_KEEP is 100 removes index 0. System entries with null or empty content are dropped
    /// before they touch the list or the flag.
    /// </summary>
    private void AddChat(Chat chat)
    {
        if (chat.bIsSystem && string.IsNullOrEmpty(chat.content))
        {
            return;
        }
        m_listChats.Add(chat);
        Dirty = true;

        while (m_listChats.Count > Common.CHAT_MAX_KEEP)
        {
            m_listChats.RemoveAt(0);
        }
    }

    /// <summary>
    /// Also clears Dirty, since nothing new remains to report.
    /// </summary>
    public void ClearChat()
    {
        m_listChats.Clear();
        Dirty = false;
    }

    /// <summary>
    /// Walks backward to the last entry whose counter is at or below the given one and returns the
    /// index after it. This assumes counters ascend along the list. For example, with counters 5, 6
    /// and 7, passing 6 stops at i=1 and returns 2. Passing 4 runs to i=-1 and returns 0, meaning
    /// everything is new. Passing 7 or more returns Count, meaning nothing is new.
    /// </summary>
    public int GetNewChatIndex(int counter)
    {
        int i = m_listChats.Count - 1;
        for (; i >= 0; --i)
        {
            if (m_listChats[i].counter <= counter)
            {
                break;
            }
        }
        return i + 1;
    }

	public bool Dirty
	{
		get
		{
			return m_bNoticeNewChat;
		}
		set
		{
			m_bNoticeNewChat = value;
		}
	}

	/// <summary>
	/// Lazy creation: reuse a scene instance or add the component to a new GameObject. Init then
	/// runs once for whichever object was chosen, so handler registration and the connection open
	/// happen on first access.
	/// </summary>
	static public ChatCenter Instance
	{
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ChatCenter)) as ChatCenter;

                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    _instance = obj.AddComponent<ChatCenter>();
                }

                _instance.Init();
                _instance.gameObject.name = "ChatCenter";
                // Keeps the chat object, its list and its handlers alive across scene changes.
                DontDestroyOnLoad(_instance.gameObject);

            }
            return _instance;
        }
	}

	void Init()
	{
		m_listChats = new List<Chat>();

        // Each handler is keyed by packet type and receives the raw buffer.
        Protocol.RegisterMsg((int)Protocol.TYPE.SC_ReturnCode, OnReturnCode);
        Protocol.RegisterMsg((int)Protocol.TYPE.SC_Login_Ack, OnLoginAck);
        Protocol.RegisterMsg((int)Protocol.TYPE.SC_EnterChannelSucess, OnEnterChannelSucess);
        Protocol.RegisterMsg((int)Protocol.TYPE.SC_EnterChannelFaile, EnterChannelFailure);
        Protocol.RegisterMsg((int)Protocol.TYPE.SC_ServerToChannel, OnServerToChannel);
        Protocol.RegisterMsg((int)Protocol.TYPE.SC_ServerToTarget, OnServerToTarget);
        Protocol.RegisterMsg((int)Protocol.TYPE.SC_Ban, OnBan);

		// Opened only after every handler is registered, so replies such as SC_Login_Ack have a
		// target.
		MsgHandler.Instance.Open();

        InitAutoTips();
	}

    /// <summary>
    /// Loads the resource "Language/autotips_&lt;language&gt;" and copies its "tips" array as
    /// strings. The timer starts at load, so the first tip appears more than 300 seconds later.
    /// </summary>
    private void InitAutoTips()
    {
        string path = "Language/autotips_" + LanguageSystem.Instance.CurrentLanguage;
        JsonData js = FileUtils.ReadResourceTextToJson(path);
        if (js != null)
        {
             JsonData tipsJson = js["tips"];
             int count = tipsJson.Count;
             m_arrAutoTips = new string[count];
             for ( int i = 0; i < count; ++i )
             {
                m_arrAutoTips[i] = tipsJson[i].ToString();
             }
             m_fAutoTipTimer = Time.realtimeSinceStartup;
        }
    }


    /// <summary>
    /// Packet layout: request header, target id string, then filtered content. While banned the
    /// call returns without sending.
    /// </summary>
    public void SendToTarget(string targetid, string content)
    {
        if (m_bIsBan)
        {
            return;
        }
        Protocol.SendToTarget req = new Protocol.SendToTarget(0);

        req.m_n32MessageType = (int)Common.ChatMessageType.ChatMessageType_Channel;

        Protocol.Message msg = new Protocol.Message();
        msg.AddObject(req);
        msg.AddString(targetid);
        msg.AddString(LanguageSystem.Instance.Sensitive.Filter(content));

        MsgHandler.Instance.Send(msg);
        // Closed right after Send. Each send builds a new Message.
        msg.Close();
    }

	public void SendToWorldChannel(string content)
    {
        if (m_bIsBan)
        {
            return;
        }
		Protocol.SendToChannel req = new Protocol.SendToChannel(0);

        req.m_n32MessageType = (int)Common.ChatMessageType.ChatMessageType_Channel;

        Protocol.Message msg = new Protocol.Message();
		msg.AddObject(req);
		// Fixed world channel name used for every world-chat send.
		msg.AddString("chat_world");
        msg.AddString(LanguageSystem.Instance.Sensitive.Filter(content));
        MsgHandler.Instance.Send(msg);
		msg.Close();
	}

    /// <summary>
    /// Needs a nonzero legion id. LegionID 42 addresses channel "Legion_42", the same name
    /// EnterChannel joins and OnServerToChannel matches.
    /// </summary>
    public void SendToLegion(string content)
    {
        if (m_bIsBan||
            UserData.Instance.Legion == null ||
            UserData.Instance.Legion.LegionID == 0)
        {
            return;
        }
        Protocol.SendToChannel req = new Protocol.SendToChannel(0);

        req.m_n32MessageType = (int)Common.ChatMessageType.ChatMessageType_Channel;

        Protocol.Message msg = new Protocol.Message();
        msg.AddObject(req);
        msg.AddString("Legion_" + UserData.Instance.Legion.LegionID);
        msg.AddString(LanguageSystem.Instance.Sensitive.Filter(content));
        MsgHandler.Instance.Send(msg);
        msg.Close();
    }

    /// <summary>
    /// Direct messages addressed to this player. Only the Channel type (shown as "wisper") and the
    /// two system-message types (200 and 201) become chat entries. Type 100 dispatches a
    /// notification keyword, 202 forwards to the legion-battle UI, and unknown types are only
    /// logged. It returns true for every type.
    /// </summary>
    private bool OnServerToTarget(Byte[] buffer)
    {
        Protocol.ServerToTarget ack = Protocol.ServerToTarget.Parse(buffer);

        Chat chat = null;
        switch (ack.m_n32MessageType)
        {
            case (int)(Common.ChatMessageType.ChatMessageType_System):
            {
                OnServerNotification(ack);
                DebugLog.Log(ack.src_name + "(" + ack.src_id + ") to " + ack.dst_name + " : " + ack.content);
                break;
            }
            case (int)(Common.ChatMessageType.ChatMessageType_Channel):
            {
                chat = new Chat();
                chat.channelName = "wisper";
                chat.bIsSystem = false;
                break;
            }
            case (int)(Common.ChatMessageType.ChatMessageType_LegionChannelSystemMsg):
            {
                chat = new Chat();
                chat.channelName = "legion";
                chat.bIsSystem = true;
                break;
            }
            case (int)(Common.ChatMessageType.ChatMessageType_AllChannelSystemMsg):
            {
                chat = new Chat();
                chat.channelName = "sys";
                chat.bIsSystem = true;
                break;
            }
            case (int)(Common.ChatMessageType.ChatMessageType_LegionBattleMsg):
            {
                OnLegionBattle(ack);
                break;
            }
            default:
                {
                    Debug.Log("-------" + "(): " + ack.m_n32MessageType.ToString());
                    break;
                }
        }
        // Shared fields for every entry built above. bBroadCast is cleared for all of them.
        if (chat != null)
        {
            chat.bBroadCast = false;
            chat.type = (Common.ChatMessageType)ack.m_n32MessageType;
            chat.srcUID = ack.src_id;
            chat.srcName = ack.src_name;
            chat.dstName = ack.dst_name;
            chat.content = ack.content;
            chat.time = DateTime.Now;
            AddChat(chat);
        }
        return true;
    }

    /// <summary>
    /// Broadcast channel traffic. It builds entries for world, legion and several system notices.
    /// Boss start, HP and award types are handed to their own methods. The award method adds its
    /// own entry, so chat stays null here. It returns true for every type.
    /// </summary>
    private bool OnServerToChannel(Byte[] buffer)
    {
        Protocol.ServerToChannel ack = Protocol.ServerToChannel.Parse(buffer);

        Chat chat = null;
        switch (ack.m_n32MessageType)
        {
            case (int)(Common.ChatMessageType.ChatMessageType_System):
                {
                    chat = new Chat();
                    chat.channelName = "sys";
                    chat.bIsSystem = true;
                    break;
                }
            case (int)(Common.ChatMessageType.ChatMessageType_Channel):
                {
                    chat = new Chat();
                    // Legion channel names carry the legion id after "Legion_". For example,
                    // "Legion_42" gives suffix "42". A message for a legion other than the
                    // player's own is discarded by nulling chat. int.Parse throws if the suffix is
                    // not numeric.
                    if (ack.dst_name.StartsWith("Legion_"))
                    {
                        string chennel_suffix = ack.dst_name.Replace("Legion_", string.Empty);
                        if (UserData.Instance.Legion.LegionID != int.Parse(chennel_suffix))
                        {
                            chat = null;
                            break;
                        }
                        chat.channelName = "legion";
                    }
                    else
                    {
                        chat.channelName = "world"; 
                    }
                    chat.bIsSystem = false;
                    break;
                }
            case (int)(Common.ChatMessageType.ChatMessageType_BossStartNotice):
                {
                    OnWorldBossActive(ack);
                    break;
                }
            case (int)(Common.ChatMessageType.ChatMessageType_BossHpNotice):
                {
                    this.OnWorldBossHP(ack);
                    break;
                }
            case (int)(Common.ChatMessageType.ChatMessageType_BossAwardNotice):
                {
                    this.OnWorldBossAward(ack);
                    break;
                }
            case (int)(Common.ChatMessageType.ChatMessageType_CheckInLegionBattleEnding):
                {
                    chat = new Chat();
                    chat.channelName = "sys";
                    chat.bIsSystem = true;

                    DebugLog.Log("OnServerToChannel:  " + ack.src_name + "(" + ack.src_id + ") to " + ack.dst_name + " : " + ack.content);
                    break;
                }
            case (int)(Common.ChatMessageType.ChatMessageType_BossComingNotice):
            {
                chat = new Chat();
                chat.channelName = "sys";
                chat.bIsSystem = true;
                break;
            }
            case (int)(Common.ChatMessageType.ChatMessageType_LegionChannelMsg):
            {
                chat = new Chat();
                chat.channelName = "legion";
                chat.bIsSystem = false;
                    break;
                }
            case (int)(Common.ChatMessageType.ChatMessageType_LegionBattleEnd):
            {
                chat = new Chat();
                chat.channelName = "sys";
                chat.bIsSystem = true;
                chat.delay = 600f;

                DebugLog.Log("OnServerToChannel-LegionBattleEnd:  " + ack.src_name + "(" + ack.src_id + ") to " + ack.dst_name + " : " + ack.content);
                break;
            }
            default:
                {
                    DebugLog.Log("OnServerToChannel(default):  " + ack.src_name + "(" + ack.src_id + ") to " + ack.dst_name + " : " + ack.content);
                    break;
                }
        }
        if (chat != null)
        {
            chat.type = (Common.ChatMessageType)ack.m_n32MessageType;
            chat.srcUID = ack.src_id;
            chat.srcName = ack.src_name;
            // Packets whose sender id starts with "php" and whose name equals that id are shown
            // with no sender name. FakeServerToChannel builds its tips this way.
            if (ack.src_id.StartsWith("php") && ack.src_name == ack.src_id)
            {
                chat.srcName = string.Empty;
            }
            chat.dstName = ack.dst_name;
            chat.content = ack.content;
            chat.time = DateTime.Now;

            // The closure keeps this chat instance alive until NextTick runs it. Dirty is raised
            // only at that point.
            if (chat.delay > 0f)
            {
                GameClient.Instance.NextTick(delegate()
                {
                    AddChat(chat);
                }
                , chat.delay);
            }
            else
            {
                AddChat(chat);
            }
        }
        return true;
    }

	/// <summary>
	/// Layout: a Protocol.Ban struct, an int byte count, then UTF-8 text holding the ban time as a
	/// decimal integer. Both bounds checks run before reading. A buffer with the wrong length, a
	/// negative count or non-numeric text returns false and leaves the ban state unchanged. For
	/// example, "3600" bans the player, while "0" or a negative value lifts the ban.
	/// </summary>
	private bool OnBan(byte[] buffer)
	{
		int offset = Marshal.SizeOf(typeof(Protocol.Ban));
		if (buffer == null || offset > buffer.Length - sizeof(int))
		{
			return false;
		}

		int size = (int)Protocol.BytesToStruct(buffer, offset, typeof(int));
		offset += sizeof(int);
		if (size < 0 || size > buffer.Length - offset)
		{
			return false;
		}

		string content = Encoding.UTF8.GetString(buffer, offset, size);
		int banTime;
		if (!int.TryParse(content, out banTime))
		{
			return false;
		}
		m_n32BanTime = banTime;
		m_bIsBan = m_n32BanTime > 0;

        DebugLog.Log(" ban time " + m_n32BanTime);
		return true;
	}

    /// <summary>
    /// MsgHandler has no loop of its own here, so chat traffic is processed only while this
    /// component updates.
    /// </summary>
    void Update()
    {
        MsgHandler.Instance.Update();

        UpdateAutoTips();
    }

    // 自动聊天发送
    private void UpdateAutoTips()
    {
        if (m_arrAutoTips != null && Time.realtimeSinceStartup - m_fAutoTipTimer > 300f && m_arrAutoTips.Length > 0)
        {
            m_fAutoTipTimer = Time.realtimeSinceStartup;
            if (m_iAutoTipIndex < m_arrAutoTips.Length)
            {
                FakeServerToChannel(m_arrAutoTips[m_iAutoTipIndex]);
            }
            m_iAutoTipIndex = m_iAutoTipIndex < (m_arrAutoTips.Length - 1) ? m_iAutoTipIndex + 1 : 0;
        }
    }

    /// <summary>
    /// Builds a ServerToChannel packet by hand and passes it to OnServerToChannel, so tips follow
    /// the normal system-message path. The layout is the header struct, message type 100
    /// (ChatMessageType_System, which gives a "sys" entry), then four UTF-8 strings each preceded
    /// by a BitConverter int length. The "php"/"php" pair makes the handler blank the sender name.
    /// Null or empty tips produce nothing.
    /// </summary>
    private void FakeServerToChannel(string tips)
    {
        if (string.IsNullOrEmpty(tips))
        {
            return;
        }
        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        Protocol.ServerToChannel req = new Protocol.ServerToChannel(0);
        Byte[] data = Protocol.StructToBytes(req.head);
        stream.Write(data, 0, data.Length);
        data = BitConverter.GetBytes(100);
        stream.Write(data, 0, data.Length);
        string[] arrString = new[] {"php", "php", string.Empty, tips };
        for (int i = 0; i < arrString.Length; ++i)
        {
            data = Encoding.UTF8.GetBytes(arrString[i]);
            byte[] size = BitConverter.GetBytes(data.Length);
            stream.Write(size, 0, size.Length);
            stream.Write(data, 0, data.Length);
        }
        byte[] ba = stream.ToArray();
        stream.Dispose();
        OnServerToChannel(ba);
    }

    /// <summary>
    /// The int code follows the NullMsg header and is read only when the header type is
    /// SC_ReturnCode. OldDelete disconnects and shows the "chat_dup_login" box, whose confirm leads
    /// to OnErrorConfirm and logout. NoLogin only logs. NoLive adds a local private-message line
    /// with the localized "Chat_pri_fail" text.
    /// </summary>
    private bool OnReturnCode(byte[] buffer)
    {
        Protocol.NullMsg msg = (Protocol.NullMsg)Protocol.BytesToStruct(buffer, typeof(Protocol.NullMsg));
        int offset = Marshal.SizeOf(typeof(Protocol.NullMsg));
        if (msg.head.type == (int)Protocol.TYPE.SC_ReturnCode)
        {
            int code = (int)Protocol.BytesToStruct(buffer, offset, typeof(int));
            switch (code)
            {
                case (int)ErrorCode.OldDelete:
                    DebugLog.Log("*****error*****error*****player will live game*****error*****error*****");
                    MsgHandler.Instance.Disconnect();
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
                        delegate(GameObject layer)
                        {
                            Alpha_MsgBox _mb = layer.GetComponent<Alpha_MsgBox>();
                            _mb.Init("chat_dup_login", "dialog_sclose");
                            _mb.SetCallback(OnErrorConfirm);
                        });
                    break;
                case (int)ErrorCode.NoLogin:
                    DebugLog.Log("player doesn't login, will reconnect Chat Server");
                    break;
                case (int)ErrorCode.NoLive:
            {
                Chat chat = new Chat();
                chat.channelName = "wisper";
                chat.bIsSystem = false;
                chat.bBroadCast = false;
                chat.bNeedChannelName = false;

                        chat.type = Common.ChatMessageType.ChatMessageType_Channel;
                        chat.content = LanguageSystem.Instance.IDTable.GetUIString("Chat_pri_fail");
                chat.time = System.DateTime.Now;
                AddChat(chat);
                break;
            }
        }
        }
        return true;
    }

    /// <summary>
    /// The result code follows the NullMsg header. On any code other than Sucess it returns false
    /// and nothing is marked logged in. On success it sends a heartbeat and joins the legion
    /// channel. The welcome line is added only when the list is empty, so a reconnect with history
    /// keeps it from repeating.
    /// </summary>
    private bool OnLoginAck(byte[] buffer)
    {
        int offset = Marshal.SizeOf(typeof(Protocol.NullMsg));
        int code = (int)Protocol.BytesToStruct(buffer, offset, typeof(int));
        if (code != (int)ErrorCode.Sucess)
        {
            return false;
        }
        MsgHandler.Instance.Logined = true;
        MsgHandler.Instance.SendHeart();
        EnterChannel();

        if (Chats.Count == 0)
        {
            Chat chat = new Chat();
            chat.bIsSystem = true;
            chat.channelName = "sys";
            chat.bBroadCast = false;
            chat.content = LanguageSystem.Instance.IDTable.GetUIString("chat_welcome");
            AddChat(chat);
        }

        return true;
    }

    /// <summary>
    /// Joins only the legion channel "Legion_&lt;id&gt;". It does nothing when the player has no
    /// legion or the id is 0. It is called after login and after every legion refresh.
    /// </summary>
    private void EnterChannel()
    {
         if (UserData.Instance.Legion == null||
             UserData.Instance.Legion.LegionID == 0)
        {
            return;
        }
         Protocol.EnterChannel req = new Protocol.EnterChannel(0);
         string channelname = "Legion_" + UserData.Instance.Legion.LegionID;

        Protocol.Message msg = new Protocol.Message();
         msg.AddObject(req);
         msg.AddString(channelname);

         MsgHandler.Instance.Send(msg);
         msg.Close();
    }

    private bool OnGetLiveFriendList(Byte[] buffer)
    {
        Protocol.FriendsListLive status = (Protocol.FriendsListLive)Protocol.BytesToStruct(buffer, typeof(Protocol.FriendsListLive));
        DebugLog.Log("Live Friends " + status.head.size + " " + status.m_n32FriendsCnt);
        return true;
    }

    /// <summary>
    /// The channel name follows the struct and a 4-byte prefix. Its length is head.size plus the
    /// byte size of the size field, minus the struct size, minus 4. For example, with a 4-byte size
    /// field, a 12-byte struct and head.size 20, the length is 8 bytes read from offset 16. The
    /// checks keep the read inside the buffer and return false otherwise.
    /// </summary>
    private bool OnEnterChannelSucess(Byte[] buffer)
    {
        Protocol.EnterChannelSucess ack = (Protocol.EnterChannelSucess)Protocol.BytesToStruct(buffer, typeof(Protocol.EnterChannelSucess));
        int offset = Marshal.SizeOf(typeof(Protocol.EnterChannelSucess));
        int length = (int)(ack.head.size + Marshal.SizeOf(ack.head.size.GetType()) - offset - 4);
        if (length < 0 || offset + 4 > buffer.Length || length > buffer.Length - offset - 4)
        {
            return false;
        }
        string channel = Encoding.UTF8.GetString(buffer, offset + 4, length);
        DebugLog.Log("Enter Channel " + channel + " Sucess");
        return true;
    }

    /// <summary>
    /// Same layout and length calculation as OnEnterChannelSucess. It only logs the failed channel
    /// name.
    /// </summary>
    private bool EnterChannelFailure(Byte[] buffer)
    {
        Protocol.EnterChannelFailure status = (Protocol.EnterChannelFailure)Protocol.BytesToStruct(buffer, typeof(Protocol.EnterChannelFailure));
        int offset = Marshal.SizeOf(typeof(Protocol.EnterChannelFailure));
        int length = (int)(status.head.size + Marshal.SizeOf(status.head.size.GetType()) - offset - 4);
        if (length < 0 || offset + 4 > buffer.Length || length > buffer.Length - offset - 4)
        {
            return false;
        }
        string channel = Encoding.UTF8.GetString(buffer, offset + 4, length);
        DebugLog.Log("Enter Channel " + channel + " Failure");
        return true;
    }

    /// <summary>
    /// Keyword carried in the content of a System-type direct message. "joinlegion" and "outlegion"
    /// refetch legion data over HTTP into OnAckUserLegion. "box" and "friend" bump UserData
    /// counters, and "pay" re-requests user info. Keywords without a case do nothing.
    /// </summary>
    private void OnServerNotification(Protocol.ServerToTarget ack)
    {
        switch (ack.content)
        {
            case "boss":
                {
                    UISystem.Instance.BroadcastMessage("OnFightEnd");
                    break;
                }
            case "joinlegion":
                {
                    HttpClient.Instance.Request("legion.php?do=GetUserLegion", null, OnAckUserLegion);
                    break;
                }
			case "exitlegion":
                {
                    break;
                }
            case "outlegion":
                {
                    HttpClient.Instance.Request("legion.php?do=GetUserLegion", null, OnAckUserLegion);
                    break;
                }
            case "box":
                {
                    UserData.Instance.Info.SalaryCount++;
                    break;
                }
            case "thieve":
                {
                    UISystem.Instance.Root.SendMessage("CreateThievesNotice");
                    break;
                }
            case "friend":
                {
                    UserData.Instance.Info.FriendApplyNum++;
                    break;
                }
            case "pay":
                {
                    UserData.Instance.RequestUserInfo();
                    break;
                }
        }
    }

    private void PopLegionHint()
    {
    }

    /// <summary>
    /// A network error or failure response leaves the legion untouched. Otherwise the legion is
    /// replaced and EnterChannel runs, which does nothing when the new id is 0. The UI is told
    /// whether the player left or joined, and a box shows the legion name as its format parameter.
    /// LegionID 0 selects the exit texts in both places.
    /// </summary>
    private void OnAckUserLegion(Response res)
    {
        if (res.NetError || !res.Success)
        {
            return;
        }

        UserData.Instance.Legion = new UserLegion(res.Data);
        EnterChannel();

        string[] formatinfo = new string[1];
        // 判断是否加入公会  UserData.Instance.Legion.LegionID = 0
        if (UserData.Instance.Legion.LegionID == 0)
        {
            formatinfo[0] = UserData.Instance.Legion.LegionName;
            UISystem.Instance.BroadcastMessage("Chat_RejectLegion");
        }
        else
        {
            formatinfo[0] = UserData.Instance.Legion.LegionName;
            UISystem.Instance.BroadcastMessage("Chat_EnterLegion");
        }
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
            delegate(GameObject layer)
            {
                Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
                if (UserData.Instance.Legion.LegionID == 0)
                {
                    msgbox.Init("chat_exitlegion", "dialog_sclose");
                }
                else
                {
                    msgbox.Init("chat_joinlegion", "dialog_sclose");
                }
                msgbox.setFormatInfo(formatinfo);
            }
            );
    }

    private void OnLegionBattle(Protocol.ServerToTarget ack)
    {
        DebugLog.Log("OnServerToTarget:  " + ack.src_name + "(" + ack.src_id + ") to " + ack.dst_name + " : " + ack.content);
        // The content string is passed as-is to UI listeners of OnLegionBattlePersonChange.
        UISystem.Instance.BroadcastMessage("OnLegionBattlePersonChange", ack.content);
    }

    private void OnWorldBossActive(Protocol.ServerToChannel ack)
    { 
        // Only raises the flag. No chat entry is created for this notice.
        UserData.Instance.Info.Boss = true;
    }

    private void OnWorldBossHP(Protocol.ServerToChannel ack)
    {
        // The content string goes unparsed to OnBossHPChange listeners.
        UISystem.Instance.BroadcastMessage("OnBossHPChange", ack.content);
    }

    /// <summary>
    /// Built here instead of through OnServerToChannel's shared tail, because its content must
    /// first be turned from JSON into display text. It uses the same rule for blanking "php"
    /// senders.
    /// </summary>
    private void OnWorldBossAward(Protocol.ServerToChannel ack)
    {
        Chat chat = new Chat();
        chat.bNeedChannelName = false;
        chat.channelName = "sys";
        chat.bIsSystem = true;
        chat.type = (Common.ChatMessageType)ack.m_n32MessageType;
        chat.srcUID = ack.src_id;
        chat.srcName = ack.src_name;
        if (ack.src_id.StartsWith("php") && ack.src_name == ack.src_id)
        {
            chat.srcName = string.Empty;
        }
        chat.dstName = ack.dst_name;
        chat.content = GetBossAwardMsg(ack.content);
        chat.time = System.DateTime.Now;
        AddChat(chat);
    }

    /// <summary>
    /// Expects JSON with a "RankAwards" array and an optional "LastAwards" object, each holding
    /// AwardType, AwardValue, NickName and Uid. RankAwards items also carry Honor. Types 1 to 3
    /// insert the raw value. Types 4 and 5 replace it with a card or rune link built from the
    /// database entry. Other types add only the newline. Each line template is filled with $0 as
    /// the player link, $1 as the value and $2 as honor.
    /// </summary>
    private string GetBossAwardMsg(string content)
    {
        string msg = LanguageSystem.Instance.IDTable.GetUIString("bossAwardBegin");

        JsonData json = LitJson.JsonMapper.ToObject(content);
        JsonData AwardJson = json["RankAwards"];
        for (int i = 0; i < AwardJson.Count; i++)
        {
            msg += "\n";
            int type = int.Parse(AwardJson[i]["AwardType"].ToString());
            string itemMsg = string.Empty;
            string value = AwardJson[i]["AwardValue"].ToString();
            switch (type)
            {
                case 1:
                    {
                        itemMsg = "bossAwardCoinLine";
                        break;
                    }
                case 2:
                    {
                        itemMsg = "bossAwardMoneyLine";
                        break;
                    }
                case 3:
                    {
                        itemMsg = "bossAwardNoteLine";
                        break;
                    }
                case 4:
                    {
                        itemMsg = "bossAwardLine"; 
                        string cardID = AwardJson[i]["AwardValue"].ToString();
                        CardInfo ci = CardDataBase.Instance.GetCardForID(cardID);
                        value = "<a href=\"event:card_"+ci.CardId+"\"><u>["+ci.CardName+"]</u></a>";
                        break;
                    }
                case 5:
                    {
                        itemMsg = "bossAwardLine";
                        string runeID = AwardJson[i]["AwardValue"].ToString();
						RuneInfo ri = RuneDataBase.Instance.GetRuneForID(runeID);
						value = "<a href=\"event:rune_" + ri.RuneId + "\"><u>[" + ri.RuneName + "]</u></a>";
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(itemMsg))
            {
                string[] param = new string[3];
                string nickname = AwardJson[i]["NickName"].ToString();
                string uid = AwardJson[i]["Uid"].ToString();
                param[0] = "<a href=\"event:user_"+uid+"\"><u>" + nickname + "</u></a>";
                param[1] = value;
                param[2] = AwardJson[i]["Honor"].ToString();

                string lineMsg = LanguageSystem.Instance.IDTable.GetUIString(itemMsg);
                msg += Common.FillString(lineMsg, param);
            }
        }
        if (json.Contains("LastAwards"))
        {
            msg += "\n";
            AwardJson = json["LastAwards"];
            int value = int.Parse(AwardJson["AwardType"].ToString());

            string itemMsg = "bossAwardEnd";
            // The award type is shown through the localized "Award_<type>" string followed
            // directly by the value. For example, type 2 with value 50 gives that string plus
            // "50".
            string type = LanguageSystem.Instance.IDTable.GetUIString("Award_" + value.ToString());
            string awardvalue = AwardJson["AwardValue"].ToString();
            string[] param = new string[2];
            string nickname = AwardJson["NickName"].ToString();
            string uid = AwardJson["Uid"].ToString();
            param[0] = "<a href=\"event:user_" + uid + "\"><u>" + nickname + "</u></a>";
            param[1] = type + awardvalue;

            string lineMsg = LanguageSystem.Instance.IDTable.GetUIString(itemMsg);
            msg += Common.FillString(lineMsg, param);
        }

        return msg;
    }


    /// <summary>
    /// The button result is ignored. Confirming the duplicate-login box always logs out.
    /// </summary>
    private void OnErrorConfirm(int ret)
    {
        GameClient.Instance.Logout();
    }
}
