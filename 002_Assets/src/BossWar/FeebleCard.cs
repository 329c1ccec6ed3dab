/*
 * Shows one card's portrait and its name, coloured by the card's star colour, and opens the card's
 * details when clicked.
 */
using UnityEngine;

public class FeebleCard : MonoBehaviour
{
    public UITexture m_texImg = null;
    public UILabel m_labelName = null;

    string m_strID = null;
    int m_n32Level = 0;

    public void SetCard ( string id, int level )
    {
        CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID ( id );
        // An unknown id leaves the previous card and id unchanged, so a click still shows the last
        // valid card, or nothing if none was ever set.
        if ( info != null )
        {
            m_strID = id;
            m_n32Level = level;
            ResourceSystem.Load ( Common.GetCardHeadPath ( info.CardId ), asset =>
            {
                m_texImg.mainTexture = asset as Texture;
            } );
            m_labelName.text = info.CardName;
            m_labelName.color = info.StarColor;
        }
    }

    void OnClick ()
    {
        if ( !string.IsNullOrEmpty ( m_strID ) )
        {
            IxleniaCardDetails.CreateBaseCardID ( m_strID, m_n32Level, 0, null, null, null, false );
        }
    }
}
