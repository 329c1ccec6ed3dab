/*
 * Shows one journey boss, a thief, on a screen: its name, level, HP bar, flee state, challenge
 * cooldown, avatar and a ranking of players who damaged it. Both Init overloads and
 * RefreshJourneyInfo end in SetContent, which fills every widget from one JSON object. OnFight
 * opens a battle layer. OnBattleResult queues awards in BonusShow, then Result either marks the
 * thief caught and closes, or fetches the info again. m_bClose is shared with the avatar download
 * callback, so a texture that arrives after the screen is left is cached but not applied.
 */
using UnityEngine;
using LitJson;

public class JourneyShow : MonoBehaviour {

    public UILabel m_labelBossName;
    public StringIDLabel m_strIDRunaway_1;
    public StringIDLabel m_strIDRunaway_2;
    public StringIDLabel m_strIDRunaway_3;
    public UILabel m_labelLevel;
    public UILabel m_labelAttack;
    /// <summary>
    /// Countdown for the thief's flee time; SetContent shows it only while FleeTime is positive.
    /// </summary>
    public TimeCountdown m_labelRunawayTime;
    public TimeCountdown m_labelCDTime;
    /// <summary>
    /// Used as the HP bar: setHp sets its fill to current HP divided by max HP.
    /// </summary>
    public UISprite m_usTime;
    public UITexture m_objUITexture;

    public StringIDLabel m_strlabelPlayerPos;
    public UILabel m_labelPlayerName;
    public UILabel m_labelAtk;
    public UILabel m_labelATKCount;
    public GameObject m_objPlayerInfo;

    public GameObject m_objLeft;
    public GameObject m_objRight;

    /// <summary>
    /// The HpRankList array from the server; SetPlayer indexes into it.
    /// </summary>
    private JsonData m_JsPlayers;
    /// <summary>
    /// Index of the shown ranking entry, or -1 when the list is empty; the arrow handlers step from
    /// it.
    /// </summary>
    private int m_n32CurPlayer = -1;
    private int m_n32MaxCDT = 0;
    /// <summary>
    /// Holds "time" and "cash", which OnBuyTime uses to price clearing the cooldown.
    /// </summary>
    private JsonData m_JsClearCDT;
    private bool m_bBattle = false;

    /// <summary>
    /// Server journey id as a string, sent on refresh and passed to the battle.
    /// </summary>
    private string m_n32ID;
    /// <summary>
    /// Kept so UpdateThief can redraw the bar at zero without new data.
    /// </summary>
    private int m_n32HPMax = 0;
    /// <summary>
    /// Set when the screen goes back; OnAckGetPic checks it before touching the texture widget.
    /// </summary>
    private bool m_bClose = false;
    public enum ThieveType
    {
        eMysticThief,//神秘
        eEliteThief,//精英
    }

    void Awake()
    {
        // The bar stays empty until setHp runs.
        m_usTime.fillAmount = 0;    
    }

    /// <summary>
    /// Fetches the info by id; the loading indicator stays up until OnAckGetInfo clears it.
    /// </summary>
    public void Init(string id)
    {
        // Cleared so an avatar that arrives for this showing is applied.
        m_bClose = false;

        m_n32ID = id;
        WWWForm form = new WWWForm();
        form.AddField("userJourneyId", id);
        HttpClient.Instance.Request("Journey.php?do=GetUserJourneyInfo", form, OnAckGetInfo);
        UISystem.Instance.ShowLoading(gameObject);
    }

    /// <summary>
    /// Uses data that was already fetched: no request and no loading indicator.
    /// </summary>
    public void Init(JsonData data)
    {
        m_n32ID = data["UserJourneyId"].ToString();
        SetContent(data);
    }

    void OnAckGetInfo(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        // On failure the screen is marked closed and left, so a pending avatar is not applied.
        if (res.NetError || !res.Success)
        {
            m_bClose = true;
            UISystem.Instance.Backward(gameObject);
            return;
        }
        SetContent(res.Data["userJourneyInfo"]);
    }

