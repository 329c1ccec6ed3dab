/*
 * Talks to an account passport web service. Init stores the device and game parameters and fetches
 * the server list, and every request posts a form with those parameters to the passport URL
 * followed by an endpoint name. The selected server id lives in a static field: once the list
 * arrives it becomes the saved id if that id is listed, else the recommended one, and the host and
 * chat properties read that server's entry. Login, password change and binding pass through
 * SavePassport, which stores any returned puinfo before the caller's callback runs.
 */
using UnityEngine;
using LitJson;

namespace Renbemex
{
    public static class SPP
    {
        /// <summary>
        /// PlayerPrefs key under which the chosen server id persists between runs.
        /// </summary>
        private const string m_cstrSaveServerKey = "SPP_ServerId";

        private static string m_strPassportUrl = string.Empty;
        private static string m_strUDID = string.Empty;
        private static string m_strClientType = string.Empty;
        private static string m_strGameName = string.Empty;
        private static string m_strLocale = string.Empty;
        private static string m_strOrigin = string.Empty;
        private static string m_strSelectServerId = string.Empty;

        /// <summary>
        /// The parsed server list reply, null until Init's request succeeds; FindServer and
        /// CommendServer read it.
        /// </summary>
        public static JsonData m_serverlist_data;

        public static void Init(string passportUrl, string udid, string clientType, string gameName, string locale, string origin)
        {
            m_strPassportUrl = passportUrl;
            m_strUDID = udid;
            m_strClientType = clientType;
            m_strGameName = gameName;
            m_strLocale = locale;
            m_strOrigin = origin;
            // Cleared first, so until the new list arrives every server lookup gives null and
            // ServerInfo is null.
            m_serverlist_data = null;
            m_strSelectServerId = string.Empty;

            // The list and the selection are only set in this callback; until it runs,
            // SelectServerId stays empty.
            Request("serverlist", NewForm(), delegate(Response ret)
            {
                if (!ret.Success)
                {
                    // On failure the list stays null, so server lookups keep giving null.
                    DebugLog.LogError("SPP server list failed: " + ret.ErrorMessage);
                    return;
                }
                m_serverlist_data = ret.Data;
                // A saved id that is no longer listed falls back to CommendServer, which may
                // itself be null.
                m_strSelectServerId = ServerIDIsValid(SaveServerId) ? SaveServerId : CommendServer;
            });
        }

        public static string SelectServerId
        {
            get { return m_strSelectServerId; }
            // Not checked against the list and not saved; SaveServerId persists an id separately.
            set { m_strSelectServerId = value; }
        }

        public static string SaveServerId
        {
            // Empty string when nothing has been saved.
            get { return PlayerPrefs.GetString(m_cstrSaveServerKey, string.Empty); }
            set
            {
                PlayerPrefs.SetString(m_cstrSaveServerKey, value);
                // Written to disk at once rather than when the application quits.
                PlayerPrefs.Save();
            }
        }

        public static string CommendServer
        {
            get
            {
                if (m_serverlist_data == null)
                {
                    return null;
                }
                // A "commend" field wins; otherwise the last "serverlist" entry is taken, e.g. ids
                // 1, 2, 3 give "3".
                if (m_serverlist_data.Contains("commend") && m_serverlist_data["commend"] != null)
                {
                    return m_serverlist_data["commend"].ToString();
                }
                JsonData list = m_serverlist_data["serverlist"];
                return list != null && list.Count > 0 ? list[list.Count - 1]["ServerId"].ToString() : null;
            }
        }

        /// <summary>
        /// Null when there is no recommendation or it is not in the list.
        /// </summary>
        public static JsonData NewServer
        {
            get { return FindServer(CommendServer); }
        }

        public static JsonData ServerInfo
        {
            get { return FindServer(m_strSelectServerId); }
        }

        /// <summary>
        /// False for a null or empty id and before the list has loaded.
        /// </summary>
        public static bool ServerIDIsValid(string serverId)
        {
            return FindServer(serverId) != null;
        }

        /// <summary>
        /// These read the selected entry and throw a NullReferenceException while ServerInfo is
        /// null (no list yet, or an unlisted id).
        /// </summary>
        public static string ServerName
        {
            get { return ServerInfo["ServerName"].ToString(); }
        }

        public static string GSHost
        {
            get { return ServerInfo["GSHost"].ToString(); }
        }

