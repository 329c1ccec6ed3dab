/*
 * Displays a player's tournament card group and handles resetting or choosing its cards. Init
 * adjusts English label layout and stores uid and type, then requests the group. It turns off the
 * change buttons when the group belongs to another user or when the caller asks for that.
 * OnAckTournamentCardGroup fills the portrait, labels and read-only card group, and keeps the
 * response, ResetTime and ResetPrice for the later handlers. A reset runs from OnClickChangeCards
 * to a confirmation box, then OnClickSure and the ResetCardGroupAll request, and ends in
 * OnAckChangeCards, which charges coins or cash by type and opens the change-cards layer.
 */
using UnityEngine;

public class TournamentCardGroupInterface : MonoBehaviour
{

    public GameObject m_objLastCardAnchor;
    public GameObject m_objSelectCard;
    public UITexture m_texHead;
    public StringIDLabel m_labelName;
    public UILabel m_labelHeroHP;
    public UILabel m_labelHeroCost;
    public UILabel m_labelCardsATK;
    public UILabel m_labelCardsHP;
    public UILabel m_labelLevel;
    public UISprite m_uiSpriteButtonChangeCardGroup;
    public GameObject m_objButtonChangeCards;
    public CardGroupReadOnly m_objCardGroup;
    public StringIDLabel m_strLabelHints;
    public StringIDLabel m_lbTitle;
    /// <summary>
    /// Restyled only when the language is "en", by index; each entry needs a StringIDLabel
    /// component.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[5];

    /// <summary>
    /// Set to true only once a response carries a prize card; until then OnClickBack shows a tip
    /// instead of leaving.
    /// </summary>
    private bool m_bSelectsCard = false;
    /// <summary>
    /// "1" selects the coin path (Coins, gold hint and tip) and "2" the cash path (Cash); other
    /// values skip both branches everywhere.
    /// </summary>
    private string m_strType = string.Empty;
    /// <summary>
    /// Reset price taken from ResetPrice; it keeps its previous value when a response lacks or
    /// empties that field.
    /// </summary>
    private int m_n32Spend = 0;
    /// <summary>
    /// Remaining resets from ResetTime; zero or less makes OnClickChangeCards refuse.
    /// </summary>
    private int m_n32ChangeCount = 0;
    private string m_strUid;
    /// <summary>
    /// Last GetCardGroup response; it is null until the first reply arrives, and OnClickSetCards
    /// reads it.
    /// </summary>
    private LitJson.JsonData m_JsData;

