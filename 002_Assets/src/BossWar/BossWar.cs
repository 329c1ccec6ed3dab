/*
 * Drives the boss war screen: on load it fetches the boss state with boss.php?do=GetBoss and shows
 * the HP, the cooldowns, the end state and the boss and weak-card portraits. Pressing fight posts
 * a Fight request, then polls GetStatus every m_fWaitTime seconds until the server reports the
 * battle ready, and at that point the BattleGround layer is opened. A battle result triggers a
 * fresh GetBoss and updates the local user data. The award JSON kept from GetBoss is handed on to
 * the rankings layer, and m_bInWaiting and m_n32LoopNum are shared by the polling callbacks and
 * OnFightEnd.
 */
using UnityEngine;
using LitJson;

public class BossWar : MonoBehaviour
{
    public GameObject[] buttonTag = new GameObject[4];

    public FeebleCard m_BossFeebleCard = null;
    public UITexture m_texBossHeader = null;
    public UILabel m_labelBossName = null;
    public GameObject m_spriteOver1 = null;
    public GameObject m_spriteOver2 = null;
    public GameObject m_spriteOver3 = null;

    public UISprite m_usTime = null;
    public TimeCountdown m_BossOverTime = null;
    public UILabel m_labelOverTime = null;
    public UILabel m_labelCDTime = null;
    public UILabel m_labelHP = null;

    public UILabel m_labelMyHonor = null;
    public FeebleCard[] m_FeebleCards = null;
    public TimeCountdown m_TimeCount = null;

    /// <summary>
    /// Number of status polls made since the last fight request; it is reset to 0 whenever polling
    /// stops.
    /// </summary>
    int m_n32LoopNum = 0;
    int m_n32FleeTime = 0;
    int m_n32MaxHp = 0;
    int m_n32MyHonor = 0;
    /// <summary>
    /// True between a successful Fight reply and the first ready signal; it makes sure the battle
    /// layer opens only once, even if both a status reply and OnFightEnd arrive.
    /// </summary>
    bool m_bInWaiting = false;
    /// <summary>
    /// Seconds between status polls; with the limit of 6 in waitServerFight, polling lasts about a
    /// minute before giving up.
    /// </summary>
    float m_fWaitTime = 10f;

    JsonData m_pobjRankAwards = null;
    JsonData m_pobjWinAward = null;
    JsonData m_pobjHonorAwards = null;

    void OnLoad ( UISystem.LoadOperation op )
    {
        // English text needs a different font size and different positions for the four tab
        // labels, so each entry of buttonTag must carry a StringIDLabel.
        if ( GameClient.Instance.m_strLanguage == "en" )
        {
            for ( int i = 0; i < buttonTag.Length; ++i )
            {
                StringIDLabel label = buttonTag[i].GetComponent<StringIDLabel> ();
                switch ( i )
                {
                case 0:
                    label.FontSize = new Vector2 ( 28.0f, 28.0f );
                    break;
                case 1:
                    label.transform.localPosition = new Vector3 ( 240f, 138.5f, -1f );
                    break;
                case 2:
                    label.transform.localPosition = new Vector3 ( 0f, 98f, 0f );
                    break;
                case 3:
                    label.transform.localPosition = new Vector3 ( -205f, 2f, 0f );
                    break;
                default:
                    break;
                }
            }
        }

        m_usTime.fillAmount = 0f;
        // Keeps the layer in its loading state; every path through NetRGetBoss calls OnLoadOK to
        // end it.
        op.bInLoading = true;
        NetSGetBoss ();
    }

    void NetSGetBoss ()
    {
        HttpClient.Instance.Request ( "boss.php?do=GetBoss", null, NetRGetBoss );
    }

