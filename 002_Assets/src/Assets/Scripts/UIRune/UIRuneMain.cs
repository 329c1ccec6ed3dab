/*
 * Manages a row of rune slots: which slots are open, which rune sits in each, and an unlock
 * effect. Start locks every slot and gives it its position. setMaxEquipNum opens the first slots
 * up to the allowed count and locks the rest. EquipRune and UnEquipRune place and clear runes by
 * id through a map from rune id to slot index, and cleanEquipRunes empties that map and locks
 * every slot again.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRuneMain : MonoBehaviour
{
    private Dictionary<string, int> m_dicEquipRunes = new Dictionary<string, int>();

    private int m_32MaxEquipNum;
    public UIRuneGroupElement[] m_UIRuneGroupElements;

    private Effect m_pobjChapterEffect;

    void Start()
    {
        for (int i = 0; i < m_UIRuneGroupElements.Length; i++)
        {
            m_UIRuneGroupElements[i].setLock(true);
            m_UIRuneGroupElements[i].Pos = i;
        }
    }

    public void EquipRune(string id)
    {
        // Uses the first open slot without a rune; if none is free, nothing is placed and the map
        // is unchanged.
        for (int i = 0; i < m_UIRuneGroupElements.Length; i++)
        {
            if (!m_UIRuneGroupElements[i].IsLock && !m_UIRuneGroupElements[i].IsEquipRune)
            {
                m_UIRuneGroupElements[i].setRuneID(id);
                m_dicEquipRunes[id] = i;
                return;
            }
        }
    }

    public void UnEquipRune(string id)
    {
        // Only ids placed through EquipRune can be cleared; any other id just logs a warning.
        if( m_dicEquipRunes.ContainsKey(id) == true )
            m_UIRuneGroupElements[m_dicEquipRunes[id]].setRuneID(null);
        else
            DebugLog.LogWarning("UIRunePlaceMain->UnEquipRune err....");
    }

    public void setMaxEquipNum(int num, int nextLevel)
    {
        m_32MaxEquipNum = num;

        // num is clamped to the slot count: with 6 slots and num 3, slots 0-2 open, 3-5 are
        // locked, and slot 3 shows nextLevel.
        int end = (num > m_UIRuneGroupElements.Length) ? m_UIRuneGroupElements.Length : num;
        for (int i = 0; i < end; i++)
        {
            if (m_UIRuneGroupElements[i].IsLock)
            {
                m_UIRuneGroupElements[i].SetEmptyRune();
            }
        }

        // Runs only when the player's level is above the level stored below, so once per level
        // gained; the effect plays on the last open slot when the value for the previous level
        // differs from num.
        if(end > 0 && UserData.Instance.m_n32TagLevel_Rune < UserData.Instance.Info.Level)
        {
            int nLevelToEnableSlot = UserInfo.RuneSlotThatLevel(UserData.Instance.Info.Level - 1);
            if (nLevelToEnableSlot != num)
            {
                Effect.Create("Misc/Unlock", (Effect effect) =>
                {
                    m_pobjChapterEffect = effect;
                    m_pobjChapterEffect.transform.parent = m_UIRuneGroupElements[end-1].transform;
                    m_pobjChapterEffect.transform.localPosition = Vector3.zero;
                    m_pobjChapterEffect.transform.localScale = Vector3.one;
                    // The effect removes itself through DestroyEffect once it finishes.
                    m_pobjChapterEffect.SetCallback(() =>
                    {
                        DestroyEffect();
                    });
               });

            }
        }
        UserData.Instance.m_n32TagLevel_Rune = UserData.Instance.Info.Level;

        if (end < m_UIRuneGroupElements.Length)
        {
            for (int i = end; i < m_UIRuneGroupElements.Length; i++)
            {
                m_UIRuneGroupElements[i].setLock(true);
            }
            m_UIRuneGroupElements[end].SetNextLevel(nextLevel);
        }
    }

    private void DestroyEffect()
    {
        // Does nothing when no effect is held or it has already been removed.
        if (m_pobjChapterEffect == null)
            return;

        GameObject.Destroy(m_pobjChapterEffect.gameObject);
        m_pobjChapterEffect = null;
    }

    public void cleanEquipRunes()
    {
        m_dicEquipRunes.Clear();

        for (int i = 0; i < m_UIRuneGroupElements.Length; i++)
        {
            m_UIRuneGroupElements[i].setLock(true);
        }
    }

}
