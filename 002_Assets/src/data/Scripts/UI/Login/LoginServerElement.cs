/*
 * One row of the server list. setServer stores the index, id and name, applies the highlight when
 * the row is the selected server, and decides whether to show the new icon. A click on an
 * unselected row sends OnClickServerElement upward; the list then broadcasts OnSelectServer, and
 * each row compares that id with its own to switch between the lit and plain background.
 */
using UnityEngine;

public class LoginServerElement : MonoBehaviour
{
    public UISprite m_sprBackground;
    public UILabel m_labelServerName;
    public UISprite m_sprNew;

    /// <summary>
    /// Tracks which background is showing, so OnClick can ignore clicks on the row that is already
    /// selected.
    /// </summary>
    bool m_bIsSelect;
    int m_n32Index = -1;
    string m_strID = string.Empty;
    // Use this for initialization
    void Start()
    {
        UISprite[] objUISprites = gameObject.transform.GetComponentsInChildren<UISprite>();

        foreach (UISprite sp in objUISprites)
        {
            if (sp.atlas.name != "ui_text")
                continue;

            sp.MakePixelPerfect();
        }
    }

    public void setServer(int index, string id, string name, bool isSelect)
    {
        m_n32Index = index;
        m_strID = id;
        m_labelServerName.text = name;

        if (isSelect)
        {
            OnSelectServer(m_strID);
        }

        // On TXWY the new icon marks index 0, the server MasterInit moved there from the end of
        // its list; on other platforms ShowNewIcon decides.
        if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY))
        {
            if (m_n32Index == 0)
            {
                m_sprNew.gameObject.SetActive(true);
            }
            else
            {
                m_sprNew.gameObject.SetActive(false);
            }
        }
        else
        {
            ShowNewIcon();
        }
    }

    /// <summary>
    /// The icon is hidden first and shown only in SPP mode when this row's id equals the SPP
    /// CommendServer id; a row with an empty id never shows it.
    /// </summary>
    void ShowNewIcon()
    {
        m_sprNew.gameObject.SetActive(false);
        if (string.IsNullOrEmpty(m_strID))
        {
            return;
        }

        if (GameClient.Instance.isSpp)
        {
            string newServer = Renbemex.SPP.CommendServer;
            if (newServer != null && newServer.Equals(m_strID))
            {
                m_sprNew.gameObject.SetActive(true);
            }
        }

    }
    /// <summary>
    /// Clicking the row that is already selected sends nothing.
    /// </summary>
    void OnClick()
    {
        if (!m_bIsSelect)
            SendMessageUpwards("OnClickServerElement", m_strID);
    }

    /// <summary>
    /// Called both by setServer and by the list's broadcast; any id other than this row's clears
    /// the highlight.
    /// </summary>
    void OnSelectServer(string id)
    {
        if (id.Equals(m_strID))
        {
            m_bIsSelect = true;
            m_sprBackground.spriteName = "itembox_light";
        }
        else
        {
            m_bIsSelect = false;
            m_sprBackground.spriteName = "itembox";
        }
    }
}