    void NetRGetBoss ( Response ret )
    {
        // On failure the loading state is cleared and the screen is closed.
        if ( ret.NetError || !ret.Success )
        {
            UISystem.Instance.OnLoadOK ( gameObject );
            UISystem.Instance.Backward ( gameObject );
            return;
        }
        // Kept for the rankings layer opened by OnRanking; they stay null until a GetBoss
        // succeeds.
        m_pobjRankAwards = ret.Data["Boss"]["RankAwards"];
        m_pobjWinAward = ret.Data["Boss"]["WinAward"];
        m_pobjHonorAwards = ret.Data["Boss"]["HonorAwards"];

        m_labelMyHonor.text = ret.Data["MyHonor"].ToString ();
        m_n32MyHonor = int.Parse ( ret.Data["MyHonor"].ToString () );
        // Max HP is stored because OnBossHPChange receives only the current value.
        m_n32MaxHp = int.Parse ( ret.Data["Boss"]["BossHp"].ToString () );
        setHp ( int.Parse ( ret.Data["Boss"]["BossCurrentHp"].ToString () ), m_n32MaxHp );
        m_TimeCount.setTime ( int.Parse ( ret.Data["CanFightTime"].ToString () ) );
        m_n32FleeTime = int.Parse ( ret.Data["BossFleeTime"].ToString () );
        m_BossOverTime.setTime ( m_n32FleeTime );

        // Current HP above zero shows m_spriteOver3, and zero or below shows m_spriteOver1.
        if ( int.Parse ( ret.Data["Boss"]["BossCurrentHp"].ToString () ) > 0 )
        {
            if ( int.Parse ( ret.Data["Boss"]["BossCurrentHp"].ToString () ) > 0 )
            {
                m_spriteOver1.SetActive ( false );
                m_spriteOver2.SetActive ( false );
                m_spriteOver3.SetActive ( true );
            }
            else
            {
                m_spriteOver1.SetActive ( false );
                m_spriteOver2.SetActive ( true );
                m_spriteOver3.SetActive ( false );
            }
        }
        else
        {
            m_spriteOver1.SetActive ( true );
            m_spriteOver2.SetActive ( false );
            m_spriteOver3.SetActive ( false );
        }

        // Reads FeebleCardId by slot index, so the server array needs at least as many entries as
        // m_FeebleCards. Weak cards are set with level 0 and the boss card with level 10.
        for ( int i = 0; i < m_FeebleCards.Length; ++i )
        {
            m_FeebleCards[i].SetCard ( ret.Data["Boss"]["FeebleCardId"][i].ToString (), 0 );
        }

        m_BossFeebleCard.SetCard ( ret.Data["Boss"]["BossCardId"].ToString (), 10 );

        UISystem.Instance.OnLoadOK ( gameObject );
    }

    /// <summary>
    /// The fill is current over max; for example, 2500 of 10000 gives 0.25. A maxHp of 0 does not
    /// throw, since float division yields infinity or NaN.
    /// </summary>
    public void setHp ( int curHp, int maxHp )
    {
        m_labelHP.text = curHp.ToString () + "/" + maxHp.ToString ();
        m_usTime.fillAmount = ( (float)curHp ) / ( (float)maxHp );
    }

    void NetSFight ()
    {
        // The loading state stays up until NetRFight fails, polling gives up or stops, or the
        // battle layer is opened.
        UISystem.Instance.ShowLoading ( gameObject );
        HttpClient.Instance.Request ( "boss.php?do=Fight", null, NetRFight );

    }

    void NetRFight ( Response ret )
    {
        if ( ret.Success )
        {
            // On success the cooldown restarts from the server value and polling begins with a
            // fresh count.
            int time = int.Parse ( ret.Data["CanFightTime"].ToString () );
            m_TimeCount.setTime ( time );
            m_bInWaiting = true;
            m_n32LoopNum = 0;
            waitServerFight ();
        }
        else
        {
            UISystem.Instance.OnLoadOK ( gameObject );
            if ( ret.ErrorType == "7" )
            {
                DebugLog.Log ( "in wait" );
            }
        }
    }

    void waitServerFight ()
    {
        // Counts 1 through 6 schedule another GetStatus after m_fWaitTime; the seventh call clears
        // the loading state and the waiting flag instead.
        ++m_n32LoopNum;

        if ( m_n32LoopNum <= 6 )
        {
            Invoke ( "NetSGetStatus", m_fWaitTime );
        }
        else
        {
            UISystem.Instance.OnLoadOK ( gameObject );
            m_bInWaiting = false;
            m_n32LoopNum = 0;
        }
    }

    void NetSGetStatus ()
    {
        HttpClient.Instance.Request ( "boss.php?do=GetStatus", null, NetRGetStatus );
    }

