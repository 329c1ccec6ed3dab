/*
 * Displays one timed online reward and handles claiming it. Init reads the id, the required time
 * and the reward object. It shows the first reward key it finds, remembers that kind in
 * m_awardType and sets the button state from "status". Claiming posts the id to the server. On
 * success it marks the row claimed, renames it, notifies the parent ShowCDAwardUI, plays a bonus
 * display built from the same reward key and asks the server for fresh user info.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public class CDAwardPrefab : MonoBehaviour {
	
	public UITexture 		m_uitexCardTex;
	public UISprite 		m_uiHeaderSprite;
	public StarNumManager	m_StarNumManager;
	public UITexture 		m_texChip;
	public UILabel 			m_LabelAwardCondition;
	public UILabel 			m_LabelAwardValue;
	public string 			m_strCardId;
	public string 			m_strRuneId;
	public string 			m_strCardChipId;
	public StringIDLabel 	m_labelReceiveState;
	public UISprite 		m_usRecvBk;
	public BoxCollider 		m_boxCollider;
	
	private int 			m_n32Index;
	private ShowCDAwardUI	m_cdAwardUI;
	private JsonData 		m_JsonData;
	private int 			m_n32Time;
	private int 			m_n32Id;
	
	/// <summary>
	/// These numbers match the "status" strings that Init switches on: "0" already claimed, "1"
	/// claimable, "2" not reached.
	/// </summary>
	public enum StateType
	{
		HaveReceive = 0,
		NotReceive = 1,
		Invalid = 2,
	}
	
	/// <summary>
	/// Records which reward key Init matched, so ShowReceivedAward reads the same key back out of
	/// m_JsonData.
	/// </summary>
	public enum AwardType
	{
		Coins,
		Cash,
		Ticket,
		Card,
		ChipCard,
		Rune,
	}
	
	private static Dictionary<string,int> adn;
	
	private AwardType			m_awardType;
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	/// <summary>
	/// Reward keys are checked in the order coins, card, ticket, cash, cardchips, rune, and only
	/// the first one present is shown. The index argument is stored but not read anywhere here.
	/// </summary>
	public 	void Init(JsonData data,ShowCDAwardUI award,int index)
	{
		m_strCardId = null;
		m_strRuneId = null;
		m_strCardChipId = null;
		m_n32Index = index;
		m_cdAwardUI = award;
		m_JsonData = data;
		// int.Parse throws if "id" or "time" is not a plain integer.
		m_n32Id = int.Parse(data["id"].ToString());
		m_n32Time = int.Parse(data["time"].ToString());
		ShowTimeDis(m_n32Time);		

		if(data["reward"].Contains("coins"))
		{
			//保存奖励类型 点击接受奖励开始生效
			m_LabelAwardValue.text =	Singleton<LanguageSystem>.Instance.IDTable.GetUIString("dungeonAward1")+"*"+data["reward"]["coins"].ToString();
			m_uiHeaderSprite.spriteName = "icon_coin_2";
			m_uiHeaderSprite.gameObject.SetActive(true);
			
			m_awardType = AwardType.Coins;
		}
		
		//卡片
		else if(data["reward"].Contains("card"))
		{
			// Only the first card in the "card" array is shown, and it is labelled as a single
			// copy.
			CardInfo awardCard = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["card"][0].ToString());
			m_strCardId = awardCard.CardId;
			m_LabelAwardValue.text =	awardCard.CardName + "*1";
			ResourceSystem.Load(Common.GetCardHeadPath((m_strCardId)), ( UnityEngine.Object obj ) =>
    		{
    			m_uitexCardTex.mainTexture = obj as Texture;
    		});
			m_uitexCardTex.gameObject.SetActive(true);
			m_StarNumManager.setStarNum(awardCard.Star);
			m_awardType = AwardType.Card;
		}
		
		//奖券
		else if(data["reward"].Contains("ticket"))
		{
			m_LabelAwardValue.text =	Singleton<LanguageSystem>.Instance.IDTable.GetUIString("luckyCard")+"*"+data["reward"]["ticket"].ToString();
			m_uiHeaderSprite.spriteName = "icon_piece_1";
			m_uiHeaderSprite.gameObject.SetActive(true);
			
			m_awardType = AwardType.Ticket;
		}
		
		//钻石
		else if(data["reward"].Contains("cash"))
		{
			m_LabelAwardValue.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2")+"*"+data["reward"]["cash"].ToString();
			m_uiHeaderSprite.spriteName = "icon_dimond_2";
			m_uiHeaderSprite.gameObject.SetActive(true);
			
			m_awardType = AwardType.Cash;
		}
		
		//卡片碎片
		else if(data["reward"].Contains("cardchips"))
		{
			// Only the first "cardchips" entry is used: its "chipid" picks the card and its "num"
			// gives the count.
			CardInfo awardCardChip = Singleton<CardDataBase>.Instance.GetCardForID(data["reward"]["cardchips"][0]["chipid"].ToString());
			m_strCardChipId = awardCardChip.CardId;
			ResourceSystem.Load(Common.GetCardHeadPath(m_strCardChipId), ( UnityEngine.Object obj ) =>
    		{
    			m_uitexCardTex.mainTexture = obj as Texture;
    		});
			m_LabelAwardValue.text =	awardCardChip.CardName + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("chip")+"*"+
									data["reward"]["cardchips"][0]["num"].ToString();
			m_uitexCardTex.gameObject.SetActive(true);
			m_texChip.gameObject.SetActive(true);
			m_StarNumManager.setStarNum(awardCardChip.Star);
			
			m_awardType = AwardType.ChipCard;
		}
		
		//神器
		else if(data["reward"].Contains("rune"))
		{
			RuneInfo awardCard = Singleton<RuneDataBase>.Instance.GetRuneForID(data["reward"]["rune"][0].ToString());
			m_strRuneId = awardCard.RuneId;
			m_LabelAwardValue.text =	awardCard.RuneName + "*1";

			ResourceSystem.Load(Common.GetRuneIconPath((m_strRuneId)), ( UnityEngine.Object obj ) =>
    		{
    			m_uitexCardTex.mainTexture = obj as Texture;
    		});

			m_uitexCardTex.gameObject.SetActive(true);
			m_StarNumManager.setStarNum(awardCard.Star);
			
			m_awardType = AwardType.Rune;
		}
		
		//采用查表字符ID设置
		if(GameClient.Instance.m_strLanguage == "en")
		m_labelReceiveState.FontSize = new Vector2(30,30);
		
		// A status other than "0", "1" or "2" leaves the label and collider as set on the prefab.
		string strState = data["status"].ToString();
		
		switch(strState)
		{
			case "0":
			m_labelReceiveState.stringID = "haverecvaward";
			m_boxCollider.enabled = false;
			break;
			case "1":
			m_labelReceiveState.stringID = "receiveaward";
			m_boxCollider.enabled = true;
			break;
			case "2":
			m_labelReceiveState.stringID = "dwarfNotFin";
			m_boxCollider.enabled = false;
			break;
			
		}

	}
	
	/// <summary>
	/// Splits seconds into hours, minutes and seconds, skipping zero parts. For example, 3725 gives
	/// "benow" + "1"+hour + "2"+min + "5"+second + "game". With 3600 only the hour part appears,
	/// and with 0 only "benow" and "game" are joined.
	/// </summary>
	private void ShowTimeDis(int t)
	{
		string 	m_strTime = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("benow");
		string  m_strH =(t / 3600).ToString() ;
        string  m_strM =( t % 3600 / 60).ToString() ;
        string 	m_strSec =( t % 3600 % 60).ToString() ;
        if( m_strH!="0")
        {
        	m_strTime = m_strTime+m_strH+Singleton<LanguageSystem>.Instance.IDTable.GetUIString("hour");
        }
        
        if(m_strM !="0")
        {
        	m_strTime = m_strTime+m_strM+Singleton<LanguageSystem>.Instance.IDTable.GetUIString("min");
        }
        
        if(m_strSec !="0")
        {
        	m_strTime = m_strTime+m_strSec+Singleton<LanguageSystem>.Instance.IDTable.GetUIString("second");
        }
        m_strTime = m_strTime + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("game");
        
        m_LabelAwardCondition.text = m_strTime;
	}
	
	//点击查看卡详情
	private void OnClickRune()
	{
		if (m_strCardId != null)
		{
			IxleniaCardDetails.CreateBaseCardID(m_strCardId, string.Empty, string.Empty, null, false);
		}
		
		if (m_strRuneId != null)
		{
			IxleniaCardDetails.CreateBaseRuneID(m_strRuneId, string.Empty, string.Empty, null, false);
		}
		
		if (m_strCardChipId != null)
		{
			IxleniaCardDetails.CreateBaseFragID(m_strCardChipId, null);
		}
	}
	
	//设置领取奖励按钮
	public void SetRecvBtnActive()
	{
		m_labelReceiveState.stringID = "receiveaward";
		m_boxCollider.enabled = true;
	}
	
	//领取奖励
	private void OnClickReceive()
	{
		WWWForm form = new WWWForm();
		form.AddField("Id",m_n32Id.ToString());
		// The server identifies the reward only by the Id field taken from the JSON "id".
		HttpClient.Instance.Request("onlineReward.php?do=GetActReward", form, OnGetActReward);
		UISystem.Instance.ShowLoading(gameObject);
	}
	
	private void OnGetActReward(Response ret)
	{
		// Loading is cleared whatever the result. On failure the row keeps its claimable state so
		// it can be retried.
		UISystem.Instance.OnLoadOK(gameObject);
		Debug.Log(ret.Data.ToJson());
		
		if(ret.Success)
		{
			
			
			m_labelReceiveState.stringID = "haverecvaward";
			m_boxCollider.enabled = false;
			// The object name must already be numeric. Claimed rows get 2000 added, for example
			// "3" becomes "2003".
			this.gameObject.name = (int.Parse(this.gameObject.name)+2000).ToString();
			m_cdAwardUI.RefreshAwardItemState(m_JsonData["id"].ToString());
			ShowReceivedAward(m_awardType);
			
			// User totals are refreshed from the server here, not added locally.
			UserData.Instance.RequestUserInfo();
		}
	}
	
	/// <summary>
	/// Builds a bonus key from a prefix and the reward value, for example coins 100 gives
	/// "Coins_100" and chips give "CardChip_&lt;chipid&gt;_&lt;num&gt;". Each branch adds one bonus
	/// and shows it at once.
	/// </summary>
	private void ShowReceivedAward(AwardType type)
	{
		if (type == AwardType.Card)
		{
			BonusShow.AddBonus("Card_" + m_JsonData["reward"]["card"][0].ToString());
			BonusShow.Show(null);
		}
		else if( type == AwardType.Rune)
		{
			BonusShow.AddBonus("Rune_" + m_JsonData["reward"]["rune"][0].ToString());
			BonusShow.Show(null);
		}
		else if (type == AwardType.Ticket)
		{
			BonusShow.AddBonus("Ticket_" + m_JsonData["reward"]["ticket"].ToString());
			BonusShow.Show(null);
		}
		else if (type == AwardType.Coins)
		{
			BonusShow.AddBonus("Coins_" + m_JsonData["reward"]["coins"].ToString());
			BonusShow.Show(null);
		}
		else if (type == AwardType.Cash)
		{
			BonusShow.AddBonus("Cash_" + m_JsonData["reward"]["cash"].ToString());
			BonusShow.Show(null);
		}
		else if (type == AwardType.ChipCard)
		{
			BonusShow.AddBonus("CardChip_" + m_JsonData["reward"]["cardchips"][0]["chipid"].ToString() + "_" + m_JsonData["reward"]["cardchips"][0]["num"].ToString());
			BonusShow.Show(null);
		}
	}
}
