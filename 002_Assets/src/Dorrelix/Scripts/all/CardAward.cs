/*
 * Shows a card's name, star colour, attack, HP, cost, race and art from CardDataBase for a given
 * ID, and opens the card detail view when clicked.
 */
using UnityEngine;

public class CardAward : MonoBehaviour
{
    public UITexture			m_uitexCardTex;     //卡牌图片
    public UILabel				m_labelAttack;      //攻击力
    public UILabel				m_labelHP;          //体力值
    public UILabel				m_labName;          //卡牌名字
    public UILabel				m_objCost;          //卡牌花费
    public UISprite				m_uisprCardRace;    //卡牌种族
    public CardQualityManager	m_CardQualityManager;
    private string				m_n32ID;		    //卡牌ID

    /// <summary>
    /// 卡牌详细信息初始化
    /// </summary>
    /// <param name="id">卡牌ID</param>
    public void Init(string id)
    {
        CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(id);
        // The ID is stored before the null check, so a click still opens details even when the
        // card is unknown.
        m_n32ID = id;
        if (info == null)
        {
            return;
        }
        m_labName.text = info.CardName;
        m_labName.color = info.StarColor; ;
        // Index 0 of the attack and HP arrays is the value shown.
        m_labelAttack.text = info.AttackArray[0].ToString();
        m_labelHP.text = info.HpArray[0].ToString();

        m_CardQualityManager.setCardQuality(info.Star, CardQualityManager.IconSize.Middle);
        m_objCost.text = info.Cost.ToString();

        m_uisprCardRace.spriteName = CardDataBase.GetCardRace(info.Race, false);

        // Art loads asynchronously; a missing texture only logs a warning and leaves the old one.
        ResourceSystem.Load(Common.GetCardImgPath(info.CardId),
                            delegate(Object texture)
                            {
                                if ((texture != null) && (m_uitexCardTex != null))
                                {
                                    m_uitexCardTex.mainTexture = texture as Texture;
                                }
                                if (texture == null)
                                {
                                    Debug.LogWarning("lost res---: " + Common.GetCardImgPath(info.CardId));
                                }
                            });
    }

    /// <summary>
    /// No parent or extra options are passed, and OnCallback ignores the chosen button.
    /// </summary>
    void OnClickCard()
    {
        IxleniaCardDetails.CreateBaseCardID(m_n32ID, 
            null, 
            null, 
            new IxleniaCardDetails.OnClickBtn(OnCallback));
    }

    void OnCallback(string id,int btnid)
    { }
}
