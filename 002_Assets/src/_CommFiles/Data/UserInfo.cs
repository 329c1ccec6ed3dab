/*
 * Wraps JSON records parsed by LitJson as typed player data and cached login credentials. UserInfo
 * reads and writes fields of the player's JSON object and reparses numbers on every access.
 * Setters that change a value raise a dirty flag, and Broadcast turns that flag into one
 * OnUpdateUserInfo message to the UI; NickName and VipLevel also copy their value into MsgHandler.
 * Static tables in UserInfo map player level to unlocked card slots, rune slots and card groups.
 * UserLegion, MasterInfo and SPPInfo are read-only views of other records, and the last two can
 * save themselves into PlayerPrefs. UserPassportData loads, checks, deletes and queries those
 * cached logins for whichever of three login modes GameClient selects, and its getters fall back
 * from passport data to master data to SPP server info.
 */
using System;
using UnityEngine;

public class UserInfo
{
    /// <summary>
    /// The live player JSON object. Every property below reads and writes directly into it, so
    /// changes are shared with anything else holding the same JsonData reference.
    /// </summary>
    public LitJson.JsonData m_pobjData;

    /// <summary>
    /// Besides keeping the JSON, this pushes UID, NickName and VipLevel into MsgHandler. After
    /// construction, MsgHandler hears about changes only through the NickName and VipLevel setters.
    /// </summary>
    public UserInfo(LitJson.JsonData data)
    {
        m_pobjData = data;//数据传出来的时候同步一次。
        Singleton<MsgHandler>.Instance.UID      = UID;
        Singleton<MsgHandler>.Instance.NickName = NickName;
        Singleton<MsgHandler>.Instance.VipLevel = VipLevel;
    }

    /// <summary>
    /// Set only by setters whose value actually changed, and cleared only by Broadcast.
    /// EnergyBuyTime, RankTimes and DefaultGroup write without setting it, so a change to those
    /// alone triggers no UI update.
    /// </summary>
    bool m_bDirty;
    public bool hadCharged = true;
    public bool hadDailyCharged = true;
    public string hadDailyChargedNum;

    public string UID
    {
        get
        {
            return m_pobjData["Uid"].ToString();
        }
    }

    public string UserName
    {
        get
        {
            return m_pobjData["UserName"].ToString();
        }
    }

    public string NickName
    {
        get
        {
            return m_pobjData["NickName"].ToString();
        }
        set
        {
            // Returning early on an equal value keeps m_bDirty unchanged, so writing back the same
            // nickname sends nothing on the next Broadcast.
            if (NickName == value)
                return;
            m_pobjData["NickName"] = value;
            Singleton<MsgHandler>.Instance.NickName = value;
            m_bDirty = true;
        }
    }

    public string VipLevel
    {
        get
        {
            // A record without VipLevel reads as "0". Setting "0" on such a record returns early
            // and leaves the key absent.
            if (m_pobjData.Contains("VipLevel"))
                return m_pobjData["VipLevel"].ToString();
            else
                return "0";
        }
        set
        {
            if (VipLevel == value)
                return;
            m_pobjData["VipLevel"] = value;
            Singleton<MsgHandler>.Instance.VipLevel = value;
            m_bDirty = true;
        }
    }

    public string Avatar
    {
        get
        {
            return m_pobjData["Avatar"].ToString();
        }
        set
        {
            if (Avatar == value)
                return;
            m_pobjData["Avatar"] = value;
            m_bDirty = true;
        }
    }

    public int Win
    {
        get
        {
            // Numeric fields are reparsed through ToString and int.Parse on every read, so a
            // non-integer value throws here at read time rather than when the data is loaded.
            return int.Parse(m_pobjData["Win"].ToString());
        }
    }

    public int Lose
    {
        get
        {
            return int.Parse(m_pobjData["Lose"].ToString());
        }
    }

    public int Level
    {
        get
        {
            return int.Parse(m_pobjData["Level"].ToString());
        }
        set
        {
            if (Level == value)
                return;
            // Setters store an int into the JsonData while getters read through ToString, so both
            // numeric and numeric-string JSON values read back the same way.
            m_pobjData["Level"] = value;
            m_bDirty = true;
        }
    }

    public int Exp
    {
        get
        {
            return int.Parse(m_pobjData["Exp"].ToString());
        }
        set
        {
            if (Exp == value)
                return;
            m_pobjData["Exp"] = value;
            m_bDirty = true;
        }
    }

    public int PrevExp
    {
        get
        {
            return int.Parse(m_pobjData["PrevExp"].ToString());
        }
        set
        {
            if (PrevExp == value)
                return;
            m_pobjData["PrevExp"] = value;
            m_bDirty = true;
        }
    }

    public int NextExp
    {
        get
        {
            return int.Parse(m_pobjData["NextExp"].ToString());
        }
        set
        {
            if (NextExp == value)
                return;
            m_pobjData["NextExp"] = value;
            m_bDirty = true;
        }
    }

    /// <summary>
    /// Turns an experience text into a cap. Null, empty or "max" in any letter case gives
    /// int.MaxValue, "1200" gives 1200, and any other non-numeric text throws from int.Parse.
    /// </summary>
    public int NextExpParse(string exp)
    {
        if (string.IsNullOrEmpty(exp)
            || (exp.ToUpper() == "MAX"))
            return int.MaxValue;
        return int.Parse(exp);
    }

