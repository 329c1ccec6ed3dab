/*
 * Drives an eight-slot daily reward panel. Init shows loading masks and asks the server for the
 * activity status. If that fails the panel destroys itself; otherwise OnAckInfo fetches the
 * activity info, shows slots up to rewardCnt as gifts and keeps the rest sealed. Clicking a slot
 * opens a message that depends on whether the slot comes before, at or after rewardCnt. Confirming
 * at rewardCnt requests the reward, and OnActReward applies the returned coins, cash and tickets
 * to the local user data, queues them for BonusShow and reloads the slots.
 */
using UnityEngine;

using System;
using LitJson;

/// <summary>
/// 签到控件。
/// </summary>
public class CoinDay : MonoBehaviour {

    //! 父窗体
    private GameObject m_objMainInterface = null;

    public UISprite m_objMan;
    public UISprite m_objManBg;

    public UISprite[] gift = new UISprite[8];
    public UISprite[] feng = new UISprite[8];

    /// <summary>
    /// Server's rewardCnt. Slots before it count as already claimed, and the slot equal to it is
    /// the one that can be claimed now.
    /// </summary>
    private int currentIndex = 0;

    void Start () {

    }

    /**
	 * 加载完成时回调
	 * */
    private void OnLoad(UISystem.LoadOperation op)
    {

    }

	

    public void Init(GameObject parent)
    {
        m_objMainInterface = parent;
        UISystem.Instance.ShowLoading(m_objMainInterface);
        HttpClient.Instance.Request("activityCoins.php?do=GetCurStatus", null, OnAckActStatus);
        UISystem.Instance.ShowLoading(this.gameObject);
    }

    void OnAckInfo(Response ret)
    {
        if (ret.Success)
        {
            currentIndex = Int32.Parse(ret.Data["rewardCnt"].ToString());//0代表第一个未领取

            DebugLog.Log("rewardCnt:" + currentIndex);

            for (int i = 0; i < 8; i++)
            {
                // Slots 0 to currentIndex show the gift sprite and later slots the sealed sprite;
                // with rewardCnt 2, slots 0 to 2 show gifts and 3 to 7 stay sealed.
                if (i <= currentIndex)
                {
                    gift[i].gameObject.SetActive(true);
                    feng[i].gameObject.SetActive(false);
                }
                else
                {
                    gift[i].gameObject.SetActive(false);
                    feng[i].gameObject.SetActive(true);
                }
            }

            // A count above 7 means every slot has been passed, so the extra sprite and its
            // background are shown.
            if (currentIndex > 7)
            {
            	m_objMan.gameObject.SetActive(true);
				m_objManBg.gameObject.SetActive(true);
            }

        }
        UISystem.Instance.OnLoadOK(m_objMainInterface);

    }

    void OnAckActStatus(Response res)
    {
        // A network error or a failed status clears the parent's loading mask and then removes
        // this panel.
        if (res.NetError || res.Success == false)
        {
            UISystem.Instance.OnLoadOK(m_objMainInterface);
            GameObject.Destroy(this.gameObject);
            return;
        }
		
        HttpClient.Instance.Request("activityCoins.php?do=GetActInfo", null, OnAckInfo);
		
    }
    // Update is called once per frame
    void Update () {

    }
	
    /// <summary>
    /// Each click handler forwards its fixed slot number to clickBtn.
    /// </summary>
    private void OnClickItem0()
    {
        DebugLog.Log("OnClickItem0");
        clickBtn(0);
    }
	
    private void OnClickItem1()
    {
        DebugLog.Log("OnClickItem1");
        clickBtn(1);
    }
	
    private void OnClickItem2()
    {
        DebugLog.Log("OnClickItem2");
        clickBtn(2);
    }
	
    private void OnClickItem3()
    {
        DebugLog.Log("OnClickItem3");
        clickBtn(3);
    }
	
    private void OnClickItem4()
    {
        DebugLog.Log("OnClickItem4");
        clickBtn(4);
    }
	
    private void OnClickItem5()
    {
        DebugLog.Log("OnClickItem5");
        clickBtn(5);
    }

