/*
 * Manages the row of card slots. Start initializes each slot and gives it its array index as Pos.
 * EquipCard puts a card in the first open, unfilled slot and records which slot holds it, so
 * UnEquipCard can clear that slot by card id. setMaxEquipNum opens the first num slots, locks the
 * rest and labels the first locked slot with its unlock level. When the player's level has risen
 * past the last recorded one, it may also play an unlock effect on the last open slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICardMain : MonoBehaviour
{
	private int m_32MaxEquipNum;
	public UICardGroupElement[] m_UICardGroupElements;
    private Effect m_pobjChapterEffect;
    
	/// <summary>
	/// Maps each card id to the index of the slot holding it. Equipping the same id again
	/// overwrites the index.
	/// </summary>
	private Dictionary<string, int> m_dicEquipRunes = new Dictionary<string, int>();
	
	void Start()
	{
		for (int i = 0; i < m_UICardGroupElements.Length; ++i)
		{
			m_UICardGroupElements[i].Init();
            m_UICardGroupElements[i].Pos = i;
		}
	}
	
	/// <summary>
	/// If no open, unfilled slot exists, only a warning is logged and nothing changes.
	/// </summary>
	public void EquipCard(string id)
	{
		for (int i = 0; i < m_UICardGroupElements.Length; ++i)
		{
			if (!m_UICardGroupElements[i].IsLock && !m_UICardGroupElements[i].IsEquipRune)
			{
				m_UICardGroupElements[i].setCardID(id);
				m_dicEquipRunes[id] = i;
				return;
			}
		}

		DebugLog.LogWarning("UICardMain->EquipRune err...." + id);
	}
	
    public void UnEquipCard(string id)
	{
		if (m_dicEquipRunes.ContainsKey(id))
		{
			m_UICardGroupElements[m_dicEquipRunes[id]].setCardID(null);
		}
		else
		{
			DebugLog.LogError("UICardMain->UnEquipRune err....");
		}
	}
	
	/// <summary>
	/// Example with 6 slots, num 4 and nextLevel 10: slots 0-3 open if locked, slots 4-5 lock, and
	/// slot 4 shows "Lv.10". With num 6 or more, every slot opens and no label is set. With num 0,
	/// every slot locks and slot 0 gets the label.
	/// </summary>
	public void setMaxEquipNum(int num, int nextLevel)
	{
		m_32MaxEquipNum = num;
		int end = (num > m_UICardGroupElements.Length) ? m_UICardGroupElements.Length : num;
		for (int i = 0; i < end; ++i)
		{
			if (m_UICardGroupElements[i].IsLock)
			{
				m_UICardGroupElements[i].SetEmptyCard();
			}
		}
        
        // 最后一次升级的等级不等于窗口最大装备数，认为是升级了的，加上解锁卡槽特效，且满足没有过等级限制
        if (end > 0 && UserData.Instance.m_n32TagLevel_Card < UserData.Instance.Info.Level)
        {
            // Compares the slot count at the previous level with num, and plays the effect only
            // when they differ. The end > 0 check keeps end - 1 a valid slot index.
            int curSlotNum = UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level - 1);
            if (curSlotNum != num)
            {
                Effect.Create("Misc/Unlock", delegate(Effect effect)
			    {
			        m_pobjChapterEffect = effect;
					m_pobjChapterEffect.transform.parent = m_UICardGroupElements[end - 1].transform;
					m_pobjChapterEffect.transform.localPosition = Vector3.zero;
					m_pobjChapterEffect.transform.localScale = Vector3.one;
					m_pobjChapterEffect.SetCallback(delegate
					{
						DestroyEffect();
					});
				});
            }
		}
        
        // Records the current level, so the effect check passes only once per level increase.
        UserData.Instance.m_n32TagLevel_Card = UserData.Instance.Info.Level;

		if (end < m_UICardGroupElements.Length)
		{
			for (int i = end; i < m_UICardGroupElements.Length; ++i)
			{
				m_UICardGroupElements[i].setLock(true);
			}
			
			m_UICardGroupElements[end].SetNextLevel(nextLevel);
		}
	}

    /// <summary>
    /// Returns early when no effect is alive, so the effect's finish callback and later calls do
    /// not destroy twice.
    /// </summary>
    void DestroyEffect()
    {
        if (m_pobjChapterEffect == null)
        {
            return;
        }
        Destroy(m_pobjChapterEffect.gameObject);
        m_pobjChapterEffect = null;
    }
    
    /// <summary>
    /// 卸载所有卡牌
    /// </summary>
	public void cleanEquipCards()
	{
		// Relocks every slot, which also clears each slot's card id and equip flag.
		for (int i = 0; i < m_UICardGroupElements.Length; ++i)
		{
			m_UICardGroupElements[i].setLock(true);
		}
	}
}
