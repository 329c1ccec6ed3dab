/*
 * Drives a tournament screen with two parallel tracks, a coin track and a cash track, which differ
 * mainly in the JSON key read ("coins" or "cash") and the type code "1" or "2" sent to the server.
 * Loading requests melee.php GetInfo. The reply's isApply value for each track picks which status
 * label and which of three buttons show, and stores a BtnType that the click handlers later branch
 * on. A click then fetches records, fetches the player's card group, or confirms and sends an
 * Apply request, each with its own reply handler. The shared TournamentLogicData singleton
 * receives the track type and a status number along the way.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// 精英争夺赛
/// </summary>
public class TournamentMainInterface : MonoBehaviour
{
	/// <summary>
	/// Of each track's three status labels, isApply 0, 3, 4 and 5 each switch exactly one on and
	/// the other two off; isApply 1 and 2 leave them as they are.
	/// </summary>
	public StringIDLabel m_lbStatusCoinDisable;
	public StringIDLabel m_lbStatusCoinOver;
	public StringIDLabel m_lbStatusCoinBeing;
	public StringIDLabel m_lbStatusCashDisable;
	public StringIDLabel m_lbStatusCashOver;
	public StringIDLabel m_lbStatusCashBeing;
	public UILabel      m_labelCoins;
	public UILabel      m_labelCash;
	/// <summary>
	/// The M, L and C buttons pair with Mashangbaoming, Liaojiesaikuang and Chakancansaikazu in
	/// every assignment below. isApply 0 to 4 each leave exactly one of a track's three buttons
	/// active.
	/// </summary>
	public UIButton     m_uiBtnCoinM;
	public UIButton     m_uiBtnCoinL;
	public UIButton     m_uiBtnCoinC;
	public UIButton     m_uiBtnCashM;
	public UIButton     m_uiBtnCashL;
	public UIButton     m_uiBtnCashC;
	// 红按钮类型 1：馬上報名      2：瞭解赛况      3:查看参赛卡组
	private enum BtnType
	{
		Mashangbaoming = 0,
		Liaojiesaikuang = 1,
		Chakancansaikazu = 2
	}
	/// <summary>
	/// Read by OnClickCheckInCoin and OnClickCheckInCash to choose their branch. It starts as
	/// Mashangbaoming, the enum's zero value, until a reply sets it.
	/// </summary>
	private BtnType m_redCoinType;
	private BtnType m_redCashType;

	public GameObject   m_objWinnerCoin;
	public GameObject   m_objWinnerCash;
	public UILabel      m_labelNameCoin;
	public UILabel      m_labelNameCash;
	public UITexture    m_uiSpritePicCoin;
	public UITexture    m_uiSpritePicCash;        // 默认头像精灵
	public UITexture    m_uiTexturePicCoin;
	public UITexture    m_uiTexturePicCash;       // 获得的头像精灵
	public UILabel      m_labelWinnerCoin;
	public UILabel      m_labelWinnerCash;
	public UILabel      m_labelCountDownCoin;
	public UILabel      m_labelCountDownCash;
	/// <summary>
	/// Seconds left on each track's countdown. RefreshCoinTime and RefreshCashTime decrement these
	/// once per second until they reach zero.
	/// </summary>
	private int         m_n32CountDownCoin = 0;
	private int         m_n32CountDownCash = 0;
	/// <summary>
	/// Text that OnClickDetailCoin and OnClickDetailCash pass to EventDetailInterface.
	/// </summary>
	private string 		m_strContentCoin = null;
	private string 		m_strContentCash = null;
	/// <summary>
	/// The whole GetInfo reply, kept so the click handlers can recheck isApply later. It stays null
	/// until a successful reply arrives.
	/// </summary>
	private JsonData 	m_JsData = null;

	void OnLoad( UISystem.LoadOperation op )
	{
		// Marks the load as pending. OnAckMeleeInfo ends it by calling OnLoadOK once the server
		// answers.
		op.bInLoading = true;
		HttpClient.Instance.Request("melee.php?do=GetInfo", null, OnAckMeleeInfo);
	}

	void OnAckMeleeInfo(Response res)
	{
		// Called before the success check, so the loading state closes even when a failed reply
		// sends the screen back.
		UISystem.Instance.OnLoadOK( gameObject );
		if( !res.Success || res.NetError )
		{
			UISystem.Instance.Backward( gameObject );
			return;
		}
		m_JsData = res.Data;
		if( res.Data.Contains("coins") )
		{
			m_strContentCoin = res.Data["coins"]["Details"].ToString();
			// This overwrites the Details value just read, so the localized string under
			// "daluandouxiangqing" is what the detail popup finally shows.
			m_strContentCoin = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("daluandouxiangqing");
			// isApply is compared as a string. Any value other than "0" to "5" changes no label,
			// button or BtnType; only the entry fee below is still written.
			if( res.Data["coins"]["isApply"].ToString() == "0" )
			{
				m_lbStatusCoinBeing.gameObject.SetActive(true);
				m_lbStatusCoinDisable.gameObject.SetActive(false);
				m_lbStatusCoinOver.gameObject.SetActive(false);

				m_redCoinType = BtnType.Liaojiesaikuang;
				m_uiBtnCoinL.gameObject.SetActive(true);
				m_uiBtnCoinM.gameObject.SetActive(false);
				m_uiBtnCoinC.gameObject.SetActive(false);
			}
			else if( res.Data["coins"]["isApply"].ToString() == "1" )
			{
				// CountDown must parse as an integer or int.Parse throws. The field is set before
				// ShowResultCoin because that method formats from the field, not from its
				// countdown argument.
				m_n32CountDownCoin = int.Parse(res.Data["coins"]["CountDown"].ToString());
				ShowResultCoin(res.Data["coins"]["Winner"].ToString(), res.Data["coins"]["Avatar"].ToString(),
					res.Data["coins"]["Sex"].ToString(), res.Data["coins"]["Bonus"].ToString(),  res.Data["coins"]["CountDown"].ToString());

				m_redCoinType = BtnType.Mashangbaoming;
				m_uiBtnCoinL.gameObject.SetActive(false);
				m_uiBtnCoinM.gameObject.SetActive(true);
				m_uiBtnCoinC.gameObject.SetActive(false);
			}
			else if( res.Data["coins"]["isApply"].ToString() == "2" )
			{
				m_n32CountDownCoin = int.Parse(res.Data["coins"]["CountDown"].ToString());
				ShowResultCoin(res.Data["coins"]["Winner"].ToString(), res.Data["coins"]["Avatar"].ToString(),
					res.Data["coins"]["Sex"].ToString(), res.Data["coins"]["Bonus"].ToString(),  res.Data["coins"]["CountDown"].ToString());

				// After this, a click on the coin track asks the server for the player's card
				// group rather than applying.
				m_redCoinType = BtnType.Chakancansaikazu;
				m_uiBtnCoinL.gameObject.SetActive(false);
				m_uiBtnCoinM.gameObject.SetActive(false);
				m_uiBtnCoinC.gameObject.SetActive(true);
			}
			else if( res.Data["coins"]["isApply"].ToString() == "3" )
			{
				m_lbStatusCoinBeing.gameObject.SetActive(false);
				m_lbStatusCoinDisable.gameObject.SetActive(false);
				m_lbStatusCoinOver.gameObject.SetActive(true);

				m_redCoinType = BtnType.Liaojiesaikuang;
				m_uiBtnCoinL.gameObject.SetActive(true);
				m_uiBtnCoinM.gameObject.SetActive(false);
				m_uiBtnCoinC.gameObject.SetActive(false);
			}
			else if( res.Data["coins"]["isApply"].ToString() == "4" )
			{
				m_lbStatusCoinBeing.gameObject.SetActive(false);
				m_lbStatusCoinDisable.gameObject.SetActive(true);
				m_lbStatusCoinOver.gameObject.SetActive(false);

				m_redCoinType = BtnType.Liaojiesaikuang;
				m_uiBtnCoinL.gameObject.SetActive(true);
				m_uiBtnCoinM.gameObject.SetActive(false);
				m_uiBtnCoinC.gameObject.SetActive(false);
			}
			else if( res.Data["coins"]["isApply"].ToString() == "5" )
			{
				// For "5" only the status labels change; the buttons and m_redCoinType keep their
				// earlier values.
				m_lbStatusCoinBeing.gameObject.SetActive(false);
				m_lbStatusCoinDisable.gameObject.SetActive(true);
				m_lbStatusCoinOver.gameObject.SetActive(false);
			}

			// OnAckApplyCoin later reads this label back with int.Parse to deduct the fee, so
			// EntryFee has to be an integer string.
			m_labelCoins.text = res.Data["coins"]["EntryFee"].ToString();
		}
		// Mirrors the coin block, reading the "cash" key and driving the cash labels, buttons and
		// countdown.
		if( res.Data.Contains("cash") )
		{
			m_strContentCash = res.Data["cash"]["Details"].ToString();
			m_strContentCash = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("daluandouxiangqing");
			if( res.Data["cash"]["isApply"].ToString() == "0" )
			{
				m_lbStatusCashBeing.gameObject.SetActive(true);
				m_lbStatusCashDisable.gameObject.SetActive(false);
				m_lbStatusCashOver.gameObject.SetActive(false);

				m_redCashType = BtnType.Liaojiesaikuang;
				m_uiBtnCashL.gameObject.SetActive(true);
				m_uiBtnCashC.gameObject.SetActive(false);
				m_uiBtnCashM.gameObject.SetActive(false);
			}
			else if( res.Data["cash"]["isApply"].ToString() == "1" )
			{
				m_n32CountDownCash = int.Parse(res.Data["cash"]["CountDown"].ToString());
				ShowResultCash(res.Data["cash"]["Winner"].ToString(), res.Data["cash"]["Avatar"].ToString(),
					res.Data["cash"]["Sex"].ToString(), res.Data["cash"]["Bonus"].ToString(),  res.Data["cash"]["CountDown"].ToString());

				m_redCashType = BtnType.Mashangbaoming;
				m_uiBtnCashL.gameObject.SetActive(false);
				m_uiBtnCashC.gameObject.SetActive(false);
				m_uiBtnCashM.gameObject.SetActive(true);
			}
			else if( res.Data["cash"]["isApply"].ToString() == "2" )
			{
				m_n32CountDownCash = int.Parse(res.Data["cash"]["CountDown"].ToString());
				ShowResultCash(res.Data["cash"]["Winner"].ToString(), res.Data["cash"]["Avatar"].ToString(),
					res.Data["cash"]["Sex"].ToString(), res.Data["cash"]["Bonus"].ToString(),  res.Data["cash"]["CountDown"].ToString());

				m_redCashType = BtnType.Chakancansaikazu;
				m_uiBtnCashL.gameObject.SetActive(false);
				m_uiBtnCashC.gameObject.SetActive(true);
				m_uiBtnCashM.gameObject.SetActive(false);
			}
			else if( res.Data["cash"]["isApply"].ToString() == "3" )
			{
				m_lbStatusCashBeing.gameObject.SetActive(false);
				m_lbStatusCashDisable.gameObject.SetActive(false);
				m_lbStatusCashOver.gameObject.SetActive(true);

				m_redCashType = BtnType.Liaojiesaikuang;
				m_uiBtnCashL.gameObject.SetActive(true);
				m_uiBtnCashC.gameObject.SetActive(false);
				m_uiBtnCashM.gameObject.SetActive(false);
			}
			else if( res.Data["cash"]["isApply"].ToString() == "4" )
			{
				m_lbStatusCashBeing.gameObject.SetActive(false);
				m_lbStatusCashDisable.gameObject.SetActive(true);
				m_lbStatusCashOver.gameObject.SetActive(false);

				m_redCashType = BtnType.Liaojiesaikuang;
				m_uiBtnCashL.gameObject.SetActive(true);
				m_uiBtnCashC.gameObject.SetActive(false);
				m_uiBtnCashM.gameObject.SetActive(false);
			}
			else if( res.Data["cash"]["isApply"].ToString() == "5" )
			{
				m_lbStatusCashBeing.gameObject.SetActive(false);
				m_lbStatusCashDisable.gameObject.SetActive(true);
				m_lbStatusCashOver.gameObject.SetActive(false);
			}

			m_labelCash.text = res.Data["cash"]["EntryFee"].ToString();
		}

		// Without an includeInactive argument, GetComponentsInChildren returns only sprites on
		// active objects, so this runs after the SetActive toggles above. Sprites from the
		// "ui_text" atlas are resized to their native pixel size.
		var spriteList = transform.GetComponentsInChildren<UISprite>();
		foreach( var sp in spriteList )
		{
			if (sp.atlas.name != "ui_text")
				continue;
			sp.MakePixelPerfect();
		}
	}

	// 有历史记录显示历史记录
	private void ShowResultCoin( string name, string avatar, string sex, string bonus, string countdown)
	{
		// 设置可视状态
		m_objWinnerCoin.SetActive(true);

		// The label is filled at once because InvokeRepeating below first fires only after one
		// second.
		m_labelWinnerCoin.text = bonus;
		m_labelCountDownCoin.text = ShowTime(m_n32CountDownCoin);

		// RefreshCoinTime first runs one second from now and then every second, until it cancels
		// itself at zero.
		InvokeRepeating("RefreshCoinTime", 1.0f, 1.0f);
		// With no winner name, the name is cleared and the avatar texture is hidden, while the
		// default sprite keeps whatever state it had.
		if (string.IsNullOrEmpty(name))
		{
			m_labelNameCoin.text = string.Empty;

			m_uiTexturePicCoin.gameObject.SetActive(false);
			return;
		}
		m_labelNameCoin.text = name;
		// With a name, the default sprite is hidden and the avatar head is loaded into the
		// texture. If the loaded asset is not a Texture, the "as" cast assigns null.
		m_uiSpritePicCoin.gameObject.SetActive(false);
		ResourceSystem.Load(Common.GetCardHeadPath(avatar, sex),
		                    delegate(Object asset) { m_uiTexturePicCoin.mainTexture = asset as Texture; });
	}

	// 有历史记录显示历史记录
	private void ShowResultCash( string name, string avatar, string sex, string bonus, string countdown)
	{
		// 设置可视状态
		m_objWinnerCash.SetActive(true);

		// Same flow as ShowResultCoin, using the cash fields and RefreshCashTime.
		m_labelWinnerCash.text = bonus;
		m_labelCountDownCash.text = ShowTime(m_n32CountDownCash);

		InvokeRepeating("RefreshCashTime", 1.0f, 1.0f);
		if (string.IsNullOrEmpty(name))
		{
			m_labelNameCash.text = string.Empty;

			m_uiTexturePicCash.gameObject.SetActive(false);
			return;
		}
		m_labelNameCash.text = name;
		m_uiSpritePicCash.gameObject.SetActive(false);
		ResourceSystem.Load(Common.GetCardHeadPath(avatar, sex),
		                    delegate(Object asset) { m_uiTexturePicCash.mainTexture = asset as Texture; });
	}

	private void RefreshCashTime()
	{
		// Once the count reaches zero, the repeat is cancelled and the label keeps its last text,
		// "00:00".
		if (m_n32CountDownCash > 0)
		{
			--m_n32CountDownCash;
			m_labelCountDownCash.text = ShowTime(m_n32CountDownCash);
		}
		else
			CancelInvoke("RefreshCashTime");
	}


	private void RefreshCoinTime()
	{
		if (m_n32CountDownCoin > 0)
		{
			--m_n32CountDownCoin;
			m_labelCountDownCoin.text = ShowTime(m_n32CountDownCoin);
		}
		else
			CancelInvoke("RefreshCoinTime");
	}
	/// <summary>
	/// Formats seconds as [HH:]MM:SS. For example, 3725 gives hours "1", minutes "2" and seconds
	/// "5", so "01:02:05". 59 gives "00:59", and 36000 gives "10:00:00".
	/// </summary>
	string ShowTime(int t)
	{
		string str = null;
		string strHour = (t/3600).ToString();
		string strMinute = (t%3600/60).ToString();
		string strSecond = (t%3600%60).ToString();
		// Hours of 10 or more are used as is, 1 to 9 get a leading zero, and 0 is left out. In
		// that last case str is still null, and C# concatenation treats null as empty.
		if (strHour.Length >= 2)
		{
			str = strHour + ":";
		}
		else if (strHour != "0" && strHour.Length == 1)
		{
			str = "0" + strHour + ":";
		}
		// Minutes and seconds are both below 60 for a non-negative t, so each is one or two
		// digits. A single digit is padded to two.
		if (strMinute.Length == 2)
		{
			str += strMinute + ":";
		}
		else
		{
			str += "0" + strMinute + ":";
		}

		if (strSecond.Length == 2)
		{
			str += strSecond;
		}
		else
		{
			str += "0" + strSecond;
		}
		return str;
	}

////////////////////////////////////////////////////////////////////////
	bool JoinLimit()
	{
		// Players below level 15 get a rejection box instead of the signup confirmation, and the
		// caller does nothing further.
		if( UserData.Instance.Info.Level < 15)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",(GameObject layer) =>
			                                   {
				Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
				msgbox.Init("cardfightLevelReject", "dialog_sclose");
			});
			return false;
		}
		return true;
	}
	/// <summary>
	/// 点击金币赛按钮
	/// </summary>
	void OnClickCheckInCoin()
	{
		// The track type is stored before branching, so every path, including the notice-only one,
		// records coin as the current track.
		Singleton<TournamentLogicData>.Instance.type = "1";
		if( m_redCoinType == BtnType.Liaojiesaikuang )
		{
			// Rechecks the stored reply: for isApply "4", a notice is shown instead of requesting
			// the record.
			if( m_JsData["coins"]["isApply"].ToString() == "4" )
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",(GameObject layer) =>
				                                   {
					Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
					msgbox.Init("cardFightNotEnoughPeople", "dialog_sclose");
				});
			}
			else
			{
				WWWForm form = new WWWForm();
				form.AddField("type", "1");
				// The loading overlay shown here is closed by OnLoadOK in OnAckCheckInCoin.
				HttpClient.Instance.Request("melee.php?do=GetRecord",form,OnAckCheckInCoin);
				UISystem.Instance.ShowLoading(gameObject);
			}
		}
		else if( m_redCoinType == BtnType.Chakancansaikazu )
		{
			WWWForm form = new WWWForm();
			// Unlike GetRecord and Apply, this request also sends the player's UID.
			form.AddField("Uid",UserData.Instance.Info.UID);
			form.AddField("type", "1");
			HttpClient.Instance.Request("melee.php?do=GetCardGroup",form,OnPreviewAckTournamentCardGroup_Coin);
		}
		else				// Mashangbaoming
		{
			// The Apply request is sent only after the level check passes and the confirmation box
			// calls back with 1.
			if (JoinLimit())
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox",(GameObject layer) =>
				                                   {
					Agree_Cancel_MsgBox msgbox = layer.GetComponent<Agree_Cancel_MsgBox>();
					msgbox.Init("goldCardFightApplyConfirm");
					msgbox.SetCallback(OnClickSureCoin);
				});
			}
		}
	}

	private void OnClickSureCoin(int ret)
	{
		// Only a callback value of 1 sends Apply; any other value does nothing.
		if( ret == 1 )
		{
			WWWForm form = new WWWForm();
			form.AddField("type", "1");
			HttpClient.Instance.Request("melee.php?do=Apply",form,OnAckApplyCoin);
			UISystem.Instance.ShowLoading( gameObject );
		}
	}

	void OnAckApplyCoin(Response res)
	{
		UISystem.Instance.OnLoadOK( gameObject );
		if( res.NetError || !res.Success )
			return;
		// Deducts the entry fee locally from the label text. The button then switches to
		// Chakancansaikazu, so the next click fetches the card group.
		UserData.Instance.Info.Coins -= int.Parse(m_labelCoins.text);
		m_redCoinType = BtnType.Chakancansaikazu;
		m_uiBtnCoinL.gameObject.SetActive(false);
		m_uiBtnCoinM.gameObject.SetActive(false);
		m_uiBtnCoinC.gameObject.SetActive(true);
		Singleton<TournamentLogicData>.Instance.status = 2;
		JsonData d = res.Data;

		// Shows the dealt cards from CardAll. The callback opens ChangeCardsInterface for track
		// "1" with the ResetTime and ResetPrice values, read from the reply d captured here.
		IxleniaCardDetails.CreateTournamentCards(d["CardAll"].ToString(), "10",null, delegate(string id, int btnid)
		                                        {
			UISystem.Instance.CreateLayer("Arena/Tournament/ChangeCardsInterface", (GameObject layer) =>{
				ChangeCardsInterface script = layer.GetComponent<ChangeCardsInterface>();
				script.SetCards("1", d["CardAll"].ToString(), int.Parse(d["ResetTime"].ToString()),int.Parse(d["ResetPrice"].ToString()));
			});
		});
	}
	void OnAckCheckInCoin(Response res)
	{
		UISystem.Instance.OnLoadOK( gameObject );

		if( res.NetError || !res.Success )
			return;
		// An empty record shows the no-record notice, but only while the track is still
		// Liaojiesaikuang.
		if( res.Data.Count == 0 )
		{
			if( m_redCoinType == BtnType.Liaojiesaikuang )
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",(GameObject layer) =>
				                                   {
					Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
					msgbox.Init("noCardFightTips", "dialog_sclose");
				});
			}
		}
		else
		{
			// Status 1 is set before the info layer opens with the record data and track "1".
			Singleton<TournamentLogicData>.Instance.status = 1;
			UISystem.Instance.CreateLayer("Arena/Tournament/TournamentInfoInterface", (GameObject obj) =>{
				obj.GetComponent<TournamentInfoInterface>().Init(res.Data, "1");
			});
		}
	}

	void OnClickCheckInCash()
	{
		Singleton<TournamentLogicData>.Instance.type = "2";
		if( m_redCashType == BtnType.Liaojiesaikuang )
		{
			// Same notice check as the coin track, using the cash entry of the stored reply.
			if( m_JsData["cash"]["isApply"].ToString() == "4" )
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",(GameObject layer) =>
				                                   {
					Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
					msgbox.Init("cardFightNotEnoughPeople", "dialog_sclose");
				});
			}
			else
			{
				WWWForm form = new WWWForm();
				form.AddField("type", "2");
				HttpClient.Instance.Request("melee.php?do=GetRecord",form,OnAckCheckInCash);
				UISystem.Instance.ShowLoading(gameObject);
			}
		}
		else if( m_redCashType == BtnType.Chakancansaikazu )
		{
			WWWForm form = new WWWForm();
			form.AddField("Uid",UserData.Instance.Info.UID);
			form.AddField("type", "2");
			HttpClient.Instance.Request("melee.php?do=GetCardGroup",form,OnPreviewAckTournamentCardGroup_Cash);
		}
		else
		{
			// Same level check and confirmation flow as the coin track, ending in OnClickSureCash.
			if (JoinLimit())
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox",(GameObject layer) =>
				                                   {
					Agree_Cancel_MsgBox msgbox = layer.GetComponent<Agree_Cancel_MsgBox>();
					msgbox.Init("cashCardFightApplyConfirm");
					msgbox.SetCallback(OnClickSureCash);
				});
			}
		}
	}

	private void SetCards(JsonData m_JsData)
	{
		string selectCards = null;
		// Builds "Other_Prize" when either id is non-empty; otherwise selectCards stays null. For
		// example, OtherCardId "12_34" and PrizeCardId "56" give "12_34_56".
		if( m_JsData["OtherCardId"].ToString() != string.Empty ||
		   m_JsData["PrizeCardId"].ToString() != string.Empty )
		{
			selectCards= m_JsData["OtherCardId"].ToString();
			selectCards += "_";
			selectCards += m_JsData["PrizeCardId"].ToString();

		}
		UISystem.Instance.CreateLayer("Arena/Tournament/SetCardInterface",(GameObject obj) =>{
			obj.GetComponent<SetCardInterface>().Init(m_JsData["CardAll"].ToString(), selectCards, m_JsData["PrizeCardId"].ToString());
		});
	}


	void OnPreviewAckTournamentCardGroup_Coin(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if( res.NetError || !res.Success )
			return;
		// An empty PrizeCardId leads to SetCards for card selection; otherwise the saved card
		// group is shown.
		string[] strArr = res.Data["OtherCardId"].ToString().Split('_');
		if( res.Data["PrizeCardId"].ToString() == string.Empty ||
		   strArr.Length == 0)
		{
			SetCards(res.Data);
		}
		else
		{
			UISystem.Instance.CreateLayer("Arena/Tournament/TournamentCardGroupInterface",(GameObject obj) =>{
				obj.GetComponent<TournamentCardGroupInterface>().Init(UserData.Instance.Info.UID, "1",false);
				// Status 3 is set inside the layer callback, so it changes only once the layer has
				// been created.
				Singleton<TournamentLogicData>.Instance.status = 3;
			});
		}
	}

	void OnPreviewAckTournamentCardGroup_Cash(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if( res.NetError || !res.Success )
			return;
		// Same decision as the coin handler, but the card group view opens for track "2".
		string[] strArr = res.Data["OtherCardId"].ToString().Split('_');
		if( res.Data["PrizeCardId"].ToString() == string.Empty ||
		   strArr.Length == 0)
		{
			SetCards(res.Data);
		}
		else
		{
			UISystem.Instance.CreateLayer("Arena/Tournament/TournamentCardGroupInterface",(GameObject obj) =>{
				obj.GetComponent<TournamentCardGroupInterface>().Init(UserData.Instance.Info.UID, "2",false);
				Singleton<TournamentLogicData>.Instance.status = 3;
			});
		}
	}


	private void OnClickSureCash(int ret)
	{
		if( ret == 1 )
		{
			WWWForm form = new WWWForm();
			form.AddField("type", "2");
			HttpClient.Instance.Request("melee.php?do=Apply",form,OnAckApplyCash);

			UISystem.Instance.ShowLoading(  gameObject );
		}
	}

	void OnAckApplyCash(Response res)
	{
		UISystem.Instance.OnLoadOK( gameObject );
		if( res.NetError || !res.Success )
			return;
		// Deducts the cash entry fee parsed from m_labelCash, then switches the track to
		// Chakancansaikazu.
		UserData.Instance.Info.Cash -= int.Parse(m_labelCash.text);
		Singleton<TournamentLogicData>.Instance.status = 2;
		m_redCashType = BtnType.Chakancansaikazu;
		m_uiBtnCashL.gameObject.SetActive(false);
		m_uiBtnCashC.gameObject.SetActive(true);
		m_uiBtnCashM.gameObject.SetActive(false);
		JsonData d = res.Data;
		// Same dealt-card flow as the coin apply reply, opening ChangeCardsInterface for track
		// "2".
		IxleniaCardDetails.CreateTournamentCards(d["CardAll"].ToString(), "10",null, delegate(string id, int btnid)
		                                        {
			UISystem.Instance.CreateLayer("Arena/Tournament/ChangeCardsInterface", (GameObject layer) =>{
				ChangeCardsInterface script = layer.GetComponent<ChangeCardsInterface>();
				script.SetCards("2", d["CardAll"].ToString(), int.Parse(d["ResetTime"].ToString()),int.Parse(d["ResetPrice"].ToString()));
			});
		});
	}

	void OnAckCheckInCash(Response res)
	{
		UISystem.Instance.OnLoadOK( gameObject );

		if( res.NetError || !res.Success )
			return;
		if( res.Data.Count == 0 )
		{
			// As with coins, the notice appears only while the cash track is Liaojiesaikuang.
			if( m_redCashType == BtnType.Liaojiesaikuang )
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",(GameObject layer) =>
				                                   {
					Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
					msgbox.Init("noCardFightTips", "dialog_sclose");
				});
			}
		}
		else
		{
			Singleton<TournamentLogicData>.Instance.status = 1;
			UISystem.Instance.CreateLayer("Arena/Tournament/TournamentInfoInterface", (GameObject obj) =>{
				obj.GetComponent<TournamentInfoInterface>().Init(res.Data, "2");
			});
		}
	}

	// 活动：相关说明
	void OnClickDetailCoin()
	{
		// The popup prefab is loaded and instantiated on each click, then parented under this
		// screen.
		ResourceSystem.Load("GUI/Arena/Tournament/EventDetailInterface", (Object prefab) =>
		                    {
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.GetComponent<EventDetailInterface>().Init(m_strContentCoin);
			obj.transform.parent = gameObject.transform;
			obj.transform.localScale = Vector3.one;
			// The parent is set first, so scale and position are local to this screen: z works out
			// to -50 + 35 = -15.
			obj.transform.localPosition = new Vector3(0, 0, -50 + 35);
		});
	}

	void OnClickDetailCash()
	{
		ResourceSystem.Load("GUI/Arena/Tournament/EventDetailInterface", (Object prefab) =>
		                    {
			GameObject obj = Instantiate(prefab) as GameObject;
			// Same popup as the coin track, filled with the cash content string.
			obj.GetComponent<EventDetailInterface>().Init(m_strContentCash);
			obj.transform.parent = gameObject.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0, 0, -50 + 35);
		});
	}

	void OnBackButton()
	{
		// Leaves this screen through UISystem, the same call OnAckMeleeInfo makes when GetInfo
		// fails.
		UISystem.Instance.Backward( gameObject );
	}
}
