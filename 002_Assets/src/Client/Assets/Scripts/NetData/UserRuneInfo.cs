/*
 * Holds one rune the player owns, parsed from server JSON, with two comparers that put higher
 * values first. One sorts by star from RuneDataBase, then level, then UserRuneId; the other by
 * level, then UserRuneId. UpdateRune overwrites level and experience.
 */
using System.Collections.Generic;
using LitJson;

public class UserRuneInfo
{
    public class ComparerByStar : IComparer<UserRuneInfo>
    {
        public int Compare(UserRuneInfo x, UserRuneInfo y)
        {
            RuneInfo rx = Singleton<RuneDataBase>.Instance.GetRuneForID(x.RuneId);
            RuneInfo ry = Singleton<RuneDataBase>.Instance.GetRuneForID(y.RuneId);
            // A rune missing from the database counts as star 0; the final negation puts higher
            // stars first, e.g. 5 against 3 gives -2.
            int r = (rx == null ? 0 : rx.Star) - (ry == null ? 0 : ry.Star);
            if (r == 0)
            {
                r = x.Level - y.Level;
            }
            if (r == 0)
            {
                // Ordinal id order settles the last tie, so only identical ids compare equal.
                r = string.CompareOrdinal(x.UserRuneId, y.UserRuneId);
            }
            return -r;
        }
    }

    public class ComparerByLevel : IComparer<UserRuneInfo>
    {
        public int Compare(UserRuneInfo x, UserRuneInfo y)
        {
            int r = x.Level - y.Level;
            if (r == 0)
            {
                r = string.CompareOrdinal(x.UserRuneId, y.UserRuneId);
            }
            return -r;
        }
    }

    private string m_strUserRuneId;
    private string m_strRuneId;
    private int m_n32Level;
    private int m_n32Exp;

    public UserRuneInfo(JsonData data)
    {
        m_strUserRuneId = data["UserRuneId"].ToString();
        m_strRuneId = data["RuneId"].ToString();
        m_n32Level = int.Parse(data["Level"].ToString());
        // A null Exp reads as 0.
        m_n32Exp = data["Exp"] != null ? int.Parse(data["Exp"].ToString()) : 0;
    }

    public string UserRuneId
    {
        get { return m_strUserRuneId; }
    }

    public string RuneId
    {
        get { return m_strRuneId; }
    }

    public int Level
    {
        get { return m_n32Level; }
    }

    public int Exp
    {
        get { return m_n32Exp; }
    }

    public void UpdateRune(int level, int exp)
    {
        m_n32Level = level;
        m_n32Exp = exp;
    }
}
