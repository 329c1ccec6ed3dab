/*
 * Runs the sell screen for cards and runes. The player picks items through the SelectBase picker,
 * and the chosen IDs sit in two SelectElementData lists; each change redraws the two DynamisObj
 * lists and re-sums the price label. OnLoad keeps the screen loading and requests the card group,
 * and OnGetUserCardGroup later ends loading or backs out on error. OnSell asks for confirmation
 * when a chosen card has four or more stars or is level 5 or above, or a chosen rune has four or
 * more stars. It then posts both ID lists joined by underscores, and a successful reply credits
 * the locally summed price and empties both selections.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class SellMsg : MonoBehaviour
{
    //UI数据
    public UILabel m_uilabCoin;     //金币
    public UILabel m_uilabPrice;    //出售可获得金币
    /// <summary>
    /// Cached sums from SetPrice. OnSellResult adds both to the coin balance, so they must match
    /// the current selections when a sale reply arrives.
    /// </summary>
    private int    m_n32CardPrice;  //卡牌价值
    private int    m_n32RunePrice;  //符文价值


    public StringIDLabel m_strIDLabelCard;
    public StringIDLabel m_strIDLabelRune;


    public DynamisObj m_DynamisObj_Card;
    public DynamisObj m_DynamisObj_Rune;

    /// <summary>
    /// Each entry is expected to carry a StringIDLabel. In English, OnLoad sets its font to 30 by
    /// 30.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[2];

    /// <summary>
    /// The selections themselves: m_strIDs holds the chosen user card or rune IDs. SetPrice,
    /// getPreyCards, getPreyRunes and the DynamisAdd methods all read these lists.
    /// </summary>
    private SelectElementData m_CardData = new SelectElementData();
    private SelectElementData m_RuneData = new SelectElementData();

    void Awake()
    {
        m_strIDLabelCard.stringID = "selectMaterialCards";
        m_strIDLabelRune.stringID = "selectMaterialRune";
    }

    private void OnLoad(UISystem.LoadOperation op)
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            for (int i = 0; i < buttonTag.Length; i++)
            {
                StringIDLabel ta = buttonTag[i].GetComponent<StringIDLabel>();
                ta.FontSize = new Vector2(30, 30);
            }
        }
        // The callbacks are wired before anything calls DynamisObj.Init, so each spawned row is
        // filled through AddObjCallBack_Card or AddObjCallBack_Rune.
        m_DynamisObj_Card.m_CreateObjCallback = this.AddObjCallBack_Card;
        m_DynamisObj_Rune.m_CreateObjCallback = this.AddObjCallBack_Rune;

        // Keeps the screen in its loading state. UISystem.OnLoadOK releases it in
        // OnGetUserCardGroup once the card group reply comes back.
        op.bInLoading = true;

        // Starts from zero, so with no IDs selected SetPrice writes 0 to the label.
        m_n32CardPrice = 0;
        m_n32RunePrice = 0;
        m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();
        SetPrice();

        //获取用户队伍信息，排除在队伍中的卡牌
        UserData.Instance.RequestUserCardGroup();
    }

    private void OnRefresh(UISystem.LoadOperation op)
    {
        // Rebuilds both lists and the price from whatever the two selections hold now.
        m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();

        DynamisAddCards();      //添加卡牌
        DynamisAddRunes();      //添加符文
        SetPrice();          //计算价格
    }

    //队伍信息返回
    private void OnGetUserCardGroup(Response ret)
    {
        // Loading ends on both success and failure. On a network or server error the screen is
        // then popped again.
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.Backward(this.gameObject);
            return;
        }
        
    }

    //设置卡牌为强化对象
    public void SetStrengthenCard()
    {
        //载入动态数据
        DynamisAddCards();
        SetPrice();
    }

    //设置符文为强化对象
    public void SetStrengthenRune()
    {
        //载入动态数据
        DynamisAddRunes();
        SetPrice();
    }

    //计算出售价格
    private void SetPrice()
    {
        // Looks up each selected ID in the user's cards and adds its catalogue price; IDs no
        // longer owned add nothing. Example: cards priced 100 and 50 plus a rune priced 30 put 180
        // on the label.
        m_n32CardPrice = 0;

        foreach (string id in m_CardData.m_strIDs)
        {
            UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(id);
            if(null != info)
            {
                CardInfo data = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
                m_n32CardPrice += data.Price;
            }
        }

        m_n32RunePrice = 0;
        foreach (string id in m_RuneData.m_strIDs)
        {
            UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(id);
            if (null != info)
            {
                RuneInfo data = Singleton<RuneDataBase>.Instance.GetRuneForID(info.RuneId);
                m_n32RunePrice += data.Price;
            }
        }

        m_uilabPrice.text = (m_n32CardPrice + m_n32RunePrice).ToString();
    }
    /// <summary>
    /// Returns the catalogue price of the card type behind one user card ID, found through its
    /// CardId.
    /// </summary>
    private int calculateCradCoins(string id)
    {
        UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(id);
        CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
        return cardInfo.Price;
    }
    private int calculateRuneCoins(string id)
    {
        UserRuneInfo info = UserData.Instance.Runes.GetUserRuneInfo(id);
        RuneInfo runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(info.RuneId);
        return runeInfo.Price;
    }
    //卡牌被移除
    private void OnRemoveCard(string id)
    {
        // Removing an ID that is not in the list changes nothing, but the list and price are
        // redrawn either way.
        if (m_CardData.m_strIDs.Contains(id))
        {
            m_CardData.m_strIDs.Remove(id);
        }

        DynamisAddCards();      //添加卡牌
        SetPrice();          //计算价格
    }

    //符文被移除
    private void OnRemoveRune(string id)
    {
        if(m_RuneData.m_strIDs.Contains(id))
        {
            m_RuneData.m_strIDs.Remove(id);
        }

        DynamisAddRunes();      //添加符文
        SetPrice();          //计算价格
    }

    //点击出售按钮
    private void OnSell()
    {
        // Both elite checks open the same confirmation with the sellRuneCardTips text, and its
        // callback is SellCard. With no elite item, the sale goes straight through as if
        // confirmed.
        if(this.haveEliteStarCard())
       {
           UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox",
               (GameObject layer) =>
               {
                   Agree_Cancel_MsgBox agree = layer.GetComponent<Agree_Cancel_MsgBox>();
                   agree.Init("sellRuneCardTips");
                   agree.SetCallback(this.SellCard);
               });
           return;
        
       }else if(this.haveEliteStarRune())
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox",
               (GameObject layer) =>
               {
                   Agree_Cancel_MsgBox agree = layer.GetComponent<Agree_Cancel_MsgBox>();
                   agree.Init("sellRuneCardTips");
                   agree.SetCallback(this.SellCard);
               });
            return;
        
        }
        else
        {
            this.SellCard(1);
        }
    }

    private void SellCard(int ret)
    {
        // 1 is the confirm value; OnSell also passes 1 when no dialog is needed.
        if (ret == 1)
        {
            WWWForm form=new WWWForm();
            // The field values are the underscore-joined ID strings, so an empty selection sends
            // an empty string.
            form.AddField("Cards",this.getPreyCards());
            form.AddField("Runes",this.getPreyRunes());
            HttpClient.Instance.Request("card.php?do=SaleCardRunes", form, OnSellResult);
        }
    }

    private void OnSellResult(Response ret)
    {
        DebugLog.Log("----------  "+ret.ToJson());
        if(ret.Success)
        {
            // Coins are raised by the locally computed sum, not by a value read from the reply, so
            // m_n32CardPrice and m_n32RunePrice must still reflect the IDs that were sent. On
            // failure nothing changes.
            UserData.Instance.Info.Coins+=m_n32CardPrice+m_n32RunePrice;
            // The lists are cleared before SetStrengthenCard and SetStrengthenRune run, so both
            // lists redraw empty and the price drops to 0.
            m_CardData.m_strIDs.Clear();
            m_RuneData.m_strIDs.Clear();
            this.m_n32CardPrice = 0;
            this.m_n32RunePrice = 0;
            this.SetStrengthenCard();
            this.SetStrengthenRune();
            this.SetPrice();
            this.m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();
            
        }
    }

    /// <summary>
    /// True if any selected card has four or more stars or is at level 5 or above; the first match
    /// ends the scan.
    /// </summary>
    private bool haveEliteStarCard()
    {
        for (int i = 0; i < m_CardData.m_strIDs.Count;i++ )
        {            
            UserCardInfo cardInfo = UserData.Instance.Cards.GetUserCardInfo(m_CardData.m_strIDs[i]);
            CardInfo data = Singleton<CardDataBase>.Instance.GetCardForID(cardInfo.CardId);
            if (data.Star >= 4)
            {
                return true;
            }
            if (cardInfo.Level >= 5)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Runes count as elite on star alone; their level is not checked here.
    /// </summary>
    private bool haveEliteStarRune()
    {
        for (int i = 0; i < m_RuneData.m_strIDs.Count; i++)
        {
            UserRuneInfo runeInfo = UserData.Instance.Runes.GetUserRuneInfo(m_RuneData.m_strIDs[i]);
            RuneInfo data = Singleton<RuneDataBase>.Instance.GetRuneForID(runeInfo.RuneId);
            if (data.Star >= 4)
            {
                return true;
            }
        }
        return false;
    }
    //选择卡牌
    private void OnSelectCard()
    {
        // SelectBase gets a reference to m_CardData, the same object that the price and sell code
        // read. The completion callback here only logs the ID count.
        UISystem.Instance.CreateLayer("StrengthenRoom/SelectBase",
            (GameObject layer) =>
            {
                SelectBase selectClass = layer.GetComponent<SelectBase>();

                selectClass.Init(m_CardData,true, true,
                    SelectBase.InterfaceType.eCardMaterial, OnCanShow_Card, OnCanSelect_Card,
                    (SelectElementData data) => { DebugLog.Log(data.m_strIDs.Count); });
            });
    }

    //选择符文
    private void OnSelectRune()
    {
        UISystem.Instance.CreateLayer("StrengthenRoom/SelectBase",
            (GameObject layer) =>
            {
                SelectBase selectClass = layer.GetComponent<SelectBase>();

                selectClass.Init(m_RuneData, true, true,
                    SelectBase.InterfaceType.eRuneMaterial, OnCanShow_Rune, OnCanSelect_Rune,
                    (SelectElementData data) => { DebugLog.Log(data.m_strIDs.Count); });
            });
    }

    //返回按钮
    private void OnClickBackButton()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    //获取选中卡牌的字符串对象
    private string getPreyCards()
    {
        // Joins the IDs with underscores and puts none before the first. ["a","b","c"] gives
        // "a_b_c", one ID gives just that ID, and none gives an empty string.
        string strPreys = string.Empty;

        for( int i = 0; i < m_CardData.m_strIDs.Count; ++i )
        {
            if (0 != i) strPreys += "_";
            strPreys+=m_CardData.m_strIDs[i];
        }
        return strPreys;
    }
    /// <summary>
    /// Applies the same joining rule as getPreyCards to the rune IDs.
    /// </summary>
    private string getPreyRunes()
    {	
	   string strPreys = string.Empty;
		
		for( int i = 0; i < m_RuneData.m_strIDs.Count; ++i )
        {
            if (0 != i) strPreys += "_";
            strPreys+=m_RuneData.m_strIDs[i];
            
        }
		return strPreys;
	}	


    //添加动态数据
    private void DynamisAddCards()
    {
        // Starts from an empty JSON array, so DynamisObj.Init always receives an array even when
        // nothing is selected. Each ID is appended as a JSON string.
        JsonData jd = JsonMapper.ToObject("[]");		//初始化为json数据
		
		string[] cardStrings = null;

        cardStrings = m_CardData.m_strIDs.ToArray();
        if (null != cardStrings && cardStrings.Length > 0)
        {
            for (int i = 0; i < cardStrings.Length; ++i)
            {
                jd.Add(cardStrings[i]);
            }
        }

        this.m_DynamisObj_Card.Init(jd);
    }
	private void DynamisAddRunes()
	{
		JsonData jd = JsonMapper.ToObject("[]");		//初始化为json数据
		
		string[] runeStrings = null;

        runeStrings = m_RuneData.m_strIDs.ToArray();
        if (null != runeStrings && runeStrings.Length > 0)
        {
            for (int i = 0; i < runeStrings.Length; ++i)
            {
                jd.Add(runeStrings[i]);
            }
        }
		
		this.m_DynamisObj_Rune.Init(jd);
	}
    //动态加载对象回调函数
    private void AddObjCallBack_Card(GameObject obj ,JsonData data)
    {
        // data is one of the string entries added in DynamisAddCards, so ToString yields the user
        // card ID.
        string strID = data.ToString();

        PreyCardRune preyRune = obj.GetComponent<PreyCardRune>();
        preyRune.SetCard(strID);
    }
    private void AddObjCallBack_Rune(GameObject obj, JsonData data)
    {
        string strID = data.ToString();

        PreyCardRune preyRune = obj.GetComponent<PreyCardRune>();
        preyRune.SetRune(strID);
    }
    //选择器回调函数
    private bool OnCanShow_Card(string userID, bool bCheckbox)
    {
        // Decides whether a card appears in the picker. It must exist in the user's cards and in
        // the card database, must be level 0 when bCheckbox is set, and must not be in the user's
        // card group.
        UserCardInfo cardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        CardInfo data = Singleton<CardDataBase>.Instance.GetCardForID(cardInfo.CardId);

        if (null == cardInfo || null == data)
            return false;

        if (bCheckbox && cardInfo.Level > 0)
            return false;

        if ( null != UserData.Instance.CardGroup.GetUserCardInfo(userID) )
            return false;

        return true;
    }
    /// <summary>
    /// Applies the same filter to runes; the group check uses CardGroup.GetUserRuneInfo.
    /// </summary>
    private bool OnCanShow_Rune(string userID, bool bCheckbox)
    {
        UserRuneInfo runeInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
        RuneInfo data = Singleton<RuneDataBase>.Instance.GetRuneForID(runeInfo.RuneId);

        if (null == runeInfo || null == data)
            return false;

        if (bCheckbox && runeInfo.Level > 0)
            return false;
		
		if( null != UserData.Instance.CardGroup.GetUserRuneInfo(userID) )
			return false;
        return true;
    }

    //选中回调函数
    private bool OnCanSelect_Card(string userID, bool bCheckbox)
    {
        // Decides whether a shown card can be picked. Level 5 or above, or four or more stars,
        // blocks it; these are the same thresholds that haveEliteStarCard tests.
        UserCardInfo cardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        CardInfo data = Singleton<CardDataBase>.Instance.GetCardForID(cardInfo.CardId);

        if (null == cardInfo || null == data)
            return false;

        if (cardInfo.Level >= 5)
            return false;

        if (data.Star >= 4)
            return false;

        return true;
    }

    /// <summary>
    /// Runes are blocked from level 4 upward and from four stars upward.
    /// </summary>
    private bool OnCanSelect_Rune(string userID, bool bCheckbox)
    {
        UserRuneInfo runeInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
        RuneInfo data = Singleton<RuneDataBase>.Instance.GetRuneForID(runeInfo.RuneId);

        if (null == runeInfo || null == data)
            return false;

        if (runeInfo.Level >= 4)
            return false;

        if (data.Star >= 4)
            return false;

        return true;
    }
}
