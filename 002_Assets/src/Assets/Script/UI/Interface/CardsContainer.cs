/*
 * Keeps a card collection built by AddCard, both in insertion order and in a dictionary keyed by a
 * generated user card id. An optional sorted view can be set on top. AddCard also feeds the sorted
 * view when one exists, and SetCardsSortType rebuilds that view from all cards. GetUserCardIDs()
 * reads the sorted view in preference to insertion order. Card ids are looked up through the
 * dictionary, and GetUserCardIDs(string[]) maps card ids back to distinct user card ids.
 */
using System.Collections.Generic;
using LitJson;

public class CardsContainer
{
    private List<UserCardInfo> m_listCards = new List<UserCardInfo>();
    private Dictionary<string, UserCardInfo> m_dictCards = new Dictionary<string, UserCardInfo>();
    private SortList<UserCardInfo> m_listSorted = null;

    public void AddCard(string cardId, int level)
    {
        JsonData data = new JsonData();
        // The id is the card count before adding, so cards get "0", "1", "2" in order; the
        // dictionary Add below throws on a repeated id.
        data["UserCardId"] = m_listCards.Count.ToString();
        data["CardId"] = cardId;
        data["Level"] = level;
        UserCardInfo info = new UserCardInfo(data);
        m_listCards.Add(info);
        m_dictCards.Add(info.UserCardId, info);
        if (m_listSorted != null)
        {
            m_listSorted.Add(info);
        }
    }

    public string GetCardId(string key)
    {
        if (key != null && m_dictCards.ContainsKey(key))
        {
            return m_dictCards[key].CardId;
        }
        return null;
    }

    public string[] GetUserCardIDs()
    {
        List<UserCardInfo> list = m_listSorted != null ? m_listSorted : m_listCards;
        string[] szRet = new string[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            szRet[i] = list[i].UserCardId;
        }
        return szRet;
    }

    /// <summary>
    /// For each requested card id, takes the first card with that id not yet handed out. Asking for
    /// ["a","a"] with two "a" cards gives both of their user ids, and an entry with no free match
    /// stays null.
    /// </summary>
    public string[] GetUserCardIDs(string[] cardIds)
    {
        string[] szRet = new string[cardIds.Length];
        List<string> listUsed = new List<string>();
        for (int i = 0; i < cardIds.Length; i++)
        {
            foreach (UserCardInfo info in m_listCards)
            {
                if (info.CardId == cardIds[i] && !listUsed.Contains(info.UserCardId))
                {
                    szRet[i] = info.UserCardId;
                    listUsed.Add(info.UserCardId);
                    break;
                }
            }
        }
        return szRet;
    }

    public string[] GetCardIdsToArray(string[] keys)
    {
        string[] szRet = new string[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            szRet[i] = GetCardId(keys[i]);
        }
        return szRet;
    }

    /// <summary>
    /// A type with no comparer here clears the sorted view, so GetUserCardIDs falls back to
    /// insertion order; otherwise the new view is filled with every existing card.
    /// </summary>
    public void SetCardsSortType(CardSortType type)
    {
        switch (type)
        {
            case CardSortType.OrderByAttack:
                m_listSorted = new SortList<UserCardInfo>(new UserCardInfo.ComparerByAttack());
                break;
            case CardSortType.OrderByCost:
                m_listSorted = new SortList<UserCardInfo>(new UserCardInfo.ComparerByCost());
                break;
            case CardSortType.OrderByHp:
                m_listSorted = new SortList<UserCardInfo>(new UserCardInfo.ComparerByHp());
                break;
            case CardSortType.OrderByLevel:
                m_listSorted = new SortList<UserCardInfo>(new UserCardInfo.ComparerByLevel());
                break;
            default:
                m_listSorted = null;
                return;
        }
        foreach (UserCardInfo info in m_listCards)
        {
            m_listSorted.Add(info);
        }
    }
}
