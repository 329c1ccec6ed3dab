/*
 * Holds server-driven feature switches fetched as JSON from GameClient's online config URL.
 * Refresh stores the reply and then runs each Set step. Most steps read one section, pick the
 * entry for the current channel or the default one, and update a private field that a read-only
 * property exposes. Until a fetch succeeds the fields keep their built-in defaults. After repeated
 * failures, a bundled local file is loaded into Data only.
 */
using UnityEngine;
using LitJson;

class OnlineConfig : Singleton<OnlineConfig>
{
    /// <summary>
    /// Last loaded config; every Set step returns early while it is null.
    /// </summary>
    private JsonData m_pobjData;
    /// <summary>
    /// Counts failed fetches for the retry limit in Refresh.
    /// </summary>
    private int m_iRequestTime;

    /// <summary>
    /// Built-in defaults, used until a successful fetch overwrites them.
    /// </summary>
    private bool m_bOpenAliPay = true;
    private bool m_bOpenMSPay = true;
    private bool m_bShowMSWarning;
    private bool m_bLimitLv6Chat = true;
    private bool m_bLimitGiftCode = true;
    private int m_iGuideBattle = 1;
    private bool m_isActivities = true;
    private int m_iAvaterNum = 0;

    public OnlineConfig()
    {
    }

    public void Refresh()
    {
        string url = GameClient.Instance.m_strOnlineConfigURL;
        HttpClient.Instance.RequestUrl(url, null, ret =>
        {
            if (ret.Success)
            {
                m_pobjData = ret.Data;
                DebugLog.Log("OnlineConfig request success");
                DebugLog.Log(m_pobjData.ToJson());
                SetUpdateApp();
                SetPaySwitch();
                SetHttpTimeout();
                SetLimitLv6Chat();
                SetLimitGiftCode();
                SetGuideBattle();
                SetActivities();
                SetAvater ();
            }
            else
            {
                // Retries while the counter is below 3. The first failure finds 0, and after three
                // retries the fourth failure falls through, resets the counter and loads
                // Language/online_config, keeping only its data object. The Set steps do not run
                // on this path, so the properties keep their defaults or earlier values.
                if (m_iRequestTime < 3)
                {
                    Refresh();
                    ++m_iRequestTime;
                }
                else
                {
                    m_iRequestTime = 0;
                    m_pobjData = FileUtils.ReadResourceTextToJson("Language/online_config");
                    m_pobjData = m_pobjData["data"];
                    DebugLog.Log("OnlineConfig load local");
                    DebugLog.Log(m_pobjData.ToJson());
                }
            }
        });
    }

    public JsonData Data
    {
        get { return m_pobjData; }
    }

    public bool OpenAliPay
    {
        get { return m_bOpenAliPay; }
    }

    public bool OpenMSPay
    {
        get { return m_bOpenMSPay; }
    }

    public bool ShowMSWarning
    {
        get { return m_bShowMSWarning; }
    }

    public bool LimitLv6Chat
    {
        get { return m_bLimitLv6Chat; }
    }
    
    public bool LimitGiftCode
    {
        get { return m_bLimitGiftCode; }
    }

    public bool LimitActivities
    {
        get { return m_isActivities; }
    }

    public int GuideBattle
    {
        get { return m_iGuideBattle;}
    }

    public int AvaterNum
    {
        get { return m_iAvaterNum;}
    }

    public void SetUpdateApp()
    {
        if (m_pobjData == null)
        {
            return;
        }
       
        // Acts only while LoginRegisterUI is open, and assumes the top UI layer is the one
        // carrying the LoginRegisterUI component.
        if (!UISystem.Instance.InLayer("LoginRegisterUI"))
        {
            return;
        }
        JsonData jsonUpdateApp = m_pobjData["UpdateApp"];
        var uiLoginRegister = UISystem.Instance.Top.GetComponent<LoginRegisterUI>();
        uiLoginRegister.UpdateApp(jsonUpdateApp);
    }

