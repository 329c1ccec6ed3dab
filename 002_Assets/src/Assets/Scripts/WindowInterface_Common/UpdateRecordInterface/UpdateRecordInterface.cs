/*
 * Shows the update-record window. OnLoad requests the records and keeps the load pending until the
 * reply arrives, then one Record is created per entry in a grid. Clicking a record swaps the list
 * for a detail view, which Update resizes every frame. Back returns from the detail view to the
 * list, and from the list it leaves the window.
 */
using UnityEngine;

public class UpdateRecordInterface : MonoBehaviour {

    //
    // 初始化
    //
    void OnLoad(UISystem.LoadOperation op) {
        // Marks the load as still running, so completion waits until OnAckGetUpdateRecords calls
        // OnLoadOK.
        op.bInLoading = true;
        HttpClient.Instance.Request("record.php?do=GetUpdateRecords", null, OnAckGetUpdateRecords);
        UISystem.Instance.ShowLoading(gameObject);

        // m_obj is shown for chs and cht and hidden for en; any other language leaves its state as
        // it was.
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            m_obj.SetActive(true);
        }
        else if (GameClient.Instance.m_strLanguage == "cht")
        {
            m_obj.SetActive(true);
        }
        else if (GameClient.Instance.m_strLanguage == "en")
        {
            m_obj.SetActive(false);
        } 
    }

    private void OnAckGetUpdateRecords(Response res) {
        UISystem.Instance.OnLoadOK(gameObject);

        // On a network or server failure, the window closes itself right after reporting the load
        // done.
        if (res.NetError || !res.Success) {
            UISystem.Instance.Backward(gameObject);
        } else {
            // Each entry becomes a Record child named by its zero-padded index (3 → "003", 12 →
            // "012"), so names sort in list order; an empty list adds nothing.
            if (res.Data["UpdateRecords"].Count > 0) {
                for (int i = 0; i < res.Data["UpdateRecords"].Count; i++) {
                    GameObject rcd = Instantiate(m_objRecordPrefab) as GameObject;
                    rcd.transform.parent = m_objListGrids.gameObject.transform;
                    rcd.transform.localScale = Vector3.one;
                    rcd.transform.localPosition = new Vector3(0, 0, 0);
                    rcd.name = i.ToString("000");

                    // Passes this window so that the record's click can call ShowContent.
                    rcd.GetComponent<Record>().Init(res.Data["UpdateRecords"][i], gameObject);
                }
                m_objListGrids.Reposition();
            }
        }
    }
    //
    // 显示更新记录内容
    //
    public void ShowContent(string content,string title)
    {
        m_objUpdateList.SetActive(false);
        m_objDetailObj.SetActive(true);
        // Doubles each CRLF so paragraphs get a blank line between them, e.g. "a\r\nb" becomes
        // "a\r\n\r\nb"; a lone \n is left as it is.
        m_objDetailContent.text = content.Replace("\r\n", "\r\n\r\n");
        m_objTitle.text = title;
    }

    //
    //自动调整container的collider大小
    //
    void Update()
    {
        // Runs every frame while the detail view is open. Text wraps at the background width less
        // the label's x offset and 10, e.g. 600 - 20 - 10 = 570.
        if (m_objDetailObj.activeSelf)
        {
            //自动调整换行
            m_objDetailContent.lineWidth = (int)(m_objContentBackground.transform.localScale.x - m_objDetailContent.gameObject.transform.localPosition.x - 10);
            //自动调整collider大小
            BoxCollider box = m_objDetailContent.transform.gameObject.GetComponent<BoxCollider>();
            // Width is the background width in the label's own scale (600 / 20 = 30) and height is
            // the text height; centering at half the size places the collider to the right of and
            // below the label's origin.
            box.size = new Vector3(m_objContentBackground.transform.localScale.x / m_objDetailContent.transform.localScale.x,
                                   m_objDetailContent.relativeSize.y * m_objDetailContent.transform.localScale.y,
                                   box.size.z);
            box.center = new Vector3(box.size.x / 2, -box.size.y / 2, box.center.z);
        }
    }

    //
    // 内部成员
    //
    public GameObject m_objRecordPrefab;            // 更新记录预制体
    public UIGrid m_objListGrids;                   // 更新记录列表
    public GameObject m_objUpdateList;              // 更新记录列表

    public GameObject m_obj;
    public GameObject m_objDetailObj;               // 更新记录内容背景框
    public UILabel m_objDetailContent;              // 更新记录内容
    public UILabel m_objTitle;                      // 更新记录标题
    public GameObject m_objContentBackground;       // 内容背景

    //
    // 返回
    //
    void OnClickBack()
    {
        // Back from the detail view returns to the list and clears both texts; back from the list
        // leaves the window.
        if (m_objDetailObj.activeSelf)
        {
            m_objUpdateList.SetActive(true);
            m_objDetailObj.SetActive(false);
            m_objDetailContent.text = string.Empty;
            m_objTitle.text = string.Empty;
        }
        else
        {
            UISystem.Instance.Backward(gameObject);
        }
    }
}
