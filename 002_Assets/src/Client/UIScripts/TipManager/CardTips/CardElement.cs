/*
 * Displays one card slot. Init resets it to an empty frame, and Active loads the card's head
 * texture and records its id so that a click can open its details.
 */
using UnityEngine;
using LitJson;

public class CardElement : MonoBehaviour
{
   
    // 卡牌显示图片	
    public UITexture m_uitexCardTex;
    // 卡牌边框图片
    public UISprite m_uiHeaderSprite;
    // 已收服图片
    public UISprite m_sprAccomplish;
    // 卡牌管理器
    public CardQualityManager m_StarNumManager;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="cardInfo">卡牌信息</param>
    public void Init(CardInfo cardInfo)
    {
        // An empty id makes OnClickCard do nothing until Active sets one.
        m_strID = string.Empty;
        
        //设置卡牌品级及星级
        m_StarNumManager.setCardQuality(cardInfo.Star, CardQualityManager.IconSize.Null);
        // The stars are configured now but stay hidden until Active runs.
        m_StarNumManager.gameObject.SetActive(false);

        // 隐藏已收服图样
        m_sprAccomplish.gameObject.SetActive(false);
        // 设置卡牌框为空状态
        m_uiHeaderSprite.spriteName = "fuwen_kuang_empty";
        m_uiHeaderSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// 激活卡牌
    /// </summary>
    /// <param name="info"></param>
    public void Active(CardInfo info)
    {
        m_strID = info.CardId;

        ResourceSystem.Load(Common.GetCardHeadPath(info.CardId), delegate(Object asset) {
            // The texture arrives in a callback, so both the asset and the texture component are
            // checked first.
            if (asset != null && m_uitexCardTex != null)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            }
        });

        
        m_uitexCardTex.gameObject.SetActive(true);         

        m_StarNumManager.gameObject.SetActive(true);
    }

    //激活卡牌(全部卡牌)
    public void Active(CardInfo info, bool userHasCard)
    {
        Active(info);
        // Owned cards get the collected mark; the others keep the frame but in gray.
        if (userHasCard)
        {
            m_sprAccomplish.gameObject.SetActive(true);
        }
        else
        {            
            m_uiHeaderSprite.spriteName = "fuwen_kuang_empty_gray";
        }
    }

	private void OnCallback(string id,int btnid)
	{
	}

	private string m_strID = string.Empty;
    private void OnClickCard()
    {
		if (m_strID!=string.Empty)
		{ 
       		IxleniaCardDetails.CreateBaseCardID(m_strID, null, null, OnCallback,false);
		}
    }


}
