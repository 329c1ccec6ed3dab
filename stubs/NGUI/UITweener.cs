// Stand-in for UITweener (NGUI 2.x): the base of the tweens. Enabled, it runs over frames from its factor 0 to 1
// (or back), applying OnUpdate each frame; a one-shot tween then stops and calls onFinished and callWhenFinished.
using AnimationOrTween;
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public delegate void OnFinished(UITweener tween);

    private GameObject m_pobjEventReceiver;
    [SerializeField] private float m_fFactor;
    [SerializeField] private float m_fDirection = 1f;
    private bool m_bDelayStarted;
    private float m_fDelayLeft;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public string callWhenFinished;
    public OnFinished onFinished;

    public GameObject eventReceiver
    {
        get { return m_pobjEventReceiver; }
        set { m_pobjEventReceiver = value; }
    }

    public float tweenFactor
    {
        get { return m_fFactor; }
        set { m_fFactor = Mathf.Clamp01(value); }
    }

    public Direction direction
    {
        get { return m_fDirection < 0f ? Direction.Reverse : Direction.Forward; }
    }

    void Update()
    {
        // Always steps on scaled Time.deltaTime. NGUI's tweens step on real time by default: their
        // ignoreTimeScale is true there, and this stub has no such field. So a time scale of zero
        // stops a tween here but not in NGUI.
        float fDelta = Time.deltaTime;
        if (!m_bDelayStarted)
        {
            m_bDelayStarted = true;
            m_fDelayLeft = delay;
        }
        if (m_fDelayLeft > 0f)
        {
            m_fDelayLeft -= fDelta;
            if (m_fDelayLeft > 0f)
            {
                return;
            }
            fDelta = -m_fDelayLeft;
        }

        m_fFactor += (duration > 0f ? fDelta / duration : 1f) * m_fDirection;
        if (style == Style.Loop)
        {
            m_fFactor -= (float)System.Math.Floor(m_fFactor);
        }
        else if (style == Style.PingPong && (m_fFactor > 1f || m_fFactor < 0f))
        {
            m_fFactor = m_fFactor > 1f ? 2f - m_fFactor : -m_fFactor;
            m_fDirection = -m_fDirection;
        }

        if (style != Style.Once || (m_fFactor >= 0f && m_fFactor <= 1f))
        {
            Sample(m_fFactor, false);
            return;
        }
        m_fFactor = Mathf.Clamp01(m_fFactor);
        float fEnd = m_fFactor;
        float fDirection = m_fDirection;
        Sample(m_fFactor, true);
        if (onFinished != null)
        {
            onFinished(this);
        }
        if (m_pobjEventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
        {
            m_pobjEventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
        // Stops unless a callback set it going again.
        if (m_fFactor == fEnd && m_fDirection == fDirection)
        {
            enabled = false;
        }
    }

    public void Sample(float factor, bool isFinished)
    {
        float f = Mathf.Clamp01(factor);
        // The curves here are polynomial (EaseIn f², EaseOut 1 − (1 − f)², EaseInOut 3f² − 2f³),
        // while NGUI's are sine-based, so midway values differ: at f = 0.5 EaseIn gives 0.25 here
        // against about 0.29 in NGUI.
        if (method == Method.EaseIn)
        {
            f = f * f;
        }
        else if (method == Method.EaseOut)
        {
            f = 1f - (1f - f) * (1f - f);
        }
        else if (method == Method.EaseInOut)
        {
            f = f * f * (3f - 2f * f);
        }
        OnUpdate(f, isFinished);
    }

    protected virtual void OnUpdate(float factor, bool isFinished)
    {
    }

    public void Play(bool forward)
    {
        m_fDirection = forward ? 1f : -1f;
        enabled = true;
    }

    // Back to the start of the current direction, waiting out the delay again.
    public void Reset()
    {
        m_bDelayStarted = false;
        m_fFactor = m_fDirection < 0f ? 1f : 0f;
        Sample(m_fFactor, false);
    }

    public void Toggle()
    {
        m_fDirection = m_fFactor > 0f ? -m_fDirection : 1f;
        enabled = true;
    }

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.m_bDelayStarted = false;
        comp.m_fFactor = 0f;
        comp.m_fDirection = 1f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.onFinished = null;
        comp.enabled = true;
        return comp;
    }
}
