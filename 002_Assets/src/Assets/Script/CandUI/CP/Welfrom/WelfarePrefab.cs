/*
 * Builds one row of a welfare reward list from a JSON entry and lets the player claim it over
 * HTTP. Init fills the title and description, shows a coin, diamond or piece icon, or a card or
 * rune image with its star count, according to WelfareType, then sets the claim button from the
 * list type. OnClickReceive posts the claim, and OnAckReceive shows the reward, moves the row
 * within the parent screen's grids and refreshes user data. OnClickImg opens the detail view for
 * card and rune rewards.
 */
using UnityEngine;
using LitJson;

public class WelfarePrefab : MonoBehaviour {

	public UITexture 			m_uitexCardTex ;
	public UISprite				m_uiHeaderSprite ;
	public StarNumManager       m_StarNumManager ;
	public StringIDLabel        m_LabelTitle ;
	public StringIDLabel		m_LabelDiscript ;
	public UISprite				m_uiSpriteButton ;
	public StringIDLabel		m_LabelButton ;

	/// <summary>
	/// Owning welfare screen, whose level and pay grids are repositioned after a successful claim.
	/// </summary>
	private WelfareInterface	m_scriptInterface ;
	
	private JsonData			m_JsData ;
	/// <summary>
	/// List type: "1" is the cumulative list and "2" the level list. It selects the button logic
	/// and is sent as the claim's type field.
	/// </summary>
	private string				m_strType ;

    public GameObject buttonTag;
	public void Init(JsonData data , string type , WelfareInterface script)
	{
		m_JsData = data ;
		m_strType = type ;
		m_scriptInterface = script ;

        // English text gets a fixed 40x40 font size on the buttonTag label.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            StringIDLabel temp = buttonTag.GetComponent<StringIDLabel>();
            temp.FontSize = new Vector2(40, 40);
        }

		m_LabelDiscript.lineWidth = 320 ;
		m_LabelDiscript.text = m_JsData["Content"].ToString() ;
		
		m_LabelTitle.text = m_JsData["Name"] != null ? m_JsData["Name"].ToString() : "null" ;
		
		// All three reward widgets are hidden first so only the one matching WelfareType is shown,
		// and a type outside 1 to 5 leaves all of them hidden.
		m_uitexCardTex.gameObject.SetActive(false) ;
		m_uiHeaderSprite.gameObject.SetActive(false) ;
		m_StarNumManager.gameObject.SetActive(false) ;
		
		if(data["WelfareType"].ToString() == "4")
		{
			m_uiHeaderSprite.spriteName = "icon_coin_2" ;
			m_uiHeaderSprite.gameObject.SetActive(true) ;
		}
		else if(data["WelfareType"].ToString() == "5")
		{
			m_uiHeaderSprite.spriteName = "icon_dimond_2" ;
			m_uiHeaderSprite.gameObject.SetActive(true) ;
		}
		else if(data["WelfareType"].ToString() == "3")
		{
			m_uiHeaderSprite.spriteName = "icon_piece_1" ;
			m_uiHeaderSprite.gameObject.SetActive(true) ;
		}
		else if(data["WelfareType"].ToString() == "1")
		{
			// If the card is not found, the method returns here, which also skips the button setup
			// below.
			CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(data["WelfareId"].ToString()) ;
			if(card == null)
			{
				return ;
			}
			
			// The texture arrives in a callback, which checks that m_uitexCardTex still exists
			// before assigning to it.
			ResourceSystem.Load(Common.GetCardHeadPath(card.CardId), delegate(Object asset) {
					if (asset != null && m_uitexCardTex != null) {
						m_uitexCardTex.mainTexture = asset as Texture;
					}
				});
			
			m_uitexCardTex.gameObject.SetActive(true) ;
			
			m_StarNumManager.setStarNum(card.Star) ;
			m_StarNumManager.gameObject.SetActive(true) ;
		}
		else if(data["WelfareType"].ToString() == "2")
		{
			RuneInfo runeinfo = Singleton<RuneDataBase>.Instance.GetRuneForID(data["WelfareId"].ToString()) ;
			if(runeinfo == null)
			{
				return ;
			}
			
			// Rune rewards load their image through the card image path, using the RuneId.
			ResourceSystem.Load(Common.GetCardImgPath(runeinfo.RuneId), delegate(Object asset) {
					if (asset != null && m_uitexCardTex != null) {
						m_uitexCardTex.mainTexture = asset as Texture;
					}
				});	
						
			m_uitexCardTex.gameObject.SetActive(true) ;
			
			m_StarNumManager.setStarNum(runeinfo.Star) ;
			m_StarNumManager.gameObject.SetActive(true) ;
		}
		
