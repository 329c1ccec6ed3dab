/*
 * Displays one user card in a card list and tracks whether it is selected. The setCard overloads
 * resolve a card definition, either from the user's card data or passed in directly, then fill the
 * name, level, attack, HP, cost, wait, race and star frame, and load the card image
 * asynchronously. A click asks m_OnGUIClickCardEquip whether to toggle the selection; only on
 * approval does it flip the overlay and send OnEquipElement up the hierarchy. OnGUIUpCardEquip and
 * OnGUIDownCardEquip messages set the selection for the matching id.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
public class UICardElement : MonoBehaviour
{
	public UITexture m_uitexCardTex;
	public UILabel m_labelAttack;
    public UILabel m_labelCost;
    public UILabel m_labelHP;
	public UILabel m_labelLevel;

	public UILabel m_labName;

    public UILabel m_lbTime;

    public UISprite m_uisprIsSelect;

    public UISprite m_usRace;
    public UISprite m_usBlack;
    public CardQualityManager m_CardQualityManager;

	/// <summary>
	/// User card id set by setCard and exposed through ID; the equip messages compare against it.
	/// </summary>
	private string m_n32ID;

    private int m_n32Index;

    private bool m_bIsSelect;

    /// <summary>
    /// Trigger transforms keyed by id, filled and emptied through SetCardTrigger and emptied by
    /// CleanTrigger.
    /// </summary>
    private Dictionary<int, Transform> m_dictTrigger = new Dictionary<int, Transform>();

	private Vector2 m_vecCenterPos = Vector2.zero;
	private Vector2 m_vecCenterSize = Vector2.zero;
	private Vector2 m_vecBaseXY = Vector2.zero;
	public Vector2 m_vecToXY = Vector2.zero;
	public Vector2 m_vecAddXY = new Vector2(10,0);
	/// <summary>
	/// Scale restored when the trigger with id 0 is removed.
	/// </summary>
	private Vector3 m_vecBaseScale = new Vector3(0.5f,0.5f,1);
	public Vector3 m_vcAddScale = new Vector3(0.5f,0.5f,0);
	public Vector3 m_vcToScale = Vector3.one;
	private Bounds m_bounds;

    /// <summary>
    /// Receives the card id and the requested state, the opposite of the current selection;
    /// returning true lets OnClick apply the toggle.
    /// </summary>
    public delegate bool OnGUIClickCardEquip(string id, bool isEquip);
    public OnGUIClickCardEquip m_OnGUIClickCardEquip;

    public delegate void OnGUISeeDetails(bool bShow);
    public OnGUISeeDetails m_OnGUISeeDetails;

    public CardLoop.CardLoopIWrapper m_CardLoopIWrapper;

    public void setCard(string id, int level, bool isSelect)
    {
        setCard(id, level, isSelect, false);
    }

    /// <summary>
    /// Looks in UserData.Cards first and falls back to CardGroup only when Cards is null; if no
    /// user card info is found it logs and returns, leaving the id and display unchanged.
    /// </summary>
    public void setCard(string id, int level, bool isSelect, bool bEvolution)
    {
        UserCardInfo info = null;
        if (UserData.Instance.Cards != null)
        {
            info = UserData.Instance.Cards.GetUserCardInfo(id);
        }
        else if (UserData.Instance.CardGroup != null) {
            info = UserData.Instance.CardGroup.GetUserCardInfo(id);
        }

        if (info == null)
        {
            DebugLog.LogError("usercardInfo == null---: " + id);
            return;
        }

        CardInfo mCardInfo = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);

        m_n32ID = id;

        // A missing definition blanks the name, zeroes every number, hides the texture and applies
        // quality 0, but still records the id and selection.
        if (mCardInfo == null)
        {
            m_labName.text = string.Empty;
            m_labelLevel.text = "0";
            m_labelAttack.text = "0";
            m_labelHP.text = "0";
            m_labelCost.text = "0";
            m_CardQualityManager.setCardQuality(0, CardQualityManager.IconSize.Middle);
            m_uisprIsSelect.gameObject.SetActive(isSelect);
            m_usBlack.gameObject.SetActive(isSelect);
            m_bIsSelect = isSelect;
            m_uitexCardTex.mainTexture = null;
            m_lbTime.text = "0";
            return;
        }
        m_lbTime.text = mCardInfo.Wait.ToString();
        m_labName.text = mCardInfo.CardName;
        m_labName.color = mCardInfo.StarColor;
        m_labelLevel.text = level.ToString();
        // The level is used directly as an index, so level 3 reads element 3 of AttackArray and
        // HpArray.
        m_labelAttack.text = mCardInfo.AttackArray[level].ToString();
        m_labelHP.text = mCardInfo.HpArray[level].ToString();
        m_usRace.spriteName = CardDataBase.GetCardRace(mCardInfo.Race, false);

        // The evolved cost is shown when either the caller asks for it or the stored card is
        // already evolved.
        if(bEvolution || info.Evolution)
        {
            m_labelCost.text = mCardInfo.EvoCost.ToString();
        }
        else
        {
            m_labelCost.text = mCardInfo.Cost.ToString();
        }
        m_CardQualityManager.setCardQuality(mCardInfo.Star, CardQualityManager.IconSize.Middle);
        m_uisprIsSelect.gameObject.SetActive(isSelect);
        m_usBlack.gameObject.SetActive(isSelect);
        m_bIsSelect = isSelect;

        // The wrapper is taken from a CardLoop on the parent transform, if it has one.
        CardLoop cardLoop = transform.parent.GetComponent<CardLoop>();
        if (cardLoop != null)
        {
            m_CardLoopIWrapper = cardLoop.m_CardLoopIWrapper;
        }
        // The image arrives through a callback; the texture is assigned only when both the asset
        // and the texture widget are non-null.
        ResourceSystem.Load(Common.GetCardImgPath(mCardInfo.CardId),delegate(Object asset)
		{
			if(asset != null && m_uitexCardTex != null)
			{
				m_uitexCardTex.mainTexture = asset as Texture;
			}
		});
	}

    /// <summary>
    /// Variant that takes the definition directly, skipping the user data lookup; the cost label
    /// always shows the base Cost.
    /// </summary>
    public void setCard(string userCardid, int level, bool isSelect, CardInfo cardInfo)
    {
        m_n32ID = userCardid;
        if (cardInfo == null)
        {
            m_labName.text = string.Empty;
            m_labelLevel.text = "0";
            m_labelAttack.text = "0";
            m_labelHP.text = "0";
            m_labelCost.text = "0";
            m_CardQualityManager.setCardQuality(0, CardQualityManager.IconSize.Middle);
            m_uisprIsSelect.gameObject.SetActive(isSelect);
            m_usBlack.gameObject.SetActive(isSelect);
            m_bIsSelect = isSelect;
            m_lbTime.text = "0";
            m_uitexCardTex.mainTexture = null;
            return;
        }
        m_lbTime.text = cardInfo.Wait.ToString();
        m_labName.text = cardInfo.CardName;
        m_labName.color = cardInfo.StarColor;
        m_labelLevel.text = level.ToString();
        m_labelAttack.text = cardInfo.AttackArray[level].ToString();
        m_labelHP.text = cardInfo.HpArray[level].ToString();
        m_labelCost.text = cardInfo.Cost.ToString();
        m_CardQualityManager.setCardQuality(cardInfo.Star, CardQualityManager.IconSize.Middle);
        m_uisprIsSelect.gameObject.SetActive(isSelect);
        m_usBlack.gameObject.SetActive(isSelect);
        m_bIsSelect = isSelect;

        m_usRace.spriteName = CardDataBase.GetCardRace(cardInfo.Race, false);

        CardLoop cardLoop = transform.parent.GetComponent<CardLoop>();
        if (cardLoop != null)
        {
            m_CardLoopIWrapper = cardLoop.m_CardLoopIWrapper;
        }
        ResourceSystem.Load(Common.GetCardImgPath(cardInfo.CardId), delegate(Object asset)
        {
			m_uitexCardTex.mainTexture = asset as Texture;
        });
    }

    public void CleanTrigger()
    {
        m_dictTrigger.Clear();
    }

    /// <summary>
    /// A null transform removes the entry for id, and removing id 0 also resets localScale to
    /// m_vecBaseScale; a non-null transform adds or replaces the entry.
    /// </summary>
    public void SetCardTrigger(Transform cardtrigger,bool chgPos,int id)
    {
        if (cardtrigger == null)
        {
            if (m_dictTrigger.ContainsKey(id))
            {
                if (id == 0)
                {
                    transform.localScale = m_vecBaseScale;
                }
                m_dictTrigger.Remove(id);
            }
        }
        else
        {
            m_dictTrigger[id] = cardtrigger;
        }
    }

    /// <summary>
    /// Details are hidden first. The selection flips only when the callback exists and returns
    /// true. OnEquipElement requires a receiver up the hierarchy, while OnClickCard is sent on
    /// every click, approved or not.
    /// </summary>
    void OnClick()
    {
        if (m_OnGUISeeDetails != null) m_OnGUISeeDetails(false);
        if (m_OnGUIClickCardEquip != null && m_OnGUIClickCardEquip(ID, !m_bIsSelect))
        {
            m_bIsSelect = !m_bIsSelect;
            m_uisprIsSelect.gameObject.SetActive(m_bIsSelect);
            m_usBlack.gameObject.SetActive(m_bIsSelect);

            CardLoop.EquipStruct es = new CardLoop.EquipStruct();
            es.id = m_n32ID;
            es.equip = m_bIsSelect;

            SendMessageUpwards("OnEquipElement", es, SendMessageOptions.RequireReceiver);
        }
        SendMessageUpwards("OnClickCard", transform, SendMessageOptions.DontRequireReceiver);
    }
    void OnPress(bool pressed)
    {
    }
    /// <summary>
    /// Dragging the card also hides the details view.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (m_OnGUISeeDetails != null) m_OnGUISeeDetails(false);
    }

    public string ID
    {
        get { return m_n32ID; }
    }

    /// <summary>
    /// Forces the selected state on when the broadcast id matches this card; OnGUIDownCardEquip
    /// below forces it off the same way.
    /// </summary>
    void OnGUIUpCardEquip(string id)
    {
        if (id.Equals(m_n32ID))
        {
            m_bIsSelect = true;
            m_uisprIsSelect.gameObject.SetActive(m_bIsSelect);
            m_usBlack.gameObject.SetActive(m_bIsSelect);
        }
    }

    void OnGUIDownCardEquip(string id)
    {
        if (id.Equals(m_n32ID))
        {
            m_bIsSelect = false;
            m_uisprIsSelect.gameObject.SetActive(m_bIsSelect);
            m_usBlack.gameObject.SetActive(m_bIsSelect);
        }
    }
}
