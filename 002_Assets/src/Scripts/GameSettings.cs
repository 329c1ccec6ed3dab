/*
 * Static accessors that store player settings in PlayerPrefs as ints (1 for true, 0 for false) or
 * as strings. Some keys are scoped to an account by joining the game server ID and the user UID,
 * some by nickname, and some are device-wide. Account-scoped getters return false or null, and
 * their setters do nothing, until both login data and user info exist. Every setter calls
 * PlayerPrefs.Save, so each change is written at once.
 */
using UnityEngine;
using LitJson;
using Renbemex;

public class UserSettings
{
    /// <summary>
    /// Game server ID from the login cache, or null when there is no cached login. Account-scoped
    /// properties treat null as a reason to skip storage.
    /// </summary>
    static string GS_ID
    {
        get
        {
            if (false == UserPassportData.haveLoginCache())
                return null;
            return UserPassportData.GameServerID;
        }
    }
    
    public static bool AutoBattle
    {
        get 
        {
			if (UserData.Instance.Info == null)
				return false;
			if (GS_ID == null)
				return false;
            // For example, server ID "5" and UID "1001" give the key 5_1001_AutoBattle, so each
            // account on each server keeps its own flag. A missing key reads as 0, which is false.
            string key = GS_ID + "_" + UserData.Instance.Info.UID + "_AutoBattle";
            return PlayerPrefs.GetInt(key, 0) == 1;
        }
        set 
        {
			if (UserData.Instance.Info == null)
				return;
			if (GS_ID == null)
				return;
            string key = GS_ID + "_" + UserData.Instance.Info.UID + "_AutoBattle";
			PlayerPrefs.SetInt(key, (value)?1:0);
			PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Device-wide flag with no account in the key. It reads true until set false, because the
    /// default is 1.
    /// </summary>
    public static bool NotificationOn
    {
        get
        {
            int p = PlayerPrefs.GetInt("NotificationOn", 1);
            return p == 1;
        }
        set
        {
            PlayerPrefs.SetInt("NotificationOn", (value) ? 1 : 0);
			PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Device-wide flag defaulting to 0, so it is off until set.
    /// </summary>
    public static bool WifiOn
    {
        get
        {
            int p = PlayerPrefs.GetInt("WifiOn", 0);
            return p == 1;
        }
        set
        {
            PlayerPrefs.SetInt("WifiOn", (value) ? 1 : 0);
			PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Device-wide flag defaulting to 1, so it is on until set.
    /// </summary>
    public static bool OptimizationOn
    {
        get
        {
            int p = PlayerPrefs.GetInt("OptimizationOn", 1);
            return p == 1;
        }
        set
        {
            PlayerPrefs.SetInt("OptimizationOn", (value) ? 1 : 0);
			PlayerPrefs.Save();
        }

    }

    /// <summary>
    /// The key is the prefix followed directly by the nickname, with no separator. This property
    /// does not check UserData.Instance.Info, so Info must be non-null before reading or writing.
    /// </summary>
    public static bool HaveDoPurchaseGuide 
    {
        get {
            int p = PlayerPrefs.GetInt("HaveDoPurchaseGuide" + UserData.Instance.Info.NickName, 0);
            return (p == 1);
        }
        set {
            PlayerPrefs.SetInt("HaveDoPurchaseGuide" + UserData.Instance.Info.NickName, (value) ? 1 : 0);
			PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Uses the same nickname key scheme and the same non-null Info requirement as
    /// HaveDoPurchaseGuide, and HaveDoRechargeGuide below follows it too.
    /// </summary>
    public static bool HaveDoTicketBugGuide
    {
        get
        {
            int p = PlayerPrefs.GetInt("HaveDoTicketBugGuide" + UserData.Instance.Info.NickName, 0);
            return (p == 1);
        }
        set
        {
            PlayerPrefs.SetInt("HaveDoTicketBugGuide" + UserData.Instance.Info.NickName, (value) ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    public static bool HaveDoRechargeGuide
    {
        get
        {
            int p = PlayerPrefs.GetInt("HaveDoRechargeGuide" + UserData.Instance.Info.NickName, 0);
            return (p == 1);
        }
        set
        {
            PlayerPrefs.SetInt("HaveDoRechargeGuide" + UserData.Instance.Info.NickName, (value) ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static string SNSToken
    {
        get
        {
			if (UserData.Instance.Info == null)
				return null;
			if (GS_ID == null)
				return null;
            string key = GS_ID + "_" + UserData.Instance.Info.UID + "_weibo_Token";
            // Returns null when the key is missing, because null is passed as the default.
            return PlayerPrefs.GetString(key, null);
        }
        set
        {
			if (UserData.Instance.Info == null)
				return;
			if (GS_ID == null)
				return;
            string key = GS_ID + "_" + UserData.Instance.Info.UID + "_weibo_Token";
            // Assigning null deletes the stored token instead of saving an empty value.
            if (value == null)
            {
                PlayerPrefs.DeleteKey(key);
            }
            else
            {
                PlayerPrefs.SetString(key, value);
            }
            PlayerPrefs.Save();
        }
    }

    public static bool D3CameraMoving
    {
        get
        {
			if (UserData.Instance.Info == null)
				return false;
			if (GS_ID == null)
				return false;
            string key = GS_ID + "_" + UserData.Instance.Info.UID + "_D3CameraMoving";
            return PlayerPrefs.GetInt(key, 0) == 1;
        }
        set
        {
			if (UserData.Instance.Info == null)
				return;
			if (GS_ID == null)
				return;
            string key = GS_ID + "_" + UserData.Instance.Info.UID + "_D3CameraMoving";
            PlayerPrefs.SetInt(key, (value) ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Nickname-keyed like the guide flags, but it checks Info first and falls back to false or a
    /// no-op.
    /// </summary>
    public static bool AutoBoss
    {
        get
        {
            if (UserData.Instance.Info == null)
                return false;
            int p = PlayerPrefs.GetInt("AutoBoss" + UserData.Instance.Info.NickName, 0);
            return p == 1;
        }
        set
        {
            if (UserData.Instance.Info == null)
                return;
            PlayerPrefs.SetInt("AutoBoss" + UserData.Instance.Info.NickName, (value) ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static bool ShowVIPAvatar
    {
        get
        {
            if (UserData.Instance.Info == null)
                return false;
            int p = PlayerPrefs.GetInt("ShowVIPAvatar" + UserData.Instance.Info.NickName,0);
            return p == 1;
        }
        set
        {
            if (UserData.Instance.Info == null)
                return;
            PlayerPrefs.SetInt("ShowVIPAvatar" + UserData.Instance.Info.NickName, (value) ? 1 : 0);
            PlayerPrefs.Save();

            // VipLevel must be a numeric string, or int.Parse throws FormatException. The request
            // runs only at level 4 or above, after the local value is saved.
            if(int.Parse(UserData.Instance.Info.VipLevel) >= 4)//显示头像状态改变需要上传服务器
                UserData.Instance.RequestHideAvatar();
        }

    }

}
