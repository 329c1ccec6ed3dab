/*
 * Tracks which rune sits in each slot of a fixed row of placement slots. Init locks every slot and
 * gives it its index, and setMaxEquipNum then unlocks the first slots up to the allowed count.
 * EquipRune rejects a rune whose RuneId already sits in a slot, and otherwise fills the lowest
 * unlocked empty slot. A dictionary remembers each id's slot so UnEquipRune can clear it, while
 * clean empties only that dictionary and leaves the slots as they are.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRunePlaceMain : MonoBehaviour {

    /// <summary>
    /// Maps an equipped id to its slot index. UnEquipRune does not remove entries, so repeating it
    /// for the same id clears that slot again.
    /// </summary>
    private Dictionary<string, int> m_dicEquipRunes = new Dictionary<string, int>();

    /// <summary>
    /// Count of unlocked slots, which FindRune and GetEquipRunes use as their scan limit.
    /// </summary>
    private int m_32MaxEquipNum;
    public UIRunePlaceElement[] m_UIRunePlaceElements;


	public void Init() {
		for(int i=0; i<m_UIRunePlaceElements.Length; ++i) {
            m_UIRunePlaceElements[i].setLock(true);
			m_UIRunePlaceElements[i].Pos = i;
		}
	}

    public bool FindRune(string id) {
        for (int i = 0; i < m_32MaxEquipNum; ++i) {
            if (false == m_UIRunePlaceElements[i].IsLock && m_UIRunePlaceElements[i].IsEquipRune && m_UIRunePlaceElements[i].RuneID == id) {
                return true;
            }
        }

        return false;
    }

    public bool EquipRune(string id) {
        DebugLog.Log("UIRunePlaceMain->EquipRune: " + id);

        bool hasPos = false;
        int pos = -1;

        for (int i = 0; i < m_UIRunePlaceElements.Length; ++i) {
            if (false == m_UIRunePlaceElements[i].IsLock && m_UIRunePlaceElements[i].IsEquipRune) {
                UserRuneInfo runeInfo = UserData.Instance.Runes.GetUserRuneInfo(m_UIRunePlaceElements[i].RuneID);
                UserRuneInfo runeInfoNew = UserData.Instance.Runes.GetUserRuneInfo(id);

                // Compares the RuneId from user data, so two ids that resolve to the same RuneId
                // count as the same rune, and a match in any slot rejects the rune.
                if (runeInfo.RuneId == runeInfoNew.RuneId) {
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                        Alpha_MsgBox mb = layer.GetComponent<Alpha_MsgBox>();
						mb.Init("samerunes","dialog_sclose");
                    });

                    return false;
                }
            }

            // Keeps only the first free slot, so if slot 0 is filled and slots 1 and 2 are empty,
            // pos is 1.
            if (!hasPos && false == m_UIRunePlaceElements[i].IsLock && !m_UIRunePlaceElements[i].IsEquipRune) {
                hasPos = true;
                pos = i;
            }
        }

        if (hasPos) {
            m_UIRunePlaceElements[pos].setRuneID(id);
            m_dicEquipRunes[id] = pos;
        }

        return hasPos;
    }

    public bool UnEquipRune(string id) {
        DebugLog.Log("UIRunePlaceMain->UnEquipRune: " + id.ToString());

        if (m_dicEquipRunes.ContainsKey(id)) {
            m_UIRunePlaceElements[m_dicEquipRunes[id]].setRuneID(null);
            return true;
        } else {
            DebugLog.LogWarning("UIRunePlaceMain->UnEquipRune err....");
        }

        return false;
    }

    public void setMaxEquipNum(int num) {
        m_32MaxEquipNum = num;

        // With 3 slots, num 5 unlocks all three, while num 1 unlocks slot 0 and relocks slots 1
        // and 2.
        int n32Num = num > m_UIRunePlaceElements.Length ? m_UIRunePlaceElements.Length : num;
        for (int i = 0; i < n32Num; ++i) {
            m_UIRunePlaceElements[i].setLock(false);
        }

        if (n32Num < m_UIRunePlaceElements.Length) {
            for (int i = n32Num; i < m_UIRunePlaceElements.Length; ++i) {
                m_UIRunePlaceElements[i].setLock(true);
            }
        }
    }

    public void clean() {
        m_dicEquipRunes.Clear();
    }

    public string[] GetEquipRunes() {
        if (0 == m_32MaxEquipNum) {
            return null;
        }

        // Empty slots, and any indices past the slot array, stay null.
        string[] ids = new string[m_32MaxEquipNum];

        for (int i = 0; i < m_32MaxEquipNum && i < m_UIRunePlaceElements.Length; ++i) {
            if (m_UIRunePlaceElements[i].IsEquipRune) {
                ids[i] = m_UIRunePlaceElements[i].RuneID;
            }
        }

        return ids;
    }
}
