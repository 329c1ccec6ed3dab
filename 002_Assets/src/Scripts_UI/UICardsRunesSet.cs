/*
 * Runs a Unity screen for editing a team of cards or runes and saving it to the server. Init picks
 * a mode and requests the owned cards or runes; the response handler waits half a second, then
 * fills the shared CardLoop with items in the chosen order that pass the chosen filters. On first
 * entry, equipped flags come from the default group; after that, they come from the card and rune
 * placement panels. The sort, star, race and property pickers store their choice and rebuild the
 * loop. NetSSetCardGroup joins the equipped IDs with underscores and posts them; on success, the
 * returned group id becomes the default and the screen goes back.
 */
using UnityEngine;
//===============================================
//作用：Card栏的UI设置
//===============================================

public class UICardsRunesSet : MonoBehaviour {
	public UICardPlaceMain m_UICardPlaceMain;
	public UIRunePlaceMain m_UIRunePlaceMain;
	public GameObject m_objCardElement;
	public GameObject m_objRuneElement;
	public GameObject m_objCardSeeDetails;
	public CardLoop m_parentCardLoop;
	public StringIDLabel m_StrIDSort;
	public StringIDLabel m_StrSeeDis;
	
	/// <summary>
	/// Awake fetches a StringIDLabel from every entry without a null check when the language is
	/// "en", so each entry must carry one.
	/// </summary>
	public GameObject[] buttonTag = new GameObject[2];

	public GameObject m_objScaleObject;
	
	private GameObject m_LastUI;
	
	/// <summary>
	/// Assigned by Init; NetSSetCardGroup reads its NowGroupId when saving an existing group.
	/// </summary>
	private UICardGroup m_UICardGroup;
	
	/// <summary>
	/// True means cards mode, false means runes mode. It decides which loop builder, which sort and
	/// filter fields and which picker entries are used.
	/// </summary>
	private bool m_bIsEditCards = true;
	
	/// <summary>
	/// When true, the default group is not pre-equipped and no GroupId is sent. A successful save
	/// resets it to false.
	/// </summary>
	private bool m_bIsCreateNewGroud = false;
	/// <summary>
	/// True from Init until the first successful load. It gates pre-equipping from the default
	/// group, the guide events, and where setUserCardsLoop/setUserRunesLoop read the equipped
	/// state.
	/// </summary>
	private bool m_bIsFirstIn = true;

	/// <summary>
	/// Together with m_bIsEditCards, it makes a request for the mode that is already loaded return
	/// at once.
	/// </summary>
	private bool m_bLoaded;
	
	private SelectGroup.OnClickElement m_OnClickSoftElement;
	
	//0 admin team 1 attack two defence team the defence
	private int m_GroupType = 0;
	
	//基础数据
	private Common.UICardSortType m_eUICardSortType;
	/// <summary>
	/// The cards and runes modes keep separate sort, star and race/property settings, so switching
	/// modes keeps each one's choices.
	/// </summary>
	private Common.UIRuneSortType m_eUIRuneSortType;
	
	private Common.UIStar m_eCardUIStar = Common.UIStar.AllStar;
	private Common.UIStar m_eRuneUIStar = Common.UIStar.AllStar;

	private Common.UICardRace m_eUICardRace = Common.UICardRace.AllRace;
	private Common.UIRuneProperty m_eUIRuneProperty = Common.UIRuneProperty.AllQuality;
	
	/// <summary>
	/// Before anything else, sets the sort and view-details labels, and makes the tag fonts smaller
	/// for English.
	/// </summary>
	private void Awake() {
		//tags font size
		if (GameClient.Instance.m_strLanguage == "en") {
			for (int i = 0; i < buttonTag.Length; i++) {
				StringIDLabel ea = buttonTag[i].GetComponent< StringIDLabel>();
				ea.FontSize = new Vector2(20,20);
			}
		}
		//
		m_StrIDSort.stringID = "sort";
		m_StrSeeDis.stringID = "viewDetails";
	}
	
	/// <summary>
	/// Hooks the loop's drag-finished callback and initialises both placement panels before any
	/// equip call reaches them.
	/// </summary>
	private void OnLoad(UISystem.LoadOperation op) {
		op.bInLoading = true;
		m_parentCardLoop.onFinished = OnDragFinished;
		m_UICardPlaceMain.Init();
		m_UIRunePlaceMain.Init();
	}	