    private void SetPaySwitch()
    {
        if (m_pobjData == null)
        {
            return;
        }
        JsonData jsonPaySwitch = m_pobjData["PaySwitch"];

        // Each pay switch is true only when its value equals 1; any other value turns it off.
        m_bOpenAliPay = jsonPaySwitch["alipay"].Equals(1);
        m_bOpenMSPay = jsonPaySwitch["mspay"].Equals(1);
        m_bShowMSWarning = jsonPaySwitch["mspay_warning"].Equals(1);
    }

    private void SetHttpTimeout()
    {
        if (m_pobjData == null)
        {
            return;
        }
        // Both values are parsed from their string form, so the section needs http and battle
        // entries that float.Parse accepts.
        HttpClient.Instance.Timeout = float.Parse(m_pobjData["HttpTimeout"]["http"].ToString());
        HttpClient.Instance.BattleTimeout = float.Parse(m_pobjData["HttpTimeout"]["battle"].ToString());
    }

    private void SetLimitLv6Chat()
    {
        if (m_pobjData == null)
        {
            return;
        }
        int iStyle = 0;
        JsonData jsonLv6Chat = m_pobjData["Lv6Chat"];
        string strChannel = GameClient.Instance.m_strUmengChannel;
        // An entry keyed by the current channel overrides default. For example, style 0 under this
        // channel turns the limit on, while a default style of 2 leaves it off for other channels.
        if (jsonLv6Chat.Contains(strChannel))
        {
            iStyle = int.Parse(jsonLv6Chat[strChannel]["style"].ToString());
        }
        else
        {
            iStyle = int.Parse(jsonLv6Chat["default"]["style"].ToString());
        }
		m_bLimitLv6Chat = (0 == iStyle) ? true : false;
    }
    
    private void SetLimitGiftCode()
    {
        if (m_pobjData == null)
        {
            return;
        }
        int iStyle = 0;
        JsonData jsonGiftCode = m_pobjData["GiftCode"];
        string strChannel = GameClient.Instance.m_strUmengChannel;
        if (jsonGiftCode.Contains(strChannel))
        {
            iStyle = int.Parse(jsonGiftCode[strChannel]["style"].ToString());
        }
        else
        {
            iStyle = int.Parse(jsonGiftCode["default"]["style"].ToString());
        }
		m_bLimitGiftCode = (0 == iStyle) ? true : false;
    }

    private void SetGuideBattle()
    {
        if (m_pobjData == null)
        {
            return;
        }
        JsonData jsonGuideBattle = m_pobjData["GuideBattle"];
        string strChannel = GameClient.Instance.m_strUmengChannel;

        if (jsonGuideBattle.Contains(strChannel))
        {
            // Stored as read, unlike the other switches, which become booleans.
            m_iGuideBattle = int.Parse(jsonGuideBattle[strChannel]["style"].ToString());
        }
        else
        {
            m_iGuideBattle = int.Parse(jsonGuideBattle["default"]["style"].ToString());
        }
    }

    private void SetActivities()
    {
        if (m_pobjData == null)
        {
            return;
        }
        int iStyle = 1;
        JsonData jsonActivities = m_pobjData["Activities"];
        string strChannel = GameClient.Instance.m_strUmengChannel;
        if (jsonActivities.Contains(strChannel))
        {
            iStyle = int.Parse(jsonActivities[strChannel]["style"].ToString());
        }
        else
        {
            iStyle = int.Parse(jsonActivities["default"]["style"].ToString());
        }
        // Reversed compared with the limit switches: style 1 turns activities on, and any other
        // value turns them off.
        m_isActivities = (iStyle == 1) ? true : false;

    }

    private void SetAvater()
    {
        if (m_pobjData == null)
        {
            return;
        }
        JsonData jsonAvater = m_pobjData["Avatar"];
        // Ignores the channel and always reads the style of the avatar entry.
        int style = int.Parse(jsonAvater["avatar"]["style"].ToString());
        m_iAvaterNum = style;
    }
}
