/*
 * Drives a 26-slot roulette wheel made of RouletteItem objects. Init loads the item prefab and
 * pairs each slot with a bet ID and a card ID by array position. StartRoll begins an accelerating
 * spin, and StopRoll picks the slot the wheel must land on. Update advances an angle in degrees
 * each frame and lights only the slot under it. Once a target is set and reached, Update stops the
 * wheel and schedules the parent's OnRollStop. The methods that touch slots rely on the entries
 * that the load callback fills.
 */
using UnityEngine;
using System;

public class RouletteRoller : MonoBehaviour
{
    public GameObject m_pobjEffect = null;
    public GameObject m_pobjPanel = null;
    private int m_nTarget = -1;
    /// <summary>
    /// Slots in wheel order. Init sizes the array, but its entries stay null until the prefab load
    /// callback fills them.
    /// </summary>
    private RouletteItem[] m_szRoller = null;
    /// <summary>
    /// Cumulative wheel angle in degrees since StartRoll. It is not wrapped at 360, so it keeps
    /// growing across laps.
    /// </summary>
    private float m_fCurrent = 0;
    private float m_fSpeed = 0;
    private float m_fStartTime = 0;
    private float m_fResultTime = 0;
    public float m_fMaxSpeed = 240;
    public float m_fMinSpeed = 10;
    public float m_fASpeed = 30;
    private bool m_bRolling = false;
    private RouletteInterface m_pobjParent = null;

    /// <summary>
    /// Bet IDs and card IDs are paired by position: slot i gets m_szBetIDs[i] and m_szCardIDs[i],
    /// so both arrays must keep the same length.
    /// </summary>
    private int[] m_szBetIDs = {101, 102, 103, 104, 105, 106, 107, 108, 109, 110,
                              111, 112, 113, 114, 115, 116, 117, 118, 119, 120,
                              121, 122, 123, 124, 125, 126};
    private int[] m_szCardIDs = { 75, 164, 173, 220, 88, 120, 18, 300, 89, 106,
                              123, 59, 8008, 74, 117, 212, 48, 203, 119, 15, 152,
                              139, 111, 24, 60, 8007 };

    /// <summary>
    /// Cumulative slot count for the current angle. With 26 slots each one spans 360/26 ≈ 13.85
    /// degrees, so an angle of 400 gives (int)(400*26/360) = 28.
    /// </summary>
    private int Current
    {
        get
        {
            return (int)(m_fCurrent * m_szRoller.Length / 360.0f);
        }
    }

    /// <summary>
    /// Wraps Current to an array index; for example, 28 % 26 = 2.
    /// </summary>
    private int AbsCurrent
    {
        get
        {
            return Current % m_szRoller.Length;
        }
    }

    public void Init(RouletteInterface parent)
    {
        m_pobjParent = parent;
        m_szRoller = new RouletteItem[m_szBetIDs.Length];

        ResourceSystem.Load("GUI/PlayGround/Roulette/Item",
            delegate(UnityEngine.Object asset)
            {
                for (int i = 0; i < m_szRoller.Length; ++i )
                {
                    m_szRoller[i] = ((GameObject)UnityEngine.Object.Instantiate(asset)).GetComponent<RouletteItem>();
                    m_szRoller[i].transform.parent = m_pobjPanel.transform;
                    m_szRoller[i].transform.localScale = Vector3.one;
                    m_szRoller[i].m_nBetID = m_szBetIDs[i];
                    m_szRoller[i].m_nCardID = m_szCardIDs[i];
                    m_szRoller[i].Init(parent, i);
                }
            }
        );

        m_fStartTime = Time.realtimeSinceStartup;
    }

    public int FindCardID(int betid)
    {
        for (int i = 0; i < m_szRoller.Length; ++i )
        {
            if (m_szRoller[i].m_nBetID == betid)
            {
                return m_szRoller[i].m_nCardID;
            }
        }
        return -1;
    }

