/*
 * Drives the ranked-battle opponent screen. On load it requests the competitor list, builds one
 * row per competitor under the grid and selects the first row. It then fills in the countdown, the
 * player's rank, the price of an extra attempt and the remaining attempt count. Rows report clicks
 * back through SelectRecord, which greys the previously chosen row. OnClickFight opens the battle
 * layer for the chosen rank and gets OnBattleResult back as its callback. That callback updates
 * the cooldown, attempt count, experience and coins in UserData.Instance.Info, and reloads the
 * list after a win.
 */
using UnityEngine;

public class RankBattle : MonoBehaviour
{
    public UIGrid                   m_objGrids;
    public GameObject               m_objRankBattleTargetRecord;
    /// <summary>
    /// Row currently chosen as the opponent; it stays null until a row is clicked or auto-selected,
    /// and OnClickFight does nothing while it is null.
    /// </summary>
    RankBattleTarget                m_objSelectRecord = null;
    public TimeCountdown            m_labelCDTime;
    public UILabel                  m_objMyRank;
    public UILabel                  m_objBattleCnt;
    /// <summary>
    /// Price text from the latest competitor response, shown in the buy-attempt confirmation box.
    /// </summary>
    string                          m_strCash;
    /// <summary>
    /// Rows built for the most recent response; they are destroyed and rebuilt each time a response
    /// arrives.
    /// </summary>
    GameObject[]                    m_objRankRecords;
    UIDraggablePanel                m_objDraggablePanel;

    void    OnLoad(UISystem.LoadOperation op)
    {
        // The drag panel is expected on the grid's parent object; ListRefresh uses it to reset the
        // scroll position.
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        // Marks the load as pending; OnAckGetRankCompetitor ends it by calling OnLoadOK.
        op.bInLoading = true;
        HttpClient.Instance.Request("arena.php?do=GetRankCompetitors",null, OnAckGetRankCompetitor);
    }

