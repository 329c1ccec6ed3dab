/*
 * Show is the one place that writes the label and records the shown value, so StepTo always starts
 * from what was last shown and SetMax recolours that value at once. The tween stays disabled until
 * StepTo plays it, and SetCurrent and SetUnknown disable it so a running count stops overwriting
 * their text.
 */
using UnityEngine;

// The number on a label: shown red while below its maximum; StepTo counts it to a new value over a time.
public class TweenNumber : UITweener
{
    public int from;
    public int to;

    private UILabel m_pobjLabel = null;
    private int m_n32Current = 0;
    private int m_n32Max = 0;
    private Callback m_pfunFinished = null;

    private UILabel Label
    {
        get
        {
            if (m_pobjLabel == null)
            {
                m_pobjLabel = GetComponent<UILabel>();
            }
            return m_pobjLabel;
        }
    }

    void Awake()
    {
        enabled = false;
    }

    public void SetMax(int n32Max)
    {
        m_n32Max = n32Max;
        Show(m_n32Current);
    }

    public void SetCurrent(int n32Current)
    {
        enabled = false;
        Show(n32Current);
    }

    public void SetUnknown()
    {
        enabled = false;
        Label.text = "?";
        Label.color = Color.white;
    }

    public void StepTo(int n32To, float fDuration, Callback cb)
    {
        from = m_n32Current;
        to = n32To;
        duration = fDuration;
        m_pfunFinished = cb;
        Play(true);
        // Reset rewinds to the start, so a count already running begins again from the current
        // value.
        Reset();
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // From 10 to 20 at factor 0.34: 10 + 10 * 0.34 = 13.4, shown as 13.
        Show(Mathf.RoundToInt(from + (to - from) * factor));
        if (isFinished && m_pfunFinished != null)
        {
            // Cleared before the call, so a callback that starts another StepTo keeps its new
            // callback.
            Callback cb = m_pfunFinished;
            m_pfunFinished = null;
            cb();
        }
    }

    private void Show(int n32Value)
    {
        m_n32Current = n32Value;
        Label.text = n32Value.ToString();
        Label.color = n32Value < m_n32Max ? Color.red : Color.white;
    }
}
