/*
 * Drives one card slot on a card-group screen. It shows a locked or open head and, for an equipped
 * card, its head texture, star quality, wait value and cost, which the parent reads through
 * CardCost. setCardID fills or empties the slot, and setLock resets it. Touch handling mirrors the
 * rune slot: holding for PressTimeValue seconds spawns a draggable copy from a prefab, and a short
 * press opens the card details dialog. Releasing a drag either tweens the copy back when it lands
 * near the slot, or destroys it and sends OnGUIUnEquipCard up the hierarchy.
 */
using System;
using UnityEngine;

public class UICardPlaceElement : MonoBehaviour
{
    public GameObject m_objCardHead;
    public GameObject m_objCardHeadMsg;
    public GameObject m_objLockHead;
    public GameObject m_objLockHeadWord;
    public UITexture m_uitexCardTex;
    public GameObject m_usRacePanel;
    public UILabel m_labelNextLevel;
    public UILabel m_labelTimeWait;
    public CardQualityManager m_CardQualityManager;
    /// <summary>
    /// Card id string of the equipped card; null when the slot is empty.
    /// </summary>
    private string m_n32ID;
    private int m_n32Pos = -1;
    /// <summary>
    /// Cost of the equipped card, summed by the parent; 0 when the slot is empty or the card cannot
    /// be resolved.
    /// </summary>
    private int m_n32Cost;
    private bool m_bIsLock = true;
    private bool m_bEquipCard;
    public float PressTimeValue = 0.1f;
    public float MovingTimeValue = 0.1f;
    private float m_fPressTime;
    private bool m_bPress;
    private bool m_bDrag;
    private GameObject m_pobjDragCard;

    public string CardID
    {
        get
        {
            return this.m_n32ID;
        }
    }

    public int CardCost
    {
        get
        {
            return this.m_n32Cost;
        }
    }

    public int Pos
    {
        get
        {
            return this.m_n32Pos;
        }
        set
        {
            this.m_n32Pos = value;
        }
    }

    public bool IsEquipCard
    {
        get
        {
            return this.m_bEquipCard;
        }
    }

    public bool IsLock
    {
        get
        {
            return this.m_bIsLock;
        }
    }

    private void OnAwake()
    {
        this.m_fPressTime = this.PressTimeValue;
        this.m_bPress = false;
        this.m_bDrag = false;
    }

    /// <summary>
    /// Always stores the lock flag. Only when clean is true does it also switch the lock and head
    /// objects and clear the id, cost and equipped flag; with clean false, the current card and its
    /// visuals stay as they were.
    /// </summary>
    public void setLock(bool bLock, bool clean)
    {
        this.m_bIsLock = bLock;
        if (!clean)
            return;
        this.m_objLockHead.SetActive(this.m_bIsLock);
        this.m_objLockHeadWord.SetActive(this.m_bIsLock);
        if (!this.m_bIsLock)
        {
            this.m_objCardHead.SetActive(true);
            this.m_objCardHeadMsg.SetActive(false);
        }
        else
            this.m_objCardHead.SetActive(false);
        // The next-level label and the quality stars are hidden in both states.
        this.m_labelNextLevel.gameObject.SetActive(false);
        this.m_CardQualityManager.gameObject.SetActive(false);
        this.m_bEquipCard = false;
        this.m_n32ID = null;
        this.m_n32Cost = 0;
    }

    public void SetNextLevel(int level)
    {
    }

