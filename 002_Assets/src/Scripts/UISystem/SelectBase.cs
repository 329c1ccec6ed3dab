/*
 * Sets up a selection screen for cards or runes and filters the owned items shown in its child
 * SelectList by star, race or rune property and by caller predicates. Init must run first: it
 * fixes the card-or-rune mode, tells child widgets the mode, requests the user's items and hands
 * OnCanShow and OnCanSelect to the list. A successful card or rune response applies the stored
 * sort key, fills the list and ends loading. Filter and sort pop-ups write their choice into the
 * shared SelectElementData and rebuild the list through ReShowCardsRunes.
 */
using UnityEngine;

public class SelectBase : MonoBehaviour 
{
	public SelectList		m_SelectList					= null;
	public UICheckbox		m_objCheckBox					= null;
	public UICheckbox		m_AllSelect						= null;
	public StringIDLabel	m_StrIDCheckBox					= null;
	public StringIDLabel	m_StrIDSort						= null;
	public StringIDLabel	m_stringIDLab1					= null;
	public StringIDLabel	m_stringIDLab4					= null;
	public StringIDLabel	m_stringIDLab2					= null;
	public StringIDLabel	m_stringIDLab3					= null;
	public StringIDLabel	m_stringIDLab5					= null;


	/// <summary>
	/// True in card modes and false in rune modes, set by Init; nearly every handler branches on it
	/// to choose card or rune data and filters.
	/// </summary>
	private bool			m_bIsEditCards					= true;

	private SelectElementData m_SelectElementData			= null;
	private bool			m_bShowEquipCard				= false;
	private bool			m_bShowEquipRune				= false;
	/// <summary>
	/// Mirrors the all-select checkbox; any filter change clears both this flag and the checkbox,
	/// because the visible set the select-all applied to is no longer the same.
	/// </summary>
	private bool			m_bEquipAll						= false;
	private InterfaceType	m_InterfaceType					= InterfaceType.eCard;
	private OnSelectInterfaceEnd	m_OnSelectInterfaceEnd	= null;
	private SelectList.IsCanSure	m_IsCanShowCallback		= null;
	private SelectList.IsCanSure	m_IsCanSelectCallback	= null;
	
	public GameObject[] buttonTag = new GameObject[1];

	public enum InterfaceType
	{
		eCard,
		eCardMaterial,
		eRune,
		eRuneMaterial,
	};
	
	private void Awake()
	{
		m_StrIDSort.stringID      = "sort";
		m_stringIDLab1.stringID   = "viewDetails";
		m_stringIDLab2.stringID   = "hasSelect$0";
		m_stringIDLab3.stringID   = "onlySeries";
		m_stringIDLab4.stringID   = "clickIfSelect";
	}

	/// <summary>
	/// Marks the load as in progress; the card and rune response handlers call OnLoadOK to end it,
	/// on both success and failure.
	/// </summary>
	private void OnLoad(UISystem.LoadOperation op)
	{
		op.bInLoading = true;
		if (GameClient.Instance.m_strLanguage == "en")
		{
			m_stringIDLab1.transform.localPosition = new Vector3(14f, 2.6f, 0f);
			m_stringIDLab4.FontSize = new Vector2(28, 28);
			m_stringIDLab4.transform.localPosition = new Vector3(0.5f, -520f, -2f);
			m_StrIDCheckBox.FontSize = new Vector2(30, 30);

			buttonTag[0].transform.localScale = new Vector3(174, 60, 1);
		}
	}
	
