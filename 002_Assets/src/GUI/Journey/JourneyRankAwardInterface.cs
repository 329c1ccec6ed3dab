/*
 * Shows the journey rank reward list as a scrolling list backed by a fixed pool of ten row
 * objects. OnLoad finds the draggable panel above the grid and requests the list. OnAckGetList
 * shows the player's points, keeps the reward array, builds the ten rows and records the panel's
 * starting y. Update then compares the panel's y with last frame's; when it moves, rows that have
 * left the visible window go to the other end of the pool, are repositioned and are refilled from
 * the kept array. OnReturn steps back out of the screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class JourneyRankAwardInterface : MonoBehaviour
{
    public UIGrid m_objGrids;
    public UILabel m_labelPoints;
    public GameObject m_objJourneyRankAwardItem;
    public GameObject m_objJourneyRankAwardItem_en;
    /// <summary>
    /// Found in OnLoad as the grid's parent; Update reads the local y of its UIPanel to track
    /// scrolling.
    /// </summary>
    UIDraggablePanel m_objDraggablePanel;
    UIPanel m_objPanel;
    JsonData m_JsData;

    private class Item
    {
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    };

    /// <summary>
    /// Row pool kept sorted by m_n32Index, so the first entry is the topmost row and the last is
    /// the bottom one; Update relies on this order.
    /// </summary>
    List<Item> m_objRecords = new List<Item>();
    /// <summary>
    /// Panel y taken right after the grid is laid out; scroll offsets are measured from it.
    /// </summary>
    float m_fOrignalY;
    float m_fLastY;
    void OnLoad(UISystem.LoadOperation op)
    {
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
        // Keeps the screen in its loading state until OnAckGetList calls OnLoadOK.
        op.bInLoading = true;
        HttpClient.Instance.Request("Journey.php?do=GetRankRewardList", null, OnAckGetList);
    }
    void OnAckGetList(Response res)
    {
        // On a network or server failure the loading state is still ended before the screen steps
        // back.
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }
        // On a repeated response the old rows are destroyed and detached, so the pool restarts
        // from ten fresh rows.
        if (m_objRecords.Count != 0)
        {
            for (int i = 0; i < m_objRecords.Count; ++i)
            {
                Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_objGrids.gameObject.transform.DetachChildren();
        }
        m_labelPoints.text = res.Data["point"].ToString();
        m_JsData = res.Data["rankRewardList"];
        // Exactly ten rows are built whatever the list length; rows past the data count stay
        // inactive but still join the pool for recycling.
        for (int i = 0; i < 10; i++)
        {
            GameObject obj;
            if (GameClient.Instance.m_strLanguage == "en")
            {
                obj = Instantiate(m_objJourneyRankAwardItem_en) as GameObject;
            }
            else
            {
                obj = Instantiate(m_objJourneyRankAwardItem) as GameObject;
            }
            obj.transform.parent = m_objGrids.transform;
            obj.transform.localPosition = new Vector3(0f, 0f, 0f);
            obj.transform.localScale = Vector3.one;
            // Zero-padded names (000 to 009) keep name order the same as index order.
            obj.name = i.ToString("000");
            if (i < res.Data["rankRewardList"].Count)
            {
                obj.GetComponent<JourneyRankAwardItem>().Init(res.Data["rankRewardList"][i]);
            }
            else
            {
                obj.SetActive(false);
            }
            Item item = new Item();
            item.m_n32Index = i;
            item.m_pobjGameObject = obj;
            m_objRecords.Add(item);
        }
        m_objGrids.Reposition();

		m_fOrignalY = m_objPanel.transform.localPosition.y;
		m_fLastY = m_objPanel.transform.localPosition.y;
        UISystem.Instance.OnLoadOK(gameObject);
    }
    void Update()
    {
        //向上滑动
        if (m_objRecords.Count < 2)
        {
            return;
        }
        int n32_fCurV;
		if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
			float f_Detal = m_objPanel.transform.localPosition.y - m_fOrignalY;
            n32_fCurV = (int)(f_Detal / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            // Keeps two rows above the view: with cellHeight 100 and an offset of 550, 5 - 2 = 3,
            // so rows 0, 1 and 2 move to the bottom as 10, 11 and 12.
            n32_fCurV -= 2;
            while (m_objRecords[0].m_n32Index < n32_fCurV)
            {
                Item item = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(item);

                // Rows are placed by index, so a recycled row lands one cell below the previous
                // bottom row (y = -index * cellHeight).
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0.0f);

                // Indices outside the data, such as 12 for a 12-entry list or -1 after scrolling
                // back past the top, are hidden instead of filled.
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<JourneyRankAwardItem>().Init(m_JsData[item.m_n32Index]);
                }
            }
        }
		else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {//向下滑
			float f_Detal = m_objPanel.transform.localPosition.y - m_fOrignalY;
            n32_fCurV = (int)(f_Detal / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;

            n32_fCurV -= 2;
            // The limit is the last index the ten-row window may hold: an offset of 150 gives 1 -
            // 2 + 10 = 9, so rows 12, 11 and 10 move to the top as 2, 1 and 0.
            n32_fCurV += 10;
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > n32_fCurV)
            {
                Item item = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                item.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, item);

                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_objGrids.cellHeight, 0.0f);

                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<JourneyRankAwardItem>().Init(m_JsData[item.m_n32Index]);
                }
            }
        }
        m_fLastY = m_objPanel.transform.localPosition.y;
    
    }
    
    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }

}
