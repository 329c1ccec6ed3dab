/*
 * Displays one card as an award. Init fills the name, stats, quality, cost, race icon and level
 * from a CardInfo and loads the card image. A click opens the card's detail view using the stored
 * card ID.
 */
using UnityEngine;

public class AwardCardPrefab : MonoBehaviour 
{
    public UITexture m_uitexCardTex;
    public UISprite m_uisprCardRace;
    public UILabel m_labelAttack;
    public UILabel m_labelHP;
    public UILabel m_labName;
    public UILabel m_labelCost;
    public CardQualityManager m_CardQualityManager;
    public UILabel m_labelLevel;

    GameObject m_objTabControl = null;
    GameObject m_objLegionShop = null;
    private string m_n32ID;

    public void Init(CardInfo cardInfo,int level)
    {
        // A null card leaves the display and the stored ID unchanged, so a later click uses
        // whatever ID was set before.
        if (null == cardInfo)
        {
            return;
        }

        m_n32ID = cardInfo.CardId;

        m_labName.text = cardInfo.CardName;
        m_labName.color = cardInfo.StarColor;

        // Attack and HP come from the first entries of the card's arrays; the level argument only
        // sets the label.
        m_labelAttack.text = cardInfo.AttackArray[0].ToString();
        m_labelHP.text = cardInfo.HpArray[0].ToString();
        m_CardQualityManager.setCardQuality(cardInfo.Star, CardQualityManager.IconSize.Middle);
        m_labelCost.text = cardInfo.Cost.ToString();
        m_uisprCardRace.spriteName = CardDataBase.GetCardRace(cardInfo.Race, false);
        m_labelLevel.text = level.ToString();

        ResourceSystem.Load(Common.GetCardImgPath(cardInfo.CardId),
            delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as UnityEngine.Texture;
            }
        );
    }

    void OnClick()
    {
        IxleniaCardDetails.CreateBaseCardID(m_n32ID);
    }
}
