/*
 * Drives one rune slot on a card-group screen. It shows the equipped rune's icon and a frame
 * texture chosen by the slot's lock state or by the rune's property, and it turns touch input into
 * either a details popup or a drag. A press starts a countdown in Update; when the countdown runs
 * out, the slot hides its own icon and spawns a draggable copy from a prefab. On release, a short
 * press opens the details dialog. A drag dropped near the slot tweens the copy back and destroys
 * it; a drag dropped elsewhere destroys it and sends OnGUIUnEquipRune up the hierarchy with the
 * rune id.
 */
using System;
using UnityEngine;

public class UIRunePlaceElement : MonoBehaviour
{
    /// <summary>
    /// Rune id string of the equipped rune; null whenever the slot is empty or has been reset by
    /// setLock.
    /// </summary>
    private string m_n32ID;
    private int m_n32Pos = -1;
    private bool m_bIsLock = true;
    private bool m_bEquipRune;
    public UITexture m_uitexRuneTex;
    public UITexture m_utRuneFrame;
    /// <summary>
    /// Seconds a press must be held before it counts as a drag; at about 60 frames per second, the
    /// 0.1 default takes roughly six Update calls.
    /// </summary>
    public float PressTimeValue = 0.1f;
    public float MovingTimeValue = 0.1f;
    /// <summary>
    /// Countdown that OnPressHead reloads from PressTimeValue and Update decreases.
    /// </summary>
    private float m_fPressTime;
    private bool m_bPress;
    private bool m_bDrag;
    /// <summary>
    /// The spawned drag copy; null until the async prefab load finishes, and null again after
    /// DestroyDragRune.
    /// </summary>
    private GameObject m_pobjDragRune;

