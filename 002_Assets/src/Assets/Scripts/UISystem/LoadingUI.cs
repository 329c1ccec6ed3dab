using UnityEngine;

public class LoadingUI : MonoBehaviour
{
    private const float FADE_IN_TIME = 0.2f;
    private const float NET_SHOW_DELAY = 0.5f;

    private UIPanel m_pobjPanel = null;
    private bool m_bNetLoading = false;
    private bool m_bFadingIn = false;
    private float m_fElapsed = 0f;

    // A network wait shows the panel only after a short delay; a layer change fades it in at once.
    public bool NetLoading
    {
        set
        {
            m_bNetLoading = value;
            m_bFadingIn = true;
            m_fElapsed = 0f;
            Panel.alpha = 0f;
        }
    }

    // Still unseen: it can go without fading out.
    public bool IsCreation
    {
        get { return Panel.alpha <= 0f; }
    }

    private UIPanel Panel
    {
        get
        {
            if (m_pobjPanel == null)
            {
                m_pobjPanel = GetComponent<UIPanel>();
            }
            return m_pobjPanel;
        }
    }

    // The network wait turns into a layer change: fade in now; returns the time the fade still needs.
    public float OnShortLoadOver()
    {
        m_bNetLoading = false;
        return (1f - Panel.alpha) * FADE_IN_TIME;
    }

    void Update()
    {
        if (!m_bFadingIn)
        {
            return;
        }

        m_fElapsed += Time.deltaTime;
        if (m_bNetLoading && m_fElapsed < NET_SHOW_DELAY)
        {
            return;
        }

        Panel.alpha = Mathf.Min(1f, Panel.alpha + Time.deltaTime / FADE_IN_TIME);
        m_bFadingIn = Panel.alpha < 1f;
    }
}
