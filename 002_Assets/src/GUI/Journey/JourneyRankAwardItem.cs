/*
 * Fills one row of the rank reward list from a JSON entry: its rank range, a reward icon, a type
 * label, an optional card name and an "x N" count. The entry's numeric type picks the display.
 * Types 1 to 3 use a fixed sprite, while 4 and 7 load the card's head texture and look up its name
 * in CardDataBase. The entry is kept so that a click on the texture can open card details for type
 * 4.
 */
using UnityEngine;
using LitJson;

public class JourneyRankAwardItem : MonoBehaviour
{
    public UISprite m_sprHeaderPic;
    public UITexture m_texHeaderPic;
    public UILabel m_labelCoin;
    public UILabel m_labelRankNum;
    public StringIDLabel m_strlabelType;
    public UILabel m_lblAwardDetailName;      // 碎片名称
    public UITexture m_texHeadCover;
    public UILabel m_lblAwardCount;           // 奖励数量
    /// <summary>
    /// Kept for OnClickTex, which reads type and id from it.
    /// </summary>
    JsonData m_JsData;

    public void Init(JsonData data)
    {
        // A range whose start equals its end shows one rank, e.g. 3; otherwise it shows both, e.g.
        // 4-10.
        if (data["range"]["start"].ToString() == data["range"]["end"].ToString())
        {
            m_labelRankNum.text = data["range"]["start"].ToString();
        }
        else
        {
            m_labelRankNum.text = data["range"]["start"].ToString() + "-" + data["range"]["end"].ToString();
        }
        m_JsData = data;
        // Reset first because rows are reused by the scrolling list; types without a branch below
        // keep the icons the row showed before.
        m_lblAwardDetailName.text = string.Empty;
        m_lblAwardCount.text = "x " ;
        m_texHeadCover.gameObject.SetActive(false);
        // type must parse as an integer; int.Parse throws otherwise.
        switch (int.Parse(data["type"].ToString()))
        {
            //金币
            case 1: 
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_coin_2";
                m_texHeaderPic.gameObject.SetActive(false);
                m_lblAwardCount.text += data["value"].ToString();
                
                m_strlabelType.stringID = "Award_1";
                break;
            //钻石
            case 2: 
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_dimond_2";
                m_texHeaderPic.gameObject.SetActive(false);
                m_lblAwardCount.text += data["value"].ToString();
                m_strlabelType.stringID = "Award_2";
                break;
            //碎片
            case 3: 
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_piece_1";
                m_texHeaderPic.gameObject.SetActive(false);
                m_lblAwardCount.text += data["value"].ToString();
                m_strlabelType.stringID = "Award_3";
                break;
            //卡
            case 4: 
                // The head texture arrives through a callback, so it may appear after Init has
                // returned.
                ResourceSystem.Load(Common.GetCardHeadPath(data["id"].ToString()), delegate(UnityEngine.Object asset)
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                    }
                );
                m_sprHeaderPic.gameObject.SetActive(false);
                CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID( data["id"].ToString() );
                if(null != cardInfo)
                {
                    m_lblAwardDetailName.text = cardInfo.CardName;
                    m_strlabelType.stringID = "Award_4";
                }
                else
                {
                    // With no local card data the type label is blanked through its text rather
                    // than through a string ID.
                    m_lblAwardDetailName.text = string.Empty;
                    m_strlabelType.text= string.Empty;
                }
                m_lblAwardCount.text += data["value"].ToString();
                m_texHeaderPic.gameObject.SetActive(true);
                break;
                //碎片
            case 7:
                ResourceSystem.Load(Common.GetCardHeadPath(data["id"].ToString()), delegate(UnityEngine.Object asset)
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                    }
                );
                m_sprHeaderPic.gameObject.SetActive(false);
                // Type 7 differs from type 4 only by showing the head cover and using the chip
                // label.
                m_texHeadCover.gameObject.SetActive(true);
                CardInfo _cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["id"].ToString());
                if (null != _cardInfo)
                {
                    m_lblAwardDetailName.text = _cardInfo.CardName;
                    m_strlabelType.stringID = "chip"; 
                }
                else
                {
                    m_lblAwardDetailName.text = string.Empty;
                    m_strlabelType.text = string.Empty;
                }
                m_lblAwardCount.text += data["value"].ToString();
                m_texHeaderPic.gameObject.SetActive(true);
                break;
        }
		
    }

    void OnClickTex()
    {
        // Only type 4 rows open card details, and only when the card id is found locally.
        if(!m_JsData["type"].Equals(4))
        {
            return;
        }
        CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID( m_JsData["id"].ToString() );
        if(null == cardInfo)
        {
            return;
        }
        
        IxleniaCardDetails.CreateBaseCardID(cardInfo.CardId);
    }
}
