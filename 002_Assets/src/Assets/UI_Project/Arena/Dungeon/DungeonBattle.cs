/*
 * Runs the dungeon battle screen. On load and after each battle it fetches GetUserDungeon, and
 * OnUserDungeon keeps the floor conditions, finished bosses, resurrection count and price, and
 * current layer. It then fills a ListCycle with one Floors row per floor up to the next one. Each
 * row reports clicks back through SetLayer into m_n32layer, which OnClickBattle sends to
 * BattleGround. OnBattleResult adds the awards to UserData, queues them in BonusShow, and then
 * calls Result to reload the screen's state.
 */
using UnityEngine;
using LitJson;
using System;

public class DungeonBattle : MonoBehaviour
{
    public UILabel m_labelCurFloor;
    public ListCycle m_Cycle;
    JsonData m_JsData;
    JsonData m_JsUser;
    /// <summary>
    /// Resurrection price from the server; the buy dialog shows it, and OnAckBuy replaces it with
    /// NextCash after each purchase.
    /// </summary>
    string m_strCash;

    /// <summary>
    /// Numbers of finished boss floors, split from a comma-separated server string.
    /// </summary>
    string[] m_strboss;
    /// <summary>
    /// Floor picked as the battle target; rows set it through SetLayer, and Result clears it to 0
    /// before reloading.
    /// </summary>
    int m_n32layer;

    public UITexture m_TexBuff;
    public StringIDLabel m_strlabelCount;
    /// <summary>
    /// Resurrections left; a negative value selects the no-times label.
    /// </summary>
    int m_n32Resurrect;

    private System.String m_strBuffTip = System.String.Empty;
	// Use this for initialization
    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;
        HttpClient.Instance.Request("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
    }

    void OnUserDungeon(Response res)
    {
        // Loading is ended before the result is checked, so a failed request also clears it before
        // the screen goes back.
        UISystem.Instance.OnLoadOK(this.gameObject);
        
        if(res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        m_JsData = res.Data["DungeonConditions"];
        m_strCash = res.Data["RCash"].ToString();

        int layer = Int32.Parse(res.Data["UserDungeon"]["CurrentLayer"].ToString());
        m_JsUser = res.Data["UserDungeon"];

        

        m_strboss = res.Data["UserDungeon"]["FinishedBoss"].ToString().Split(new char[1] { ',' });

        // The label shows the next floor to fight, which is one above the stored layer, capped at
        // 100. For example, stored 41 shows 42, and stored 100 stays 100. The same number becomes
        // the row count and the default target.
        if(layer == 100)
        {
            m_labelCurFloor.text = "100";
        }
        else if(layer == 99)
        {
            layer++;
            m_labelCurFloor.text = layer.ToString();
        }
        else
        {
            layer++;
            m_labelCurFloor.text = layer.ToString();
        }

        // A BuffId of "0" hides the whole buff widget. Any other id loads its picture and keeps
        // the tip for the buff and anger windows.
        if (res.Data["BuffId"].ToString() == "0")
        {
            m_TexBuff.gameObject.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            SetBuffShow(Int32.Parse(res.Data["BuffId"].ToString()), res.Data["Content"].ToString());
        }

        m_n32Resurrect = Int32.Parse(res.Data["UserDungeon"]["Resurrection"].ToString());


        if (m_n32Resurrect < 0)
        {
            m_strlabelCount.stringID = "dungeonReviceNoTimes";
        }
        else
        {
            m_strlabelCount.stringID = "dungeonReviceTimes$0";
        }

        // Both string IDs get the count as their only format argument.
        System.String[] str = new System.String[1] { m_n32Resurrect.ToString() };

        m_strlabelCount.Format(str);

        // The list gets one row per floor from 1 to the shown layer, built by UpdateCallback, and
        // then scrolls to the bottom.
        m_Cycle.Init(layer, new ListCycle.UpdateCallback(this.UpdateCallback));
        m_Cycle.ScrolBottom();

        // The shown next floor becomes the battle target until a row click changes it.
        SetLayer(layer);
    }

    /// <summary>
    /// Fills the row for floor index+1, counting from 0. A floor is marked finished when its number
    /// is in FinishedBoss: with "10,20", floors 10 and 20 are marked. A floor that has a condition
    /// entry shows its text through the JSON overload. Any other floor uses the plain overload,
    /// which is passed true rather than the boss flag. The row for the current target is
    /// re-highlighted.
    /// </summary>
    void UpdateCallback(int index, GameObject obj)
    {
        bool flag = false;
        for(int i = 0; i<m_strboss.Length;i++)
        {
            if(m_strboss[i] == (index+1).ToString())
            {
                flag = true;
            }
        }

        for (int i = 0; i < m_JsData.Count; i++)
        {
            if(Int32.Parse(m_JsData[i]["Layer"].ToString()) == (index + 1))
            {

                // The row is passed SetLayer as its click callback and the server's current layer,
                // so it can grey out the floor just after it.
                obj.GetComponent<Floors>().Init(m_JsData[i], index + 1, flag, SetLayer, Int32.Parse(m_JsUser["CurrentLayer"].ToString()));
                if (index+1==m_n32layer)
                {
                    obj.GetComponent<Floors>().Setlayer();
                }
                return;
            }
        }

        obj.GetComponent<Floors>().Init(index + 1, true, SetLayer, Int32.Parse(m_JsUser["CurrentLayer"].ToString()));
        if (index + 1 == m_n32layer)
        {
            obj.GetComponent<Floors>().Setlayer();
        }
    }

    void SetLayer(int layer)
    {
        m_n32layer = layer;
    }

    /// <summary>
    /// The picture path is the buff id under Imgs/anger, with "_en" added for English. If loading
    /// gives no texture, a log line is written and the texture stays null.
    /// </summary>
    public void SetBuffShow(int buffid, string tip)
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            ResourceSystem.Load("Imgs/anger/" + buffid.ToString() + "_en", (UnityEngine.Object texture) => { m_TexBuff.mainTexture = texture as Texture; if (m_TexBuff.mainTexture == null) { DebugLog.Log("header pic " + buffid.ToString() + " is Null"); } }); ;
        }
        else
        {
            ResourceSystem.Load("Imgs/anger/" + buffid.ToString(), (UnityEngine.Object texture) => { m_TexBuff.mainTexture = texture as Texture; if (m_TexBuff.mainTexture == null) { DebugLog.Log("header pic " + buffid.ToString() + " is Null"); } }); ;
        }

