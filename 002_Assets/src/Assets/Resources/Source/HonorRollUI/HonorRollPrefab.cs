/*
 * Fills one honor roll entry from a JSON record and runs its worship cooldown. HonorRollUI calls
 * Init with the record and a type from 1 to 3. Init picks the title sprite, builds the content
 * line for that type, loads the avatar and reads CdTime. A positive cooldown disables the worship
 * button and starts a countdown, which Update recomputes each frame from real time. When the
 * countdown ends, Update asks the owning HonorRollUI to Refresh, and that calls Init again with
 * fresh data. OnWorship posts the type to the server and, on success, shows any coin award and
 * refreshes the list.
 */
using UnityEngine;
using LitJson;

public class HonorRollPrefab : MonoBehaviour
{
    public UISprite m_usTitle;
    public StringIDLabel m_objTitleDis;
    public UITexture m_utUserHeader;
    public UILabel m_lbName;
    public UILabel m_lbContent;
    public StringIDLabel m_btnWord;
    public UILabel m_lbTime;
    public UILabel m_lbCount;
    public UIButton m_btnWorship;

    /// <summary>
    /// Honor type from 1 to 3 given to Init; it selects the sprite name, string IDs and content
    /// line, and is sent as the Type field when worshipping.
    /// </summary>
    private int m_n32Type;
    /// <summary>
    /// Real time when the countdown started; Update subtracts the elapsed time from m_n32Total to
    /// get the seconds left.
    /// </summary>
    private float m_fSTime;
    private int m_n32Time;
    private int m_n32Total;
    private int m_n32M;

	public enum WorshipStatus
	{
		WorshipFinish = 0,
		WorshipNotFinish = 1,
	}
	/// <summary>
	/// WorshipNotFinish while a cooldown runs; Update returns at once while this is WorshipFinish.
	/// </summary>
	private WorshipStatus m_worshipStatus;
	
	public enum AwardType
	{
		Coins = 0,		//奖励金币
		Cash,		//奖励元宝
		Ticket,		//奖励积分
		Card,		//奖励卡牌
		ChipCard,  //奖励卡牌碎片
		Rune,		//奖励符文
	}

    private JsonData m_JsonData;
    private HonorRollUI m_myHonorRollUI;
    private AwardType m_awardType;

    void Start()
    {
        
    }

