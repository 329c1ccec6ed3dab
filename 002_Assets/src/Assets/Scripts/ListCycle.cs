/*
 * Shows a list of any length with a fixed pool of ten prefab rows under an NGUI grid. Init builds
 * the pool and fills each row whose index is below the count through the callback. Update compares
 * the panel's y position with the last one seen and moves rows from one end of the pool to the
 * other. Each moved row gets the next index, a position computed from cellHeight, and a callback
 * if the index lies in [0, count). m_objRecords stays in ascending order of consecutive indices.
 */
using UnityEngine;
using System.Collections.Generic;

//循环列表
public class ListCycle : MonoBehaviour
{
    public UIGrid m_objGrids;
    /// <summary>
    /// Clip range saved at the end of Init; Clear and ScrolUp restore it.
    /// </summary>
    Vector4 clipRange;
    /// <summary>
    /// Panel y at Init; Update measures scroll distance from this baseline.
    /// </summary>
    float m_fOrignalY;
    /// <summary>
    /// Last panel y seen, which Update uses to tell scroll direction.
    /// </summary>
    float m_fLastY;
    int m_n32Count;
    UIPanel m_objPanel;
    UIDraggablePanel m_objDraggablePanel;
    public GameObject m_objPrefab;
    class Item
    {
        /// <summary>
        /// Index into the full data; when it is negative or at least the count, the row is hidden.
        /// </summary>
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    }
    List<Item> m_objRecords = new List<Item>();
    UpdateCallback m_UpdateCallback;

    public delegate void UpdateCallback(int index, GameObject change);

    /// <summary>
    /// The grid's parent must carry both a UIDraggablePanel and a UIPanel. Clear runs first so a
    /// second Init replaces the old pool.
    /// </summary>
    public void Init(int count, UpdateCallback callback)
    {
        Clear();
        m_UpdateCallback = callback;
		m_n32Count = count;
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
        // The pool is always ten rows. With a count of 3, rows 3..9 are created but left inactive.
        for (int i = 0; i < 10; ++i)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(m_objPrefab);
            obj.transform.parent = m_objGrids.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = Vector3.one;
            obj.name = i.ToString("000");

            if (i < m_n32Count)
            {
                m_UpdateCallback(i, obj);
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

        m_objDraggablePanel.transform.localPosition = Vector3.zero;
        // Only the clip x is reset to 0; y, z and w keep their current values.
        m_objPanel.clipRange = new Vector4(0, m_objPanel.clipRange.y, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        clipRange = m_objPanel.clipRange;
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;

        UISystem.Instance.OnLoadOK(gameObject);
    }
    /// <summary>
    /// Does nothing before the first Init, since no rows exist and the panel references are still
    /// unset.
    /// </summary>
    public void Clear()
    {
        if (m_objRecords.Count == 0)
        {
            return;
        }
        m_objDraggablePanel.transform.localPosition = Vector3.zero;
        m_objPanel.clipRange = clipRange;
        m_fLastY = m_fOrignalY;
        if (m_objRecords.Count == 0)
        {
            return;
        }
        for (int i = 0; i < m_objRecords.Count; ++i)
        {
            Destroy(m_objRecords[i].m_pobjGameObject);
        }
        m_objRecords.Clear();
        // Destroy takes effect only at the end of the frame, so detaching removes the old rows
        // from the grid before Init adds new ones.
        m_objGrids.gameObject.transform.DetachChildren();
    }
    void Update()
    {
        // Does no work until Init has built the pool.
        if (m_objRecords.Count < 2)
        {
            return;
        }
        int TempNum;
        // The panel moved up, so rows that scrolled past the top are recycled to the bottom.
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            float TempDistance = m_objPanel.transform.localPosition.y - m_fOrignalY;

            TempNum = (int)(TempDistance / m_objGrids.cellHeight);

            m_fLastY = m_objPanel.transform.localPosition.y;
            // Keeps two rows above the visible top as a buffer. With cellHeight 100 and a distance
            // of 550: 5 - 2 = 3, so indices 0, 1 and 2 become 10, 11 and 12 at y -1000, -1100 and
            // -1200.
            TempNum -= 2;

            while (m_objRecords[0].m_n32Index < TempNum)
            {
                Item TempItem = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                TempItem.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(TempItem);
                TempItem.m_pobjGameObject.transform.localPosition = new Vector3(0, -TempItem.m_n32Index * m_objGrids.cellHeight, 0);
                if (TempItem.m_n32Index >= m_n32Count || TempItem.m_n32Index < 0)
                {
                    TempItem.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    TempItem.m_pobjGameObject.SetActive(true);
                    m_UpdateCallback(TempItem.m_n32Index, TempItem.m_pobjGameObject);
                }

            }


        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            // Scrolling down, the highest index kept is the top row minus two, plus ten. From rows
            // 3..12 at a distance of 50: 0 - 2 + 10 = 8, so 12, 11, 10 and 9 become 2, 1, 0 and
            // -1, and row -1 is hidden.
            float TempDistance = m_objPanel.transform.localPosition.y - m_fOrignalY;

            TempNum = (int)(TempDistance / m_objGrids.cellHeight);

            m_fLastY = m_objPanel.transform.localPosition.y;
            TempNum -= 2;
            TempNum += 10;

            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > TempNum)
            {
                Item TempItem = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                TempItem.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, TempItem);
                TempItem.m_pobjGameObject.transform.localPosition = new Vector3(0, -TempItem.m_n32Index * m_objGrids.cellHeight, 0);
                if (TempItem.m_n32Index >= m_n32Count || TempItem.m_n32Index < 0)
                {
                    TempItem.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    TempItem.m_pobjGameObject.SetActive(true);
                    m_UpdateCallback(TempItem.m_n32Index, TempItem.m_pobjGameObject);
                }

            }


            
        }


        // Records the position even when it did not change, so the next frame compares against it.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }
    public void ScrolBottom()
    {
        // Acts only when the rows do not fit the clip height. With count 20, w 500 and cellHeight
        // 100, five rows fit, so the panel moves up by 100*(20-5)=1500 and the clip y moves down
        // by the same amount to stay in place on screen.
        if(m_n32Count > m_objPanel.clipRange.w/m_objGrids.cellHeight)
	    {
		    m_objPanel.transform.localPosition = new Vector3(m_objPanel.transform.localPosition.x, m_objGrids.cellHeight*(m_n32Count-m_objPanel.clipRange.w/m_objGrids.cellHeight), m_objPanel.transform.localPosition.z);
		    m_objPanel.clipRange = new Vector4(m_objPanel.clipRange.x,m_objPanel.clipRange.y - m_objGrids.cellHeight*(m_n32Count-m_objPanel.clipRange.w/m_objGrids.cellHeight),
			    m_objPanel.clipRange.z,m_objPanel.clipRange.w);
			// Calls Update right away so the rows for the new position are placed without waiting
			// a frame.
			Update ();
	    }
    }
    public void ScrolUp()
    {
        if (m_n32Count > m_objPanel.clipRange.w / m_objGrids.cellHeight)
        {
            // Sets the panel y to 0 and restores the clip range saved in Init.
            m_objPanel.transform.localPosition = new Vector3(m_objPanel.transform.localPosition.x, 0, m_objPanel.transform.localPosition.z);
            m_objPanel.clipRange = clipRange;
            Update();
        }
    }
}
