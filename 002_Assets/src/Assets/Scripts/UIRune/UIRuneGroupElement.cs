/*
 * Drives one rune slot in a rune group, which shows one of three states: locked (the lock object
 * shown), unlocked and empty, or holding a rune. Awake starts it locked, and setLock and
 * SetEmptyRune switch the lock objects. setRuneID looks the ID up in the user's rune list and the
 * rune database to show its texture, quality and frame color. Clicking a slot that holds a rune
 * opens the rune details, and the first button there asks a parent for the rune set screen.
 */
using System;
using UnityEngine;

public class UIRuneGroupElement : MonoBehaviour
{
    public GameObject m_objLock;
    public GameObject m_objUnLock;
    public CardQualityManager m_CardQualityManager;
    public UITexture m_uitexRuneTex;
    public UILabel m_labelNextLevel;
    public GameObject m_objEmptyBk;

    /// <summary>
    /// Stays -1 until a caller assigns Pos.
    /// </summary>
    private int m_n32Pos = -1;
    private string m_n32ID = null;
    /// <summary>
    /// True only while a non-empty rune ID is set through setRuneID.
    /// </summary>
    private bool m_bEquipRune = false;
    public string RuneID { get { return m_n32ID; } }
    public int Pos { get { return m_n32Pos; } set { m_n32Pos = value; } }
    public bool IsEquipRune { get { return m_bEquipRune; } }

    private bool m_bIsLock = true;
    public bool IsLock { get { return m_bIsLock; } }

    void Awake()
    {
        m_objLock.SetActive(true);
        m_objUnLock.SetActive(false);
    }

    /// <summary>
    /// Sets the lock state and always clears the shown rune, quality, level label and stored ID, so
    /// it also serves as a reset.
    /// </summary>
    public void setLock(bool bLock)
    {
        m_bIsLock = bLock;
        m_objLock.SetActive(m_bIsLock);
        m_objUnLock.SetActive(!m_bIsLock);
        m_uitexRuneTex.gameObject.SetActive(false);
        m_CardQualityManager.gameObject.SetActive(false);
        m_labelNextLevel.gameObject.SetActive(false);

        m_bEquipRune = false;
        m_n32ID = null;
    }
    /// <summary>
    /// Shows the unlocked empty frame and marks the slot unlocked without touching the stored rune
    /// ID or rune visuals.
    /// </summary>
    public void SetEmptyRune()
    {
        m_objLock.SetActive(false);
        m_objUnLock.SetActive(true);

        m_objEmptyBk.gameObject.SetActive(true);
        m_objEmptyBk.GetComponent<UISprite>().spriteName = "fuwen_kuang_empty";
        m_bIsLock = false;
    }
    public void SetNextLevel(int level)
    {
        m_labelNextLevel.gameObject.SetActive(true);
        m_labelNextLevel.text = "Lv." + level;
    }
    public void setRuneID( string id )
    {
        // Unlocking through setLock also clears any old rune state before the new ID is applied.
        if ( m_bIsLock )
        {
            setLock(false);
        }
        // A null or empty ID leaves an unlocked slot with no rune.
        if ( string.IsNullOrEmpty(id) == true)
        {
            m_uitexRuneTex.gameObject.SetActive(false);
            m_CardQualityManager.gameObject.SetActive(false);
            m_bEquipRune = false;
            m_n32ID = null;
            return;
        }

        m_bEquipRune = true;
        m_n32ID = id;
        UserRuneInfo userruneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(m_n32ID.ToString());
        // A missing user rune is only logged; the ID stays stored and the else branch below hides
        // the visuals.
        if (userruneInfo == null)
            DebugLog.LogError("userruneInfo == null---: " + m_n32ID.ToString());

        RuneInfo runeInfo = userruneInfo != null ? Singleton<RuneDataBase>.Instance.GetRuneForID(userruneInfo.RuneId) : null;
        if ( runeInfo != null )
        {
            setProperty( runeInfo.Property );

            // The texture is assigned in the load callback, while the texture object is made
            // active right away.
            ResourceSystem.Load(Common.GetRuneImgPath(runeInfo.RuneId), delegate(UnityEngine.Object asset)
            {
                m_uitexRuneTex.mainTexture = asset as Texture;
            });

            m_uitexRuneTex.gameObject.SetActive(true);
            m_CardQualityManager.gameObject.SetActive(true);

            m_CardQualityManager.setCardQuality(runeInfo.Star, CardQualityManager.IconSize.Null);
        }
        else
        {
            m_uitexRuneTex.mainTexture = null;
            m_uitexRuneTex.gameObject.SetActive(false);
            m_CardQualityManager.gameObject.SetActive(false);
            m_CardQualityManager.setCardQuality(0, CardQualityManager.IconSize.Null);
        }
    }

    /// <summary>
    /// Maps rune property codes "1" to "4" to colored frame sprites; any other value leaves the
    /// current frame sprite as it is.
    /// </summary>
    void setProperty(string property)
    {
        switch(property)
        {
            case "1":
                m_objEmptyBk.GetComponent<UISprite>().spriteName = "fuwen_kuang_purple";
                break;
            case "2":
                m_objEmptyBk.GetComponent<UISprite>().spriteName = "fuwen_kuang_blue";
                break;
            case "3":
                m_objEmptyBk.GetComponent<UISprite>().spriteName = "fuwen_kuang_green";
                break;
            case "4":
                m_objEmptyBk.GetComponent<UISprite>().spriteName = "fuwen_kuang_red";
                break;
        }
    }
    void OnClick()
    {
        // Only a slot holding a rune ID reacts; the guide system gets a ClickRune event before the
        // details open.
        if (!string.IsNullOrEmpty(m_n32ID))
        {
            Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickRune);
            IxleniaCardDetails.CreateRuneID(m_n32ID, "round_peizhifuwen", "round_queding",
                (string id, int btnid) =>
                {
                    if (btnid == 0) // 如果当前是装备符文，则默认是更换符文
                    {
                        SendMessageUpwards("OnGUIShowRunesSet");
                    }
                }
            );
        }
    }
}
