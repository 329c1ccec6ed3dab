// Stand-in for UISprite (NGUI 2.x): a sprite of an atlas by name; a sprite with no atlas set shows the blank one.
using UnityEngine;

public class UISprite : UIWidget
{
    private UIAtlas m_pobjAtlas;
    [SerializeField] private string m_strSpriteName = "";
    [SerializeField] private float m_fFillAmount = 1f;

    public UIAtlas atlas
    {
        get
        {
            if (m_pobjAtlas == null)
            {
                m_pobjAtlas = UIAtlas.blank;
            }
            return m_pobjAtlas;
        }
        set { m_pobjAtlas = value; }
    }

    public string spriteName
    {
        get { return m_strSpriteName; }
        set { m_strSpriteName = value ?? string.Empty; }
    }

    public float fillAmount
    {
        get { return m_fFillAmount; }
        set { m_fFillAmount = Mathf.Clamp01(value); }
    }
}
