/*
 * Shows the ranking list using a fixed pool of ten recycled rows. A request asks for up to 150
 * entries, and ten rows are built, with rows beyond the data hidden. As the panel is dragged,
 * Update moves rows from one end of the pool to the other and re-inits each one with the entry at
 * its new index. Because rows are reused, the selection is kept as a uid string, so the highlight
 * follows the entry rather than the row object. The "my rank" and "top" buttons re-request the
 * list into the same handler.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class RankInterface : MonoBehaviour
{
    public  UIGrid                  m_objGrids;
    public  GameObject              m_objRankBattleTargetRecord;
    RankBattleTarget                m_objSelectRecord            = null;
    UIDraggablePanel                m_objDraggablePanel;
    UIPanel                         m_objPanel;
    JsonData                        m_JsData;

    /// <summary>
    /// Panel y right after the last load; scroll offsets are measured from here.
    /// </summary>
    float                           m_fOrignalY;
    /// <summary>
    /// Panel y at the previous Update, used to tell the scroll direction.
    /// </summary>
    float                           m_fLastY;
    
    /// <summary>
    /// Uid of the selected entry; null means nothing is selected.
    /// </summary>
    string                          m_strSelectUdid;
    List<Item>                      m_objRecords                 = new List<Item>();

    /// <summary>
    /// Pool slot pairing a row with the index of the data entry it currently shows.
    /// </summary>
    class Item
    {
        public int      m_n32Index;
        public GameObject m_pobjGameObject;
    }

    void OnLoad(UISystem.LoadOperation op)
    {
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();

        op.bInLoading = true;
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        HttpClient.Instance.Request("arena.php?do=GetRank", form, OnAckGetRank);
    }

    void OnAckGetRank(Response res)
    {
        // On failure the loading state is cleared and the screen backs out; on success OnLoadOK is
        // called at the end of the handler instead.
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        if (m_objRecords.Count != 0)
        {
            for (int i = 0; i < m_objRecords.Count; i++)
            {
                Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_objGrids.gameObject.transform.DetachChildren();
        }

        // The selection is cleared before the rows are rebuilt, so the first row's auto-click
        // selects it afresh.
        m_strSelectUdid = null;
        m_JsData = res.Data["Competitors"];
        // Exactly ten rows are always made. With 4 entries, for example, rows 0 to 3 show data and
        // rows 4 to 9 are inactive but stay in the pool.
        for (int i = 0; i < 10; i++)
        {
            GameObject obj = Instantiate(m_objRankBattleTargetRecord) as GameObject;
            obj.transform.parent = m_objGrids.transform;
            obj.transform.localPosition = new Vector3(0f, 0, 0f);
            obj.transform.localScale = Vector3.one;
            obj.name = i.ToString("000");

            if (i < res.Data["Competitors"].Count)
            {
                obj.GetComponent<RankBattleTarget>().Init(res.Data["Competitors"][i], gameObject , "RankInterface");
                if (i == 0)
                {
                    obj.GetComponent<RankBattleTarget>().OnClickRecord();
                }
            }
            else
            {
                obj.SetActive(false);
            }

            Item data = new Item();
            data.m_n32Index = i;
            data.m_pobjGameObject = obj;
            m_objRecords.Add(data);
        }
        m_objGrids.Reposition();

        // Resets the panel to its starting position and clip offset, then takes that y as the new
        // baseline for scroll tracking.
        m_objDraggablePanel.transform.localPosition = new Vector3(23.5f, -46f, 0f);
        m_objPanel.clipRange = new Vector4(0f, 0f, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;

        UISystem.Instance.OnLoadOK(gameObject);
    }

    GameObject findSelectGameObject(string uid)
    {
        // Returns null for an empty uid or when no pooled row currently shows that uid.
        if (string.IsNullOrEmpty(uid))
            return null;

        for (int i = 0; i < m_objRecords.Count; i++)
        {
            if (m_objRecords[i] == null)
                continue;
            if (uid == m_objRecords[i].m_pobjGameObject.GetComponent<RankBattleTarget>().GetUid())
            {
                return m_objRecords[i].m_pobjGameObject;
            }
        }

        return null;
    }

    public void SelectRecord(RankBattleTarget obj)
    {
        if (obj == null)
            return;
        // A previous selection is greyed only if its entry is still shown by some pooled row. A
        // recycled row already has its sprite reset by Update.
        RankBattleTarget tmpObj = obj.GetComponent<RankBattleTarget>();
        if (tmpObj.GetUid() == m_strSelectUdid)
            return;

        if (m_strSelectUdid != tmpObj.GetUid() && m_strSelectUdid != null)
        {
            GameObject tmpGObj = findSelectGameObject(m_strSelectUdid);
            if (tmpGObj)
            {
                RankBattleTarget record = tmpGObj.GetComponent<RankBattleTarget>();
                record.Cancel();
            }
        }
        m_strSelectUdid = tmpObj.GetUid();
    }

    void Update()
    {
        // The pool is empty before the first response arrives and holds ten items afterwards, so
        // this skips Update until the list has loaded.
        if (m_objRecords.Count < 2)
            return;

        // Rising panel y means scrolling further down the list. showCnt is the number of cells
        // scrolled past, less a margin of two. For example, with a cellHeight of 100 and a diff of
        // 450, showCnt is 4 - 2 = 2, so the rows at indices 0 and 1 move to the end as indices 10
        // and 11.
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            float diff = m_objPanel.transform.localPosition.y - m_fOrignalY;
            int showCnt = (int)(diff / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            
            showCnt -= 2;
            while (m_objRecords[0].m_n32Index < showCnt)
            {
                Item item = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(item);

                // A row is placed at -index * cellHeight, e.g. index 10 with a cellHeight of 100
                // sits at y -1000.
                item.m_pobjGameObject.transform.localPosition = new Vector3(0f, -item.m_n32Index * m_objGrids.cellHeight, 0f);
                // Indices outside the data are hidden rather than filled.
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<RankBattleTarget>().Init(m_JsData[item.m_n32Index], gameObject , "RankInterface");
                    RankBattleTarget record = item.m_pobjGameObject.GetComponent<RankBattleTarget>();
                    // Re-applies the highlight from the stored uid, because the row now shows a
                    // different entry.
                    if (record.GetUid() != m_strSelectUdid)
                    {
                        record.Cancel();
                    }
                    else
                    {
                        record.Active();
                    }
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            // When scrolling back, the last allowed index is showCnt - 2 + 10. For example, a diff
            // of 150 and a cellHeight of 100 give 1 - 2 + 10 = 9, so rows above index 9 move to
            // the front with the index one less than the current first row.
            float diff = m_objPanel.transform.localPosition.y - m_fOrignalY;
            int showCnt = (int)(diff / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;

            showCnt -= 2;
            showCnt += 10;
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > showCnt)
            {
                Item item = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count-1);
                item.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, item);

                item.m_pobjGameObject.transform.localPosition = new Vector3(0f, -item.m_n32Index * m_objGrids.cellHeight, 0f);
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<RankBattleTarget>().Init(m_JsData[item.m_n32Index], gameObject, "RankInterface");
                    RankBattleTarget record = item.m_pobjGameObject.GetComponent<RankBattleTarget>();
                    if (record.GetUid() != m_strSelectUdid)
                    {
                        record.Cancel();
                    }
                    else
                    {
                        record.Active();
                    }
                }
            }
        }
        
        // The last y is recorded after both branches, including when the panel did not move.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickMyRank()
    {
        // Re-requests the default ranking page; the handler rebuilds the pool and clears the
        // loading state.
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        HttpClient.Instance.Request("arena.php?do=GetRank", form, OnAckGetRank);
        UISystem.Instance.ShowLoading(gameObject);
    }

    void OnClickTop()
    {
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        // Asks for ranks starting at 1 and uses the same handler as the default list.
        form.AddField("StartRank", "1");

        HttpClient.Instance.Request("arena.php?do=GetRankUsers", form, OnAckGetRank);
        UISystem.Instance.ShowLoading(gameObject);
    }


}
