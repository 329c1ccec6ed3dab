/*
 * Two screens for managing friends. FriendApplyInterface fetches pending friend applications,
 * builds one panel per application in a grid and tracks which one is selected. It sends agree or
 * reject for the selected one, then destroys every panel and fetches the list again.
 * FriendDetailInfo fills a detail view from the cached Friend record and offers whisper, delete
 * (after a confirmation box) and a free battle. Both screens set the refresh flag on the
 * friendList component of the screen that opened them after a successful change.
 */
using UnityEngine;

public class FriendApplyInterface : MonoBehaviour
{
	public GameObject m_objLabelFriendCnt;
	public GameObject m_objFriendPanel;
	public GameObject m_objGrids;
	string m_strSelectFriend;
	GameObject m_objSelectGameObject;
	/// <summary>
	/// Holds one panel per pending application, created in OnAckGetFriendsApply; both ack handlers
	/// destroy every entry and set this to null before fetching again.
	/// </summary>
	GameObject[] m_objFriends = null;
	public StringIDLabel m_strLabelFriendCnt;
	UIGrid m_ObjUIGrid = null;
	/// <summary>
	/// The screen passed to init. OnAckAgree calls GetComponent&lt;friendList&gt; on it, so init
	/// must have run with an object carrying that component before an agree succeeds.
	/// </summary>
	GameObject m_objLastInterface = null;
	/// <summary>
	/// Friend count shown on the label. It is read from UserData once in OnLoad and then only
	/// incremented locally by OnAckAgree.
	/// </summary>
	int m_n32CurFriendCnt;

	public void init(GameObject obj)
	{
		m_objLastInterface = obj;
	}

	void OnLoad(UISystem.LoadOperation op)
	{
		m_strLabelFriendCnt.stringID = "friendnum";
		// Marks the load as still in progress; the loading indicator is cleared by OnLoadOK at the
		// top of OnAckGetFriendsApply.
		op.bInLoading = true;
		
		m_ObjUIGrid = m_objGrids.GetComponent<UIGrid>();
		
		HttpClient.Instance.Request("friend.php?do=GetFriendApplys", null, OnAckGetFriendsApply);
		UISystem.Instance.ShowLoading(gameObject);

		//显示当前好友数量
		UILabel objLabel = m_objLabelFriendCnt.GetComponent<UILabel>();
		m_n32CurFriendCnt = UserData.Instance.Friends.FriendCnt;
		// Shows the current count over the maximum, e.g. 12 friends with a limit of 30 gives
		// "12/30".
		objLabel.text = m_n32CurFriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax.ToString();
	}

	void OnAckGetFriendsApply(Response res)
	{
		// OnLoadOK runs before any check, so the loading indicator also clears on the failure
		// paths that back out of the screen.
		UISystem.Instance.OnLoadOK(gameObject);

		if (res.Success == false || res.NetError)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}

