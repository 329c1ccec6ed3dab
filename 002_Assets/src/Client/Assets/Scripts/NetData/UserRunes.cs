/*
 * Parses the player's rune collection from a JSON "Runes" array into UserRuneInfo objects keyed by
 * UserRuneId. Listings use dictionary order until SetRunesSortType builds a SortList by star or
 * level, and UpdateRune rebuilds that list after each change.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class UserRunes 
{
    private Dictionary<string, UserRuneInfo> m_dictUserRuneInfo = new Dictionary<string, UserRuneInfo>();

    private UserRuneInfo[] m_szUserRuneInfo = null;

    private SortList<UserRuneInfo> m_listUserRuneInfo = null;

    private RuneSortType m_eRunesSortType = RuneSortType.OrderByNothing;

    private JsonData m_pobjData = null;

    public UserRunes(JsonData data)
    {
        m_pobjData = data;


        // A missing or empty "Runes" array leaves the collection empty; a repeated UserRuneId
        // throws from Dictionary.Add.
        if (m_pobjData.Contains("Runes") &&
            m_pobjData["Runes"].IsArray &&
            m_pobjData["Runes"].Count > 0)
        {
            m_szUserRuneInfo = new UserRuneInfo[m_pobjData["Runes"].Count];
            for (int i = 0; i < m_pobjData["Runes"].Count; ++i)
            {
                m_szUserRuneInfo[i] = new UserRuneInfo(m_pobjData["Runes"][i]);

                m_dictUserRuneInfo.Add(m_szUserRuneInfo[i].UserRuneId,
                    m_szUserRuneInfo[i]);
            }
        }
    }

    /// <summary>
    /// Returns null for ids not in the collection.
    /// </summary>
    public UserRuneInfo GetUserRuneInfo(string userRuneID)
    {
        if (m_dictUserRuneInfo.ContainsKey(userRuneID))
        {
            return m_dictUserRuneInfo[userRuneID];
        }

        return null;
    }

    public string[] GetUserRuneIDs()
    {
        string[] szRet = new string[m_dictUserRuneInfo.Keys.Count];

        // OrderByNothing reads the keys directly because the list may not exist yet.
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
    /// Any value not listed, including OrderByNothing, falls back to star order.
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

    public void UpdateRune(string id, int level, int exp)
    {
        if (m_dictUserRuneInfo.ContainsKey(id))
        {
            m_dictUserRuneInfo[id].UpdateRune(level, exp);
        }

        // Rebuilt even when the id was unknown, so each call makes a new list.
        SetRunesSortType(m_eRunesSortType);
    }
}
