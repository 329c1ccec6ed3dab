/*
 * Static constants, enums and helpers shared by the client. They cover UI filter and sort enums,
 * the chat type codes that ChatCenter compares against incoming packets, resource path builders,
 * Unix time conversions, `$n` placeholder filling for localized strings, font glyph checks and
 * button state switching. No instance state is kept. The only static fields are the character
 * tables read by GenerateGSKey and IsRuChar.
 */
using UnityEngine;
using System;
using LitJson;

public class Common
{


    /// <summary>
    /// Each alias shares the numeric value of the name it equals, so for example All and AllStar
    /// are both 0 and compare equal.
    /// </summary>
    public enum UIStar
    {
        AllStar,
        OneStar,
        TwoStar,
        TherrStar,
        FourStar,
        FiveStar,

        All = AllStar,
        OnlyLv1 = OneStar,
        OnlyLv2 = TwoStar,
        OnlyLv3 = TherrStar,
        OnlyLv4 = FourStar,
        OnlyLv5 = FiveStar,
    }

    /// <summary>
    /// Aliases share values with the names above them. For example, Wolf equals WaterProperty,
    /// which is 2.
    /// </summary>
    public enum UIRuneProperty
    {
        AllProperty,
        SoilProperty,
        WaterProperty,
        WindProperty,
        FireProperty,

        All = AllProperty,
        AllQuality = AllProperty,
        Gluonic = SoilProperty,
        Wolf = WaterProperty,
        Wisdom = WindProperty,
        Fire = FireProperty,
    }

    /// <summary>
    /// Aliases share values with the names above them. For example, BargRace equals SavageRace,
    /// which is 3.
    /// </summary>
    public enum UICardRace
    {
        AllRace,
        KingdomRace,
        ForestRace,
        SavageRace,
        HellRace,

        All = AllRace,
        HumanRace = KingdomRace,
        ElfinRace = ForestRace,
        DemonRace = HellRace,
        BargRace = SavageRace,
    }

    public enum UICardSortType
    {
        OrderByGetTime,
        OrderByAttackUp,
        OrderByAttackDown,
        OrderByHpUp,
        OrderByHpDown,
        OrderByCostUp,
        OrderByCostDown,
        OrderByLevelUp,
        OrderByLevelDown
    }

    public enum UIRuneSortType
    {
        OrderByGetTime,
        OrderByLevelUp,
        OrderByLevelDown,
        OrderByStarUp,
        OrderByStarDown,
    }
    public const string PatchFileExtension = ".patch";


    public const float m_UpdateUserInfoTime = 300f;
    public const float m_UpdatePlayGroundState = 150f;
    public const float m_ChatHeartInterval = 5f;
    public const string m_ChatKey = "serverkey";

    public const int Card_Level_Max = 15;
    /// <summary>
    /// Upper bound on ChatCenter's chat list. AddChat removes the oldest entries beyond it.
    /// </summary>
    public const int CHAT_MAX_KEEP = 100;
    public const int Elite_Star = 4;
    public const int CardLevel_Warn = 5;
    public const int RuneLevel_Warn = 4;

    public const string m_strGameAgeKey = "gameAge";
    public const string m_strLoginedGame = "loginedGame";
    public const string m_strInstallGame = "InstallGame";
    public const string m_mysticMazeMapID = "100";

    /// <summary>
    /// ChatCenter casts the raw int from incoming packets to this enum and switches on it, so these
    /// numbers have to equal the values the server sends. FakeServerToChannel writes 100 directly.
    /// </summary>
    public enum ChatMessageType
    {
        ChatMessageType_System = 100,
        ChatMessageType_Channel = 101,

        ChatMessageType_BossStartNotice = 102,//boos消息
        ChatMessageType_BossComingNotice = 103,
        ChatMessageType_BossHpNotice = 104,
        ChatMessageType_BossAwardNotice = 105,

        ChatMessageType_LegionChannelMsg = 106,//军团频道
        ChatMessageType_LegionBattleEnd = 107,//军团战结束(Cross)
        ChatMessageType_CheckInLegionBattleEnding = 108,//军团战结算(Cross)
        
        ChatMessageType_LegionChannelSystemMsg = 200,//军团里面同部消息
        ChatMessageType_AllChannelSystemMsg = 201,//系统公告消息
        ChatMessageType_LegionBattleMsg = 202//军团战消息

    }

    public enum ChatErrorType
    {
        ChatErrorType_Login_Again = 1,
        ChatErrorType_NO_Login = 2,
        ChatErrorType_Target_OffLine = 3
    }

