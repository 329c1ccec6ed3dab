/*
 * Drives the account handshake with the master login server over HTTP. Login tests the platforms
 * flagged on GameClient in a fixed order, copies the first match's SDK credentials into a form and
 * posts it with do=Plogin. On success it keeps the chosen server and the server list in static
 * fields and passes the reply's user info to UserPassportData. Pselect and Pcheck post the signed
 * passport fields read from UserPassportData under other actions and hand the reply back
 * unchanged. All state here is static and shared by every caller, so each successful Login
 * replaces what an earlier one stored.
 */
using System;
using UnityEngine;
using LitJson;

public static class Master
{
    public static MasterInfo m_info;
    /// <summary>
    /// Session token from a platform SDK, set by the two-argument Login overload. Four branches
    /// send it, two of them only outside the Windows editor; the other branches read their
    /// credentials straight from their own SDK classes.
    /// </summary>
    public static String token = String.Empty;
    /// <summary>
    /// Server entry chosen by a successful Login: the reply's current object, or failing that the
    /// first element of its list. It stays null until a reply supplies one.
    /// </summary>
    public static JsonData currentServer;
    /// <summary>
    /// Server list taken from the list key of a successful Login reply.
    /// </summary>
    public static JsonData serverListInfo;
    /// <summary>
    /// The platform checks run in order and only the first one hasPlatform accepts is used, so if
    /// several are flagged the earlier branch wins. If none match, the form is posted with no
    /// fields. The callback runs after the static fields are updated, on failure as well as on
    /// success.
    /// </summary>
    public static void Login(HttpClient.OnResponse callback)
    {
        WWWForm form = new WWWForm();
        if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.QQ_MSDK)) {
            string openid = TencentSDK.Instance.openid;
            string openkey = TencentSDK.Instance.openkey;
            string qqPayToken = TencentSDK.Instance.qqPayToken;
            // This first branch sends m_strOrigin as plat; every later branch that adds fields
            // sends UserPassportData.Plat instead.
            form.AddField ("plat", GameClient.Instance.m_strOrigin);
            form.AddField ("openid", openid);
            form.AddField ("openkey", openkey);
            form.AddField ("qqPayToken", qqPayToken);
        }else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.YKH)){
		}else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC)) 
		{
			DebugLog.Log("Start UC MasterLogin " + UserPassportData.Plat);
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("sid", token);
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY)) 
		{
            // In the Windows editor this branch sends constant literals instead of the live token.
            // Three later branches split on the editor in the same way.
            if(Application.platform == RuntimePlatform.WindowsEditor){
                form.AddField("plat", UserPassportData.Plat);
			    form.AddField("tokenKey", "<KY_TEST_TOKEN_KEY>");
            }else{
                form.AddField("plat", UserPassportData.Plat);
                form.AddField("tokenKey", token);
            }
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP)) 
		{
			form.AddField("plat", UserPassportData.Plat);
			if(Application.platform == RuntimePlatform.WindowsEditor){
                form.AddField("token_key", "<PP_TEST_TOKEN_KEY>");
            }else{
                form.AddField("token_key", token);
            }
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91)) 
		{
            if(Application.platform == RuntimePlatform.WindowsEditor){
                form.AddField("plat", UserPassportData.Plat);
                form.AddField("sessionId", "<IOS91_TEST_SESSION_ID>");
                form.AddField("loginUin","<IOS91_TEST_LOGIN_UIN>");
                form.AddField("nickName","testplayer");
            }else{
                form.AddField("plat", UserPassportData.Plat);
                form.AddField("sessionId", SdkConector_91ios.sessionId());
                form.AddField("loginUin",SdkConector_91ios.loginUin());
                form.AddField("nickName",SdkConector_91ios.nickName());
            }
		}
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY)) 
		{
			DebugLog.Log("plat:" + UserPassportData.Plat);
			DebugLog.Log("uid:" + TxwySDKIOS.GetUid());
			DebugLog.Log("uname:" + TxwySDKIOS.GetUname());
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uid", TxwySDKIOS.GetUid());
			form.AddField("sid", TxwySDKIOS.GetSid());
			form.AddField("uname", TxwySDKIOS.GetUname());
		}
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91)) 
		{
			DebugLog.Log("Start Android 91 MasterLogin: " + UserPassportData.Plat + " , " );
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("loginUin", P91SDK.loginUIN);
			form.AddField("nickName", P91SDK.loginUNick);
			form.AddField("sessionId", P91SDK.loginSession);
		}
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk)) 
		{
            DebugLog.Log(string.Format ("Start BaiduDK MasterLogin plat:{0}, uid:{1}, userName:{2}",
				UserPassportData.Plat, BaiduDkSDK.loginUid, BaiduDkSDK.loginUname));
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uid", BaiduDkSDK.loginUid);
			form.AddField("userName", BaiduDkSDK.loginUname);
			form.AddField("sessionId", BaiduDkSDK.loginSession);
		}
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.XiaoMi))
		{
            DebugLog.Log("param: " + UserPassportData.Plat + ",  " + XiaoMiSDK.loginUid);
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uid", XiaoMiSDK.loginUid);
			form.AddField("sessionid", XiaoMiSDK.loginSessionId);
		}
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android360))
        {
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("authorizationCode", P360SDK.authorization);
        }
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.LenovoStore))
        {
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("lpsust", LenovoSDK.serviceTicket);
            form.AddField("realm", LenovoSDK.realm);
        }
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Oppo))
        {
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("token", OppoSDK.loginToken);
            form.AddField("secret", OppoSDK.loginSecret);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.WDJ))
		{
			DebugLog.Log(string.Format ("Start WDJ MasterLogin plat:{0}, uid:{1}, nick:{2}",
				UserPassportData.Plat, WDJSDK.loginUid, WDJSDK.loginUNick));
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uid", WDJSDK.loginUid);
			form.AddField("nick", WDJSDK.loginUNick);
			form.AddField("token", WDJSDK.loginToken);
		}
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.DL))
        {
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("mid", DownjoySDK.loginMid);
            form.AddField("token", DownjoySDK.loginToken);	
        }
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY))
        {
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("uid", TxwySDK.loginUid);
            form.AddField("uname", TxwySDK.loginUname);
            form.AddField("sid", TxwySDK.loginSid);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("sid", AnzhiSDK.Instance.loginUsid);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.As)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("token", token);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Meizu)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("app_id", MeizuSDK.Instance.MeizuAppID);
            form.AddField("token", MeizuSDK.Instance.loginUtoken);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Vivo)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("token", VivoSDK.Instance.loginUtoken);
            form.AddField("openid", VivoSDK.Instance.loginUopenid);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Xy)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("app_id", XySdk.openuid());
            form.AddField("token", XySdk.token());
            form.AddField("name", XySdk.xyname());
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Kudong)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("mid", KudongSDK.Instance.loginUmid);
            form.AddField("token", KudongSDK.Instance.loginUtoken);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Huawei)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("token", HuaweiSDK.loginUtoken);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Baidu)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("token", BaiduSDK.Instance.loginUtoken);
            form.AddField("appid", BaiduSDK.Instance.BaiduAppID);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.YXGame)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("username", YXGameSDK.loginUserName);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.LenovoNew)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("token", LenovoNewSDK.serviceTicket);
        }
        else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Youku)){
            form.AddField("plat", UserPassportData.Plat);
            form.AddField("token", YoukuSDK.loginToken);
            form.AddField("userid", YoukuSDK.loginUerId);
            form.AddField("username", YoukuSDK.loginUerName);
        }
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Rodcell)) 
		{
            if(Application.platform == RuntimePlatform.WindowsEditor){
                form.AddField("plat", UserPassportData.Plat);
                form.AddField("loginId", "<RODCELL_TEST_LOGIN_ID>");
			    form.AddField("loginCpid", "<RODCELL_TEST_LOGIN_CPID>");
			    form.AddField("loginPpid", "<RODCELL_TEST_LOGIN_PPID>");
            }else{
                form.AddField("plat", UserPassportData.Plat);
                form.AddField("loginId", Rodcell.loginId);
                form.AddField("loginCpid", Rodcell.loginCpid);
                form.AddField("loginPpid", Rodcell.loginPpid);
            }
			
		}

        // The URL is the master base plus mpassport.php with do=Plogin and the client version,
        // then GameClient.Param. Param is appended directly after the version value, with no
        // separator added here.
        HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=Plogin&hycltver=" + GameClient.Instance.hycltver +
                                       GameClient.Instance.Param, form, ret =>
        {
            if (ret.Success) 
			{
                DebugLog.Log("MasterLogin GameServer Success!");
                // A reply with a current key wins, and its list is stored as given. Otherwise a
                // non-empty list array supplies the default server as element 0: for example, list
                // [A, B] makes A current. If neither case applies, the static fields keep their
                // old values and only an error is logged.
                if(ret.Data.Contains("current") ) {
                    currentServer = ret.Data["current"];
                    serverListInfo = ret.Data["list"];
                }
                else if( ret.Data.Contains("list") && ret.Data["list"].IsArray && ret.Data["list"].Count>0) {
                   currentServer = ret.Data["list"][0];
                   serverListInfo = ret.Data["list"];
                }
                else {
                    DebugLog.LogError("no GameServer list!");
                }

                if (currentServer != null) {
                    // Reads uinfo without a Contains check, so the reply must carry it whenever a
                    // server entry is set.
                    DebugLog.Log("uinfo: " + ret.Data["uinfo"].ToJson());
                    UserPassportData.writeMaster(ret.Data["uinfo"], currentServer);
                }
                // Runs after the writeMaster call above and reads UserPassportData.GameServerID at
                // that point, so keep this order.
                if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Youku))
                {
                    YoukuSDK.Instance.SendServerId(UserPassportData.GameServerID);
                }
            } 
			else 
			{
                DebugLog.Log("MasterLogin GameServer Failed!");
            }
            // A null callback is allowed; leaving it out does not skip the state updates above.
            if (callback != null)
            {
                callback(ret);
            }
        });
    }

    /// <summary>
    /// Stores the token in the static field before delegating, so it stays set for later calls to
    /// the one-argument Login.
    /// </summary>
    public static void Login(HttpClient.OnResponse callback, string token)
    {
        Master.token = token;
        Login(callback);
    }

    /// <summary>
    /// Posts the passport fields held in UserPassportData with do=Pselect. The callback gets the
    /// raw response and no static state changes here.
    /// </summary>
    public static void Pselect(HttpClient.OnResponse callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("plat", UserPassportData.Plat);
        form.AddField("uin", UserPassportData.Uin);
        form.AddField("nick", UserPassportData.UserName);
        form.AddField("time", UserPassportData.Timestamp);
        form.AddField("sign", UserPassportData.Sign);
        form.AddField("GS_ID", UserPassportData.GameServerID);
        form.AddField("MUid", UserPassportData.Uid);
        HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=Pselect" +
                                       GameClient.Instance.Param, form, ret =>
        {
            if (callback != null)
            {
                callback(ret);
            }
        });
    }

    /// <summary>
    /// Sends the same form as Pselect and differs only in the do=Pcheck action. Like Pselect, and
    /// unlike Login, its URL carries no client version.
    /// </summary>
    public static void Pcheck(HttpClient.OnResponse callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("plat", UserPassportData.Plat);
        form.AddField("uin", UserPassportData.Uin);
        form.AddField("nick", UserPassportData.UserName);
        form.AddField("time", UserPassportData.Timestamp);
        form.AddField("sign", UserPassportData.Sign);
        form.AddField("GS_ID", UserPassportData.GameServerID);
        form.AddField("MUid", UserPassportData.Uid);
        HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=Pcheck" + GameClient.Instance.Param,
                                        form, ret =>
        {
            if (callback != null)
            {
                callback(ret);
            }
        });
    }
}
