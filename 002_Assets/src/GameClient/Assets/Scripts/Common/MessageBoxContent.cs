/*
 * Fills the content area of a message box. Init stores the parent box and, for English, resizes
 * every StringIDLabel beneath it. Each Set method writes one label, one icon or the star count.
 * Slider_MsgBox.Init broadcasts Init with itself, and that call reaches this Init when the
 * component sits under its content. The texture icon and the sprite icon exclude each other:
 * setting one hides the other.
 */
using UnityEngine;

public class MessageBoxContent : MonoBehaviour
{
    public UITexture            m_pobjTextureIcon = null;
    public UISprite             m_pobjSpriteIcon = null;
    public StringIDLabel        m_pobjLabelTitle = null;
    public StringIDLabel        m_pobjLabelDiscp = null;
    public UILabel              m_pobjLabelCoins = null;
    public UILabel              m_pobjLabelExp = null;
    public UILabel              m_pobjLabelCount = null;
    public UILabel              m_pobjLableBJ = null;
    
    public StarNumManager		m_pobjStars	= null;
	
	public UILabel				m_points = null;
	public StringIDLabel		m_strPointContent=null;

    protected MessageBox        m_pobjParent = null;
    
    public void Init(MessageBox parent)
    {
        m_pobjParent = parent;

        // Only English sets a 32-point font on every StringIDLabel in this object and its
        // children.
        if (Singleton<LanguageSystem>.Instance.CurrentLanguage == "en")
        {
            StringIDLabel[] all_pobjLabel = this.gameObject.transform.GetComponentsInChildren<StringIDLabel>();
            foreach (StringIDLabel pobjLabel in all_pobjLabel)
            {
                pobjLabel.FontSize = new Vector2(32, 32);
            }
        }
    }
	
	public void SetStar(int count)
	{
		m_pobjStars.setStarNum(count);
		m_pobjStars.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Adds the "X " prefix and makes the count label visible, e.g. "5" is shown as "X 5".
	/// </summary>
	public void SetIconCount(string count)
    {
        m_pobjLabelCount.text = "X " + count;
		
		m_pobjLabelCount.gameObject.SetActive(true);
    }

    public void SetTexture(string iconPath)
    {
        // The texture is assigned in the load callback only when the asset is non-null and the
        // texture field is set. The sprite is hidden at once either way.
        ResourceSystem.Load(iconPath,
        delegate(Object asset)
        {
            if (asset != null && m_pobjTextureIcon != null)
            {
                m_pobjTextureIcon.mainTexture = asset as Texture;
            }
        });

        if (m_pobjSpriteIcon != null)
        {
            m_pobjSpriteIcon.gameObject.SetActive(false);
        }
    }

	

    public void SetTitle(string stringID)
    {
        m_pobjLabelTitle.stringID = stringID;
    }
    public void FillTitle(string[] paramList)
    {
        // Formats the title label's current string ID with paramList.
        m_pobjLabelTitle.Format(paramList);
    }

    public void SetDiscp(string name)
    {
        m_pobjLabelDiscp.text = name;
    }

    public void SetSprite(string name)
    {
        m_pobjSpriteIcon.spriteName = name;

        if (m_pobjTextureIcon != null)
        {
            m_pobjTextureIcon.gameObject.SetActive(false);
        }
    }
    
    public void SetCoins(string coins)
    {
        // Coins and exp get "X" with no space, while count and points get "X " with a space.
        m_pobjLabelCoins.text = "X" + coins;
    }

    public void SetExp(string exp)
    {
        m_pobjLabelExp.text = "X" + exp;
    }
	
	public void SetPointTitle(string title)
	{
		m_pobjLabelTitle.stringID = title;
	}
	
	public void SetPoints(string points)
	{
		m_points.text = "X "+points;
	}
	
	public void SetPointContent(string content)
	{
		m_strPointContent.stringID = content;
	}

    public void SetBJ(string BJ)
    {
        m_pobjLableBJ.text = BJ;
    }
}
