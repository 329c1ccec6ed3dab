/*
 * Drives the legion battle room screen. Init joins the room over HTTP, the join reply fills up to
 * twenty player slots per side, and a second request gives the countdown that RefreshTime ticks
 * every tenth of a second. When the countdown ends, the fight result is fetched, and failed
 * fetches are retried on a ten-second poll. ParseFightMsg then loads four event lists, one per
 * lane view in m_objAttacks, and Control and Battle replay them in lockstep rounds: each lane
 * plays one event, and the next round starts only when all four lanes have counted in through the
 * shared m_n32Step. Players move from the per-side queues into m_ListOther as they enter a lane,
 * and lanes that run out of events ask Result to play the closing effects and name the winner.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class BattleRoomInterface : MonoBehaviour
{
    /// <summary>
    /// Map id as given to Init. It is sent with every join, fight and exit request, and
    /// OnAckLegionAttackInfo parses it as a one-based index into the info array.
    /// </summary>
    private string m_strMapId;
    /// <summary>
    /// Room type from Init. A value of "1" reveals the leave button, and OnClickLeave skips the
    /// exit request when the value is "2".
    /// </summary>
    private string m_strType;

    public StringIDLabel m_strLabelResult;
    public GameObject m_objResult;

    public StringIDLabel m_strStartTime;
    /// <summary>
    /// Seconds left before the fight, as reported by the info request. RefreshTime subtracts real
    /// elapsed time from it each tick; the field itself is never decremented.
    /// </summary>
    private int m_n32Time;

    public UILabel m_labelLeftLegionName;
    public UILabel m_labelRightLegionName;
    public UILabel m_strPersonCountLeft;
    public UILabel m_strPersonCountRight;

    public UIButton m_buttonLeave;

    /// <summary>
    /// Display slots for each side. RefreshPlayerLeft and RefreshPlayerRight scan indices 0 to 19
    /// unconditionally, so each array needs at least twenty entries.
    /// </summary>
    public BattlePlayerPrefab[] m_objLeft;
    public BattlePlayerPrefab[] m_objRight;
    public GameObject m_objEffect;

    /// <summary>
    /// Players of each side still waiting outside the lanes, in server order. All four lanes share
    /// these lists, so a removal by one lane shifts the indices the other lanes see.
    /// </summary>
    List<JsonData> m_ListLeftPlayer = new List<JsonData>();
    List<JsonData> m_ListRightPlayer = new List<JsonData>();
    /// <summary>
    /// Players that have entered a lane, moved here from either side list. Code 5 events look
    /// players up here to put them back on a lane.
    /// </summary>
    List<JsonData> m_ListOther = new List<JsonData>();

    /// <summary>
    /// True from Init until fight data is parsed. While it is true, the slot refresh shows the tail
    /// of a long queue; afterwards it shows only the first twenty entries.
    /// </summary>
    bool m_bMove = false;

    /// <summary>
    /// Four lane views, one per battle array: Battle(i) drives m_objAttacks[i] with the events of
    /// m_JsBattleDatas[i].
    /// </summary>
    public Attacker[] m_objAttacks;

    /// <summary>
    /// Event arrays Battle1 to Battle4 from the fight reply. m_n32Counts holds each lane's cursor
    /// into its own array.
    /// </summary>
    JsonData[] m_JsBattleDatas = new JsonData[4];
    int[] m_n32Counts = new int[4];

    /// <summary>
    /// Number of lanes that have finished their current event. Control starts a new round only when
    /// this reaches four.
    /// </summary>
    int m_n32Step = 0;

    /// <summary>
    /// Winner code from the fight reply: 1 names the left legion and 2 names the right.
    /// </summary>
    int m_n32Win = 0;

    float m_fCurTime = 0.0f;

    /// <summary>
    /// Failed fight replies still allowed before polling stops. The starting value 30 also marks
    /// that no failure has happened yet, so the poll is started only once.
    /// </summary>
    int m_n32Count = 30;

	// Use this for initialization
	void Awake () {
	}

    /// <summary>
    /// Must run first, because it stores the ids that every later request sends. It sets both count
    /// labels to "0" and sets m_bMove so the pre-fight slot layout is used until fight data
    /// arrives. The loading overlay it shows stays up until the info reply, or a failed join reply,
    /// clears it.
    /// </summary>
    public void Init(string mapId, string type)
    {
        // English text needs different positions for the two count labels, so they are moved to
        // fixed coordinates.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_strPersonCountLeft.transform.localPosition = new Vector3(200, 250, -1);
            m_strPersonCountRight.transform.localPosition = new Vector3(-99f, 250, -1);
        }

        m_strMapId = mapId;
        m_strType = type;

        if (type == "1")
        {
            m_buttonLeave.gameObject.SetActive(true);
        }

        m_strPersonCountLeft.text = "0";
        m_strPersonCountRight.text = "0";

        WWWForm form = new WWWForm();
        form.AddField("Id", mapId);
        form.AddField("Type", type);
        HttpClient.Instance.Request("legionattack.php?do=join", form, OnAckJoin);
        UISystem.Instance.ShowLoading(gameObject);
        m_bMove = true;
    }

    /// <summary>
    /// Fills the room from the join reply, then chains the info request; on failure it clears the
    /// overlay and leaves the screen. Up to twenty players per side are bound to slots and added to
    /// the list, and the loops starting at index 20 append the rest, so each list holds the whole
    /// FightUserList in order. For example, 27 attackers fill slots 0 to 19, the later loop adds
    /// entries 20 to 26, and the left label reads 27.
    /// </summary>
    void OnAckJoin(Response res)
    {
        if (!res.NetError && res.Success)
        {
            m_labelLeftLegionName.text = res.Data["AttackLegion"]["Name"].ToString();
            m_labelRightLegionName.text = res.Data["DefendLegion"]["Name"].ToString();

			int FightUserListAttackCount=((res.Data["AttackLegion"]["FightUserList"].Count > 20) ?  20:res.Data["AttackLegion"]["FightUserList"].Count);
            for (int i = 0; i < FightUserListAttackCount; ++i)
            {
                m_objLeft[i].Init(res.Data["AttackLegion"]["FightUserList"][i]);
                m_objLeft[i].gameObject.SetActive(true);
                m_ListLeftPlayer.Add(res.Data["AttackLegion"]["FightUserList"][i]);
            }
            m_strPersonCountLeft.text = res.Data["AttackLegion"]["FightUserList"].Count.ToString();

			int FightUserListDefendCount=((res.Data["DefendLegion"]["FightUserList"].Count > 20) ? 20 : res.Data["DefendLegion"]["FightUserList"].Count);

            for (int i = 0; i < FightUserListDefendCount; ++i)
            {
                m_objRight[i].Init(res.Data["DefendLegion"]["FightUserList"][i]);
                m_objRight[i].gameObject.SetActive(true);
                m_ListRightPlayer.Add(res.Data["DefendLegion"]["FightUserList"][i]);
            }
            m_strPersonCountRight.text = res.Data["DefendLegion"]["FightUserList"].Count.ToString();

            for (int i = 20; i < res.Data["AttackLegion"]["FightUserList"].Count; ++i)
            {
                m_ListLeftPlayer.Add(res.Data["AttackLegion"]["FightUserList"][i]);
            }

            for (int i = 20; i < res.Data["DefendLegion"]["FightUserList"].Count; ++i)
            {
                m_ListRightPlayer.Add(res.Data["DefendLegion"]["FightUserList"][i]);
            }

            // The overlay from Init is deliberately left up here; OnAckLegionAttackInfo clears it.
            HttpClient.Instance.Request("legionattack.php?do=info", null, OnAckLegionAttackInfo);
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
        }
    }

    /// <summary>
    /// Reads this map's countdown and starts the 0.1 second tick. The map id is one-based, so map
    /// "3" reads info[2]. The realtime stamp taken here is the reference RefreshTime measures
    /// elapsed time from, which keeps the countdown unaffected by frame rate and time scale.
    /// </summary>
    void OnAckLegionAttackInfo(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if(res.Success && !res.NetError)
        {
            m_n32Time = int.Parse(res.Data["info"][int.Parse(m_strMapId) - 1]["Time"].ToString());
            m_fCurTime = Time.realtimeSinceStartup;
            m_strStartTime.Format(new string[] { ShowTime(m_n32Time) });
            m_strStartTime.gameObject.SetActive(true);
            InvokeRepeating("RefreshTime", 0, 0.1f);
        }
        else
        {
            UISystem.Instance.Backward(gameObject);
        }
    }

    /// <summary>
    /// Recomputes the remaining whole seconds from the stamp on each tick. For example, a 90 second
    /// countdown checked 12.7 seconds later gives 77.3, truncated to 77 and shown as "01:17". Once
    /// the result is zero or below, the label is hidden, the tick is cancelled, and the fight
    /// request is scheduled five seconds later behind the loading overlay.
    /// </summary>
    void RefreshTime()
    {
        int t = (int)(m_n32Time - (Time.realtimeSinceStartup - m_fCurTime));
        if (t > 0)
        {
            m_strStartTime.Format(new string[] { ShowTime(t) });
        }
        else
        {
            m_strStartTime.gameObject.SetActive(false);
            CancelInvoke("RefreshTime");
            Invoke("StartFight", 5);
            UISystem.Instance.ShowLoading(gameObject);
        }
    }

    /// <summary>
    /// Runs after the five second delay. Cancelling here drops any further pending StartFight call
    /// before RefreshFight sends the request.
    /// </summary>
    void StartFight()
    {
        CancelInvoke("StartFight");
        RefreshFight();
    }

    /// <summary>
    /// On success, stops any retry polling, replays the fight through ParseFightMsg and switches to
    /// the battle music. On failure, the first miss (recognised by the counter still being 30)
    /// starts a poll that calls RefreshFight one second later and then every ten seconds. Every
    /// failure decrements the counter, so after thirty failed replies the poll is cancelled and the
    /// overlay is cleared with no fight shown.
    /// </summary>
    void OnAckFight(Response res)
    {
        if (!res.NetError && res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);

            DebugLog.Log("Fight " + res.Data.ToJson());

            CancelInvoke("RefreshFight");

            UISystem.Instance.OnLoadOK(gameObject);

            ParseFightMsg(res.Data);

            ResourceSystem.Load(AudioSystem.Sound_BGM_LegionBattle, (UnityEngine.Object asset) =>
            {
                AudioSystem.PlayBGM(asset as AudioClip, AudioSystem.Sound_BGM_LegionBattle);
            });
        }
        else
        {
            if (m_n32Count == 30)
            {
                InvokeRepeating("RefreshFight", 1, 10);
            }

            m_n32Count--;
            if (m_n32Count <= 0)
            {
                CancelInvoke("RefreshFight");
                UISystem.Instance.OnLoadOK(gameObject);
            }
        }
    }

    void OnHide()
    {
        ChatUI.Shutdown();
    }

    void OnDestroy()
    {
        ChatUI.Shutdown();
    }

    /// <summary>
    /// Replays a fight from the text asset loaded by Resources.Load as "test1" instead of from the
    /// server, going through the same ParseFightMsg path.
    /// </summary>
    void OnTestLogin()
    {
        TextAsset text = Resources.Load("test1") as TextAsset;
        JsonData data = JsonMapper.ToObject(text.text);
        ParseFightMsg(data);
    }

    /// <summary>
    /// Rebuilds both side lists from the fight reply the same way OnAckJoin does, then reads the
    /// winner and the four lane arrays and starts the replay. m_bMove is cleared before the slot
    /// refreshes run, which switches the slots to show the first twenty players. m_n32Step is set
    /// to 4 so Control starts the first round at once; the lane cursors in m_n32Counts keep their
    /// current values and are not reset here.
    /// </summary>
    private void ParseFightMsg(JsonData data)
    {
        m_ListLeftPlayer.Clear();
        m_ListRightPlayer.Clear();

        m_bMove = false;

        int FightUserListLeftCount = ((data["AttackLegion"]["FightUserList"].Count > 20) ? 20 : data["AttackLegion"]["FightUserList"].Count);

        for (int i = 0; i < FightUserListLeftCount; ++i)
        {
            m_objLeft[i].Init(data["AttackLegion"]["FightUserList"][i]);
            m_objLeft[i].gameObject.SetActive(true);
            m_ListLeftPlayer.Add(data["AttackLegion"]["FightUserList"][i]);
        }
        m_strPersonCountLeft.text = data["AttackLegion"]["FightUserList"].Count.ToString();
        

        int FightUserListRightCount= ((data["DefendLegion"]["FightUserList"].Count > 20) ? 20 : data["DefendLegion"]["FightUserList"].Count);

        for (int i = 0; i < FightUserListRightCount; ++i)
        {
            m_objRight[i].Init(data["DefendLegion"]["FightUserList"][i]);
            m_objRight[i].gameObject.SetActive(true);
            m_ListRightPlayer.Add(data["DefendLegion"]["FightUserList"][i]);
        }
        m_strPersonCountRight.text = data["DefendLegion"]["FightUserList"].Count.ToString();


        for (int i = 20; i < data["AttackLegion"]["FightUserList"].Count; ++i)
        {
            m_ListLeftPlayer.Add(data["AttackLegion"]["FightUserList"][i]);
        }

        for (int i = 20; i < data["DefendLegion"]["FightUserList"].Count; ++i)
        {
            m_ListRightPlayer.Add(data["DefendLegion"]["FightUserList"][i]);
        }

        m_n32Win = int.Parse(data["Win"].ToString());

        RefreshPlayerLeft();
        RefreshPlayerRight();

        m_JsBattleDatas[0] = data["Battle1"];
        m_JsBattleDatas[1] = data["Battle2"];
        m_JsBattleDatas[2] = data["Battle3"];
        m_JsBattleDatas[3] = data["Battle4"];

        m_n32Step = 4;
        Control();
    }

    /// <summary>
    /// Starts the next round only once all four lanes have counted in: it resets the counter and
    /// plays one event on every lane. A lane that finishes synchronously calls Control again during
    /// the round, but the counter is then below four, so only the fourth completion starts a new
    /// round.
    /// </summary>
    void Control()
    {
        if (m_n32Step >= 4)
        {
            m_n32Step = 0;
            Battle(0);
            Battle(1);
            Battle(2);
            Battle(3);
        }
    }

    /// <summary>
    /// Linear search of the left queue by player id, which is read from "Uid" or, when that key is
    /// absent, from "UserId". Returns the list index, or -1 when no entry matches.
    /// </summary>
    int FindLeftAttack(string uid)
    {
        for(int i = 0; i < m_ListLeftPlayer.Count; i++)
        {
            string attackId = string.Empty;
            if (m_ListLeftPlayer[i].Contains("Uid"))
            {
                attackId = m_ListLeftPlayer[i]["Uid"].ToString();
            }
            else if (m_ListLeftPlayer[i].Contains("UserId"))
            {
                attackId = m_ListLeftPlayer[i]["UserId"].ToString();
            }
            if (attackId == uid)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Same search as FindLeftAttack, over the right queue.
    /// </summary>
    int FindRightAttack(string uid)
    {
        for (int i = 0; i < m_ListRightPlayer.Count; i++)
        {
            string attackId = string.Empty;
            if (m_ListRightPlayer[i].Contains("Uid"))
            {
                attackId = m_ListRightPlayer[i]["Uid"].ToString();
            }
            else if (m_ListRightPlayer[i].Contains("UserId"))
            {
                attackId = m_ListRightPlayer[i]["UserId"].ToString();
            }
            if (attackId == uid)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Same search over m_ListOther, used when a player re-enters a lane.
    /// </summary>
    int FindOtherAttack(string uid)
    {
        for (int i = 0; i < m_ListOther.Count; i++)
        {
            string attackId = string.Empty;
            if (m_ListOther[i].Contains("Uid"))
            {
                attackId = m_ListOther[i]["Uid"].ToString();
            }
            else if (m_ListOther[i].Contains("UserId"))
            {
                attackId = m_ListOther[i]["UserId"].ToString();
            }
            if (attackId == uid)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Plays the current event of lane i, chosen by its "Opp" code, and advances the lane once
    /// every animation the event started has finished. Advancing means bumping the lane cursor,
    /// bumping the shared round counter and calling Control. The atk and def arrays each carry one
    /// player id at index 0, where "0" means that side takes no part. The local count is how many
    /// side callbacks must finish: 2 when both ids are set, otherwise 1. Any code not handled below
    /// starts nothing and never advances the lane.
    /// </summary>
    void Battle(int i)
    {
        // An exhausted lane still counts toward the round, but it does not call Control. Instead,
        // Result checks whether the counter has reached four.
        if (m_n32Counts[i] >= m_JsBattleDatas[i].Count)
        {
            m_n32Step++;
            Result();
            return;
        }

        // Entry: each named player plays an enter effect on their slot, then joins lane i and
        // moves from the side queue to m_ListOther.
        if (m_JsBattleDatas[i][m_n32Counts[i]]["Opp"].ToString() == "1")//双方进场
        {
            int count = 0;
            if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0" &&
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                count = 2;
            }
            else
            {
                count = 1;
            }

            if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0")
            {
                int index = -1;
                Effect.Create("LegionBattle/fx_legionbattle_enter", delegate(Effect effect)
                {
                    // The list index returned by the search is used directly as the slot index to
                    // parent the effect under.
                    index = FindLeftAttack(m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString());
                    effect.transform.parent = m_objLeft[index].gameObject.transform;
                    effect.SetV3Callback(delegate()
                    {
                        effect.transform.localScale = new Vector3(1f, 1f, 1f);
                        effect.transform.localPosition = new Vector3(19f, -20f, 0f);
                    });

                    effect.SetCallback(delegate()
                    {
                        // The index is looked up again because other lanes may have removed
                        // players from the shared queue while the effect played, shifting
                        // positions.
                        index = FindLeftAttack(m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString());
                        DebugLog.Log("1 " + m_ListLeftPlayer[index].ToJson());
                        m_objAttacks[i].Up(m_ListLeftPlayer[index], null);
                        m_ListOther.Add(m_ListLeftPlayer[index]);
                        m_ListLeftPlayer.RemoveAt(index);
                        RefreshPlayerLeft();
                        // count is shared with the defender's callback through the closure, so the
                        // lane advances only after the last of the two callbacks finishes.
                        count--;
                        if (count == 0)
                        {
                            m_n32Counts[i]++;
                            m_n32Step++;
                            Control();
                        }
                    });
                });
            }

            if (m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                int index = -1;
                Effect.Create("LegionBattle/fx_legionbattle_enter", delegate(Effect effect)
                {
                    index = FindRightAttack(m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString());
                    effect.transform.parent = m_objRight[index].gameObject.transform;
                    effect.SetV3Callback(delegate()
                    {
                        effect.transform.localScale = new Vector3(1f, 1f, 1f);
                        effect.transform.localPosition = new Vector3(19f, -20f, 0f);
                    });
                    effect.SetCallback(delegate()
                    {
                        index = FindRightAttack(m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString());
                        DebugLog.Log("1 " + m_ListRightPlayer[index].ToJson());
                        m_objAttacks[i].Up(null, m_ListRightPlayer[index]);
                        m_ListOther.Add(m_ListRightPlayer[index]);
                        m_ListRightPlayer.RemoveAt(index);
                        RefreshPlayerRight();
                        count--;
                        if (count == 0)
                        {
                            m_n32Counts[i]++;
                            m_n32Step++;
                            Control();
                        }
                    });
                });
            }
        }
        else if (m_JsBattleDatas[i][m_n32Counts[i]]["Opp"].ToString() == "2")//战斗
        {
            // Fight: the lane view plays the event itself, and its completion callback advances
            // the lane.
            m_objAttacks[i].Battle(m_JsBattleDatas[i][m_n32Counts[i]], delegate()
            {
                m_n32Counts[i]++;
                m_n32Step++;
                Control();
            });
        }
        else if (m_JsBattleDatas[i][m_n32Counts[i]]["Opp"].ToString() == "3")//消失
        {
            // Leave: reports this event to the lane view with code "3", passing "0" for an absent
            // side. It then plays the Down animation for each named side (1 for the attacker, 2
            // for the defender) and lowers that side's count label by one per departure.
            int count = 0;
            if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0" &&
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                count = 2;
            }
            else
            {
                count = 1;
            }

            if(m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0" && 
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                m_objAttacks[i].ReportAtkResult(m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString(), m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString(), "3");
            }
            else if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0" &&
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() == "0")
            {
                m_objAttacks[i].ReportAtkResult(m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString(), "0", "3");
            }
            else if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() == "0" &&
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                m_objAttacks[i].ReportAtkResult("0", m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString(), "3");
            }

            if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0")
            {
                m_objAttacks[i].Down(1, delegate()
                {
                    m_strPersonCountLeft.text = (int.Parse(m_strPersonCountLeft.text) - 1).ToString();
                    count--;
                    if (count == 0)
                    {
                        m_n32Counts[i]++;
                        m_n32Step++;
                        Control();
                    }
                });
            }

            // If the attacker's Down callback already ran synchronously and advanced the lane, the
            // cursor can point past the end. This bound keeps the defender check from indexing
            // outside the array.
            if (m_n32Counts[i] < m_JsBattleDatas[i].Count)
            if (m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                m_objAttacks[i].Down(2, delegate()
                {
                    m_strPersonCountRight.text = (int.Parse(m_strPersonCountRight.text) - 1).ToString();
                    count--;
                    if (count == 0)
                    {
                        m_n32Counts[i]++;
                        m_n32Step++;
                        Control();
                    }
                });
            }
        }
        else if (m_JsBattleDatas[i][m_n32Counts[i]]["Opp"].ToString() == "4")//在线时间到
        {
            // Online time over: nothing is animated, and the lane advances at once.
            m_n32Counts[i]++;
            m_n32Step++;
            Control();
        }
        else if (m_JsBattleDatas[i][m_n32Counts[i]]["Opp"].ToString() == "5")//重新入阵
        {
            // The event is held in jsStep because, when only the attacker is named, count reaches
            // zero inside the attacker branch and the lane cursor moves on. The defender check
            // must still read this event.
            JsonData jsStep = m_JsBattleDatas[i][m_n32Counts[i]];
            int count = 0;
            if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0" &&
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                count = 2;
            }
            else
            {
                count = 1;
            }

            if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0")
            {
                string atkUid = m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString();
                int index = FindOtherAttack(atkUid);
                if (index >= 0)
                {
                    // The player is first taken down from whichever of the four lane views shows
                    // them, then put up on lane i from m_ListOther. A player not found there is
                    // skipped but still counted, so the lane advances regardless.
                    HideAttack(atkUid);
                    m_objAttacks[i].Up(m_ListOther[index], null);
                }
                count--;
                if (count == 0)
                {
                    m_n32Counts[i]++;
                    m_n32Step++;
                    Control();
                }
            }

            if (jsStep["def"][0].ToString() != "0")
            {
                string defUid = jsStep["def"][0].ToString();
                int index = FindOtherAttack(defUid);
                if (index >= 0)
                {
                    HideAttack(defUid);
                    m_objAttacks[i].Up(null, m_ListOther[index]);
                }
                count--;
                if (count == 0)
                {
                    m_n32Counts[i]++;
                    m_n32Step++;
                    Control();
                }
            }
        }
        else if (m_JsBattleDatas[i][m_n32Counts[i]]["Opp"].ToString() == "0")
        {
            // Code "0" is a no-op event and advances at once.
            m_n32Counts[i]++;
            m_n32Step++;
            Control();
        }
        else if (m_JsBattleDatas[i][m_n32Counts[i]]["Opp"].ToString() == "6")//重新入阵战斗
        {
            // Re-entry fight ends the same way as code 3: the same report, Down animations and
            // label decrements, but reported with code "6".
            int count = 0;
            if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0" &&
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                count = 2;
            }
            else
            {
                count = 1;
            }

            if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0" &&
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                m_objAttacks[i].ReportAtkResult(m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString(), m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString(), "6");
            }
            else if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0" &&
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() == "0")
            {
                m_objAttacks[i].ReportAtkResult(m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString(), "0", "6");
            }
            else if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() == "0" &&
                m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
            {
                m_objAttacks[i].ReportAtkResult("0", m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString(), "6");
            }

            if (m_JsBattleDatas[i][m_n32Counts[i]]["atk"][0].ToString() != "0")
            {
                m_objAttacks[i].Down(1, delegate()
                {
                    m_strPersonCountLeft.text = (int.Parse(m_strPersonCountLeft.text) - 1).ToString();
                    count--;
                    if (count == 0)
                    {
                        m_n32Counts[i]++;
                        m_n32Step++;
                        Control();
                    }
                });
            }

            // Same bound as in code 3, for when the attacker callback has already advanced the
            // lane.
            if (m_n32Counts[i] < m_JsBattleDatas[i].Count)
                if (m_JsBattleDatas[i][m_n32Counts[i]]["def"][0].ToString() != "0")
                {
                    m_objAttacks[i].Down(2, delegate()
                    {
                        m_strPersonCountRight.text = (int.Parse(m_strPersonCountRight.text) - 1).ToString();
                        count--;
                        if (count == 0)
                        {
                            m_n32Counts[i]++;
                            m_n32Step++;
                            Control();
                        }
                    });
                }
        }
    }

    /// <summary>
    /// Asks all four lane views to take down the given player, so a re-entering player is cleared
    /// from wherever they currently stand.
    /// </summary>
    void HideAttack(string uid)
    {
        m_objAttacks[0].Down(uid);
        m_objAttacks[1].Down(uid);
        m_objAttacks[2].Down(uid);
        m_objAttacks[3].Down(uid);
    }

    /// <summary>
    /// Requests the fight result for this map. It is called once by StartFight and then by the
    /// retry poll until OnAckFight succeeds or gives up.
    /// </summary>
    void RefreshFight()
    {
        WWWForm form = new WWWForm();
        form.AddField("Id", m_strMapId);
        HttpClient.Instance.Request("legionattack.php?do=Fight", form, OnAckFight);
    }

    /// <summary>
    /// Formats seconds as [hh:]mm:ss. Hours are omitted when zero and padded to two digits when
    /// they have one digit; minutes and seconds always have two digits. C# concatenation treats the
    /// initial null as empty, so without hours the string starts at the minutes. For example, 3725
    /// gives "01:02:05", 59 gives "00:59" and 36000 gives "10:00:00".
    /// </summary>
    string ShowTime(int t)
    {
        string showTime = null;
        string hour = (t / 3600).ToString();
        string minute = (t % 3600 / 60).ToString();
        string second = (t % 3600 % 60).ToString();

        if (hour.Length >= 2)
        {
            showTime = hour + ":";
        }
        else if (hour != "0" && hour.Length == 1)
        {
            showTime = "0" + hour + ":";
        }

        if (minute.Length == 2)
        {
            showTime = showTime + minute + ":";
        }
        else
        {
            showTime = showTime + "0" + minute + ":";
        }

        if (second.Length == 2)
        {
            showTime = showTime + second;
        }
        else
        {
            showTime = showTime + "0" + second;
        }

        return showTime;
    }

    /// <summary>
    /// Adds a joining player to the left queue unless a queued entry already has the same id,
    /// compared against the incoming "UserId". A duplicate returns without touching the label or
    /// the slots. Otherwise the count label becomes the queue length and the slots are redrawn.
    /// </summary>
    void InsertPlayerLeft(JsonData data)
    {
        for (int i = 0; i < m_ListLeftPlayer.Count; i++)
        {
            string uid = string.Empty;
            if (m_ListLeftPlayer[i].Contains("Uid"))
            {
                uid = m_ListLeftPlayer[i]["Uid"].ToString();
            }
            else if (m_ListLeftPlayer[i].Contains("UserId"))
            {
                uid = m_ListLeftPlayer[i]["UserId"].ToString();
            }

            if (uid == data["UserId"].ToString())
            {
                return;
            }
        }

        m_ListLeftPlayer.Add(data);

        m_strPersonCountLeft.text = m_ListLeftPlayer.Count.ToString();

        RefreshPlayerLeft();
    }

    /// <summary>
    /// Right-side counterpart of InsertPlayerLeft.
    /// </summary>
    void InsertPlayerRight(JsonData data)
    {
        for (int i = 0; i < m_ListRightPlayer.Count; i++)
        {
            string uid = string.Empty;
            if (m_ListRightPlayer[i].Contains("Uid"))
            {
                uid = m_ListRightPlayer[i]["Uid"].ToString();
            }
            else if (m_ListRightPlayer[i].Contains("UserId"))
            {
                uid = m_ListRightPlayer[i]["UserId"].ToString();
            }

            if (uid == data["UserId"].ToString())
            {
                return;
            }
        }

        m_ListRightPlayer.Add(data);
        m_strPersonCountRight.text = m_ListRightPlayer.Count.ToString();

        RefreshPlayerRight();
    }

    /// <summary>
    /// Removes the first left entry whose id equals the incoming "UserId", then sets the label to
    /// the new queue length and redraws the slots. An id not in the queue changes nothing.
    /// </summary>
    void RemovePlayerLeft(JsonData data)
    {
        for (int i = 0; i < m_ListLeftPlayer.Count; i++)
        {
            string uid = string.Empty;
            if (m_ListLeftPlayer[i].Contains("Uid"))
            {
                uid = m_ListLeftPlayer[i]["Uid"].ToString();
            }
            else if (m_ListLeftPlayer[i].Contains("UserId"))
            {
                uid = m_ListLeftPlayer[i]["UserId"].ToString();
            }

            if (uid == data["UserId"].ToString())
            {
                m_ListLeftPlayer.RemoveAt(i);
                m_strPersonCountLeft.text = m_ListLeftPlayer.Count.ToString();
                RefreshPlayerLeft();
                return;
            }
        }
    }

    /// <summary>
    /// Right-side counterpart of RemovePlayerLeft.
    /// </summary>
    void RemovePlayerRight(JsonData data)
    {
        for (int i = 0; i < m_ListRightPlayer.Count; i++)
        {
            string uid = string.Empty;
            if (m_ListRightPlayer[i].Contains("Uid"))
            {
                uid = m_ListRightPlayer[i]["Uid"].ToString();
            }
            else if (m_ListRightPlayer[i].Contains("UserId"))
            {
                uid = m_ListRightPlayer[i]["UserId"].ToString();
            }

            if (uid == data["UserId"].ToString())
            {
                m_ListRightPlayer.RemoveAt(i);
                m_strPersonCountRight.text = m_ListRightPlayer.Count.ToString();
                RefreshPlayerRight();
                return;
            }
        }
    }

    /// <summary>
    /// Rebinds the left slots to the queue and hides slots no longer needed. It first counts the
    /// active slots among the first twenty. Surplus slots are switched off counting down from that
    /// total, which matches the visible ones only while the active slots run contiguously from slot
    /// 0.
    /// </summary>
    void RefreshPlayerLeft()
    {
        int i = 0;
        int len = m_ListLeftPlayer.Count;
        int count = 0;
        int shows = 0;

        for (; i < 20; i++)
        {
            if (m_objLeft[i].gameObject.activeSelf)
            {
                count++;
            }
        }

        i = 0;
        shows = count;

        // Before the fight, a long queue shows its last four rows of five, where a partial
        // trailing row counts as a row. For example, 23 players give 23 % 5 = 3, so start = (4 -
        // 3) * 5 = 5 and entries 5 to 22 fill slots 0 to 17. 25 players give (5 - 4) * 5 = 5 and
        // fill all twenty slots. 20 players start at 0.
        if (m_bMove)
        {
            if (m_ListLeftPlayer.Count >= 20)
            {
                i = (((m_ListLeftPlayer.Count % 5) == 0) ? (m_ListLeftPlayer.Count / 5 - 4) : (m_ListLeftPlayer.Count / 5 - 3)) * 5;
                shows = m_ListLeftPlayer.Count - i;
            }
            else
            {
                shows = m_ListLeftPlayer.Count;
            }
        }
        else
        {
            // After the fight data arrives, only the first twenty entries are shown, from the
            // start of the queue.
            len = m_ListLeftPlayer.Count > 20 ? 20 : m_ListLeftPlayer.Count;
            shows = len;
        }

        int j = 0;
        for (; i < len; i++)
        {
            string uid = string.Empty;
            if (m_ListLeftPlayer[i].Contains("Uid"))
            {
                uid = m_ListLeftPlayer[i]["Uid"].ToString();
            }
            else if (m_ListLeftPlayer[i].Contains("UserId"))
            {
                uid = m_ListLeftPlayer[i]["UserId"].ToString();
            }
            m_objLeft[j].Init(m_ListLeftPlayer[i]);
            m_objLeft[j++].gameObject.SetActive(true);
        }

        // Hides the surplus from the top down. For example, with 20 active slots and 18 to show,
        // slots 19 and 18 are switched off.
        for (int k = 1; k <= count - shows; k++)
        {
            m_objLeft[count - k].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Right-side counterpart of RefreshPlayerLeft, using the same row arithmetic.
    /// </summary>
    void RefreshPlayerRight()
    {
        int i = 0;
        int len = m_ListRightPlayer.Count;
        int count = 0;
        int shows = 0;

        for (; i < 20; i++)
        {
            if (m_objRight[i].gameObject.activeSelf)
            {
                count++;
            }
        }

        i = 0;
        shows = count;

        if (m_bMove)
        {
            if (m_ListRightPlayer.Count >= 20)
            {
                i = (((m_ListRightPlayer.Count % 5) == 0) ? (m_ListRightPlayer.Count / 5 - 4) : (m_ListRightPlayer.Count / 5 - 3)) * 5;
                shows = m_ListRightPlayer.Count - i;
            }
            else
            {
                shows = m_ListRightPlayer.Count;
            }
        }
        else
        {
            len = m_ListRightPlayer.Count > 20 ? 20 : m_ListRightPlayer.Count;
            shows = len;
        }

        int j = 0;
        for (; i < len; ++i)
        {
            string uid = string.Empty;
            if (m_ListRightPlayer[i].Contains("Uid"))
            {
                uid = m_ListRightPlayer[i]["Uid"].ToString();
            }
            else if (m_ListRightPlayer[i].Contains("UserId"))
            {
                uid = m_ListRightPlayer[i]["UserId"].ToString();
            }
            m_objRight[j].Init(m_ListRightPlayer[i]);
            m_objRight[j++].gameObject.SetActive(true);
        }

        for (int k = 1; k <= count - shows; k++)
        {
            m_objRight[count - k].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handles a person-change message given as a JSON string. "Type" "1" inserts the player and
    /// any other type removes them; "slide" "atk" picks the left side and any other value picks the
    /// right.
    /// </summary>
    void OnLegionBattlePersonChange(string content)
    {
        JsonData json = JsonMapper.ToObject(content);
        if (json["Type"].ToString() == "1")
        {
            if (json["slide"].ToString() == "atk")
            {
                DebugLog.Log(" before type = 1, slide = atk" + m_strPersonCountLeft.text);
                InsertPlayerLeft(json);
                DebugLog.Log(" after type = 1, slide = atk" + m_strPersonCountLeft.text);
            }
            else
            {
                DebugLog.Log(" before type = 1, slide = def" + m_strPersonCountRight.text);
                InsertPlayerRight(json);
                DebugLog.Log(" after type = 1, slide = def" + m_strPersonCountRight.text);
            }
        }
        else
        {
            if (json["slide"].ToString() == "atk")
            {
                DebugLog.Log(" before type = 2, slide = atk" + m_strPersonCountLeft.text);
                RemovePlayerLeft(json);
                DebugLog.Log(" after type = 2, slide = atk" + m_strPersonCountLeft.text);
            }
            else
            {
                DebugLog.Log(" before type = 2, slide = def" + m_strPersonCountRight.text);
                RemovePlayerRight(json);
                DebugLog.Log(" after type = 2, slide = def" + m_strPersonCountRight.text);
            }
        }
    }

    /// <summary>
    /// Acts only when the round counter has reached four. It plays the win effect under
    /// m_objEffect, and when that finishes it starts a second effect and builds the result text.
    /// </summary>
    void Result()
    {
        if (m_n32Step >= 4)
        {
            Effect.Create("LegionBattle/fx_legionbattle_win", delegate(Effect effect)
            {
                effect.transform.parent = m_objEffect.transform;
                effect.transform.localScale = Vector3.one;
                effect.transform.localPosition = new Vector3(0f, 0f, 0f);
                effect.SetCallback(delegate()
                {
                    Effect.Create("LegionBattle/fx_legionbattle_yanhua", delegate(Effect effect2)
                    {
                        effect2.transform.parent = m_objEffect.transform;
                        effect2.transform.localScale = Vector3.one;
                        effect2.transform.localPosition = new Vector3(0f, 0f, 0f);
                    });
                    // The localised legion label follows the winner's name, wrapped in bracketed
                    // green or red hex colour tags for winner code 1 or 2. For any other code the
                    // label text is left as it was, but the result panel is still shown.
                    string legion = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("socialLegionBtnLabel");
                    if (m_n32Win == 1)
                    {
                        m_strLabelResult.text = "[00ff00]" + m_labelLeftLegionName.text + "[-]" + "   " + legion;
                    }
                    else if (m_n32Win == 2)
                    {
                        m_strLabelResult.text = "[ff0000]" + m_labelRightLegionName.text + "[-]" + "   " + legion;
                    }
                    m_objResult.SetActive(true);
                });
            });
        }
    }

    /// <summary>
    /// Unless the room type is "2", asks the server to exit with exit type "2" and waits for
    /// OnAckLeave. In a type "2" room the screen is simply closed without a request.
    /// </summary>
    void OnClickLeave()
    {
        if (m_strType != "2")
        {
            WWWForm form = new WWWForm();
            form.AddField("Id", m_strMapId);
            form.AddField("Type", "2");
            HttpClient.Instance.Request("legionattack.php?do=exit", form, OnAckLeave);
            UISystem.Instance.ShowLoading(gameObject);
        }
        else
        {
            UISystem.Instance.Backward(gameObject);
        }
    }

    /// <summary>
    /// On success, closes the screen and restores the main music. On failure, only the overlay is
    /// cleared and the room stays open.
    /// </summary>
    void OnAckLeave(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.NetError && res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            ResourceSystem.Load(AudioSystem.Sound_BGM_Main, delegate(UnityEngine.Object asset)
            {
                AudioSystem.PlayBGM(asset as AudioClip, AudioSystem.Sound_BGM_Main);
            });
        }
    }

    /// <summary>
    /// Same exit request as OnClickLeave, but with exit type "1" and no room type check.
    /// </summary>
    void OnClickOut()
    {
        WWWForm form = new WWWForm();
        form.AddField("Id", m_strMapId);
        form.AddField("Type", "1");
        HttpClient.Instance.Request("legionattack.php?do=exit", form, OnAckOut);
        UISystem.Instance.ShowLoading(gameObject);
    }

    void OnAckOut(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (!res.NetError && res.Success)
        {
            UISystem.Instance.Backward(gameObject);

            ResourceSystem.Load(AudioSystem.Sound_BGM_Main, delegate(UnityEngine.Object asset)
            {
                AudioSystem.PlayBGM(asset as AudioClip, AudioSystem.Sound_BGM_Main);
            });
        }
    }

    /// <summary>
    /// Closes the result panel and destroys the effect container holding the win effects. The
    /// activeSelf check makes a second click do nothing.
    /// </summary>
    void OnClickResult()
    {
        if (m_objResult.activeSelf)
        {
            m_objResult.SetActive(false);
            Destroy(m_objEffect);
        }
    }
}
