/*
 * Builds one card group from a JSON object. It turns the "UserCardInfo" and "UserRuneInfo" arrays
 * into info objects keyed by their user ids, and records the highest card star found through the
 * CardDataBase singleton. The other members answer id lookups and report the group's summed
 * attack, HP-array and cost totals from the database entries. They also list ids either in
 * dictionary order or through a SortList built by SetCardsSortType or SetRunesSortType. The sort
 * type field and its list are set in the same call, so the ordered listing reads a list only after
 * its setter has run. Update calls change the stored info objects in place.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserCardGroup
{
	/// <summary>
	/// Highest Star of any card in the group that the database knows, e.g. stars 3, 5 and 4 give 5.
	/// It stays 0 for an empty group or when no CardId resolves.
	/// </summary>
	private int m_n32MaxStar = 0;
    public int MaxStar { get { return m_n32MaxStar; } }

    /// <summary>
    /// Lookups keyed by UserCardId and UserRuneId. These are the collections that the totals,
    /// counts and sorting all iterate.
    /// </summary>
    private Dictionary<string, UserCardInfo> m_dictUserCardInfo = new Dictionary<string, UserCardInfo>();
    private Dictionary<string, UserRuneInfo> m_dictUserRuneInfo = new Dictionary<string, UserRuneInfo>();

    /// <summary>
    /// Filled only in the constructor, index for index with the JSON arrays. They stay null when
    /// the JSON array is missing or empty.
    /// </summary>
    private UserCardInfo[] m_szUserCardInfo = null;
    private UserRuneInfo[] m_szUserRuneInfo = null;

    /// <summary>
    /// OrderByNothing means id listings come straight from the dictionary keys. Any value set
    /// through a setter other than OrderByNothing means the matching list below has been built.
    /// </summary>
    private CardSortType m_eCardsSortType = CardSortType.OrderByNothing;
    private RuneSortType m_eRunesSortType = RuneSortType.OrderByNothing;

    /// <summary>
    /// Null until SetCardsSortType or SetRunesSortType runs; each call replaces the list with a
    /// fresh one.
    /// </summary>
    private SortList<UserCardInfo> m_listUserCardInfo = null;
    private SortList<UserRuneInfo> m_listUserRuneInfo = null;

    /// <summary>
    /// Kept so GroupId, Type and the id-string properties read from the JSON on every access.
    /// </summary>
    private JsonData m_pobjData = null;

    public UserCardGroup(JsonData data)
    {
        m_pobjData = data;

        // A missing, non-array or empty "UserCardInfo" leaves the card dictionary empty and
        // MaxStar at 0.
        if (m_pobjData.Contains("UserCardInfo") &&
            m_pobjData["UserCardInfo"].IsArray &&
            m_pobjData["UserCardInfo"].Count > 0)
        {
            m_szUserCardInfo = new UserCardInfo[m_pobjData["UserCardInfo"].Count];
            for (int i = 0; i < m_pobjData["UserCardInfo"].Count; ++i)
            {
                // A null JSON element leaves its array slot null and keeps that card out of the
                // dictionary.
                if (null == m_pobjData["UserCardInfo"][i]) continue;

                m_szUserCardInfo[i] = 
                    new UserCardInfo(m_pobjData["UserCardInfo"][i]);

                // Dictionary.Add throws ArgumentException when two entries share a UserCardId, so
                // ids must be unique within the group.
                m_dictUserCardInfo.Add(m_szUserCardInfo[i].UserCardId,
                    m_szUserCardInfo[i]);

                // A CardId with no database entry is ignored for MaxStar.
                CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(
                    m_szUserCardInfo[i].CardId);
                if(card!=null && card.Star>m_n32MaxStar)
                {
                    m_n32MaxStar = card.Star;
                }

            }
        }

        // Runes are parsed the same way; a repeated UserRuneId also throws from Dictionary.Add.
        if (m_pobjData.Contains("UserRuneInfo") &&
            m_pobjData["UserRuneInfo"].IsArray &&
            m_pobjData["UserRuneInfo"].Count > 0)
        {
            m_szUserRuneInfo = new UserRuneInfo[m_pobjData["UserRuneInfo"].Count];
            for (int i = 0; i < m_pobjData["UserRuneInfo"].Count; ++i)
            {
                m_szUserRuneInfo[i] = 
                    new UserRuneInfo(m_pobjData["UserRuneInfo"][i]);

                m_dictUserRuneInfo.Add(m_szUserRuneInfo[i].UserRuneId, 
                    m_szUserRuneInfo[i]);
            }
        }

    }

    public string UserCardIds
    {
        get { return m_pobjData["UserCardIds"].ToString(); }
    }

    public string UserRuneIds
    {
        get { return m_pobjData["UserRuneIds"].ToString(); }
    }

    public string GroupId
    {
        get { return m_pobjData["GroupId"].ToString(); }
    }

    /// <summary>
    /// A missing "Type" gives 0, and a present value is parsed from its string form. UserCardGroups
    /// treats Type 1 as the fight group.
    /// </summary>
    public int Type
    {
        get { 
            if(m_pobjData.Contains("Type"))
            {
                return int.Parse(m_pobjData["Type"].ToString());
            }else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Returns null for ids this group does not hold rather than throwing.
    /// </summary>
    public UserCardInfo GetUserCardInfo(string userCardID)
    {
        if (m_dictUserCardInfo.ContainsKey(userCardID))
        {
            return m_dictUserCardInfo[userCardID];
        }

        return null;
    }

    public UserRuneInfo GetUserRuneInfo(string userCardID)
    {
        if (m_dictUserRuneInfo.ContainsKey(userCardID))
        {
            return m_dictUserRuneInfo[userCardID];
        }

        return null;
    }

    /// <summary>
    /// The array length is always the dictionary count. When a sort type is set, the list was
    /// filled from that same dictionary, and no method adds or removes entries after construction,
    /// so the counts match.
    /// </summary>
    public string[] GetUserCardIDs()
    {
        string[] szRet = null;
        szRet = new string[m_dictUserCardInfo.Keys.Count];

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
    /// Sums each card's AttackArray entry at index info.Level. For example, a level-0 card with
    /// AttackArray[0]=100 and a level-2 card with AttackArray[2]=250 give 350. Cards the database
    /// does not know add nothing.
    /// </summary>
    public int GetAttack()
    {
        int nAttack = 0;
        foreach(UserCardInfo info in m_dictUserCardInfo.Values)
        {
            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
            if(cardInfo!=null)
            {
                nAttack += cardInfo.AttackArray[info.Level];
            }
        }
        return nAttack;
    }
    	
    /// <summary>
    /// Works like GetAttack but reads HpArray, giving the group's HP total at current levels.
    /// </summary>
    public int GetEnergy()
    {
        int nEnergy = 0;
        foreach (UserCardInfo info in m_dictUserCardInfo.Values)
        {
            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
            if (cardInfo != null)
            {
                nEnergy += cardInfo.HpArray[info.Level];
            }
        }
        return nEnergy;
    }

    /// <summary>
    /// Evolved cards count EvoCost instead of Cost. For example, two copies of a card with Cost 10
    /// and EvoCost 14, one of them evolved, give 24.
    /// </summary>
    public int GetCost()
    {
        int nCost = 0;
        foreach(UserCardInfo info in m_dictUserCardInfo.Values)
        {
            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
            if(cardInfo!=null)
            {
                if (info.Evolution)
                {
                    nCost += cardInfo.EvoCost;
                }
                else
                {
                    nCost += cardInfo.Cost;
                }
            }
        }
        return nCost;
    }

    /// <summary>
    /// Same two-way listing as GetUserCardIDs, driven by the rune sort type and rune list.
    /// </summary>
    public string[] GetUserRuneIDs()
    {
        string[] szRet = null;
        szRet = new string[m_dictUserRuneInfo.Keys.Count];

        if (RuneSortType.OrderByNothing == m_eRunesSortType)
        {
            m_dictUserRuneInfo.Keys.CopyTo(szRet, 0);
        }
        else
        {
            for (int i = 0; i < m_listUserRuneInfo.Count; i++)
            {
                szRet[i] = m_listUserRuneInfo[i].UserRuneId;
            }
        }

        return szRet;
    }

    public int UserRunesNum
    {
        get { return m_dictUserRuneInfo.Keys.Count; }
    }

    /// <summary>
    /// Any value not listed, including OrderByNothing, builds an attack-ordered list, and
    /// GetUserCardIDs ignores that list for OrderByNothing. The list is a snapshot, and later
    /// UpdateCard calls on this group do not rebuild it.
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

    /// <summary>
    /// Any value not listed falls back to the star comparer, and the list is a snapshot like the
    /// card list.
    /// </summary>
    public void SetRunesSortType(RuneSortType type)
    {
        m_eRunesSortType = type;

        switch (type)
        {
            case RuneSortType.OrderByStar:
                m_listUserRuneInfo = new SortList<UserRuneInfo>(new UserRuneInfo.ComparerByStar());
                break;
            case RuneSortType.OrderByLevel:
                m_listUserRuneInfo = new SortList<UserRuneInfo>(new UserRuneInfo.ComparerByLevel());
                break;
            default:
                m_listUserRuneInfo = new SortList<UserRuneInfo>(new UserRuneInfo.ComparerByStar());
                break;
        }

        foreach (string key in m_dictUserRuneInfo.Keys)
        {
            UserRuneInfo info = m_dictUserRuneInfo[key];
            m_listUserRuneInfo.Add(info);
        }
    }

    /// <summary>
    /// Ids not in this group are skipped without error, which lets UserCardGroups send one update
    /// to every group.
    /// </summary>
    public void UpdateCard(string id, int level, int exp)
    {
        if (m_dictUserCardInfo.ContainsKey(id))
        {
            m_dictUserCardInfo[id].UpdateCard(level, exp);
        }
    }

    public void UpdateCard(string id, string skillid)
    {
        if (m_dictUserCardInfo.ContainsKey(id))
        {
            m_dictUserCardInfo[id].UpdateCard(skillid);
        }
    }

    /// <summary>
    /// Rune updates likewise skip ids this group does not hold.
    /// </summary>
    public void UpdateRune(string id, int level, int exp)
    {
        if (m_dictUserRuneInfo.ContainsKey(id))
        {
            m_dictUserRuneInfo[id].UpdateRune(level, exp);
        }
    }
}