    public int Coins
    {
        get
        {
            return int.Parse(m_pobjData["Coins"].ToString());
        }
        set
        {
            if (Coins == value)
                return;
            m_pobjData["Coins"] = value;
            m_bDirty = true;
        }
    }

    public int Cash
    {
        get
        {
            return int.Parse(m_pobjData["Cash"].ToString());
        }
        set
        {
            if (Cash == value)
                return;
            m_pobjData["Cash"] = value;
            m_bDirty = true;
        }
    }

    public int Ticket
    {
        get
        {
            return int.Parse(m_pobjData["Ticket"].ToString());
        }
        set
        {
            if (Ticket == value)
                return;
            m_pobjData["Ticket"] = value;
            m_bDirty = true;
        }
    }

    public string EnergyBuyTime
    {
        get
        {
            return m_pobjData["EnergyBuyTime"].ToString();
        }
        set
        {
            if (EnergyBuyTime == value)
                return;
            m_pobjData["EnergyBuyTime"] = value;
        }
    }

    public LitJson.JsonData FreshStep
    {
        get
        {
            return m_pobjData["FreshStep"];
        }
    }

    public LitJson.JsonData DevoteActStatus
    {
        get
        {
            return m_pobjData["DevoteActStatus"];
        }
    }

    /// <summary>
    /// Returns the saved step for one guide id as an int parsed from its stored string. It returns
    /// 0 when FreshStep is empty or has no entry for the id.
    /// </summary>
    public int GetFreshStep(string guideID)
    {
        if (m_pobjData["FreshStep"].Count == 0)
            return 0;
        var data = m_pobjData["FreshStep"];
        if (false == data.Contains(guideID))
            return 0;
        return int.Parse(data[guideID].ToString());
    }

    public void SetFreshStep(string guideID, int step)
    {
        // An empty FreshStep is replaced with a new JSON object so that the id can be added as a
        // named member below.
        if (m_pobjData["FreshStep"].Count == 0)
            m_pobjData["FreshStep"] = LitJson.JsonMapper.ToObject("{}");
        // Steps only move forward. For example, with 3 saved, SetFreshStep(id, 2) does nothing and
        // SetFreshStep(id, 5) stores "5". This method never sets the dirty flag.
        if (GetFreshStep(guideID) >= step)
            return;
        m_pobjData["FreshStep"][guideID] = step.ToString();
    }

    public int Energy
    {
        get
        {
            // -1 is returned when no JSON is attached at all.
            if (null == m_pobjData)
                return -1;
            return int.Parse(m_pobjData["Energy"].ToString());
        }
        set
        {
            if (Energy == value)
                return;
            // The value is clamped after the equality check, so assigning -3 stores 0.
            if (value < 0)
                value = 0;
            m_pobjData["Energy"] = value;
            m_bDirty = true;
        }
    }

    public int EnergyMax
    {
        get
        {
            return int.Parse(m_pobjData["EnergyMax"].ToString());
        }
    }

    public int EnergyLastTime
    {
        get
        {
            return int.Parse(m_pobjData["EnergyLastTime"].ToString());
        }
    }

    public int EnergyBuyCount
    {
        get
        {
            return int.Parse(m_pobjData["EnergyBuyCount"].ToString());
        }
        set
        {
            if (EnergyBuyCount == value)
                return;
            m_pobjData["EnergyBuyCount"] = value;
            m_bDirty = true;
        }
    }

    public int LeaderShip
    {
        get
        {
            return int.Parse(m_pobjData["LeaderShip"].ToString());
        }
    }

    public int FriendApplyNum
    {
        get
        {
            return int.Parse(m_pobjData["FriendApplyNum"].ToString());
        }
        set
        {
            if (FriendApplyNum == value)
                return;
            m_pobjData["FriendApplyNum"] = value;
            m_bDirty = true;
        }
    }

    public int FriendCountMax
    {
        get
        {
            // The property reads the JSON key FriendNumMax, whose name differs from the
            // property's.
            return int.Parse(m_pobjData["FriendNumMax"].ToString());
        }
    }

    public int RankTimes
    {
        get
        {
            return int.Parse(m_pobjData["RankTimes"].ToString());
        }
        set
        {
            if (RankTimes == value)
                return;
            m_pobjData["RankTimes"] = value;
        }
    }

    public int HP
    {
        get
        {
            return int.Parse(m_pobjData["HP"].ToString());
        }
        set
        {
            if (HP == value)
                return;
            m_pobjData["HP"] = value;
            m_bDirty = true;
        }
    }

    public int Sex
    {
        get
        {
            return int.Parse(m_pobjData["Sex"].ToString());
        }
    }

    public bool isMale
    {
        get
        {
            // Sex 0 is male and 1 is female. Any other value makes both isMale and isFemale false.
            return (Sex == 0);
        }
    }

    public bool isFemale
    {
        get
        {
            return (Sex == 1);
        }
    }

    public int LoginTimes
    {
        get
        {
            // Reads the key LoginContinueTimesXX, not a key named after the property.
            return int.Parse(m_pobjData["LoginContinueTimesXX"].ToString());
        }
    }

    public int SalaryCount
    {
        get
        {
            return int.Parse(m_pobjData["SalaryCount"].ToString());
        }
        set
        {
            if (SalaryCount == value)
                return;
            m_pobjData["SalaryCount"] = value;
            m_bDirty = true;
        }
    }