    /// <summary>
    /// Fills the slot from a card id, or empties it when the id is null or empty. The collider is
    /// turned off first and re-enabled only for a non-empty id when at least one card store exists.
    /// </summary>
    public void setCardID(string id)
    {
        if (this.m_bIsLock)
            this.setLock(false, true);
        this.gameObject.GetComponent<BoxCollider>().enabled = false;
        if (string.IsNullOrEmpty(id))
        {
            this.m_objCardHead.SetActive(true);
            this.m_objCardHeadMsg.SetActive(false);
            this.m_CardQualityManager.gameObject.SetActive(false);
            this.m_bEquipCard = false;
            this.m_n32ID = null;
            this.m_n32Cost = 0;
        }
        else
        {
            // With neither store loaded, the method returns here, leaving the previous id, cost
            // and display unchanged and the collider off.
            if (UserData.Instance.CardGroup == null && UserData.Instance.Cards == null)
                return;
            this.gameObject.GetComponent<BoxCollider>().enabled = true;
            this.m_objCardHead.SetActive(true);
            this.m_objCardHeadMsg.SetActive(true);
            this.m_bEquipCard = true;
            this.m_n32ID = id;
            UserCardInfo usercardInfo = null;
            // CardGroup is searched first, then Cards.
            if (UserData.Instance.CardGroup != null)
                usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(this.m_n32ID.ToString());
            if (usercardInfo == null && UserData.Instance.Cards != null)
                usercardInfo = UserData.Instance.Cards.GetUserCardInfo(this.m_n32ID.ToString());
            // Id unknown to both stores: the slot still counts as equipped with this id, but shows
            // no texture, no stars and a wait of "0", and contributes cost 0.
            if (usercardInfo == null)
            {
                DebugLog.LogError("usercardInfo == null---: " + this.m_n32ID.ToString());
                this.m_n32Cost = 0;
                this.m_CardQualityManager.gameObject.SetActive(false);
                this.m_labelTimeWait.text = "0";
                this.m_uitexCardTex.mainTexture = null;
                return;
            }
            CardInfo cardForId = Singleton<CardDataBase>.Instance.GetCardForID(usercardInfo.CardId);
            if (cardForId != null)
            {
                // Evolved cards use EvoCost and others use Cost; for example, Cost 5 and EvoCost 7
                // give 7 for an evolved card.
                if (usercardInfo.Evolution)
                    this.m_n32Cost = cardForId.EvoCost;
                else
                    this.m_n32Cost = cardForId.Cost;
                this.m_CardQualityManager.gameObject.SetActive(true);
                this.m_CardQualityManager.setCardQuality(cardForId.Star, CardQualityManager.IconSize.Null);
                this.m_labelTimeWait.text = cardForId.Wait;
                // The texture arrives asynchronously, so the previous head texture stays visible
                // until the load completes.
                ResourceSystem.Load(Common.GetCardHeadPath(cardForId.CardId), asset => this.m_uitexCardTex.mainTexture = asset as Texture);
            }
            else
            {
                // Card data missing: shows the same blank display as an unknown id, plus a
                // warning.
                this.m_n32Cost = 0;
                this.m_CardQualityManager.gameObject.SetActive(false);
                this.m_labelTimeWait.text = "0";
                this.m_uitexCardTex.mainTexture = null;
                UnityEngine.Debug.LogWarning("cardInfo not find : " + usercardInfo.CardId.ToString());
            }
        }
    }

    /// <summary>
    /// A short press opens the card details dialog, where button 0 asks a parent to unequip. After
    /// a drag, the drop position decides between returning the copy and unequipping the card.
    /// </summary>
    private void OnRelease()
    {
        this.m_bPress = false;
        if (!this.m_bDrag)
        {
            if (string.IsNullOrEmpty(this.m_n32ID))
                return;
            UserCardInfo usercardInfo = null;
            // Cards is checked first here, and CardGroup only when Cards is null, the reverse of
            // setCardID.
            if (UserData.Instance.Cards != null)
                usercardInfo = UserData.Instance.Cards.GetUserCardInfo(this.m_n32ID.ToString());
            else if (UserData.Instance.CardGroup != null)
                usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(this.m_n32ID.ToString());
            if (usercardInfo == null)
                return;
            IxleniaCardDetails.CreateCardID(this.m_n32ID, "round_xiexia", "round_queding", (IxleniaCardDetails.OnClickBtn)((id, btnid) =>
            {
                if (btnid != 0)
                    return;
                this.SendMessageUpwards("OnGUIUnEquipCard", this.m_n32ID);
            }));
        }
        else if (this.BeInTheAreaXYCoord())
            this.DragCardBackToHead();
        else
        {
            // Dropped outside the slot: the copy is removed immediately, and OnGUIUnEquipCard
            // carries the card id to a parent.
            this.DestroyDragCard();
            this.SendMessageUpwards("OnGUIUnEquipCard", this.m_n32ID);
        }
    }

