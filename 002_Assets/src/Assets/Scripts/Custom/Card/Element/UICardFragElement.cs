/*
 * Shows one card in a list, optionally marked as a fragment, and lets the player toggle it as
 * equipped. setCard fills the labels, quality icon, race sprite and texture from the card database
 * entry and clears the selection. OnClick asks the m_OnGUIClickCardEquip callback whether the
 * toggle is allowed before it flips m_bIsSelect and notifies ancestors through SendMessageUpwards.
 * OnGUIUpCardEquip and OnGUIDownCardEquip let other objects set the selection mark for a matching
 * ID, and every path that changes m_bIsSelect also updates the m_uisprIsSelect sprite.
 */
using UnityEngine;

public class UICardFragElement : MonoBehaviour
{
    /// <summary>
    /// Receives the card ID and the requested state (true to equip); returning true lets the
    /// element apply the toggle.
    /// </summary>
    public delegate bool OnGUIClickCardEquip(string id, bool isEquip);
    public delegate void OnGUISeeDetails(bool bShow);

    Vector2 m_vecCenterPos = Vector2.zero;
    Vector2 m_vecCenterSize = Vector2.zero; 

    public UITexture m_uitexCardTex;
	public UILabel m_labelAttack;
    public UILabel m_labelCost;
    public UILabel m_labelHP;
    public UILabel m_labelLevel;
    public UILabel m_labName;
    public CardQualityManager m_CardQualityManager;
    public UISprite m_uisprIsSelect;
    public UISprite m_usRace;
    string m_n32ID;
    int m_n32Index;
    bool m_bIsSelect;
    Bounds m_bounds;
    Vector3 m_vecBaseScale = new Vector3(0.5f, 0.5f, 1);

    public OnGUIClickCardEquip m_OnGUIClickCardEquip = null;
    public OnGUISeeDetails m_OnGUISeeDetails = null;

    public CardLoop.CardLoopIWrapper m_CardLoopIWrapper = null;

    public GameObject m_objFrag;

    public void setCard(string id, int level)
    {
        setCard(id, level, false);
    }

    /// <summary>
    /// A missing database entry still stores id but shows zeroed text and no texture, then returns
    /// before the fragment marker, race sprite or wrapper are touched. level indexes AttackArray
    /// and HpArray directly, so it must be within their bounds; for example, level 3 shows
    /// AttackArray[3] and HpArray[3].
    /// </summary>
    public void setCard(string id, int level, bool isFrag)
    {
        CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(id);
        m_n32ID = id;
        if (cardInfo == null)
        {
            m_labName.text = string.Empty;
            m_labelLevel.text = "0";
            m_labelAttack.text = "0";
            m_labelHP.text = "0";
            m_labelCost.text = "0";
            this.m_CardQualityManager.setCardQuality(0, CardQualityManager.IconSize.Middle);
            this.m_uisprIsSelect.gameObject.SetActive(false);
            m_bIsSelect = false;
            m_uitexCardTex.mainTexture = null;
            return;
        }

        m_usRace.spriteName = CardDataBase.GetCardRace(cardInfo.Race, false);
        m_labName.text = cardInfo.CardName;
        m_labName.color = cardInfo.StarColor;
        m_labelLevel.text = level.ToString();
        m_labelAttack.text = cardInfo.AttackArray[level].ToString();
        m_labelHP.text = cardInfo.HpArray[level].ToString();
        m_labelCost.text = cardInfo.Cost.ToString();
        this.m_CardQualityManager.setCardQuality(cardInfo.Star, CardQualityManager.IconSize.Middle);
        this.m_uisprIsSelect.gameObject.SetActive(false);
        m_bIsSelect = false;

        if (isFrag)
        {
            m_objFrag.SetActive(true);
        }
        else
        {
            m_objFrag.SetActive(false);
        }

        // Reads transform.parent, so the element must already be parented when this runs; the
        // wrapper is replaced only when that parent has a CardLoop.
        CardLoop i_CardLoop = transform.parent.GetComponent<CardLoop>();
        if (i_CardLoop != null)
        {
            m_CardLoopIWrapper = i_CardLoop.m_CardLoopIWrapper;
        }

        ResourceSystem.Load(Common.GetCardImgPath(cardInfo.CardId), delegate(Object asset)
        {
            m_uitexCardTex.mainTexture = asset as Texture;
        });
    }

    void OnClick()
    {
        if (m_OnGUISeeDetails != null)
        {
            m_OnGUISeeDetails(false);
        }
        // The callback gets the opposite of the current state. If it refuses or is unset, the
        // selection stays as it is and no OnEquipElement message goes out, but OnClickCard is
        // still sent below.
        if (m_OnGUIClickCardEquip != null && m_OnGUIClickCardEquip(ID, !m_bIsSelect))
        {
            m_bIsSelect = !m_bIsSelect;
            this.m_uisprIsSelect.gameObject.SetActive(m_bIsSelect);

            CardLoop.EquipStruct i_Struct = new CardLoop.EquipStruct();
            i_Struct.id = this.m_n32ID;
            i_Struct.equip = this.m_bIsSelect;

            // Sent without DontRequireReceiver, unlike OnClickCard, so Unity reports an error if
            // no ancestor handles it.
            SendMessageUpwards("OnEquipElement", i_Struct);
        }

        SendMessageUpwards("OnClickCard", this.transform, SendMessageOptions.DontRequireReceiver);
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (m_OnGUISeeDetails != null)
            {
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (m_OnGUISeeDetails != null)
        {
            m_OnGUISeeDetails(false);
        }
    }

    /// <summary>
    /// Compares against the stored ID, so elements showing other cards ignore the same message.
    /// </summary>
    void OnGUIUpCardEquip(string id)
    {
        if (id.Equals(this.m_n32ID))
        {
            this.m_bIsSelect = true;
            this.m_uisprIsSelect.gameObject.SetActive(m_bIsSelect);
        }
    }

    void OnGUIDownCardEquip(string id)
    {
        if (id.Equals(this.m_n32ID))
        {
            this.m_bIsSelect = false;
            this.m_uisprIsSelect.gameObject.SetActive(m_bIsSelect);
        }
    }

    public string ID
    {
        get { return m_n32ID; }
    }
}