    void NetRGetStatus ( Response ret )
    {
        if ( ret.Success )
        {
            int status = int.Parse ( ret.Data["Status"].ToString () );
            // Status 1 means keep waiting, 2 opens the battle if still waiting, and any other
            // value stops polling.
            if ( status == 1 )
            {
                waitServerFight ();
            }
            else if ( status == 2 )
            {
                if ( m_bInWaiting )
                {
                    m_bInWaiting = false;
                    NetSGetFightData ();
                }
                // Cancels any poll still queued by Invoke.
                CancelInvoke ( "NetSGetStatus" );
                m_n32LoopNum = 0;
            }
            else
            {
                CancelInvoke ( "NetSGetStatus" );
                m_n32LoopNum = 0;
                UISystem.Instance.OnLoadOK ( gameObject );
            }
        }
        else
        {
            UISystem.Instance.OnLoadOK ( gameObject );
        }
    }

    /// <summary>
    /// Same end step as status 2, so whichever arrives first starts the battle and the later one
    /// finds m_bInWaiting already cleared.
    /// </summary>
    void OnFightEnd ()
    {
        if ( m_bInWaiting )
        {
            m_bInWaiting = false;
            NetSGetFightData ();
        }
        CancelInvoke ( "NetSGetStatus" );
        m_n32LoopNum = 0;
    }

    void OnBossHPChange ( string str )
    {
        setHp ( int.Parse ( str ), m_n32MaxHp );
    }

    void NetSGetFightData ()
    {
        // Clears the loading state before building the battle layer, whose StartBossBattle
        // receives OnBattleResult as its callback.
        UISystem.Instance.OnLoadOK ( gameObject );
        UISystem.Instance.CreateLayer ( "Battle/BattleGround",
            ( GameObject layer ) =>
            {
                BattleGround groud = layer.GetComponent<BattleGround> ();
                groud.StartBossBattle ( OnBattleResult );
            } );
    }

    void OnBattleResult ( bool bWin, JsonData result )
    {
        // The boss screen is refreshed after every battle, even when result is null.
        UISystem.Instance.ShowLoading ( gameObject );
        NetSGetBoss ();
        if ( result == null )
            return;

        if ( result.Contains ( "Award" ) && result["Award"].Contains ( "Coins" ) )
        {
            // Coins from the award are added to the local total, while the experience values below
            // are replaced with the server's figures.
            UserData.Instance.Info.Coins += int.Parse ( result["Award"]["Coins"].ToString () );
        }
        if ( result.Contains ( "User" ) )
        {
            UserData.Instance.Info.Exp = int.Parse ( result["User"]["Exp"].ToString () );
            UserData.Instance.Info.PrevExp = int.Parse ( result["User"]["PrevExp"].ToString () );
            UserData.Instance.Info.NextExp = UserData.Instance.Info.NextExpParse ( result["User"]["NextExp"].ToString () );
            // A level change triggers a full user info reload rather than setting the level here.
            if ( UserData.Instance.Info.Level != int.Parse ( result["User"]["Level"].ToString () ) )
            {
                UserData.Instance.RequestUserInfo ();
            }
        }
    }
    void OnFight ()
    {
        NetSFight ();
    }

    void OnRanking ()
    {
        // Passes the honor and award data from the last GetBoss on to the rankings layer.
        UISystem.Instance.CreateLayer ( "BossWar/BossWarRanks",
        ( GameObject layer ) =>
        {
            BossWarRanks rank = layer.GetComponent<BossWarRanks> ();
            rank.Init ( m_n32MyHonor, m_pobjRankAwards, m_pobjWinAward, m_pobjHonorAwards );
        } );
    }

    void OnReturn ()
    {
        UISystem.Instance.Backward ( gameObject );
    }

    void OnStore ()
    {
        UISystem.Instance.CreateLayer ( "Store/UIStore" );
    }

    void OnCardGroup ()
    {
        UISystem.Instance.CreateLayer ( "CardGroup/CardGroup" );
    }

    void OnBuyTime ()
    {
        // Sends the remaining cooldown with the purchase request; OnBuyBossTime handles the reply.
        UserData.Instance.RequestBuyTime ( UserData.ECoolTimeType.BossTime, m_TimeCount.NowTime );
    }

    void OnBuyBossTime ( Response ret )
    {
        if ( ret.Success )
        {
            // A paid skip clears the fight cooldown.
            m_TimeCount.setTime ( 0 );
        }
        else if ( ret.ErrorType == "7" )
        {
            UserData.Instance.Info.Boss = false;
        }
    }
}