    void OnAckGetRankCompetitor(Response res)
    {
        // Loading is ended before the result is checked, so a failed request clears the loading
        // state and then backs out of the screen.
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        if (m_objRankRecords != null)
        {
            for (int i = 0; i < m_objRankRecords.Length; i++)
            {
                Destroy(m_objRankRecords[i]);
            }
            // Unity's Destroy takes effect only at the end of the frame, so the old rows are
            // detached at once to keep Reposition from laying them out with the new ones.
            m_objGrids.gameObject.transform.DetachChildren();
            m_objRankRecords = null;
        }

        m_objRankRecords = new GameObject[res.Data["Competitors"].Count];
        for(int i = 0; i < res.Data["Competitors"].Count; i++)
        {
            m_objRankRecords[i] = Instantiate(m_objRankBattleTargetRecord) as GameObject;
            m_objRankRecords[i].transform.parent = m_objGrids.transform;
            m_objRankRecords[i].transform.localPosition = new Vector3(0f,0,0f);
            m_objRankRecords[i].transform.localScale = Vector3.one;
            // Zero-padded names keep name order equal to list order, e.g. row 9 is "009" and row
            // 10 is "010".
            m_objRankRecords[i].name = i.ToString("000");

            m_objRankRecords[i].GetComponent<RankBattleTarget>().Init(res.Data["Competitors"][i], gameObject,"RankBattle");
            if (i == 0)
            {
                // Clicking the first row in code selects a default opponent through
                // RankBattleTarget.OnClickRecord and then SelectRecord.
                m_objRankRecords[i].GetComponent<RankBattleTarget>().OnClickRecord();
            }
        }
        m_objGrids.Reposition();

        // The countdown must be a plain integer string; int.Parse throws otherwise.
        int time = int.Parse(res.Data["Countdown"].ToString());
        m_labelCDTime.setTime(time);
        m_strCash = res.Data["Cash"].ToString();
        m_objMyRank.text = res.Data["Rank"].ToString();
        // The attempt count comes from local user data, not from this response.
        m_objBattleCnt.text = UserData.Instance.Info.RankTimes.ToString();
        // Resetting the scroll and repositioning is deferred by one tick through NextTick, after
        // the new rows have been added.
        GameClient.Instance.NextTick(new Callback(ListRefresh));
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterRankBattleInterface);
    }

    void ListRefresh()
    {
        m_objDraggablePanel.ResetPosition();
        m_objGrids.Reposition();
    }

    /// <summary>
    /// The clicked row has already switched itself to its active sprite. Selecting the same row
    /// again does nothing, and selecting a different one greys the previous row through Cancel.
    /// </summary>
    public void SelectRecord(RankBattleTarget obj)
    {
        if (obj == m_objSelectRecord)
            return;

        if (m_objSelectRecord != null)
        {
            m_objSelectRecord.Cancel();
        }
        m_objSelectRecord = obj;
    }

    void OnClickFight()
    {
        if (m_objSelectRecord == null)
            return;
        UISystem.Instance.CreateLayer("Battle/BattleGround",
                    delegate(GameObject layer)
                    {
                        BattleGround battle = layer.GetComponent<BattleGround>();
                        // Passes OnBattleResult as the completion callback, along with the
                        // selected target's rank string.
                        battle.StartRankBattle(OnBattleResult, m_objSelectRecord.GetRank());
                    });
    }

    void OnAckRankBattle(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            return;
        }


    }

    void OnBattleResult(bool bWin, LitJson.JsonData result)
    {
        // A null result leaves the cooldown, the counts and the rewards unchanged.
        if (result == null)
            return;
        
        // An attempt is consumed only when the cooldown has already reached zero. Below VIP level
        // 5 (VipLevel is stored as a string and parsed) the cooldown restarts at 600, and the
        // count never drops below zero.
        if (m_labelCDTime.NowTime <= 0 )
        {
            if (int.Parse(UserData.Instance.Info.VipLevel) < 5)
            {
                m_labelCDTime.setTime(600);
            }

            if (UserData.Instance.Info.RankTimes > 0)
            {
                UserData.Instance.Info.RankTimes--;
                m_objBattleCnt.text = UserData.Instance.Info.RankTimes.ToString();
            }
        }

        // Rewards are applied only when both "User" and "Award" are present. A level higher than
        // the local one triggers a full user-info request, while experience is set and coins are
        // added locally.
        if (result.Contains("User") && (result.Contains("Award")))
        {
            if (int.Parse(result["User"]["Level"].ToString()) > UserData.Instance.Info.Level)
            {
                UserData.Instance.RequestUserInfo();
            }
            UserData.Instance.Info.Exp = int.Parse(result["User"]["Exp"].ToString());
            UserData.Instance.Info.PrevExp = int.Parse(result["User"]["PrevExp"].ToString());
            UserData.Instance.Info.NextExp = UserData.Instance.Info.NextExpParse(result["User"]["NextExp"].ToString());
            UserData.Instance.Info.Coins += int.Parse(result["Award"]["Coins"].ToString());
        }
        
        // Only a win reloads the competitor list, through the same handler used at load, with the
        // loading indicator shown.
        if (bWin)
        {
            UISystem.Instance.ShowLoading(gameObject);
            HttpClient.Instance.Request("arena.php?do=GetRankCompetitors", null, OnAckGetRankCompetitor);
        }
    }

    void OnClickRank()
    {
        UISystem.Instance.CreateLayer("Arena/RankBattle/RankInterface");
    }

    void OnClickRecord()
    {
        UISystem.Instance.CreateLayer("Arena/RankBattle/BattleRecordsInterface");
    }

    void OnBuyTime()
    {
        // Sends the remaining cooldown along with the purchase request.
        UserData.Instance.RequestBuyTime(UserData.ECoolTimeType.RankBattle, m_labelCDTime.NowTime);
    }

    void OnBuyRankBattleTime(Response res)
    {
        // On success the countdown is cleared and the "Cash" value from the response is subtracted
        // from the local cash.
        if (res.Success)
        {
            m_labelCDTime.setTime(0);
            UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
        }
    }

    void OnClickAddCnt()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_Buy_MsgBox",
                                            delegate(GameObject layer)
                                            {
                                                Agree_Cancel_Buy_MsgBox box = layer.GetComponent<Agree_Cancel_Buy_MsgBox>();
                                                // Fills the confirmation text with the price stored
                                                // from the last competitor response.
                                                box.Init("addChallengeNum", new string[1] { m_strCash });
                                                box.SetCallback(MessageBoxCallback);
                                            });
    }

    void MessageBoxCallback(int ret)
    {
        // Only a return value of 1 (confirm) sends the purchase; any other value closes the box
        // with no request.
        if (ret == 1)
        {
            UISystem.Instance.ShowLoading(gameObject);
            HttpClient.Instance.Request("arena.php?do=BuyRankTime", null, OnAckBuyRankTimes);
        }
    }

    void OnAckBuyRankTimes(Response res)
    {
        // Loading is cleared on both success and failure; a failure changes nothing else.
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            return;
        }

        // The extra attempt and the cash cost are applied locally, with the cost taken from the
        // response's "Cash" field.
        UserData.Instance.Info.RankTimes++;
        m_objBattleCnt.text = UserData.Instance.Info.RankTimes.ToString();
        UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickHelp()
    {
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI",

            delegate(UnityEngine.Object prefab)
            {
                GameObject layer = Instantiate(prefab) as GameObject;
                layer.GetComponent<HelpInfoUI>().Init(13);
                // Parenting the help layer under this screen means it is destroyed along with the
                // screen.
                layer.transform.parent = gameObject.transform;
                layer.transform.localScale = Vector3.one;
                layer.transform.localPosition = new Vector3(0, 0, -500);
            }
        );
    }
}
