/*
 * Holds all of a player's card groups parsed from a JSON "Groups" array, each built as a
 * UserCardGroup. It merges every group's cards and runes into flat id maps that point to the same
 * info objects the groups hold. Group totals are delegated to the named group and give 0 for an
 * unknown id. Sorted id listings work only after SetCardsSortType or SetRunesSortType has filled
 * the lists from the flat maps. Updates go to every group and to the flat maps, and the group
 * whose Type is 1 is remembered as the fight group.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserCardGroups
{
    /// <summary>
    /// Keyed by GroupId; a repeated GroupId throws from Dictionary.Add during construction.
    /// </summary>
    private Dictionary<string, UserCardGroup> m_dictUserCardGroups = new Dictionary<string, UserCardGroup>();

    /// <summary>
    /// Union of the cards and runes across all groups, keyed by user id.
    /// </summary>
    private Dictionary<string, UserCardInfo> m_dictUserCards = new Dictionary<string, UserCardInfo>();
    private Dictionary<string, UserRuneInfo> m_dictUserRunes = new Dictionary<string, UserRuneInfo>();

    private UserCardGroup[] m_szCardGroups = null;

    /// <summary>
    /// Null until the matching setter runs. GetUserCardIDs and GetUserRuneIDs read them with no
    /// null check, so a setter must be called first.
    /// </summary>
    private SortList<UserCardInfo> m_listUserCardInfo = null;
    private SortList<UserRuneInfo> m_listUserRuneInfo = null;


    private CardSortType m_eCardsSortType = CardSortType.OrderByNothing;
    private RuneSortType m_eRunesSortType = RuneSortType.OrderByNothing;

    /// <summary>
    /// GroupId of the last parsed group with Type 1, or null if no group has that type.
    /// </summary>
    private string m_sFightGroup;

    private JsonData m_pobjData = null;

    public UserCardGroups(JsonData data)
    {
        m_pobjData = data;

        if (m_pobjData.Contains("Groups") &&
            m_pobjData["Groups"].IsArray && 
            m_pobjData["Groups"].Count > 0)
        {
            m_szCardGroups = new UserCardGroup[m_pobjData["Groups"].Count];
            for (int i = 0; i < m_pobjData["Groups"].Count; ++i)
            {
                m_szCardGroups[i] = new UserCardGroup(m_pobjData["Groups"][i]);
                m_dictUserCardGroups.Add(m_szCardGroups[i].GroupId, m_szCardGroups[i]);

                //防守列
                if(m_szCardGroups[i].Type==1)
                {
                    // When several groups have Type 1, each later one in the array overwrites the
                    // earlier value.
                    m_sFightGroup = m_szCardGroups[i].GroupId;
                }

                // A group's listing comes back in dictionary order here, because no sort type has
                // been set on the group yet.
                string[] szUserCardIDs = m_szCardGroups[i].GetUserCardIDs();
                foreach (string cardID in szUserCardIDs)
                {
                    // Assignment through the indexer, not Add, so a card id held by two groups
                    // does not throw; the later group's instance replaces the earlier one in the
                    // flat map.
                    m_dictUserCards[cardID] 
                        = m_szCardGroups[i].GetUserCardInfo(cardID);
                }

                string[] szUserRuneIDs = m_szCardGroups[i].GetUserRuneIDs();
                foreach (string cardID in szUserRuneIDs)
                {
                    m_dictUserRunes[cardID] 
                        = m_szCardGroups[i].GetUserRuneInfo(cardID);
                }
            }
        }
    }

    public UserCardGroup GetUserCardGroup(string groupID)
    {
        if(m_dictUserCardGroups.ContainsKey(groupID))
        {
            return m_dictUserCardGroups[groupID];
        }

        return null;
    }

    public UserCardInfo GetUserCardInfo(string userCardID)
    {
        if(m_dictUserCards.ContainsKey(userCardID))
        {
            return m_dictUserCards[userCardID];
        }

        return null;
    }

    public UserRuneInfo GetUserRuneInfo(string userRuneID)
    {
        if (m_dictUserRunes.ContainsKey(userRuneID))
        {
            return m_dictUserRunes[userRuneID];
        }

        return null;
    }

    /// <summary>
    /// Returns 0 both for an unknown group and for a group whose total really is 0.
    /// </summary>
    public int GetAttack(string groupID)
    {
        if(m_dictUserCardGroups.ContainsKey(groupID))
        {
            return m_dictUserCardGroups[groupID].GetAttack();
        }
        return 0;
    }

    public int GetEnergy(string groupID)
    {
        if(m_dictUserCardGroups.ContainsKey(groupID))
        {
            return m_dictUserCardGroups[groupID].GetEnergy();
        }
        return 0;
    }

    public int GetCost(string groupID)
    {
        if(m_dictUserCardGroups.ContainsKey(groupID))
        {
            return m_dictUserCardGroups[groupID].GetCost();
        }
        return 0;
    }

    /// <summary>
    /// Returns ids in dictionary key order, unsorted.
    /// </summary>
    public string[] GetUserCardGroupIDs()
    {
        string[] szRet = new string[m_dictUserCardGroups.Keys.Count];
        m_dictUserCardGroups.Keys.CopyTo(szRet, 0);

        return szRet;
    }

    /// <summary>
    /// The length comes from the sorted list, which holds each distinct card id once across all
    /// groups.
    /// </summary>
    public string[] GetUserCardIDs()
    {
        string[] szRet = new string[m_listUserCardInfo.Count];

        for (int i = 0; i < m_listUserCardInfo.Count; i++)
        {
            szRet[i] = m_listUserCardInfo[i].UserCardId;
        }

        return szRet;
    }

    public string[] GetUserRuneIDs()
    {
        string[] szRet = new string[m_listUserRuneInfo.Count];

        for (int i = 0; i < m_listUserRuneInfo.Count; i++)
        {
            szRet[i] = m_listUserRuneInfo[i].UserRuneId;
        }

        return szRet;
    }

    /// <summary>
    /// Fills the new list from the merged card map, so a card appears once however many groups hold
    /// it. Any value not listed uses the attack comparer.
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

        foreach(UserCardInfo info in m_dictUserCards.Values)
        {
            m_listUserCardInfo.Add(info);
        }
        
    }

    /// <summary>
    /// Fills the list from the merged rune map; any value not listed uses the star comparer.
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

        foreach(UserRuneInfo info in m_dictUserRunes.Values)
        {
            m_listUserRuneInfo.Add(info);
        }
    }

    /// <summary>
    /// Each group applies the change to its own entry and skips ids it does not hold, and the flat
    /// map's entry receives it as well. The sorted lists here are not rebuilt.
    /// </summary>
    public void UpdateCard(string id, int level , int exp)
    {
        foreach(UserCardGroup group in m_dictUserCardGroups.Values)
        {
            group.UpdateCard(id, level, exp);
        }

        if(m_dictUserCards.ContainsKey(id))
        {
            m_dictUserCards[id].UpdateCard(level, exp);
        }
    }
    /// <summary>
    /// Sends a skill change to every group in the same way as the level and exp update.
    /// </summary>
    public void UpdateCard(string id, string skillid)
    {
        foreach(UserCardGroup group in m_dictUserCardGroups.Values)
        {
            group.UpdateCard(id, skillid);
        }

        if (m_dictUserCards.ContainsKey(id))
        {
            m_dictUserCards[id].UpdateCard(skillid);
        }
    }
    /// <summary>
    /// Sends a rune change to every group and to the flat rune map.
    /// </summary>
    public void UpdateRune(string id, int level, int exp)
    {
        foreach(UserCardGroup group in m_dictUserCardGroups.Values)
        {
            group.UpdateRune(id, level, exp);
        }

        if(m_dictUserRunes.ContainsKey(id))
        {
            m_dictUserRunes[id].UpdateRune(level, exp);
        }
    }

	public string GetFightGroup()
	{
		return m_sFightGroup;
	}
}
