/*
 * Keeps the one persistent client object. At wake it reads the build settings and server URLs,
 * fixes a device id in PlayerPrefs, and afterwards tracks the server's patch version from every
 * HTTP response. Instance finds or creates the object, Awake destroys any second copy, and Update
 * drives Loom's queue and the UI system each frame. It also offers deferred callbacks, scene
 * loading with UI hooks, logout, a server-time offset and garbage collection. LoadSettings must
 * run before the SPP and passport setup in Awake, since the SPP call reads the URLs and device id
 * it sets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class GameClient : MonoBehaviour
{
    /// <summary>
    /// Selects the login flow; the settings file names it, and Enum.Parse maps the name here.
    /// </summary>
    public enum LoginEntry
    {
        Spp = 0,
        Master = 1,
        Passport = 2,
    }

    public enum MasterPlatform
    {
        Rodcell,
        TXWY,
        IOS_TXWY,
        UC,
        KY,
        PP,
        IOS_91,
        As,
        Xy,
        Android91,
        BaiduDk,
        Anzhi,
        XiaoMi,
        Android360,
        LenovoStore,
        Oppo,
        WDJ,
        DL,
        Huawei,
        Meizu,
        Vivo,
        Kudong,
        Baidu,
        YXGame,
        LenovoNew,
        Youku,
        Wellevo,
        QQ_MSDK,
        YKH,
    }

    public enum SppLoginSdkPlatform
    {
        Haima,
    }

    // The link to the channel SDK of the build; the SDK gets the back key first when it has a window of its own open.
    public class SdkConnector
    {
        public bool OnBackKeyPressed()
        {
            return false;
        }
    }

    private const string SETTINGS_FILE = "settings";
    private const string PREFS_UDID = "UDID";
    private const string PREFS_HTTP_VERSION = "HttpVersion";

    private static GameClient s_Instance = null;

    public string m_strGameVersion;
    public string m_strGameFullVersion;
    public string m_strGameName;
    public string m_strLanguage;
    public string m_strLocale;
    public string m_strOrigin;
    public string m_strClientType;
    public string m_strUmengChannel;
    public string m_strSupportEmail;
    public LoginEntry m_eLoginEngry;

    public string m_strHost;
    public string m_strPassPortLoginURL;
    public string m_strMasterLoginURL;
    public string m_strPleasureGroundURL;
    public string m_strAliDoPayUrl;
    public string m_strALIPayListUrl;
    public string m_strOnlineConfigURL;

    public string m_deviceMac;
    public bool configLoaded = false;
    public bool LogoutBySDK = false;

    public int m_n32MapStageNum = 8;
    public bool IsLocalTest = false;
    public bool m_bFakeVIP = false;
    public bool m_bDebugPlat = false;
    public bool m_bConnectTcp = false;
    public bool m_bGuideStepSimulate = false;
    public bool DynamicUpgrading = false;
    public bool QuitIfUpdateFailed = false;

    private string m_strUDID;
    private string m_strHttpVersion = string.Empty;
    /// <summary>
    /// Server clock minus local clock, set through ServerTime.
    /// </summary>
    private TimeSpan m_tsServerTimeOffset = TimeSpan.Zero;
    private List<MasterPlatform> m_listMasterPlatforms = new List<MasterPlatform>();
    private List<SppLoginSdkPlatform> m_listSppLoginSdkPlatforms = new List<SppLoginSdkPlatform>();
    private SdkConnector m_pobjConnector = new SdkConnector();

    public static GameClient Instance
    {
        get
        {
            // Falls back to any GameClient in the scene, then to a new object; the new component's
            // Awake runs during AddComponent and registers it first.
            if (null == s_Instance)
            {
                s_Instance = FindObjectOfType(typeof(GameClient)) as GameClient;
                if (null == s_Instance)
                {
                    GameObject obj = new GameObject("GameClient");
                    s_Instance = obj.AddComponent<GameClient>();
                }
            }
            return s_Instance;
        }
    }

    public bool isSpp
    {
        get { return m_eLoginEngry == LoginEntry.Spp; }
    }

    public bool isMaster
    {
        get { return m_eLoginEngry == LoginEntry.Master; }
    }

    public bool isPassport
    {
        get { return m_eLoginEngry == LoginEntry.Passport; }
    }

    public string UDID
    {
        get { return m_strUDID; }
    }

    public string hycltver
    {
        get { return m_strGameVersion; }
    }

    public string Param
    {
        // Query-string suffix, such as "&lang=en&plat=x" for language "en" and origin "x".
        get { return "&lang=" + m_strLanguage + "&plat=" + m_strOrigin; }
    }

    public SdkConnector Connector
    {
        get { return m_pobjConnector; }
    }

    public DateTime ServerTime
    {
        get { return DateTime.Now + m_tsServerTimeOffset; }
        // Only the offset is stored, so ServerTime keeps advancing with the local clock: setting
        // 12:00:05 when the local clock reads 12:00:00 makes every later read run 5 seconds ahead.
        set { m_tsServerTimeOffset = value - DateTime.Now; }
    }

    public string HttpVersion
    {
        get { return m_strHttpVersion; }
    }

    public string LocalHttpVersion
    {
        get { return PlayerPrefs.GetString(PREFS_HTTP_VERSION, string.Empty); }
    }

    public bool HasNewVersion
    {
        // True once a response has reported a version differing from the one saved by
        // UppdatePatchVersion; false while no response has reported one.
        get { return !string.IsNullOrEmpty(m_strHttpVersion) && m_strHttpVersion != LocalHttpVersion; }
    }

    void Awake()
    {
        // A second GameClient, such as one in a reloaded scene, destroys itself so the first keeps
        // its state.
        if (null != s_Instance && this != s_Instance)
        {
            Destroy(gameObject);
            return;
        }

        s_Instance = this;
        DontDestroyOnLoad(gameObject);

        LoadSettings();
        // Every HTTP response passes through OnResponse, which records the server's version.
        HttpClient.Instance.SetFilter(OnResponse);

        if (isSpp)
        {
            Renbemex.SPP.Init(m_strPassPortLoginURL, UDID, m_strClientType, m_strGameName, m_strLocale, m_strOrigin);
        }
        UserPassportData.Init();
    }

    void Update()
    {
        // Runs Loom's queued work, then updates the UI unless a UI change is in progress.
        Loom.RunQueued();

        if (!UISystem.Instance.InChanging)
        {
            UISystem.Instance.OnUpdate();
        }
    }

    // Settings come from Resources/settings; the environment variables GAME_HOST, PASSPORT_URL, MASTER_URL,
    // PLAYGROUND_URL and ONLINE_CONFIG_URL, when set, replace the server URLs of the file (the pay URLs on the game's
    // host follow GAME_HOST).
    private void LoadSettings()
    {
        // A missing key or a value of the wrong type fails here: the string casts and Enum.Parse
        // throw rather than fall back to a default.
        JsonData settings = FileUtils.ReadResourceTextToJson(SETTINGS_FILE);

        m_strGameVersion = (string)settings["m_strGameVersion"];
        m_strGameFullVersion = m_strGameVersion;
        m_strGameName = (string)settings["m_strGameName"];
        m_strLanguage = (string)settings["m_strLanguage"];
        m_strLocale = (string)settings["m_strLocale"];
        m_strOrigin = (string)settings["m_strOrigin"];
        m_strClientType = (string)settings["m_strClientType"];
        m_strUmengChannel = (string)settings["m_strUmengChannel"];
        m_strSupportEmail = (string)settings["m_strSupportEmail"];
        m_eLoginEngry = (LoginEntry)Enum.Parse(typeof(LoginEntry), (string)settings["m_eLoginEngry"]);

        JsonData platforms = settings["m_listMasterPlatforms"];
        for (int i = 0; i < platforms.Count; ++i)
        {
            m_listMasterPlatforms.Add((MasterPlatform)Enum.Parse(typeof(MasterPlatform), (string)platforms[i]));
        }
        platforms = settings["m_listSppLoginSdkPlatforms"];
        for (int i = 0; i < platforms.Count; ++i)
        {
            m_listSppLoginSdkPlatforms.Add((SppLoginSdkPlatform)Enum.Parse(typeof(SppLoginSdkPlatform), (string)platforms[i]));
        }

        m_strHost = ServerUrl(settings, "m_strHost", "GAME_HOST");
        m_strPassPortLoginURL = ServerUrl(settings, "m_strPassPortLoginURL", "PASSPORT_URL");
        m_strMasterLoginURL = ServerUrl(settings, "m_strMasterLoginURL", "MASTER_URL");
        m_strPleasureGroundURL = ServerUrl(settings, "m_strPleasureGroundURL", "PLAYGROUND_URL");
        // Pay URLs keep their paths but swap the file's host for the chosen one: with host "a"
        // replaced by "b", "a/pay" becomes "b/pay".
        m_strAliDoPayUrl = ((string)settings["m_strAliDoPayUrl"]).Replace((string)settings["m_strHost"], m_strHost);
        m_strALIPayListUrl = ((string)settings["m_strALIPayListUrl"]).Replace((string)settings["m_strHost"], m_strHost);
        m_strOnlineConfigURL = ServerUrl(settings, "m_strOnlineConfigURL", "ONLINE_CONFIG_URL");

        // The first run stores a new GUID as 32 hex digits; later runs reuse it, so the id lasts
        // as long as PlayerPrefs does.
        if (!PlayerPrefs.HasKey(PREFS_UDID))
        {
            PlayerPrefs.SetString(PREFS_UDID, Guid.NewGuid().ToString("N"));
            PlayerPrefs.Save();
        }
        m_strUDID = PlayerPrefs.GetString(PREFS_UDID);
        m_deviceMac = m_strUDID;

        configLoaded = true;
    }

    private static string ServerUrl(JsonData settings, string strKey, string strEnvName)
    {
        string strUrl = Environment.GetEnvironmentVariable(strEnvName);
        // An unset or empty variable falls back to the file's value.
        return string.IsNullOrEmpty(strUrl) ? (string)settings[strKey] : strUrl;
    }

    private void OnResponse(Response ret)
    {
        // Responses without a version leave the last known one in place.
        if (null != ret.Version)
        {
            m_strHttpVersion = ret.Version.ToString();
        }
    }

    public bool hasPlatform(MasterPlatform ePlatform)
    {
        return m_listMasterPlatforms.Contains(ePlatform);
    }

    public bool hasPlatform(SppLoginSdkPlatform ePlatform)
    {
        return m_listSppLoginSdkPlatforms.Contains(ePlatform);
    }

    public void NextTick(Callback cb)
    {
        // Zero delay waits one frame, so the callback never runs inside the caller.
        StartCoroutine(Tick(cb, 0f));
    }

    public void NextTick(Callback cb, float fDelay)
    {
        StartCoroutine(Tick(cb, fDelay));
    }

    private IEnumerator Tick(Callback cb, float fDelay)
    {
        if (fDelay > 0f)
        {
            yield return new WaitForSeconds(fDelay);
        }
        else
        {
            yield return null;
        }

        cb();
    }

    public void LoadScene(string strName)
    {
        UISystem.Instance.OnPreChangeScene();
        // The post-change hook runs a frame later, from a coroutine on this object, which is kept
        // across scenes.
        Application.LoadLevel(strName);
        StartCoroutine(PostChangeScene());
    }

    private IEnumerator PostChangeScene()
    {
        yield return null;

        UISystem.Instance.OnPostChangeScene();
    }

    public void Logout()
    {
        // The chat connection is closed only when a ChatCenter exists.
        if (null != FindObjectOfType(typeof(ChatCenter)))
        {
            MsgHandler.Instance.Disconnect();
        }
        // User, guide and cookie state are cleared before returning to the login scene.
        UserData.Instance.Clear();
        GuideSystem.Instance.Clear();
        HttpClient.Instance.ClearCookie();
        LoadScene("login");
    }

    public void UppdatePatchVersion()
    {
        // Saves the server's version as the local one, so HasNewVersion is false until a different
        // version is reported.
        PlayerPrefs.SetString(PREFS_HTTP_VERSION, m_strHttpVersion);
        PlayerPrefs.Save();
    }

    public void payBackRefreshUserInfo()
    {
        UserData.Instance.RequestUserInfo();
    }

    // Analytics start: the Umeng SDK of this build keeps no session.
    public void InitUmeng()
    {
    }

    public void GC()
    {
        // Deferred by one frame; ImmediateGC unloads unused assets first, then runs the managed
        // collector.
        NextTick(ImmediateGC);
    }

    public void ImmediateGC()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public static void ShareResultHandler(int ret)
    {
        DebugLog.Log("Share finished with " + ret);
    }
}
