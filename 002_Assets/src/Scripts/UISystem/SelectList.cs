/*
 * Builds the scrolling grid of the user's cards or runes and keeps the shared SelectElementData id
 * list in step with what the user equips. RefreshList reads ids from the card or rune store or
 * from the card group, keeps those the show predicate allows and adds them to CardLoop in forward
 * or reverse order. The grid calls back into OnSelectCardEquip on taps and OnDragFinished after
 * scrolling, which shows experience progress for the centred item. Init must run before any
 * refresh, because it sets the mode, the data and the predicates that RefreshList calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectList : MonoBehaviour 
{
	public CardLoop 		m_parentGrid					= null;
	public GameObject		m_objCardElement				= null;
	public GameObject		m_objRuneElement				= null;
	public GameObject		m_objCardSeeDetails				= null;
	public UILabel			m_labeExpNum					= null;
	public UISprite			m_uisprExpRed					= null;
	public StringIDLabel	m_SelectNum						= null;

	private bool			m_bIsEditCards					= true;
	private CardRuneForm	m_eForm							= CardRuneForm.eFormAll;
	private EquipMaxNum		m_EquipMaxNum					= EquipMaxNum.eEquipOne;
	private SelectElementData m_SelectElementData			= null;
	private bool			m_bSort							= false;
	/// <summary>
	/// Number of rows added by the last RefreshList; m_ElementSelectNum counts how many of those
	/// rows were already selected.
	/// </summary>
	private int				m_ElementNum					= 0;
	private int				m_ElementSelectNum				= 0;

	public IsCanSure		m_IsCanShowCallback				= null;
	public IsCanSure		m_IsCanSelectCallback			= null;
	
	public enum CardRuneForm
	{
		eFormAll,				//全部
		eFormGroup,				//只包含卡组里的
	}
	
	public enum EquipMaxNum
	{
		eEquipOne,
		eEquipUnlimited,
	}
	
	/// <summary>
	/// Wires the grid callbacks, hides the details button and shows the current selected count; no
	/// rows are added until RefreshList runs.
	/// </summary>
	public void Init(bool bIsCard, EquipMaxNum equipType, SelectElementData elementData, IsCanSure canShow, IsCanSure canSelect)
	{
		m_bIsEditCards					= bIsCard;
		m_EquipMaxNum					= equipType;
		m_SelectElementData				= elementData;
		m_IsCanShowCallback				= canShow;
		m_IsCanSelectCallback			= canSelect;
		
		m_parentGrid.onFinished			= this.OnDragFinished;
		m_parentGrid.Init(OnSelectCardEquip, OnGUISeeDetails);

		OnGUISeeDetails(false);
		setSelectNum();
	}

	/// <summary>
	/// Always resets to the full list while reusing the last sort direction.
	/// </summary>
	public void RefreshList()
	{
		m_eForm = CardRuneForm.eFormAll;
		RefreshList(m_eForm, m_bSort);
	}

	public void RefreshList(CardRuneForm eForm, bool bSort)
	{
		m_eForm						= eForm;
		m_bSort						= bSort;
		
		ClearCardsRunes();
		string[] ids				= GetCardRunes();
		m_ElementNum				= 0;
		m_ElementSelectNum			= 0;

		// Sorted walks 0 up to Length and unsorted walks Length-1 down to -1; for 3 ids that is
		// 0,1,2 or 2,1,0. An empty array gives equal start and end in both cases, so the loop body
		// never runs.
		int nBegin					= m_bSort ? 0				: ids.Length - 1;
		int nEnd					= m_bSort ? ids.Length		: -1;
		for (int i = nBegin; i != nEnd; )
		{
			// Rows the filter rejects are skipped entirely, so neither counter includes them.
			if (m_IsCanShowCallback(ids[i], false))
			{
				int level			= 0;
				if (m_bIsEditCards)
				{
					UserCardInfo info	= UserData.Instance.Cards.GetUserCardInfo(ids[i]);
					level				= info.Level;
				}
				else
				{
					UserRuneInfo info	= UserData.Instance.Runes.GetUserRuneInfo(ids[i]);
					level				= info.Level;
				}
				bool bSelect			= IsSelect(ids[i]);
				m_parentGrid.addCardElement(ids[i], level, bSelect);
				++m_ElementNum;
				if (bSelect)
				{
					++m_ElementSelectNum;
				}
			}
			
			if(m_bSort)
				i++;
			else
				i--;
		}

		m_parentGrid.Recenter(m_bIsEditCards);
		// Details are shown whenever the source had ids, even if every row was filtered out,
		// because the test is on ids and not on m_ElementNum.
		if (ids.Length != 0)
		{
			OnGUISeeDetails(true);
		}
		setSelectNum();
	}
	
	private void ClearCardsRunes()
	{
		m_parentGrid.Clear();
		OnGUISeeDetails(false);
	}
	
	public void OnGUISeeDetails(bool bShow)
	{
		m_objCardSeeDetails.SetActive(bShow);
	}
	
	/// <summary>
	/// With nothing centred, the details and experience widgets are hidden and the method stops.
	/// </summary>
	private void OnDragFinished()
	{
		if (m_parentGrid.SelectCardObj == null)
		{
			OnGUISeeDetails(false);
			m_labeExpNum.gameObject.SetActive(false);
			m_uisprExpRed.gameObject.SetActive(false);
			return;
		}
		else
		{
			OnGUISeeDetails(true);
			m_labeExpNum.gameObject.SetActive(true);
			m_uisprExpRed.gameObject.SetActive(true);
		}
		
		if (m_bIsEditCards)
		{
			UICardElement uicard = m_parentGrid.SelectCardObj.GetComponent<UICardElement>();
			UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(uicard.ID);
			CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
			if (cardInfo == null)
			{
				DebugLog.LogWarning("CardId not find:" + info.CardId.ToString());
				m_uisprExpRed.fillAmount = 0;
				m_labeExpNum.text = "0/0";
				return;
			}
			
			// Progress is shown within the current level as (Exp - ExpArray[Level]) over the
			// level's span. With ExpArray[3]=100, ExpArray[4]=250 and Exp=160 the label reads
			// 60/150 and the fill is 0.4. Non-evolved cards cap at m_cn32MaxLevel and evolved ones
			// at m_cn32MaxLevel2.
			if (info.Evolution == false && info.Level >= CardInfo.m_cn32MaxLevel)
			{
				m_uisprExpRed.fillAmount = 1; 
				m_labeExpNum.text = "max";
			}
			else if (info.Evolution && info.Level >= CardInfo.m_cn32MaxLevel2)
			{
				m_uisprExpRed.fillAmount = 1; 
				m_labeExpNum.text = "max";
			}
			else
			{
				m_labeExpNum.text = (info.Exp - cardInfo.ExpArray[info.Level]).ToString()
					               + "/" + (cardInfo.ExpArray[info.Level + 1] - cardInfo.ExpArray[info.Level]).ToString();
				m_uisprExpRed.fillAmount = (float)(info.Exp - cardInfo.ExpArray[info.Level])
				                           /(cardInfo.ExpArray[info.Level + 1] - cardInfo.ExpArray[info.Level]);
			}
		}
		else
		{
			UIRuneElement uiRune = m_parentGrid.SelectCardObj.GetComponent<UIRuneElement>();
			UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(uiRune.ID);
			RuneInfo runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(info.RuneId);
			if (runeInfo == null)
			{
				DebugLog.LogWarning("RuneId not find:" + info.RuneId.ToString());
				m_uisprExpRed.fillAmount = 0;
				m_labeExpNum.text = "0/0";
				return;
			}
			
			// Runes count as maxed one level earlier, when Level+1 reaches m_cn32MaxLevel.
			if (info.Level + 1 >= RuneInfo.m_cn32MaxLevel)
			{
				m_uisprExpRed.fillAmount = 1; 
				m_labeExpNum.text = "max";
			}
			else
			{
				m_uisprExpRed.fillAmount = (float)(info.Exp - runeInfo.ExpArray[info.Level])
					/(runeInfo.ExpArray[info.Level + 1] - runeInfo.ExpArray[info.Level]);
				m_labeExpNum.text = (info.Exp - runeInfo.ExpArray[info.Level]).ToString()
					+ "/" + (runeInfo.ExpArray[info.Level + 1] - runeInfo.ExpArray[info.Level]).ToString();
			}
		}
	}
	
	/// <summary>
	/// Opens the detail view only when the centred item exists in the user data and in the card or
	/// rune database.
	/// </summary>
	private void OnGUIClickDefDetails()
	{
		if (m_parentGrid.SelectCardObj)
		{
			if (m_bIsEditCards)
			{
				UICardElement uicard = m_parentGrid.SelectCardObj.GetComponent<UICardElement>();
				UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(uicard.ID);
				if (info != null)
				{
					CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
					if (cardInfo != null)
					{
						IxleniaCardDetails.CreateCardID(uicard.ID, null, null, null);
					}
				}
				else 
				{
					DebugLog.LogWarning("not find usercard...");
				}
			}
			else
			{
				UIRuneElement uirune = m_parentGrid.SelectCardObj.GetComponent<UIRuneElement>();
				UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(uirune.ID);
				if (info != null)
				{
					RuneInfo runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(info.RuneId);
					if (runeInfo != null)
					{
						IxleniaCardDetails.CreateRuneID(uirune.ID, null, null, null);
					}
				}
				else 
				{
					DebugLog.LogWarning("not find usercard...");
				}
			}
		}
	}
	
	public bool OnSelectCardEquip(string id, bool isEquip)
	{
		if (m_SelectElementData != null)
		{
			if (isEquip)
			{
				// In single mode, every held id is first unmarked in the grid and in listeners,
				// then the first one is dropped, so the list is cleared only when it held one id
				// before the new one is added.
				if (m_EquipMaxNum == EquipMaxNum.eEquipOne)
				{
					foreach (string _id in m_SelectElementData.m_strIDs)
					{
						CardLoop.EquipStruct es		= new CardLoop.EquipStruct();
						es.id						= _id;
						es.equip					= false;
						m_parentGrid.SendMessage("OnEquipElement", es);
						if (m_bIsEditCards)
						{
							gameObject.BroadcastMessage("OnGUIDownCardEquip", _id, SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							gameObject.BroadcastMessage("OnGUIDownRuneEquip", _id, SendMessageOptions.DontRequireReceiver);						}
					}
					if (m_SelectElementData.m_strIDs.Count > 0)
					{
						m_SelectElementData.m_strIDs.Remove(m_SelectElementData.m_strIDs[0]);
					}
				}

				m_SelectElementData.m_strIDs.Add(id);
			}
			else
			{
				m_SelectElementData.m_strIDs.Remove(id);
			}
		}
		setSelectNum();
		// Always returns true; with no SelectElementData nothing is stored and the count shows 0.
		return true;
	}

	/// <summary>
	/// Acts only in unlimited mode and only on ids that pass both predicates, adding missing ones
	/// or removing present ones. The grid is not redrawn here, so callers must refresh.
	/// </summary>
	public void SelectAll(bool bSelect)
	{
		if (m_SelectElementData != null
		    && m_IsCanShowCallback != null
		    && m_EquipMaxNum == EquipMaxNum.eEquipUnlimited)
		{
			string[] ids = GetCardRunes();
			for (int i = 0; i < ids.Length; i++)
			{
				if (m_IsCanShowCallback(ids[i], false)
				    && (m_IsCanSelectCallback == null || m_IsCanSelectCallback(ids[i], false)))
				{
					if (bSelect && !IsSelect(ids[i]))
					{
						m_SelectElementData.m_strIDs.Add(ids[i]);
					}
					else if (!bSelect && IsSelect(ids[i]))
					{
						m_SelectElementData.m_strIDs.Remove(ids[i]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Counts only the selected ids that were visible at the last refresh, not the whole selected
	/// list.
	/// </summary>
	public int GetElementNum()
	{
		if (m_SelectElementData == null)
		{
			return 0;
		}
		return m_ElementSelectNum;
	}

	/// <summary>
	/// Shows the size of the whole selected list, including ids that the current filters hide.
	/// </summary>
	private void setSelectNum()
	{
		int selectCardNum = 0;
		if (m_SelectElementData != null)
		{
			selectCardNum = m_SelectElementData.m_strIDs.Count;
		}
		m_SelectNum.Format(new string[1]{selectCardNum.ToString()});
	}
	
	private string[] GetCardRunes()
	{
		string[] ids = null;
		if (m_bIsEditCards)
		{
			if (m_eForm == CardRuneForm.eFormGroup)
			{
				ids = UserData.Instance.CardGroup.GetUserCardIDs();
			}
			else
			{
				ids = UserData.Instance.Cards.GetUserCardIDs();
			}
		}
		else
		{
			if (m_eForm == CardRuneForm.eFormGroup)
			{
				ids = UserData.Instance.CardGroup.GetUserRuneIDs();
			}
			else
			{
				ids = UserData.Instance.Runes.GetUserRuneIDs();
			}
		}
		return ids;
	}

	private bool IsSelect(string id)
	{
		if (m_SelectElementData == null 
		    || m_SelectElementData.m_strIDs.Count == 0)
		{
			return false;
		}
		return m_SelectElementData.m_strIDs.Contains(id);
	}
	
	public delegate bool IsCanSure(string userID, bool bCheckbox);
}
