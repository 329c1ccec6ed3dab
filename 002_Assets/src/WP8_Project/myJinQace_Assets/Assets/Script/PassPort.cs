/*
 * Sends account requests to a passport web service and reports each outcome through a
 * PassPortCallback. The static fields set by Init hold the device, game and locale values that the
 * requests share. Each public method starts a coroutine on GameClient.Instance that builds a JSON
 * body of the form {callPara:{...}, serviceName:"..."}, posts it as UTF-8 to a base URL plus
 * "httpService.do", and waits for the reply. Every coroutine maps the result the same way: a
 * transport error gives res -1, a null result from HttpClient.Instance.Process gives res -2, and
 * anything else gives res 0 with the parsed JSON in data. The two login calls also store the
 * returned passport objects through UserPassportData, and BindEmail chains a login, a game-server
 * login and a user-info request before it binds the address.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Renbemex
{
    public static class PassPort
    {
        /// <summary>
        /// Base URL used only by LoginByUserName. It stays empty until Init is called, so a name
        /// login made before Init posts to the bare relative path "httpService.do".
        /// </summary>
        private static string m_passportUrl = string.Empty;
        /// <summary>
        /// Device identifier sent as udid in most request bodies and as the Udid form field in
        /// BindEmailVirtualLogin. It is empty until Init runs.
        /// </summary>
        private static string m_UDID = string.Empty;
        /// <summary>
        /// These defaults stay in effect for any request that starts before Init replaces them.
        /// </summary>
        private static string m_strClientType = "wp8";
        private static string m_strReleaseChannel = "wp8";
        private static string m_strGameName = "CARD-WP8-CHS";
        private static string m_strLocale = "ZH_CN";
        /// <summary>
        /// Sent only once, as the Origin form field in BindEmailVirtualLogin.
        /// </summary>
        private static string m_strOrigin = "WP8";

        /// <summary>
        /// Overwrites every shared request value at once and validates nothing. StartCoroutine runs
        /// each request up to its first yield, so the body is built when the call is made. Calling
        /// Init again therefore affects only requests started afterwards.
        /// </summary>
        public static void Init(string passportUrl, string udid, string clientType, string releaseChannel, string gameName, string locale, string origin)
        {
            m_passportUrl = passportUrl;
            m_UDID = udid;
            m_strClientType = clientType;
            m_strReleaseChannel = releaseChannel;
            m_strGameName = gameName;
            m_strLocale = locale;
            m_strOrigin = origin;
        }

        /// <summary>
        /// Returns at once. cb is invoked later from the coroutine, once on each of its exit paths.
        /// </summary>
        public static void LoginByUserName(string username, string password, PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_LoginByUserName(username, password, cb));
        }

        /// <summary>
        /// Logs in by name and password. If the reply's returnCode is "0" and it carries
        /// returnObjs, that object is stored before cb sees the result.
        /// </summary>
        private static IEnumerator _LoginByUserName(string username, string password, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["userPassword"] = password;
            jsCallpass["callPara"]["userName"] = username;
            jsCallpass["callPara"]["gameName"] = m_strGameName;
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["callPara"]["clientType"] = m_strClientType;
            jsCallpass["callPara"]["releaseChannel"] = m_strReleaseChannel;
            jsCallpass["callPara"]["locale"] = m_strLocale;
            jsCallpass["serviceName"] = "login";

            // This is the only request here that posts to m_passportUrl from Init. Every other
            // request uses GameClient.Instance.m_strPassPortLoginURL.
            var www = new UnityEngine.WWW(m_passportUrl + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                // From here on the HTTP exchange succeeded. Only a null result from Process stops
                // the coroutine before the login checks.
                JsonData obj = HttpClient.Instance.Process(www, false);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                // res and data are filled before data.Success is read, because that property is
                // read off this same object.
                data.res = 0;
                data.data = obj;
                if (data.Success)
                {
                    // Only a returnCode of "0" leads to the passport being stored. Any other code
                    // still reaches cb with the reply unchanged.
                    if (data.data["returnCode"].Equals("0"))
                    {
                        if (data.data.Contains("returnObjs") && data.data["returnObjs"] != null)
                        {
                            DebugLog.Log(data.data["returnObjs"].ToJson());
                            // The returnObjs subtree is serialised back to a JSON string for
                            // UserPassportData.writePassPort. BindEmail later reads the same
                            // subtree from the callback data.
                            UserPassportData.writePassPort(data.data["returnObjs"].ToJson());
                        }
                    }
                }
                // Reached for every parsed reply, including replies with a non-zero returnCode, so
                // callers must inspect returnCode themselves.
                cb(data);
        }

        /// <summary>
        /// Same contract as LoginByUserName, but the account is identified by the device UDID
        /// alone.
        /// </summary>
        public static void LoginByUdid(PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_LoginByUdid(cb));
        }

        /// <summary>
        /// Sends only udid and gameName under "startGameJson", then applies the same storage rule
        /// for returnObjs as the name login.
        /// </summary>
        private static IEnumerator _LoginByUdid(PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["callPara"]["gameName"] = m_strGameName;
            jsCallpass["serviceName"] = "startGameJson";

            // The base URL is read from GameClient when the request starts, not from the value
            // stored by Init.
            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                // The only request here that calls Process with a single argument. All the others
                // pass false as a second argument.
                JsonData obj = HttpClient.Instance.Process(www);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                data.res = 0;
                data.data = obj;
                if (data.Success)
                {
                    if (data.data["returnCode"].Equals("0"))
                    {
                        if (data.data.Contains("returnObjs") && data.data["returnObjs"] != null)
                        {
                            DebugLog.Log(data.data["returnObjs"].ToJson());
                            UserPassportData.writePassPort(data.data["returnObjs"].ToJson());
                        }
                    }
                }
                cb(data);
        }

        /// <summary>
        /// Registers a named account with a captcha answer and a chosen server. The reply is passed
        /// to cb without storing any passport data.
        /// </summary>
        public static void RegistUserName(string username, string password, string serverID, string challenge, string captcha, PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_RegistUserName(username, password, serverID, challenge, captcha, cb));
        }

        private static IEnumerator _RegistUserName(string username, string password, string serverID, string challenge, string captcha, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["userPassword"] = password;
            jsCallpass["callPara"]["userName"] = username;
            jsCallpass["callPara"]["gameName"] = m_strGameName;
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["callPara"]["clientType"] = m_strClientType;
            jsCallpass["callPara"]["releaseChannel"] = m_strReleaseChannel;
            jsCallpass["callPara"]["locale"] = m_strLocale;
            // The captcha challenge and the typed response travel with the registration itself,
            // and serverID is sent as selGsId.
            jsCallpass["callPara"]["captchaChallenge"] = challenge;
            jsCallpass["callPara"]["captchaResponse"] = captcha;
            jsCallpass["callPara"]["selGsId"] = serverID;
            jsCallpass["serviceName"] = "activeGame";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                JsonData obj = HttpClient.Instance.Process(www, false);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                // No returnCode check happens here. Any parsed reply becomes res 0, and the caller
                // decides success from data.
                data.res = 0;
                data.data = obj;
                cb(data);
        }

        /// <summary>
        /// Asks under "checkGameActivatedByUdid", giving the user name together with this device's
        /// UDID and game name. The raw reply goes to cb.
        /// </summary>
        public static void CheckGameActivatedByUdid(string username, PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_CheckGameActivatedByUdid(username, cb));
        }

        private static IEnumerator _CheckGameActivatedByUdid(string username, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["userName"] = username;
            jsCallpass["callPara"]["gameName"] = m_strGameName;
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["serviceName"] = "checkGameActivatedByUdid";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                JsonData obj = HttpClient.Instance.Process(www, false);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                data.res = 0;
                data.data = obj;
                cb(data);
        }

        /// <summary>
        /// Changes a password given the old one. Unlike most requests here, gameName is not part of
        /// this body.
        /// </summary>
        public static void ChangePwd(string username, string oldPassword, string newPassword, PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_ChangePwd(username, oldPassword, newPassword, cb));
        }

        private static IEnumerator _ChangePwd(string username, string oldPassword, string newPassword, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            // The current password travels as userPassword, the same key the login request uses,
            // and the replacement goes in newPassword.
            jsCallpass["callPara"]["userPassword"] = oldPassword;
            jsCallpass["callPara"]["newPassword"] = newPassword;
            jsCallpass["callPara"]["userName"] = username;
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["callPara"]["clientType"] = m_strClientType;
            jsCallpass["callPara"]["releaseChannel"] = m_strReleaseChannel;
            jsCallpass["callPara"]["locale"] = m_strLocale;
            jsCallpass["serviceName"] = "changePwd";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                JsonData obj = HttpClient.Instance.Process(www, false);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                data.res = 0;
                data.data = obj;
                cb(data);
        }

        /// <summary>
        /// Sends the user name with the shared device, game and locale values under "forgetPwd".
        /// The service's reply is forwarded untouched.
        /// </summary>
        public static void ForgetPwd(string username, PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_ForgetPwd(username, cb));
        }

        private static IEnumerator _ForgetPwd(string username, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["userName"] = username;
            jsCallpass["callPara"]["gameName"] = m_strGameName;
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["callPara"]["clientType"] = m_strClientType;
            jsCallpass["callPara"]["releaseChannel"] = m_strReleaseChannel;
            jsCallpass["callPara"]["locale"] = m_strLocale;
            jsCallpass["serviceName"] = "forgetPwd";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                JsonData obj = HttpClient.Instance.Process(www, false);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                data.res = 0;
                data.data = obj;
                cb(data);
        }

        /// <summary>
        /// Binds an email address in four chained steps. First comes a passport login, by UDID when
        /// username is null or empty and otherwise by name and password. Then BindEmailVirtualLogin
        /// logs into the game server, fetches the user info to get the Uid, and finally calls
        /// BindEmailInGame. Whichever step stops the chain, cb receives that step's CallbackData.
        /// </summary>
        public static void BindEmail(string username, string userPassword, string newEmail, PassPortCallback cb)
        {
            // An empty name selects the UDID login, which also stores the passport when it
            // succeeds.
            if (string.IsNullOrEmpty(username))
            {
                LoginByUdid(delegate(CallbackData callback)
                {
                    if (callback.Success)
                    {
                        // A non-zero returnCode is a refusal at the service level. The login
                        // result is forwarded to cb as it is, and nothing else is sent.
                        if (!callback.data["returnCode"].Equals("0"))
                        {
                           
                            cb(callback);
                        }
                        else
                        {
                            // returnObjs carries the passport fields (timestamp, userName, key,
                            // U_ID) that BindEmailVirtualLogin turns into a form. Without them the
                            // chain stops here.
                            if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
                            {
                                BindEmailVirtualLogin(callback.data["returnObjs"], username, userPassword, newEmail, cb);
                            }
                            else
                            {
                                
                                cb(callback);
                            }
                        }
                    }
                    else
                    {
                        
                        // A login result that is not Success is forwarded as it is.
                        cb(callback);
                    }
                });
            }
            else
            {
                // Same decision tree as the UDID branch, but authenticates with the supplied name
                // and password.
                LoginByUserName(username, userPassword, delegate(CallbackData callback)
                {
                    if (callback.Success)
                    {
                        if (!callback.data["returnCode"].Equals("0"))
                        {
                            
                            cb(callback);
                        }
                        else
                        {
                            if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
                            {
                                BindEmailVirtualLogin(callback.data["returnObjs"], username, userPassword, newEmail, cb);
                            }
                            else
                            {
                                
                                cb(callback);
                            }
                        }
                    }
                    else
                    {
                        
                        cb(callback);
                    }
                });
            }
        }

        /// <summary>
        /// Logs into the game server with the passport from the earlier login, fetches the user
        /// info to get the game Uid, then binds the email in-game. A failure in either game-server
        /// call gives res -5 with a message naming the step, and a null passport gives res -2.
        /// </summary>
        private static void BindEmailVirtualLogin(JsonData passPort, string name, string pwd, string email, PassPortCallback cb)
        {
            // One CallbackData is shared by the error paths of both nested responses. Each failure
            // path writes its own code and message before calling cb.
            CallbackData data = new CallbackData();
            if (passPort == null)
            {
                data.res = -2;
                data.errMsg = "www return empty";

                cb(data);
                return;
            }

            // Form fields are copied from the passport JSON with ToString, so timestamp, userName,
            // key and U_ID must all be present in returnObjs.
            UnityEngine.WWWForm form = new UnityEngine.WWWForm();
            form.AddField("Udid", m_UDID);
            form.AddField("time", passPort["timestamp"].ToString());
            form.AddField("UserName", passPort["userName"].ToString());
            form.AddField("Origin", m_strOrigin);
            form.AddField("key", passPort["key"].ToString());
            // The passport's U_ID value, not the user's password, is what goes into the Password
            // field.
            form.AddField("Password", passPort["U_ID"].ToString());
            // Devicetoken is always sent empty.
            form.AddField("Devicetoken", string.Empty);
            // Unlike the httpService.do calls, these two requests go through
            // HttpClient.Instance.Request with a relative path and a response delegate instead of
            // a coroutine here.
            HttpClient.Instance.Request("login.php?do=PassportLogin", form, new HttpClient.OnResponse((Response loginret) =>
            {
                if (loginret.Success)
                {
                    // GetUserinfo is sent only after PassportLogin reports success, and it carries
                    // no form body (a null WWWForm).
                    HttpClient.Instance.Request("user.php?do=GetUserinfo&OpenCardChip=1", (UnityEngine.WWWForm)null, new HttpClient.OnResponse((Response getUserinforet) =>
                    {
                        if (getUserinforet.Success)
                        {
                            // The Uid from the user info becomes gameRoleId for the in-game bind.
                            string r_uid = getUserinforet.Data["Uid"].ToString();
                            DebugLog.Log("m_userService.BindEmail : " + name + "  " + r_uid + "  " + email);
                            // The account name comes from the passport, which matters on the UDID
                            // path, where name is empty. The name argument appears only in the log
                            // line. The result of the in-game bind is forwarded to cb unchanged.
                            BindEmailInGame(passPort["userName"].ToString(), r_uid, email, (bindEmailInGame) => { cb(bindEmailInGame); });
                        }
                        else
                        {
                            // res -5 is also used for the PassportLogin failure below, and errMsg
                            // tells the two apart.
                            data.res = -5;
                            data.errMsg = "GetUserinfo err";

                            cb(data);
                        }
                    }));
                }
                else
                {
                    data.res = -5;
                    data.errMsg = "PassportLogin err";

                    cb(data);
                }
            }));
        }

        /// <summary>
        /// Binds newEmail to the account for a given game role id. BindEmail uses it as its last
        /// step, but it can also be called on its own.
        /// </summary>
        public static void BindEmailInGame(string username, string gameRoleId, string newEmail, PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_BindEmailInGame(username, gameRoleId, newEmail, cb));
        }

        /// <summary>
        /// Posts under "bindEmailJson" with gameRoleId in place of a password. The reply is
        /// forwarded without checking returnCode.
        /// </summary>
        private static IEnumerator _BindEmailInGame(string username, string gameRoleId, string newEmail, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["userName"] = username;
            jsCallpass["callPara"]["gameName"] = m_strGameName;
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["callPara"]["gameRoleId"] = gameRoleId;
            jsCallpass["callPara"]["newEmail"] = newEmail;
            jsCallpass["callPara"]["locale"] = m_strLocale;
            jsCallpass["serviceName"] = "bindEmailJson";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }
            JsonData obj = HttpClient.Instance.Process(www, false);
            if (obj == null)
            {
                data.res = -2;
                data.errMsg = "www return empty";
                cb(data);
                yield break;
            }

            data.res = 0;
            data.data = obj;
            cb(data);
        }

        /// <summary>
        /// Binds an email using the account password instead of a game role id, under "bindEmail".
        /// </summary>
        public static void BindEmailOutGame(string username, string userPassword, string newEmail, PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_BindEmailOutGame(username, userPassword, newEmail, cb));
        }

        private static IEnumerator _BindEmailOutGame(string username, string userPassword, string newEmail, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["userName"] = username;
            jsCallpass["callPara"]["gameName"] = m_strGameName;
            jsCallpass["callPara"]["udid"] = m_UDID;
            // The password goes in the same userPassword key used by login and changePwd.
            jsCallpass["callPara"]["userPassword"] = userPassword;
            jsCallpass["callPara"]["newEmail"] = newEmail;
            jsCallpass["callPara"]["locale"] = m_strLocale;
            jsCallpass["serviceName"] = "bindEmail";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                JsonData obj = HttpClient.Instance.Process(www, false);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                data.res = 0;
                data.data = obj;
                cb(data);
        }

        /// <summary>
        /// Sends only userName under "checkEmailIsExists", with no device or game values. The
        /// answer is left in data for the caller to read.
        /// </summary>
        public static void CheckEmailIsExists(string username, PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_CheckEmailIsExists(username, cb));
        }

        private static IEnumerator _CheckEmailIsExists(string username, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["userName"] = username;
            jsCallpass["serviceName"] = "checkEmailIsExists";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                JsonData obj = HttpClient.Instance.Process(www, false);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                data.res = 0;
                data.data = obj;
                cb(data);
        }

        /// <summary>
        /// Checks a captcha answer on its own. Registration sends the same two fields again along
        /// with the account data.
        /// </summary>
        public static void CheckCaptcha(string captchaChallenge, string captchaResponse, PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_CheckCaptcha(captchaChallenge, captchaResponse, cb));
        }

        private static IEnumerator _CheckCaptcha(string captchaChallenge, string captchaResponse, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["callPara"]["gameName"] = m_strGameName;
            jsCallpass["callPara"]["locale"] = m_strLocale;
            jsCallpass["callPara"]["captchaChallenge"] = captchaChallenge;
            jsCallpass["callPara"]["captchaResponse"] = captchaResponse;
            jsCallpass["serviceName"] = "checkCaptcha";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                JsonData obj = HttpClient.Instance.Process(www, false);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                data.res = 0;
                data.data = obj;
                cb(data);
        }

        public static void GetServerList(PassPortCallback cb)
        {
            GameClient.Instance.StartCoroutine(_GetServerList(cb));
        }

        /// <summary>
        /// Asks under "getLoginGameServers" using only the device, game and locale values. The
        /// parsed reply is passed to cb unchanged.
        /// </summary>
        private static IEnumerator _GetServerList(PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();
            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["callPara"]["gameName"] = m_strGameName;
            jsCallpass["callPara"]["locale"] = m_strLocale;
            jsCallpass["serviceName"] = "getLoginGameServers";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;
            CallbackData data = new CallbackData();

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }

                JsonData obj = HttpClient.Instance.Process(www, false);
                if (obj == null)
                {
                    data.res = -2;
                    data.errMsg = "www return empty";
                    cb(data);
                    yield break;
                }

                data.res = 0;
                data.data = obj;
                cb(data);
        }

        /// <summary>
        /// Logs the quantity, product and channel before starting the request, but not the acc or
        /// pwd arguments.
        /// </summary>
        public static void YiBaoPay(string acc, string pwd, string num, string productId, string payChannel, PassPortCallback cb)
        {
            DebugLog.Log("YiBaoPay  " + num + "   " + productId + "   " + payChannel);
            GameClient.Instance.StartCoroutine(_YiBaoPay(acc, pwd, num, productId, payChannel, cb));
        }

        /// <summary>
        /// Reads the current user's name and UID from UserData.Instance.Info, so that user data
        /// must be loaded before this is called.
        /// </summary>
        private static IEnumerator _YiBaoPay(string acc, string pwd, string num, string productId, string payChannel, PassPortCallback cb)
        {
            JsonData jsCallpass = new JsonData();

            jsCallpass["callPara"] = new JsonData();
            jsCallpass["callPara"]["udid"] = m_UDID;
            jsCallpass["callPara"]["gameName"] = m_strGameName;

            // num is sent twice, as quantity and as pa7CardAmt, so both fields always carry the
            // same value. acc and pwd fill pa8CardNo and pa9CardPwd.
            jsCallpass["callPara"]["quantity"] = num;
            jsCallpass["callPara"]["userName"] = UserData.Instance.Info.UserName;
            jsCallpass["callPara"]["gameRoleId"] = UserData.Instance.Info.UID;
            jsCallpass["callPara"]["pa8CardNo"] = acc;
            jsCallpass["callPara"]["pa9CardPwd"] = pwd;
            jsCallpass["callPara"]["pa7CardAmt"] = num;
            jsCallpass["callPara"]["productId"] = productId;
            jsCallpass["callPara"]["payChannel"] = payChannel;

            jsCallpass["serviceName"] = "yeepayJson";

            var www = new UnityEngine.WWW(GameClient.Instance.m_strPassPortLoginURL + "httpService.do", System.Text.Encoding.UTF8.GetBytes(jsCallpass.ToJson()));
            yield return www;

            CallbackData data = new CallbackData();
            if (!string.IsNullOrEmpty(www.error))
            {
                DebugLog.Log(www.error);
                data.res = -1;
                data.errMsg = www.error;
                cb(data);
                yield break;
            }
            JsonData obj = HttpClient.Instance.Process(www, false);
            if (obj == null)
            {
                data.res = -2;
                data.errMsg = "www return empty";
                cb(data);
                yield break;
            }

            data.res = 0;
            data.data = obj;
            // As with the other calls that are not logins, the reply is forwarded without looking
            // at returnCode.
            cb(data);
        }
    }
}