    // Use this for initialization
    public void Init(string uid, string type,bool being)
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            for (int i = 0; i < buttonTag.Length; i++)
            {
                StringIDLabel label = buttonTag[i].GetComponent<StringIDLabel>();
                // Indexes 0 to 4 get their own font size and position; any entry past index 4 is
                // left unchanged.
                switch (i)
                {
                    case 0:
                    case 1:
                        label.FontSize = new Vector2(20, 20);
                        break;
                    case 2:
                        label.FontSize = new Vector2(28, 28);
                        label.transform.localPosition = new Vector3(-8, -40, -2);
                        break;
                    case 3:
                        label.FontSize = new Vector2(22, 22);
                        label.transform.localPosition = new Vector3(45, 265, -1);
                        label.lineWidth = 360;
                        break;
                    case 4:
                        label.FontSize = new Vector2(24, 24);
                        label.transform.localPosition = new Vector3(0, 0, 0);
                        break;
                    default:
                        break;
                }
            }
        }
        // OnAckTournamentCardGroup hides this indicator with OnLoadOK whether the request succeeds
        // or not.
        UISystem.Instance.ShowLoading(gameObject);

        m_strType = type;
        m_strUid = uid;
        m_objCardGroup.setMaxEquipNum(7);
        WWWForm form = new WWWForm();
        form.AddField("Uid", uid);
        form.AddField("type", type);
        HttpClient.Instance.Request("melee.php?do=GetCardGroup", form, OnAckTournamentCardGroup);
      // Editing is disabled for a non-empty uid that differs from the current user's, or whenever
      // being is true; an empty uid with being false keeps the buttons enabled.
      if ((!string.IsNullOrEmpty(uid) && uid != UserData.Instance.Info.UID)|| being)
        {
            m_uiSpriteButtonChangeCardGroup.spriteName = "button_0_gray";
            m_uiSpriteButtonChangeCardGroup.transform.parent.GetComponent<BoxCollider>().enabled = false;//不可修改卡组按钮
            m_objButtonChangeCards.SetActive(false);
        }
        // Types other than "1" and "2" leave the hint and title string IDs unchanged.
        if(type=="1")
        {
            m_strLabelHints.stringID = "canEditGoldCardBeforeFight";
            m_lbTitle.stringID = "basecardgroupfightgroup";
        }
        else if(type=="2")
        {
            m_strLabelHints.stringID = "canEditCardBeforeFight";
            m_lbTitle.stringID = "gouyucardgroupfightgroup";
        }
    }

    /// <summary>
    /// Defers the success message box to the next tick of GameClient instead of creating it during
    /// the current call.
    /// </summary>
    public void SetHint()
    {
        GameClient.Instance.NextTick(delegate
        {
            UISystem.Instance.CreateMessageBox(
                "CommonWindows/Alpha_MsgBox",
                delegate(GameObject layer)
                {
                    Alpha_MsgBox _msg = layer.GetComponent<Alpha_MsgBox>();

                    _msg.Init(@"cardFightApplySucceed", "dialog_sclose");
                });
        });
    }

    private void OnAckTournamentCardGroup(Response res)
    {
        // The loading indicator is cleared before the result is checked, so a failed reply does
        // not leave it showing.
        UISystem.Instance.OnLoadOK(gameObject);

        // A network error or an unsuccessful reply closes this layer.
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        if (res.Data.Contains("ResetPrice") && res.Data["ResetPrice"] != null && res.Data["ResetPrice"].ToString() != string.Empty)
        {
            m_n32Spend = int.Parse(res.Data["ResetPrice"].ToString());
        }
        m_JsData = res.Data;
        // ResetTime is required and parsed with int.Parse, which throws if it is missing from the
        // reply or is not an integer.
        m_n32ChangeCount = int.Parse(res.Data["ResetTime"].ToString());
        ResourceSystem.Load(Common.GetCardHeadPath(res.Data["Avatar"].ToString(), res.Data["Sex"].ToString()), delegate(Object texture) 
        {
            m_texHead.mainTexture = texture as Texture;
        });
        m_labelLevel.text = res.Data["Level"].ToString();
        m_labelName.text = res.Data["NickName"].ToString();
        m_labelHeroHP.text = res.Data["HP"].ToString();
        m_labelHeroCost.text = res.Data["Cost"].ToString();
        string[] allcards = res.Data["CardAll"].ToString().Split('_');
        // Card IDs are joined with '_', so "1001_1002" yields two IDs.
        string[] cards = res.Data["OtherCardId"].ToString().Split('_');
        int n32ATK = 0;
        int n32HP = 0;
        // Without a prize card the totals read 0 and the group is emptied, and m_bSelectsCard
        // stays false, so leaving still shows the deploy tip.
        if (res.Data["PrizeCardId"].ToString() == string.Empty || cards.Length == 0)
        {
            m_labelCardsATK.text = "0";
            m_labelCardsHP.text = "0";
            m_objCardGroup.cleanEquipCards();
            m_objCardGroup.setMaxEquipNum(7);
            m_objSelectCard.SetActive(true);
            return;
        }
        m_objCardGroup.setMaxEquipNum(7);
        m_bSelectsCard = true;
        // The prize card is equipped first, and every card is equipped at level "10", with its
        // stats read from index 10 of its arrays.
        CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(res.Data["PrizeCardId"].ToString());
        m_objCardGroup.EquipCard(res.Data["PrizeCardId"].ToString(), "10");
        n32ATK += card.AttackArray[10];
        n32HP += card.HpArray[10];
        m_objSelectCard.SetActive(true);
        // Each other card is added to the totals; for example, a prize card with ATK 50 and two
        // others with 30 and 40 show 120.
        for (int i = 0; i < cards.Length; ++i)
        {
            card = Singleton<CardDataBase>.Instance.GetCardForID(cards[i]);
            m_objCardGroup.EquipCard(card.CardId, "10");
            n32ATK += card.AttackArray[10];
            n32HP += card.HpArray[10];
        }
        m_labelCardsATK.text = n32ATK.ToString();
        m_labelCardsHP.text = n32HP.ToString();
    }
    
	// Update is called once per frame
	void Update () 
    {
	}

    /// <summary>
    /// Repeats the Init request with the stored uid and type, and empties the equipped cards before
    /// the reply refills them.
    /// </summary>
    private void OnRefresh()
    {
        WWWForm form = new WWWForm();
        form.AddField("Uid", m_strUid);
        form.AddField("type", m_strType);
        HttpClient.Instance.Request("melee.php?do=GetCardGroup", form, OnAckTournamentCardGroup);
        UISystem.Instance.ShowLoading(gameObject);
        m_objCardGroup.cleanEquipCards();
    }

    private void OnClickBack()
    {
        if (m_bSelectsCard)
        {
            UISystem.Instance.Backward(gameObject);
        }
        else
        {
            UISystem.Instance.CreateMessageBox(
                "CommonWindows/Alpha_MsgBox",
                delegate(GameObject layer)
                {
                    Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();

                    msg.Init("cardFightDeployCardTips", "dialog_sclose");
                });
        }
    }

    //改变卡组
    private void OnClickChangeCards()
    {
        // With no resets left, only a tip is shown and no confirmation follows.
        if (m_n32ChangeCount <= 0)
        {
            UISystem.Instance.CreateMessageBox(
                "CommonWindows/Alpha_MsgBox",
                delegate(GameObject layer)
                {
                    Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();

                    msg.Init("cardFightNoResettimes", "dialog_sclose");
                });
            return;
        }
        if ( m_strType == "1" )
        {
            // Fills the $0 and $1 placeholders of the tip: with 2 resets left at a price of 100,
            // $0 becomes "2" and $1 becomes "100".
            var Value = new string[] {
                m_n32ChangeCount.ToString(),
                m_n32Spend.ToString() };
            UISystem.Instance.CreateMessageBox(
                "CommonWindows/Agree_Cancel_MsgBox",
                delegate(GameObject layer)
                {
                    Agree_Cancel_MsgBox msg = layer.GetComponent<Agree_Cancel_MsgBox>();

                    msg.Init("$0cardFightResetCardGoldTips$1");
                    msg.Format(Value);
                    msg.SetCallback(OnClickSure);
                    msg.m_pobjLabel.GetComponent<StringIDLabel>().text.Replace(',', '\n');
                });
        }
        else if (  m_strType =="2" )
        {
            var Value = new string[] {
                m_n32ChangeCount.ToString(),
                m_n32Spend.ToString() };
            UISystem.Instance.CreateMessageBox(
                "CommonWindows/Agree_Cancel_MsgBox",
                delegate(GameObject layer)
                {
                    Agree_Cancel_MsgBox msg = layer.GetComponent<Agree_Cancel_MsgBox>();

                    msg.Init("$0cardFightResetCardCashTips$1");
                    msg.Format(Value);
                    msg.SetCallback(OnClickSure);
                    msg.m_pobjLabel.GetComponent<StringIDLabel>().text.Replace(',', '\n');
                });
        }
    }

    /// <summary>
    /// Only ret == 1 continues; any other value closes without a request.
    /// </summary>
    private void OnClickSure(int ret)
    {
        if (ret == 1)
        {
            if (m_strType == "1")
            {
                // The balance is checked only when the price is positive, so a free reset skips
                // it.
                if (m_n32Spend > 0 && UserData.Instance.Info.Coins < m_n32Spend)
                {
                    UISystem.Instance.CreateMessageBox(
                        "CommonWindows/Alpha_MsgBox",
                        delegate(GameObject layer)
                        {
                            Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();

                            msg.Init("nomorecoin", null);
                        });
                    return;
                }
            }
            else if (m_strType == "2")
            {
                if (m_n32Spend > 0 && UserData.Instance.Info.Cash < m_n32Spend)
                {
                    UISystem.Instance.CreateMessageBox(
                        "CommonWindows/Cancel_Buy_MsgBox",
                        delegate(GameObject layer)
                        {
                            Cancel_Buy_MsgBox msg = layer.GetComponent<Cancel_Buy_MsgBox>();

                            msg.Init("nomoregamecoin");
                        });
                    return;
                }
            }
            // The request sends only the type and no uid, so it resets the current user's group.
            UISystem.Instance.ShowLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("type", m_strType);
            HttpClient.Instance.Request("melee.php?do=ResetCardGroupAll", form, OnAckChangeCards);
        }
    }

    /// <summary>
    /// On failure this handler only clears the loading indicator.
    /// </summary>
    private void OnAckChangeCards(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            if (m_strType == "1")
            {
                // The local deduction uses the price known before this reply; the new price from
                // the reply applies to the next reset.
                UserData.Instance.Info.Coins -= m_n32Spend;
            }
            else if (m_strType == "2")
            {
                UserData.Instance.Info.Cash -= m_n32Spend;
            }
            m_n32ChangeCount = int.Parse(ret.Data["ResetTime"].ToString());
            if (ret.Data.Contains("ResetPrice") && ret.Data["ResetPrice"] != null && ret.Data["ResetPrice"].ToString() != string.Empty)
            {
                m_n32Spend = int.Parse(ret.Data["ResetPrice"].ToString());
            }
            LitJson.JsonData jsData = ret.Data;
            // The callback captures jsData and passes CardAll, the updated count and the updated
            // price to ChangeCardsInterface.
            IxleniaCardDetails.CreateTournamentCards(jsData["CardAll"].ToString(), "10", null,
                 (id, btnid) =>
                 {
                     UISystem.Instance.CreateLayer("Arena/Tournament/ChangeCardsInterface", delegate(GameObject layer)
                     {
                         ChangeCardsInterface _camera = layer.GetComponent<ChangeCardsInterface>();
                         _camera.SetCards(m_strType, jsData["CardAll"].ToString(), m_n32ChangeCount, m_n32Spend);
                     });
                 });
        }
    }

    //选择卡牌
    private void OnClickSetCards()
    {
        // With both fields empty the selection layer gets null; otherwise it gets the other IDs,
        // an underscore and then the prize ID, so "1001_1002" and "2001" become "1001_1002_2001",
        // and an empty OtherCardId gives "_2001".
        string value;
        if (m_JsData["OtherCardId"].ToString() == string.Empty && m_JsData["PrizeCardId"].ToString() == string.Empty)
        {
            value = null;
        }
        else
        {
            value = m_JsData["OtherCardId"].ToString();
            value += "_";
            value += m_JsData["PrizeCardId"].ToString();
        }
        UISystem.Instance.CreateLayer("Arena/Tournament/SetCardInterface", delegate(GameObject obj)
        {
            obj.GetComponent<SetCardInterface>().Init(m_JsData["CardAll"].ToString(), value, m_JsData["PrizeCardId"].ToString());
        });
    }
 }
