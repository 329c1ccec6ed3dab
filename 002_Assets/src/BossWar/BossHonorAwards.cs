/*
 * Builds a scrolling list of boss war reward rows from three JSON blocks passed to Init: rank
 * rewards, the reward for beating the boss, and honor tier rewards. Init stores the blocks and
 * calls AddAwards, which clears the grid and then appends rows in a fixed order: rank rows first,
 * then win rows, then honor rows. Each row is a copy of m_objHonorAwardElement made by
 * InstantiateElement. It is filled through HonorAwardElement setters for the award icon, the
 * amount, the section label and the rank or honor range.
 */
using UnityEngine;
using LitJson;

public class BossHonorAwards : MonoBehaviour
{
    /// <summary>
    /// Array of rank bands; each item either holds an Awards list or is itself a single award with
    /// AwardType, AwardValue and StartRank.
    /// </summary>
    JsonData m_pobjRankAwards = null;
    /// <summary>
    /// Either an object with an Awards list or a single award object.
    /// </summary>
    JsonData m_pobjWinAward = null;
    /// <summary>
    /// Array of honor tiers read in order, each with AwardType, AwardValue and EndHonor.
    /// </summary>
    JsonData m_pobjHonorAwards = null;

    public GameObject m_objHonorAwardElement = null;
    public UIGrid m_Rankparent = null;
    public UILabel m_labelMyHonor = null;

    /// <summary>
    /// Running counter used only to name rows Award_0, Award_1 and so on; AddAwards resets it on
    /// each rebuild.
    /// </summary>
    int m_n32Num = 0;

    /// <summary>
    /// Stores the three blocks and rebuilds the list right away, so calling it again replaces every
    /// row. The label shows the honor value passed in, not anything read from the JSON.
    /// </summary>
    public void Init ( int honor, JsonData rankAwards, JsonData winAward, JsonData honorAwards )
    {
        m_pobjRankAwards = rankAwards;
        m_pobjWinAward = winAward;
        m_pobjHonorAwards = honorAwards;

        m_labelMyHonor.text = honor.ToString ();

        AddAwards ();
    }

    void AddAwards ()
    {
        // The grid's parent must carry a UIDraggablePanel; resetting it scrolls back to the start
        // before the rows are swapped.
        UIDraggablePanel panel = m_Rankparent.transform.parent.GetComponent<UIDraggablePanel> ();
        panel.ResetPosition ();

        for ( int i = 0; i < m_Rankparent.transform.childCount; ++i )
        {
            Destroy ( m_Rankparent.transform.GetChild ( i ).gameObject );
        }

        // Destroy only takes effect at the end of the frame, so the children are also detached now
        // to keep the old rows out of the grid while the new ones are added.
        m_Rankparent.transform.DetachChildren ();
        m_n32Num = 0;
        AddRandAwards ();
        AddRandWinAward ();
        AddRandHonorAwards ();
    }

    /// <summary>
    /// Makes one or more rows per band. A band with StartRank 4 and EndRank 10 labels every award
    /// in it "4-10", while a band with StartRank and EndRank both 1 shows "1".
    /// </summary>
    void AddRandAwards ()
    {
        Debug.Log ( m_pobjRankAwards.ToJson () );
        string rankStr = string.Empty;
        for ( int i = 0; i < m_pobjRankAwards.Count; ++i )
        {
            if ( m_pobjRankAwards[i].Contains ( "Awards" ) )
            {
                for ( int j = 0; j < m_pobjRankAwards[i]["Awards"].Count; ++j )
                {
                    HonorAwardElement element = InstantiateElement ();

                    int type = int.Parse ( m_pobjRankAwards[i]["Awards"][j]["AwardType"].ToString () );
                    if ( type == 4 )
                    {
                        string id = m_pobjRankAwards[i]["Awards"][j]["AwardValue"].ToString ();
                        // Card rewards show the card's head image and its name in place of an
                        // amount; the sex argument is passed as "0".
                        CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID ( id );
                        element.SetTexHead ( id, "0");
                        element.SetAwardType ( HonorAwardElement.AwardType.Card );
                        element.SetAwardNum ( info.CardName);
                    }
                    else if ( type == 3 )
                    {
                        element.SetAwardType ( HonorAwardElement.AwardType.Magic );
                        element.SetAwardNum ( m_pobjRankAwards[i]["Awards"][j]["AwardValue"].ToString () );
                    }
                    else if ( type == 2 )
                    {
                        element.SetAwardType ( HonorAwardElement.AwardType.Cash );
                        element.SetAwardNum ( m_pobjRankAwards[i]["Awards"][j]["AwardValue"].ToString () );
                    }
                        
                    if ( int.Parse ( m_pobjRankAwards[i]["StartRank"].ToString () ) == int.Parse ( m_pobjRankAwards[i]["EndRank"].ToString () ) )
                    {
                        rankStr = m_pobjRankAwards[i]["StartRank"].ToString ();
                    }
                    else
                    {
                        rankStr = m_pobjRankAwards[i]["StartRank"].ToString () + "-" + m_pobjRankAwards[i]["EndRank"].ToString ();
                    }
                    element.SetRankType ( HonorAwardElement.RankType.RankAwards );
                    element.SetRankNum ( rankStr );
                }
            }
            else
            {
                // A band without an Awards list is one award, labelled with StartRank alone; only
                // the card and magic types fill its icon and amount here.
                HonorAwardElement element = InstantiateElement ();

                int type = int.Parse ( m_pobjRankAwards[i]["AwardType"].ToString () );
                //1 coins 2 cash 3 magic 4 card
                if ( type == 4 )
                {
                    string id = m_pobjRankAwards[i]["AwardValue"].ToString ();
                    CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID ( id );
                    element.SetTexHead ( id, "0" );
                    element.SetAwardType ( HonorAwardElement.AwardType.Card );
                    element.SetAwardNum ( info.CardName);
                }
                else if ( type == 3 )
                {
                    element.SetAwardType ( HonorAwardElement.AwardType.Magic );
                    element.SetAwardNum ( m_pobjRankAwards[i]["AwardValue"].ToString () );
                }
                element.SetRankType ( HonorAwardElement.RankType.RankAwards );
                element.SetRankNum ( m_pobjRankAwards[i]["StartRank"].ToString () );
            }
        }
    }

