/*
 * Lists up to 150 roulette results of type 1 in a scrolling grid that reuses ten row objects.
 * OnLoad requests the records. OnAckRank destroys old rows, saves leftToken into PlayGroundData
 * and creates ten RouletteResult rows for the first records. Update watches the panel's vertical
 * scroll and moves rows from one end of m_objRecords to the other, giving each a new data index
 * and position, so ten rows cover any number of records. OnClickTop puts the rows back on indices
 * 0 to 9 and resets the scroll.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public class RouletteRecords : MonoBehaviour
{

    /// <summary>
    /// A reused row together with the index into m_JsData that it shows.
    /// </summary>
    class Item
    {
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    };

    /// <summary>
    /// Kept in ascending m_n32Index order, so the first entry is the topmost row and the last is
    /// the bottom row.
    /// </summary>
    List<Item> m_objRecords = new List<Item>();
    RouletteInterface m_pobjParent;
    public UIGrid m_Grid;
    public UILabel m_labelTokens;
    public UILabel m_labelCash;
    GameObject[] m_objs;
    JsonData m_JsData;
    /// <summary>
    /// The panel's rest y; scroll offsets are measured from it.
    /// </summary>
    float m_fOrignalY;
    /// <summary>
    /// The panel's y from the previous frame, used to tell which way the list is moving.
    /// </summary>
    float m_fLastY;
    UIDraggablePanel m_objDraggablePanel;
    UIPanel m_objPanel;

    void OnLoad(UISystem.LoadOperation op)
    {
        m_objDraggablePanel = m_Grid.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
        m_labelTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();
        m_labelCash.text = UserData.Instance.Info.Cash.ToString();
        op.bInLoading = true;
        WWWForm wf = new WWWForm();
        wf.AddField("type", "1");
        wf.AddField("suid", Singleton<PlayGroundData>.Instance.m_strSuid);
        wf.AddField("listnum", "150");
        wf.AddField("page", "1");
        HttpClient.Instance.Request2("roulette.php?do=getRecords", wf, OnAckRank);
    }

    public RouletteInterface GetParent()
    {
        return m_pobjParent;
    }
    public void SetParent(RouletteInterface parent)
    {
        m_pobjParent = parent;
    }

    void OnAckRank(Response2 res)
    {
        if (!res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }
        // Removes rows from any earlier response so that repeated loads do not stack rows.
        if (m_objRecords.Count != 0)
        {
            for (int i = 0; i < m_objRecords.Count; i++)
            {
                GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_Grid.gameObject.transform.DetachChildren();
        }

        Singleton<PlayGroundData>.Instance.m_n32Tokens = int.Parse(res.Data["leftToken"].ToString());
        m_JsData = res.Data["records"];
        if (res.Data["records"].Count <= 0)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
                script.Init("arcade_g1_no_record", "dialog_sclose");
            });
            UISystem.Instance.Backward(gameObject);
            return;
        }
        // Always ten rows, whatever the record count; rows past the end of the data stay inactive.
        for (int i = 0; i < 10; i++)
        {
            ResourceSystem.Load("GUI/PlayGround/Roulette/RouletteResult", 
            delegate(UnityEngine.Object prefab) {
                GameObject resultobj = Instantiate(prefab) as GameObject;
                resultobj.transform.parent = m_Grid.gameObject.transform;
                resultobj.name = i.ToString("000");
                resultobj.transform.localScale = Vector3.one;
                resultobj.transform.localPosition = new Vector3(0, 0, -2);
                if (i < res.Data["records"].Count)
                {
                    resultobj.GetComponent<RouletteResult>().Init(this, res.Data["records"][i]);
                }
                else
                {
                    resultobj.SetActive(false);
                }
                Item obj = new Item();
                obj.m_n32Index = i;
                obj.m_pobjGameObject = resultobj;
                m_objRecords.Add(obj);
            });
        }
        m_Grid.Reposition();
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
        UISystem.Instance.OnLoadOK(gameObject);
    }

    void Update() 
    {
        m_labelTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();
        m_labelCash.text = UserData.Instance.Info.Cash.ToString();
        // Recycling needs at least two rows, since it reads both ends of the list.
        if (m_objRecords.Count < 2)
        {
            return;
        }
        int delta = 0;
        // When the panel's y rises, delta is the number of rows scrolled past minus a margin of
        // two. With cellHeight 100 and an offset of 550, delta is 5 - 2 = 3. Top rows with index
        // below 3 move to the end as indices 10, 11 and 12, placed at y -1000, -1100 and -1200.
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            float f =m_objPanel.transform.localPosition.y - m_fOrignalY;
            delta = (int)(f / m_Grid.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            delta = delta - 2;
            while (m_objRecords[0].m_n32Index < delta)
            {
                Item one = m_objRecords[0];
                m_objRecords.RemoveAt(0);
                one.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(one);
                one.m_pobjGameObject.transform.localPosition = new Vector3(0,-one.m_n32Index * m_Grid.cellHeight, 0);
                // Indices outside the data, past the end or below zero, hide the row instead of
                // initialising it.
                if(one.m_n32Index >= m_JsData.Count
                    || one.m_n32Index < 0)
                {
                    one.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    one.m_pobjGameObject.SetActive(true);
                    one.m_pobjGameObject.GetComponent<RouletteResult>().Init(this,m_JsData[(int)one.m_n32Index]);
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            float f = m_objPanel.transform.localPosition.y - m_fOrignalY;
            delta = (int)(f / m_Grid.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            delta = delta - 2;
            delta = delta + 10;
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > delta)
            {
                Item one = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);
                one.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, one);
                one.m_pobjGameObject.transform.localPosition = new Vector3(0, -one.m_n32Index * m_Grid.cellHeight, 0);
                if (one.m_n32Index >= m_JsData.Count
                    || one.m_n32Index < 0)
                {
                    one.m_pobjGameObject.SetActive(false);
                }
                else
                {
                    one.m_pobjGameObject.SetActive(true);
                    one.m_pobjGameObject.GetComponent<RouletteResult>().Init(this, m_JsData[(int)one.m_n32Index]);
                }
            }
        }
        // Updated on every frame, including frames where the list did not move.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickMyRank()
    {
    }

    void OnClickTop()
    {
        // Disabling the spring stops an ongoing spring motion from pulling the panel away from the
        // reset position.
        if (m_objPanel.gameObject.GetComponent<SpringPanel>())
        {
            m_objPanel.gameObject.GetComponent<SpringPanel>().enabled = false;
        }
        // Expects all ten rows to exist in m_objRecords, and gives them indices 0 to 9 in list
        // order.
        for (int i = 0; i < 10; i++)
        {
            m_objRecords[i].m_n32Index = i;
            m_objRecords[i].m_pobjGameObject.name = i.ToString("000");
            if (i < m_JsData.Count)
            {
                m_objRecords[i].m_pobjGameObject.SetActive(true);
                m_objRecords[i].m_pobjGameObject.GetComponent<RouletteResult>().Init(this, m_JsData[i]);
            }
            else
            {
                m_objRecords[i].m_pobjGameObject.SetActive(false);
            }
        }
        m_Grid.Reposition();
        m_objPanel.transform.localPosition = new Vector3(m_objPanel.transform.localPosition.x, m_fOrignalY, m_objPanel.transform.localPosition.z);
        // Zeroes the clip offset but keeps its size, so clipping matches the panel's reset
        // position.
        m_objPanel.clipRange = new Vector4(0f, 0f, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    /// <summary>
    /// Opens the same add-token overlay as a child at z -50, in front of the list.
    /// </summary>
    void OnAddToken()
    {
        ResourceSystem.Load("GUI/PlayGround/AddTokenInterface", delegate(UnityEngine.Object prefab) {
            GameObject go = Instantiate(prefab) as GameObject;
            go.transform.parent = this.gameObject.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 0, -50);
        });
    }
}