    public void Init(HonorRollUI honorRollUI,JsonData data, int type)
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            this.m_objTitleDis.FontSize = new Vector2(30, 30);
            this.m_btnWord.FontSize = new Vector2(30, 30);
        }
        m_myHonorRollUI = honorRollUI;
        m_n32Type = type;
        m_lbCount.text = data.Contains("Count") ? data["Count"].ToString() : string.Empty;

        m_lbName.text = data.Contains("NickName") ? data["NickName"].ToString() : string.Empty;

        m_usTitle.spriteName = "honorTitle" + m_n32Type.ToString();
        m_objTitleDis.stringID = "honorTitleDis" + m_n32Type.ToString();
        if (m_n32Type == 1)
        {
            // The [FFC865] and [-] pair is NGUI color markup, so the localized caption is tinted
            // and the value appended after [-] uses the default color.
            m_lbContent.text = "[FFC865]" + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("honortype1");
            if (data["Win"] == null || data["Lose"] == null)
            {
                m_lbContent.text += "[-]" + "0%";
            }
            else
            {
                int numWin = int.Parse(data["Win"].ToString());
                int numLose = int.Parse(data["Lose"].ToString());
                int numTotal = numWin + numLose;
                if (numTotal != 0)
                {
                    // Integer percentage, truncated toward zero: 2 wins and 1 loss give 200 / 3 =
                    // 66%.
                    m_lbContent.text += "[-]" + (numWin * 100 / numTotal).ToString() + "%";
                }
                else
                    m_lbContent.text += "[-]" + "0%";
            }

        }
        else if (m_n32Type == 2)
        {
            string Value = data.Contains("Level") ? data["Level"].ToString() : string.Empty;
            m_lbContent.text = "[FFC865]" + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("honortype2") + "[-]" + Value;
        }
        else if (m_n32Type == 3)
        {
            string Value = data.Contains("Value") ? data["Value"].ToString() : string.Empty;
            m_lbContent.text = "[FFC865]" + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("honortype3") + "[-]" + Value;
        }
        // Without both Avatar and Sex the default card head image is loaded; otherwise the head
        // path is built from the two values.
        if (data["Avatar"] == null || data["Sex"] == null)
        {
            ResourceSystem.Load("Imgs/Cards/Heads/img_photoCard_default", delegate(UnityEngine.Object asset)
            {
                m_utUserHeader.mainTexture = asset as Texture;
            });
        }
        else
            HeadTexID(data["Avatar"].ToString(), data["Sex"].ToString());
        // CdTime must be present and parse as an integer number of seconds; it decides whether the
        // button starts locked or enabled.
        m_n32Time = int.Parse(data["CdTime"].ToString());
        if (m_n32Time > 0)
        {
            m_worshipStatus = WorshipStatus.WorshipNotFinish;
            m_lbTime.gameObject.SetActive(true);
            m_btnWord.gameObject.SetActive(false);
            m_btnWorship.isEnabled = false;
            // SetT records the start time and the total so Update can count down from them.
            SetT(m_n32Time);
        }
        else
        {
            m_worshipStatus = WorshipStatus.WorshipFinish;
            m_lbTime.gameObject.SetActive(false);
            m_btnWord.gameObject.SetActive(true);
            m_btnWorship.isEnabled = true;
        }
    }

    
    public void HeadTexID(string id,string sex)
    {
        ResourceSystem.Load(Common.GetCardHeadPath(id, sex), delegate(UnityEngine.Object asset)
        {
            m_utUserHeader.mainTexture = asset as Texture;
        });
    }

    void Update()
    {
        if (m_worshipStatus == WorshipStatus.WorshipFinish)
        {
            return;
        }

        // Seconds left equal the total minus the elapsed real time, truncated by the cast; a total
        // of 90 with 30.4 seconds elapsed gives 59.
        m_n32Time = (int)(m_n32Total - (Time.realtimeSinceStartup - m_fSTime));
        if (m_n32Time > 0)
        {
            m_worshipStatus = WorshipStatus.WorshipNotFinish;
            m_lbTime.text = ShowTime(m_n32Time);
        }
        else
        {
            // Cooldown over: counting stops and the list is reloaded, and its OnRefreshHonorRoll
            // calls Init again, which enables the button when CdTime is zero.
            m_n32Total = 0;
            m_n32Time = 0;
            m_worshipStatus = WorshipStatus.WorshipFinish;
            //更新列表
            m_myHonorRollUI.Refresh();
        }
    }

    private void SetT(int t)
    {
        // A zero or negative time leaves the timer state untouched.
        if (t <= 0)
        {
            return;
        }

        m_n32Time = t;
        m_n32Total = t;
        m_fSTime = Time.realtimeSinceStartup;

        m_lbTime.text = ShowTime(t);
    }

    /// <summary>
    /// Formats seconds as HH:MM:SS and drops the hour part when it is zero, so 3725 gives 01:02:05
    /// and 125 gives 02:05; hours of two or more digits are kept as they are.
    /// </summary>
    string ShowTime(int t)
    {
        // show stays null when the hour is dropped, and in C# concatenating null with a string
        // gives just the string.
        string show = null;

        string hour = (t / 3600).ToString();
        string min = ((t % 3600) / 60).ToString();
        string second = ((t % 3600) % 60).ToString();

        //11:33:22
        if (hour.Length >= 2)
        {
            show = hour + ":";
        }
        else if (hour != "0" && hour.Length == 1)
        {
            show = "0" + hour + ":";
        }

        if (min.Length == 2)
        {
            show += min + ":";
        }
        else
        {
            show = show + "0" + min + ":";
        }

        if (second.Length == 2)
        {
            show += second;
        }
        else
        {
            show = show + "0" + second;
        }

        return show;
    }

    /// <summary>
    /// Shows the loading mask and posts this entry's type; the reply goes to OnWorshipRespond,
    /// which clears the mask.
    /// </summary>
    void OnWorship()
    {
        UISystem.Instance.ShowLoading(this.gameObject);
        WWWForm form = new WWWForm();
        form.AddField("Type", m_n32Type.ToString());
        HttpClient.Instance.Request("worship.php?do=Worship", form, this.OnWorshipRespond);
    }

    private void OnWorshipRespond(Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (ret.Success)
        {
            //更新显示    
            m_JsonData = ret.Data;
            // Only a Coins key in the reply selects an award display here. The whole reply is kept
            // in m_JsonData because ShowReceivedAward reads its fields.
            if (ret.Data.Contains("Coins"))
            {
                m_awardType = AwardType.Coins;
                ShowReceivedAward(m_awardType);
            }
            //更新列表
            m_myHonorRollUI.Refresh();
        }
    }

    /// <summary>
    /// 展示领取的奖励
    /// </summary>
    /// <param name="type"></param>
    private void ShowReceivedAward(AwardType type)
    {
        // Each branch queues one bonus key built from the matching field of m_JsonData and then
        // shows the bonus panel. The Coins key also needs a JB field, and ChipCard reads the first
        // entry of cardchips.
        if (type == AwardType.Card)
        {
            //显示获得卡牌框
            BonusShow.AddBonus("Card_" + m_JsonData["Card"].ToString());
            BonusShow.Show(null);
        }
        else if (type == AwardType.Rune)
        {
            //显示获得符文框
            BonusShow.AddBonus("Rune_" + m_JsonData["Rune"].ToString());
            BonusShow.Show(null);
        }
        else if (type == AwardType.Ticket)
        {
            //显示获得积分
            BonusShow.AddBonus("Ticket_" + m_JsonData["Ticket"].ToString());
            BonusShow.Show(null);
        }
        else if (type == AwardType.Coins)
        {
            //显示获得金豆
            BonusShow.AddBonus("Coins2_" + m_JsonData["Coins"].ToString() + "_" + m_JsonData["JB"].ToString());
            BonusShow.Show(null);
        }
        else if (type == AwardType.Cash)
        {
            //显示获得元宝
            BonusShow.AddBonus("Cash_" + m_JsonData["Cash"].ToString());
            BonusShow.Show(null);
        }
        else if (type == AwardType.ChipCard)
        {

            //显示奖励的卡牌碎片
            BonusShow.AddBonus("CardChip_"+ m_JsonData["cardchips"][0]["chipid"].ToString() + "_" + m_JsonData["cardchips"][0]["num"].ToString());
            BonusShow.Show(null);
        }
    }
}
