/*
 * Shows one read-only card slot, which is locked, unlocked and empty, or holding a card. setCardID
 * looks up the card in CardDataBase and shows its name, colour, race, quality, level, and the
 * attack and HP for that level, with the art loaded asynchronously. Clicking a filled slot opens
 * the card details at the stored level. m_bIsLock separates locked slots from unlocked ones, and
 * m_bEquip marks a slot that holds a card.
 */
using UnityEngine;

public class CardElementReadOnly : MonoBehaviour
{
    public                  GameObject       m_objCardLock;
    public                  GameObject       m_objCardUnLock;
    public                  UITexture        m_uitexCardTex;
    public                  UILabel          m_labelNextLevel;
    public                  CardQualityManager m_cardQualityManger;
	public					UILabel			 m_labelName;
	public					UILabel			 m_labelAttack;
	public					UILabel			 m_labelHP;
	public					UILabel			 m_labelLevel;
    public                  UISprite         m_usRace;

    private     string             m_n32UserCardId;
    private     string             m_n32Cardid;
    private     string             m_strCardidLevel;
    /// <summary>
    /// Slot index given by the owning group; it is -1 until set.
    /// </summary>
    private     int                m_n32Pos = -1;
    private     bool               m_bEquip;
    private     bool               m_bIsLock = true;

    /// <summary>
    /// Stores the lock flag but, for either value, shows the locked visual and clears the card
    /// state.
    /// </summary>
    public void setLock(bool bLock)
    {
        m_bIsLock = bLock;
        m_objCardLock.SetActive(true);
        m_objCardUnLock.SetActive(false);
        m_labelNextLevel.gameObject.SetActive(false);
        m_bEquip = false;
        m_n32UserCardId = null;
        m_n32Cardid = null;
    }

    public void SetNextLevel(int level)
    {
        m_labelNextLevel.gameObject.SetActive(true);
        m_labelNextLevel.text = "Lv." + level.ToString();
    }

    public void setCardID(string cardid, string level )
    {
        // Calling this on a locked slot unlocks it first, so the slot can take a card.
        if (m_bIsLock)
        {
            setLock(false);
        }

        // An empty id leaves the slot unlocked but empty, with the locked visual shown and the
        // race icon hidden.
        if (string.IsNullOrEmpty(cardid))
        {
            m_objCardLock.SetActive(true);
            m_objCardUnLock.SetActive(false);
            m_labelNextLevel.gameObject.SetActive(false);
            m_bEquip = false;
            m_n32Cardid             = null;
            m_usRace.gameObject.SetActive(false);
            return;
        }
        m_strCardidLevel        = level;
        m_objCardLock.SetActive(false);
        m_objCardUnLock.SetActive(true);
        m_bEquip                = true;
        m_n32Cardid             = cardid;

		CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(cardid);
        m_usRace.spriteName     = CardDataBase.GetCardRace(card.Race, false);
		m_labelName.text        = card.CardName;
        m_labelName.color       = card.StarColor;
		m_labelLevel.text       = level;
		// The level string is parsed and used as an index into the per-level arrays, e.g. "3"
		// reads AttackArray[3] and HpArray[3]. It must be numeric and within the array length.
		m_labelAttack.text      = card.AttackArray[int.Parse(level)].ToString();
		m_labelHP.text          = card.HpArray[int.Parse(level)].ToString();
        m_cardQualityManger.setCardQuality(card.Star, CardQualityManager.IconSize.Null);
        ResourceSystem.Load(Common.GetCardImgPath (card.CardId),
                            delegate(Object asset)
                            {
                                m_uitexCardTex.mainTexture = asset as Texture;
                            });
    }

    void OnClick()
    {
        // Clicking an empty slot does nothing.
        if (string.IsNullOrEmpty(m_n32Cardid))
        {
            return;
        }
        CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID(m_n32Cardid);

        // Opens the details with the stored level and that level's entry from ExpArray.
        IxleniaCardDetails.CreateBaseCardID(m_n32Cardid, int.Parse(m_strCardidLevel), card.ExpArray[int.Parse(m_strCardidLevel)], null,null,null,true);
    }

    public string CardID
    {
        get
        {
            return m_n32UserCardId;
        }
    }

    public int Pos
    {
        get
        {
            return m_n32Pos;
        }
        set
        {
            m_n32Pos = value;
        }
    }

    public bool IsEquip
    {
        get
        {
            return m_bEquip;
        }
    }

    public bool IsLock
    {
        get
        {
            return m_bIsLock;
        }
    }
}