	public void Init(SelectElementData sData, bool activeAllSelect, bool activeCheckBox, InterfaceType type, SelectList.IsCanSure canShow, SelectList.IsCanSure canSelect, OnSelectInterfaceEnd callback)
	{
		m_bEquipAll					= false;
		m_SelectElementData			= sData;
		m_InterfaceType				= type;
		m_IsCanShowCallback			= canShow;
		m_OnSelectInterfaceEnd		= callback;
		m_IsCanSelectCallback		= canSelect;

		// Mode code broadcast to children: 0 for eCard and eCardMaterial, 1 for eRune and
		// eRuneMaterial.
		int nExecuteType			= (type == InterfaceType.eCard || type == InterfaceType.eCardMaterial) ? 0 : 1;
		base.gameObject.BroadcastMessage("OnMsgType", nExecuteType, SendMessageOptions.DontRequireReceiver);
		
		// Plain card and rune screens keep one selection; only the two material types below switch
		// to unlimited selection, which SelectAll also needs.
		SelectList.EquipMaxNum CardNumType = SelectList.EquipMaxNum.eEquipOne;
		if(activeAllSelect)
			m_AllSelect.gameObject.SetActive (true);
		else
			m_AllSelect.gameObject.SetActive (false);
		if(activeCheckBox)
			m_objCheckBox.gameObject.SetActive (true);
		else
			m_objCheckBox.gameObject.SetActive (false);
		
		if (type == InterfaceType.eCardMaterial)
		{
			m_StrIDCheckBox.stringID  = "select_showNotStrengCardOnly";
			CardNumType				  = SelectList.EquipMaxNum.eEquipUnlimited;
		}
		else if (type == InterfaceType.eRuneMaterial)
		{
			m_StrIDCheckBox.stringID  = "select_showNotStrengRuneOnly";
			CardNumType				  = SelectList.EquipMaxNum.eEquipUnlimited;
		}
		// The list is only filled later, when a successful response runs setUserCards or
		// setUserRunes; until then SelectList.Init only clears the count and hides details.
		if(nExecuteType == 0)
		{
			m_bIsEditCards = true;
			UserData.Instance.RequestUserCards();
			m_stringIDLab5.stringID   = "card";
		}
		else
		{
			m_bIsEditCards = false;
			UserData.Instance.RequestUserRunes();
			m_stringIDLab5.stringID   = "rune";
		}
		
		// Passes this class's filters rather than the caller's predicates, so the star, race and
		// property filters always run before the caller's checks.
		m_SelectList.Init(m_bIsEditCards, CardNumType, m_SelectElementData, 
		                  OnCanShow, OnCanSelect);
	}
	
	/// <summary>
	/// Stores the checkbox only when it changes. The parameterless RefreshList resets the list to
	/// eFormAll and keeps the previous sort direction.
	/// </summary>
	private void OnCheckBox_OnlyEquip(bool ck)
	{
		if (m_bShowEquipCard != ck)
		{
			m_bShowEquipCard	= ck;
			m_SelectList.RefreshList();
		}
		m_bEquipAll				= false;
		// Clears select-all even when nothing changed, so the all-select checkbox never stays on
		// after this checkbox is clicked.
		m_AllSelect.isChecked	= false;
	}
	
	/// <summary>
	/// Does nothing on a repeated value. RefreshList afterwards redraws the grid, because SelectAll
	/// only edits the selected id list.
	/// </summary>
	private void OnCheckBox_All(bool ck)
	{
		if (m_bEquipAll != ck)
		{
			m_bEquipAll	= ck;
			m_SelectList.SelectAll(m_bEquipAll);
			m_SelectList.RefreshList();		
		}
	}