	public void Init(bool bShowCards, UICardGroup cardGroup, int type) {
		// Cleared so that the request below is never skipped by the early return in
		// OnGUIGetUserCards/OnGUIGetUserRunes.
		m_bLoaded = false;
		
		m_bIsEditCards = bShowCards;
		//0 admin team 1 attack two defence team the defence
		m_GroupType = type;
		
		OnGUISeeDetails(false);
		
		m_bIsFirstIn = true;
		if (bShowCards) {
			OnGUIGetUserCards();
		} else {
			OnGUIGetUserRunes();
		}
		m_UICardGroup = cardGroup;
	}
	
	/// <summary>
	/// Returns early when cards are already loaded. Otherwise it shows loading, empties the loop,
	/// switches to cards mode, pre-equips on first entry and asks UserData for the cards.
	/// </summary>
	private void OnGUIGetUserCards() {
		
		if (m_bLoaded && m_bIsEditCards) {
			return;
		}
		
		UISystem.Instance.ShowLoading(gameObject);
		
		ClearCardsRunes();
		m_bIsEditCards = true;
		// Only the first entry fills the panels from the saved group; later tab switches keep
		// whatever the panels now hold.
		if (m_bIsFirstIn) {
			setEquipCardsRunes();
		}
		UserData.Instance.RequestUserCards();
		
	}
	
	private void OnGetUserCards(Response ret) {
		
		// On a network error or a failed reply, the loading is closed and the screen is left at
		// once.
		if (ret.NetError || !ret.Success) {
			//fail
			UISystem.Instance.OnLoadOK(gameObject);
			UISystem.Instance.Backward(gameObject);
			return;
		}
		// The method is found by its name string, so renaming InvokeOnGetUserCards breaks this
		// call.
		Invoke("InvokeOnGetUserCards", 0.5f);
	}

