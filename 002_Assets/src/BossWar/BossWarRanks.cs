/*
 * Shows one page of the boss war honor ranking fetched from boss.php?do=GetRanks, starting from
 * rank 1 when the layer loads. RankUser wraps one JSON entry, and RankingElement renders it as a
 * grid row. The player's own rank from each reply drives the My Ranks button. The award data given
 * to Init is passed on unchanged to the BossHonorAwards layer.
 */
using UnityEngine;
using LitJson;

public class RankUser
{
    /// <summary>
    /// The properties read this JSON on every access and parse numbers each time; nothing is
    /// cached.
    /// </summary>
    JsonData m_pobjData = null;

    public RankUser ( JsonData data )
    {
        m_pobjData = data;
    }

    public string UID { get { return m_pobjData["Uid"].ToString (); } }
    public string Name { get { return m_pobjData["NickName"].ToString (); } }
    public int Level { get { return int.Parse ( m_pobjData["Level"].ToString () ); } }
    public int Rank { get { return int.Parse ( m_pobjData["Rank"].ToString () ); } }
    public string Sex { get { return m_pobjData["Sex"].ToString (); } }
    public string Avatar { get { return m_pobjData["Avatar"].ToString (); } }
    public int Honor { get { return int.Parse ( m_pobjData["Honor"].ToString () ); } }
}

public class BossWarRanks : MonoBehaviour
{

    public GameObject m_objRankingElement = null;
    public UIGrid m_Rankparent = null;
    /// <summary>
    /// Page size sent as Amount with every request.
    /// </summary>
    public int m_n32Amount = 10;

    int m_n32MyHonor = 0;
    /// <summary>
    /// Start rank for OnMyRanks; it stays 1, the same as the top page, until a reply supplies the
    /// player's rank.
    /// </summary>
    int m_n32MyRanking = 1;
    //NetRGetRanks file uid nickname level rank honor

    JsonData m_pobjRankAwards = null;
    JsonData m_pobjWinAward = null;
    JsonData m_pobjHonorAwards = null;

    void OnLoad ( UISystem.LoadOperation op )
    {
        op.bInLoading = true;
        NetSGetRanks ( 1 );
    }

    public void Init ( int honor, JsonData rankAwards, JsonData winAward, JsonData honorAwards )
    {
        m_pobjRankAwards = rankAwards;
        m_pobjWinAward = winAward;
        m_pobjHonorAwards = honorAwards;
        m_n32MyHonor = honor;
    }

    void NetSGetRanks ( int index )
    {
        // Posts StartRank and Amount; for example, StartRank 37 with Amount 10 asks for ten
        // entries starting at rank 37.
        WWWForm data = new WWWForm ();
        data.AddField ( "StartRank", index );
        data.AddField ( "Amount",  m_n32Amount);

        HttpClient.Instance.Request ( "boss.php?do=GetRanks", data, NetRGetRanks );
    }

    void NetRGetRanks ( Response ret )
    {
        // Loading is cleared before success is checked, so a failed reply leaves the old rows in
        // place.
        UISystem.Instance.OnLoadOK ( gameObject );
        Debug.Log ( ret.ToJson () );
        if ( ret.Success)
        {
            for ( int i = 0; i < m_Rankparent.transform.childCount; ++i )
            {
                Destroy ( m_Rankparent.transform.GetChild ( i ).gameObject );
            }
            // Detached now because Destroy is deferred to the end of the frame.
            m_Rankparent.transform.DetachChildren ();
            for ( int i = 0; i < ret.Data["RankUsers"].Count; ++i )
            {
                RankUser user = new RankUser ( ret.Data["RankUsers"][i] );
                GameObject obj = Instantiate ( m_objRankingElement ) as GameObject;
                obj.transform.parent = m_Rankparent.transform;
                obj.transform.localPosition = new Vector3 ( 0, 0, -1 );
                obj.transform.localScale = new Vector3 ( 1, 1, 1 );
                obj.name = "Rank_" + i.ToString ();
                RankingElement element = obj.GetComponent<RankingElement> ();
                element.SetRank ( user );
            }
            // Asks the grid to lay out the new rows.
            m_Rankparent.repositionNow = true;
            m_n32MyRanking = int.Parse (ret.Data["Rank"].ToString() );

        }
    }

    void OnTopRanks ()
    {
        NetSGetRanks ( 1 );
    }

    void OnMyRanks ()
    {
        
        NetSGetRanks ( m_n32MyRanking);
    }

    void OnAwards ()
    {
        UISystem.Instance.CreateLayer ( "BossWar/BossHonorAwards",
                ( GameObject layer ) =>
                {
                    BossHonorAwards rank = layer.GetComponent<BossHonorAwards> ();
                    rank.Init ( m_n32MyHonor, m_pobjRankAwards, m_pobjWinAward, m_pobjHonorAwards );
                } );
    }

    void OnReturn ()
    {
        UISystem.Instance.Backward ( gameObject );
    }
}
