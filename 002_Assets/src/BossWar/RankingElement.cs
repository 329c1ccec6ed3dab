/*
 * Fills one ranking row from a RankUser, loading the avatar asynchronously and showing the level
 * as "LEVEL." followed by the number.
 */
using UnityEngine;

public class RankingElement : MonoBehaviour
{
    public UITexture m_texHeaderPic = null;
    public UILabel m_labelLevel = null;
    public UILabel m_labelHonor = null;
    public UILabel m_labelName = null;
    public UILabel m_labelRankNum = null;

    public void SetRank(RankUser rankUser )
    {
        ResourceSystem.Load ( Common.GetCardHeadPath ( rankUser.Avatar, rankUser.Sex ), asset =>
        {
            m_texHeaderPic.mainTexture = asset as Texture;
        } );
        m_labelLevel.text = "LEVEL." + rankUser.Level.ToString ();
        m_labelHonor.text = rankUser.Honor.ToString ();
        m_labelName.text = rankUser.Name;
        m_labelRankNum.text = rankUser.Rank.ToString ();
        // English names and levels are drawn at a different scale.
        if ( GameClient.Instance.m_strLanguage == "en" )
        {
            m_labelName.transform.localScale = new Vector2 ( 45f, 45f );
            m_labelLevel.transform.localScale = new Vector2 ( 35f, 35f );
        }
    }
}
