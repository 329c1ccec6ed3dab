/*
 * Shows one card slot in one of three looks: locked, with a lazily loaded lock prefab that can
 * show the level that unlocks it; empty, with only a background sprite; or filled, with a lazily
 * loaded card prefab set up from the user's card data. Each prefab is created once, on first need,
 * under its holder object, and later requests reuse that child. The lock flag, equip flag and card
 * id are reset together by setLock, SetEmptyCard and setCardID. The owning panel reads IsLock,
 * IsEquipRune, CardID and Pos to choose slots.
 */
using UnityEngine;

public class UICardGroupElement : MonoBehaviour
{
	public GameObject m_objCardLock;
	public GameObject m_objCardUnLock;
	public UISprite m_sprEmptyBk;
	
	private string m_n32ID;
	private bool m_bEquipRune;
	/// <summary>
	/// Stays -1 until the owner assigns the slot's index.
	/// </summary>
	private int m_n32Pos = -1;
	/// <summary>
	/// A new slot counts as locked until SetEmptyCard or setCardID changes it.
	/// </summary>
	private bool m_bIsLock = true;
	
	// Use this for initialization
	public void Init()
	{
		LoadCardElementLock(() => {
			setLock(true);
		});
	}

	/// <summary>
	/// Instantiates the card prefab only if the unlocked holder has no child yet, placing it at z
	/// -1 and half scale. The callback runs inside the load callback or, if the child already
	/// exists, straight away.
	/// </summary>
	void LoadCardElement(Callback cb)
	{
		if (m_objCardUnLock.transform.childCount == 0)
		{
			ResourceSystem.Load("GUI/CardGroup/CardElement", (prefab) =>
				{
					GameObject go = Instantiate(prefab) as GameObject;
					go.transform.parent = m_objCardUnLock.transform;
					go.transform.localPosition = new Vector3(0, 0, -1);
					go.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
					if (cb != null)
					{
						cb();
					} 
				});
		}
		else if (cb != null)
		{
			cb();
		}
	}
	
	/// <summary>
	/// Does the same for the lock prefab, placed at zero offset and unit scale.
	/// </summary>
	void LoadCardElementLock(Callback cb)
	{
		if (m_objCardLock.transform.childCount == 0)
		{
			ResourceSystem.Load("GUI/CardGroup/CardElementLock", (prefab) => {
					GameObject go = Instantiate(prefab) as GameObject;
					go.transform.parent = m_objCardLock.transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
					if (cb != null)
					{
						cb();	
					}
				});
		}
		else if (cb != null)
		{
			cb();	
		}
	}

	/// <summary>
	/// Whatever bLock is, this shows the lock holder, hides its level label and the empty
	/// background, and clears the card. bLock only sets the flag.
	/// </summary>
	public void setLock(bool bLock)
	{
		m_bIsLock = bLock;
		m_objCardLock.SetActive(true);
		m_objCardUnLock.SetActive(false);
		
		LoadCardElementLock(() =>{
			UICardElementLock uicel = m_objCardLock.GetComponentInChildren<UICardElementLock>();
			uicel.m_labelLevel.gameObject.SetActive(false);
		});

		m_sprEmptyBk.gameObject.SetActive(false);

		m_bEquipRune = false;
        m_n32ID = null;
	}
	
	public void SetEmptyCard()
	{
		m_bIsLock = false;
		m_bEquipRune = false;
        m_n32ID = null;
		
		m_objCardLock.SetActive(false);
		m_objCardUnLock.SetActive(false);
		
		m_sprEmptyBk.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Changes only the lock prefab's label. For example, level 12 shows "Lv.12". The flags stay as
	/// they are.
	/// </summary>
	public void SetNextLevel(int level)
	{
		LoadCardElementLock(() =>{
			UICardElementLock uicel = m_objCardLock.GetComponentInChildren<UICardElementLock>();
			uicel.m_labelLevel.gameObject.SetActive(true);
			uicel.m_labelLevel.text = "Lv." + level.ToString();
		});
	}
    
	/// <summary>
	/// A locked slot is first put through setLock(false). A null or empty id then shows the lock
	/// holder with no level label. Any other id shows the card holder and records the id.
	/// </summary>
	public void setCardID(string id)
	{
	    if (m_bIsLock)
	    {
	        setLock(false);
	    }

		if (string.IsNullOrEmpty(id))
		{
			m_objCardLock.SetActive(true);
			m_objCardUnLock.SetActive(false);
			
			LoadCardElementLock(() =>{
				UICardElementLock uicel = m_objCardLock.GetComponentInChildren<UICardElementLock>();
				uicel.m_labelLevel.gameObject.SetActive(false);
			});

			m_bEquipRune = false;
            m_n32ID = null;
		}
		else
		{
			m_objCardLock.SetActive(false);
			m_objCardUnLock.SetActive(true);
			m_bEquipRune = true;
            m_n32ID = id;
			
			m_sprEmptyBk.gameObject.SetActive(false);

            // If no card info is found, the slot stays marked as equipped with that id, but the
            // card prefab is not filled.
            UserCardInfo usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(m_n32ID.ToString());
            if (usercardInfo == null)
                return;
            
			LoadCardElement(() => {
				// Child 0 of the unlocked holder is the prefab created by LoadCardElement.
				UICardElement uicel = m_objCardUnLock.transform.GetChild(0).GetComponentInChildren<UICardElement>();
				uicel.setCard(usercardInfo.UserCardId, usercardInfo.Level, false);
			});
		}
	}	
	
    /// <summary>
    /// Only a slot that holds a card opens the details dialog. Button id 0 sends OnGUIShowGroupSet
    /// to ancestor objects, and other buttons do nothing here.
    /// </summary>
    void OnClick()
    {
		if (!string.IsNullOrEmpty(m_n32ID))
		{
			IxleniaCardDetails.CreateCardID(m_n32ID,
                "round_peizhikapai", "round_queding",
                delegate(string id, int btnid)
				{
                    if (0 == btnid)
                    {
                        // 卸载卡片
                        SendMessageUpwards("OnGUIShowGroupSet");
                    }
				});
		}
    }
	
	public string CardID
	{
		get {return m_n32ID;}
	}
	
	public int Pos
	{
		get {return m_n32Pos;}
		set {m_n32Pos = value;}
	}
	
	public bool IsEquipRune
	{
		get {return m_bEquipRune;}
	}
	
	public bool IsLock
	{
		get {return m_bIsLock;}
	}
}