    /// <summary>
    /// Expects Level, Status, FleeTime, HPCurrent, HPCount, JourneyBigAvatar, CDTimeStatus,
    /// clear_cd_time, max_cd_time and CDTime; a missing numeric field makes int.Parse throw.
    /// </summary>
    void SetContent(JsonData data)
    {
        if (data["JourneyName"] == null)
        {
            m_labelBossName.text = string.Empty;
        }
        else
        {
            m_labelBossName.text = data["JourneyName"].ToString();
        }
        m_labelLevel.text = "LEVEL." + data["Level"].ToString();

        // Status is checked first, so a thief with Status "2" shows the second label even when
        // FleeTime is still positive. Otherwise FleeTime of zero or less shows the third label,
        // and a positive value starts the countdown with the first label.
        if (data["Status"].ToString() == "2")
        {
            m_labelRunawayTime.gameObject.SetActive(false);
            m_strIDRunaway_1.gameObject.SetActive(false);
            m_strIDRunaway_2.gameObject.SetActive(true);
            m_strIDRunaway_3.gameObject.SetActive(false);
        }
        else if (int.Parse(data["FleeTime"].ToString()) <= 0)
        {
            m_labelRunawayTime.gameObject.SetActive(false);
            m_strIDRunaway_1.gameObject.SetActive(false);
            m_strIDRunaway_2.gameObject.SetActive(false);
            m_strIDRunaway_3.gameObject.SetActive(true);
        }
        else
        {
            m_labelRunawayTime.gameObject.SetActive(true);
            m_strIDRunaway_1.gameObject.SetActive(true);
            m_labelRunawayTime.setTime(int.Parse(data["FleeTime"].ToString()));
            m_strIDRunaway_2.gameObject.SetActive(false);
            m_strIDRunaway_3.gameObject.SetActive(false);
        }

        // setHp overwrites this text on the next step and adds its colour tags.
        m_labelAttack.text = data["HPCurrent"].ToString() + "/" + data["HPCount"].ToString();
        m_n32HPMax = int.Parse(data["HPCount"].ToString());

        setHp(int.Parse(data["HPCurrent"].ToString()), m_n32HPMax);

        // The cache key is the last path segment of the avatar address, split on either slash:
        // "a/b\c.png" gives "c.png". OnAckGetPic uses the same rule, so a downloaded image is
        // found here next time.
        char[] delimiterChars = { '/', '\\' };
        string[] temp = data["JourneyBigAvatar"].ToString().Split(delimiterChars);

        string nameKey = temp[temp.Length - 1];
        if (UserData.Instance.m_objTextureData.ContainsKey(nameKey))
        {
            m_objUITexture.mainTexture = (Texture)UserData.Instance.m_objTextureData[nameKey];
            m_objUITexture.gameObject.SetActive(true);
        }
        else 
        {
            // On a cache miss the image is downloaded and the widget stays as it was until
            // OnAckGetPic applies the texture.
            HttpClient.Instance.RequestUrl(data["JourneyBigAvatar"].ToString(), OnAckGetPic);
        }

        m_bBattle = data["CDTimeStatus"].ToString() == "1" ? true : false;//是否可以挑战
        m_JsClearCDT = data["clear_cd_time"];//CD时间清零数据（时间和花费）
        m_n32MaxCDT = int.Parse(data["max_cd_time"].ToString());//CD最大次数

        m_labelCDTime.setTime(int.Parse(data["CDTime"].ToString()));

        // A missing or empty ranking hides the player panel and both arrows; otherwise the first
        // entry is shown.
        if (data.Contains("HpRankList") && data["HpRankList"].Count != 0)
        {
            m_objPlayerInfo.SetActive(true);
            m_JsPlayers = data["HpRankList"];
            SetPlayer(0);
        }
        else 
        {
            m_objPlayerInfo.SetActive(false);
            m_objLeft.SetActive(false);
            m_objRight.SetActive(false);
        }
    }