    /// <summary>
    /// Ignored while already spinning. Otherwise it resets the angle to 0 and restarts the
    /// acceleration clock that Update reads.
    /// </summary>
    public void StartRoll()
    {
        if(m_bRolling)
        {
            return;
        }
        m_pobjEffect.SetActive(true);
        m_bRolling = true;
        m_fCurrent = 0;
        m_nTarget = -1;

        m_szRoller[AbsCurrent].LightUP(false);
        m_fStartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// index is an array position, not a bet ID. The target is a cumulative slot count at least a
    /// full lap ahead: with 26 slots, Current 50 and index 1 give (1+1)*26+1 = 53, which is only 3
    /// ahead, so 26 is added to make 79.
    /// </summary>
    public void StopRoll(int index)
    {
        m_nTarget = (Current / m_szRoller.Length + 1) * m_szRoller.Length + index;
        if(m_nTarget - Current < m_szRoller.Length)
        {
            m_nTarget += m_szRoller.Length;
        }
        // Starts the deceleration clock, which Update uses once a target exists.
        m_fResultTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Matches the argument against bet IDs, not array positions, and lights only the first match.
    /// </summary>
    public void LightUP(int index)
    {
        m_pobjEffect.SetActive(true);
        for (int i = 0; i < m_szRoller.Length; ++i )
        {
            if (m_szRoller[i].m_nBetID == index)
            {
                m_szRoller[i].LightUP(true);
                break;
            }
        }
    }

    public void HightLight(bool flag)
    {
        foreach(RouletteItem item in m_szRoller)
        {
            item.HightLight(flag);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(!m_bRolling)
        {
            return;
        }

        m_szRoller[AbsCurrent].LightUP(true);

        // Before StopRoll the speed grows from m_fMinSpeed by m_fASpeed per second; with the
        // defaults that is 10 + 30t degrees per second, reaching 240 after about 7.7 s. After
        // StopRoll the speed starts from m_fMaxSpeed and falls by m_fASpeed per second. Both are
        // clamped to the min/max range below.
        if (m_nTarget == -1)
        {
            m_fSpeed = (Time.realtimeSinceStartup - m_fStartTime) * m_fASpeed + m_fMinSpeed;
        }
        else
        {
            m_fSpeed = m_fMaxSpeed - (Time.realtimeSinceStartup - m_fResultTime) * m_fASpeed;
        }

        if(m_fSpeed < m_fMinSpeed)
        {
            m_fSpeed = m_fMinSpeed;
        }

        if(m_fSpeed > m_fMaxSpeed)
        {
            m_fSpeed = m_fMaxSpeed;
        }

        float fCurrent = Time.deltaTime * m_fSpeed + m_fCurrent;
        int nCurrent = (int)(fCurrent * m_szRoller.Length / 360.0f);
        // The lights change only when the angle crosses into a new slot, so the stop test also
        // runs only then.
        if (nCurrent != Current)
        {
            m_szRoller[AbsCurrent].LightUP(false);
            m_fCurrent = fCurrent;
            m_szRoller[AbsCurrent].LightUP(true);
            
            // Current keeps counting past 26, so comparing it to the cumulative target stops the
            // wheel on the chosen slot after the extra lap.
            if(m_nTarget >= 0 && Current >= m_nTarget)
            {
                m_bRolling = false;
                if (null != m_pobjParent)
                {
                    GameClient.Instance.NextTick(new Callback(m_pobjParent.OnRollStop), 2);
                }
            }
        }
        m_fCurrent = fCurrent;
    }

    /// <summary>
    /// Clears every slot; the effect object is hidden only when a new round begins.
    /// </summary>
    public void Clear(bool newRound)
    {
        for (int i = 0; i < m_szRoller.Length; ++i )
        {
            m_szRoller[i].Clear();
        }
        if(newRound)
        {
            m_pobjEffect.SetActive(false);
        }
    }
}
