/*
 * Wraps player data returned by the server as JSON in typed accessors. Friend reads one player's
 * fields by key. UserFriends holds the array under the Friends key. Values are not cached: each
 * property or indexed method reads the JSON again on every call and converts the text with
 * ToString or int.Parse. The UserFriends constructor builds one Friend per array element, plus a
 * lookup by Uid. The energy setters write 1 or 0 back into the JSON, so later reads through the
 * same accessor see the change.
 */
using System.Collections.Generic;
using LitJson;

//个人信息（服务器返回Friend字段）
public class Friend
{
    /// <summary>
    /// Holds one player's data; every property below reads from this object, and the energy setters
    /// write to it.
    /// </summary>
    LitJson.JsonData m_pobjData;

    public Friend(JsonData data)
    {
        m_pobjData = data;
    }

    //玩家ID
    public string UID
    {
        get 
        { 
            return m_pobjData["Uid"].ToString(); 
        }
    }    

    //昵称
    public string Name
    {
        get 
        { 
            return m_pobjData["NickName"].ToString(); 
        }
    }    

    //等级
    public int Level
    {
        get 
        { 
            // Parses the field's text, so a non-numeric value throws FormatException; the same
            // holds for every int property here.
            return int.Parse(m_pobjData["Level"].ToString()); 
        }
    }    

    //排名
    public int Rank
    {
        get 
        { 
            return int.Parse(m_pobjData["Rank"].ToString()); 
        }
    }

    //性别 0 男, 1 女
    public string Sex
    {
        get 
        { 
            return m_pobjData["Sex"].ToString(); 
        }
    }

    //头像
    public string Avatar
    {
        get 
        { 
            return m_pobjData["Avatar"].ToString(); 
        }
    }

    //VIP标记
    public string VipEffect
    {
        get 
        { 
            return m_pobjData["VipEffect"].ToString(); 
        }
    }

    //VIP等级
    public int VipLevel
    {
        get 
        { 
            return int.Parse(m_pobjData["VipLevel"].ToString()); 
        }
    }

    //最后登录
    public string LastLogin
    {
        get 
        { 
            return m_pobjData["LastLogin"].ToString(); 
        }
    }

    //军团名
    public string LegionName
    {
        get 
        { 
            return m_pobjData["LegionName"].ToString(); 
        }
    }

    //金币数
    public string Coins
    {
        get 
        { 
            return m_pobjData["Coins"].ToString(); 
        }
    }

    //好友数
    public int FriendNum
    {
        get
        {
            return int.Parse(m_pobjData["FriendNum"].ToString()); 
        }
    }
    public int FriendNumMax
    {
        get 
        { 
            return int.Parse(m_pobjData["FriendNumMax"].ToString()); 
        }
    }
    public string FriendCondition
    {
        get 
        { 
            // Joins the two parsed counts with a slash, e.g. FriendNum 12 and FriendNumMax 50 give
            // "12/50".
            return FriendNum.ToString() + "/" + FriendNumMax;
        }
    }

    //胜场数
    public int Win
    {
        get 
        { 
            return int.Parse(m_pobjData["Win"].ToString());
        }
    }
    //负场数
    public int Lose
    {
        get 
        { 
            return int.Parse(m_pobjData["Lose"].ToString()); 
        }
    }

    //胜率
    public float WinRate
    {
        get
        {
            // Integer division runs before the result becomes a float, so Win 2 and Lose 1 give
            // 200 / 3 = 66, not 66.67; when both are zero it returns 0 instead of dividing by
            // zero.
            return Win == 0 && Lose == 0 ? 0 : Win * 100 / (Win + Lose);
        }
    }

    public bool EnergySurplus
    {
        get 
        { 
            // Any nonzero number counts as true.
            return int.Parse(m_pobjData["FEnergySurplus"].ToString()) == 0 ? false : true;
        }
        set 
        {
            if (value) 
            {
                // Stores 1 or 0 so the getter's zero test reads the value back.
                m_pobjData["FEnergySurplus"] = 1;
            } 
            else
            {
                m_pobjData["FEnergySurplus"] = 0;
            }
        }
    }
    public bool EnergySend
    {
        get 
        { 
            // Same rule as EnergySurplus: only 0 gives false.
            return int.Parse(m_pobjData["FEnergySend"].ToString()) == 0 ? false : true;
        }
        set 
        {
            if (value) 
            {
                m_pobjData["FEnergySend"] = 1;
            } 
            else
            {
                m_pobjData["FEnergySend"] = 0;
            }
        }
    }

    public bool isHideVip {
        get {
            // Returns true only when HideVip is 0; any other number gives false.
            return int.Parse(m_pobjData["HideVip"].ToString()) == 0? true: false;
        }
    }
}

//好友数据类
public class UserFriends
{
    public JsonData m_pobjData;
    private Friend[] m_szFriends;
    private Dictionary<string, Friend> m_dictFriends; 