    private void OnClickItem6()
    {
        DebugLog.Log("OnClickItem6");
        clickBtn(6);
    }
	
    private void OnClickItem7()
    {
        DebugLog.Log("OnClickItem7");
        clickBtn(7);
    }
	
    private void OnClickItem8()
    {
        DebugLog.Log("OnClickItem8");
        clickBtn(8);
    }

    /// <summary>
    /// Compares the clicked slot with currentIndex. Earlier and later slots each get their own
    /// informational box, and the current slot gets a confirm box whose answer goes to OnClickSure.
    /// </summary>
    private void clickBtn(int index)
    {
        if (index < currentIndex)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
                alpha.Init("jinbirihuodong2", "dialog_sclose");
            });
        }
        else if(index == currentIndex)
        {
            
                  UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
                  {
                      Agree_Cancel_MsgBox msgbox = layer.GetComponent<Agree_Cancel_MsgBox>();
                      msgbox.Init("jinbirihuodong3");
                      msgbox.SetCallback(OnClickSure);
                  });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
                alpha.Init("jinbirihuodong1", "dialog_sclose");			
            });
        }

    }

    private void OnClickSure(int ret)
    {
        // 1 is the agree answer from Agree_Cancel_MsgBox; any other value does nothing.
        if (ret == 1)
        {
            HttpClient.Instance.Request("activityCoins.php?do=GetActReward", null, OnActReward);
            UISystem.Instance.ShowLoading(this.gameObject);
        }
    }
	

    private void OnHelp()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
            alpha.Init("jinbirihuodong", "dialog_sclose");			
        });
    }

    void OnActReward(Response ret)
    {
        DebugLog.Log("OnActReward:res"+ret.ToJson());

        if (ret.Success)
        {
            // A fixed 20 is taken from the local cash balance before any cash award below is added
            // back.
            UserData.Instance.Info.Cash -= 20;
            JsonData curAward = null;
            curAward = ret.Data["actCoinsReward"];

            string strCoins = "0";
            string strExp = "0";
            string strAward = curAward.ToJson();

            // Each award field must be present and integral, and a zero value adds nothing and
            // queues no bonus. The coin branch also reads Exp and queues a key such as
            // CoinsExp_500_10 for 500 coins and 10 exp.
            if (Int32.Parse(curAward["Coins"].ToString()) != 0)
            {
                strCoins = curAward["Coins"].ToString();
                strExp = curAward["Exp"].ToString();
                UserData.Instance.Info.Coins += Int32.Parse(strCoins);
                string coinexp = "CoinsExp_"+strCoins+"_"+strExp;

                BonusShow.AddBonus(coinexp);
                DebugLog.Log("coinsexp:"+coinexp);
            }			

            if (Int32.Parse(curAward["Cash"].ToString()) != 0)
            {
                UserData.Instance.Info.Cash += Int32.Parse(curAward["Cash"].ToString());
                BonusShow.AddBonus("Cash_"+curAward["Cash"].ToString());
                DebugLog.Log("coinsexp:Cash_"+curAward["Cash"].ToString());
            }

            if (Int32.Parse(curAward["Ticket"].ToString()) != 0)
            {
                UserData.Instance.Info.Ticket += Int32.Parse(curAward["Ticket"].ToString());
                BonusShow.AddBonus("Ticket_"+curAward["Ticket"].ToString());
                DebugLog.Log("coinsexp:Ticket_"+curAward["Ticket"].ToString());
            }

            // All queued entries are shown together after the three fields have been checked.
            BonusShow.Show(null);
			

            UISystem.Instance.OnLoadOK(m_objMainInterface);

            // Fetches the info again so the slots reflect the newly claimed reward.
            HttpClient.Instance.Request("activityCoins.php?do=GetActInfo", null, OnAckInfo);
            UISystem.Instance.ShowLoading(this.gameObject);

        }

        UISystem.Instance.OnLoadOK(m_objMainInterface);
    }

    private void OnClose()
    {
        GameObject.Destroy(this.gameObject);
    }
}
