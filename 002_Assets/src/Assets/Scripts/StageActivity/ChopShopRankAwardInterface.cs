/*
 * Shows a server-sent rank reward list in a scrolling grid that reuses a pool of ten row objects.
 * OnLoad finds the panel behind the grid and requests the list. OnAckGetList rebuilds the pool,
 * fills the rows that have data and records the panel's starting height. Update then compares the
 * panel's height with the previous frame and moves rows that have left the view to the other end
 * of the pool, refilling them for their new index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChopShopRankAwardInterface : MonoBehaviour
{
    public UIGrid m_objGrids;
    public GameObject m_objChopShopRankAwardItem;
    private UIDraggablePanel m_objDraggablePanel;
    private UIPanel m_objPanel;
    private LitJson.JsonData m_JsData;

    private float m_fOrignalY = 0;

    private float m_fLastY = 0;

    /// <summary>
    /// Pairs a pooled row with the list index it currently shows; that index also sets the row's
    /// vertical position.
    /// </summary>
    private class Item
    {
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    }
    /// <summary>
    /// Kept in ascending, consecutive index order, so the first item is the top row and the last
    /// the bottom row; Update recycles from both ends on that basis.
    /// </summary>
    private List<Item> m_objRecords = new List<Item>();

    private void OnLoad(UISystem.LoadOperation op)
    {
        // The grid's parent must carry the UIDraggablePanel, and that object the UIPanel whose
        // position Update watches.
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();

        // Holds the loading state until OnAckGetList calls OnLoadOK.
        op.bInLoading = true;
        HttpClient.Instance.Request("devoteMazeActivity.php?do=GetRankRewardList", null, OnAckGetList);
    }

    private void OnAckGetList(Response res)
    {
        // On failure, loading is still closed before the screen backs out.
        if (res.NetError || false == res.Success)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        DebugLog.Log(res.ToJson());

        if (0 != m_objRecords.Count)
        {
            for (int i = 0; i < m_objRecords.Count; i ++)
            {
                GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_objGrids.gameObject.transform.DetachChildren();
        }

        m_JsData = res.Data["rankRewardList"];
        // Always ten rows whatever the list length; with 4 entries, rows 000-003 are filled and
        // 004-009 are hidden but kept for recycling.
        for (int i = 0; i < 10; i ++)
        {
            GameObject objDisplayer = GameObject.Instantiate(m_objChopShopRankAwardItem) as GameObject;
            objDisplayer.transform.parent = m_objGrids.transform;
            objDisplayer.transform.localPosition = new Vector3(0, 0, 0);
            objDisplayer.transform.localScale = Vector3.one;
            objDisplayer.name = i.ToString("000");

            if (i < res.Data["rankRewardList"].Count)
            {
                objDisplayer.GetComponent<ChopShopRankAwardItem>().Init(res.Data["rankRewardList"][i]);
            }
            else
            {
                objDisplayer.SetActive(false);
            }
            

            Item item = new Item();
            item.m_n32Index = i;
            item.m_pobjGameObject = objDisplayer;
            m_objRecords.Add(item);
        }
        m_objGrids.Reposition();
        // Scroll offsets in Update are measured from this height, taken after Reposition.
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
        UISystem.Instance.OnLoadOK(this.gameObject);
    }

    private void Update()
    {
        // Also keeps Update idle until a successful response has filled the pool.
        if (m_objRecords.Count < 2)
            return;

        int n32Offset;
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            float fOffset = m_objPanel.transform.localPosition.y - m_fOrignalY;
            n32Offset = (int)(fOffset / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            // Rows scrolled past, less a two-row buffer; with cellHeight 100 and a rise of 450,
            // (int)4.5 = 4 becomes 2, so rows 0 and 1 move to indexes 10 and 11.
            n32Offset -= 2;
            while (m_objRecords[0].m_n32Index < n32Offset)
            {
                Item item = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, - item.m_n32Index * m_objGrids.cellHeight, 0);
                // Indexes outside the data, including negative ones from scrolling above the
                // start, are hidden.
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<ChopShopRankAwardItem>().Init(m_JsData[item.m_n32Index]);
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            float fOffset = m_objPanel.transform.localPosition.y - m_fOrignalY;
            n32Offset = (int)(fOffset / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            n32Offset -= 2;
            // The bottom bound is the top bound plus ten; while the last row lies beyond it, it is
            // moved in front of the first row with the index one lower.
            n32Offset += 10;
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > n32Offset)
            {
                Item item = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                item.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0);
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<ChopShopRankAwardItem>().Init(m_JsData[item.m_n32Index]);
                }
            }
        }

        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    private void OnReturn()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
