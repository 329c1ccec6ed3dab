/*
 * Drives one rune tile. Init shows the property frame with the stars and owned mark hidden. Active
 * loads the rune image, shows the stars and records the id that makes the tile clickable. The
 * two-argument Active shows the owned mark for owned runes and switches others to the grey frame.
 * Clicking an activated tile opens the card details for the recorded id.
 */
using UnityEngine;


public class RuneElement : MonoBehaviour
{
    public GameObject m_objRuneHead;
    public GameObject m_objRuneHeadMsg;

    public UITexture m_uitexRuneTex;
    public UITexture m_utFrame;
    public UISprite m_sprAccomplish;
    public CardQualityManager m_StarNumManager;

    private string m_strID = string.Empty;
 
    // Use this for initialization
    public void Init(RuneInfo runeInfo)
    {
        // Cleared so the tile ignores clicks until Active runs.
        m_strID = string.Empty;
        m_StarNumManager.setCardQuality(runeInfo.Star, CardQualityManager.IconSize.Null);
        m_StarNumManager.gameObject.SetActive(false);
        m_sprAccomplish.gameObject.SetActive(false);
        setProperty(runeInfo.Property);                       
        m_utFrame.gameObject.SetActive(true);
    }

    public void Active(RuneInfo info)
    {
        m_strID = info.RuneId;
        // The image loads through a callback, so the texture is assigned when the load completes.
        ResourceSystem.Load(Common.GetRuneImgPath(info.RuneId), (asset) =>
        {
            m_uitexRuneTex.mainTexture = asset as Texture;
        });

        m_uitexRuneTex.gameObject.SetActive(true);
        m_utFrame.gameObject.SetActive(true);
        m_StarNumManager.gameObject.SetActive(true);
    }

    public void Active(RuneInfo info, bool userHasRune)
    {
        Active(info);

        if (userHasRune)
        {
            m_sprAccomplish.gameObject.SetActive(true);
        }
        else
        {
            // Null matches no case, so runes the player lacks get the default grey frame.
            setProperty(null);
        }
    }

    void setProperty(string property)
    {
        string img = string.Empty;
        // "1" to "4" map to the four coloured scroll frames; anything else falls to the grey
        // frame.
        switch (property)
        {
            case "1":
                img = "juanzhou_purple";
                break;
            case "2":
                img = "juanzhou_blue";
                break;
            case "3":
                img = "juanzhou_green";
                break;
            case "4":
                img = "juanzhou_red";
                break;
            default:
                img = "fuwen_bk_gray";
                break;
        }

        ResourceSystem.Load("Imgs/Cards/scroll/"+ img, (asset) =>
        {
            m_utFrame.mainTexture = asset as Texture;
        });
    }

    void OnCallback(string id, int btnid)
    {

    }

    void OnClickRune()
    {
        // m_strID is set only by Active, so a tile that was only initialised does nothing on
        // click.
        if (m_strID != string.Empty)
        {
            IxleniaCardDetails.CreateBaseRuneID(m_strID, null, null, OnCallback, false);
        }
    }
}
