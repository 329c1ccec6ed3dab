/*
 * Builds the help menu from a per-language JSON asset, with one record per entry in its "name"
 * array, and switches between that list and a detail view. OnLoad spawns the records, and each
 * record gets this menu's GameObject so it can call ShowContent back. ShowContent hides the list,
 * fills the detail label and defers a scroll reset by one tick. While the detail is open, Update
 * resizes the label and its collider. OnClickBack returns to the list, or leaves the menu when the
 * list is already showing.
 */
using UnityEngine;
using LitJson;


public class Menu_HelpInterface : MonoBehaviour
{
    public GameObject m_objHelpRecordPrefab;
    public UIGrid m_objListGrids;
    public GameObject m_objHelpRecordList;
    public GameObject m_objDetailObj;
    public StringIDLabel m_objDetailContent;
    public UILabel m_objTitle;
    public GameObject m_objContentBackground;

    // Use this for initialization
    void OnLoad(UISystem.LoadOperation op)
    {
        // The mail and rune menus set this flag to true, but here it is cleared at once. UISystem
        // is still told OnLoadOK from inside the load callback, after the records exist.
        op.bInLoading = false;

        ResourceSystem.Load("Language/help_" + Singleton<LanguageSystem>.Instance.CurrentLanguage,(asset)=>{
			TextAsset asset2 = asset as TextAsset;
			JsonData data = JsonMapper.ToObject(asset2.text);
			// The text asset is unloaded right after parsing because only the JsonData is kept.
			Resources.UnloadAsset(asset2);
			for (int i = 0; i < data["name"].Count; i++) {
                GameObject obj = Instantiate(m_objHelpRecordPrefab) as GameObject;
                obj.transform.parent = m_objListGrids.gameObject.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(0, 0, 0);
                // Zero-padded names (index 7 gives "0007") sort in the same order as the JSON
                // entries.
                obj.name = i.ToString("0000");

                obj.GetComponent<HelpRecord>().Init(data["name"][i], gameObject);
            }

            m_objListGrids.Reposition();
            UISystem.Instance.OnLoadOK(gameObject);
        });
    }

    public void ShowContent(string content, string title)
    {
        m_objHelpRecordList.SetActive(false);
        m_objDetailObj.SetActive(true);
        // Doubling each CRLF leaves a blank line between paragraphs: "a\r\nb" becomes
        // "a\r\n\r\nb".
        m_objDetailContent.text = content.Replace("\r\n", "\r\n\r\n");
        m_objTitle.text = title;

        // The panel position is reset on the next tick, after this frame's text change.
        GameClient.Instance.NextTick(new Callback(ResetContentPos));
    }

    void Update()
    {
        if (m_objDetailObj.activeSelf)
        {
            // The width leaves room for the label's x offset plus a 10-unit margin. A background
            // scale of 500 and a label x of 20 give 470.
            m_objDetailContent.lineWidth = (int)(m_objContentBackground.transform.localScale.x - m_objDetailContent.gameObject.transform.localPosition.x - 10);

            BoxCollider collider = m_objDetailContent.transform.gameObject.GetComponent<BoxCollider>();
            // Collider size is in the label's local space, so the background width is divided by
            // the label scale. The height comes from the text's relative height times that scale.
            collider.size = new Vector3(m_objContentBackground.transform.localScale.x / m_objDetailContent.transform.localScale.x, m_objDetailContent.relativeSize.y * m_objDetailContent.transform.localScale.y, collider.size.z);
            // A center at half size on +x and -y puts the box corner at the label's origin and
            // extends it right and down.
            collider.center = new Vector3(collider.size.x / 2, -collider.size.y / 2, collider.center.z);
        }
    }

    void ResetContentPos()
    {
        m_objDetailContent.gameObject.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    void OnClickBack()
    {
        if (m_objDetailObj.activeSelf)
        {
            m_objHelpRecordList.SetActive(true);
            m_objDetailObj.SetActive(false);
            m_objDetailContent.text = string.Empty;
            m_objTitle.text = string.Empty;
        }
        else
            UISystem.Instance.Backward(gameObject);
    }
}
