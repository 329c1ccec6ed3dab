/*
 * Runs a horizontally scrolling, recycled carousel of card or rune elements inside an NGUI
 * UIDraggablePanel. Callers fill the entry list with Init and addCardElement, then call Recenter,
 * which creates at most m_n32loopNum pooled objects. Each frame Update moves pooled objects from
 * one end to the other as the panel scrolls and rebinds them to new entries. ScaleElement then
 * enlarges and lifts the elements near the middle marker and records the centered one. When drag
 * momentum fades, the panel springs to the nearest slot or to a clicked element, and the nested
 * wrapper lets the guide system pause dragging and jump to a given card or rune.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardLoop : MonoBehaviour
{
    /// <summary>
    /// Data for one entry; index equals its key in m_dictCardElementList, assigned in insertion
    /// order from 0.
    /// </summary>
    private class CardElementStruct
    {
        public GameObject obj;
        public int index;
        public string id;
        public int level;
        public bool isSelect;

    }
    /// <summary>
    /// Pairs a pooled element's transform with the entry index it currently shows and that index's
    /// resting local position (index times the cell pitch).
    /// </summary>
    private class TranPostion
    {
        public Transform tran;
        public Vector3 pos;
        public int index;
        public TranPostion(Transform t, Vector3 p, int i)
        {
            tran = t;
            pos = p;
            index = i;
        }
    }

    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement;
    public int maxPerLine;

    /// <summary>
    /// Equip callback; its bool result is handed back to the element that was clicked.
    /// </summary>
    public delegate bool OnGUIClickEquip(string id, bool isEquip);
    private OnGUIClickEquip m_OnGUIClickEquip;
    public delegate void OnGUISeeDetails(bool bShow);
    private OnGUISeeDetails m_OnGUISeeDetails;

    /// <summary>
    /// All entries keyed 0..m_n32CardNum-1; it can hold far more entries than there are pooled
    /// objects.
    /// </summary>
    private Dictionary<int, CardElementStruct> m_dictCardElementList = new Dictionary<int, CardElementStruct>();
    /// <summary>
    /// Next key for addCardElement; Clear resets it to 0.
    /// </summary>
    private int m_n32CardNum;

    private UIDraggablePanel m_UIDraggablePanel;

    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public float m_fVelocityThreshold = 0.01f;

    /// <summary>
    /// Pooled transforms keyed by their creation slot; only Recenter fills it.
    /// </summary>
    private Dictionary<int, Transform> m_dictElementTransform = new Dictionary<int, Transform>();
    /// <summary>
    /// Pooled elements kept sorted by ascending entry index, so the first is the leftmost and the
    /// last the rightmost; LeftLoop and RightLoop rotate it.
    /// </summary>
    private List<TranPostion> m_listElementTransform = new List<TranPostion>();

    public GameObject m_objCardElement;
    public GameObject m_objRuneElement;
    /// <summary>
    /// Selects which prefab and element script Recenter, LeftLoop and RightLoop use.
    /// </summary>
    private bool m_bIsCard = true;

    /// <summary>
    /// Upper bound on the number of pooled objects Recenter creates.
    /// </summary>
    public int m_n32loopNum = 11;
    /// <summary>
    /// How many elements the recycling in Update keeps to the left of the centered slot.
    /// </summary>
    public int m_n32LeftHaveNum = 2;
    /// <summary>
    /// The cell pitch is m_tranBounds.size.x plus this; m_tranBounds is created with zero size and
    /// not reassigned here, so the default pitch is 136.
    /// </summary>
    public float m_f32CellWidth = 136f;
    /// <summary>
    /// Extra local y given to an element at the middle, shrinking with its distance.
    /// </summary>
    public float m_f32AddY = 15f;
    private Bounds m_tranBounds = new Bounds(Vector3.zero, Vector3.zero);
    public Vector3 m_vecBaseScale = new Vector3(0.5f, 0.5f, 1f);
    public Vector3 m_vecToScale = new Vector3(1f, 1f, 1f);

    public Transform m_tranPosMiddle;//排序中间的
    public Vector3 m_localPosMiddle;
    /// <summary>
    /// World-space x distance over which the middle scale-up fades out; ScaleElement recomputes it
    /// each frame from the right and middle markers.
    /// </summary>
    private float m_scaleLength;
    public Transform m_tranPosRight;

    public bool m_bRecenter = true;
    public bool m_bEnableClick = true;

    public float m_f32SphereSize = 0.2f;
    Vector3 m_testPos = Vector3.zero;
    /// <summary>
    /// Entry indexes of the leftmost and rightmost pooled elements.
    /// </summary>
    private int m_n32LeftIndex;
    private int m_n32RightIndex;
    /// <summary>
    /// Element with the largest positive weight in the last ScaleElement pass, or null if none.
    /// </summary>
    private GameObject mCenteredObject;

    /// <summary>
    /// Entry index chosen by OnClickCard for the next snap; -1 means snap to the nearest slot.
    /// </summary>
    private int m_n32ClickElement = -1;

    public GameObject SelectCardObj
    {
        get { return mCenteredObject; }
    }

    public CardLoopIWrapper m_CardLoopIWrapper;
    public bool m_bActivateGuide = false;
    /// <summary>
    /// Lets the guide system pause dragging and drive the carousel with text commands.
    /// </summary>
    public class CardLoopIWrapper : IUIWrapper
    {
        private MonoBehaviour m_target;
        private CardLoop m_CardLoop;

        public CardLoopIWrapper(CardLoop cardLoop, MonoBehaviour target)
        {
            m_target = target;
            m_CardLoop = cardLoop;
        }

        /// <summary>
        /// Disables the target behaviour, which Awake sets to the draggable panel, so the user
        /// cannot drag during a guide step.
        /// </summary>
        public void Pause()
        {
            m_target.enabled = false;
            m_CardLoop.m_bActivateGuide = true;
        }

        public void Resume()
        {
            m_target.enabled = true;
            m_CardLoop.m_bActivateGuide = false;
        }

        public bool IsPaused()
        {
            return !m_target.enabled;
        }

        static Dictionary<string, int> wr;

        /// <summary>
        /// Expects param as kind_id splitting on '_' into exactly two parts, e.g. "EquipCard_1001"
        /// calls MoveToCard("1001", true); other shapes or kinds are ignored, but clicks stay
        /// disabled either way until a spring move ends and onCardLoopFinished re-enables them.
        /// </summary>
        public void Control(string param)
        {
            m_CardLoop.m_bEnableClick = false;
            var args = param.Split(new char[] { '_' });
            if (args.Length == 2)
            {
                switch (args[0])
                {
                    case "UserCard":
                    case "UserRune":
                        m_CardLoop.MoveToUserCardRune(args[1]);
                        break;
                    case "Card":
                        m_CardLoop.MoveToCard(args[1], false);
                        break;
                    case "Rune":
                        m_CardLoop.MoveToRune(args[1], false);
                        break;
                    case "EquipCard":
                        m_CardLoop.MoveToCard(args[1], true);
                        break;
                    case "EquipRune":
                        m_CardLoop.MoveToRune(args[1], true);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Requires a UIDraggablePanel on the parent and m_tranPosMiddle to be assigned.
    /// </summary>
    void Awake()
    {
        m_UIDraggablePanel = transform.parent.GetComponent<UIDraggablePanel>();
        m_CardLoopIWrapper = new CardLoopIWrapper(this, m_UIDraggablePanel);

        // Middle marker in this object's local space; ScaleElement uses its x as the offset of
        // slot 0 and its absolute value as the sideways shift per slot.
        m_localPosMiddle = transform.InverseTransformPoint(m_tranPosMiddle.position);
        //拿到距离中心点的整个距离
        m_scaleLength = transform.TransformPoint(m_localPosMiddle + new Vector3(m_tranBounds.size.x + m_f32CellWidth, 0f, 0f)).x - m_tranPosMiddle.position.x;

        // A drag ending on the panel or either scroll bar starts the momentum watch that Update
        // ends with a snap.
        m_UIDraggablePanel.onDragFinished += OnDragFinished;
        if (m_UIDraggablePanel.horizontalScrollBar != null)
        {
            m_UIDraggablePanel.horizontalScrollBar.onDragFinished += OnDragFinished;
        }
        if (m_UIDraggablePanel.verticalScrollBar != null)
        {
            m_UIDraggablePanel.verticalScrollBar.onDragFinished += OnDragFinished;
        }
    }

    /// <summary>
    /// Resets the carousel and stores the callbacks; with no container set, cards are bound by id,
    /// level and select flag only.
    /// </summary>
    public void Init(OnGUIClickEquip ckCard, OnGUISeeDetails seeDet)
    {
        Clear();
        m_OnGUIClickEquip = ckCard;
        m_OnGUISeeDetails = seeDet;
    }

    public void Init(OnGUIClickEquip ckCard, OnGUISeeDetails seeDet, CardsContainer container)
    {
        Clear();
        m_OnGUIClickEquip = ckCard;
        m_OnGUISeeDetails = seeDet;
        // When set, card elements also receive the CardDataBase entry for the card id the
        // container maps each entry id to.
        m_objCardsContainer = container;
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays stable during the loop;
    /// DetachChildren then removes the doomed objects from the hierarchy at once.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject.Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();

        m_dictCardElementList.Clear();
        m_dictElementTransform.Clear();
        m_listElementTransform.Clear();
        m_n32CardNum = 0;
    }

    private CardsContainer m_objCardsContainer;

    /// <summary>
    /// Appends one entry under the next sequential key; call after Init and before Recenter.
    /// Duplicate ids get separate entries.
    /// </summary>
    public void addCardElement(string id, int level, bool isSelect)
    {
        CardElementStruct card = new CardElementStruct();
        card.index = m_n32CardNum;
        card.id = id;
        card.level = level;
        card.isSelect = isSelect;

        m_dictCardElementList.Add(m_n32CardNum, card);
        m_n32CardNum++;
    }

    /// <summary>
    /// Rebuilds the pool from entry 0 and springs back to slot 0: with 30 entries and the default
    /// loop number of 11, objects for entries 0–10 are created and the rest are bound later by
    /// LeftLoop.
    /// </summary>
    public void Recenter(bool isCard)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject.Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();

        m_bIsCard = isCard;
        int num = m_n32loopNum <= m_dictCardElementList.Count ? m_n32loopNum : m_dictCardElementList.Count;
        for (int i = 0; i < num; i++)
        {
            CardElementStruct card = m_dictCardElementList[i];
            if (m_bIsCard)
            {
                GameObject cardObj = Instantiate(m_objCardElement) as GameObject;
                cardObj.transform.parent = transform;
                cardObj.transform.localPosition = Vector3.zero;
                cardObj.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                cardObj.name = "CardElement_" + card.index.ToString();

                UICardElement cardScr = cardObj.GetComponent<UICardElement>();
                if (cardScr == null)
                {
                    cardScr = cardObj.AddComponent<UICardElement>();
                }
                // Card elements route clicks through the same equip and details handlers as runes.
                cardScr.m_OnGUIClickCardEquip = OnRClickRuneEquip;
                cardScr.m_OnGUISeeDetails = OnRSeeDetails;
                if (m_objCardsContainer != null)
                {
                    cardScr.setCard(card.id, card.level, card.isSelect, Singleton<CardDataBase>.Instance.GetCardForID(m_objCardsContainer.GetCardId(card.id)));
                }
                else
                {
                    cardScr.setCard(card.id, card.level, card.isSelect);
                }

                if (i == 0)
                {
                    m_scaleLength = transform.TransformPoint(new Vector3(m_tranBounds.size.x + m_f32CellWidth, 0, 0) - m_localPosMiddle).x - m_tranPosMiddle.position.x;
                }
                m_dictElementTransform.Add(i, cardObj.transform);
                // Resting x is index times pitch, so entry 3 rests at 408 with the default sizes.
                m_listElementTransform.Add(new TranPostion(cardObj.transform, new Vector3((m_tranBounds.size.x + m_f32CellWidth) * i, 0, 0), i));
            }
            else
            {
                GameObject runeObj = Instantiate(m_objRuneElement) as GameObject;
                runeObj.transform.parent = transform;
                runeObj.transform.localPosition = Vector3.zero;
                runeObj.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                runeObj.name = "CardElement_" + card.index.ToString();

                UIRuneElement runeScr = runeObj.GetComponent<UIRuneElement>();
                if (runeScr == null)
                {
                    runeScr = runeObj.AddComponent<UIRuneElement>();
                }
                runeScr.m_OnGUIClickRuneEquip = OnRClickRuneEquip;
                runeScr.m_OnGUISeeDetails = OnRSeeDetails;
                runeScr.setRune(card.id, card.level, card.isSelect);

                if (i == 0)
                {
                    m_scaleLength = transform.TransformPoint(m_localPosMiddle + new Vector3(m_tranBounds.size.x + m_f32CellWidth, 0, 0)).x - m_tranPosMiddle.position.x;
                }
                m_dictElementTransform.Add(i, runeObj.transform);
                m_listElementTransform.Add(new TranPostion(runeObj.transform, new Vector3((m_tranBounds.size.x + m_f32CellWidth) * i, 0, 0), i));
            }
        }
        // The pool initially covers entries 0..num-1.
        m_n32LeftIndex = 0;
        m_n32RightIndex = num - 1;
        MoveToPanel(0);
    }

    private void Update()
    {
        // Recycling runs only when there are more entries than pooled objects.
        if ((m_listElementTransform.Count > 0) && (m_dictCardElementList.Count > m_listElementTransform.Count))
        {
            //将listElement循环拖动
            float off = m_UIDraggablePanel.transform.localPosition.x / (m_tranBounds.size.x + m_f32CellWidth);

            // Rounded -off is the entry index under the middle; e.g. panel x -680 with pitch 136
            // gives 5, and with left index 0 LeftLoop runs three times, until two elements remain
            // left of it. Each step needs a next entry to bind.
            while (Mathf.RoundToInt(-off) - m_n32LeftIndex > m_n32LeftHaveNum && (m_dictCardElementList.ContainsKey(m_n32RightIndex + 1)))
            {
                LeftLoop();
            }
            // Moves the rightmost object back to the left when fewer than m_n32LeftHaveNum - 1
            // elements lie left of the center and an earlier entry exists.
            while (Mathf.RoundToInt(-off) - m_n32LeftIndex < m_n32LeftHaveNum - 1 && m_dictCardElementList.ContainsKey(m_n32LeftIndex - 1))
            {
                RightLoop();
            }
        }

        // Scaling runs every frame, even when no recycling is needed.
        ScaleElement();

        // Snaps once the panel's drift after a drag slows to the threshold.
        if (m_bInMomentum)
        {
            if (m_UIDraggablePanel.currentMomentum.magnitude <= m_fVelocityThreshold)
            {
                OnSpringFinished();
            }
        }
    }

    /// <summary>
    /// Recycles the leftmost pooled object as entry m_n32RightIndex+1 in the slot right of the
    /// current rightmost, keeping the list sorted, then shifts both bounds up by one.
    /// </summary>
    private void LeftLoop()
    {
        //swap 
        Vector3 pos = m_listElementTransform[m_listElementTransform.Count - 1].pos + new Vector3(m_tranBounds.size.x + m_f32CellWidth, 0, 0);
        Transform card = m_listElementTransform[0].tran;
        m_listElementTransform.RemoveAt(0);
        card.localPosition = pos;
        card.name = "CardElement_" + (m_n32RightIndex + 1).ToString();
        m_listElementTransform.Add(new TranPostion(card, new Vector3((m_tranBounds.size.x + m_f32CellWidth) * (m_n32RightIndex + 1), 0, 0), m_n32RightIndex + 1));

        CardElementStruct cardData = m_dictCardElementList[m_n32RightIndex + 1];
        if (m_bIsCard)
        {
            UICardElement cardScr = card.GetComponent<UICardElement>();
            if (m_objCardsContainer != null)
            {
                cardScr.setCard(cardData.id, cardData.level, cardData.isSelect, Singleton<CardDataBase>.Instance.GetCardForID(m_objCardsContainer.GetCardId(cardData.id)));
            }
            else
            {
                cardScr.setCard(cardData.id, cardData.level, cardData.isSelect);
            }
        }
        else
        {
            UIRuneElement runeScr = card.GetComponent<UIRuneElement>();
            runeScr.setRune(cardData.id, cardData.level, cardData.isSelect);
        }

        m_n32LeftIndex++;
        m_n32RightIndex++;
    }

    /// <summary>
    /// Mirror of LeftLoop: the rightmost object becomes entry m_n32LeftIndex-1 and is inserted at
    /// the head of the list.
    /// </summary>
    private void RightLoop()
    {
        Vector3 pos = m_listElementTransform[0].pos - new Vector3(m_tranBounds.size.x + m_f32CellWidth, 0, 0);
        Transform card = m_listElementTransform[m_listElementTransform.Count - 1].tran;
        m_listElementTransform.RemoveAt(m_listElementTransform.Count - 1);
        card.localPosition = pos;
        card.name = "CardElement_" + (m_n32LeftIndex - 1).ToString();
        m_listElementTransform.Insert(0, new TranPostion(card, new Vector3((m_tranBounds.size.x + m_f32CellWidth) * (m_n32LeftIndex - 1), 0, 0), m_n32LeftIndex - 1));

        CardElementStruct cardData = m_dictCardElementList[m_n32LeftIndex - 1];
        if (m_bIsCard)
        {
            UICardElement cardScr = card.GetComponent<UICardElement>();
            if (m_objCardsContainer != null)
            {
                cardScr.setCard(cardData.id, cardData.level, cardData.isSelect, Singleton<CardDataBase>.Instance.GetCardForID(m_objCardsContainer.GetCardId(cardData.id)));
            }
            else
            {
                cardScr.setCard(cardData.id, cardData.level, cardData.isSelect);
            }
        }
        else
        {
            UIRuneElement runeScr = card.GetComponent<UIRuneElement>();
            runeScr.setRune(cardData.id, cardData.level, cardData.isSelect);
        }

        m_n32LeftIndex--;
        m_n32RightIndex--;
    }

    /// <summary>
    /// Places and sizes each pooled element by its distance from the fractional center -off.
    /// </summary>
    private void ScaleElement()
    {
        //根据距离拿到LocalPosition和LocalScale
        var off = m_UIDraggablePanel.transform.localPosition.x / (m_tranBounds.size.x + m_f32CellWidth);
        Vector3 scaleDif = m_vecToScale - m_vecBaseScale;
        var half = Mathf.Abs(m_localPosMiddle.x);
        GameObject selectObj = null;

        float selectElementWeight = 0;
        for (int i = 0; i < m_listElementTransform.Count; i++)
        {
            // Elements within one slot of the center move and scale smoothly; those farther out
            // take fixed layouts.
            if (m_listElementTransform[i].index > -off - 1f && m_listElementTransform[i].index < -off + 1f)
            {
                var pos = m_listElementTransform[i].pos;

                var resPos = m_localPosMiddle;
                resPos.x += m_listElementTransform[i].index * (m_tranBounds.size.x + m_f32CellWidth);
                // Example: with the center at 4.3, index 4 sits at the middle x plus 4 pitches
                // minus 0.3 times half; an element a full slot away is shifted by a whole half.
                pos.x = resPos.x - (-off - m_listElementTransform[i].index) * half;
                m_listElementTransform[i].tran.localPosition = pos;

                // Read from the markers each frame, so moving them in the scene changes the fade
                // distance.
                m_scaleLength = m_tranPosRight.position.x - m_tranPosMiddle.position.x;

                var weightLength = Mathf.Abs(m_listElementTransform[i].tran.position.x - m_tranPosMiddle.position.x);
                // weight is 1 at the middle marker and 0 at the right marker's distance; with the
                // default scales and lift, weight 0.5 gives scale 0.75 and raises y by 7.5.
                var weight = (m_scaleLength - weightLength) / m_scaleLength;
                var changeScale = weight * scaleDif;

                m_listElementTransform[i].tran.localScale = m_vecBaseScale + changeScale;

                var addY = (m_scaleLength - weightLength) / m_scaleLength * m_f32AddY;
                pos.y += addY;

                m_listElementTransform[i].tran.localPosition = pos;

                // The strict comparison picks an element only if its weight is positive, and ties
                // keep the earlier one.
                if (weight > selectElementWeight)
                {
                    selectElementWeight = weight;
                    selectObj = m_listElementTransform[i].tran.gameObject;
                }
            }
            else if (m_listElementTransform[i].index >= -off + 1f)
            {
                // Elements right of the window sit at their resting slot at base scale.
                m_listElementTransform[i].tran.localPosition = m_listElementTransform[i].pos;
                m_listElementTransform[i].tran.localScale = m_vecBaseScale;
            }
            else
            {
                // Elements left of the window are pushed two halves left of their resting slot, at
                // base scale.
                var resPos = m_localPosMiddle;
                resPos.x += m_listElementTransform[i].index * (m_tranBounds.size.x + m_f32CellWidth);
                var pos = m_listElementTransform[i].pos;
                pos.x -= half * 2;
                m_listElementTransform[i].tran.localPosition = pos;
                m_listElementTransform[i].tran.localScale = m_vecBaseScale;
            }
        }
        mCenteredObject = selectObj;
    }

    /// <summary>
    /// Springs back to the first entry.
    /// </summary>
    public void Reposition()
    {
        MoveToPanel(0);
    }

    /// <summary>
    /// Handler given to every element for equip clicks; returns false while clicks are disabled or
    /// when no callback is set.
    /// </summary>
    public bool OnRClickRuneEquip(string id, bool isEquip)
    {
        if (!m_bEnableClick)
        {
            return false;
        }
        if (m_OnGUIClickEquip != null)
        {
            return m_OnGUIClickEquip(id, isEquip);
        }
        return false;
    }

    public void OnRSeeDetails(bool bShow)
    {
        if (m_OnGUISeeDetails != null)
        {
            m_OnGUISeeDetails(bShow);
        }
    }
    private bool m_bInMomentum;
    /// <summary>
    /// The panel and scroll bars call this when a drag ends; Update then watches the momentum.
    /// </summary>
    private void OnDragFinished()
    {
        m_bInMomentum = true;
    }

    /// <summary>
    /// Clears the momentum so Update stops watching, then picks the target: the rounded slot (e.g.
    /// -off 4.6 gives 5) or the clicked element if one was recorded.
    /// </summary>
    private void OnSpringFinished()
    {
        m_bInMomentum = false;
        m_UIDraggablePanel.currentMomentum = Vector3.zero;

        float off = -m_UIDraggablePanel.transform.localPosition.x / (m_tranBounds.size.x + m_f32CellWidth);
        int index = Mathf.RoundToInt(off);

        //当点击card使card位移到中间的时候将提到的值赋给index
        if (m_n32ClickElement != -1)
        {
            index = m_n32ClickElement;
        }

        MoveToPanel(index);
    }


    /// <summary>
    /// Records the entry index of the clicked pooled transform; the move happens at the next
    /// OnSpringFinished.
    /// </summary>
    public void OnClickCard(Transform card)
    {
        for (int i = 0; i < m_listElementTransform.Count; i++)
        {
            if (m_listElementTransform[i].tran == card)
            {
                m_n32ClickElement = m_listElementTransform[i].index;
            }
        }
    }

    /// <summary>
    /// Clamps index into the entry range, clears any recorded click and springs the panel's x to
    /// that slot; the public onFinished and onCardLoopFinished run when it settles.
    /// </summary>
    private void MoveToPanel(int index)
    {
        if (index < 0) { index = 0; }
        if (index > (m_dictCardElementList.Count - 1)) { index = m_dictCardElementList.Count - 1; }

        m_n32ClickElement = -1;
        float off = GetPanelLocalOff(index);

        Vector3 pos = m_UIDraggablePanel.transform.localPosition;
        pos.x = off;

        SpringPanel sp = SpringPanel.Begin(m_UIDraggablePanel.gameObject, pos, springStrength);
        sp.onFinished += onFinished;
        sp.onFinished += onCardLoopFinished;
    }

    /// <summary>
    /// Same clamp and target as MoveToPanel, but sets the position at once, with no spring or
    /// callbacks.
    /// </summary>
    private void MoveToPanelNow(int index)
    {
        if (index < 0) { index = 0; }
        if (index > (m_dictCardElementList.Count - 1)) { index = m_dictCardElementList.Count - 1; }

        m_n32ClickElement = -1;
        float off = GetPanelLocalOff(index);

        Vector3 pos = m_UIDraggablePanel.transform.localPosition;
        pos.x = off;
        m_UIDraggablePanel.transform.localPosition = pos;
    }

    //面板相对于裁剪区域父节点的偏移
    private float GetPanelLocalOff(int index)
    {
        // Slot 2 with pitch 136 gives -272: the panel moves left to bring later entries to the
        // middle.
        return -index * (m_tranBounds.size.x + m_f32CellWidth);
    }

    /// <summary>
    /// Jumps to the first entry with a matching id in dictionary enumeration order; if none
    /// matches, the panel stays put.
    /// </summary>
    public void MoveToUserCardRune(string id)
    {
        foreach (var item in m_dictCardElementList.Values)
        {
            if (id == item.id)
            {
                MoveToPanel(item.index);
                return;
            }
        }
    }

    /// <summary>
    /// Among entries whose user card has the given CardId and whose select flag equals bSelect, a
    /// level-0 entry wins at once; otherwise the lowest level wins, so levels 3, 1, 2 pick the
    /// level-1 entry. Equal levels keep the first found, and no match means no move.
    /// </summary>
    public void MoveToCard(string id, bool bSelect)
    {
        int moveIndex = -1;
        int minLevel = int.MaxValue;
        foreach (var item in m_dictCardElementList.Values)
        {
            UserCardInfo uci = UserData.Instance.Cards.GetUserCardInfo(item.id);
            if (id == uci.CardId && item.isSelect == bSelect)
            {
                if (uci.Level == 0)
                {
                    MoveToPanel(item.index);
                    return;
                }
                else if (minLevel > uci.Level)
                {
                    minLevel = uci.Level;
                    moveIndex = item.index;
                }
            }
        }
        if (moveIndex >= 0)
        {
            MoveToPanel(moveIndex);//当有id不符合id==0的条件时找到最接近0的位置拉伸
        }
    }

    /// <summary>
    /// Same selection as MoveToCard, using rune info and RuneId.
    /// </summary>
    public void MoveToRune(string id, bool bSelect)
    {
        int moveIndex = -1;
        int minLevel = int.MaxValue;
        foreach (var item in m_dictCardElementList.Values)
        {
            UserRuneInfo uci = UserData.Instance.Runes.GetUserRuneInfo(item.id);
            if (id == uci.RuneId && item.isSelect == bSelect)
            {
                if (uci.Level == 0)
                {
                    MoveToPanel(item.index);
                    return;
                }
                else if (minLevel > uci.Level)
                {
                    minLevel = uci.Level;
                    moveIndex = item.index;
                }
            }
        }
        if (moveIndex >= 0)
        {
            MoveToPanel(moveIndex);
        }
    }

    /// <summary>
    /// Jumps to the first entry flagged as selected.
    /// </summary>
    public void MoveToLockCard()
    {
        foreach (var item in m_dictCardElementList.Values)
        {
            if (item.isSelect)
            {
                MoveToPanel(item.index);
                return;
            }
        }
    }

    public class EquipStruct
    {
        public bool equip;
        public string id;
    }

    /// <summary>
    /// Sets isSelect on every entry with the given id, then reports a card or rune click to the
    /// guide system along with this carousel's wrapper.
    /// </summary>
    public void OnEquipElement(EquipStruct equipElement)
    {
        foreach (var item in m_dictCardElementList.Values)
        {
            if (item.id == equipElement.id)
            {
                m_dictCardElementList[item.index].isSelect = equipElement.equip;
            }
        }

        if (m_bIsCard)
        {
            Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickCard, m_CardLoopIWrapper);
        }
        else
        {
            Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickRune, m_CardLoopIWrapper);
        }
    }

    /// <summary>
    /// When the spring ends, this re-enables the clicks that the wrapper's Control disabled.
    /// </summary>
    private void onCardLoopFinished()
    {
        m_bEnableClick = true;
    }
}