    public UserFriends(JsonData data)
    {
        m_pobjData = data;
        // FriendCnt reads the length of the Friends array from m_pobjData, so m_pobjData must be
        // assigned first.
        m_szFriends = new Friend[FriendCnt];
        m_dictFriends = new Dictionary<string, Friend>();
        for (int i = 0; i < FriendCnt; ++i) {
            m_szFriends[i] = new Friend(m_pobjData["Friends"][i]);
            // Dictionary.Add throws ArgumentException if two friends share a Uid, which aborts
            // construction.
            m_dictFriends.Add (m_szFriends[i].UID, m_szFriends[i]);
        }
    }

    public Friend GetFriend (string uid) {
        Friend friend = null;
        // Returns null for an unknown uid; a null uid makes TryGetValue throw
        // ArgumentNullException.
        if (m_dictFriends.TryGetValue (uid, out friend)) {
            return friend;
        }
        return null;
    }

    public Friend[] Friends
    {
        get 
        { 
            // Returns the internal array itself, not a copy, so callers can replace its elements.
            return m_szFriends;
        }
    }

    public int FriendCnt
    {
        get 
        { 
            // Read from the JSON on every access, not from m_szFriends.
            return 
                m_pobjData["Friends"].Count;
        }
    }

    //玩家ID
    public string Uid(int i)
    {
        return 
            m_pobjData["Friends"][i]["Uid"].ToString();
    }    

    //等级
    public string Level(int i)
    {
        // Unlike Friend.Level, this returns the raw text without parsing.
        return m_pobjData["Friends"][i]["Level"].ToString();
    }    

    //昵称
    public string Name(int i)
    {
        return m_pobjData["Friends"][i]["NickName"].ToString();
    }    

    //VIP等级
    public string VipLv(int i)
    {
        return 
            m_pobjData["Friends"][i]["VipEffect"].ToString();
    }    

    //排名
    public int Rank(int i)
    {
        return 
            int.Parse(m_pobjData["Friends"][i]["Rank"].ToString());
    }

    //胜场数
    public int Win(int i)
    {
        return int.Parse(m_pobjData["Friends"][i]["Win"].ToString());
    }

    //负场数
    public int Lose(int i)
    {
        return int.Parse(m_pobjData["Friends"][i]["Lose"].ToString());
    }

    //胜率
    public int WinRate(int i)
    {
        // Computes the same integer percentage as Friend.WinRate, e.g. Win 1 and Lose 3 give 100 /
        // 4 = 25; each call to Win or Lose parses the field again.
        if(Win(i) == 0 && Lose(i) == 0)
        {
            return 0;
        }
        else
        {
            return Win(i) * 100 / (Win(i) + Lose(i));
        }
    }

    //体力可赠送
    public bool EnergySurplus(int i)
    {
        return int.Parse(m_pobjData["Friends"][i]["FEnergySurplus"].ToString()) == 0? false : true;
    }
    public bool EnergySend(int i)
    {
        return int.Parse(m_pobjData["Friends"][i]["FEnergySend"].ToString()) == 0? false : true;
    }

    public void setEnergySurplus(bool flag, int i)
    {
        if (flag)
        {
            // Writes 1 or 0 into element i so EnergySurplus(i) reads it back as true or false.
            m_pobjData["Friends"][i]["FEnergySurplus"] = 1;
        }
        else
        {
            m_pobjData["Friends"][i]["FEnergySurplus"] = 0;
        }
    }

    public void setEnergySend(bool flag, int i)
    {
        if (flag)
        {
            // Writes 1 or 0 so EnergySend(i) reads it back as true or false.
            m_pobjData["Friends"][i]["FEnergySend"] = 1;
        }
        else
        {
            m_pobjData["Friends"][i]["FEnergySend"] = 0;
        }
    }

    //性别 0 男, 1 女
    public string Sex(int i)
    {
        return 
            m_pobjData["Friends"][i]["Sex"].ToString();
    }  

    //头像
    public string Avatar(int i)
    {
        return 
            m_pobjData["Friends"][i]["Avatar"].ToString();
    }  

    //最后登录
    public string LastLogin(int i)
    {
        return m_pobjData["Friends"][i]["LastLogin"].ToString();
    }

    //军团名
    public string LegionName(int i)
    {
        return m_pobjData["Friends"][i]["LegionName"].ToString();
    }

    //金币数
    public string Coins(int i)
    {
        return m_pobjData["Friends"][i]["Coins"].ToString();
    }

    //好友数
    public string FriendCondition(int i)
    {
        // Joins the two fields as text without parsing, e.g. "12/50"; Friend.FriendCondition
        // parses them first, so only that version throws on non-numeric values.
        return  
            m_pobjData["Friends"][i]["FriendNum"].ToString() + "/" + 
            m_pobjData["Friends"][i]["FriendNumMax"].ToString();
    }

}
