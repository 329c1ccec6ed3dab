/*
 * Manages the row of card slots that form a group. It decides how many slots are unlocked, places
 * cards into the first free slot and removes them, and keeps a running total of slot costs against
 * the player's leadership, turning the total label red when the total exceeds it. Init runs first
 * to lock every slot and number them; setMaxEquipNum then unlocks the allowed count. A dictionary
 * maps each equipped card id to its slot index for UnEquipCard, and GetEquipCards reads the result
 * back slot by slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICardPlaceMain : MonoBehaviour
{
    /// <summary>
    /// Number of unlocked slots as last passed to setMaxEquipNum; FindCard and GetEquipCards scan
    /// only this many.
    /// </summary>
    private int m_32MaxEquipNum;
    public UICardPlaceElement[] m_UICardPlaceElements;
    /// <summary>
    /// Maps card id to slot index; written by EquipCard.
    /// </summary>
    private Dictionary<string, int> m_dicEquipCards = new Dictionary<string, int>();
    private int m_n32NowCost;
    private int m_n32AllCost;
    public UILabel m_uilabNowCost;
    public UILabel m_uilabAllCost;

    public int NowCost
    {
        get
        {
            return this.m_n32NowCost;
        }
    }

    public int AllCost
    {
        get
        {
            return this.m_n32AllCost;
        }
    }

    /// <summary>
    /// Locks and clears every slot and numbers them by array index. AllCost is refreshed only when
    /// Info is loaded; otherwise the previous value stays.
    /// </summary>
    public void Init()
    {
        for (int index = 0; index < this.m_UICardPlaceElements.Length; ++index)
        {
            this.m_UICardPlaceElements[index].setLock(true, true);
            this.m_UICardPlaceElements[index].Pos = index;
        }
        this.m_n32NowCost = 0;
        this.m_uilabNowCost.text = this.m_n32NowCost.ToString();
        if (UserData.Instance.Info != null)
        {
            this.m_n32AllCost = UserData.Instance.Info.LeaderShip;
            this.m_uilabAllCost.text = this.m_n32AllCost.ToString();
        }
        // Red when the current total exceeds the limit, white otherwise; the same test follows
        // every cost change.
        if (this.m_n32NowCost > this.m_n32AllCost)
            this.m_uilabNowCost.color = Color.red;
        else
            this.m_uilabNowCost.color = Color.white;
    }

    public bool FindCard(string id)
    {
        for (int index = 0; index < this.m_32MaxEquipNum; ++index)
        {
            if (!this.m_UICardPlaceElements[index].IsLock && this.m_UICardPlaceElements[index].IsEquipCard && this.m_UICardPlaceElements[index].CardID == id)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Puts the card into the first unlocked, empty slot and returns true. Returns false when no
    /// slot is free, the card is unknown or the card is refused.
    /// </summary>
    public bool EquipCard(string id)
    {
        for (int index = 0; index < this.m_UICardPlaceElements.Length; ++index)
        {
            if (!this.m_UICardPlaceElements[index].IsLock && !this.m_UICardPlaceElements[index].IsEquipCard)
            {
                UserCardInfo usercardInfo = null;
                if (UserData.Instance.CardGroup != null)
                    usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(id.ToString());
                if (usercardInfo == null && UserData.Instance.Cards != null)
                    usercardInfo = UserData.Instance.Cards.GetUserCardInfo(id.ToString());
                if (usercardInfo == null)
                {
                    DebugLog.LogError("usercardInfo == null---: " + id.ToString());
                    return false;
                }
                CardInfo cardForId = Singleton<CardDataBase>.Instance.GetCardForID(usercardInfo.CardId);
                // Five-star cards are refused below level 10 unless the player has charged; a
                // message box is shown and no slot changes.
                if (cardForId.Star == 5 && UserData.Instance.Info.Level < 10 && !UserData.Instance.Info.hadCharged)
                {
                    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", layer =>
                    {
                        Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
                        component.Init("equipCard", "dialog_sclose");
                    });
                    return false;
                }
                this.m_UICardPlaceElements[index].setCardID(id);
                this.m_dicEquipCards[id] = index;
                // For example, with AllCost 30 and NowCost 26, a card costing 6 gives 32, which
                // turns the label red.
                this.m_n32NowCost += this.m_UICardPlaceElements[index].CardCost;
                this.m_uilabNowCost.text = this.m_n32NowCost.ToString();
                if (this.m_n32NowCost > this.m_n32AllCost)
                    this.m_uilabNowCost.color = Color.red;
                else
                    this.m_uilabNowCost.color = Color.white;
                return true;
            }
        }
        DebugLog.LogWarning("UICardPlaceMain->EquipCard err....");
        return false;
    }

    /// <summary>
    /// Subtracts the slot's cost before clearing the slot, because setCardID(null) resets CardCost
    /// to 0; swapping the two steps would subtract nothing.
    /// </summary>
    public bool UnEquipCard(string id)
    {
        if (this.m_dicEquipCards.ContainsKey(id))
        {
            this.m_n32NowCost -= this.m_UICardPlaceElements[this.m_dicEquipCards[id]].CardCost;
            this.m_uilabNowCost.text = this.m_n32NowCost.ToString();
            if (this.m_n32NowCost > this.m_n32AllCost)
                this.m_uilabNowCost.color = Color.red;
            else
                this.m_uilabNowCost.color = Color.white;
            this.m_UICardPlaceElements[this.m_dicEquipCards[id]].setCardID(null);
            return true;
        }
        DebugLog.LogWarning("UICardPlaceMain->UnEquipCard err....");
        return false;
    }

    /// <summary>
    /// Unlocks the first num slots and locks the rest, clearing all cards in both cases, so the
    /// total restarts at 0. For example, with 8 slots and num 5, slots 0-4 open, slots 5-7 lock and
    /// slot 5 gets nextLevel. With num 8 or more, no slot locks and SetNextLevel is not called.
    /// </summary>
    public void setMaxEquipNum(int num, int nextLevel)
    {
        this.m_32MaxEquipNum = num;
        this.m_n32NowCost = 0;
        int index1 = num > this.m_UICardPlaceElements.Length ? this.m_UICardPlaceElements.Length : num;
        for (int index2 = 0; index2 < index1; ++index2)
            this.m_UICardPlaceElements[index2].setLock(false, true);
        if (index1 < this.m_UICardPlaceElements.Length)
        {
            for (int index2 = index1; index2 < this.m_UICardPlaceElements.Length; ++index2)
                this.m_UICardPlaceElements[index2].setLock(true, true);
            this.m_UICardPlaceElements[index1].SetNextLevel(nextLevel);
        }
        this.m_uilabNowCost.text = this.m_n32NowCost.ToString();
        if (this.m_n32NowCost > this.m_n32AllCost)
            this.m_uilabNowCost.color = Color.red;
        else
            this.m_uilabNowCost.color = Color.white;
    }

    /// <summary>
    /// Returns one entry per unlocked slot in slot order, with null for empty slots, for example
    /// [a, null, c]. Returns null when no slots are unlocked.
    /// </summary>
    public string[] GetEquipCards()
    {
        if (this.m_32MaxEquipNum == 0)
            return (string[])null;
        string[] strArray = new string[this.m_32MaxEquipNum];
        for (int index = 0; index < this.m_32MaxEquipNum; ++index)
        {
            if (this.m_UICardPlaceElements[index].IsEquipCard)
                strArray[index] = this.m_UICardPlaceElements[index].CardID;
        }
        return strArray;
    }
}
