/*
 * Blinks this object's UISprite while ChatCenter reports Dirty. Update starts a self-rescheduling
 * Change loop when Dirty becomes true, and cancels it when Dirty clears, restoring a full sprite.
 */
using UnityEngine;

public class ChatHintsAnimation : MonoBehaviour {
    private GameObject m_objChatUI = null;
    private bool m_bBlink = false;
    /// <summary>
    /// Step counter for Change; 4 means the next step shows the full sprite.
    /// </summary>
    private int m_n32Cur = 4;

    void OnChatHintsStartup()
    {
        m_bBlink = true;
        Invoke("Change", 0.5f);
    }

    void OnChatHintsOff()
    {
        if (m_bBlink == true)
        {
            CancelInvoke("Change");

            UISprite us = gameObject.GetComponent<UISprite>();
            us.fillAmount = 1.0f;

            m_n32Cur = 4;
            m_bBlink = false;
        }
    }

    void Update()
    {
        if (!m_bBlink && ChatCenter.Instance.Dirty)
        {
            OnChatHintsStartup();
        }


        if (m_bBlink && !ChatCenter.Instance.Dirty)
        {
            OnChatHintsOff();
        }

    }

    // 闪烁
    void Change()
    {
        UISprite us = gameObject.GetComponent<UISprite>();

        // Fill per step runs 1.0, 0.0, 0.33, 0.65, then back to 1.0, each held for 0.3 seconds;
        // the first step comes 0.5 seconds after startup.
        if (m_n32Cur == 4)
        {
            us.fillAmount = 1.0f;
            m_n32Cur = 1;
        }
        else if (m_n32Cur == 3)
        {
            us.fillAmount = 0.65f;
            m_n32Cur++;
        }
        else if (m_n32Cur == 2)
        {
            us.fillAmount = 0.33f;
            m_n32Cur++;
        }
        else if (m_n32Cur == 1)
        {
            us.fillAmount = 0.0f;
            m_n32Cur++;
        }

        Invoke("Change", 0.3f);
    }
}
