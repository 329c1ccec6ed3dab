/*
 * Manages a row of card slots and the cards equipped in them. Init locks and clears every slot,
 * and setMaxEquipNum unlocks the first num slots. EquipCard and UnEquipCard fill or empty slots
 * while keeping a count and a map from user card ID to slot index. The getters return arrays sized
 * to the unlocked count, with null at each empty slot so slot order is kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectCardSet : MonoBehaviour
{
	private int m_32MaxEquipNum;			// 最大装备数
	public SelectCard[]          m_objCards;
	public int m_n32Count;
	
	/// <summary>
	/// Maps each equipped user card ID to its slot index; if an ID is equipped twice, the map keeps
	/// only the later slot.
	/// </summary>
	private Dictionary<string, int> m_dicEquipCards = new Dictionary<string, int>();

	// 初始化
	public void Init()
	{
		for (int i = 0; i < m_objCards.Length; i++)
		{
			m_objCards[i].setLock(true, true);
			m_objCards[i].Pos = i;
		}
		HideSelectFlag();

		m_n32Count = 0;
	}

	public void HideSelectFlag()
	{
		for (int i = 0; i < m_objCards.Length; i++)
		{
			m_objCards[i].m_objSelectFlag.SetActive( false);
		}
	}

	public void EnableSetFlag()
	{
		for (int i = 0; i < m_objCards.Length; i++)
		{
			m_objCards[i].SetSelectFlag( true);
		}
	}

	public void DisableSetFlag()
	{
		for (int i = 0; i < m_objCards.Length; i++)
		{
			m_objCards[i].SetSelectFlag( false);
		}
	}
	
	// 装备到第一个未锁且未装备的位置
	public bool EquipCard(string userCardid, string cardid)
	{
		// Fills the first unlocked empty slot. With slots 0 and 1 filled and slot 2 unlocked, the
		// card goes to slot 2. Returns false when no slot qualifies.
		for (int i = 0; i < m_objCards.Length; i++)
		{
			if (!m_objCards[i].IsLock && !m_objCards[i].IsEquipCard)
			{
				m_objCards[i].setCardID(userCardid, cardid);
				m_dicEquipCards[userCardid] = i;

				//装备数量累加
				m_n32Count++;
				
				return true;
			}
		}

		DebugLog.LogWarning("UICardPlaceMain->EquipCard err....");
		return false;
	}
	
	//根据玩家卡牌取消设置
	public bool UnEquipCard(string userCardid)
	{
		if (m_dicEquipCards.ContainsKey(userCardid))
		{
			// setCardID(null, null) empties the slot but keeps it unlocked, so EquipCard can reuse
			// it.
			m_objCards[m_dicEquipCards[userCardid]].setCardID(null, null);
			
			//装备数量递减
			m_n32Count--;
			return true;
		}

		DebugLog.LogWarning("UICardPlaceMain->UnEquipCard err....");
		return false;
	}

	//设置可用的最大卡牌数，并解锁对应位置
	public void setMaxEquipNum(int num)
	{
		m_32MaxEquipNum = num;

		// num must not exceed m_objCards.Length; slots past num keep their current lock state.
		for (int i = 0; i < m_32MaxEquipNum; i++)
		{
			m_objCards[i].setLock(false, true);
		}
	}
	
	// 玩家装备的卡牌数组（包括空，为了顺序正确）
	public string[] GetEquipUserCards()
	{
		// Returns null while no maximum has been set.
		if (m_32MaxEquipNum == 0)
			return null;

		string[] strEquipCards = new string[m_32MaxEquipNum];

		for (int i = 0; i < m_32MaxEquipNum; i++)
		{
			if (m_objCards[i].IsEquipCard)
			{
				strEquipCards[i] = m_objCards[i].UserCardID;
			}
		}
		return strEquipCards;
	}

	//客户器端ID
	public string[] GetEquipCardIDs()
	{
		if (m_32MaxEquipNum == 0)
		{
			return null;
		}

		string[] strEquipCards = new string[m_32MaxEquipNum];
		
		for (int i = 0; i < m_32MaxEquipNum; i++)
		{
			if (m_objCards[i].IsEquipCard)
				strEquipCards[i] = m_objCards[i].Cardid;
		}

		return strEquipCards;
	}

	//有效的装备数量
	public int ValidCard()
	{
		// Returns the running count that EquipCard raises and UnEquipCard lowers.
		return m_n32Count;
	}

}
