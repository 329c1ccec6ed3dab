// Stand-in for UIDraggablePanel (NGUI 2.x): scrolls the content of a clipped panel.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    private UIScrollBar m_pobjHorizontalScrollBar;
    private UIScrollBar m_pobjVerticalScrollBar;
    private Vector3 m_vec3StartPosition;
    private bool m_bStartKnown;
    public Vector3 currentMomentum;
    public OnDragFinished onDragFinished;

    public UIScrollBar horizontalScrollBar
    {
        get { return m_pobjHorizontalScrollBar; }
        set { m_pobjHorizontalScrollBar = value; }
    }

    public UIScrollBar verticalScrollBar
    {
        get { return m_pobjVerticalScrollBar; }
        set { m_pobjVerticalScrollBar = value; }
    }

    void Awake()
    {
        RememberStart();
    }

    private void RememberStart()
    {
        if (!m_bStartKnown)
        {
            m_bStartKnown = true;
            m_vec3StartPosition = transform.localPosition;
        }
    }

    public void MoveRelative(Vector3 relative)
    {
        RememberStart();
        GetComponent<UIPanel>().Scroll(relative);
    }

    // Scrolls back to where the panel started.
    public void ResetPosition()
    {
        // NGUI's ResetPosition sets the drag amount to relativePositionOnReset (top-left by
        // default); this stub returns to the position the panel had when first seen.
        RememberStart();
        currentMomentum = Vector3.zero;
        MoveRelative(m_vec3StartPosition - transform.localPosition);
    }

    // Scrolls the content back inside the clipped area (or the area back inside the content, if it is the larger).
    public bool RestrictWithinBounds(bool instant)
    {
        UIPanel panel = GetComponent<UIPanel>();
        Vector4 clip = panel.clipRange;
        if (clip.z <= 0f || clip.w <= 0f)
        {
            return false;
        }
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
        Vector3 offset = new Vector3(
            Constrain(bounds.min.x, bounds.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f),
            Constrain(bounds.min.y, bounds.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f),
            0f);
        if (offset.magnitude <= 0.001f)
        {
            return false;
        }
        if (instant)
        {
            MoveRelative(offset);
        }
        else
        {
            SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
        }
        currentMomentum = Vector3.zero;
        return true;
    }

    private static float Constrain(float contentMin, float contentMax, float areaMin, float areaMax)
    {
        bool bFits = contentMax - contentMin <= areaMax - areaMin;
        if (bFits ? contentMin < areaMin : contentMin > areaMin)
        {
            return areaMin - contentMin;
        }
        if (bFits ? contentMax > areaMax : contentMax < areaMax)
        {
            return areaMax - contentMax;
        }
        return 0f;
    }
}