    /// <summary>
    /// Restores the head texture and race panel, destroys the copy and clears the reference so the
    /// next drag can create one.
    /// </summary>
    private void DestroyDragCard()
    {
        this.ShowCardHead();
        UnityEngine.Object.Destroy((UnityEngine.Object)this.m_pobjDragCard);
        this.m_pobjDragCard = null;
    }

    /// <summary>
    /// Tweens the copy from its drop position to the slot position, 10 units lower on z, over
    /// MovingTimeValue seconds. The tween then calls DestroyDragCard on this object by name.
    /// </summary>
    private void DragCardBackToHead()
    {
        TweenPosition component = this.m_pobjDragCard.GetComponent<TweenPosition>();
        component.from = this.m_pobjDragCard.transform.localPosition;
        component.to = this.gameObject.transform.localPosition + new Vector3(0.0f, 0.0f, -10f);
        component.eventReceiver = this.gameObject;
        component.duration = this.MovingTimeValue;
        component.callWhenFinished = "DestroyDragCard";
        component.enabled = true;
    }

    /// <summary>
    /// Press handler: clears any earlier drag state and reloads the countdown, so Update never
    /// starts from a stale value.
    /// </summary>
    private void OnPressHead()
    {
        this.m_bPress = true;
        this.m_bDrag = false;
        this.m_fPressTime = this.PressTimeValue;
    }

    /// <summary>
    /// Skips when a copy already exists or no card is equipped; Update keeps calling this every
    /// frame once the hold threshold has passed.
    /// </summary>
    private void CreateDragCard()
    {
        if (!((UnityEngine.Object)this.m_pobjDragCard == (UnityEngine.Object)null) || string.IsNullOrEmpty(this.m_n32ID))
            return;
        UserCardInfo usercardInfo = null;
        if (UserData.Instance.Cards != null)
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(this.m_n32ID.ToString());
        else if (UserData.Instance.CardGroup != null)
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(this.m_n32ID.ToString());
        if (usercardInfo == null)
            return;
        this.HideCardHead();
        // Instantiated asynchronously under the slot's parent so that its local coordinates match
        // the slot's.
        ResourceSystem.Load("GUI/CardGroup/DragCard", layer =>
        {
            this.m_pobjDragCard = UnityEngine.Object.Instantiate(layer) as GameObject;
            this.m_pobjDragCard.transform.parent = this.gameObject.transform.parent;
            this.m_pobjDragCard.transform.localScale = Vector3.one;
            this.m_pobjDragCard.transform.localPosition = new Vector3(0.0f, 0.0f, -500f);
            this.m_pobjDragCard.GetComponent<UIDragCard>().Init(usercardInfo.CardId);
        });
    }

    private void HideCardHead()
    {
        this.m_uitexCardTex.gameObject.SetActive(false);
        this.m_usRacePanel.gameObject.SetActive(false);
    }

    private void ShowCardHead()
    {
        this.m_uitexCardTex.gameObject.SetActive(true);
        this.m_usRacePanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// The drop counts as inside when the offset from the slot on each axis is at most the head
    /// texture's local scale on that axis. For example, scale (80, 80) and offset (30, 90) fail on
    /// y. Expects the copy to exist.
    /// </summary>
    private bool BeInTheAreaXYCoord()
    {
        return (double)Mathf.Abs(this.m_pobjDragCard.transform.localPosition.x - this.transform.localPosition.x) <= (double)this.m_uitexCardTex.transform.localScale.x && (double)Mathf.Abs(this.m_pobjDragCard.transform.localPosition.y - this.transform.localPosition.y) <= (double)this.m_uitexCardTex.transform.localScale.y;
    }

    /// <summary>
    /// Counts the held time down each frame while pressed; once it reaches zero, the press is
    /// treated as a drag until OnRelease clears m_bPress.
    /// </summary>
    private void Update()
    {
        if (!this.m_bPress)
            return;
        this.m_fPressTime -= Time.deltaTime;
        if ((double)this.m_fPressTime > 0.0)
            return;
        this.m_bDrag = true;
        this.CreateDragCard();
    }
}