	private void OnGetUserCards(Response ret)
	{
		// On a network error or failed result, loading is ended and the screen backs out, so the
		// grid is never built from missing data.
		if (ret.NetError || ret.Success == false)
		{
			UISystem.Instance.OnLoadOK(gameObject);
			UISystem.Instance.Backward(gameObject);
			return;
		}
		
		if (ret.Success)
		{
			// Sorting and filling are deferred to the next tick; the rune handler below does the
			// same work right away.
			GameClient.Instance.NextTick(
				delegate
				{
					// The sort key must be set before setUserCards, because the list reads the
					// user's card ids in the order the data store produces.
					setCardSoft();
					setUserCards();
					
					UISystem.Instance.OnLoadOK(gameObject);
					Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterSelectInterface, m_SelectList.m_parentGrid.m_CardLoopIWrapper);
					return;
				}
			);
		}
		else
		{
			UISystem.Instance.OnLoadOK(gameObject);
		}
	}

	private void OnGetUserRunes(Response ret)
	{
		if (ret.NetError || ret.Success == false)
		{
			UISystem.Instance.OnLoadOK(gameObject);
			UISystem.Instance.Backward(gameObject);
			return;
		}
		
		if (ret.Success)
		{
			setRuneSoft();
			setUserRunes();
			
			UISystem.Instance.OnLoadOK(gameObject);
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterSelectInterface, m_SelectList.m_parentGrid.m_CardLoopIWrapper);
		}
		else
		{
			UISystem.Instance.OnLoadOK(gameObject);
		}
	}

	/// <summary>
	/// The group form, which holds only ids in the user's card group, is used only on the plain
	/// card screen with the equip checkbox on; material screens always list every card.
	/// </summary>
	private void setUserCards()
	{
		SelectList.CardRuneForm eForm	= (m_bShowEquipCard && m_InterfaceType == InterfaceType.eCard) ? 
										  SelectList.CardRuneForm.eFormGroup : SelectList.CardRuneForm.eFormAll;
		// Both directions share one sort key, so direction is picked through the list's iteration
		// order: a Down type makes RefreshList walk ids from first to last, and any other type
		// walks them from last to first. For ids [a,b,c], OrderByAttackDown shows a,b,c and
		// OrderByAttackUp shows c,b,a.
		bool bSort						= m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByAttackDown	||
										  m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByCostDown		||
										  m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByHpDown		||
										  m_SelectElementData.m_eCardSortType == Common.UICardSortType.OrderByLevelDown;
		
		m_SelectList.RefreshList(eForm, bSort);
		// RequireReceiver makes Unity log an error if no child handles these messages; they sync
		// the star and race widgets with the stored filter.
		base.gameObject.BroadcastMessage("OnGUIStar", m_SelectElementData.m_eCardStar, SendMessageOptions.RequireReceiver);
		base.gameObject.BroadcastMessage("OnGUICardRace", m_SelectElementData.m_eCardRace, SendMessageOptions.RequireReceiver);
	}
	
	private void setUserRunes()
	{
		SelectList.CardRuneForm eForm	= (m_bShowEquipRune && m_InterfaceType == InterfaceType.eRune) ? 
										  SelectList.CardRuneForm.eFormGroup : SelectList.CardRuneForm.eFormAll;
		// Only the two Down rune types walk ids forwards; OrderByGetTime, StarUp and LevelUp walk
		// them backwards.
		bool bSort						= m_SelectElementData.m_eRuneSortType == Common.UIRuneSortType.OrderByLevelDown	||
										  m_SelectElementData.m_eRuneSortType == Common.UIRuneSortType.OrderByStarDown;

		m_SelectList.RefreshList(eForm, bSort);
		base.gameObject.BroadcastMessage("OnGUIStar", m_SelectElementData.m_eRuneStar, SendMessageOptions.RequireReceiver);
		base.gameObject.BroadcastMessage("OnGUIRuneProperty", m_SelectElementData.m_eRuneProperty, SendMessageOptions.RequireReceiver);
	}

	private void OnGUIClickOk()
	{
		UISystem.Instance.Backward(gameObject);
	}
	
	/// <summary>
	/// Builds the sort pop-up with nine card options or five rune options, each an enum value cast
	/// to int. It preselects the stored sort type and routes the choice to the matching handler.
	/// </summary>
	private void OnGUIClickSoft()
	{
		UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", 
		    delegate(GameObject layer)
			{
				SelectGroup group = layer.GetComponent<SelectGroup>();
				if (m_bIsEditCards)
				{
					group.AddElement("cardArrange_1", (int)Common.UICardSortType.OrderByGetTime);
					group.AddElement("cardArrange_6", (int)Common.UICardSortType.OrderByAttackUp);
					group.AddElement("cardArrange_7", (int)Common.UICardSortType.OrderByHpUp);
					group.AddElement("cardArrange_8", (int)Common.UICardSortType.OrderByCostUp);
					group.AddElement("cardArrange_8_5", (int)Common.UICardSortType.OrderByLevelUp);
					group.AddElement("cardArrange_9", (int)Common.UICardSortType.OrderByAttackDown);
					group.AddElement("cardArrange_10", (int)Common.UICardSortType.OrderByHpDown);
					group.AddElement("cardArrange_2", (int)Common.UICardSortType.OrderByCostDown);
					group.AddElement("cardArrange_3", (int)Common.UICardSortType.OrderByLevelDown);
					
					group.setSelectElement((int)m_SelectElementData.m_eCardSortType);
					group.ShowGroup(this.OnClickCardSoftElement);
				}
				else
				{
					group.AddElement("cardArrange_1", (int)Common.UIRuneSortType.OrderByGetTime);
					group.AddElement("cardArrange_11", (int)Common.UIRuneSortType.OrderByStarUp);
					group.AddElement("cardArrange_12", (int)Common.UIRuneSortType.OrderByLevelUp);
					group.AddElement("cardArrange_4", (int)Common.UIRuneSortType.OrderByStarDown);
					group.AddElement("cardArrange_5", (int)Common.UIRuneSortType.OrderByLevelDown);
					
					group.setSelectElement((int)m_SelectElementData.m_eRuneSortType);
					group.ShowGroup(this.OnClickRuneSoftElement);
				}
			}
		);
	}

	/// <summary>
	/// The mode check keeps a card sort id from being written while the screen shows runes.
	/// </summary>
	private void OnClickCardSoftElement(int id)
	{
		if (m_bIsEditCards)
		{
			m_SelectElementData.m_eCardSortType = (Common.UICardSortType)id;
			setCardSoft();
			ReShowCardsRunes();
		}
	}

	/// <summary>
	/// Maps each Up and Down pair to one shared key and sets it on both the user's cards and the
	/// card group, so both sources come back in the same order. Any other value, including an id
	/// outside the listed ones, falls back to get-time order and is rewritten in the stored data.
	/// </summary>
	private void setCardSoft()
	{
		switch(m_SelectElementData.m_eCardSortType)
		{
		case Common.UICardSortType.OrderByAttackUp:
		case Common.UICardSortType.OrderByAttackDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByAttack);
			UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByAttack);
			break;
		case Common.UICardSortType.OrderByHpUp:
		case Common.UICardSortType.OrderByHpDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByHp);
			UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByHp);
			break;
		case Common.UICardSortType.OrderByCostUp:
		case Common.UICardSortType.OrderByCostDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByCost);
			UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByCost);
			break;
		case Common.UICardSortType.OrderByLevelUp:
		case Common.UICardSortType.OrderByLevelDown:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByLevel);
			UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByLevel);
			break;
		default:
			UserData.Instance.Cards.SetCardsSortType(CardSortType.OrderByGetTime);
			UserData.Instance.CardGroup.SetCardsSortType(CardSortType.OrderByGetTime);
			m_SelectElementData.m_eCardSortType = Common.UICardSortType.OrderByGetTime;
			break;
		}
	}

	private void OnClickRuneSoftElement(int id)
	{
		if (m_bIsEditCards == false)
		{
			m_SelectElementData.m_eRuneSortType = (Common.UIRuneSortType)id;
			setRuneSoft();
			ReShowCardsRunes();
		}
	}

	/// <summary>
	/// Same mapping for runes: star and level pairs share a key, and anything else resets to
	/// get-time order.
	/// </summary>
	private void setRuneSoft()
	{
		switch(m_SelectElementData.m_eRuneSortType)
		{
		case Common.UIRuneSortType.OrderByStarUp:
		case Common.UIRuneSortType.OrderByStarDown:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByStar);
			UserData.Instance.CardGroup.SetRunesSortType(RuneSortType.OrderByStar);
			break;
		case Common.UIRuneSortType.OrderByLevelUp:
		case Common.UIRuneSortType.OrderByLevelDown:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByLevel);
			UserData.Instance.CardGroup.SetRunesSortType(RuneSortType.OrderByLevel);
			break;
		default:
			UserData.Instance.Runes.SetRunesSortType(RuneSortType.OrderByGetTime);
			UserData.Instance.CardGroup.SetRunesSortType(RuneSortType.OrderByGetTime);
			m_SelectElementData.m_eRuneSortType = Common.UIRuneSortType.OrderByGetTime;
			break;
		}
	}

	/// <summary>
	/// Card and rune screens offer the same six star entries and share one handler; only the
	/// preselected value differs, read from the card or the rune star field.
	/// </summary>
	private void OnGUIClickStar()
	{
		UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", 
		    delegate(GameObject layer)
		    {
				SelectGroup group = layer.GetComponent<SelectGroup>();

				group.AddElement("allStartLv",	(int)Common.UIStar.All);								//all
				group.AddElement("startLv_1",	(int)Common.UIStar.OnlyLv1);							//1
				group.AddElement("startLv_2",	(int)Common.UIStar.OnlyLv2);							//2
				group.AddElement("startLv_3",	(int)Common.UIStar.OnlyLv3);							//3
				group.AddElement("startLv_4",	(int)Common.UIStar.OnlyLv4);							//4
				group.AddElement("startLv_5",	(int)Common.UIStar.OnlyLv5);							//5
		    	if (m_bIsEditCards)
		    	{
					group.setSelectElement((int)m_SelectElementData.m_eCardStar);
					group.ShowGroup(OnClickStarElement);
		    	}
		    	else
		    	{
					group.setSelectElement((int)m_SelectElementData.m_eRuneStar);
					group.ShowGroup(OnClickStarElement);
		    	}
            }
        );
    }

    /// <summary>
    /// Writes the chosen star to the card or rune field depending on mode, rebuilds the list, then
    /// clears select-all.
    /// </summary>
    private void OnClickStarElement(int id)
    {
		if (m_bIsEditCards)
		{
			m_SelectElementData.m_eCardStar = (Common.UIStar)id;
		}
		else
		{
			m_SelectElementData.m_eRuneStar = (Common.UIStar)id;
		}
		ReShowCardsRunes();
		m_bEquipAll				= false;
		m_AllSelect.isChecked	= false;
	}
	
	/// <summary>
	/// Offers race filters on card screens and property filters on rune screens, each with an All
	/// entry, preselecting the stored value.
	/// </summary>
	private void OnGUIClickRaceProperty()
	{
		UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", 
		    delegate(GameObject layer)
			{
				SelectGroup group = layer.GetComponent<SelectGroup>();
				if (m_bIsEditCards)
				{
					group.AddElement("all_races",	(int)Common.UICardRace.All);							//all
					group.AddElement("kindom",		(int)Common.UICardRace.HumanRace);						//人族
					group.AddElement("senlin",		(int)Common.UICardRace.ElfinRace);						//精灵
					group.AddElement("hell",		(int)Common.UICardRace.DemonRace);						//地狱
					group.AddElement("manghuan",	(int)Common.UICardRace.BargRace);						//莽荒
					
					group.setSelectElement((int)m_SelectElementData.m_eCardRace);
					group.ShowGroup(this.OnClickCardRaceElement);
				}
				else
				{
					group.AddElement("all_qua",		(int)Common.UIRuneProperty.All);						//all
					group.AddElement("g_qua",		(int)Common.UIRuneProperty.Gluonic);					//格鲁尼克
					group.AddElement("w_qua",		(int)Common.UIRuneProperty.Wolf);						//狼
					group.AddElement("wi_qua",		(int)Common.UIRuneProperty.Wisdom);					//智慧
					group.AddElement("f_qua",		(int)Common.UIRuneProperty.Fire);						//火焰
					
					group.setSelectElement((int)m_SelectElementData.m_eRuneProperty);
					group.ShowGroup(this.OnClickRunePropertyElement);
				}
			}
		);
	}
	
    private void OnClickCardRaceElement(int id)
    {
		if (m_bIsEditCards)
		{
			m_SelectElementData.m_eCardRace = (Common.UICardRace)id;
			ReShowCardsRunes();
			m_bEquipAll				= false;
			m_AllSelect.isChecked	= false;
		}
	}
	
	private void OnClickRunePropertyElement(int id)
	{
		if (m_bIsEditCards == false)
		{
			m_SelectElementData.m_eRuneProperty = (Common.UIRuneProperty)id;
			ReShowCardsRunes();
			m_bEquipAll				= false;
			m_AllSelect.isChecked	= false;
		}
	}
	
	private void ReShowCardsRunes()
	{
		if (m_bIsEditCards)
		{
			setUserCards();
		}
		else
		{
			setUserRunes();
		}
	}

	/// <summary>
	/// Runs the built-in star and race, or star and property, checks first. The caller's predicate
	/// runs only when those pass, and it receives the live equip checkbox state rather than the
	/// bCheckbox argument.
	/// </summary>
	private bool OnCanShow(string userID, bool bCheckbox)
	{
		bool bCanShow = true;
		if (m_bIsEditCards)
		{
			UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(userID);
			bCanShow &= isSelectStar	(info.CardId);
			bCanShow &= isSelectRace	(info.CardId);
		}
		else
		{
			UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(userID);
			bCanShow &= isSelectStar		(info.RuneId);
			bCanShow &= isSelectProperty	(info.RuneId);
		}
		
		if (m_IsCanShowCallback != null && bCanShow)
		{
			return (bCanShow && m_IsCanShowCallback(userID, m_objCheckBox.isChecked));
		}
		return (bCanShow);
	}
	
	/// <summary>
	/// Same checks as OnCanShow but ends with the caller's select predicate; SelectList.SelectAll
	/// needs both to pass before it changes an id.
	/// </summary>
	private bool OnCanSelect(string userID, bool bCheckbox)
	{
		bool bCanShow = true;
		if (m_bIsEditCards)
		{
			UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(userID);
			bCanShow &= isSelectStar	(info.CardId);
			bCanShow &= isSelectRace	(info.CardId);
		}
		else
		{
			UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(userID);
			bCanShow &= isSelectStar		(info.RuneId);
			bCanShow &= isSelectProperty	(info.RuneId);
		}
		
		if (m_IsCanSelectCallback != null && bCanShow)
		{
			return (bCanShow && m_IsCanSelectCallback(userID, m_objCheckBox.isChecked));
		}
		return (bCanShow);
	}

	/// <summary>
	/// Receives a database card or rune id, not a user item id. All matches everything; otherwise
	/// the item matches only when the stored enum's integer value equals its Star, and an unknown
	/// id never matches.
	/// </summary>
	private bool isSelectStar(string userID)
	{
		if (m_bIsEditCards)
		{
			if (m_SelectElementData.m_eCardStar == Common.UIStar.All)
			{
				return true;
			}
			CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(userID);
			if (info == null)
			{
				return false;
			}
			if ((int)m_SelectElementData.m_eCardStar == info.Star)
			{
				return true;
			}
		}
		else
		{
			if (m_SelectElementData.m_eRuneStar == Common.UIStar.All)
			{
				return true;
			}
			RuneInfo info = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
			if (info == null)
			{
				return false;
			}
			if ((int)m_SelectElementData.m_eRuneStar == info.Star)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Race is stored as a string and parsed with int.Parse, which throws if it is not an integer
	/// string; an unknown card id returns false.
	/// </summary>
	private bool isSelectRace(string userID)
	{
		if (m_SelectElementData.m_eCardRace == Common.UICardRace.All)
		{
			return true;
		}
		CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(userID);
		if (info == null)
		{
			return false;
		}
		if ((int)m_SelectElementData.m_eCardRace == int.Parse(info.Race))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same as the race check but for rune properties: All passes, an unknown rune fails, otherwise
	/// the parsed Property must equal the enum's integer value.
	/// </summary>
	private bool isSelectProperty(string userID)
	{
		if (m_SelectElementData.m_eRuneProperty == Common.UIRuneProperty.All)
		{
			return true;
		}
		RuneInfo info = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
		if (info == null)
		{
			return false;
		}
		if ((int)m_SelectElementData.m_eRuneProperty == int.Parse(info.Property))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Callback type that takes the selection data; Init stores the passed one in
	/// m_OnSelectInterfaceEnd.
	/// </summary>
	public delegate void OnSelectInterfaceEnd(SelectElementData data);
}
