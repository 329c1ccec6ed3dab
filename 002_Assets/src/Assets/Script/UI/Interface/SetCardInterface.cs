/*
 * Lets the player build a seven-card tournament deck, mark one card as the prize card and send the
 * deck to the server. Init loads the owned cards into a CardsContainer, equips any preselected
 * cards into the SelectCardSet panel and fills the scrolling CardLoop through setUserCardsLoop,
 * which applies the current sort, star and race filters. The sort, star and race pop-ups store the
 * chosen value in the enum fields and then rebuild the loop through ReShowCardsRunes. m_cardkeys
 * holds the equipped user card keys and m_strPrize holds the prize key; Update reads both every
 * frame to switch the join and prize effects. OnClickJoin posts the six non-prize card ids and the
 * prize id, and OnAckSetCards picks the next screen from the tournament status.
 */
using System;
using UnityEngine;

/// <summary>
/// 比赛卡组设置界面
/// </summary>
public class SetCardInterface : MonoBehaviour
{  
    public SelectCardSet m_objSelectCards;
    public GameObject m_objBackground_black;
    public GameObject m_objLableNotify;
    public GameObject m_objCardSeeDetails;
	public CardLoop m_parentCardLoop;
	public StringIDLabel m_StrIDSort;	
    public StringIDLabel m_StrSeeDis;
    public GameObject m_objJoinEffect;
    public GameObject m_objPrizeEffect;
    private GameObject m_LastUI;
    /// <summary>
    /// Init sets this to true; the rune branches in the star, property and reshow code run only
    /// when it is false.
    /// </summary>
    private bool m_bIsEditCards = true;
	private SelectGroup.OnClickElement m_OnClickSoftElement;
    /// <summary>
    /// Ten preset formations written by OnLoad, each an underscore-separated list of seven values;
    /// OnClickRank picks one at random and uses its pieces directly as m_cardkeys.
    /// </summary>
    private string[] m_strUserCardIdSet = new string[10];

    private CardsContainer m_objCardContainer = new CardsContainer();
    private string[] m_cardkeys;
    /// <summary>
    /// User card key of the prize card, or null when none is chosen; null makes OnClickJoin show an
    /// alert and changes which effect Update shows.
    /// </summary>
    private string m_strPrize;
   
	private Common.UICardSortType m_eUICardSortType;
	private Common.UIStar m_eCardUIStar;
	private Common.UIStar m_eRuneUIStar;
	private Common.UICardRace m_eUICardRace;
	private Common.UIRuneProperty m_eUIRuneProperty;

	
	void Awake()
	{
		m_StrIDSort.stringID = "sort";
        m_StrSeeDis.stringID = "checkdetail";
	}

    private void OnLoad(UISystem.LoadOperation op)
    {
        // Hooks the end of a drag so the details panel opens once a card settles, then resets the
        // selection panel before the presets are written.
        m_parentCardLoop.onFinished = OnDragFinished;
        m_objSelectCards.Init();
        //预设的阵法
        m_strUserCardIdSet[0] = "0_5_6_8_9_11_12";
        m_strUserCardIdSet[1] = "0_1_3_7_9_11_14";
        m_strUserCardIdSet[2] = "2_3_5_9_10_12_14";
        m_strUserCardIdSet[3] = "1_4_7_8_10_12_13";
        m_strUserCardIdSet[4] = "4_5_6_8_10_12_14";
        m_strUserCardIdSet[5] = "1_2_8_9_10_11_14";
        m_strUserCardIdSet[6] = "0_1_5_7_8_13_14";
        m_strUserCardIdSet[7] = "0_3_4_8_9_13_14";
        m_strUserCardIdSet[8] = "1_2_5_7_10_11_12";
        m_strUserCardIdSet[9] = "0_2_4_5_7_8_9";

    }
    /// <summary>
    /// 初始化卡牌到侍卫界面
    /// </summary>
    public void Init(string cardIds, string selectCardIds, string prizeCardid)
    {
        m_bIsEditCards = true;
        OnGUISeeDetails(false);
		// Each piece of the underscore list is added to the container; an empty cardIds still
		// gives one empty piece, because Split returns a single element.
		string[] sCardIds = cardIds.Split('_');		
	
		for(int i = 0; i < sCardIds.Length; ++i)
	    {					
			m_objCardContainer.AddCard(sCardIds[i],10);
	    }				
        // The cap of seven matches the checks for seven valid cards in Update and OnClickSetPrize.
        m_objSelectCards.setMaxEquipNum(7);
        //填充选中的卡牌
        if (!string.IsNullOrEmpty(selectCardIds))
        {
            string[] sSelectCards = selectCardIds.Split('_');
            // Container keys are paired with the selected card ids by index, so key i is equipped
            // with id i.
            m_cardkeys = m_objCardContainer.GetUserCardIDs(sSelectCards);
            for (int i = 0; i < m_cardkeys.Length;i++ )
            {
                m_objSelectCards.EquipCard(m_cardkeys[i], sSelectCards[i]);
            }
            // The last preselected card becomes the prize and its slot flag is shown; for "a_b_c"
            // the prize is the key of c and slot 2 is flagged.
            m_strPrize = m_cardkeys[m_cardkeys.Length - 1];

                m_objSelectCards.m_objCards[m_cardkeys.Length - 1].m_objSelectFlag.SetActive(true);
        }

        setUserCardsLoop();
    }