    public string InviteCode
    {
        get
        {
            return m_pobjData["InviteCode"].ToString();
        }
    }

    public string invite
    {
        get
        {
            return m_pobjData["invite"].ToString();
        }
    }

    public int NewEmail
    {
        get
        {
            return int.Parse(m_pobjData["NewEmail"].ToString());
        }
        set
        {
            if (NewEmail == value)
                return;
            m_pobjData["NewEmail"] = value;
            m_bDirty = true;
        }
    }

    public int InviteNum
    {
        get
        {
            return int.Parse(m_pobjData["InviteNum"].ToString());
        }
    }

    public bool Boss
    {
        get
        {
            // Stored as 1 or 0, and only 1 reads as true.
            return (int.Parse(m_pobjData["Boss"].ToString()) == 1);
        }
        set
        {
            // There is no equality check here, so every assignment, even of the current value,
            // marks the record dirty.
            var v = value;
            if (v)
                m_pobjData["Boss"] = 1;
            else
                m_pobjData["Boss"] = 0;
            m_bDirty = true;
        }
    }

    public string DefaultGroup
    {
        get
        {
            return m_pobjData["DefaultGroupId"].ToString();
        }
        set
        {
            // Writes without an equality check and without setting the dirty flag.
            m_pobjData["DefaultGroupId"] = value;
        }
    }


    public bool HallOpen
    {
        get
        {
            // Each guard returns false instead of indexing further. That covers a missing or null
            // actStatus, an actStatus that is not a JSON object, and an actStatus with no hall
            // member.
            if (false == m_pobjData.Contains("actStatus") || null == m_pobjData["actStatus"])
                return false;
            if (m_pobjData["actStatus"].IsObject == false || false == m_pobjData["actStatus"].Contains("hall"))
                return false;
            return (bool)m_pobjData["actStatus"]["hall"];
        }
    }

    /// <summary>
    /// 是否是会员用户
    /// </summary>
    public bool isCardUser
    {
        get
        {
            // In the Windows editor or player, GameClient's m_bFakeVIP forces membership.
            // Otherwise membership means CardResidueDay > 0, read through UserData.Instance.Info
            // rather than through this instance.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
                UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
            {
                if (GameClient.Instance.m_bFakeVIP)
                    return true;
            }
            return (UserData.Instance.Info.CardResidueDay > 0);
        }
    }

    /// <summary>
    /// 会员剩余天数(剩余时间=到期日 + 2天领取时间)
    /// </summary>
    public int CardResidueDay
    {
        get
        {
            int day = 0;
            // Counts two extra days past expiry, measured against the server clock, and
            // TimeSpan.Days truncates toward zero. An expiry 1 day 6 hours ahead gives 3 days 6
            // hours, so 3. An expiry 1.5 days ago leaves half a day, so 0, and isCardUser is
            // false.
            TimeSpan dif = UserData.Instance.Info.CardExpire.AddDays(2) - GameClient.Instance.ServerTime;
            day = dif.Days;
            return day;
        }
    }

    /// <summary>
    /// 会员过期时间
    /// </summary>
    public DateTime CardExpire
    {
        get
        {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
                UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
            {
                // The fake expiry is based on local DateTime.Now, not on server time.
                if (GameClient.Instance.m_bFakeVIP)
                    return DateTime.Now.AddDays(30);
            }
            // A missing OnCard gives DateTime.MinValue, which makes CardResidueDay strongly
            // negative and so means no membership.
            if (false == m_pobjData.Contains("OnCard"))
                return DateTime.MinValue;
            string time = m_pobjData["OnCard"].ToString();
            // A year of 0000 is below DateTime's range, so such strings are mapped to MinValue
            // instead of being parsed.
            if (time.StartsWith("0000"))
                return DateTime.MinValue;
            return DateTime.Parse(time);
        }
    }

    /// <summary>
    /// Lets several setters run before one call notifies the UI and clears the flag. Calling it
    /// again before any new change sends nothing.
    /// </summary>
    public void Broadcast()
    {
        if (Dirty)
        {
            UISystem.Instance.BroadcastMessage("OnUpdateUserInfo");
            m_bDirty = false;
        }
    }

    public bool Dirty
    {
        get
        {
            return m_bDirty;
        }
    }

    /// <summary>
    /// Each row is {minimum level, card slots open from that level}, with rows sorted by ascending
    /// level. All the lookup methods below depend on that order.
    /// </summary>
    static readonly int[,] m_zn32LevelCardSlotNum = {
        { 1, 3 }, { 3, 4 }, {  5, 5 }, { 10, 6 }, { 20, 7 }, 
        {30, 8}, {35, 9}, {40, 10},
    };

    /// <summary>
    /// Rows are {minimum level, rune slots}, in ascending level order, so no rune slot opens below
    /// level 6.
    /// </summary>
    static readonly int[,] m_zn32LevelruneSlotNum = {
        {  6, 1 }, { 20, 2 }, { 30, 3 }, { 40, 4 }, 
    };

