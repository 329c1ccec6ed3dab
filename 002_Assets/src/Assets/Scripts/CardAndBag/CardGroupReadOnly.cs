using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manages a row of read-only card slots. Start locks every slot and numbers it, setMaxEquipNum
/// unlocks the first num slots, and EquipCard puts a card into the first slot that is unlocked and
/// empty. cleanEquipCards locks every slot again.
/// </summary>
public class CardGroupReadOnly : MonoBehaviour
{
    private                 int                                      m_32MaxEquipNum;
    public                  CardElementReadOnly[]                    m_objCards;
    private                 Dictionary<string, int>                  m_dicEquipCard = new Dictionary<string,int>();

    void Start()
    {
        for (int i = 0; i < m_objCards.Length; i++)
        {
            m_objCards[i].setLock(true);
            m_objCards[i].Pos = i;
        }
    }

    public void EquipCard(string cardid, string level)
    {
        for (int i = 0; i < m_objCards.Length; i++)
        {
            // If no slot is unlocked and empty, the card is not placed. Each placed card id is
            // mapped to its slot index, and a repeated id overwrites the earlier index.
            if (!m_objCards[i].IsLock && !m_objCards[i].IsEquip)
            {
                m_objCards[i].setCardID(cardid, level);
                m_dicEquipCard[cardid] = i;
                return;
            }
        }
    }

    public void setMaxEquipNum(int num)
    {
        m_32MaxEquipNum = num;
        // num must not exceed the number of slots, or the index goes out of range. Slots that are
        // already unlocked are skipped, so they keep their cards.
        for (int i = 0; i < m_32MaxEquipNum; i++)
        {
            if (m_objCards[i].IsLock)
            {
                m_objCards[i].setLock(false);
            }
        }
    }

    public void cleanEquipCards()
    {
        for (int i = 0; i < m_objCards.Length; i++)
        {
            m_objCards[i].setLock(true);
        }
    }
}
