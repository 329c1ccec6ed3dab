/*
 * Logs the player into the game server by one of three routes, chosen from the mode flags on
 * GameClient. Each route points the shared GameClient host at a game server, fills a WWWForm from
 * stored passport data, and posts it to login.php with its own do= action. The Response is handed
 * to the caller's callback only if one was given.
 */
#define PASSPORT
using UnityEngine;
using LitJson;

public static class GameServerLogin
{
    static public void Login(HttpClient.OnResponse callback)
    {
        // Flags are tested in order, so passport wins over master and master over SPP; if none is
        // set, no request is made and the callback never runs.
        if (GameClient.Instance.isPassport)
        {
            LoginForPassport(callback);
        } else if (GameClient.Instance.isMaster)
        {
            LoginForMaster(callback);
        }
        else if (GameClient.Instance.isSpp)
        {
            LoginForSPP(callback);
        }
    }

    static public void LoginForPassport(HttpClient.OnResponse callback)
    {
        string udid, time;
        string origin = GameClient.Instance.m_strOrigin;
        // Devicetoken starts as an empty string and is sent as such.
        string key, password, devicetoken = string.Empty;

        udid = GameClient.Instance.UDID;
        string username = UserPassportData.UserName;
        time = UserPassportData.Timestamp;
        key = UserPassportData.Key ;
        // The Password field carries the passport Uid, not a typed password.
        password = UserPassportData.Uid;

        // This host change stays on GameClient after the call, so later requests go to this server
        // too.
        GameClient.Instance.m_strHost = UserPassportData.GameServerIP;

        WWWForm form = new WWWForm();
        form.AddField("Udid",udid);
        form.AddField("time", time);
        form.AddField("UserName", username);
        form.AddField("Origin",origin);
        form.AddField("key",key);
        form.AddField("Password", password);
        form.AddField("Devicetoken", devicetoken);
        // With a null callback the request still goes out, but its response is dropped.
        HttpClient.Instance.Request("login.php?do=PassportLogin", form, (Response ret) => {
            if (callback != null )
            {
                callback(ret);
            }
        });
    }
    
    static public void LoginForMaster(HttpClient.OnResponse callback)
    {
        WWWForm form = null;

        // Master login uses the same passport-supplied server address as the passport route.
        GameClient.Instance.m_strHost = UserPassportData.GameServerIP;

        form = new WWWForm();
        form.AddField("plat", UserPassportData.Plat);
        form.AddField("Udid", GameClient.Instance.UDID);
        form.AddField("uin", UserPassportData.Uin);
        form.AddField("nick", UserPassportData.UserName);
        form.AddField("time", UserPassportData.Timestamp);
        form.AddField("ppsign", UserPassportData.Ppsign);
        form.AddField("Origin", GameClient.Instance.m_strOrigin);
        form.AddField("Devicetoken", string.Empty);
        // These three device identifiers are always sent empty.
        form.AddField("GCM_DEVICE_ID", string.Empty);
        form.AddField("IDFA", string.Empty);
        HttpClient.Instance.Request("login.php?do=MpLogin", form, (Response ret) =>
        {
            DebugLog.Log("login.php?do=MpLogin " + (ret.Success ? "Success" : "Failed"));
            if (callback != null)
            {
                callback(ret);
            }
        });
    }

    static public void LoginForSPP(HttpClient.OnResponse callback)
    {
        string puid, psign, ptime, pwsign, udid, devicetoken, origin;

        origin = GameClient.Instance.m_strOrigin;
        devicetoken = string.Empty;

        puid = UserPassportData.m_spp_info.PUID;
        psign = UserPassportData.m_spp_info.PSign;
        ptime = UserPassportData.m_spp_info.PTime;
        pwsign = UserPassportData.m_spp_info.PWSign;
        udid = GameClient.Instance.UDID;
        // SPP takes its host from Renbemex.SPP.GSHost rather than from UserPassportData.
        GameClient.Instance.m_strHost = Renbemex.SPP.GSHost;

        WWWForm form = new WWWForm();
        form.AddField("PUID", puid);
        form.AddField("PSign", psign);
        form.AddField("PTime", ptime);
        form.AddField("PWSign", pwsign);
        form.AddField("Udid", udid);
        form.AddField("Devicetoken", devicetoken);
        form.AddField("Origin", origin);

        // Both signatures are written as *** so they never reach the log.
        DebugLog.Log("LoginForSPP PUID:" + puid + " PSign:***" + " PTime:" + ptime + " PWSign:***" + " Udid:" + udid + " Devicetoken:" + devicetoken + " Origin:" + origin);

        HttpClient.Instance.Request("login.php?do=SppLogin", form, (Response ret) =>
        {
            DebugLog.Log("login.php?do=SppLogin " + (ret.Success ? "Success" : "Failed"));
            if (callback != null)
            {
                callback(ret);
            }
        });

    }
}