    /// <summary>
    /// Rows are {minimum level, card groups available}, in ascending level order.
    /// </summary>
    static readonly int[,] m_zn32LevelCardGroupNum = {
        {  1, 1 }, { 15, 2 }, { 25, 3 }, { 35, 4 }, {45,5},
        {55, 6}, {65, 7}, {75, 8}, {85, 9}, {95, 10},
    };
    /// <summary>
    /// 卡牌位置开放数
    /// </summary>
    /// <param name="level">当前等级</param>
    /// <returns></returns>
    public static int CardSlotThatLevel(int level)
    {
        // Length / Rank gives the row count only because each row has exactly two columns,
        // matching the array's rank of 2. Here that is 16 / 2 = 8 rows. Adding a column would
        // break this count.
        int len = m_zn32LevelCardSlotNum.Length / m_zn32LevelCardSlotNum.Rank;
        int ret = 0;
        // Keeps the value of the last row whose level has been reached. For level 12, rows 1, 3, 5
        // and 10 qualify and row 20 breaks the loop, so the result is 6. Below level 1 the result
        // is 0.
        for (int i = 0; i < len; i++)
        {
            if (level < m_zn32LevelCardSlotNum[i, 0])
                break;
            ret = m_zn32LevelCardSlotNum[i, 1];
        }
        return ret;
    }