		if (UserData.Instance.Info == null && UserData.Instance.Friends == null)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
		// With no applications, a message box is shown, and its callback leaves the screen.
		if (res.Data["FriendApplys"].Count == 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox message = layer.GetComponent<Alpha_MsgBox>();
				message.Init("curnobodysendapply", "dialog_sclose");
				message.SetCallback(OnPopWindow_NoFriendApply);
			});
		}
		else
		{
			// Init_ receives the row index, that row's JSON entry, this class name and this
			// object, and returns the object stored for later destruction.
			m_objFriends = new GameObject[res.Data["FriendApplys"].Count];
			for (int i = 0; i <m_objFriends.Length; ++i)
			{
				var temp = Instantiate(m_objFriendPanel) as GameObject;
				temp.transform.parent = m_objGrids.transform;
				temp.transform.localScale = Vector3.one;
				temp.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
				friendPanelControl_black FriendPanelControl = temp.GetComponent<friendPanelControl_black>();
				m_objFriends[i] = FriendPanelControl.Init_(i, res.Data["FriendApplys"][i], "FriendApplyInterface", gameObject);
			}
		
			// The grid is laid out now and again on the next tick by RefreshFriendList, which also
			// resets the scroll panel to its start.
			m_ObjUIGrid.Reposition();
			GameClient.Instance.NextTick(RefreshFriendList);
		}
	}

	void OnPopWindow_NoFriendApply(int ret)
	{
		UISystem.Instance.Backward(gameObject);
	}

	void RefreshFriendList()
	{
		// Expects the grid's parent transform to carry a UIDraggablePanel.
		UIDraggablePanel DraggablePanel = (m_objGrids.transform.parent).GetComponent<UIDraggablePanel>();
		DraggablePanel.ResetPosition();
		m_ObjUIGrid.Reposition();		
	}
	
	/// <summary>
	/// Records the selected application's uid and panel. When a different panel becomes selected,
	/// the previous one gets PrimaryColor() back; selecting the same panel again leaves it
	/// unchanged.
	/// </summary>
	public void SetSelectFriend(string Uid, GameObject obj)
	{
		//恢复上次选择好友的背景
		if (m_objSelectGameObject && m_objSelectGameObject != obj)
		{
			friendPanelControl_black temp = m_objSelectGameObject.GetComponent<friendPanelControl_black>();
			temp.PrimaryColor();
		}
		
		m_strSelectFriend = Uid;
		m_objSelectGameObject = obj;
	}
	void OnClickBackButton()
	{
		UISystem.Instance.Backward(gameObject);
	}

	/// <summary>
	/// Checks run in this order: data present, cached count at its maximum, local count at or above
	/// its maximum, then a selection exists. Both "full" boxes use OnPopWindow_NoFriendApply, so
	/// closing them leaves the screen.
	/// </summary>
	void OnAgree()
	{
		if(UserData.Instance.Info == null || UserData.Instance.Friends == null)
			return;
		if(UserData.Instance.Info.FriendCountMax == UserData.Instance.Friends.FriendCnt)
		{
			DebugLog.Log("FriendCountMax == CurFriendCnt");
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox message = layer.GetComponent<Alpha_MsgBox>();
				message.Init("haoyouyiman", "dialog_sclose");
				message.SetCallback(OnPopWindow_NoFriendApply);
			});
			return;
		}
		
		// Uses >= against the local counter, which OnAckAgree raises without changing the cached
		// FriendCnt checked just above.
		if(m_n32CurFriendCnt >= UserData.Instance.Info.FriendCountMax)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox message = layer.GetComponent<Alpha_MsgBox>();
				message.Init("haoyouyiman", "dialog_sclose");
				message.SetCallback(OnPopWindow_NoFriendApply);
			});
			return ;
		}

		if(m_strSelectFriend == null || m_strSelectFriend == string.Empty)
			return;
		WWWForm strFrom = new WWWForm();
		strFrom.AddField("ApplyUid", m_strSelectFriend);
		strFrom.AddField("type", "agree");
		HttpClient.Instance.Request("friend.php?do=DisposeFriendApply", strFrom, OnAckAgree);

		// The loading indicator stays up through a successful ack and the refetch it starts, until
		// OnAckGetFriendsApply clears it.
		UISystem.Instance.ShowLoading(gameObject);
	}

	void OnAckAgree(Response res)
	{
		
		// On failure only the loading indicator is cleared, and the panels and selection are left
		// as they were.
		if (res.NetError || res.Success == false)
		{
			UISystem.Instance.OnLoadOK(gameObject);
			DebugLog.Log("agree friend apply failure");
			return;
		}
		
		if (m_objFriends != null)
		{
			for (int i = 0; i < m_objFriends.Length; ++i)
			{
				Destroy(m_objFriends[i]);
			}
		}
		
		//通知FriendList刷新
		friendList tempCom = m_objLastInterface.GetComponent<friendList>();
		tempCom.setRefresh(true);
		
		//更改好友数量
		UILabel objLabel = m_objLabelFriendCnt.GetComponent<UILabel>();
		m_n32CurFriendCnt++;
		// For example, 12 becomes 13 and the label reads "13/30" with a limit of 30.
		objLabel.text = m_n32CurFriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax.ToString();
		
		m_objFriends = null;
		// The selection is cleared because its panel was just destroyed; otherwise SetSelectFriend
		// would call into a destroyed object.
		m_strSelectFriend = null;
		m_objSelectGameObject = null;
		//重新申请数据
		HttpClient.Instance.Request("friend.php?do=GetFriendApplys", null, OnAckGetFriendsApply);
	}

	/// <summary>
	/// Rejects the selected application. Unlike OnAgree, it makes no friend-limit check, and an
	/// empty selection does nothing.
	/// </summary>
	void OnDelete()
	{
		if(m_strSelectFriend == null || m_strSelectFriend == string.Empty)
			return;
		WWWForm strFrom = new WWWForm();
		strFrom.AddField("ApplyUid", m_strSelectFriend);
		strFrom.AddField("type", "reject");
		HttpClient.Instance.Request("friend.php?do=DisposeFriendApply", strFrom, OnAckDelete);
		
		UISystem.Instance.ShowLoading(gameObject);
	}

	/// <summary>
	/// Same flow as OnAckAgree, but the friend count and the friend list screen are left untouched.
	/// </summary>
	void OnAckDelete(Response res)
	{
		if (res.NetError || res.Success == false)
		{
			UISystem.Instance.OnLoadOK(gameObject);
			DebugLog.Log("delete friend apply failure");
			return;
		}
		
		if (m_objFriends != null)
		{
			for (int i = 0; i < m_objFriends.Length; ++i)
			{
				Destroy(m_objFriends[i]);
			}
		}

		m_objFriends = null;
		m_strSelectFriend = null;
		m_objSelectGameObject = null;
		//重新申请数据
		HttpClient.Instance.Request("friend.php?do=GetFriendApplys", null, OnAckGetFriendsApply);
	}
}