		if(m_strType == "1")	//累計
		{
			// A Get of "2" means claimed and "1" means claimable; any other value counts as
			// unfinished. Disabling the parent's collider blocks clicks, and an unfinished button
			// is dimmed to 65% alpha while its label stays opaque.
			if(m_JsData["Get"].ToString() == "2")	//已领取
			{
				m_LabelButton.stringID = "received";
				m_LabelButton.transform.parent.GetComponent<BoxCollider>().enabled = false ;
			}
			else if(m_JsData["Get"].ToString() == "1")	//未領取
			{
				m_LabelButton.stringID = "firewar_getprice" ;
			}
			else	//未完成
			{
				m_LabelButton.stringID = "dwarfNotFin";
				m_LabelButton.transform.parent.GetComponent<BoxCollider>().enabled = false ;
				m_LabelButton.color = new Color(1 , 1, 1 , 1);
				m_uiSpriteButton.color = new Color(1 , 1, 1 , 0.65f);
			}
		}
		
		if(m_strType == "2")	//等级
		{
			// In the level list, the mere presence of Get marks the reward as claimed. Otherwise a
			// Level of "10" with a player level of 12 is claimable, and int.Parse throws if Level
			// is not numeric.
			if(m_JsData.Contains("Get"))	//已领取
			{
				m_LabelButton.stringID = "received";
				m_LabelButton.transform.parent.GetComponent<BoxCollider>().enabled = false ;
			}
			else if( int.Parse(m_JsData["Level"].ToString()) <= UserData.Instance.Info.Level)	//未領取
			{
				m_LabelButton.stringID = "firewar_getprice" ;
			}
			else	//未完成
			{
				m_LabelButton.stringID = "dwarfNotFin";
				m_LabelButton.transform.parent.GetComponent<BoxCollider>().enabled = false ;
				m_LabelButton.color = new Color(1 , 1, 1 , 1);
				m_uiSpriteButton.color = new Color(1 , 1, 1 , 0.65f);
			}
		}
	}
	
	/// <summary>
	/// Turns the reward type into a bonus key prefix plus WelfareId; an unrecognised type shows
	/// nothing.
	/// </summary>
	void ShowReceivedAward(string welfareType)
	{
		if(welfareType == "1")	//卡片
		{
			BonusShow.AddBonus("Card_" + m_JsData["WelfareId"].ToString()) ;
			BonusShow.Show(null) ;
		}
		else if(welfareType == "2")	//符文
		{
			BonusShow.AddBonus("Rune_" + m_JsData["WelfareId"].ToString()) ;
			BonusShow.Show(null) ;
		}
		else if(welfareType == "3")	//碎片
		{
			BonusShow.AddBonus("Ticket_" + m_JsData["WelfareId"].ToString()) ;
			BonusShow.Show(null) ;
		}
		else if(welfareType == "4")	//金币
		{
			BonusShow.AddBonus("Coins_" + m_JsData["WelfareId"].ToString()) ;
			BonusShow.Show(null) ;
		}
		else if(welfareType == "5")	//钻石
		{
			BonusShow.AddBonus("Cash_" + m_JsData["WelfareId"].ToString()) ;
			BonusShow.Show(null) ;
		}
	}
	
	void OnClickReceive()
	{
		// Sends the list type and the entry Id, and the loading overlay stays up until
		// OnAckReceive runs.
		WWWForm form = new WWWForm() ;
		form.AddField("type" , m_strType) ;
		form.AddField("id" , m_JsData["Id"].ToString()) ;
		HttpClient.Instance.Request("shop.php?do=RecieveAward" , form, OnAckReceive) ;
		UISystem.Instance.ShowLoading(gameObject) ;
	}
	
	void OnAckReceive(Response res)
	{
		// The overlay is cleared before the error check, so a failed claim leaves the row
		// unchanged without blocking the screen.
		UISystem.Instance.OnLoadOK(gameObject) ;
		if(res.NetError || !res.Success)
		{
			return ;
		}
		
		ShowReceivedAward(m_JsData["WelfareType"].ToString()) ;
		
		// Adds 100 to the numeric name of the row three levels up, so a row named 7 becomes 107
		// before the grids reposition. int.Parse throws if that name is not numeric.
		m_LabelButton.transform.parent.parent.parent.name = (int.Parse(m_LabelButton.transform.parent.parent.parent.name) + 100).ToString() ;
		//按Id重排列
		m_scriptInterface.m_LevelGrid.Reposition() ;
		m_scriptInterface.m_payGrid.Reposition() ;
		
		// Only level-list rows switch to the received state here.
		if(m_strType == "2")
		{
			m_LabelButton.stringID = "received";
			m_LabelButton.transform.parent.GetComponent<BoxCollider>().enabled = false ;
		}
		
		// Refreshes the player's data after the reward is granted.
		UserData.Instance.RequestUserInfo() ;
	}
	
	void OnClickImg()
	{
		// Only card and rune rewards open a detail view; unknown IDs do nothing.
		if(m_JsData["WelfareType"].ToString() == "1")
		{
			CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(m_JsData["WelfareId"].ToString()) ;
			if(card == null)
			{
				return ;
			}
			IxleniaCardDetails.CreateBaseCardID(card.CardId) ;
		}
		else if(m_JsData["WelfareType"].ToString() == "2")
		{
			RuneInfo runeinfo = Singleton<RuneDataBase>.Instance.GetRuneForID(m_JsData["WelfareId"].ToString()) ;
			if(runeinfo == null)
			{
				return ;
			}
			IxleniaCardDetails.CreateBaseRuneID(runeinfo.RuneId) ;
		}
	}
}
