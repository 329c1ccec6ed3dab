/*
 * Parses the player's whole card collection from a JSON "Cards" array into UserCardInfo objects
 * keyed by UserCardId, and tracks the highest database star among them. Ids are listed in
 * dictionary order until SetCardsSortType builds a SortList. After that, each UpdateCard call
 * rebuilds the list with the current sort type, so the listing reflects the changed card.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserCards
{
    private int m_n32MaxStar = 0;
    /// <summary>
    /// The setter only ever raises the value: assigning 3 when it holds 5 keeps 5, and assigning 6
    /// makes it 6.
    /// </summary>
    public int MaxStar { get { return m_n32MaxStar; } set { if (m_n32MaxStar < value) m_n32MaxStar = value; } }

    private Dictionary<string, UserCardInfo> m_dictUserCardInfo = new Dictionary<string, UserCardInfo>();

    private UserCardInfo[] m_szUserCardInfo = null;

    private CardSortType m_eCardsSortType = CardSortType.OrderByNothing;

    private SortList<UserCardInfo> m_listUserCardInfo = null;

    private JsonData m_pobjData = null;

    public UserCards(JsonData data)
    {
        m_pobjData = data;

        // A missing or empty "Cards" array leaves the collection empty and MaxStar at 0; a
        // repeated UserCardId throws from Dictionary.Add.
        if (m_pobjData.Contains("Cards") &&
            m_pobjData["Cards"].IsArray &&
            m_pobjData["Cards"].Count > 0)
        {
            m_szUserCardInfo = new UserCardInfo[m_pobjData["Cards"].Count];
            for (int i = 0; i < m_pobjData["Cards"].Count; ++i)
            {
                m_szUserCardInfo[i] = new UserCardInfo(m_pobjData["Cards"][i]);

                m_dictUserCardInfo.Add(m_szUserCardInfo[i].UserCardId,
                    m_szUserCardInfo[i]);


                CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(
                    m_szUserCardInfo[i].CardId);
                if (card != null && card.Star > m_n32MaxStar)
                {
                    m_n32MaxStar = card.Star;
                }
            }
        }
    }

    public UserCardInfo GetUserCardInfo(string userCardID)
    {
        // Null and empty ids return null before the dictionary is touched, since
        // Dictionary.ContainsKey throws on a null key.
        if (string.IsNullOrEmpty(userCardID))
        {
            return null;
        }
        if (m_dictUserCardInfo.ContainsKey(userCardID))
        {
            return m_dictUserCardInfo[userCardID];
        }

        return null;
    }

    public string[] GetUserCardIDs()
    {
        string[] szRet = new string[m_dictUserCardInfo.Keys.Count];

        // Under OrderByNothing the list may still be null, so the keys are copied directly.
        if (CardSortType.OrderByNothing == m_eCardsSortType)
        {
            m_dictUserCardInfo.Keys.CopyTo(szRet, 0);
        }
        else
        {
            for (int i = 0; i < m_listUserCardInfo.Count; i++)
            {
                szRet[i] = m_listUserCardInfo[i].UserCardId;
            }
        }

        return szRet;
    }

    public int UserCardsNum
    {
        get { return m_dictUserCardInfo.Keys.Count; }
    }

    /// <summary>
    /// Any value not listed, including OrderByNothing, builds an attack-ordered list, which
    /// GetUserCardIDs skips for OrderByNothing.
    /// </summary>
    public void SetCardsSortType(CardSortType type)
    {
        m_eCardsSortType = type;

        switch (type)
        {
            case CardSortType.OrderByAttack:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByAttack());
                break;
            case CardSortType.OrderByCost:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByCost());
                break;
            case CardSortType.OrderByHp:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByHp());
                break;
            case CardSortType.OrderByLevel:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByLevel());
                break;
            default:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByAttack());
                break;
        }

        foreach (string key in m_dictUserCardInfo.Keys)
        {
            UserCardInfo info = m_dictUserCardInfo[key];
            m_listUserCardInfo.Add(info);
        }
    }

    public void UpdateCard(string id, int level, int exp)
    {
        if (m_dictUserCardInfo.ContainsKey(id))
        {
            m_dictUserCardInfo[id].UpdateCard(level, exp);
        }

        // Rebuilds with the current sort type even when the id was not found, so every call
        // replaces the list.
        SetCardsSortType(m_eCardsSortType);
    }

    public void UpdateCard(string id, string skillid)
    {
        if (m_dictUserCardInfo.ContainsKey(id))
        {
            m_dictUserCardInfo[id].UpdateCard(skillid);
        }

        // The list is rebuilt after a skill change in the same way.
        SetCardsSortType(m_eCardsSortType);
    }
}