    /// <summary>
    /// A pos outside the list is ignored and the current entry stays. Arrow visibility is set by
    /// the general rule, then the two ends override it, and a one-entry list hides both. For 3
    /// entries: pos 0 gives right only, pos 1 gives both, pos 2 gives left only.
    /// </summary>
    void SetPlayer(int pos)
    {
        if (m_JsPlayers.Count == 0)
        {
            m_n32CurPlayer = -1;
            return;
        }
        else if (pos < 0)
        {
            return;
        }
        else if (pos >= m_JsPlayers.Count)
        {
            return;
        }

        m_objLeft.SetActive(pos > 0);
        m_objRight.SetActive(pos < m_JsPlayers.Count - 1);
        if (pos == 0)
        {
            m_objLeft.SetActive(false);
            m_objRight.SetActive(true);
        }
        if (pos == m_JsPlayers.Count - 1)
        {
            m_objLeft.SetActive(true);
            m_objRight.SetActive(false);
        }
        if (m_JsPlayers.Count == 1)
        {
            m_objLeft.SetActive(false);
            m_objRight.SetActive(false);
        }

        m_n32CurPlayer = pos;
        // Each entry must carry NickName, HP and Round.
        m_labelPlayerName.text = m_JsPlayers[m_n32CurPlayer]["NickName"].ToString();
        m_labelAtk.text = m_JsPlayers[m_n32CurPlayer]["HP"].ToString();
        m_labelATKCount.text = m_JsPlayers[m_n32CurPlayer]["Round"].ToString();
        // The first entry is labelled with the "firewar_curmvp" text. Others get "firewar_currank"
        // plus a 1-based rank, so pos 2 gives that text followed by "3: ".
        if (pos == 0 || m_JsPlayers.Count == 1)
        {
            m_strlabelPlayerPos.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("firewar_curmvp");
            return;
        }
        m_strlabelPlayerPos.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("firewar_currank") + (pos+1).ToString() + ": ";
    }