        m_TexBuff.gameObject.transform.parent.gameObject.SetActive(true);

        m_strBuffTip = tip;
    }

    /// <summary>
    /// Runs only if the anger window was opened since the last refresh; it reloads dungeon state
    /// once and clears the flag.
    /// </summary>
    void OnRefresh()
    {
        if(m_bOpenAnger)
        {
            Result(true);
            m_bOpenAnger = false;
        }
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    bool m_bOpenAnger = false;
    void OnClickAnger()
    {
        UISystem.Instance.CreateLayer("Arena/Dungeon/AngerMain",
            layer =>
            {
                layer.GetComponent<AngerMain>().m_labelAnger.text = m_JsUser["Anger"].ToString();

                // The buff is passed on only while the widget is visible. A missing texture is
                // sent as a null name with the tip still set.
                if(m_TexBuff.gameObject.transform.parent.gameObject.activeSelf)
                {
                    if(m_TexBuff.mainTexture == null)
                    {
                        layer.GetComponent<AngerMain>().SetBuffShow(null ,m_strBuffTip);
                    }
                    else
                    {
                        layer.GetComponent<AngerMain>().SetBuffShow(m_TexBuff.mainTexture.name ,m_strBuffTip);
                    }
                    
                }

                m_bOpenAnger = true;
            });
    }


    void OnClickBuff()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
            layer =>
            {
                Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
                msgbox.setInfoText(m_strBuffTip);
                msgbox.setHintsID("dialog_sclose");
            });
    }

    void OnClickAdd()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_Buy_MsgBox",
           layer =>
           {
               Agree_Cancel_Buy_MsgBox msgbox = layer.GetComponent<Agree_Cancel_Buy_MsgBox>();
               // The price from the last GetUserDungeon or purchase fills the first argument of
               // the confirm text.
               msgbox.Init("addResurrectionDesc$0", new string[2] { m_strCash, null });
               msgbox.SetCallback(OnBuy);
           });
    }

    void OnBuy(int ret)
    {
        // Only a result of 1 from the dialog sends the purchase.
        if (ret == 1)
        {
            HttpClient.Instance.Request("dungeon.php?do=BuyResurrection", null, OnAckBuy);
            UISystem.Instance.ShowLoading(this.gameObject);
        }
    }

    void OnAckBuy(Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (res.NetError || !res.Success)
        {
            return;
        }

        // The server's Cash value is taken from the local balance. The count goes up by one, and
        // the label's string ID is chosen again, since a purchase can bring a negative count back
        // to zero or above.
        UserData.Instance.Info.Cash -= Int32.Parse(res.Data["Cash"].ToString());
        System.String[] str = new System.String[1];
        m_n32Resurrect++;

        if (m_n32Resurrect < 0)
        {
            m_strlabelCount.stringID = "dungeonReviceNoTimes";
        }
        else
        {
            m_strlabelCount.stringID = "dungeonReviceTimes$0";
        }

        str[0] = m_n32Resurrect.ToString();

        
        m_strlabelCount.Format(str);

        m_strCash = res.Data["NextCash"].ToString();
    }

    void OnClickShop()
    {
        UISystem.Instance.CreateLayer("Store/UIStore");
    }

    void OnClickCardGroup()
    {
        UISystem.Instance.CreateLayer("CardGroup/CardGroup");
    }

    void OnClickBattle()
    {
        UISystem.Instance.CreateLayer("Battle/BattleGround",
           layer =>
           {
               BattleGround battle = layer.GetComponent<BattleGround>();
               // The battle is for the selected floor, so the floor last clicked or set by default
               // is the one fought.
               battle.StartDungeonBattle(m_n32layer.ToString(),OnBattleResult);
            });
    }



    void OnBattleResult(System.Boolean bWin, JsonData result)
    {
        // With a null result the method returns without a reload.
        if (result == null)
        {
            return;
        }

        // Coins are added without being queued for display. Cash and Ticket are added and queued
        // only when present, not empty and not zero.
        if (result.Contains("Award") && result["Award"].Contains("Coins"))
        {
            UserData.Instance.Info.Coins += Int32.Parse(result["Award"]["Coins"].ToString());
        }
        if (result.Contains("Award") && result["Award"].Contains("Cash") && !String.IsNullOrEmpty(result["Award"]["Cash"].ToString()) && Int32.Parse(result["Award"]["Cash"].ToString()) != 0)
        {
            UserData.Instance.Info.Cash += Int32.Parse(result["Award"]["Cash"].ToString());
            BonusShow.AddBonus("Cash_" + result["Award"]["Cash"].ToString());
        }
        if (result.Contains("Award") && result["Award"].Contains("Ticket") && !String.IsNullOrEmpty(result["Award"]["Ticket"].ToString()) && Int32.Parse(result["Award"]["Ticket"].ToString()) != 0)
        {
            UserData.Instance.Info.Ticket += Int32.Parse(result["Award"]["Ticket"].ToString());
            BonusShow.AddBonus("Ticket_" + result["Award"]["Ticket"].ToString());
        }

        // A higher server level makes the full user info be requested again. The experience fields
        // are simply overwritten.
        if(Int32.Parse(result["User"]["Level"].ToString()) > UserData.Instance.Info.Level)
        {
            UserData.Instance.RequestUserInfo();
        }

        UserData.Instance.Info.Exp = Int32.Parse(result["User"]["Exp"].ToString());
        UserData.Instance.Info.PrevExp = Int32.Parse(result["User"]["PrevExp"].ToString());
        UserData.Instance.Info.NextExp = Int32.Parse(result["User"]["NextExp"].ToString());
        
        bool haveElite = false;
        
        string[] paramList= new string[3];
        paramList[0]= string.Empty;
        paramList[1]= string.Empty;
        paramList[2]= string.Empty;

        // Each awarded card found in the card database is queued as "Card_<id>". For each card of
        // 4 stars or more, the share arguments take its star, name and the user's invite code, so
        // the last such card wins.
        if (result.Contains("AwardCards"))
        {
            for (int i = 0; i < result["AwardCards"].Count; i++)
            { 
                CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardCards"][i].ToString());
                if (card != null)
                {
                    if(card.Star >= 4)
                    {
                        haveElite = true;
                        paramList[0] = card.Star.ToString();
                        paramList[1] = card.CardName;
                        paramList[2] = UserData.Instance.Info.InviteCode;
                    }
                    System.String str = "Card_" + result["AwardCards"][i].ToString();
                    BonusShow.AddBonus(str);

                    
                }
            }
        }


        // Chips are queued as "CardChip_<id>_<count>", and only for ids the card database knows.
        if (result.Contains("AwardChips"))
        {
            for(int i=0; i<result["AwardChips"].Count; i++)
            {
                CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardChips"][i]["ChipId"].ToString());
                if(card != null)
                {
                    System.String str = "CardChip_" + result["AwardChips"][i]["ChipId"].ToString() + "_" + result["AwardChips"][i]["Num"].ToString();
                    BonusShow.AddBonus(str);
                }
            }
        }

        // With nothing queued, the reload runs at once; otherwise it runs from the bonus display's
        // callback.
        if (BonusShow.GetCount() == 0)
        {
            Result(bWin);
        }
        else
        {

            BonusShow.Show((int res) =>
            {
                if (haveElite)
                {
                    // On the listed platforms, no share box is shown for an elite card.
                    if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC)
                        || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91)
                        || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk)
                        || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP)
                        || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91)
                        || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
                    {

                    }
                    else
                    {
                        // The share box is built on the high message-box layer, and the reload
                        // runs from its callback.
                        UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, (GameObject layer) =>
                        {
                            SoftBlogMsgBox msgbox = layer.GetComponent<SoftBlogMsgBox>();
                            msgbox.SetCallback((int ret) =>
                            {
                                Result(bWin);
                            });
                            msgbox.Init("Push_weibo2", paramList);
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
    /// Clears the target, reloads dungeon state through OnUserDungeon, and shows loading. The win
    /// flag is not used.
    /// </summary>
    void Result(System.Boolean flag)
    {
        m_n32layer = 0;

          HttpClient.Instance.Request("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
          UISystem.Instance.ShowLoading(this.gameObject);
    }


    void OnClickHistory()
    {
        UISystem.Instance.CreateLayer("Arena/Dungeon/Records",
           layer =>
           {
               // The records screen gets the selected floor, or "0" if Result has cleared it.
               layer.GetComponent<Records>().Init(m_n32layer.ToString());
           });
        DebugLog.Log("layer= " + m_n32layer.ToString());
    }
}
