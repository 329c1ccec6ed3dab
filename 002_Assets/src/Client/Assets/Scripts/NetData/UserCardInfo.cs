/*
 * Holds one card the player owns, parsed from server JSON, plus comparers that sort owned cards
 * with the highest value first. ComparerBase fetches each card's static data from CardDataBase,
 * subtracts the values a subclass derives, breaks ties by ordinal UserCardId and negates the
 * result. UpdateCard changes level and experience, or records a new skill.
 */
using System.Collections.Generic;
using LitJson;

public class UserCardInfo
{
    public abstract class ComparerBase : IComparer<UserCardInfo>
    {
        protected abstract int Value(UserCardInfo info, CardInfo card);

        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            CardInfo cx = Singleton<CardDataBase>.Instance.GetCardForID(x.CardId);
            CardInfo cy = Singleton<CardDataBase>.Instance.GetCardForID(y.CardId);
            // A card missing from the database counts as 0; e.g. attack 300 against 250 gives r =
            // 50, returned as -50, so the 300 card sorts first.
            int r = (cx == null ? 0 : Value(x, cx)) - (cy == null ? 0 : Value(y, cy));
            if (r == 0)
            {
                r = string.CompareOrdinal(x.UserCardId, y.UserCardId);
            }
            return -r;
        }
    }

    public class ComparerByAttack : ComparerBase
    {
        protected override int Value(UserCardInfo info, CardInfo card)
        {
            // Level indexes the per-level arrays directly, so it must lie within their bounds.
            return card.AttackArray[info.Level];
        }
    }

    public class ComparerByHp : ComparerBase
    {
        protected override int Value(UserCardInfo info, CardInfo card)
        {
            return card.HpArray[info.Level];
        }
    }

    public class ComparerByCost : ComparerBase
    {
        protected override int Value(UserCardInfo info, CardInfo card)
        {
            // An evolved card compares by EvoCost, any other by Cost.
            return info.Evolution ? card.EvoCost : card.Cost;
        }
    }

    public class ComparerByLevel : ComparerBase
    {
        protected override int Value(UserCardInfo info, CardInfo card)
        {
            return info.Level;
        }
    }

    private string m_strUserCardId;
    private string m_strCardId;
    private int m_n32Level;
    private int m_n32Exp;
    private bool m_bEvolution;
    private int m_n32WashTime;
    private string m_strSkillNew;

    public UserCardInfo(JsonData data)
    {
        m_strUserCardId = data["UserCardId"].ToString();
        m_strCardId = data["CardId"].ToString();
        m_n32Level = int.Parse(data["Level"].ToString());
        // A null Exp, WashTime or SkillNew value reads as 0, 0 or empty; Evolution is true only
        // for the text "1".
        m_n32Exp = data["Exp"] != null ? int.Parse(data["Exp"].ToString()) : 0;
        m_bEvolution = data["Evolution"] != null && data["Evolution"].ToString() == "1";
        m_n32WashTime = data["WashTime"] != null ? int.Parse(data["WashTime"].ToString()) : 0;
        m_strSkillNew = data["SkillNew"] != null ? data["SkillNew"].ToString() : string.Empty;
    }

    public string UserCardId
    {
        get { return m_strUserCardId; }
    }

    public string CardId
    {
        get { return m_strCardId; }
    }

    public int Level
    {
        get { return m_n32Level; }
    }

    public int Exp
    {
        get { return m_n32Exp; }
    }

    public bool Evolution
    {
        get { return m_bEvolution; }
    }

    public int WashTime
    {
        get { return m_n32WashTime; }
    }

    public string SkillNew
    {
        get { return m_strSkillNew; }
    }

    public void UpdateCard(int level, int exp)
    {
        m_n32Level = level;
        m_n32Exp = exp;
    }

    public void UpdateCard(string skillId)
    {
        // Each skill set while one is already stored raises WashTime, e.g. the first leaves 0 and
        // a second makes 1; any call marks the card evolved.
        if (!string.IsNullOrEmpty(m_strSkillNew))
        {
            ++m_n32WashTime;
        }
        m_bEvolution = true;
        m_strSkillNew = skillId;
    }
}