/// <summary>
/// Detail view for one friend. Init must run first, because the button handlers look the friend up
/// again by m_strFriendId and return if it is no longer cached.
/// </summary>
public class FriendDetailInfo : MonoBehaviour
{
	/// <summary>
	/// Entries 0 and 1 get a 40x40 font size when the language is "en".
	/// </summary>
	public GameObject[] buttonTag = new GameObject[2];
	public GameObject m_objNameLabel;
	public GameObject m_objWinRageLabel;
	public GameObject m_objLevelLabel;
	public GameObject m_objRankLabel;
	public GameObject m_objHeaderPic;
	public GameObject m_objHeaderBgPic;
	public GameObject m_objLastLoginLabel;
	public GameObject m_objLegionName;
	public GameObject m_objCoins;
	public GameObject m_objFriends;
	GameObject m_objFriendListInterface;
	string m_strFriendId;
	public void Init(GameObject obj, string friendid)
	{
		m_strFriendId = friendid;
		m_objFriendListInterface = obj;
		Friend friend = UserData.Instance.Friends.GetFriend(friendid);
		UILabel label = null;
		
		label = m_objNameLabel.GetComponent<UILabel>();
		label.text = friend.Name;
		
		label = m_objWinRageLabel.GetComponent<UILabel>();
		// The win rate is truncated to an int for the test, so 0.6 shows "-" while 1.2 shows
		// "1.2%".
		if(0 == (int)friend.WinRate)
		{
			label.text = "-";
		}
		else
		{
			label.text = friend.WinRate + "%";
		}
		
		label = m_objLevelLabel.GetComponent<UILabel>();
		label.text = "Lv " + friend.Level.ToString();
		
		label = m_objRankLabel.GetComponent<UILabel>();
		label.text = friend.Rank.ToString();

		if(GameClient.Instance.m_strLanguage == "en")
		{
			m_objRankLabel.transform.localPosition = new Vector3(486.5f, -33.0f, 0.0f);
			buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(40, 40);
			buttonTag[1].GetComponent<StringIDLabel>().FontSize = new Vector2(40, 40);
			m_objWinRageLabel.transform.localPosition = new Vector3(253.99f, -33.0f, 0.0f);
		}

		UITexture objTexture = m_objHeaderPic.GetComponent<UITexture>();
		string strPath = Common.GetCardHeadPath(friend.Avatar, friend.Sex);
		
		// The avatar texture is assigned only when the asynchronous load calls back.
		ResourceSystem.Load (strPath, delegate(UnityEngine.Object asset) {
			objTexture.mainTexture = asset as Texture;
		});
		
		// The header background is swapped only when all three conditions hold, e.g. VipLevel 5
		// and VipEffect "2" select sprite "head2"; VipEffect must parse as an int.
		if (friend.isHideVip && 3 < friend.VipLevel && int.Parse(friend.VipEffect) > 0)
		{
			string strSprieteName = "head" + friend.VipEffect;
			UISprite background = m_objHeaderBgPic.GetComponent<UISprite>();
			background.spriteName = strSprieteName;
		}

		// This one-element array is refilled and passed to Format for friend count, legion, coins
		// and last login in turn.
		string[] values = new string[1];
		StringIDLabel IDLabel = m_objFriends.GetComponent<StringIDLabel>();
		values[0] = friend.FriendNum + "/" + friend.FriendNumMax;
		IDLabel.Format(values);
		
		IDLabel = m_objLegionName.GetComponent<StringIDLabel>();
		// An empty legion name shows the localised "noneLegion" string instead.
		if(friend.LegionName == string.Empty)
		{
			values[0] = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("noneLegion");
		}
		else
		{
			values[0] = friend.LegionName;
		}
		IDLabel.Format(values);

		
		IDLabel = m_objCoins.GetComponent<StringIDLabel>();
		values[0] = friend.Coins;
		IDLabel.Format(values);

		
		IDLabel = m_objLastLoginLabel.GetComponent<StringIDLabel>();
		values[0] = friend.LastLogin;
		IDLabel.Format(values);

	}

