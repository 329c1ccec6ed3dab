/*
 * Fetches a rank list over HTTP and shows it in a scrolling grid that reuses ten row objects.
 * OnLoad and the Top and MyRank buttons send requests whose replies go to OnAckGetRank, which
 * rebuilds the rows, fills them from the stored JSON list and resets the scroll panel. Update then
 * follows the panel's vertical movement and moves rows from one end of m_objRecords to the other,
 * giving each a new data index, position and content. SelectRecord keeps one selected uid and
 * resets the previously selected row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class JourneyRankInterface : MonoBehaviour {
    public UIGrid m_objGrids = null;
    public GameObject m_objJourneyRankItem = null;

    /// <summary>
    /// Pairs a pooled row with the data index it currently shows; m_objRecords stays sorted by that
    /// index, so the first and last entries are the top and bottom rows.
    /// </summary>
    private class Item {
        public int m_n32Index = 0;
        public GameObject m_pobjGameObject = null;
    }

    private List<Item> m_objRecords = new List<Item>();
    private JourneyRankItem m_objSelectRecord = null;
    private UIDraggablePanel m_objDraggablePanel = null;
    private UIPanel m_objPanel = null;

    private JsonData m_JsData;
    private float m_fOrignalY;
    private float m_fLastY;

    private string m_strSelectUdid = null;

    void OnLoad(UISystem.LoadOperation op) {
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();

        op.bInLoading = true;
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        form.AddField("StartRank", "1");

        HttpClient.Instance.Request("Journey.php?do=GetRandList", form, OnAckGetRank);
    }

    void OnAckGetRank(Response res) {
        if (res.NetError || !res.Success) {
            UISystem.Instance.OnLoadOK(gameObject); UISystem.Instance.Backward(gameObject);
            return;
        }

        // Unity's Destroy only takes effect at the end of the frame, so DetachChildren removes the
        // old rows from the grid now; otherwise the Reposition call below would still lay them
        // out.
        if (m_objRecords.Count != 0) {
            for (int i = 0; i < m_objRecords.Count; ++i) {
                Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_objGrids.gameObject.transform.DetachChildren();
        }

        m_strSelectUdid = null;

        m_JsData = res.Data["rankList"];

        // Exactly ten rows are built whatever the list size; rows past the list are hidden, and
        // Update later scrolls these same objects through the rest of the list.
        for (int i = 0; i < 10; ++i) {
            GameObject pobjItem = Instantiate(m_objJourneyRankItem) as GameObject;
            pobjItem.transform.parent = m_objGrids.transform;
            pobjItem.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            pobjItem.transform.localScale = Vector3.one;
            pobjItem.name = i.ToString("000");

            if (i < res.Data["rankList"].Count) {
                pobjItem.GetComponent<JourneyRankItem>().Init(
                        res.Data["rankList"][i],
                        gameObject);

                if (i == 0) {
                    pobjItem.GetComponent<JourneyRankItem>().OnClickRecord();
                }
            } else {
                pobjItem.SetActive(false);
            }
            Item item = new Item();
            item.m_n32Index = i;
            item.m_pobjGameObject = pobjItem;
            m_objRecords.Add(item);
        }
        m_objGrids.Reposition();

        // Puts the panel back at its start offset and zeroes the clip offset so a fresh list
        // begins at the top; m_objPanel sits on the same object as the draggable panel, so the Y
        // read below is this reset value and becomes the scroll baseline.
        m_objDraggablePanel.transform.localPosition = new Vector3(0.0f, 70.3f, 0.0f);
        m_objPanel.clipRange = new Vector4(0.0f, 0.0f, m_objPanel.clipRange.z, m_objPanel.clipRange.w);

        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;

        UISystem.Instance.OnLoadOK(gameObject);
    }

    /// <summary>
    /// Searches only the pooled rows, so a uid whose row has since been reused for another record
    /// is not found and null is returned.
    /// </summary>
    private GameObject findSelectGameObject(string uid) {
        if (string.IsNullOrEmpty(uid)) {
            return null;
        }

        for (int i = 0; i < m_objRecords.Count; ++i) {
            if (m_objRecords[i] == null) {
                continue;
            }

            if (uid == m_objRecords[i].m_pobjGameObject.GetComponent<JourneyRankItem>().GetUid()) {
                return m_objRecords[i].m_pobjGameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Does nothing if the uid is already selected; otherwise calls Cancel on the row still showing
    /// the old uid, if there is one, and stores the new uid.
    /// </summary>
    public void SelectRecord(JourneyRankItem obj) {
        if (obj == null) {
            return;
        }

        JourneyRankItem record = obj.GetComponent<JourneyRankItem>();

        if (record.GetUid() == m_strSelectUdid) {
            return;
        }

        if (m_strSelectUdid != record.GetUid()
                && m_strSelectUdid != null) {
            GameObject go = findSelectGameObject(m_strSelectUdid); 
            if (go) {
                JourneyRankItem ritem = go.GetComponent<JourneyRankItem>();
                ritem.Cancel();
            }
        }

        m_strSelectUdid = record.GetUid();
    }
    void Update() {
        // Both loops below read the first and last entries after removing one, so at least two
        // rows are needed; this also skips work before the first reply.
        if (m_objRecords.Count < 2) {
            return;
        }

        int n32Index;
        // Panel moved up. Example: cellHeight 100 and y 450 give 4 - 2 = 2, so rows with indices 0
        // and 1 are moved to the end as 10 and 11 and placed at -1000 and -1100.
        if (m_fLastY < m_objPanel.transform.localPosition.y) {
            float y = m_objPanel.transform.localPosition.y - m_fOrignalY;
            n32Index = (int)(y / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;

            n32Index -= 2;
            while (m_objRecords[0].m_n32Index < n32Index) {
                Item _tempItem = m_objRecords[0];
                m_objRecords.RemoveAt(0);

                _tempItem.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                m_objRecords.Add(_tempItem);

                _tempItem.m_pobjGameObject.transform.localPosition = new Vector3(0.0f, -_tempItem.m_n32Index * m_objGrids.cellHeight, 0.0f);

               
                    // Indices outside the JSON list hide the row instead of filling it.
                    if (_tempItem.m_n32Index >= m_JsData.Count || _tempItem.m_n32Index < 0) {
                        _tempItem.m_pobjGameObject.SetActive(false);
                    } else {
                        _tempItem.m_pobjGameObject.SetActive(true);
                        _tempItem.m_pobjGameObject.GetComponent<JourneyRankItem>().Init(
                                m_JsData[_tempItem.m_n32Index],
                                gameObject);
                    }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y) {
            float y = m_objPanel.transform.localPosition.y - m_fOrignalY;
            n32Index = (int)(y / m_objGrids.cellHeight);

            m_fLastY = m_objPanel.transform.localPosition.y;

            n32Index -= 2;
            n32Index += 10;
            while (m_objRecords[m_objRecords.Count - 1].m_n32Index > n32Index) {
                Item _tempItem = m_objRecords[m_objRecords.Count - 1];
                m_objRecords.RemoveAt(m_objRecords.Count - 1);

                _tempItem.m_n32Index = m_objRecords[0].m_n32Index - 1;
                m_objRecords.Insert(0, _tempItem);

                _tempItem.m_pobjGameObject.transform.localPosition = new Vector3(0.0f, -_tempItem.m_n32Index * m_objGrids.cellHeight, 0.0f);

                if (_tempItem.m_n32Index >= m_JsData.Count || _tempItem.m_n32Index < 0) {
                    _tempItem.m_pobjGameObject.SetActive(false);
                } else {
                    _tempItem.m_pobjGameObject.SetActive(true);
                    _tempItem.m_pobjGameObject.GetComponent<JourneyRankItem>().Init(
                            m_JsData[_tempItem.m_n32Index],
                            gameObject);
                }
            }
        }
        // Keeps m_fLastY in step every frame, including frames with no movement.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void OnClickBack() {
		UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Sends no StartRank. The reply goes to the same handler, which replaces all rows; that
    /// handler calls OnLoadOK to end the loading display and closes the interface if the request
    /// fails.
    /// </summary>
    void OnClickMyRank() {
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");

        HttpClient.Instance.Request("Journey.php?do=GetMyRandList", form, OnAckGetRank);

		UISystem.Instance.ShowLoading(gameObject);
    }

    void OnClickTop() {
        WWWForm form = new WWWForm();
        form.AddField("Amount", "150");
        form.AddField("StartRank", "1");

        HttpClient.Instance.Request("Journey.php?do=GetRandList", form, OnAckGetRank);

		UISystem.Instance.ShowLoading(gameObject);
    }

    void OnClickAwards() {
        UISystem.Instance.CreateLayer("Journey/JourneyRankAwardInterface");
    }
}