    /// <summary>
    /// 下条位置开放数需要的等级
    /// </summary>
    /// <param name="level">当前等级</param>
    /// <returns></returns>
    public static int CardNextSlotLevel(int level)
    {
        int ret = int.MaxValue;
        int len = m_zn32LevelCardSlotNum.Length / m_zn32LevelCardSlotNum.Rank;
        // At level 40 or above nothing further unlocks, so int.MaxValue is returned.
        if (level >= m_zn32LevelCardSlotNum[len - 1, 0])
            return ret;
        // Scans down from the second-to-last row for the highest threshold reached, then returns
        // the next row's level. Level 12 stops at {10, 6} and returns 20.
        for (int i = len - 2; i >= 0; --i)
        {
            if (level >= m_zn32LevelCardSlotNum[i, 0])
            {
                ret = m_zn32LevelCardSlotNum[i + 1, 0];
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// 升级时，升级到这个等级是否新开格子
    /// </summary>
    /// <param name="curlevel">升到的等级</param>
    /// <returns></returns>
    public static bool CardSlotAddByThisLevelUp(int curlevel)
    {
        int len = m_zn32LevelCardSlotNum.Length / m_zn32LevelCardSlotNum.Rank;
        // Starting at i = 1 skips the first row, so reaching level 1 never counts as a new slot.
        // Level 10 returns true and level 11 returns false.
        for (int i = 1; i < len; ++i)
        {
            if (curlevel == m_zn32LevelCardSlotNum[i, 0])
                return true;
        }
        return false;
    }

    /// <summary>
    /// 符文位置开放数
    /// </summary>
    /// <param name="level">当前等级</param>
    /// <returns></returns>
    public static int RuneSlotThatLevel(int level)
    {
        int len = m_zn32LevelruneSlotNum.Length / m_zn32LevelruneSlotNum.Rank;
        int ret = 0;
        // For level 25, rows 6 and 20 qualify, giving 2. Below level 6 the result is 0.
        for (int i = 0; i < len; i++)
        {
            if (level < m_zn32LevelruneSlotNum[i, 0])
                break;
            ret = m_zn32LevelruneSlotNum[i, 1];
        }
        return ret;
    }

    /// <summary>
    /// 下条位置开放数需要的等级
    /// </summary>
    /// <param name="level">当前等级</param>
    /// <returns></returns>
    public static int RuneNextSlotLevel(int level)
    {
        int len = m_zn32LevelruneSlotNum.Length / m_zn32LevelruneSlotNum.Rank;
        // Starting from the first threshold makes any level below 6 report 6 as the next unlock,
        // because no row matches in the loop.
        int ret = m_zn32LevelruneSlotNum[0, 0];
        if (level >= m_zn32LevelruneSlotNum[len - 1, 0])
            return int.MaxValue;
        // For level 25, row {30, 3} is not reached and row {20, 2} is, so the method returns 30.
        for (int i = len - 2; i >= 0; --i)
        {
            if (level >= m_zn32LevelruneSlotNum[i, 0])
            {
                ret = m_zn32LevelruneSlotNum[i + 1, 0];
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// 升级时，升级到这个等级是否新开格子
    /// </summary>
    /// <param name="curlevel">升到的等级</param>
    /// <returns></returns>
    public static bool RuneSlotAddByThisLevelUp(int curlevel)
    {
        int len = m_zn32LevelruneSlotNum.Length / m_zn32LevelruneSlotNum.Rank;
        // The first row is skipped as with cards, so level 6 returns false and level 20 returns
        // true.
        for (int i = 1; i < len; ++i)
        {
            if (curlevel == m_zn32LevelruneSlotNum[i, 0])
                return true;
        }
        return false;
    }

    /// <summary>
    /// 卡牌组位置开放数
    /// </summary>
    /// <param name="level">当前等级</param>
    /// <returns></returns>
    public static int CardGroupNumThatLevel(int level)
    {
        int len = m_zn32LevelCardGroupNum.Length / m_zn32LevelCardGroupNum.Rank;
        int ret = 0;
        // For level 50, rows up to 45 qualify, giving 5 groups. Level 14 gives 1, and level 0
        // gives 0.
        for (int i = 0; i < len; i++)
        {
            if (level < m_zn32LevelCardGroupNum[i, 0])
                break;
            ret = m_zn32LevelCardGroupNum[i, 1];
        }
        return ret;
    }
}

/// <summary>
/// A read-only view of a legion record. Each numeric getter parses its value on every access.
/// </summary>
public class UserLegion
{
    public LitJson.JsonData m_pobjData;

    public UserLegion(LitJson.JsonData data)
    {
        m_pobjData = data;//数据传出来的时候同步一次。
    }

    public int LegionID
    {
        get
        {
            return int.Parse(m_pobjData["LegionId"].ToString());
        }
    }

    public string LegionName
    {
        get
        {
            return m_pobjData["LegionName"].ToString();
        }
    }

    public int StrengExpAdd
    {
        get
        {
            return int.Parse(m_pobjData["StrengExpAdd"].ToString());
        }
    }

    public int Duty
    {
        get
        {
            return int.Parse(m_pobjData["Duty"].ToString());
        }
    }
}

// 对应平台的本地登陆信息
public class MasterInfo
{
    /// <summary>
    /// The user login fields and the chosen game server's fields are held as two separate records
    /// and saved under two separate PlayerPrefs keys.
    /// </summary>
    LitJson.JsonData m_pobjUserData;
    LitJson.JsonData m_pobjServerData;

    public MasterInfo(LitJson.JsonData user, LitJson.JsonData server)
    {
        m_pobjUserData = user;
        m_pobjServerData = server;
    }

    public string access_token
    {
        get
        {
            return m_pobjUserData["access_token"].ToString();
        }
    }

    public string uin
    {
        get
        {
            return m_pobjUserData["uin"].ToString();
        }
    }

    public string nick
    {
        get
        {
            return m_pobjUserData["nick"].ToString();
        }
    }

    public string MUid
    {
        get
        {
            return m_pobjUserData["MUid"].ToString();
        }
    }

    public string time
    {
        get
        {
            return m_pobjUserData["time"].ToString();
        }
    }

    public string sign
    {
        get
        {
            return m_pobjUserData["sign"].ToString();
        }
    }

    public string ppsign
    {
        get
        {
            return m_pobjUserData["ppsign"].ToString();
        }
    }

    public string GS_ID
    {
        get
        {
            return m_pobjServerData["GS_ID"].ToString();
        }
    }

    public string GS_STATUS
    {
        get
        {
            return m_pobjServerData["GS_STATUS"].ToString();
        }
    }

    public string GS_CHAT_IP
    {
        get
        {
            return m_pobjServerData["GS_CHAT_IP"].ToString();
        }
    }

    public string GS_CHAT_PORT
    {
        get
        {
            return m_pobjServerData["GS_CHAT_PORT"].ToString();
        }
    }

    public string GS_NAME
    {
        get
        {
            return m_pobjServerData["GS_NAME"].ToString();
        }
    }

    public string GS_IP
    {
        get
        {
            return m_pobjServerData["GS_IP"].ToString();
        }
    }

    public bool saveMaster()
    {
        try
        {
            // Saves only when both required keys exist. UserPassportData.Init and hasMaster demand
            // the same pair when reading back, so an incomplete record is never written.
            if (m_pobjUserData.Contains("uin") && m_pobjServerData.Contains("GS_IP"))
            {
                UnityEngine.PlayerPrefs.SetString("Master_User", m_pobjUserData.ToJson());
                UnityEngine.PlayerPrefs.SetString("Master_Server", m_pobjServerData.ToJson());
                UnityEngine.PlayerPrefs.Save();
                return true;
            }
        }
        catch (System.Exception ex)
        {
            // Exceptions from ToJson or PlayerPrefs are logged and reported as false rather than
            // passed to the caller.
            DebugLog.LogError("saveMaster exception. " + ex.Message);
        }
        return false;
    }
}

/// <summary>
/// SPP登陆信息
/// {
///    “PUID”:”xxxx”,
///    “Puname”:”xxxx”,
///    “PSign”:”xxxx”,
///    “PTime”:”2014-03-28 10:32:30”,
///    “PWSign”:”xxxx“,
///    “isBind”:”P U IDIsBind”
/// }
/// </summary>
public class SPPInfo
{
    LitJson.JsonData m_pobjUserData;

    public SPPInfo(LitJson.JsonData user)
    {
        m_pobjUserData = user;
    }

    public string PUID
    {
        get
        {
            return m_pobjUserData["PUID"].ToString();
        }
    }

    public string Puname
    {
        get
        {
            return m_pobjUserData["Puname"].ToString();
        }
    }

    public string PSign
    {
        get
        {
            return m_pobjUserData["PSign"].ToString();
        }
    }

    public string PTime
    {
        get
        {
            return m_pobjUserData["PTime"].ToString();
        }
    }

    public string PWSign
    {
        get
        {
            return m_pobjUserData["PWSign"].ToString();
        }
    }

    public string isBind
    {
        get
        {
            return m_pobjUserData["isBind"].ToString();
        }
    }

    public string InviteCode
    {
        get
        {
            // invite_code is optional, and a missing one reads as an empty string.
            return m_pobjUserData.Contains("invite_code") ? m_pobjUserData["invite_code"].ToString() : string.Empty;
        }
    }

    public bool saveSPPInfo()
    {
        try
        {
            // PUID is required, which matches the check UserPassportData applies when reading the
            // record back.
            if (m_pobjUserData.Contains("PUID"))
            {
                UnityEngine.PlayerPrefs.SetString("SPP_User", m_pobjUserData.ToJson());
                UnityEngine.PlayerPrefs.Save();
                return true;
            }
        }
        catch (System.Exception ex)
        {
            DebugLog.LogError("saveSPPInfo exception. " + ex.Message);
        }
        return false;
    }
}

/// <summary>
/// 通行证 和 AS玩家 用户数据
/// </summary>
public static class UserPassportData
{
    /// <summary>
    /// PlayerPrefs keys. The master and SPP keys must match the literal keys that
    /// MasterInfo.saveMaster and SPPInfo.saveSPPInfo write.
    /// </summary>
    public const string m_strPassPort = "PassPort";
    public const string m_strMaster_User = "Master_User";
    public const string m_strMaster_Server = "Master_Server";
    public const string m_spp_user = "SPP_User";

    /// <summary>
    /// In-memory caches, one per login mode: m_Passprot for passport, m_info for master and
    /// m_spp_info for SPP. Each is filled by Init or by the matching write method.
    /// </summary>
    static MasterInfo m_info;
    static LitJson.JsonData m_Passprot;
	public static SPPInfo m_spp_info;

    static string m_plat = string.Empty;

    /// <summary>
    /// Raised after writePassPort stores a valid passport, including the rewrites done by
    /// addLoginType and delLoginType.
    /// </summary>
    public static event Callback m_EvSavePassPort;//通行证保存完成

    /// <summary>
    /// 平台 PC iPhone Android
    /// </summary>
    public static string Plat
    {
        get
        {
            // Reading the value while it is unset logs an error but still returns the empty
            // string.
            if (string.IsNullOrEmpty(m_plat))
                DebugLog.LogError("UserPassportData.Plat is empty!");
            return m_plat;
        }
        set
        {
            m_plat = value;
        }
    }
    /// <summary>
    /// Loads the cached login for the one active mode, tested in the order passport, master, SPP,
    /// as in hasLoginGameKey. A stored record missing its required key is deleted from PlayerPrefs
    /// and not cached. The required keys are "key" for passport, "uin" plus "GS_IP" for master, and
    /// "PUID" for SPP.
    /// </summary>
    public static void Init()
    {
        if (GameClient.Instance.isPassport)
        {
            if (PlayerPrefs.HasKey(m_strPassPort))
            {
                m_Passprot = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_strPassPort));
            } 
            if (null != m_Passprot)
            {
                if (false == m_Passprot.Contains("key"))
                {
                    deletePassPort();
                    m_Passprot = null;
                }
            }
        }
        else if (GameClient.Instance.isMaster)
        {
            if (PlayerPrefs.HasKey(m_strMaster_User) && PlayerPrefs.HasKey(m_strMaster_Server))
            {
                var user = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_strMaster_User));
                var server = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_strMaster_Server));
                if (false == server.Contains("GS_IP") || false == user.Contains("uin"))
                {
                    deleteMaster();
                }
                else
                    m_info = new MasterInfo(user, server);
            }
        }
        else if (GameClient.Instance.isSpp)
        {
            if (PlayerPrefs.HasKey(m_spp_user))
            {
                var user = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_spp_user));
				if(!user.Contains("PUID"))
				{
					deleteSPP();
				}
				else
				{
					m_spp_info = new SPPInfo(user);
				}
            }
        }
    }

    /// <summary>
    /// True when any source the getters below fall back on is present. For SPP, only its ServerInfo
    /// is checked, not m_spp_info.
    /// </summary>
    public static bool haveLoginCache()
    {
        if (null != m_Passprot)
            return true;
        if (null != m_info)
            return true;

        //staticクラス
        if (null != Renbemex.SPP.ServerInfo)
            return true;


        return false;
    }

    public static string GameServerID
    {
        get
        {
            // The getters below try the passport JSON (which must also contain the key), then
            // master info, then SPP ServerInfo, and return empty if none applies. For example, a
            // passport lacking GS_ID with m_info set yields m_info.GS_ID.
            if (null != m_Passprot && m_Passprot.Contains("GS_ID"))
                return m_Passprot["GS_ID"].ToString();
            if (null != m_info)
                return m_info.GS_ID;
            if (null != Renbemex.SPP.ServerInfo)
                return Renbemex.SPP.ServerInfo["ServerId"].ToString();
            return string.Empty;
        }
    }

    public static string ChatIP
    {
        get
        {
            if (null != m_Passprot && m_Passprot.Contains("GS_CHAT_IP"))
                return (string)m_Passprot["GS_CHAT_IP"];
            if (null != m_info)
                return m_info.GS_CHAT_IP;
            if (null != Renbemex.SPP.ServerInfo)
                return Renbemex.SPP.ChatUrl;
            return string.Empty;
        }
    }

    public static string ChatPort
    {
        get
        {
            if (null != m_Passprot && m_Passprot.Contains("GS_CHAT_PORT"))
                return (string)m_Passprot["GS_CHAT_PORT"];
            if (null != m_info)
                return m_info.GS_CHAT_PORT;
            if (null != Renbemex.SPP.ServerInfo)
                return Renbemex.SPP.ChatPort;
            return string.Empty;
        }
    }

    /// <summary>
    /// 服务器名称
    /// </summary>
    public static string ServerName
    {
        get
        {
            // The passport names the server under GS_DESC, while master info uses GS_NAME.
            if (null != m_Passprot && m_Passprot.Contains("GS_DESC"))
                return (string)m_Passprot["GS_DESC"];
            if (null != m_info)
                return m_info.GS_NAME;
            if (null != Renbemex.SPP.ServerInfo)
                return Renbemex.SPP.ServerName;
            return string.Empty;
        }
    }

    public static string GameServerIP
    {
        get
        {
            if (null != m_Passprot && m_Passprot.Contains("GS_IP"))
                return (string)m_Passprot["GS_IP"];
            if (null != m_info)
                return m_info.GS_IP;
            if (null != Renbemex.SPP.ServerInfo)
                return Renbemex.SPP.GSHost;
            return string.Empty;
        }
    }

    public static  string Invitation
    {
        get 
        {
            var temp = string.Empty;
            // Invitation falls back to the SPP user record instead of to master info.
            if (null != m_Passprot && m_Passprot.Contains("invite_code"))
            {
                temp = (string)m_Passprot["invite_code"];              
                return temp;
            }
            if (m_spp_info != null){
                temp = m_spp_info.InviteCode;
                return temp;
            }
            return string.Empty;
        }
    }

    public static string Uin
    {
        get
        {
            if (null != m_info)
                return m_info.uin;
            return string.Empty;
        }
    }


    public static  string UserName
    {
        get 
        {
            if (null != m_Passprot && m_Passprot.Contains("userName"))
                return (string)m_Passprot["userName"];
            if (null != m_info)
                return m_info.nick;
            return string.Empty;
        }
    }

    public static  string Timestamp
    {
        get 
        {
            if (null != m_Passprot && m_Passprot.Contains("timestamp"))
                return (string)m_Passprot["timestamp"];
            if (null != m_info)
                return m_info.time;
            return string.Empty;
        }
    }

    public static  string Sign
    {
        get 
        {
            // Returns null rather than string.Empty when no master info is cached, so callers
            // cannot assume a non-null value.
            if (null != m_info)
                return m_info.sign;
            return null;
        }
    }

    public static  string Ppsign
    {
        get 
        {
            if (null != m_info)
                return m_info.ppsign;
            return string.Empty;
        }
    }

    public static  string Uid
    {
        get 
        {
            if (null != m_Passprot && m_Passprot.Contains("U_ID"))
                return (string)m_Passprot["U_ID"];
            if (null != m_info)
                return m_info.MUid;
            return string.Empty;
        }
    }

    public static  string AccessToken
    {
        get 
        {
            if (null != m_info)
                return m_info.access_token;
            return string.Empty;
        }
    }

    public static string Key
    {
        get
        {
            // Only passport data carries a key, and every other mode yields empty.
            if (null != m_Passprot && m_Passprot.Contains("key"))
                return (string)m_Passprot["key"];
            return string.Empty;
        }
    }

    public static bool writePassPort(string str)
    {
        try
        {
            // Clearing first means a failed write leaves no passport in memory, while any value
            // already stored in PlayerPrefs stays unchanged.
            m_Passprot = null;
            if (string.IsNullOrEmpty(str))
                return false;
            var drr = LitJson.JsonMapper.ToObject(str);
            if (false == drr.Contains("key"))
                return false;
            m_Passprot = drr;
            PlayerPrefs.SetString(m_strPassPort, str);
            PlayerPrefs.Save();
            // The event runs inside the try, so a handler's exception is logged and returns false
            // even though the save has already happened.
            if (null != m_EvSavePassPort)
            {
                m_EvSavePassPort();
            }
            return true;
        }
        catch (System.Exception ex)
        {
           DebugLog.LogError("writePassPort exception. " + ex.Message);
            return false;
        }
    }

    public static bool writeMaster(LitJson.JsonData user, LitJson.JsonData server)
    {
        m_info = null;
        if (string.IsNullOrEmpty(user.ToJson()) || string.IsNullOrEmpty(server.ToJson()))
            return false;
        if (!user.Contains("uin"))
            return false;
        if (!server.Contains("GS_IP"))
            return false;
        // m_info is assigned before saving, so it stays set in memory even when saveMaster returns
        // false.
        m_info = new MasterInfo(user, server);
        return m_info.saveMaster();
    }

	public static bool writeSPP(string user)
	{
		m_spp_info = null;
		// Parsing here runs outside any try, so malformed JSON throws to the caller after
		// m_spp_info has been cleared.
		var udata = LitJson.JsonMapper.ToObject(user);
        if (!udata.Contains("PUID"))
            return false;
        m_spp_info = new SPPInfo(udata);
        return m_spp_info.saveSPPInfo();
	}

    public static void deletePassPort()
    {
        // Removes only the stored copy and leaves m_Passprot in memory, which is why Init and the
        // callers clear their caches themselves.
        PlayerPrefs.DeleteKey(m_strPassPort);
        PlayerPrefs.Save();
    }

    public static void deleteMaster()
    {
        PlayerPrefs.DeleteKey(m_strMaster_User);
        PlayerPrefs.DeleteKey(m_strMaster_Server);
        PlayerPrefs.Save();
    }

	public static void deleteSPP()
	{
        PlayerPrefs.DeleteKey(m_spp_user);
        PlayerPrefs.Save();
	}

    public static bool hasLoginGameKey()
    {
        // Checks PlayerPrefs for the active mode, not the in-memory caches.
        if (GameClient.Instance.isPassport)
            return hasPassPort();
        else if (GameClient.Instance.isMaster)
            return hasMaster();
		else if(GameClient.Instance.isSpp)
			return hasSPP();
        return false;
    }

    public static void deleteLoginGameKey()
    {
        if (GameClient.Instance.isPassport)
            deletePassPort();
        else if (GameClient.Instance.isMaster)
            deleteMaster();
		else if (GameClient.Instance.isSpp)
			deleteSPP();
    }

    /// <summary>
    /// Besides answering, this deletes a stored passport that lacks key, as hasMaster and hasSPP do
    /// for their own records.
    /// </summary>
    static bool hasPassPort()
    {
        if (!PlayerPrefs.HasKey(m_strPassPort))
            return false;
        var drr = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_strPassPort));
        if (false == drr.Contains("key"))
        {
            deletePassPort();
            return false;
        }
        return true;
    }

    static bool hasMaster()
    {
        if (!PlayerPrefs.HasKey(m_strMaster_User) || !PlayerPrefs.HasKey(m_strMaster_Server))
            return false;

        var uinfo = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_strMaster_User));
        var sinfo = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_strMaster_Server));


        if (false == sinfo.Contains("GS_IP") || false == uinfo.Contains("uin"))
        {
            deleteMaster();
            return false;
        }

        return true;
    }

	static bool hasSPP()
	{
		if (!PlayerPrefs.HasKey(m_spp_user))
            return false;

		var info = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString(m_spp_user));
		
        if (false == info.Contains("PUID"))
        {
            deleteSPP();
            return false;
        }
		return true;
	}

    public static string getPassPortdel()
    {
        // Returns the raw stored JSON only after hasPassPort has checked it.
        if (hasPassPort())
            return PlayerPrefs.GetString(m_strPassPort);
        else
            return string.Empty;
    }

    /// <summary>
    /// 玩家绑定账号状态
    /// </summary>
    /// <param name="strType"></param>
    /// <returns></returns>
    public static bool isBindType(string strType)
    {
        if (null == m_Passprot)
            return false;

        // LOGIN_TYPE may be held either as an array or as a string containing a JSON array, and
        // both forms are searched using each element's ToString. For example, the string ["a","b"]
        // with strType "b" returns true.
        if (m_Passprot.Contains("LOGIN_TYPE") && m_Passprot["LOGIN_TYPE"].IsString)
        {
            var jd = LitJson.JsonMapper.ToObject(m_Passprot["LOGIN_TYPE"].ToString());
            if (jd.IsArray)
            {
                for (int i = 0; i < jd.Count; i++)
                {
                    if (jd[i].ToString().Equals(strType))
                        return true;
                }
            }
        }
        else if (m_Passprot.Contains("LOGIN_TYPE") && m_Passprot["LOGIN_TYPE"].IsArray)
        {
            for (int i = 0; i < m_Passprot["LOGIN_TYPE"].Count; i++)
            {
                if (m_Passprot["LOGIN_TYPE"][i].ToString().Equals(strType))
                    return true;
            }
        }
        return false;
    }

    public static void addLoginType(string strType)
    {
        if (null == m_Passprot)
            return;

        // A passport without LOGIN_TYPE starts with an empty array.
        if (!m_Passprot.Contains("LOGIN_TYPE"))
            m_Passprot["LOGIN_TYPE"] = LitJson.JsonMapper.ToObject("[]");

        LitJson.JsonData jd = null;
        // A string-encoded list is parsed into a new array. That array replaces the string when a
        // type is added, so the stored form becomes a real array.
        if (m_Passprot["LOGIN_TYPE"].IsString)
            jd = LitJson.JsonMapper.ToObject(m_Passprot["LOGIN_TYPE"].ToString());
        else if(m_Passprot["LOGIN_TYPE"].IsArray)
            jd = m_Passprot["LOGIN_TYPE"];

        bool repeat = false;
        // A type already in the list is not added a second time.
        for (int i = 0; i < jd.Count; i++)
        {
            if (jd[i].ToString().Equals(strType))
            {
                repeat = true;
                break;
            }
        }
        if (!repeat)
        {
            jd.Add(strType);
            m_Passprot["LOGIN_TYPE"] = jd;
        }
        // Persists through writePassPort even when nothing was added. That reparses the whole
        // passport, saves it and raises m_EvSavePassPort.
        writePassPort(m_Passprot.ToJson());
    }

    public static void delLoginType(string strType)
    {
        if (null == m_Passprot)
            return;
        if (m_Passprot["LOGIN_TYPE"].IsArray && m_Passprot["LOGIN_TYPE"].Count == 0)
            return;
        // The list is rebuilt rather than edited in place. Every element equal to strType is
        // dropped, and the rest are kept as strings, so ["a","b","a"] without "a" becomes ["b"].
        LitJson.JsonData jd = LitJson.JsonMapper.ToObject("[]");
        LitJson.JsonData djd = null;
        if (m_Passprot["LOGIN_TYPE"].IsString)
            djd = LitJson.JsonMapper.ToObject(m_Passprot["LOGIN_TYPE"].ToString());
        else
            djd = m_Passprot["LOGIN_TYPE"];
        for (int i = 0; i < djd.Count; i++)
        {  
            if (!djd[i].ToString().Equals(strType))
            {
                jd.Add(djd[i].ToString());
            }        
        }
        // The result is always stored as an array and then saved through writePassPort.
        m_Passprot["LOGIN_TYPE"] = jd;
        writePassPort(m_Passprot.ToJson());
    }
}