    private void RefreshSelectCards()
    {
        // Rebuilds the panel from m_cardkeys, converting each key back to a card id through the
        // container, then picks a random prize slot.
        m_objSelectCards.Init();
        m_objSelectCards.setMaxEquipNum(7);
        //填充选中的卡牌
        string[] sSelectCards = m_objCardContainer.GetCardIdsToArray(m_cardkeys);
        for (int i = 0; i < m_cardkeys.Length; i++)
        {
            m_objSelectCards.EquipCard(m_cardkeys[i], sSelectCards[i]);
        }
        // Range with int arguments excludes the upper bound, so index is 0 to 6, one of the seven
        // slots.
        int index = UnityEngine.Random.Range(0, 7);
        m_strPrize = m_cardkeys[index];
        m_objSelectCards.HideSelectFlag();
        m_objSelectCards.m_objCards[index].m_objSelectFlag.SetActive(true);

        setUserCardsLoop();
    }
    
    private bool FindCard(string userCardId)
    {
        // Returns false when nothing has been selected yet.
        if (m_cardkeys == null)
        {
            return false;
        }
        for (int i = 0; i < m_cardkeys.Length;i++ )
        {
            if (userCardId == m_cardkeys[i])
            {
                return true;
            }
        }
        return false;
    }
    private void setUserCardsLoop()
    {
        m_parentCardLoop.Init(OnGUIClickCardEquip, OnGUISeeDetails,m_objCardContainer);
            string[] cardsId = m_objCardContainer.GetUserCardIDs();
            //卡牌降序显示
		    bool bIsDown = m_eUICardSortType == Common.UICardSortType.OrderByAttackDown || m_eUICardSortType == Common.UICardSortType.OrderByCostDown
                || m_eUICardSortType == Common.UICardSortType.OrderByHpDown || m_eUICardSortType == Common.UICardSortType.OrderByLevelDown;
            int nMin = bIsDown ? 0 : cardsId.Length - 1;
            int nMax = bIsDown ? cardsId.Length : -1;
            while (nMin != nMax)
            {
                // The card is looked up by card id, not by user key, and only cards that pass both
                // the star and race filters are added.
                CardInfo curInfo = Singleton<CardDataBase>.Instance.GetCardForID(m_objCardContainer.GetCardId(cardsId[nMin]));
                if (isSelectStar(curInfo.CardId, true) && isSelectRace(curInfo.CardId))
                {
                    bool HasFind = FindCard(cardsId[nMin]);
                    // HasFind tells the loop element whether this card is already equipped.
                    m_parentCardLoop.addCardElement(cardsId[nMin], 10, HasFind);
                }
                if (bIsDown) nMin++; else nMin--;
            }
         m_parentCardLoop.Recenter(true);
         // Sends the current filter values to the child objects so their labels match the filters
         // just applied.
         BroadcastMessage("OnGUIStar", m_eCardUIStar);
         BroadcastMessage("OnGUICardRace", m_eUICardRace);
    }

