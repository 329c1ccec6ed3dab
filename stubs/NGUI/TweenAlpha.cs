// Stand-in for TweenAlpha (NGUI 2.x): tweens the alpha of the object's panel, or else of its (first) widget.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float alpha
    {
        get
        {
            UIPanel panel = Panel();
            UIWidget widget = GetComponentInChildren<UIWidget>();
            return panel != null ? panel.alpha : (widget != null ? widget.alpha : 1f);
        }
        set
        {
            UIPanel panel = Panel();
            UIWidget widget = GetComponentInChildren<UIWidget>();
            if (panel != null)
            {
                panel.alpha = value;
            }
            else if (widget != null)
            {
                widget.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        alpha = from * (1f - factor) + to * factor;
    }

    private UIPanel Panel()
    {
        UIPanel[] panels = GetComponents<UIPanel>();
        return panels.Length > 0 ? panels[0] : null;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
