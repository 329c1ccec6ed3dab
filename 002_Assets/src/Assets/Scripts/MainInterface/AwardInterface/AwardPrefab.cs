/*
 * Renders one salary award row from a JSON entry. The label gets an optional date prefix and a
 * localized type name. The value label and icon depend on AwardType: "1", "2", "3" and "6" show an
 * amount with an icon sprite; "4" and "7" show a card; "5" shows a rune. Card and rune ids are
 * kept so a click can open their detail view.
 */
using UnityEngine;
using LitJson;
using System;

public class AwardPrefab : MonoBehaviour {
	
	public 	UITexture		m_uitexCardTex;
	public  UISprite		m_uiHeaderSprite;
	public 	StarNumManager	m_StarNumManager;
	public 	UITexture 		m_texChip;
	
	public  UILabel 		m_LabelName;
	public  UILabel 		m_LabelValue;
	public string 			m_strCardId;
	public string 			m_strRuneId;
	


	//Json里的数据关键字为：Type， AwardType, AwardValue, AwardAmount, Time
	public 	void Init(JsonData data)
	{
		// Clears the ids first so OnClickRune never opens details left over from an earlier Init
		// on the same row.
		m_strCardId = null;
		m_strRuneId = null;
		m_LabelName.text = string.Empty;
		
		//添加英文对齐
		if(GameClient.Instance.m_strLanguage == "en")
		{
			m_LabelName.transform.localScale = new Vector2(28,28);
		}
		
		//礼包类型
		if((data["Type"].ToString() == "1")||(data["Type"].ToString() == "2")||(data["Type"].ToString() == "3")||(data["Type"].ToString() == "6"))
		{
			DateTime time = Common.GetTime(data["Time"].ToString());
			string strTime = time.Month.ToString()+"/"+time.Day.ToString();
			m_LabelName.text = strTime + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_login") + "  ";
		}

		m_LabelName.text += Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_type_"+ data["Type"].ToString());
		
		//金币奖励
		if(data["AwardType"].ToString() == "1")
		{
			m_LabelValue.text =	data["AwardValue"].ToString() + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_"+data["AwardType"].ToString());
			m_uiHeaderSprite.spriteName = "icon_coin_2";
			m_uiHeaderSprite.gameObject.SetActive(true);
			
		}
		//道具奖励（钻石
		else if(data["AwardType"].ToString() == "2")
		{
			m_LabelValue.text =	data["AwardValue"].ToString() + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_"+data["AwardType"].ToString());
			m_uiHeaderSprite.spriteName = "icon_dimond_2";
			m_uiHeaderSprite.gameObject.SetActive(true);
		}
		//道具奖励（奖券
		else if(data["AwardType"].ToString() == "3")
		{
			m_LabelValue.text =	data["AwardValue"].ToString() + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_"+data["AwardType"].ToString());
			m_uiHeaderSprite.spriteName = "icon_piece_1";
			m_uiHeaderSprite.gameObject.SetActive(true);
		}
		//道具奖励（体力
		else if(data["AwardType"].ToString() == "6")
		{
			m_LabelValue.text =	data["AwardValue"].ToString() + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_"+data["AwardType"].ToString());
			m_uiHeaderSprite.spriteName = "button_rect_stimina";
			m_uiHeaderSprite.gameObject.SetActive(true);
		}
		//卡片
		else if(data["AwardType"].ToString() == "4" )
		{
			CardInfo awardCard = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
			
			// An unknown card id returns early, leaving the value label and card texture as they
			// were.
			if(awardCard == null)
				return;
			
			m_strCardId = awardCard.CardId;
		
			m_LabelValue.text =	Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_"+data["AwardType"].ToString())
									+" "+awardCard.CardName;
			
			
			// The texture arrives in the load callback, so the texture object is shown at once and
			// gets its image later.
			ResourceSystem.Load(Common.GetCardHeadPath( awardCard.CardId ), ( UnityEngine.Object asset ) =>
    		{
    			m_uitexCardTex.mainTexture = asset as Texture;
    		});
			m_uitexCardTex.gameObject.SetActive(true);
			m_StarNumManager.setStarNum(awardCard.Star);
			m_StarNumManager.gameObject.SetActive(true);
		}
		
		//神器
		else if(data["AwardType"].ToString() == "5" )
		{
			RuneInfo awardRune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
			
			if(awardRune == null)
				return;
			
			m_strRuneId = awardRune.RuneId;
		
			m_LabelValue.text =	Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_"+data["AwardType"].ToString())
									+" "+awardRune.RuneName;
			
			
			// Rune rewards reuse the card texture and star widgets, but the image comes from the
			// card image path with the rune id.
			ResourceSystem.Load(Common.GetCardImgPath( awardRune.RuneId ), ( UnityEngine.Object asset ) =>
    		{
    			m_uitexCardTex.mainTexture = asset as Texture;
    		});
			m_uitexCardTex.gameObject.SetActive(true);
			m_StarNumManager.setStarNum(awardRune.Star);
			m_StarNumManager.gameObject.SetActive(true);
		}
		//卡牌碎片
		else if(data["AwardType"].ToString() == "7" )
		{
			CardInfo awardCard = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
			
			if(awardCard == null)
				return;
			
			m_strCardId = awardCard.CardId;
		
			// Chip rewards take the count from AwardAmount, not AwardValue, for example "Name chip
			// X 3".
			m_LabelValue.text =	awardCard.CardName+" "+Singleton<LanguageSystem>.Instance.IDTable.GetUIString("chip")+
								" X "+data["AwardAmount"].ToString();
			
			
			ResourceSystem.Load(Common.GetCardHeadPath( awardCard.CardId ), ( UnityEngine.Object asset ) =>
    		{
    			m_uitexCardTex.mainTexture = asset as Texture;
    		});
			m_uitexCardTex.gameObject.SetActive(true);
			m_StarNumManager.setStarNum(awardCard.Star);
			m_StarNumManager.gameObject.SetActive(true);
			m_texChip.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Opens the detail view for whichever id Init set. Amount rewards set neither id, so clicking
	/// them does nothing.
	/// </summary>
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
	}
}