    public enum ChatLoginCode
    {
        ChatLoginCode_Sucess = 1,
        ChatLoginCode_FailureKey = 2,
        ChatLoginCode_ID_NULL = 3,
        ChatLoginCode_NickName_NULL = 4,
    }

    //---------------------------------------------------------------------
    //Units
    public static int Epoch
    {
        get
        {
            // Converts current UTC ticks to whole seconds after subtracting
            // ConstantValue.UNIX_EPOCH_BIAS. The result is truncated to int.
            return (int)((DateTime.Now.ToUniversalTime().Ticks - ConstantValue.UNIX_EPOCH_BIAS) / ConstantValue.TICKS_PER_SECOND);
        }
    }

    //-------------------------------------------------------------
    //ImgPath
    public static string GetCardHeadPath(string cardID)
    {
        return GetCardHeadPath(cardID, "0");
    }

    /// <summary>
    /// Only card id "0" gets a sex suffix. For example, ("0", "1") gives ".../img_photoCard_0_1",
    /// while any other id returns the plain path.
    /// </summary>
    public static string GetCardHeadPath(string cardID, string sex)
    {
        string path = "Imgs/Cards/Heads/img_photoCard_" + cardID;
        if (cardID.Equals("0"))
            return path + "_" + sex;
        else
            return path;
    }

    public static string GetCardImgPath(string cardID)
    {
        string path = "Imgs/Cards/Img/img_maxCard_" + cardID;
        return path;
    }

    public static string GetRuneImgPath(string runeID)
    {
		string path = "Imgs/Runes/noshade/rune_" + runeID;
        return path;
    }


    /// <summary>
    /// Returns the same path as GetRuneImgPath.
    /// </summary>
    public static string GetRuneIconPath(string runeID)
    {
		string path = "Imgs/Runes/noshade/rune_" + runeID;
        return path;
    }

    public static string GetRuneFramePath(string frameType)
    {
        string path = "Imgs/Cards/scroll/" + frameType;
        return path;
    }

    public const string DefaultGS_ID = "1004712903";

    /// <summary>
    /// The default id returns an empty string. Otherwise the key comes from the last four
    /// characters, read as base-35 digits into szCharIndex. For example, "12345" gives postfix
    /// 2345: 2345/35/35=1 gives 'b', 2345/35%35=32 gives '7', and 2345%35=0 gives 'a', so the key
    /// is "b7a". The largest postfix, 9999, keeps the first index at 8. An empty id returns null. A
    /// non-numeric postfix makes int.Parse throw.
    /// </summary>
    public static string GenerateGSKey(string gsID)
    {
        if (gsID == DefaultGS_ID)
        {
            return string.Empty;
        }
        string postfix = gsID;
        if (gsID.Length > 4)
        {
            postfix = gsID.Substring(gsID.Length - 4);
        }
        if (postfix == string.Empty)
        {
            return null;
        }

        int num = int.Parse( postfix );

        int len = szCharIndex.Length;
        string key = szCharIndex[num / len / len].ToString();
        key += szCharIndex[num / len % len].ToString();
        key += szCharIndex[num % len].ToString();
        return key;
    }
    private static char[] szCharIndex = new char[]{ 'a','b','c','d','e','f','g','h','i','j','k','l','m','n','o','p','q','r','s','t','u','v','w','s','y','z','1','2','3','4','5','6','7','8','9' };

    private static char[] szRuChars = new char[]{};
    