    void OnAckGetPic(WWW www)
    {
        DebugLog.Log("OnAckGetPic isDone:" + www.isDone +
                " progress:" + www.progress);
        // A download that failed or is not complete is logged and dropped, and no texture is
        // cached.
        if (!string.IsNullOrEmpty(www.error)
                || !www.isDone
                || www.progress < 1.0f) {
            DebugLog.Log(www.error);
            return;
        }
        if (www.texture != null)
        {
            char[] delimiterChars = { '/', '\\' };
            string[] temp2 = www.url.Split(delimiterChars);

            string nameKey = temp2[temp2.Length - 1];
            // Cached even when the screen has closed, so the next showing can skip the download.
            UserData.Instance.AddTexture(nameKey, www.texture);

            if (!m_bClose) {
                m_objUITexture.mainTexture = www.texture;
                m_objUITexture.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows the thief as caught: the bar at zero (red when max is positive, since 0 is at most
    /// 0.2), the flee countdown stopped and hidden, and the second label switched to the "catched"
    /// string id.
    /// </summary>
    public void UpdateThief()
    {
        setHp(0, m_n32HPMax);
        m_labelRunawayTime.setTime(0);
        m_labelRunawayTime.gameObject.SetActive(false);
        m_strIDRunaway_1.gameObject.SetActive(false);
        m_strIDRunaway_2.gameObject.SetActive(true);
        m_strIDRunaway_3.gameObject.SetActive(false);

        m_strIDRunaway_2.stringID = "catched";
    }

    void setHp(int curHp, int maxHp)
    {
        // The colour comes from the HP ratio: above 0.2 and below 0.5 is yellow, 0.2 or less is
        // red, anything else is plain. For example 30/100 is yellow, 20/100 is red and 50/100 is
        // plain. The bracket codes are colour tags that the label renders. With maxHp 0, no colour
        // is applied.
        if (maxHp > 0 && ((float)curHp / maxHp) < 0.5f && ((float)curHp / maxHp) > 0.2f)
        {
            m_labelAttack.text = "[ffff00]" + curHp.ToString() + "[-]" + "/" + maxHp.ToString(); ;
        }
        else if (maxHp > 0 && ((float)curHp / maxHp) <= 0.2f)
        {
            m_labelAttack.text = "[ff0000]" + curHp.ToString() + "[-]" + "/" + maxHp.ToString(); ;
        }
        else
        {
            m_labelAttack.text = curHp.ToString() + "/" + maxHp.ToString();
        }
        m_usTime.fillAmount = ((float)curHp / maxHp);
    }

    void OnBattleResult(bool bWin, JsonData result)
    {
        // A null result is ignored entirely, so neither awards nor Result follow.
        if (result == null)
        {
            return;
        }

        if (result.Contains("Award") && result["Award"].Contains("Coins"))
        {
            // Coins are added to the user's total but are not queued as a bonus.
            UserData.Instance.Info.Coins += int.Parse(result["Award"]["Coins"].ToString());
        }

        // Cash and Ticket are applied only when present, non-empty and non-zero, and each is both
        // added to the user's totals and queued for display.
        if (result.Contains("Award") && result["Award"].Contains("Cash")
                && !string.IsNullOrEmpty(result["Award"]["Cash"].ToString())
                && int.Parse(result["Award"]["Cash"].ToString()) != 0)
        {
            UserData.Instance.Info.Cash += int.Parse(result["Award"]["Cash"].ToString());
            BonusShow.AddBonus("Cash_" + result["Award"]["Cash"].ToString());
        }

        if (result.Contains("Award") && result["Award"].Contains("Ticket")
                && !string.IsNullOrEmpty(result["Award"]["Ticket"].ToString())
                && int.Parse(result["Award"]["Ticket"].ToString()) != 0)
        {
            UserData.Instance.Info.Ticket += int.Parse(result["Award"]["Ticket"].ToString());
            BonusShow.AddBonus("Ticket_" + result["Award"]["Ticket"].ToString());
        }

        if (result.Contains("Award") && result["Award"].Contains("achievedPointsTarget"))
        {
            string strPointLevel = string.Empty;
            // The targets are joined with "_" and split again, so each one becomes its own bonus:
            // [3,5] gives "3_5", then "JourneyPointLevel_3" and "JourneyPointLevel_5".
            for (int i = 0; i < result["Award"]["achievedPointsTarget"].Count - 1; ++i)
            {
                strPointLevel += result["Award"]["achievedPointsTarget"][i].ToString() + "_";
            }
            if (result["Award"]["achievedPointsTarget"].Count != 0)
                strPointLevel += result["Award"]["achievedPointsTarget"][result["Award"]["achievedPointsTarget"].Count - 1].ToString();

            if(!string.IsNullOrEmpty(strPointLevel))
            {
                string[] point = strPointLevel.Split('_');
                for (int i = 0; i < point.Length; ++i)
                {
                    BonusShow.AddBonus("JourneyPointLevel_" + point[i]);
                }
            }
        }

        if (result.Contains("AwardChips"))
        {
            for (int i = 0; i < result["AwardChips"].Count; ++i)
            {
                // Chips whose id CardDataBase does not know are skipped; the rest are queued as
                // "CardChip_id_num".
                CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardChips"][i]["ChipId"].ToString());
                if (card != null)
                {
                    string strCardObj = "CardChip_" + result["AwardChips"][i]["ChipId"].ToString() + "_" + result["AwardChips"][i]["Num"].ToString();
                    BonusShow.AddBonus(strCardObj);
                }
            }
        }

        bool haveElite = false;
        string[] paramList = new string[3] { string.Empty, string.Empty, string.Empty };
        if (result.Contains("AwardCards"))
        {
            for (int i = 0; i < result["AwardCards"].Count; ++i)
            {
                CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardCards"][i].ToString());

                if (card != null)
                {
                    // A card of 4 stars or more marks the award as elite. When several cards
                    // qualify, the last one's star level, name and invite code fill the share
                    // parameters.
                    if (card.Star >= 4)
                    {
                        haveElite = true;
                        paramList[0] = card.StarLv;
                        paramList[1] = card.CardName;
                        paramList[2] = UserData.Instance.Info.InviteCode;
                    }

                    string strCardObj = "Card_" + result["AwardCards"][i].ToString();
                    BonusShow.AddBonus(strCardObj);
                }
            }
        }

        // With nothing queued, Result runs at once; otherwise it runs from the callback after
        // BonusShow closes.
        if (BonusShow.GetCount() == 0)
        {
            Result(bWin);
        }
        else
        {
            BonusShow.Show(delegate (int res)
            {
                if (haveElite)
                {
                    if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91) || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk)
                        || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP) || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91) || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
                    {
                    }
                    else
                    {
                        // For an elite card on a platform not in the list above, a share box is
                        // shown with "Push_weibo2" and the card parameters, and Result waits for
                        // that box's callback.
                        UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, delegate (GameObject layer)
                        {
                            SoftBlogMsgBox softblog = layer.GetComponent<SoftBlogMsgBox>();
                            softblog.SetCallback(delegate (int ret)
                            {
                                Result(bWin);
                            });
                            softblog.Init("Push_weibo2", paramList);
                        });
                    }
                }
                else
                {
                    Result(bWin);
                }
            });
        }
    }

    /// <summary>
    /// A win shows the caught state and leaves the screen. A loss fetches the info again so HP and
    /// the ranking reflect the battle.
    /// </summary>
    void Result(bool flag)
    {
        if (flag)
        {
            UpdateThief();
            UISystem.Instance.Backward(gameObject);
        }
        else
        {
            RefreshJourneyInfo();
        }
    }

    //刷新好友挑战信息
    public void RefreshJourneyInfo()
    {
        // Reuses OnAckGetInfo, so a failed refresh also closes the screen.
        UISystem.Instance.ShowLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("userJourneyId", m_n32ID);
        HttpClient.Instance.Request("Journey.php?do=GetUserJourneyInfo", form, OnAckGetInfo);

        UISystem.Instance.ShowLoading(gameObject);
    }

    void OnClickLeft()
    {
        // Stepping past either end does nothing, because SetPlayer ignores positions out of range.
        SetPlayer(m_n32CurPlayer - 1);
    }

    void OnClickRight()
    {
        SetPlayer(m_n32CurPlayer + 1);
    }

    void OnFight()
    {
        // The battle layer runs the journey battle for this id and reports through OnBattleResult.
        UISystem.Instance.CreateLayer("Battle/BattleGround", delegate (GameObject layer)
        {
            BattleGround bgPanel = layer.GetComponent<BattleGround>();
            bgPanel.StartJourneyBattle(m_n32ID, OnBattleResult);
        });
    }

    void OnAddFriend()
    {
        UISystem.Instance.CreateLayer("Society/friend/FriendListInterface");
    }

    void OnBuyThievesTime(Response ret)
    {
        if (ret.Success)
        {
            m_labelCDTime.setTime(0);
        }
    }

    void OnBuyTime()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_Buy_MsgBox", delegate (GameObject layer)
        {
            Agree_Cancel_Buy_MsgBox box = layer.GetComponent<Agree_Cancel_Buy_MsgBox>();
            // The price is the remaining cooldown rounded up to whole "time" blocks, times "cash".
            // With NowTime 250, time 100 and cash 5, that is 2 + 1 = 3 blocks, so 15.
            box.Init("addChallengeNum", new string[1] { (((m_labelCDTime.NowTime / (int.Parse(m_JsClearCDT["time"].ToString()))) + ((m_labelCDTime.NowTime % (int.Parse(m_JsClearCDT["time"].ToString()))) == 0 ? 0 : 1))
                    * int.Parse(m_JsClearCDT["cash"].ToString())).ToString() });
            box.SetCallback(MessageBoxCallback);
        });
    }

    void MessageBoxCallback(int ret)
    {
        // Only a reply of 1 sends the clear request, which carries no form fields.
        if (ret == 1)
        {
            UISystem.Instance.ShowLoading(gameObject);
            HttpClient.Instance.Request("Journey.php?do=ClearCDTime", null, OnAckBuyRankTimes);
        }
    }

    void OnAckBuyRankTimes(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        // On failure the loading indicator is cleared and the cooldown and cash stay as they were.
        if (res.NetError || !res.Success)
        {
            return;
        }

        // Deducts the server-reported cost locally, then zeroes the countdown.
        UserData.Instance.Info.Cash -= int.Parse(res.Data["Cash"].ToString());
        m_labelCDTime.setTime(0);
    }

    void OnReturn()
    {
        // Set before going back so a late avatar download does not touch this screen.
        m_bClose = true;
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickRules()
    {
        ResourceSystem.Load("GUI/Journey/JourneyRule", delegate (UnityEngine.Object prefab)
        {
            GameObject obj = Instantiate(prefab) as GameObject;
            // The rules panel is attached as a child at unit scale, offset -150 on z from this
            // screen.
            obj.transform.parent = gameObject.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, -150);

            JourneyRule item = obj.GetComponent<JourneyRule>();
            item.Init();
        });
    }
}