    public string RuneID
    {
        get
        {
            return this.m_n32ID;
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

    public bool IsEquipRune
    {
        get
        {
            return this.m_bEquipRune;
        }
    }

    public bool IsLock
    {
        get
        {
            return this.m_bIsLock;
        }
    }

    private void Awake()
    {
        this.m_uitexRuneTex.gameObject.SetActive(false);
        this.m_fPressTime = this.PressTimeValue;
        this.m_bPress = false;
        this.m_bDrag = false;
    }

    /// <summary>
    /// Empties the slot in either state: hides the icon, loads the frame texture that matches
    /// bLock, and forgets the rune id.
    /// </summary>
    public void setLock(bool bLock)
    {
        this.m_bIsLock = bLock;
        this.m_uitexRuneTex.gameObject.SetActive(false);
        if (bLock)
            ResourceSystem.Load(Common.GetRuneFramePath("juanzhou_lockl"), asset => this.m_utRuneFrame.mainTexture = asset as Texture);
        else
            ResourceSystem.Load(Common.GetRuneFramePath("fuwen_bk"), asset => this.m_utRuneFrame.mainTexture = asset as Texture);
        this.m_bEquipRune = false;
        this.m_n32ID = null;
    }

    /// <summary>
    /// Fills the slot from a rune id; a null or empty id empties it instead. The collider is
    /// disabled first and re-enabled only after the rune's user info is found, so an empty slot or
    /// an unknown id cannot be pressed or dragged.
    /// </summary>
    public void setRuneID(string id)
    {
        if (this.m_bIsLock)
            this.setLock(false);
        this.gameObject.GetComponent<BoxCollider>().enabled = false;
        if (string.IsNullOrEmpty(id))
        {
            this.m_uitexRuneTex.gameObject.SetActive(false);
            ResourceSystem.Load(Common.GetRuneFramePath("fuwen_bk"), asset => this.m_utRuneFrame.mainTexture = asset as Texture);
            this.m_bEquipRune = false;
            this.m_n32ID = null;
        }
        else
        {
            this.m_bEquipRune = true;
            this.m_n32ID = id;
            UserRuneInfo userRuneInfo = null;
            // Looks in CardGroup first and falls back to Runes; either store may be null.
            if (UserData.Instance.CardGroup != null)
                userRuneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(this.m_n32ID);
            if (userRuneInfo == null && UserData.Instance.Runes != null)
                userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(this.m_n32ID);
            if (userRuneInfo == null)
            {
                DebugLog.LogError("userruneInfo == null---: " + this.m_n32ID);
                // Leaves the slot marked as equipped with this id, but with the collider off and
                // no icon loaded.
                return;
            }
            this.gameObject.GetComponent<BoxCollider>().enabled = true;
            RuneInfo runeForId = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
            ResourceSystem.Load(Common.GetRuneIconPath(userRuneInfo.RuneId), asset =>
            {
                this.m_uitexRuneTex.mainTexture = asset as Texture;
                this.m_uitexRuneTex.gameObject.SetActive(true);
            });
            this.setProperty(runeForId.Property);
        }
    }

    /// <summary>
    /// Maps Property "1" to "4" to a frame texture name; any other value keeps the empty path.
    /// </summary>
    private void setProperty(string property)
    {
        string path = string.Empty;
        switch (property)
        {
            case "1":
                path = "juanzhou_purple";
                break;
            case "2":
                path = "juanzhou_blue";
                break;
            case "3":
                path = "juanzhou_green";
                break;
            case "4":
                path = "juanzhou_red";
                break;
        }
        ResourceSystem.Load(Common.GetRuneFramePath(path), asset => this.m_utRuneFrame.mainTexture = asset as Texture);
    }

    /// <summary>
    /// Called on touch release. m_bDrag shows whether Update crossed the hold threshold during this
    /// press.
    /// </summary>
    private void OnRelease()
    {
        this.m_bPress = false;
        if (!this.m_bDrag)
        {
            if (string.IsNullOrEmpty(this.m_n32ID))
                return;
            UserRuneInfo userRuneInfo = null;
            // Unlike setRuneID, this checks Runes first and consults CardGroup only when Runes is
            // null.
            if (UserData.Instance.Runes != null)
                userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(this.m_n32ID.ToString());
            else if (UserData.Instance.CardGroup != null)
                userRuneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(this.m_n32ID.ToString());
            if (userRuneInfo == null)
                return;
            // Opens the rune details dialog with two buttons; only the button reported as 0
            // unequips, by messaging parents with the rune id.
            IxleniaCardDetails.CreateRuneID(this.m_n32ID, "round_xiexia", "round_queding", (IxleniaCardDetails.OnClickBtn)((id, btnid) =>
            {
                if (btnid != 0)
                    return;
                this.SendMessageUpwards("OnGUIUnEquipRune", this.m_n32ID);
            }));
        } else if (this.BeInTheAreaXYCoord())
        {
            // Dropped within the slot's area: the copy is animated back, and DestroyDragRune runs
            // when the tween ends.
            this.DragCardBackToHead();
        }
        else
        {
            // Dropped outside the area: the copy is removed at once and a parent is asked to
            // unequip this rune.
            this.DestroyDragRune();
            this.SendMessageUpwards("OnGUIUnEquipRune", this.m_n32ID);
        }
    }

    /// <summary>
    /// Shows the slot icon again, destroys the copy and clears the reference so a later drag can
    /// create a new one.
    /// </summary>
    private void DestroyDragRune() {
        this.ShowCardHead();
        UnityEngine.Object.Destroy((UnityEngine.Object)this.m_pobjDragRune);
        this.m_pobjDragRune = null;
    }

    /// <summary>
    /// Reuses the TweenPosition on the drag prefab to move the copy from its drop point to the
    /// slot's local position, 10 units lower on z, over MovingTimeValue seconds. When the tween
    /// finishes, it calls DestroyDragRune by name.
    /// </summary>
    private void DragCardBackToHead() {
        TweenPosition component = this.m_pobjDragRune.GetComponent<TweenPosition>();
        component.from = this.m_pobjDragRune.transform.localPosition;
        component.to = this.gameObject.transform.localPosition + new Vector3(0.0f, 0.0f, -10f);
        component.eventReceiver = this.gameObject;
        component.duration = this.MovingTimeValue;
        component.callWhenFinished = "DestroyDragRune";
        component.enabled = true;
    }

    private void OnPressHead()
    {
        this.m_bPress = true;
        this.m_bDrag = false;
        this.m_fPressTime = this.PressTimeValue;
    }

    private void CreateDragRune()
    {
        // Returns early when a copy already exists or nothing is equipped. Update calls this every
        // frame after the threshold, and this guard stops repeat spawns once the copy is set.
        if (!((UnityEngine.Object)this.m_pobjDragRune == (UnityEngine.Object)null) || string.IsNullOrEmpty(this.m_n32ID))
            return;
        UserRuneInfo userruneInfo = null;
        if (UserData.Instance.Runes != null)
            userruneInfo = UserData.Instance.Runes.GetUserRuneInfo(this.m_n32ID.ToString());
        else if (UserData.Instance.CardGroup != null)
            userruneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(this.m_n32ID.ToString());
        if (userruneInfo == null)
            return;
        this.HideCardHead();
        ResourceSystem.Load("GUI/CardGroup/DragRune", layer =>
        {
            this.m_pobjDragRune = UnityEngine.Object.Instantiate(layer) as GameObject;
            // The copy is parented to the slot's parent so that its local position shares the
            // slot's coordinate space, which BeInTheAreaXYCoord and the return tween rely on.
            this.m_pobjDragRune.transform.parent = this.gameObject.transform.parent;
            this.m_pobjDragRune.transform.localScale = Vector3.one;
            this.m_pobjDragRune.transform.localPosition = new Vector3(0.0f, 0.0f, -500f);
            this.m_pobjDragRune.GetComponent<UIDragRune>().Init(userruneInfo.RuneId);
        });
    }

    /// <summary>
    /// Also switches the frame to the same texture that setLock(true) loads.
    /// </summary>
    private void HideCardHead()
    {
        this.m_uitexRuneTex.gameObject.SetActive(false);
        ResourceSystem.Load(Common.GetRuneFramePath("juanzhou_lockl"), asset => this.m_utRuneFrame.mainTexture = asset as Texture);
    }

    private void ShowCardHead()
    {
        this.m_uitexRuneTex.gameObject.SetActive(true);
    }

    /// <summary>
    /// True when the copy lies within the frame's local scale of the slot on both axes. For
    /// example, with scale (100, 120), the slot at (0, 0) and the copy at (60, -90), 60 ≤ 100 and
    /// 90 ≤ 120, so the copy returns. Expects the drag copy to exist.
    /// </summary>
    private bool BeInTheAreaXYCoord()
    {
        return (double)Mathf.Abs(this.m_pobjDragRune.transform.localPosition.x - this.transform.localPosition.x) <= (double)this.m_utRuneFrame.transform.localScale.x && (double)Mathf.Abs(this.m_pobjDragRune.transform.localPosition.y - this.transform.localPosition.y) <= (double)this.m_utRuneFrame.transform.localScale.y;
    }

    /// <summary>
    /// While pressed, counts the hold time down. At or below zero, the press becomes a drag and
    /// CreateDragRune is called on this frame and on every frame after it until release.
    /// </summary>
    private void Update()
    {
        if (!this.m_bPress)
            return;
        this.m_fPressTime -= Time.deltaTime;
        if ((double)this.m_fPressTime > 0.0)
            return;
        this.m_bDrag = true;
        this.CreateDragRune();
    }
}
