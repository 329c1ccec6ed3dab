/*
 * Runs one cell of a rectangular roulette ring. Init loads the card's head icon, or an achievement
 * icon for cards under three stars, and tints the race bars. It then places the cell on the ring's
 * edge from its index and the parent's Corner boundaries. LightUP and HightLight switch between
 * the lit and dimmed looks, and LightUP also moves the parent roller's effect onto the cell. Bet
 * badges go through SetBetToken, which OnClick feeds from the parent's Bet in single-bet mode and
 * OnRefreshTokens feeds from the parent's bet table. m_nCardID and m_nBetID must be set before
 * Init.
 */
using UnityEngine;
using LitJson;
using System;
public class RouletteItem : MonoBehaviour
{
    public UITexture m_pobjIcon;
    public StringIDLabel m_pobjBetCount;
    public UISprite m_pobjFlag;
    public UISprite[] m_pobjRaceBar;
    [HideInInspector]
    public int m_nCardID;
    [HideInInspector]
    public int m_nBetID;
    int m_nIndex;
    public float m_fWidth = 71f;
    bool m_bIsCard = true;
    TweenScale m_pobjTweener;
    Vector3 m_vec3Postion;
    RouletteInterface m_pobjParent;
    /// <summary>
    /// Indexed by Race - 1 for races 1 to 4, so race "3" picks index 2; index 4 is the tint for
    /// cards under three stars.
    /// </summary>
    Color[] m_szColors = new Color[5]
    {
        new Color(0.67f,0.596f,0.235f,1f),
	    new Color(0.4f,0.627f,0.196f,1f),//绿
	    new Color(0.53f,0.267f,0.1176f,1f),//橙黄
	    new Color(0.141f,0.478f,0.5647f,1f),//蓝
	    new Color(0.486f,0.039f,0.07f,1f),//暗红
    };
    public void Init(RouletteInterface parent, int index) 
    {
        m_nIndex = index;
        m_pobjParent = parent;
        m_pobjTweener = GetComponent<TweenScale>();
        CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(m_nCardID.ToString());
        ResourceSystem.Load(Common.GetCardHeadPath(m_nCardID.ToString()), delegate(UnityEngine.Object asset) {
            m_pobjIcon.mainTexture = asset as Texture;
        });
        for (int i = 0; i < m_pobjRaceBar.Length; i++)
        {
            // The race tint is set first and then overwritten with m_szColors[4] when the card has
            // fewer than three stars.
            m_pobjRaceBar[i].color = m_szColors[Int32.Parse(info.Race) - 1];
            if (info.Star < 3)
            {
                m_pobjRaceBar[i].color = m_szColors[4];
            }
        }
        // Cards under three stars get m_bIsCard false, which stops OnClick from opening card
        // details; they also swap to an achievement icon and hide the flag.
        if (info.Star < 3)
        {
            m_bIsCard = false;
            int achIconID;
            if (m_nCardID == 8008)
            {
                achIconID = 17;
            }
            else
            {
                achIconID = 19;
            }
            ResourceSystem.Load("Imgs/AchievementTex/" + achIconID, 
            delegate(UnityEngine.Object asset) {
                m_pobjIcon.mainTexture = asset as Texture;
            });
            m_pobjFlag.gameObject.SetActive(false);
        }
        else
        {
            // The flag sprite name joins race and star, so race "2" with star 4 gives "2_4".
            string spn = info.Race + "_" + info.Star;
            m_pobjFlag.spriteName = spn;
        }
        // Corner holds cumulative index boundaries of the four sides. Below Corner[0], or at or
        // above Corner[3], is the left column; up to Corner[1] is the top row; up to Corner[2] is
        // the right column; the rest is the bottom row. For example, with Width 5, m_fWidth 71 and
        // Corner[0] = 2, index 3 is on the top row at x = (3+1-2-2)*71 = 0 and y =
        // (Height-1)/2*71.
        Vector3 pos = Vector3.zero;
        if (index < m_pobjParent.Corner[0]
            || index >= m_pobjParent.Corner[3])
        {
            pos.x = -(m_pobjParent.Width - 1) / 2f * m_fWidth;
            if (index < m_pobjParent.Corner[0])
            {
                pos.y = (index + 1) * m_fWidth;
            }
            else
            {
                pos.y = (index + 1 - m_pobjParent.Corner[3] - (m_pobjParent.Height - 1) / 2f) * m_fWidth;
            }
        }
        else if (index < m_pobjParent.Corner[1])
        {
            pos.x = (index + 1 - m_pobjParent.Corner[0] - (m_pobjParent.Width - 1) / 2f) * m_fWidth;
            pos.y = (m_pobjParent.Height - 1) / 2f * m_fWidth;
        }
        else if (index < m_pobjParent.Corner[2])
        {
            pos.x = (m_pobjParent.Width - 1) / 2f * m_fWidth;
            pos.y = -(index + 1 - m_pobjParent.Corner[1] - (m_pobjParent.Height - 1) / 2f) * m_fWidth;
        }
        else if (index < m_pobjParent.Corner[3])
        {
            pos.x = -(index + 1 - m_pobjParent.Corner[2] - (m_pobjParent.Width - 1) / 2f) * m_fWidth;
            pos.y = -(m_pobjParent.Height - 1) / 2f * m_fWidth;
        }
        // Kept so that LightUP can return the cell here after pulling it forward on z.
        m_vec3Postion = pos;
        transform.localPosition = pos;
    }
    public void LightUP(bool enable)
    {
        if (enable)
        {
            // Drops any deferred dim callback so that an earlier LightUP(false) cannot dim the
            // cell after it has been lit again.
            m_pobjTweener.onFinished = null;
            // The z offset of -5 draws the scaled-up cell in front of its neighbours.
            transform.localPosition = m_vec3Postion + new Vector3(0f, 0f, -5f);
            m_pobjTweener.Play(true);
            m_pobjIcon.color = Color.white;
            m_pobjFlag.alpha = 0.5f;
            if (m_pobjParent != null)
            {
                m_pobjParent.Roller.m_pobjEffect.transform.localPosition = this.transform.localPosition;
            }
        }
        else
        {
            // While the forward scale tween is still playing, the dim is deferred to its
            // onFinished, so the grow animation finishes before it reverses.
            if (m_pobjTweener.enabled
                && m_pobjTweener.direction == AnimationOrTween.Direction.Forward)
            {
                m_pobjTweener.onFinished = delegate(UITweener tween) {
                    transform.localPosition = m_vec3Postion;
                    m_pobjTweener.Play(false);
                    m_pobjIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
                    m_pobjFlag.alpha = 1f;
                };
            }
            else
            {
                transform.localPosition = m_vec3Postion;
                m_pobjTweener.Play(false);
                m_pobjIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
                m_pobjFlag.alpha = 1f;
            }
        }
    }
    /// <summary>
    /// Only changes the icon tint; it leaves the position, scale and flag alone.
    /// </summary>
    public void HightLight(bool flag)
    {
        if (flag)
        {
            m_pobjIcon.color = Color.white;
        }
        else
        {
            m_pobjIcon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
    }
    public void SetBetToken(int count)
    {
        // A count of zero or less leaves the badge as it is; Clear and OnRefreshTokens are what
        // hide it.
        if (count <= 0)
            return;
        m_pobjBetCount.transform.parent.gameObject.SetActive(true);
        m_pobjBetCount.text = count.ToString();
    }
    public void Clear()
    {
        m_pobjBetCount.transform.parent.gameObject.SetActive(false);
        m_pobjBetCount.text = string.Empty;
        // Also returns the cell to its rest position, reverses the scale tween and dims the icon.
        LightUP(false);
    }
    void OnClick()
    {
        if (m_pobjParent != null)
        {
            // Outside single-bet mode, a click opens details for real cards only; in single-bet
            // mode it bets on m_nBetID and shows the total that the parent's Bet returns.
            if (!m_pobjParent.Panel.InSingleBet)
            {
                if (m_bIsCard)
                {
                    IxleniaCardDetails.CreateBaseCardID(m_nCardID.ToString(), null, null, null, false);
                }
            }
            else
            {
                SetBetToken(m_pobjParent.Bet(m_nBetID));
            }
        }
    }
    /// <summary>
    /// Received through a broadcast after the parent rebuilds m_dictBetTable; cells with no entry
    /// hide their badge.
    /// </summary>
    void OnRefreshTokens()
    {
        if (m_pobjParent != null && m_pobjParent.m_dictBetTable.ContainsKey(m_nBetID))
        {
            SetBetToken(m_pobjParent.m_dictBetTable[m_nBetID]);
        }
        else
        {
            m_pobjBetCount.transform.parent.gameObject.SetActive(false);
        }
    }
}
