/*
 * Replays the player's own roulette rounds one at a time on the inherited roulette board. OnLoad
 * asks for up to five records of type 0 for the current suid and keeps the load pending.
 * OnAckGetHistory then stores the records and shows the first round's bets, prize labels, roller
 * position and lit bet cells. OnClickRight and OnClickLeft step through m_JsData, with m_n32CurID
 * as a 1-based position shown as "current/max". Each step clears the board, rebuilds
 * m_dictBetTable from the round's "antes" and broadcasts OnRefreshTokens so each RouletteItem
 * reloads its badge.
 */
using UnityEngine;
using LitJson;
using System;

public class RouletteMyRecords : RouletteInterface
{
    public StringIDLabel m_strLabelLeft;
    public StringIDLabel m_strLabelRight;
    public StringIDLabel m_strlabelHint;

    /// <summary>
    /// 1-based position of the round on screen; that round's data is m_JsData[m_n32CurID - 1].
    /// </summary>
    private int m_n32CurID;
    /// <summary>
    /// Number of records returned, which is the upper bound for m_n32CurID.
    /// </summary>
    private int m_n32IDMax;

    JsonData m_JsData;

    void OnLoad(UISystem.LoadOperation op)
    {
        Init();
        // Keeps the screen loading until OnAckGetHistory calls OnLoadOK on each of its exit paths.
        op.bInLoading = true;
        WWWForm wf = new WWWForm();
        wf.AddField("type", "0");
        wf.AddField("suid", Singleton<PlayGroundData>.Instance.m_strSuid);
        wf.AddField("listnum", "5");
        wf.AddField("page", "1");
        HttpClient.Instance.Request2("roulette.php?do=getRecords", wf, OnAckGetHistory);
        m_dictBetTable.Clear();
        m_pobjTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();
        Panel.Lock();
    }
    void OnAckGetHistory(Response2 res)
    {
        // On a failed request the loading state is closed and the screen goes back.
        if (!res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }
        Clear(false);
        // With no records, the player gets a "no record" message box and the screen closes.
        if (res.Data["records"].Count <= 0)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
                script.Init("arcade_g1_no_record", "dialog_sclose");
            });
            UISystem.Instance.Backward(gameObject);
            return;
        }
        m_JsData = res.Data["records"];
        m_dictBetTable.Clear();
        // Each ante entry pairs a bet id with the tokens placed on it.
        for (int i = 0; i < res.Data["records"][0]["antes"].Count; i++)
        {
            SetBetTable(int.Parse(res.Data["records"][0]["antes"][i]["id"].ToString()), int.Parse(res.Data["records"][0]["antes"][i]["token"].ToString()));
        }
        // DontRequireReceiver lets children without OnRefreshTokens ignore the message instead of
        // raising an error.
        BroadcastMessage("OnRefreshTokens", SendMessageOptions.DontRequireReceiver);
        UISystem.Instance.OnLoadOK(gameObject);
        m_n32CurID = 1;
        m_n32IDMax = res.Data["records"].Count;
        m_strlabelHint.Format(m_n32CurID.ToString(), m_n32IDMax.ToString());
        m_strLabelRight.Format(res.Data["records"][0]["prize"]["token"].ToString());
        // A bigPrize of -1 hides the left label; any other value is shown in it.
        if ((int)res.Data["records"][0]["prize"]["bigPrize"] == -1)
        {
            m_strLabelLeft.gameObject.SetActive(false);
        }
        else
        {
            m_strLabelLeft.gameObject.SetActive(true);
            m_strLabelLeft.Format(res.Data["records"][0]["prize"]["bigPrize"].ToString());
        }
        m_pobjRoller.LightUP(Int32.Parse(res.Data["records"][0]["prize"]["id"].ToString()));
        // prizeList is a comma-separated list of bet ids, so "3,7" lights bet cells 3 and 7.
        string strBingoList = res.Data["records"][0]["prize"]["prizeList"].ToString();
        string[] szBetList = strBingoList.Split(',');
        for (int i = 0; i < szBetList.Length; i++)
        {
            m_pobjBetPanel.LightUP(Int32.Parse(szBetList[i].ToString()));
        }
    }
    /// <summary>
    /// The token count is rewritten every frame, so changes in PlayGroundData show up without any
    /// event.
    /// </summary>
    void Update()
    {
        m_pobjTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();
    }
    void OnClickRight()
    {
        // At the last record the click does nothing.
        if (m_n32CurID + 1 > m_n32IDMax)
            return;
        Clear(false);
        m_dictBetTable.Clear();
        // Before the increment, the 1-based m_n32CurID equals the 0-based index of the next
        // record. On round 1 of 5 this reads m_JsData[1], and the position then becomes 2.
        for (int i = 0; i < m_JsData[(int)m_n32CurID]["antes"].Count; i++)
        {
            SetBetTable(int.Parse(m_JsData[(int)m_n32CurID]["antes"][i]["id"].ToString()), int.Parse(m_JsData[(int)m_n32CurID]["antes"][i]["token"].ToString()));
        }
        BroadcastMessage("OnRefreshTokens", SendMessageOptions.DontRequireReceiver);
        m_strLabelLeft.Format(m_JsData[(int)m_n32CurID]["prize"]["bigPrize"].ToString());
        m_strLabelRight.Format(m_JsData[(int)m_n32CurID]["prize"]["token"].ToString());
        if ((int)m_JsData[(int)m_n32CurID]["prize"]["bigPrize"] == -1)
        {
            m_strLabelLeft.gameObject.SetActive(false);
        }
        else
        {
            m_strLabelLeft.gameObject.SetActive(true);
            m_strLabelLeft.Format(m_JsData[(int)m_n32CurID]["prize"]["bigPrize"].ToString());
        }
        m_pobjRoller.LightUP(Int32.Parse(m_JsData[(int)m_n32CurID]["prize"]["id"].ToString()));
        string strBingoList = m_JsData[(int)m_n32CurID]["prize"]["prizeList"].ToString();
        string[] szBetList = strBingoList.Split(',');
        for (int i = 0; i < szBetList.Length; i++)
        {
            m_pobjBetPanel.LightUP(Int32.Parse(szBetList[i].ToString()));
        }
        m_n32CurID++;
        m_strlabelHint.Format(m_n32CurID.ToString(), m_n32IDMax.ToString());
    }
    void OnClickLeft()
    {
        // At the first record the click does nothing.
        if ((int)(m_n32CurID - 1) <= 0)
            return;
        Clear(false);
        // The decrement comes first and the data is then read at m_n32CurID - 1, so stepping back
        // from 3 shows m_JsData[1] as round 2.
        m_n32CurID--;
        m_dictBetTable.Clear();
        for (int i = 0; i < m_JsData[(int)(m_n32CurID - 1)]["antes"].Count; i++)
        {
            SetBetTable(int.Parse(m_JsData[(int)(m_n32CurID - 1)]["antes"][i]["id"].ToString()), int.Parse(m_JsData[(int)(m_n32CurID - 1)]["antes"][i]["token"].ToString()));
        }
        BroadcastMessage("OnRefreshTokens", SendMessageOptions.DontRequireReceiver);
        m_strLabelLeft.Format(m_JsData[(int)(m_n32CurID - 1)]["prize"]["bigPrize"].ToString());
        m_strLabelRight.Format(m_JsData[(int)(m_n32CurID - 1)]["prize"]["token"].ToString());
        if ((int)m_JsData[(int)(m_n32CurID - 1)]["prize"]["bigPrize"] == -1)
        {
            m_strLabelLeft.gameObject.SetActive(false);
        }
        else
        {
            m_strLabelLeft.gameObject.SetActive(true);
            m_strLabelLeft.Format(m_JsData[(int)(m_n32CurID - 1)]["prize"]["bigPrize"].ToString());
        }
        m_pobjRoller.LightUP(Int32.Parse(m_JsData[(int)(m_n32CurID - 1)]["prize"]["id"].ToString()));
        string strBingoList = m_JsData[(int)(m_n32CurID - 1)]["prize"]["prizeList"].ToString();
        string[] szBetList = strBingoList.Split(',');
        for (int i = 0; i < szBetList.Length; i++)
        {
            m_pobjBetPanel.LightUP(Int32.Parse(szBetList[i].ToString()));
        }
        m_strlabelHint.Format(m_n32CurID.ToString(), m_n32IDMax.ToString());
    }

    void OnClickQuit()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Opens the add-token overlay as a child of this screen, at z -50 so it draws in front.
    /// </summary>
    void OnAddToken()
    {
        ResourceSystem.Load("GUI/PlayGround/AddTokenInterface", delegate(UnityEngine.Object prefab) 
        {
            GameObject go = Instantiate(prefab) as GameObject;
            go.transform.parent = this.gameObject.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 0, -50);
        });
    }
}