	void OnBackButton()
	{
		UISystem.Instance.Backward(gameObject);
	}

	void OnSecretButton()
	{
		Friend friend = UserData.Instance.Friends.GetFriend(m_strFriendId);
		if (friend == null)
			return;

		// Broadcasts a whisper request carrying the friend's UID, then returns to the root screen.
		UISystem.Instance.BroadcastMessage("OnWisperToFriend", friend.UID);
		UISystem.Instance.BacktoRoot();
	}

	void OnDeleteFriend()
	{
		UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
		{
			Agree_Cancel_MsgBox message = layer.GetComponent<Agree_Cancel_MsgBox>();
			message.Init("deletefriendconfirm");
			message.SetCallback(OnAgreeToDeleteFriend);
		});
	}

	void OnAckDeleteFriend(Response res)
	{
		// On failure the screen stays open and the friend list is not flagged.
		if (res.NetError || res.Success == false)
		{
			DebugLog.Log("delete freind failure");
			return;
		}

		//通知调用者刷新
		friendList tempCom = m_objFriendListInterface.GetComponent<friendList>();
		tempCom.setRefresh(true);

		UISystem.Instance.Backward(gameObject);
	}

	void OnAgreeToDeleteFriend(int ret)
	{
		Friend friend = UserData.Instance.Friends.GetFriend(m_strFriendId);
		if(friend == null)
			return;

		// A result of 0 from the confirmation box cancels; any other value sends the DelFriend
		// request with the friend's UID.
		if(0 == ret)
		{
			return;
		}
		else
		{
			WWWForm strFrom = new WWWForm();
			strFrom.AddField("FUid", friend.UID);
			HttpClient.Instance.Request("friend.php?do=DelFriend", strFrom,OnAckDeleteFriend);
		}
	}

	void OnPVPButton()
	{
		Friend friend = UserData.Instance.Friends.GetFriend(m_strFriendId);
		if (friend == null)
			return;

		// Opens the battle layer and starts a free battle against this friend's UID.
		UISystem.Instance.CreateLayer("Battle/BattleGround", delegate(GameObject layer)
		{
			BattleGround script = layer.GetComponent<BattleGround>();
            //好友对战需要传递一个参数，表明对战的好友id。此参数在logic里面用。
			script.StartFreeBattle(new BattleGround.BattleCallback(OnBattleResult), friend.UID, false);
		});
	}

	void OnBattleResult(bool bWin, LitJson.JsonData result)
	{
		if (result == null)
			return;
	}
}
