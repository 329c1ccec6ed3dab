/*
 * Holds three popup components. ShowRecharge presents a card reward with guide NPC art and moves
 * some labels for English. Its recharge button reports a guide event, closes the popup and opens
 * the pay center. ShowSignAwardUI loads the sign-in rewards while the UI system shows the window
 * as loading, and creates one SignAwardPrefab per entry in the reply's "Award" array. Each
 * SignAwardPrefab shows one day's card reward and its claim state. Claiming sends the day to the
 * server; on success the item is marked as received, notifies its list by index and shows the
 * bonus popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShowRecharge : MonoBehaviour
{
    public GameObject   m_pobjCardAward;
    public UITexture    m_utNpc;
    public UITexture    m_utNPCHeader;
    /// <summary>
    /// Init uses indexes 0 to 6: 0 to 4 are labels and 5 and 6 are sprites.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[7];

    // Use this for initialization
    void Start()
    {
        // Tells the guide system the window is open, so guide steps waiting on this condition can
        // proceed.
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterShowRechargeUI);
    }

    public void Init(string cardId)
    {
        CardAward award = m_pobjCardAward.GetComponent<CardAward>();
        award.Init(cardId);

        // The NPC art is always this fixed texture; only the header changes with the card.
        ResourceSystem.Load("Imgs/GuideTex/135_0", (obj) =>
        {
            m_utNpc.mainTexture = obj as Texture;
        });

        ResourceSystem.Load(Common.GetCardHeadPath(cardId), (obj) =>
        {
            m_utNPCHeader.mainTexture = obj as Texture;
        });

        if (GameClient.Instance.m_strLanguage == "en")
        {
            buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(40.0f, 40.0f);
            buttonTag[0].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(-30.0f, 184.0f, -2.0f);
            // Indexes 1 to 3 get the same smaller font and wrap width.
            for (int i = 1; i < 4; ++i)
            {
                StringIDLabel TempStringIDLabel = buttonTag[i].GetComponent<StringIDLabel>();
                TempStringIDLabel.FontSize = new Vector2(30.0f, 30.0f);
                TempStringIDLabel.lineWidth = 246;
            }
            buttonTag[4].GetComponent<StringIDLabel>().FontSize = new Vector2(40.0f, 40.0f);
            buttonTag[4].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(196.0f, 148.0f, -3.0f);
            buttonTag[4].GetComponent<StringIDLabel>().lineWidth = 203;

            // Swaps two sprites for English versions and moves them.
            buttonTag[5].GetComponent<UISprite>().spriteName = "card_atk_en";
            buttonTag[5].transform.localPosition = new Vector3(5.3f, -105.2f, -2.0f);
            buttonTag[6].GetComponent<UISprite>().spriteName = "card_hp_en";
            buttonTag[6].transform.localPosition = new Vector3(-48.1f, -136.0f, -2.0f);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnRecharge()
    {
        // The guide event is raised before the popup closes and the pay center opens.
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickRechageBtn);

        OnClose();
        PayCenter.Open();
    }

    void OnClose()
    {
        Destroy(gameObject);
    }
}




#region 七天签到

public class ShowSignAwardUI : MonoBehaviour
{
    public UIGrid m_objGrids;
    public GameObject m_objAwardRecordPrefab;
    GameObject m_objMainInterface;
    public UILabel m_labelDay;
    List<KeyValuePair<string, string>> m_dictAllAwardsState = new List<KeyValuePair<string, string>>();
    // Use this for initialization
    void Start()
    {
    }
    /// <summary>
    /// Called by the UI system with the load operation. Setting bInLoading keeps the window in the
    /// loading state until OnGetRewardList calls OnLoadOK.
    /// </summary>
    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;
        HttpClient.Instance.Request("signin.php?do=GetInfo", null, OnGetRewardList);
    }

    void OnGetRewardList(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        Debug.Log(ret.Data.ToJson());
        if (ret.Success)
        {
            // Shows how many days have been signed, from the reply's TodayInfo.
            m_labelDay.text = ret.Data["TodayInfo"]["dayCount"].ToString();
            int i32Size = ret.Data["Award"].Count;
            for (int i = 0; i < i32Size; ++i)
            {
                GameObject obj = (GameObject)Instantiate(m_objAwardRecordPrefab);
                obj.transform.parent = m_objGrids.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;

                // Same naming scheme as the timed reward list: "Get" of "1" (claimable) gives i,
                // "2" gives i + 1000, and "0" gives i + 2000, as four digits.
                if (ret.Data["Award"][i]["Get"].ToString() == "0")
                {
                    obj.name = ((int)(i + 2000)).ToString("0000");
                }
                else if (ret.Data["Award"][i]["Get"].ToString() == "1")
                {
                    obj.name = ((int)(i)).ToString("0000");
                }
                else if (ret.Data["Award"][i]["Get"].ToString() == "2")
                {
                    obj.name = ((int)(i + 1000)).ToString("0000");
                }
                SignAwardPrefab comSignPrefab = obj.GetComponent<SignAwardPrefab>();
                // Passes this list and the entry index, which the item later sends back to
                // RefreshAwardItemState.
                comSignPrefab.Init(ret.Data["Award"][i], this, i);

                // Records the entry's "Get" value as both the key and the value.
                m_dictAllAwardsState.Add(new KeyValuePair<string, string>(ret.Data["Award"][i]["Get"].ToString(), ret.Data["Award"][i]["Get"].ToString()));
            }
            m_objGrids.Reposition();
        }
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Replaces the value of each recorded pair whose key equals id with the name of HaveReceive,
    /// then repositions the grid.
    /// </summary>
    public void RefreshAwardItemState(string id)
    {
        for (int i = 0; i < m_dictAllAwardsState.Count; ++i)
        {
            if (m_dictAllAwardsState[i].Key == id)
            {
                m_dictAllAwardsState[i] = new KeyValuePair<string, string>(m_dictAllAwardsState[i].Key, CDAwardPrefab.StateType.HaveReceive.ToString());
            }
        }
        m_objGrids.Reposition();
    }
}
#endregion

#region  显示七天签到

/// <summary>
/// Holds one sign-in reward item. Init fills it from one "Award" entry of the sign-in reply.
/// </summary>
public class SignAwardPrefab : MonoBehaviour
{
    public enum AwardType
    {
        Card = 0,     
    }

    public UITexture m_uitexCardTex;                //卡牌贴图
    public UISprite m_uiHeaderSprite;               //卡牌头像
    public StarNumManager m_StarNumManager;         //卡牌星级
    public UITexture m_texChip;                     //碎片
    public StringIDLabel m_LabelAwardCondition;     //描述
    public UILabel m_LabelAwardValue;
    public string m_strCardId;

    public StringIDLabel m_labelReceiveState;       //领取状态
    public UISprite m_usRecvBk;
    public BoxCollider m_boxCollider;
    ShowSignAwardUI m_cdAwardUI;
    /// <summary>
    /// Kept for OnClickReceive and ShowReceivedAward, which read AwardDay and AwardValue again.
    /// </summary>
    LitJson.JsonData m_JsonData;
    /// <summary>
    /// Index in the list; sent back as text when the claim succeeds.
    /// </summary>
    int m_n32Id;

    AwardType m_awardType;
    // Use this for initialization
    void Start()
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_labelReceiveState.FontSize = new Vector2(35.0f, 35.0f);
            m_LabelAwardCondition.FontSize = new Vector2(50.0f, 50.0f);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }


    public void Init(LitJson.JsonData data, ShowSignAwardUI award, int index)
    {
        m_strCardId = null;
        m_cdAwardUI = award;
        m_JsonData = data;
        m_n32Id = index;
        string strCard = data["AwardDay"].ToString();
        ShowAward(strCard);
        // AwardValue is a card id; the lookup must find a card, because its fields are read right
        // away.
        CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());    
        m_strCardId = card.CardId;
        m_LabelAwardValue.text = card.CardName + "*1";

        ResourceSystem.Load(Common.GetCardHeadPath(m_strCardId), (obj) =>
        {
            m_uitexCardTex.mainTexture = obj as Texture;
        });
        m_uitexCardTex.gameObject.SetActive(true);

        m_StarNumManager.setStarNum(card.Star);

        m_awardType = AwardType.Card;
        // "0" shows not finished and "1" shows a receive prompt with the collider enabled; "2"
        // shows received. Any other value leaves label and collider unchanged.
        string t = data["Get"].ToString();
        switch (t)
        {
            case "0": m_labelReceiveState.stringID = "dwarfNotFin";
                    m_boxCollider.enabled = false;
                    break;
            case "1": m_labelReceiveState.stringID = "receiveaward";
                m_boxCollider.enabled = true;
                break;
            case "2": m_labelReceiveState.stringID = "haverecvaward";
                m_boxCollider.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Fills the condition label with the day number as its first format argument.
    /// </summary>
    void ShowAward(string text)
    {
        string stringID = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("bairiqiandao2");
        stringID += text.ToString();
        string[] formatArgs = new string[2];
        formatArgs[0] = text.ToString();
        m_LabelAwardCondition.Format(formatArgs);
    }

    void OnClickRune()
    {
        if (m_strCardId != null)
        {
            IxleniaCardDetails.CreateBaseCardID(m_strCardId, string.Empty, string.Empty, null, false);
        }
    }

    public void SetRecvBtnActive()
    {
        m_labelReceiveState.stringID = "receiveaward";
        m_boxCollider.enabled = true;
    }

    /// <summary>
    /// Claims the reward for this item's day, sent as field "sday", and shows a loading mask until
    /// the reply.
    /// </summary>
    void OnClickReceive()
    {
        WWWForm form = new WWWForm();
        form.AddField("sday", m_JsonData["AwardDay"].ToString());

        HttpClient.Instance.Request("signin.php?do=GetReward", form, OnGetActReward);
        UISystem.Instance.ShowLoading(gameObject);
    }

    void OnGetActReward(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            m_labelReceiveState.stringID = "haverecvaward";
            m_boxCollider.enabled = false;
            // Adds 2000 to the numeric name so the item sorts with the unfinished group: "0003"
            // becomes "2003".
            gameObject.name = (int.Parse(gameObject.name) + 2000).ToString();
            m_cdAwardUI.RefreshAwardItemState(m_n32Id.ToString());
            ShowReceivedAward();
        }
    }

    void ShowReceivedAward()
    {
        // The bonus key is "Card_" followed by the AwardValue card id.
        BonusShow.AddBonus("Card_" + m_JsonData["AwardValue"].ToString());
        BonusShow.Show(null);
    }
}

#endregion
