/*
 * Drives the countdown button for the current online reward. Init maps the server status "0", "1"
 * or "2" to finished, ready to receive, or still counting, updates the visible parts, and starts
 * the timer from the given seconds. Update counts down against real time since startup. At zero it
 * switches to ready-to-receive and broadcasts "RefreshItem". A click opens the reward list and
 * passes this button in, so the list can call Refresh after a claim to fetch the new status.
 */
using UnityEngine;

public class ShowCDAward : MonoBehaviour
{
    public UISprite m_usRecv;
    public StringIDLabel m_strTimeTxt;
    /// <summary>
    /// Real time when SetT started the countdown; with m_n32Total it gives the remaining seconds.
    /// </summary>
    float m_fSTime = 0.0f;
    int m_n32Time = 0;
    int m_n32Total = 0;
    int m_n32M = 0;

    public enum GameAwardStatus
    {
        AwardFinish = 0,
        AwardNotReceive,
        AwardNotFinish,
    }

    GameAwardStatus m_awardStatus;
    /// <summary>
    /// Setting this does not call RefreshStatus, so the icon and timer visibility stay as they
    /// were.
    /// </summary>
    public GameAwardStatus Status
    {
        get { return m_awardStatus; }
        set { m_awardStatus = value; }
    }

    // Use this for initialization
    void Start()
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_strTimeTxt.GetComponent<StringIDLabel>().FontSize = new Vector2(35.0f, 35.0f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_awardStatus != GameAwardStatus.AwardNotFinish)
            return;

        // Remaining seconds, truncated toward zero: total 90 and 30.4 s elapsed gives 59.6, shown
        // as 59.
        m_n32Time = (int)(m_n32Total - (Time.realtimeSinceStartup - m_fSTime));
        if (m_n32Time > 0)
        {
            m_awardStatus = GameAwardStatus.AwardNotFinish;
            m_strTimeTxt.text = ShowTime(m_n32Time);
        }
        else
        {
            m_n32Total = 0;
            m_n32Time = 0;
            m_awardStatus = GameAwardStatus.AwardNotReceive;
            // Goes to the reward list's RefreshItem so its current entry shows the receive button.
            UISystem.Instance.BroadcastMessage("RefreshItem");
            RefreshStatus();
        }
    }

    /// <summary>
    /// Formats seconds as [HH:]MM:SS. 3725 gives "01:02:05" and 36000 gives "10:00:00". With zero
    /// hours the hour part is left out, so 125 gives "02:05".
    /// </summary>
    string ShowTime(int t)
    {
        string szTime = null;

        string szH = (t / 3600).ToString();
        string szM = (t % 3600 / 60).ToString();
        string szS = (t % 3600 % 60).ToString();
        if (szH.Length >= 2)
        {
            szTime = szH + ":";
        }
        else if (szH != "0" && szH.Length == 1)
        {
            szTime = "0" + szH + ":";
        }

        if (szM.Length == 2)
        {
            szTime = szTime + szM + ":";
        }
        else
        {
            szTime = szTime + "0" + szM + ":";
        }

        if (szS.Length == 2)
        {
            szTime = szTime + szS;
        }
        else
        {
            szTime = szTime + "0" + szS;
        }

        return szTime;
    }

    public void Init(LitJson.JsonData data)
    {
        // Any other status only logs, keeping the previous state.
        switch (data["actStatus"]["status"].ToString())
        {
            case "0":
                m_awardStatus = GameAwardStatus.AwardFinish;
                break;
            case "1":
                m_awardStatus = GameAwardStatus.AwardNotReceive;
                break;
            case "2":
                m_awardStatus = GameAwardStatus.AwardNotFinish;
                break;
            default:
                DebugLog.Log("Wrong GameAward Status");
                break;
        }
        // For status "0" this destroys the button before the time is read.
        RefreshStatus();
        m_n32M = int.Parse(data["actStatus"]["time"].ToString());
        SetT(m_n32M);
    }

    /// <summary>
    /// Zero or negative time is ignored, leaving the previous counters and text in place.
    /// </summary>
    void SetT(int t)
    {
        if (t <= 0)
            return;

        m_n32Time = t;
        m_n32Total = t;
        m_fSTime = Time.realtimeSinceStartup;

        m_strTimeTxt.text = ShowTime(t);
    }

    public void RefreshStatus()
    {
        if (m_awardStatus == GameAwardStatus.AwardFinish)
        {
            Destroy(gameObject);
        }
        else if (m_awardStatus == GameAwardStatus.AwardNotFinish)
        {
            m_usRecv.gameObject.SetActive(false);
            m_strTimeTxt.gameObject.SetActive(true);
        }
        else if (m_awardStatus == GameAwardStatus.AwardNotReceive)
        {
            m_usRecv.gameObject.SetActive(true);
            m_strTimeTxt.gameObject.SetActive(false);
        }
    }

    void OnClickCDAward()
    {
        // The layer loads asynchronously; the callback hands this button to the new list.
        UISystem.Instance.CreateLayer("MainInterface/Award/CDAwardPrefabInterface", (layer) =>
        {
            ShowCDAwardUI showComponent = layer.GetComponent<ShowCDAwardUI>();
            showComponent.Init(this);
        });
    }

    public void Refresh()
    {
        // The reply goes through Init, so state, visibility and countdown all restart from the
        // server values.
        HttpClient.Instance.Request("onlineReward.php?do=GetCurStatus", null, OnGetGameAward);
    }

    void OnGetGameAward(Response ret)
    {
        if (ret.Success)
        {
            Init(ret.Data);
        }
    }
}
