/*
 * Shows the token ranking list using a recycled pool of ten row objects. OnLoad marks the screen
 * as loading and requests the rank list. OnAckRank stores the ranks, builds the rows and reports
 * the load done, or leaves the screen if the request failed. Update then watches the scrolled
 * panel's y position and moves rows from one end of the pool to the other, giving each a new rank
 * index and position. That way ten objects can show a longer list. OnClickTop resets the pool to
 * indices 0 to 9 and returns the panel to its starting position.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class TokenRankInterface : MonoBehaviour 
{
    /// <summary>
    /// Pairs a pooled row object with the rank index it currently shows. The index may fall outside
    /// the data; the row is then hidden.
    /// </summary>
    private class Item
    {
        public int m_n32Index = 0;
        public GameObject m_pobjGameObject = null;
    }

    public UIGrid m_Grid;

    public UILabel m_labelTokens;
    public UILabel m_labelCash;
    private GameObject[] m_objs;
    private JsonData m_JsData;
    private UIDraggablePanel m_objDraggablePanel = null;
    private UIPanel m_objPanel = null;
    /// <summary>
    /// Panel y recorded after the rows are built; Update measures scroll offsets from it.
    /// </summary>
    private float m_fOrignalY = 0;
    private float m_fLastY = 0;
    /// <summary>
    /// The pool is ordered by index with the lowest first, and the recycling loops in Update rely
    /// on that order.
    /// </summary>
    private List<Item> m_objRecords = new List<Item>();

    void OnLoad(UISystem.LoadOperation op)
    {
        m_objDraggablePanel = m_Grid.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
        
        m_labelTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();
        m_labelCash.text = UserData.Instance.Info.Cash.ToString();

        // Keeps the screen in its loading state until OnAckRank calls OnLoadOK.
        op.bInLoading = true;

        WWWForm form = new WWWForm();
        
        form.AddField("type", "0");
        form.AddField("suid", Singleton<PlayGroundData>.Instance.m_strSuid);
        HttpClient.Instance.Request2("roulette.php?do=getRankList", form, OnAckRank);
    }

    void OnAckRank(Response2 res)
    {
        if(!res.Success)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        // A repeated response discards the previous rows before new ones are built.
        if (m_objRecords.Count != 0)
        {
            for (int i = 0; i < m_objRecords.Count; ++ i)
            {
                GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();

            m_Grid.gameObject.transform.DetachChildren();
        }

        Singleton<PlayGroundData>.Instance.m_n32Tokens = int.Parse(res.Data["leftToken"].ToString());
        m_JsData = res.Data["ranks"];
        
        // Only ten row objects are made, whatever the rank count. Rows past the end of the data
        // are created hidden and are kept in the pool for recycling.
        for (int i = 0; i < 10; ++i )
        {
            ResourceSystem.Load("GUI/PlayGround/TokenRankTargetPrefab",
                delegate(Object prefab)
                {
                    GameObject go = GameObject.Instantiate(prefab) as GameObject;
                    go.transform.parent = m_Grid.gameObject.transform;
                    // Zero-padded names such as "007" sort in index order.
                    go.name = i.ToString("000");
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = new Vector3(0, 0, -2);
                    if (i < res.Data["ranks"].Count)
                    {
                        go.GetComponent<TokenRankTargetPrefab>().Init(this, res.Data["ranks"][i]);
                    }
                    else
                    {
                        go.SetActive(false);
                    }

                    Item item = new Item();
                    item.m_n32Index = i;
                    item.m_pobjGameObject = go;
                    m_objRecords.Add(item);
                });
        }
        m_Grid.Reposition();

        // Both the origin and the last seen y start at the current panel position, so Update sees
        // no scroll yet.
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
        UISystem.Instance.OnLoadOK(this.gameObject);
    }

    void Update()
    {
        m_labelTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();
        m_labelCash.text = UserData.Instance.Info.Cash.ToString();

        // Recycling needs at least two rows so it can read both ends of the pool.
        if (m_objRecords.Count < 2)
        {
            return;
        }

        int nChange = 0;

        // The panel moving up brings later ranks into view. The offset in whole cells, less a
        // two-row margin, is the lowest index to keep. With cellHeight 100 and an offset of 550,
        // (int)5.5 - 2 = 3, so the rows at indices 0, 1 and 2 move to the end as 10, 11 and 12,
        // each placed at -index * cellHeight.
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            float fChanged = m_objPanel.transform.localPosition.y - m_fOrignalY;
            nChange = (int)(fChanged / m_Grid.cellHeight);

            m_fLastY = m_objPanel.transform.localPosition.y;
            nChange -= 2;
            
            while (m_objRecords[0].m_n32Index < nChange)
            {
                Item item = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                item.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_Grid.cellHeight, 0);
                // An index below zero or past the end of the data leaves the row hidden, so the
                // data is not read.
                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<TokenRankTargetPrefab>().Init(this, m_JsData[item.m_n32Index]);
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            // The panel moving down brings earlier ranks back. The highest index to keep is the
            // cell offset minus 2 plus 10. An offset of 250 gives 2 - 2 + 10 = 10, so with rows 3
            // to 12 the rows 12 and 11 move to the front as 2 and 1.
            float fChanged = m_objPanel.transform.localPosition.y - m_fOrignalY;
            nChange = (int)(fChanged / m_Grid.cellHeight);

            m_fLastY = m_objPanel.transform.localPosition.y;
            nChange -= 2;
            nChange += 10;

            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > nChange)
            {
                Item item = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                item.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, item);
                item.m_pobjGameObject.transform.localPosition = new Vector3(0, -item.m_n32Index * m_Grid.cellHeight, 0);

                if (item.m_n32Index >= m_JsData.Count || item.m_n32Index < 0)
                {
                    item.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    item.m_pobjGameObject.SetActive(true);
                    item.m_pobjGameObject.GetComponent<TokenRankTargetPrefab>().Init(this, m_JsData[item.m_n32Index]);
                }
            }
        }

        // Updated after either branch, so the next frame compares against this frame's position.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void OnClickBack()
    {
       UISystem.Instance.Backward(this.gameObject);
    }

    void OnClickMyRank()
    {
    }

    /// <summary>
    /// Stops any running SpringPanel first so it does not pull the panel away after the reset. It
    /// expects the pool to hold the ten rows that OnAckRank builds.
    /// </summary>
    void OnClickTop()
    {
        if (m_objPanel.gameObject.GetComponent<SpringPanel>())
        {
            m_objPanel.gameObject.GetComponent<SpringPanel>().enabled = false;
        }

        for (int i = 0; i < 10; ++i)
        {
            m_objRecords[i].m_n32Index = i;
            m_objRecords[i].m_pobjGameObject.name = i.ToString("000");
            if (i < m_JsData.Count)
            {
                m_objRecords[i].m_pobjGameObject.SetActive(true);
                m_objRecords[i].m_pobjGameObject.GetComponent<TokenRankTargetPrefab>().Init(this, m_JsData[i]);
            }
            else
            {
                m_objRecords[i].m_pobjGameObject.SetActive(false);
            }
        }

        m_Grid.Reposition();
        m_objPanel.transform.localPosition = new Vector3(m_objPanel.transform.localPosition.x, m_fOrignalY, m_objPanel.transform.localPosition.z);
        // The clip offset goes back to zero together with the position, so the visible window
        // lines up with row 0 again.
        m_objPanel.clipRange = new Vector4(0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);

        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    /// <summary>
    /// Opens the add-token window as a child of this screen at local z -50.
    /// </summary>
    void OnAddToken()
    {
        ResourceSystem.Load("GUI/PlayGround/AddTokenInterface",
            delegate(Object prefab)
            {
                GameObject go = GameObject.Instantiate(prefab) as GameObject;
                go.transform.parent = this.gameObject.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0, 0, -50);
            }
        );
    }
}
