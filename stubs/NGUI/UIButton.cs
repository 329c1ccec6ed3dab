// Stand-in for UIButton (NGUI 2.x): tints its target widget on hover, and is enabled through its collider.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    private GameObject m_pobjTweenTarget;
    private bool m_bColorRead;
    private Color m_colorDefault = Color.white;

    public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public float duration = 0.2f;

    public GameObject tweenTarget
    {
        get { return m_pobjTweenTarget != null ? m_pobjTweenTarget : gameObject; }
        set { m_pobjTweenTarget = value; }
    }

    // The target's colour when the button is at rest; read off the target widget when first asked.
    public Color defaultColor
    {
        get
        {
            if (!m_bColorRead)
            {
                m_bColorRead = true;
                UIWidget widget = tweenTarget.GetComponentInChildren<UIWidget>();
                if (widget != null)
                {
                    m_colorDefault = widget.color;
                }
            }
            return m_colorDefault;
        }
        set
        {
            m_bColorRead = true;
            m_colorDefault = value;
        }
    }

    public bool isEnabled
    {
        get
        {
            Collider col = collider;
            return col != null && col.enabled;
        }
        set
        {
            Collider col = collider;
            if (col != null && col.enabled != value)
            {
                col.enabled = value;
                UpdateColor(value, false);
            }
        }
    }

    public void UpdateColor(bool isEnabled, bool instant)
    {
        // Non-instant changes take the button's duration here; NGUI's UpdateColor uses a fixed
        // 0.15 seconds.
        TweenColor.Begin(tweenTarget, instant ? 0f : duration, isEnabled ? defaultColor : disabledColor);
    }

    public void OnHover(bool isOver)
    {
        if (enabled && isEnabled)
        {
            TweenColor.Begin(tweenTarget, duration, isOver ? hover : defaultColor);
        }
    }
}