	void InvokeOnGetUserCards()
	{
		//suceess
		UISystem.Instance.OnLoadOK(gameObject);
		// m_bIsFirstIn is still true while the loop is built, so equipped flags come from the
		// default group. It is cleared only afterwards, and the guide event fires only on that
		// first load.
		m_bLoaded = true;
		setUserCardsLoop();
		UISystem.Instance.OnLoadOK(gameObject);
		if (m_bIsFirstIn) {
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterSetCard, m_parentCardLoop.m_CardLoopIWrapper);
		}
		m_bIsFirstIn = false;
	}
	
	/// <summary>
	/// Mirrors OnGUIGetUserCards for runes: it skips if runes are already loaded and otherwise
	/// switches to runes mode and requests them.
	/// </summary>
	private void OnGUIGetUserRunes() {
		
		if (m_bLoaded && !m_bIsEditCards) {
			return;
		}
		
		UISystem.Instance.ShowLoading(gameObject);
		
		ClearCardsRunes();
		m_bIsEditCards = false;
		if (m_bIsFirstIn) {
			setEquipCardsRunes();
		}
		UserData.Instance.RequestUserRunes();
		
	}
	
	/// <summary>
	/// Same fail and deferred-success handling as OnGetUserCards, using the rune callback name.
	/// </summary>
	private void OnGetUserRunes(Response ret) {
		
		if (ret.NetError || !ret.Success) {
			//fail
			UISystem.Instance.OnLoadOK(gameObject);
			UISystem.Instance.Backward(gameObject);
			return;
		}
		
		Invoke("InvokeOnGetUserRunes", 0.5f);
	}

	void InvokeOnGetUserRunes()
	{
		//suceess
		UISystem.Instance.OnLoadOK(gameObject);
		m_bLoaded = true;
		setUserRunesLoop();
		UISystem.Instance.OnLoadOK(gameObject);
		if (m_bIsFirstIn) {
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterSetRune, m_parentCardLoop.m_CardLoopIWrapper);
		}
		m_bIsFirstIn = false;
	}
	
	/// <summary>
	/// Both panels are filled whatever the mode. Slot limits come from the user's level, and
	/// equipped IDs come from the default group unless a new group is being created.
	/// </summary>
	private void setEquipCardsRunes() {
		//cards
		int levelSlot = UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level);
		int nextSlotLevel = UserInfo.CardNextSlotLevel(UserData.Instance.Info.Level);
		m_UICardPlaceMain.setMaxEquipNum(levelSlot, nextSlotLevel);
		//
		if (!m_bIsCreateNewGroud) {
			string[] cardIDs = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserCardIDs();
			for (int i = 0; i < cardIDs.Length; i++) {
				m_UICardPlaceMain.EquipCard(cardIDs[i]);
			}
		}
		
		//runes
		levelSlot = UserInfo.RuneSlotThatLevel(UserData.Instance.Info.Level);
		m_UIRunePlaceMain.setMaxEquipNum(levelSlot);
		//
		if (!m_bIsCreateNewGroud) {
			string[] runeIDs = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserRuneIDs();
			for (int i = 0; i < runeIDs.Length; i++) {
				m_UIRunePlaceMain.EquipRune(runeIDs[i]);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the loop for cards: it registers the equip and details callbacks, applies the data
	/// sort, then adds each owned card that passes the star and race filters.
	/// </summary>
	private void setUserCardsLoop() {
		//init loop
		m_parentCardLoop.Init(OnGUIClickCardEquip, OnGUISeeDetails);
		//
		setCardSoft();
		string[] cardIDs = UserData.Instance.Cards.GetUserCardIDs();
		// UserData sorts by the base key only, and direction is chosen here. The Down sorts walk
		// the array forward; Up and get-time sorts walk it backward.
		bool bAddReverse = (m_eUICardSortType == Common.UICardSortType.OrderByAttackDown || 
										m_eUICardSortType == Common.UICardSortType.OrderByCostDown || 
										m_eUICardSortType == Common.UICardSortType.OrderByHpDown || 
										m_eUICardSortType == Common.UICardSortType.OrderByLevelDown);
		// With 3 IDs and OrderByAttackDown, the indices run 0,1,2 and stop at 3; with
		// OrderByAttackUp, they run 2,1,0 and stop at -1. With 0 IDs, start equals end in the
		// forward case, and in the backward case start is -1, which also equals end, so nothing is
		// added.
		int userID_TEMP = bAddReverse ? 0 : cardIDs.Length - 1;
		int userID_END = bAddReverse ? cardIDs.Length : -1;

		UserCardGroup ea = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);
		while (userID_TEMP != userID_END) {
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(cardIDs[userID_TEMP]);
			//判断是否是被选中了，是否是被选中种族
			if (userCardInfo != null && isSelectStar(userCardInfo.CardId, true) && isSelectRace(userCardInfo.CardId)) {
				bool bIsEquip = false;
				// On the first load, the equipped state is membership in the saved group;
				// afterwards it is what the card panel currently holds, so unsaved edits survive a
				// resort or refilter.
				if (m_bIsFirstIn) {
					if (m_bIsCreateNewGroud) {
						bIsEquip = false;
					} else {
						bIsEquip = ea.GetUserCardInfo(cardIDs[userID_TEMP]) != null ? true : false;
					}
				} else {
					bIsEquip = m_UICardPlaceMain.FindCard(cardIDs[userID_TEMP]);
				}
				
				//添加
				m_parentCardLoop.addCardElement(cardIDs[userID_TEMP], userCardInfo.Level, bIsEquip);
			}
			if (bAddReverse) {
				userID_TEMP++;
			} else {
				userID_TEMP--;
			}
		}
		
		m_parentCardLoop.Recenter(true);
		//cards classifty
		gameObject.BroadcastMessage("OnGUIStar", m_eCardUIStar);
		gameObject.BroadcastMessage("OnGUICardRace", m_eUICardRace);
	}
	
	/// <summary>
	/// Runes counterpart of setUserCardsLoop, using the star and property filters.
	/// </summary>
	private void setUserRunesLoop() {
		//init loop
		m_parentCardLoop.Init(OnGUIClickRuneEquip, OnGUISeeDetails);
		//
		setRuneSoft();
		string[] cardIDs = UserData.Instance.Runes.GetUserRuneIDs();
		// Only LevelDown and StarDown walk forward; the other rune sorts walk backward, as in
		// setUserCardsLoop.
		bool bAddReverse = (m_eUIRuneSortType == Common.UIRuneSortType.OrderByLevelDown || 
										m_eUIRuneSortType == Common.UIRuneSortType.OrderByStarDown);
		
		int userID_TEMP = bAddReverse ? 0 : cardIDs.Length - 1;
		int userID_END = bAddReverse ? cardIDs.Length : -1;
		

		UserCardGroup ea = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup);
		while (userID_TEMP != userID_END) {
			UserRuneInfo userRunenfo = UserData.Instance.Runes.GetUserRuneInfo(cardIDs[userID_TEMP]);

			//判断是否是被选中了，是否是被选中属性
			if (isSelectStar(userRunenfo.RuneId, false) && isSelectProperty(userRunenfo.RuneId)) {
				bool bIsEquip = false;
				if (m_bIsFirstIn) {
					if (m_bIsCreateNewGroud) {
						bIsEquip = false;
					} else {
						bIsEquip = ea.GetUserRuneInfo(cardIDs[userID_TEMP]) != null ? true : false;
					}
				} else {
					bIsEquip = m_UIRunePlaceMain.FindRune(cardIDs[userID_TEMP]);
				}
				
				//添加
				m_parentCardLoop.addCardElement(cardIDs[userID_TEMP], userRunenfo.Level, bIsEquip);
			}
			if (bAddReverse) {
				userID_TEMP++;
			} else {
				userID_TEMP--;
			}
		}
		
		m_parentCardLoop.Recenter(false);
		//runes classifty
		gameObject.BroadcastMessage("OnGUIStar", m_eRuneUIStar);
		gameObject.BroadcastMessage("OnGUIRuneProperty", m_eUIRuneProperty);
	}
	
	/// <summary>
	/// Builds the save request from the panels' equipped cards and runes.
	/// </summary>
	private void NetSSetCardGroup(){
		//成本过高，不能直接弹出
		if (m_UICardPlaceMain.NowCost > m_UICardPlaceMain.AllCost) {
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.LackOfCost, m_parentCardLoop.m_CardLoopIWrapper);
			if (m_parentCardLoop.m_bActivateGuide) {
				return;
			}
		}
		//
		
		UISystem.Instance.ShowLoading(gameObject);
		WWWForm form = new WWWForm();
		
		// Empty or null slots are skipped and the rest are joined with "_"; slots "a", "", "b"
		// give "a_b".
		string sCards = string.Empty;
		string[] cards = m_UICardPlaceMain.GetEquipCards();
		if (cards != null) {
			for (int i = 0; i < cards.Length; i++) {
				if (!string.IsNullOrEmpty(cards[i])) {
					//如果是第一次加入，不需要加"_"
					if (sCards != string.Empty) {
						sCards +=  "_";
					}
					sCards += cards[i];
				}
			}
		}
		
		string sRunes = string.Empty;
		string[] runes = m_UIRunePlaceMain.GetEquipRunes();
		if (runes != null) {
			for (int i = 0; i < runes.Length; i++) {
				if (!string.IsNullOrEmpty(runes[i])) {
					//如果是第一次加入，不需要加"_"
					if (sRunes != string.Empty) {
						sRunes +=  "_";
					}
					sRunes += runes[i].ToString();
				}
			}
		}
		
		// Type carries m_GroupType. GroupId is added only when an existing group is edited, so a
		// new group is created without one.
		form.AddField("Type", m_GroupType);
		form.AddField("Cards", sCards);
		if (!m_bIsCreateNewGroud) {
			form.AddField("GroupId", m_UICardGroup.NowGroupId);
		}
		form.AddField("Runes", sRunes);
		HttpClient.Instance.Request("card.php?do=SetCardGroup", form, NetRSetCardGroup);
	}

    /// <summary>
    /// When the setting-card guide completes, it posts LostPoint values 8, 9 and 10 to
    /// EditLostPoint with no reply handler; it does nothing when the guide is not complete.
    /// </summary>
    void GuideFinish_SettingCard(bool complete)
    {
        if (!complete)
        {
            return;
        }
        //完成时其他等级的信息的领取
        WWWForm form = new WWWForm();
        form.AddField("LostPoint", "8");
        HttpClient.Instance.Request("user.php?do=EditLostPoint", form, null);
        form.AddField("LostPoint", "9");
        HttpClient.Instance.Request("user.php?do=EditLostPoint", form, null);
        form.AddField("LostPoint", "10");
        HttpClient.Instance.Request("user.php?do=EditLostPoint", form, null);
    }

	private void NetRSetCardGroup(Response ret){
		// The loading is closed on every reply. On failure, the screen stays open with the edits
		// kept.
		UISystem.Instance.OnLoadOK(gameObject);
		
		if (ret.Success) {
			//是否是创建新的队
			m_bIsCreateNewGroud = false;
			//返回新的队ID
			if (ret.Body.Contains("data") && ret.Data.Contains("GroupId")) {
				UserData.Instance.Info.DefaultGroup = ret.Data["GroupId"].ToString();
			}
			//
			UISystem.Instance.Backward(gameObject);
		}
	}
	
	/// <summary>
	/// Empties the loop and hides the details button, which would otherwise still point at a
	/// removed element.
	/// </summary>
	private void ClearCardsRunes() {
		m_parentCardLoop.Clear();
		//隐藏卡牌图标
		OnGUISeeDetails(false);
	}
	
	private void OnGUICancel() {
		UISystem.Instance.Backward(gameObject);
	}
	
	/// <summary>
	/// Opens the sort picker. Each entry's id is cast straight to the sort enum of the current
	/// mode, so the ids must match that enum's values.
	/// </summary>
	private void OnGUIClickSoft() {
		//soft classify
		UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", (GameObject layer) => {
			
			SelectGroup selecFroup = layer.GetComponent< SelectGroup > ();
			if (m_bIsEditCards) {
				//0
				selecFroup.AddElement("cardArrange_1", 0);
				//1
				selecFroup.AddElement("cardArrange_6", 1);
				//2
				selecFroup.AddElement("cardArrange_7", 2);
				//3
				selecFroup.AddElement("cardArrange_8", 3);
				//4
				selecFroup.AddElement("cardArrange_8_5", 4);
				//5
				selecFroup.AddElement("cardArrange_9", 5);
				//6
				selecFroup.AddElement("cardArrange_10", 6);
				//7
				selecFroup.AddElement("cardArrange_2", 7);
				//8
				selecFroup.AddElement("cardArrange_3", 8);
				//
				selecFroup.setSelectElement((int)m_eUICardSortType);
				selecFroup.ShowGroup(OnClickCardSoftElement);
			} else {
				//0
				selecFroup.AddElement("cardArrange_1", 0);
				//1
				selecFroup.AddElement("cardArrange_11", 1);
				//2
				selecFroup.AddElement("cardArrange_12", 2);
				//3
				selecFroup.AddElement("cardArrange_4", 3);
				//4
				selecFroup.AddElement("cardArrange_5", 4);
				selecFroup.setSelectElement((int)m_eUIRuneSortType);
				selecFroup.ShowGroup(OnClickRuneSoftElement);
			}
		});
	}
	
	private void OnClickCardSoftElement(int id) {
		//cards
		if (m_bIsEditCards) {
			m_eUICardSortType = (Common.UICardSortType)id;
			ReShowCardsRunes();
		}
	}
	
	/// <summary>
	/// Maps each Up/Down pair to one data sort key. Any other value falls back to get-time and is
	/// stored back, so the picker later shows that choice.
	/// </summary>
	private void setCardSoft() {
		switch (m_eUICardSortType) {
		case Common.UICardSortType.OrderByAttackUp:
		case Common.UICardSortType.OrderByAttackDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByAttack);
			break;
		case Common.UICardSortType.OrderByHpUp:
		case Common.UICardSortType.OrderByHpDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByHp);
			break;
		case Common.UICardSortType.OrderByCostUp:
		case Common.UICardSortType.OrderByCostDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByCost);
			break;
		case Common.UICardSortType.OrderByLevelUp:
		case Common.UICardSortType.OrderByLevelDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByLevel);
			break;
		default:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
			m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
			break;
		}
	}
	
	private void OnClickRuneSoftElement(int id) {
		//runes
		if (!m_bIsEditCards) {
			m_eUIRuneSortType = (Common.UIRuneSortType)id;
			ReShowCardsRunes();
		}
	}
	
	private void setRuneSoft() {
		switch (m_eUIRuneSortType) {
		case Common.UIRuneSortType.OrderByStarUp:
		case Common.UIRuneSortType.OrderByStarDown:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByStar);
			break;
		case Common.UIRuneSortType.OrderByLevelUp:
		case Common.UIRuneSortType.OrderByLevelDown:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByLevel);
			break;
		default:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByGetTime);
			m_eUIRuneSortType = Common.UIRuneSortType.OrderByGetTime;
			break;
		}
	}
	
	/// <summary>
	/// The star ids 0 to 5 are cast to Common.UIStar and written into the star field of the current
	/// mode.
	/// </summary>
	private void OnGUIClickStar() {
		//soft classify
		UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", (GameObject layer) => {
			SelectGroup selecFroup = layer.GetComponent< SelectGroup > ();
			//0
			selecFroup.AddElement("allStartLv", 0);
			//1
			selecFroup.AddElement("startLv_1", 1);
			//2
			selecFroup.AddElement("startLv_2", 2);
			//3
			selecFroup.AddElement("startLv_3", 3);
			//4
			selecFroup.AddElement("startLv_4", 4);
			//5
			selecFroup.AddElement("startLv_5", 5);
			//
			if (m_bIsEditCards) {
				selecFroup.setSelectElement((int)m_eCardUIStar);
			} else {
				selecFroup.setSelectElement((int)m_eRuneUIStar);
			}
			selecFroup.ShowGroup(OnClickStarElement);
		});
	}

	private void OnClickStarElement(int id) {
		//cards
		if (m_bIsEditCards) {
			m_eCardUIStar = (Common.UIStar)id;
		} else {
			m_eRuneUIStar = (Common.UIStar)id;
		}
		
		ReShowCardsRunes();
	}
	
	/// <summary>
	/// The id passed, not the list position, becomes the enum value: "hell" passes 4 and "manghuan"
	/// passes 3.
	/// </summary>
	private void OnGUIClickRaceProperty() {
		//soft classify
		UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", (GameObject layer) => {
			SelectGroup selecFroup = layer.GetComponent< SelectGroup > ();
			if (m_bIsEditCards) {
				//0
				selecFroup.AddElement("all_races", 0);
				//1
				selecFroup.AddElement("kindom", 1);
				//2
				selecFroup.AddElement("senlin", 2);
				//3
				selecFroup.AddElement("hell", 4);
				//4
				selecFroup.AddElement("manghuan", 3);
				selecFroup.setSelectElement((int)m_eUICardRace);
				selecFroup.ShowGroup(OnClickCardRaceElement);
			} else {
				//0
				selecFroup.AddElement("all_qua", 0);
				//1
				selecFroup.AddElement("g_qua", 1);
				//2
				selecFroup.AddElement("w_qua", 2);
				//3
				selecFroup.AddElement("wi_qua", 3);
				//4
				selecFroup.AddElement("f_qua", 4);
				selecFroup.setSelectElement((int)m_eUIRuneProperty);
				selecFroup.ShowGroup(OnClickRunePropertyElement);
			}
		});
	}
	
	private void OnClickCardRaceElement(int id) {
		if (m_bIsEditCards) {
			m_eUICardRace = (Common.UICardRace)id;
			ReShowCardsRunes();
		}
	}
	
	private void OnClickRunePropertyElement(int id) {
		if (!m_bIsEditCards) {
			m_eUIRuneProperty = (Common.UIRuneProperty)id;
			ReShowCardsRunes();
		}
	}
	
	/// <summary>
	/// Rebuilds from data already loaded, without a request. m_bIsFirstIn is false by now, so
	/// equipped flags come from the panels.
	/// </summary>
	private void ReShowCardsRunes() {
		ClearCardsRunes();
		if (m_bIsEditCards) {
			setUserCardsLoop();
		} else {
			setUserRunesLoop();
		}
	}
	
	/// <summary>
	/// AllStar accepts everything. Otherwise the enum's integer must equal the catalog star, and an
	/// ID missing from the catalog is rejected.
	/// </summary>
	private bool isSelectStar(string userID, bool isCard) {
		if (isCard) {
			//是否是全部
			if (m_eCardUIStar == Common.UIStar.AllStar) {
				return true;
			}
			CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(userID);
			if (cardInfo == null) {
				return false;
			}
			if ((int)m_eCardUIStar == cardInfo.Star) {
				return true;
			}
		} else {
			//是否是全部
			if (m_eRuneUIStar == Common.UIStar.AllStar) {
				return true;
			}
			//
			RuneInfo runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
			if (runeInfo == null) {
				return false;
			}
			if ((int)m_eRuneUIStar == runeInfo.Star) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// AllRace accepts everything. Otherwise Race is parsed as an integer, and int.Parse throws if
	/// it is not numeric.
	/// </summary>
	private bool isSelectRace(string userID) {
		CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(userID);
		if (m_eUICardRace == Common.UICardRace.AllRace) {
			return true;
		} 
		if (cardInfo != null && int.Parse(cardInfo.Race) == (int)m_eUICardRace) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same pattern as isSelectRace, using the rune's Property and AllQuality.
	/// </summary>
	private bool isSelectProperty(string userID) {
		//是否是全部
		if (m_eUIRuneProperty == Common.UIRuneProperty.AllQuality) {
			return true;
		}
		RuneInfo runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
		if (runeInfo != null && int.Parse(runeInfo.Property) == (int)m_eUIRuneProperty) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Shows the details button only when the drag ended with an element selected.
	/// </summary>
	private void OnDragFinished() {
		if (m_parentCardLoop.SelectCardObj != null) {
			//show
			OnGUISeeDetails(true);
		}
	}
	
	public void OnGUISeeDetails(bool bShow) {
		m_objCardSeeDetails.SetActive(bShow);
	}
	
	/// <summary>
	/// Opens the details view for the selected element only when both the owned entry and its
	/// catalog entry exist; it passes the owned-item ID, not the catalog ID.
	/// </summary>
	private void OnGUIClickDefDetails() {
		if (m_parentCardLoop.SelectCardObj) {
			//检查当前是Card还是rune界面
			if (m_bIsEditCards) {
				UICardElement Temp = m_parentCardLoop.SelectCardObj.GetComponent< UICardElement >();
				string ID = Temp.ID;
				UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(Temp.ID);
				if (userCardInfo != null) {
					CardInfo Info = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
					if (Info != null) {
						IxleniaCardDetails.CreateCardID(ID, null, null, null);
					}
				} else {
					DebugLog.LogWarning("not find usercard...");
				}
			} else {
				UIRuneElement Temp = m_parentCardLoop.SelectCardObj.GetComponent< UIRuneElement >();
				string ID = Temp.ID;
				UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(Temp.ID);
				if (userRuneInfo != null) {
					RuneInfo Info = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
					if (Info != null) {
						IxleniaCardDetails.CreateRuneID(ID, null, null, null);
					}
				} else {
					DebugLog.LogWarning("not find userRune...");
				}
			}
		}
	}

	/// <summary>
	/// Passed to the loop as its equip callback in cards mode. It returns the panel's result, so
	/// the loop can tell whether the change was applied.
	/// </summary>
	public bool OnGUIClickCardEquip(string id, bool isEquip) {
		if (isEquip) {
			return m_UICardPlaceMain.EquipCard(id);
		} else {
			return m_UICardPlaceMain.UnEquipCard(id);
		}
	}
	
	/// <summary>
	/// Unequips from the panel. Only if that succeeds and cards are on screen is the loop told to
	/// show the element as unequipped.
	/// </summary>
	private void OnGUIUnEquipCard(string id) {
		if (OnGUIClickCardEquip(id, false)) {
			if (m_bIsEditCards) {
				CardLoop.EquipStruct st = new CardLoop.EquipStruct();
				st.id = id;
				st.equip = false;
				m_parentCardLoop.SendMessage("OnEquipElement", st);
				m_parentCardLoop.BroadcastMessage("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Runes counterpart of OnGUIUnEquipCard; the loop is updated only in runes mode.
	/// </summary>
	private void OnGUIUnEquipRune(string id) {
		if (OnGUIClickRuneEquip(id, false)) {
			if (!m_bIsEditCards) {
				CardLoop.EquipStruct st = new CardLoop.EquipStruct();
				st.id = id;
				st.equip = false;
				m_parentCardLoop.SendMessage("OnEquipElement", st);
				m_parentCardLoop.BroadcastMessage("OnGUIDownRuneEquip", id, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public bool OnGUIClickRuneEquip(string id, bool isEquip) {
		if (isEquip) {
			return m_UIRunePlaceMain.EquipRune(id);
		} else {
			return m_UIRunePlaceMain.UnEquipRune(id);
		}
	}
	
	private void OnTestLogin() {
		OnGUIGetUserCards();
	}
	
	public GameObject LastUI {
		get { return m_LastUI; }
		set { m_LastUI = value; }
	}
	
	/// <summary>
	/// Write-only. It must be set before Init, because setEquipCardsRunes and setUserCardsLoop read
	/// it during the first load.
	/// </summary>
	public bool IsCreateNewGroud {
		set { m_bIsCreateNewGroud = value; }
	}
}