    private void NetSSetCardGroup()
    {
    }

    void OnGUICancel()
    {
        UISystem.Instance.Backward(gameObject);
    }


    void OnGUIClickSoft()
    {
        // The element ids are cast directly to UICardSortType in OnClickCardSoftElement, and the
        // current enum value picks the highlighted entry, so each id must equal its enum value.
        UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", delegate(GameObject layer)
        {
            SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
            selectGroup.AddElement("cardArrange_1", 0);
            selectGroup.AddElement("cardArrange_6", 1);
            selectGroup.AddElement("cardArrange_7", 2);
            selectGroup.AddElement("cardArrange_8", 3);
            selectGroup.AddElement("cardArrange_8_5", 4);
            selectGroup.AddElement("cardArrange_9", 5);
            selectGroup.AddElement("cardArrange_10", 6);
            selectGroup.AddElement("cardArrange_2", 7);
            selectGroup.AddElement("cardArrange_3", 8);
            selectGroup.setSelectElement((int)m_eUICardSortType);
            selectGroup.ShowGroup(OnClickCardSoftElement);
        });
    }

    private void OnClickCardSoftElement(int id)
    {
        // Sorting is ignored outside card-editing mode.
        if ( m_bIsEditCards )
        {
            m_eUICardSortType = (Common.UICardSortType)id;
            setCardSoft();
            ReShowCardsRunes();
        }
    }

    private void setCardSoft()
    {
        // The up and down variants share one container sort; setUserCardsLoop applies the
        // direction by its walk order. Any other value falls back to acquisition-time order and
        // resets the field to OrderByGetTime.
        switch (m_eUICardSortType)
        {
            case Common.UICardSortType.OrderByAttackUp:
            case Common.UICardSortType.OrderByAttackDown:
                m_objCardContainer.SetCardsSortType(CardSortType.OrderByAttack);
                break;
            case Common.UICardSortType.OrderByHpUp:
            case Common.UICardSortType.OrderByHpDown:
                m_objCardContainer.SetCardsSortType(CardSortType.OrderByHp);
                break;
            case Common.UICardSortType.OrderByCostUp:
            case Common.UICardSortType.OrderByCostDown:
                m_objCardContainer.SetCardsSortType(CardSortType.OrderByCost);
                break;
            case Common.UICardSortType.OrderByLevelUp:
            case Common.UICardSortType.OrderByLevelDown:
                m_objCardContainer.SetCardsSortType(CardSortType.OrderByLevel);
                break;
            default:
                m_objCardContainer.SetCardsSortType(CardSortType.OrderByGetTime);
                m_eUICardSortType = Common.UICardSortType.OrderByGetTime;
                break;
        }
    }
    private void OnGUIClickStar()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", delegate(GameObject layer)
        {
            SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
            // Id 0 is the "all stars" entry, which isSelectStar treats as matching every card.
            selectGroup.AddElement("allStartLv", 0);
            selectGroup.AddElement("startLv_1", 1);
            selectGroup.AddElement("startLv_2", 2);
            selectGroup.AddElement("startLv_3", 3);
            selectGroup.AddElement("startLv_4", 4);
            selectGroup.AddElement("startLv_5", 5);

            // The highlighted entry comes from whichever star filter belongs to the current mode.
            if (m_bIsEditCards)
            {
                selectGroup.setSelectElement((int)m_eCardUIStar);
            }
            else
            {
                selectGroup.setSelectElement((int)m_eRuneUIStar);
            }

            selectGroup.ShowGroup(OnClickStarElement);
        });
    }

    private void OnClickStarElement( int id )
    {
        // Stores the star filter for the current mode only, then rebuilds the list.
        if (m_bIsEditCards)
        {
            m_eCardUIStar = (Common.UIStar)id;
        }
        else
        {
            m_eRuneUIStar = (Common.UIStar)id;
        }
        ReShowCardsRunes();
    }

    private void OnGUIClickRaceProperty()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", delegate(GameObject layer)
            {
                SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
                if (m_bIsEditCards)
                {
                    // The handler receives ids, not list positions, so the display order can
                    // differ from the id order, as it does for the last two races.
                    selectGroup.AddElement("all_races", 0);
                    selectGroup.AddElement("kindom", 1);
                    selectGroup.AddElement("senlin", 2);
                    selectGroup.AddElement("hell", 4);
                    selectGroup.AddElement("manghuan", 3);
                    selectGroup.setSelectElement((int)m_eUICardRace);
                    selectGroup.ShowGroup(OnClickCardRaceElement);
                }
                else
                {
                    selectGroup.AddElement("all_qua", 0);
                    selectGroup.AddElement("g_qua", 1);
                    selectGroup.AddElement("w_qua", 2);
                    selectGroup.AddElement("wi_qua", 3);
                    selectGroup.AddElement("f_qua", 4);
                    selectGroup.setSelectElement((int)m_eUIRuneProperty);
                    selectGroup.ShowGroup(OnClickRunePropertyElement);
                }
            });
    }

    private void OnClickCardRaceElement(int id)
    {
        // Card race ids are applied only in card mode, and rune property ids only outside it.
        if (m_bIsEditCards)
        {
            m_eUICardRace = (Common.UICardRace)id;
            ReShowCardsRunes();
        }
    }
    private void OnClickRunePropertyElement(int id)
    {
        if (!m_bIsEditCards)
        {
            m_eUIRuneProperty = (Common.UIRuneProperty)id;
            ReShowCardsRunes();
        }
    }

    public GameObject LastUI
    {
        get { return m_LastUI; }
        set { m_LastUI = value; }
    }

    void ReShowCardsRunes()
    {
        // Always clears the loop and hides the details panel; it refills only in card mode.
        ClearCardsRunes();
        if (m_bIsEditCards)
        {
            setUserCardsLoop();
        }
    }

    void ClearCardsRunes()
    {
        m_parentCardLoop.Clear();
        OnGUISeeDetails(false);
    }
    
    bool isSelectStar(string userID, bool isCard)
    {
        if (isCard)
        {
            // Zero passes every card. An unknown id fails. Otherwise the star must match exactly:
            // with filter 3, a 3-star card passes and a 4-star card does not.
            if ((int)m_eCardUIStar == 0) return true;
            CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(userID);
            if (null == info) return false;
            if ((int)m_eCardUIStar == info.Star)
                return true;
        }
        else
        {
            if ((int)m_eRuneUIStar == 0) return true;
            RuneInfo info = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
            if (null == info) return false;
            if ((int)m_eRuneUIStar == info.Star)
                return true;
        }
        return false;
    }

    bool isSelectRace(string userID)
    {
        // Zero means all races; otherwise the card's Race text is parsed as an integer and
        // compared with the filter.
        if ((int)m_eUICardRace == 0) return true;
        CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(userID);
        if (int.Parse(info.Race) == (int)m_eUICardRace)
            return true;

        return false;
    }

    bool isSelectProperty(string userID)
    {
        // Same rule as the race filter, applied to a rune's Property text.
        if ((int)m_eUIRuneProperty == 0) return true;
        RuneInfo info = Singleton<RuneDataBase>.Instance.GetRuneForID(userID);
        if (int.Parse(info.Property) == (int)m_eUIRuneProperty)
            return true;

        return false;
    }

    void OnDragFinished()
    {
        // The details panel opens only when a card is centred after the drag.
        if (m_parentCardLoop.SelectCardObj != null)
            OnGUISeeDetails(true);
    }

    /// <summary>设置查看详细面板是否激活</summary>
    /// <param name="bShow">是否激活</param>
    public void OnGUISeeDetails(bool bShow)
    {
        m_objCardSeeDetails.SetActive(bShow);
    }
    void OnGUIClickDefDetails()
    {
        if (m_parentCardLoop.SelectCardObj != null && m_bIsEditCards)
        {
            // The loop element stores a user card key, which the container converts to a card id
            // before the database lookup.
            UICardElement element = m_parentCardLoop.SelectCardObj.GetComponent<UICardElement>();
            string szId = element.ID;
            CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(m_objCardContainer.GetCardId(element.ID));
            if (null != cardInfo)
            {
                // Opens the detail view for this card, passing 10 and the entry at index 10 of its
                // ExpArray.
                IxleniaCardDetails.CreateBaseCardID(cardInfo.CardId, 10, cardInfo.ExpArray[10], null, null, null, true);

            }
        }
    }

    /// <summary>
    /// 卡牌装配
    /// </summary>
    /// <param name="userCardId">卡牌唯一Id</param>
    /// <param name="isEquip">是否装配</param>
    /// <returns></returns>
    public bool OnGUIClickCardEquip(string userCardId, bool isEquip)
    {
        // Passed to CardLoop.Init as its equip callback; returns false when the panel refuses the
        // change. On success m_cardkeys is reread from the panel, so FindCard and
        // RefreshSelectCards see the current set.
        if (isEquip)
        {
            if (m_objSelectCards.EquipCard(userCardId, m_objCardContainer.GetCardId(userCardId)))
            {
                m_cardkeys = m_objSelectCards.GetEquipUserCards();
                return true;
            }
        }
        else
        {
            if (m_objSelectCards.UnEquipCard(userCardId))
            {
                // Removing the prize card clears its flag and m_strPrize, so Update shows the
                // prize effect again once seven cards are equipped.
                if (userCardId == m_strPrize)
                {
                    m_objSelectCards.HideSelectFlag();
                    m_strPrize = null;
                }
                m_cardkeys = m_objSelectCards.GetEquipUserCards();
                return true;
            }
        }
        return  false;
    }
    
    /// <summary>
    /// 卸下装备，在详细界面中
    /// </summary>
    /// <param name="id">事件参数ID</param>
    void OnGUIUnEquipCard(string id)
    {
        // The loop is updated only when the unequip succeeded. SendMessage requires a receiver on
        // the loop itself, while the broadcast to its children allows none to handle it.
        if (OnGUIClickCardEquip(id, false) && m_bIsEditCards)
        {
            CardLoop.EquipStruct eqStr = new CardLoop.EquipStruct();
            eqStr.id = id;
            eqStr.equip = false;
            m_parentCardLoop.SendMessage("OnEquipElement",eqStr,SendMessageOptions.RequireReceiver);
            m_parentCardLoop.BroadcastMessage("OnGUIDownCardEquip", id, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Update()
    {
        // While the prize-picking overlay is up, both effects are hidden.
        if (m_objBackground_black.activeSelf)
        {
            m_objPrizeEffect.SetActive(false);
            m_objJoinEffect.SetActive(false);
            return;
        }
        // With a prize set, the join effect shows only when all seven slots are valid. Without a
        // prize, the prize effect shows at seven instead, prompting the player to choose one.
        if (m_strPrize != null)
        {
            m_objPrizeEffect.SetActive(false);
            if (m_objSelectCards.ValidCard()==7)
            {
                m_objJoinEffect.SetActive(true);
            }
            else
            {
                m_objJoinEffect.SetActive(false);            	
            }
        }
        else
        {
            if (m_objSelectCards.ValidCard()==7)
            {
                m_objPrizeEffect.SetActive(true);
            }
            else
            {
                m_objPrizeEffect.SetActive(false);
            }
            m_objJoinEffect.SetActive(false);           
        }
    }
    
    //加入比赛按钮点击
    void OnClickJoin()
    {
        // Joining needs a prize; otherwise an alert opens and nothing is sent.
        if (m_strPrize == null)
        {
            //如果没有选择奖励牌
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox ui = layer.GetComponent<Alpha_MsgBox>();
                ui.Init("cardFightChoiceRewardCardTips", "dialog_sclose");
            });
            return;
        }

        string netSendCards=string.Empty;
        string[] cardsStr=m_objSelectCards.GetEquipCardIDs();
        string prizeCard = m_objCardContainer.GetCardId(m_strPrize);
        bool bIsHasPrize = false;
        // Six slots hold the seven equipped cards minus the prize. Only the first card whose id
        // equals the prize id is skipped, so a second copy with the same id is still sent. For A B
        // C D E F G with prize C, the array is A B D E F G.
        string[] netSendCardsArray = new string[6];
        int netSendCardsArrayIndex = 0;
        for (int i = 0; i < cardsStr.Length;i++ )
        {
            // An empty slot aborts with an alert before any request is built.
            if ((cardsStr[i] == null))
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
                {
                    Alpha_MsgBox ui = layer.GetComponent<Alpha_MsgBox>();
                    ui.Init("cardFightNoFightCardTips", "dialog_sclose");
                });
                return;
            }
            //是否是奖励牌
            if (prizeCard == cardsStr[i] && !bIsHasPrize)
            {
                bIsHasPrize = true;
            }
            else
            {
                netSendCardsArray[netSendCardsArrayIndex++] = cardsStr[i];
            }
        }

        // Joins the six ids with underscores, adding the last one without a trailing separator,
        // which gives A_B_D_E_F_G.
        for (int i = 0; i < netSendCardsArray.Length - 1; i++)
        {
            netSendCards = netSendCards + netSendCardsArray[i] + "_";
        }
        netSendCards = netSendCards + netSendCardsArray[netSendCardsArray.Length - 1];
            WWWForm form = new WWWForm();
            form.AddField("type", Singleton<TournamentLogicData>.Instance.type);
            form.AddField("OtherCardId", netSendCards);
            form.AddField("PrizeCardId", m_objCardContainer.GetCardId(m_strPrize));
            // The reply is handled in OnAckSetCards.
            HttpClient.Instance.Request("melee.php?do=SetCardGroup", form, OnAckSetCards);
        // The loading cover stays up until OnAckSetCards calls OnLoadOK.
        UISystem.Instance.ShowLoading(gameObject);
    }

    private void OnAckSetCards(Response res)
    {
        // The loading cover is cleared before the result is checked; on failure the screen stays
        // open.
        UISystem.Instance.OnLoadOK(gameObject);
        if( !res.Success || res.NetError) return ;
        // Status 3 only goes back. Status 2 moves to status 3, goes back and opens the card group
        // screen for the current user. Any other status only goes back.
        if (Singleton<TournamentLogicData>.Instance.status == 3)
        {
            UISystem.Instance.Backward(gameObject);
        }
        else if (Singleton<TournamentLogicData>.Instance.status == 2)
        {
            Singleton<TournamentLogicData>.Instance.status = 3;
            UISystem.Instance.Backward(gameObject);
            UISystem.Instance.CreateLayer("Arena/Tournament/TournamentCardGroupInterface", delegate(GameObject obj)
            {
                obj.GetComponent<TournamentCardGroupInterface>().Init(UserData.Instance.Info.UID, Singleton<TournamentLogicData>.Instance.type, false);
                obj.GetComponent<TournamentCardGroupInterface>().SetHint();
            });
        }
        else
        {
            UISystem.Instance.Backward(gameObject);
        }
    }
    #region 奖励牌相关

    void OnClickSetPrize()
    {
        // Prize picking needs all seven slots filled.
        if (m_objSelectCards.ValidCard()<7)
        {
            return;
        }
        // The black overlay also suppresses both effects in Update until SetPrize hides it.
        m_objBackground_black.SetActive(true);
        m_objLableNotify.SetActive(true);
        m_objSelectCards.EnableSetFlag();
    }

    public void SetPrize(string userCardId)
    {       
        // Receives the user card key the player tapped, hides the slot flags, closes the overlay
        // and turns off flag setting.
        m_strPrize = userCardId;
        m_objSelectCards.HideSelectFlag();
        m_objBackground_black.SetActive(false);
        m_objLableNotify.SetActive(false);
        m_objSelectCards.DisableSetFlag();
    }

    #endregion

    private void OnClickRank()
    {
        // Range excludes the upper bound, so any of the ten presets can be chosen.
        int randIndex = UnityEngine.Random.Range(0, m_strUserCardIdSet.Length);
        // The preset pieces become m_cardkeys as they are, and RefreshSelectCards then resolves
        // them through the container.
        m_cardkeys = m_strUserCardIdSet[randIndex].Split('_');  
        RefreshSelectCards();
    }
}
