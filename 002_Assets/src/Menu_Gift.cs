/*
 * Sends a typed gift code to the server and applies the reward it returns. onSendBtnClick posts
 * the code and shows loading; OnGetGift closes loading and shows an error box for a nonzero
 * errorcode. Otherwise it adds coins, cash, tickets and cards to the local user data and queues
 * each through BonusShow, and once BonusShow finishes it may offer a share box for a high-star
 * card.
 */
using UnityEngine;

using LitJson;

public class Menu_Gift : MonoBehaviour
{
    public UILabel giftCodeLabel;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnLoad()
    {
        // The code label starts empty each time the screen loads.
        clearGiftCode();
        UISystem.Instance.OnLoadOK(gameObject);
    }

    private void clearGiftCode()
    {
        giftCodeLabel.text = string.Empty;
    }

    void onSendBtnClick()
    {
        string giftCode = giftCodeLabel.text;

        DebugLog.Log("code: " + giftCode);

        WWWForm form = new WWWForm();
        // The code is posted as the form field "Gscode".
        form.AddField("Gscode", giftCode);

        HttpClient.Instance.Request("activityCode.php?do=GetActiveCodeReward", form, OnGetGift);
        UISystem.Instance.ShowLoading(gameObject);
        
        // 点击确认按钮发送完请求后，立即删除礼包码内容，不管请求是否成功
        clearGiftCode();
    }

    void OnGetGift(Response ret)
    {
        // Loading closes before any check, and an unsuccessful response returns with no message
        // shown.
        UISystem.Instance.OnLoadOK(gameObject);

        if (!ret.Success)
        {
            return;
        }

        DebugLog.Log(ret.Data.ToJson());
        JsonData data = ret.Data;

        // A missing errorcode counts as success; a nonzero one becomes a language key, e.g.
        // errorcode 3 gives "giftcode_3", shown with the "dialog_sclose" key.
        if ( data.Contains("errorcode") && !data["errorcode"].ToString().Equals("0") )
        {
            // 转换一下成为错误码对应的语言标识
            string errormsgId = "giftcode_" + data["errorcode"].ToString();
            
            // 需要注意的互相弹框时，一定提速先关闭上一个弹对话框影藏，否则会出现弹出对话框卡住的bug
            GameClient.Instance.NextTick(delegate()
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
                {
                    Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                    msgBox.Init(errormsgId, "dialog_sclose");
                });
            });
            
            return;
        }
        
        // 泡泡卡币
        if (data.Contains("Coins"))
        {
            // Coins are added whenever the key is present, while Cash and Ticket below are skipped
            // when empty or zero.
            UserData.Instance.Info.Coins += int.Parse(data["Coins"].ToString());
            BonusShow.AddBonus("Coins_" + data["Coins"].ToString());
        }
        if (data.Contains("Cash"))      // 泡泡币
        {
            DebugLog.Log(data["Cash"].ToString());
            if (!string.IsNullOrEmpty(data["Cash"].ToString())) DebugLog.Log((int.Parse(data["Cash"].ToString())));
            if (!string.IsNullOrEmpty(data["Cash"].ToString()) && int.Parse(data["Cash"].ToString()) != 0)
            {
                UserData.Instance.Info.Cash += int.Parse(data["Cash"].ToString());
                BonusShow.AddBonus("Cash_" + data["Cash"].ToString());
            }
        }
        if (data.Contains("Ticket") && !string.IsNullOrEmpty(data["Ticket"].ToString()) && int.Parse(data["Ticket"].ToString()) != 0)
        {
            UserData.Instance.Info.Ticket += int.Parse(data["Ticket"].ToString());
            BonusShow.AddBonus("Ticket_" + data["Ticket"].ToString());
        }

        // 如果得到了稀有卡也要分享
        bool haveElite = false;
        string[] paramList = new string[3];
        paramList[0] = string.Empty;    // 稀有卡的等级
        paramList[1] = string.Empty;    // 稀有卡的名字
        paramList[2] = string.Empty;    // 邀请码

        if (data.Contains("Cards"))
        {
            for (int i = 0; i < data["Cards"].Count; ++i)
            {
                // Card ids unknown to CardDataBase are skipped entirely and get no bonus entry.
                CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(data["Cards"][i]["CardId"].ToString());
                if (card != null)
                {
                    // When several cards are at or above CSR_KARMA, the last one fills paramList.
                    if (card.Star >= (int)CARD_STAR_RAITING.CSR_KARMA)
                    {
                        haveElite = true;
                        paramList[0] = card.StarLv.ToString();
                        paramList[1] = card.CardName;
                        paramList[2] = UserData.Instance.Info.InviteCode;
                    }
					// Bonus entries take the form Cards_<id>_<amount>, e.g. Cards_<id>_2 for two
					// copies.
					string bonusString = "Cards_" + data["Cards"][i]["CardId"].ToString() + "_" + data["Cards"][i]["Amount"].ToString();
					BonusShow.AddBonus(bonusString);
                }
            }
        }
    

        // The callback runs after BonusShow finishes; the share box appears only for an elite card
        // and when none of the six listed platforms is present.
        BonusShow.Show(delegate (int res)
	    {
			if (haveElite)
			{
				if (!(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC)	    ||
				      GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91)	||
				      GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk)	||
				      GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP)	    ||
				      GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91)	||
				      GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi)))
				{
					UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, delegate (GameObject layer)
					{
						SoftBlogMsgBox msgBox = layer.GetComponent<SoftBlogMsgBox>();
						msgBox.Init("Push_weibo2", paramList);
					});
				}
			}

            // 清空礼包码输入
            clearGiftCode();
	    });
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
