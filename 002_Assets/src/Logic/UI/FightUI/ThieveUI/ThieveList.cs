/*
 * Shows the player's thieves as a grid, keeps one of them selected by ID, and starts a thief
 * battle against the selected one. Loading marks the load operation as in progress and requests
 * the thieves. OnGetThieves then rebuilds the grid from UserData.Instance.Thieves, keeps or resets
 * the selection, sets the countdown and ends the load. The selected ID is shared by the rebuild,
 * the click handler and the fight launch. Battle results update coins and experience in UserData
 * and, on a win, queue bonus displays.
 */
using UnityEngine;
using LitJson;

public class ThieveList : MonoBehaviour
{
    public GameObject m_objThieveElement;
    public UIGrid m_Thieveparent;

    public TimeCountdown m_labelCDTime;
    string m_strSelectThief; 

    void OnLoad(UISystem.LoadOperation op) {
        // The in-loading flag stays set until OnGetThieves calls OnLoadOK, which it does on both
        // its success and failure paths.
        op.bInLoading = true;
        NetSGetThieves();
	}

    void NetSGetThieves()
    {
        UserData.Instance.RequestThieves();
    }

    void OnGetThieves(Response ret)
    {
        // On failure the load is still reported as done so the loading state ends, and then this
        // layer is closed.
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
        }
        else
        {
            for (int i = 0; i < m_Thieveparent.transform.childCount; ++i)
            {
                Destroy(m_Thieveparent.transform.GetChild(i).gameObject);
            }
            // Destroy only takes effect at the end of the frame, so detaching removes the old
            // elements from the grid at once and they are left out of the reposition.
            m_Thieveparent.transform.DetachChildren();

            // A previous selection survives only if its ID is still in the new list. For example,
            // if "T5" was selected and is gone, it is cleared, and the thief at index 0 becomes
            // selected below.
            bool bSelectFound = false;
            for (int i = 0; i < UserData.Instance.Thieves.Count; ++i)
            {
                if (UserData.Instance.Thieves.Get(i).ID.Equals(m_strSelectThief))
                {
                    bSelectFound = true;
                }
            }
            if (!bSelectFound)
            {
                m_strSelectThief = null;
            }

            for (int i = 0; i < UserData.Instance.Thieves.Count; ++i)
            {
                Thief thief = UserData.Instance.Thieves.Get(i);

                GameObject goThieve = (GameObject)Instantiate(m_objThieveElement);
                goThieve.transform.parent = m_Thieveparent.transform;
                goThieve.transform.localPosition = new Vector3(0, 0, -1);
                goThieve.transform.localScale = new Vector3(1, 1, 1);
                goThieve.name = "Thieve_" + i.ToString();
                ThieveElement cThieveElement = goThieve.GetComponent<ThieveElement>();
                // Only the first element may fill an empty selection, so at most one element is
                // marked as selected.
                if (i == 0 && string.IsNullOrEmpty(m_strSelectThief))
                {
                    m_strSelectThief = thief.ID;
                }
                cThieveElement.setThief(thief, thief.ID.Equals(m_strSelectThief));
            }
            m_Thieveparent.repositionNow = true;

            // The response must contain Countdown as integer text, or int.Parse throws before
            // OnLoadOK runs.
            int num = int.Parse(ret.Data["Countdown"].ToString());
            m_labelCDTime.setTime(num);

            UISystem.Instance.OnLoadOK(gameObject);
        }
    }

    void OnBuyTime()
    {
        UserData.Instance.RequestBuyTime(UserData.ECoolTimeType.ThievesTime, m_labelCDTime.NowTime);
    }

    void OnBuyThievesTime(Response ret)
    {
        if (ret.Success) {
            // A successful purchase clears the countdown to zero.
            m_labelCDTime.setTime(0);
        }
    }

    void OnFight()
    {
        if (!string.IsNullOrEmpty(m_strSelectThief))
        {
            NetSThievesFight();
        }
    }

    void NetSThievesFight()
    {
        UISystem.Instance.CreateLayer("Battle/BattleGround", (GameObject layer) =>
        {
            BattleGround cBattleGround = layer.GetComponent<BattleGround>();
            // The lambda reads the selected ID when the layer finishes creating, not when the
            // fight button was pressed.
            cBattleGround.StartThiefBattle(m_strSelectThief, OnBattleResult);
        });
    }

    void OnBattleResult(bool bWin, JsonData result)
    {
        if (result == null) 
        {
            return;            
        }

        // Coins are added to the current total, while the experience fields below are overwritten.
        if( result.Contains("Award") && result["Award"].Contains ("Coins"))
            UserData.Instance.Info.Coins += int.Parse(result["Award"]["Coins"].ToString());

        if( result.Contains("User") )
        {
            UserData.Instance.Info.Exp = int.Parse(result["User"]["Exp"].ToString());
            UserData.Instance.Info.PrevExp = int.Parse(result["User"]["PrevExp"].ToString());
            UserData.Instance.Info.NextExp = UserData.Instance.Info.NextExpParse(result["User"]["NextExp"].ToString());
            // A level change is not applied here; it triggers a full user-info request.
            if (UserData.Instance.Info.Level != int.Parse(result["User"]["Level"].ToString()))
            {
                UserData.Instance.RequestUserInfo();
            }
        }
        
        if (bWin) {
            DebugLog.Log("----: "+result.ToJson());

            bool bAddBonus = false;
            // AwardCards
            // AwardChips
            if (result.Contains("AwardCards")) {
                for (int i = 0; i < result["AwardCards"].Count; i++) {
                    CardInfo cardinfo = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardCards"][i].ToString());
                    // Awards whose IDs are missing from the card database are skipped. The rest
                    // are queued under keys like "Card_<id>" or, for chips, "CardChip_<id>_<num>".
                    if (cardinfo != null) {
                        bAddBonus = true;
                        string bonusCard = "Card_"+result["AwardCards"][i].ToString();
                        BonusShow.AddBonus(bonusCard);
                    }
                }
            }
            if (result.Contains("AwardChips")) {
                for (int i = 0; i < result["AwardChips"].Count; i++) {
                    CardInfo cardchipinfo = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardChips"][i]["ChipId"].ToString());
                    if (cardchipinfo != null) {
                        bAddBonus = true;

                        string bonusCardChip = "CardChip_"+result["AwardChips"][i]["ChipId"].ToString()+"_"+result["AwardChips"][i]["Num"].ToString();
                        BonusShow.AddBonus(bonusCardChip);
                    }
                }
            }
            // The bonus window opens only if at least one award was queued.
            if (bAddBonus) 
            {
                BonusShow.Show(null);
            }
        }
    }

    void OnRefresh()
    {
        UISystem.Instance.ShowLoading(gameObject);
        NetSGetThieves();
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickHelp()
    {
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", (Object prefab)=>{
            GameObject go = (GameObject)Instantiate(prefab);
            go.GetComponent<HelpInfoUI>().Init(12);
            go.transform.parent = gameObject.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 0, -500);
        });
    }
    
    void OnClickThieve(string id)
    {
        // Clicking the thief that is already selected does nothing. Otherwise the old ID is
        // broadcast as OnCancelSelect to this object and its children, so the element that was
        // selected before can clear itself.
        if (id.Equals (m_strSelectThief)) {
            return;
        } else {
            if (!string.IsNullOrEmpty(m_strSelectThief)) {
                transform.BroadcastMessage ("OnCancelSelect", m_strSelectThief);
            }
            m_strSelectThief = id;
        }
    }
}