    public static bool IsRuChar( char c )
    {
        foreach( char t in szRuChars )
        {
            if( t == c )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Appending seven zeros multiplies the seconds by 10^7, which turns them into ticks. "1"
    /// becomes 10,000,000 ticks, or one second. ToLocalTime treats the unspecified-kind Unix epoch
    /// as UTC and shifts the result to local time.
    /// </summary>
    public static System.DateTime GetTime(string timeStamp)
    {
        DateTime dtStart = new DateTime(1970, 1, 1);
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow).ToLocalTime();
    }

    // UNIX time
    public static int ConvertDateTimeInt(System.DateTime time)
    {
        int intResult = 0;
        System.DateTime startTime = new DateTime(1970, 1, 1);
        intResult = (int)(time.ToUniversalTime() - startTime).TotalSeconds;
        return intResult;
    }

    // 提示文字里面加入参数
    public static string FillString(string fill, string[] paramList)
    {
        int pos = 0;
        int beginPos = 0;
        while (true)
        {
            pos = fill.IndexOf('$', beginPos);
            if ((pos < 0) || (pos >= fill.Length - 1))
            {
                break;
            }
            int index = 0;
            if (!(int.TryParse(fill[pos + 1].ToString(), out index)))
            {
                beginPos = pos + 1;
                continue;
            }
            if (index >= paramList.Length)
            {
                beginPos = pos + 1;
                continue;
            }
            fill = fill.Substring(0, pos) + paramList[index] + fill.Substring(pos + 2);
            beginPos = pos + paramList[index].Length;
        }
        return fill;
    }

    public static bool CheckStringIllegal(string name, UIFont font)
    {
        return CheckStringIllegal(name, font, false);
    }

    /// <summary>
    /// Returns true for null or empty names and when every character has a glyph in the font.
    /// Whitespace returns false unless allowWihteSpace is set. Allowed whitespace skips the glyph
    /// check.
    /// </summary>
    public static bool CheckStringIllegal(string name, UIFont font, bool allowWihteSpace)
    {
        if (string.IsNullOrEmpty(name))
        {
            return true;
        }

        for (int i = 0; i < name.Length; ++i)
        {
            char c = name[i];
            BMGlyph ch = font.bmFont.GetGlyph(c);
            if (char.IsWhiteSpace(c))
            {
                if (allowWihteSpace)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            if (ch == null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counts distinct characters that have no glyph in the font. For example, "aXbX" with X
    /// missing returns 1. Those characters are also logged. Null or empty input returns 0.
    /// </summary>
    public static int CheckUnexistString(string str, UIFont font)
    {
        if (string.IsNullOrEmpty(str))
        {
            return 0;
        }

        char c;
        string unexistStr = string.Empty;

        for (int i = 0; i < str.Length; ++i)
        {
            c = str[i];
            BMGlyph ch = font.bmFont.GetGlyph(c);
            if (ch == null && unexistStr.IndexOf(c) == -1)
            {
                unexistStr += c;
            }
        }
        DebugLog.Log("unexistStr count:" + unexistStr.Length + " " + unexistStr);
        DebugLog.Log("-------------------------------------------");
        return unexistStr.Length;
    }

    // 截取秒数显示“42:13”
    public static string SecondToStrTime( int seconds )
    {
        return SecondToStrTime(seconds, "HH:mm:ss");
    }

    /// <summary>
    /// Negative input is clamped to zero. The seconds are added to DateTime tick 0 and formatted,
    /// so "HH" is the hour within a day. For example, 3725 gives "01:02:05", and 90061 (one day
    /// plus 3661) also gives "01:01:01".
    /// </summary>
    public static string SecondToStrTime(int seconds, string format)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }

        System.DateTime dt = new DateTime(0).AddSeconds(seconds);
        return dt.ToString(format);
    }

    /// <summary>
    /// Always activates the object. Only when the client language is "en" does it also whiten the
    /// button colors and point its UIButtonMessage at the given target and function. For other
    /// languages the existing colors and handler stay in place.
    /// </summary>
    public static void availableBtn(GameObject obj, GameObject target, string functionName)
    {
        obj.SetActive(true);
        if (GameClient.Instance.m_strLanguage != "en")
        {
            return;
        }
        UIButton btn = obj.GetComponent<UIButton>();
        btn.hover = Color.white;
        btn.tweenTarget.GetComponent<UISprite>().color = Color.white;
        btn.defaultColor = Color.white;
        

        UIButtonMessage btn_message = obj.GetComponent<UIButtonMessage>();
        btn_message.target = target;
        btn_message.functionName = functionName;
    }

    /// <summary>
    /// Shows the object but paints the sprite, default and hover colors with the disabled color.
    /// The click handler is left unchanged.
    /// </summary>
    public static void disabledBtn(GameObject obj)
    {
        obj.SetActive(true);
        UIButton btn = obj.GetComponent<UIButton>();
        btn.tweenTarget.GetComponent<UISprite>().color = btn.disabledColor;
        btn.defaultColor = btn.disabledColor;
        btn.hover = btn.disabledColor;
    }

    /// <summary>
    /// Returns the button's previous target and function through the ref parameters before
    /// replacing them. This lets the caller restore the old handler later.
    /// </summary>
    public static void setLevelfunctionName(GameObject obj, string functionName, GameObject Msgtarget, ref GameObject target, ref string fName)
    {
        UIButtonMessage btn_message = obj.GetComponent<UIButtonMessage>();
        target = btn_message.target;
        fName = btn_message.functionName;
        btn_message.target = Msgtarget;
        btn_message.functionName = functionName;
    }
}