    void AddRandWinAward()
    {
        Debug.Log ( m_pobjWinAward.ToJson ());
        // With an Awards list there is one row per entry, and only types 1 and 2 set an icon and
        // amount; the range label is left empty for every win row.
        if ( m_pobjWinAward.Contains ( "Awards" ) )
        {
            for ( int i = 0; i < m_pobjWinAward["Awards"].Count; ++i )
            {
                HonorAwardElement element = InstantiateElement ();

                int type = int.Parse ( m_pobjWinAward["Awards"][i]["AwardType"].ToString () );
                //1 coins 2 cash magic card 
                if ( type == 1 )
                {
                    element.SetAwardType ( HonorAwardElement.AwardType.Coins );
                    element.SetAwardNum ( m_pobjWinAward["Awards"][i]["AwardValue"].ToString () );
                }
                else if ( type == 2 )
                {
                    element.SetAwardType ( HonorAwardElement.AwardType.Cash );
                    element.SetAwardNum ( m_pobjWinAward["Awards"][i]["AwardValue"].ToString () );
                }
                element.SetRankType ( HonorAwardElement.RankType.WinAward );
                element.SetRankNum ( string.Empty );
            }
            
        }
        else
        {
            // A single win award always ends up shown as coins with its AwardValue.
            HonorAwardElement element = InstantiateElement ();

            int type = int.Parse ( m_pobjWinAward["AwardType"].ToString () );
            if ( type == 1 )
            {
                element.SetAwardType ( HonorAwardElement.AwardType.Coins );
                element.SetAwardNum ( m_pobjWinAward["AwardValue"].ToString () );
            }
            element.SetAwardType ( HonorAwardElement.AwardType.Coins );
            element.SetAwardNum ( m_pobjWinAward["AwardValue"].ToString () );
            element.SetRankType ( HonorAwardElement.RankType.WinAward );
            element.SetRankNum ( string.Empty );
        }
    }

    void AddRandHonorAwards()
    {
        Debug.Log ( m_pobjHonorAwards.ToJson ());
        // num holds the first honor value of the current tier. With EndHonor values 100, 300 and 0
        // in order, the rows read "0-100", "101-300" and "301-" followed by the moreValue text,
        // since an EndHonor of 0 marks the open top tier.
        int num = 0;
        for ( int i = 0; i < m_pobjHonorAwards.Count; ++i )
        {
            HonorAwardElement element = InstantiateElement ();

            //1 coins 2 cash magic card 
            int type = int.Parse ( m_pobjHonorAwards[i]["AwardType"].ToString () );
            // Only type 1 entries fill their labels and move the next tier's start; entries of
            // other types still get a row.
            if ( type == 1 )
            {
                element.SetAwardType ( HonorAwardElement.AwardType.Coins );
                element.SetAwardNum ( m_pobjHonorAwards[i]["AwardValue"].ToString () );
                element.SetRankType ( HonorAwardElement.RankType.HonorAwards );
                int endHonor = int.Parse ( m_pobjHonorAwards[i]["EndHonor"].ToString () );
                string display = num.ToString () +  "-"  ;
                if ( endHonor != 0 )
                {
                    display += endHonor.ToString ();
                }
                else
                {
                    display += Singleton<LanguageSystem>.Instance.IDTable.GetUIString ( "moreValue" );
                }
                num = endHonor + 1;
                element.SetRankNum ( display );
            }
        }
    }

    HonorAwardElement InstantiateElement ()
    {
        // Each row is parented under the grid with a local z of -1 and unit scale, so its size
        // comes from the prefab rather than from whatever scale it had when created.
        GameObject obj = Instantiate ( m_objHonorAwardElement ) as GameObject;
        obj.transform.parent = m_Rankparent.transform;
        obj.transform.localPosition = new Vector3 ( 0, 0, -1 );
        obj.transform.localScale = new Vector3 ( 1, 1, 1 );
        obj.name = "Award_" + m_n32Num.ToString ();
        m_n32Num++;
        HonorAwardElement element = obj.GetComponent<HonorAwardElement> ();

        return element;
    }

    /// <summary>
    /// Closes this layer through the UI stack.
    /// </summary>
    void OnReturn ()
    {
        UISystem.Instance.Backward ( gameObject );
    }
}
