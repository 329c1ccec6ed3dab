/*
 * Shows one rune in a rune list: name, level, star quality, property icon and background, and a
 * selected overlay. Clicking asks the owner through m_OnGUIClickRuneEquip whether to toggle the
 * selection; if the owner accepts, the overlay flips and OnEquipElement goes upward.
 * OnGUIUpRuneEquip and OnGUIDownRuneEquip let other code set the overlay for a matching id without
 * going through that callback.
 */
using System;
using UnityEngine;

public class UIRuneElement : MonoBehaviour
{
    public UILabel m_labName;
    public CardQualityManager m_CardQualityManager;
    public UITexture m_uitexRuneTex;
    public UILabel m_labelLevel;
    public UISprite m_uisprIsSelect;
    public UISprite m_usBlack;
    public UISprite m_property;
    public UITexture m_utFuwenBk;
    private string m_n32ID;
    private int m_n32Index;
    private bool m_bIsSelect;
    public UIRuneElement.OnGUIClickRuneEquip m_OnGUIClickRuneEquip;
    public UIRuneElement.OnGUISeeDetails m_OnGUISeeDetails;
    public CardLoop.CardLoopIWrapper m_CardLoopIWrapper;

    public string ID
    {
        get
        {
            return this.m_n32ID;
        }
    }

    /// <summary>
    /// Fills the entry from a user rune id, searching Runes before CardGroup. When no rune data is
    /// found, the entry still keeps the id and selection state but shows an empty name, level "0"
    /// and quality 0.
    /// </summary>
    public void setRune(string id, int level, bool isSelect)
    {
        UserRuneInfo userRuneInfo = null;
        if (UserData.Instance.Runes != null)
            userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(id);
        else if (UserData.Instance.CardGroup != null)
            userRuneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(id);
        if (userRuneInfo == null)
            DebugLog.LogError("usercardInfo == null---: " + id);
        RuneInfo runeForId = userRuneInfo != null ? Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId) : null;
        this.m_n32ID = id;
        if (runeForId == null)
        {
            this.m_property.gameObject.SetActive(false);
            this.m_labName.text = string.Empty;
            this.m_labelLevel.text = "0";
            this.m_CardQualityManager.setCardQuality(0, CardQualityManager.IconSize.Middle);
            this.m_uisprIsSelect.gameObject.SetActive(isSelect);
            this.m_usBlack.gameObject.SetActive(isSelect);
            this.m_bIsSelect = isSelect;
            this.m_uitexRuneTex.mainTexture = null;
        }
        else
        {
            this.setProperty(runeForId.Property);
            this.m_labName.text = runeForId.RuneName;
            this.m_labName.color = runeForId.StarColor;
            this.m_labelLevel.text = level.ToString();
            this.m_CardQualityManager.setCardQuality(runeForId.Star, CardQualityManager.IconSize.Middle);
            this.m_uisprIsSelect.gameObject.SetActive(isSelect);
            this.m_usBlack.gameObject.SetActive(isSelect);
            this.m_bIsSelect = isSelect;
            // Takes the wrapper from a CardLoop on the parent if there is one; otherwise the field
            // keeps its old value.
            CardLoop component = this.transform.parent.GetComponent<CardLoop>();
            if ((UnityEngine.Object)component != (UnityEngine.Object)null)
                this.m_CardLoopIWrapper = component.m_CardLoopIWrapper;
            ResourceSystem.Load(Common.GetRuneIconPath(runeForId.RuneId), asset => this.m_uitexRuneTex.mainTexture = asset as Texture);
        }
    }

    /// <summary>
    /// Property "1" to "4" selects both the property sprite and the background texture loaded from
    /// Imgs/cardGroup.
    /// </summary>
    private void setProperty(string property)
    {
        string path = string.Empty;
        switch (property)
        {
            case "1":
                this.m_property.spriteName = "rune2";
                path = "fuwen_purple_bk";
                break;
            case "2":
                this.m_property.spriteName = "rune3";
                path = "fuwen_blue_bk";
                break;
            case "3":
                this.m_property.spriteName = "rune4";
                path = "fuwen_green_bk";
                break;
            case "4":
                this.m_property.spriteName = "rune5";
                path = "fuwen_red_bk";
                break;
        }
        ResourceSystem.Load("Imgs/cardGroup/" + path, texture => this.m_utFuwenBk.mainTexture = texture as Texture);
    }

    /// <summary>
    /// The callback receives the requested new state; only a true result flips m_bIsSelect and the
    /// overlay and reports the change upward. OnClickCard is sent on every click and may go
    /// unanswered.
    /// </summary>
    private void OnClick()
    {
        if (this.m_OnGUIClickRuneEquip != null && this.m_OnGUIClickRuneEquip(this.ID, !this.m_bIsSelect))
        {
            this.m_bIsSelect = !this.m_bIsSelect;
            this.m_uisprIsSelect.gameObject.SetActive(this.m_bIsSelect);
            this.m_usBlack.gameObject.SetActive(this.m_bIsSelect);
            this.SendMessageUpwards("OnEquipElement", new CardLoop.EquipStruct()
            {
                id = this.m_n32ID,
                equip = this.m_bIsSelect
            });
        }
        this.SendMessageUpwards("OnClickCard", this.transform, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Only the press-down edge is handled: it tells the owner to hide details by passing false.
    /// </summary>
    private void OnPress(bool pressed)
    {
        if (!pressed || this.m_OnGUISeeDetails == null)
            return;
        this.m_OnGUISeeDetails(false);
    }

    /// <summary>
    /// Message handler: selects this entry when the id matches, without calling
    /// m_OnGUIClickRuneEquip.
    /// </summary>
    private void OnGUIUpRuneEquip(string id)
    {
        if (!id.Equals(this.m_n32ID))
            return;
        this.m_bIsSelect = true;
        this.m_uisprIsSelect.gameObject.SetActive(this.m_bIsSelect);
        this.m_usBlack.gameObject.SetActive(this.m_bIsSelect);
    }

    /// <summary>
    /// Counterpart of OnGUIUpRuneEquip that clears the selection for a matching id.
    /// </summary>
    private void OnGUIDownRuneEquip(string id)
    {
        if (!id.Equals(this.m_n32ID))
            return;
        this.m_bIsSelect = false;
        this.m_uisprIsSelect.gameObject.SetActive(this.m_bIsSelect);
        this.m_usBlack.gameObject.SetActive(this.m_bIsSelect);
    }

    /// <summary>
    /// Returns whether the owner accepts the change to isEquip.
    /// </summary>
    public delegate bool OnGUIClickRuneEquip(string id, bool isEquip);

    public delegate void OnGUISeeDetails(bool bShow);
}
