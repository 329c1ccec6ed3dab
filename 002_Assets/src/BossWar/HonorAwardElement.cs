/*
 * Renders one row of the boss reward list: a section label, a rank or honor range, and an award
 * type label with either a card portrait or a fixed sprite icon. It also shows an amount.
 * BossHonorAwards fills each row through SetAwardType, SetAwardNum, SetRankType and SetRankNum,
 * plus SetTexHead for card rewards. Clicking a row opens card details only when a card id was set.
 */
using UnityEngine;

public class HonorAwardElement : MonoBehaviour
{
    public enum RankType
    {
        RankAwards,
        WinAward,
        HonorAwards
    }

    public enum AwardType
    {
        Card,
        Rune,
        Magic,
        Coins,
        Cash
    }

    public UISprite m_sprHeaderPic = null;
    public UITexture m_texHeaderPic = null;
    public UILabel m_labelCoin = null;
    public UILabel m_lbRankType = null;
    public UILabel m_labelRankNum = null;
    public UILabel m_lbAwardType = null;
    public UILabel m_labelAwardNum = null;

    string m_strID = null;

    /// <summary>
    /// For English, the range label is right-aligned at a fixed position.
    /// </summary>
    void Awake ()
    {
        if ( GameClient.Instance.m_strLanguage == "en" )
        {
            m_labelRankNum.pivot = UIWidget.Pivot.TopRight;
            m_labelRankNum.transform.localPosition = new Vector3 ( 692.9f, -81.69f, -1f );
        }

        // Removing any UIPanel on the row lets the enclosing scroll panel draw it.
        UIPanel panel = transform.GetComponent<UIPanel> ();
        if ( panel != null )
        {
            Destroy ( panel );
        }
    }

    /// <summary>
    /// Integer type codes map 1 to Award_4, 2 to Award_5, 3 to Award_3 and 4 to coin; any other
    /// value keeps Award_4.
    /// </summary>
    public void SetHonorAward ( string id, string sex, int rank, int type, int coin )
    {

        ResourceSystem.Load ( Common.GetCardHeadPath ( id, sex ), asset =>
        {
            m_texHeaderPic.mainTexture = asset as Texture;
        } );
        m_strID = id;
        m_labelRankNum.text = rank.ToString ();
        m_labelCoin.text = coin.ToString ();

        string display = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "Award_4" );
        switch ( type )
        {
            case 1:
                display = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "Award_4" );
                break;
            case 2:
                display = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "Award_5" );
                break;
            case 3:
                display = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "Award_3" );
                break;
            case 4:
                display = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "coin" );
                break;
        }
        m_lbAwardType.text = display;

    }
    /// <summary>
    /// Loads the portrait asynchronously and stores the id for OnClick; the texture is visible only
    /// after SetAwardType picks Card or Rune.
    /// </summary>
    public void SetTexHead ( string id, string sex )
    {
        ResourceSystem.Load ( Common.GetCardHeadPath ( id, sex ), asset =>
        {
            m_texHeaderPic.mainTexture = asset as Texture;
        } );
        m_strID = id;
    }

    public void SetRankType ( RankType type )
    {
        // Any value not listed keeps the rank awards text.
        string rankDisPlay = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "boss_war_rank_awards" );

        switch ( type )
        {
            case RankType.RankAwards:
                rankDisPlay = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "boss_war_rank_awards" );
                break;
            case RankType.WinAward:
                rankDisPlay = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "beat_boss_award" );
                break;
            case RankType.HonorAwards:
                rankDisPlay = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "boss_war_honor_awards" );
                break;
        }
        m_lbRankType.text = rankDisPlay;
    }

    public void SetRankNum ( string num )
    {
        m_labelRankNum.text = num;
    }


    public void SetAwardType ( AwardType type )
    {
        // Card and Rune show the texture portrait, while Magic, Coins and Cash hide it and show a
        // fixed sprite icon instead.
        string awardType = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "Award_4" );
        switch ( type )
        {
            case AwardType.Card:
                awardType = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "Award_4" );
                m_sprHeaderPic.gameObject.SetActive ( false );
                m_texHeaderPic.gameObject.SetActive ( true );
                break;
            case AwardType.Rune:
                awardType = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "Award_5" );
                m_sprHeaderPic.gameObject.SetActive ( false );
                m_texHeaderPic.gameObject.SetActive ( true );
                break;
            case AwardType.Magic:
                awardType = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "Award_3" );
                m_sprHeaderPic.gameObject.SetActive ( true );
                m_sprHeaderPic.spriteName = "icon_piece_1";
                m_texHeaderPic.gameObject.SetActive ( false );
                break;
            case AwardType.Coins:
                awardType = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "coin" );
                m_sprHeaderPic.gameObject.SetActive ( true );
                m_sprHeaderPic.spriteName = "icon_coin_2";
                m_texHeaderPic.gameObject.SetActive ( false );
                break;
            case AwardType.Cash:
                awardType = Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "Award_2" );
                m_sprHeaderPic.gameObject.SetActive ( true );
                m_sprHeaderPic.spriteName = "icon_dimond_2";
                m_texHeaderPic.gameObject.SetActive ( false );
                break;

        }
        m_lbAwardType.text = awardType;
        // Resizes the sprite to the new icon's native size.
        m_sprHeaderPic.MakePixelPerfect ();
    }

    public void SetAwardNum ( string num )
    {
        m_labelAwardNum.text = num;
    }

    void OnClick ()
    {
        // m_strID is set only by SetTexHead or SetHonorAward, so other rows ignore clicks.
        if ( m_strID != null )
        {
            IxleniaCardDetails.CreateBaseCardID ( m_strID, null, null, null, false );
        }
    }
}