        public static string ChatUrl
        {
            get { return ServerInfo["ChatUrl"].ToString(); }
        }

        public static string ChatPort
        {
            get { return ServerInfo["ChatPort"].ToString(); }
        }

        public static void LoginByUdid(HttpClient.OnResponse cb)
        {
            WWWForm form = NewForm();
            form.AddField("ServerId", m_strSelectServerId);
            Request("loginbyudid", form, SavePassport(cb));
        }

        public static void LoginByUserName(string username, string password, HttpClient.OnResponse cb)
        {
            WWWForm form = NewForm();
            form.AddField("ServerId", m_strSelectServerId);
            form.AddField("userName", username);
            form.AddField("userPassword", password);
            Request("login", form, SavePassport(cb));
        }

        /// <summary>
        /// Uses the serverId argument rather than the selection, and skips SavePassport, so no
        /// puinfo is stored from this reply.
        /// </summary>
        public static void RegistUserName(string username, string password, string serverId, HttpClient.OnResponse cb)
        {
            WWWForm form = NewForm();
            form.AddField("ServerId", serverId);
            form.AddField("userName", username);
            form.AddField("userPassword", password);
            Request("register", form, cb);
        }

        public static void FindPassword(string username, HttpClient.OnResponse cb)
        {
            WWWForm form = NewForm();
            form.AddField("userName", username);
            Request("findpassword", form, cb);
        }

        public static void ChangePwd(string oldPassword, string newPassword, HttpClient.OnResponse cb)
        {
            // Adds the stored passport's PUID, PSign and PTime; with none stored, only the common
            // fields are sent.
            WWWForm form = SignedForm();
            form.AddField("oldPassword", oldPassword);
            form.AddField("newPassword", newPassword);
            Request("changepassword", form, SavePassport(cb));
        }

        public static void BindAccount(string username, string password, HttpClient.OnResponse cb)
        {
            WWWForm form = SignedForm();
            form.AddField("userName", username);
            form.AddField("userPassword", password);
            Request("bindaccount", form, SavePassport(cb));
        }

        /// <summary>
        /// Compares each entry's ServerId text exactly (ordinal, case-sensitive); the first match
        /// wins, and a null list skips the loop and gives null.
        /// </summary>
        private static JsonData FindServer(string serverId)
        {
            if (m_serverlist_data == null || string.IsNullOrEmpty(serverId))
            {
                return null;
            }
            JsonData list = m_serverlist_data["serverlist"];
            for (int i = 0; list != null && i < list.Count; i++)
            {
                if (list[i]["ServerId"].ToString().Equals(serverId))
                {
                    return list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The common fields sent with every request; each call builds a fresh form.
        /// </summary>
        private static WWWForm NewForm()
        {
            WWWForm form = new WWWForm();
            form.AddField("udid", m_strUDID);
            form.AddField("gameName", m_strGameName);
            form.AddField("clientType", m_strClientType);
            form.AddField("locale", m_strLocale);
            form.AddField("origin", m_strOrigin);
            return form;
        }

        private static WWWForm SignedForm()
        {
            WWWForm form = NewForm();
            if (UserPassportData.m_spp_info != null)
            {
                form.AddField("PUID", UserPassportData.m_spp_info.PUID);
                form.AddField("PSign", UserPassportData.m_spp_info.PSign);
                form.AddField("PTime", UserPassportData.m_spp_info.PTime);
            }
            return form;
        }

        /// <summary>
        /// A successful reply with "puinfo" is serialized back to JSON and stored before cb runs,
        /// so cb already sees the new passport; cb may be null.
        /// </summary>
        private static HttpClient.OnResponse SavePassport(HttpClient.OnResponse cb)
        {
            return delegate(Response ret)
            {
                if (ret.Success && ret.Data != null && ret.Data.Contains("puinfo"))
                {
                    UserPassportData.writeSPP(ret.Data["puinfo"].ToJson());
                }
                if (cb != null)
                {
                    cb(ret);
                }
            };
        }

        private static void Request(string path, WWWForm form, HttpClient.OnResponse cb)
        {
            // The path is appended as is, so the URL given to Init must end with its separator,
            // e.g. a base ending in "/api/" gives "/api/login".
            HttpClient.Instance.RequestUrl(m_strPassportUrl + path, form, cb);
        }
    }
}
