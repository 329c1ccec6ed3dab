/*
 * Builds the list window for timed online rewards and keeps it in step with the countdown button
 * that opened it. Init stores that button, requests the activity list from the server and shows a
 * loading mask. The reply handler creates one grid entry per activity and remembers the first
 * still-counting entry in m_strShowCDId. When the countdown ends, RefreshItem enables that entry's
 * receive button. When an entry reports a claim, RefreshAwardItemState updates the recorded states
 * and asks the button to reload its status.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShowCDAwardUI : MonoBehaviour
{
    public UIGrid m_objGrids;
    public GameObject m_objAwardRecordPrefab;
    string m_strShowCDId;
    /// <summary>
    /// Set by Init; RefreshAwardItemState calls its Refresh after a claim.
    /// </summary>
    ShowCDAward m_showCSAwardBtn;

    /// <summary>
    /// One id/status pair per server entry, in server order; a repeated reply appends instead of
    /// replacing.
    /// </summary>
    List<KeyValuePair<string, string>> m_dictAllAwardsState = new List<KeyValuePair<string, string>>();
    /// <summary>
    /// Maps activity id to its grid object; a duplicate id keeps the last object created.
    /// </summary>
    Dictionary<string, GameObject> m_dictItemObjs = new Dictionary<string, GameObject>();

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init(ShowCDAward award)
    {
        m_showCSAwardBtn = award;
        // The list is built only in OnGetRewardList, which also removes the loading mask shown
        // next.
        HttpClient.Instance.Request("onlineReward.php?do=GetActInfo", null, OnGetRewardList);
        UISystem.Instance.ShowLoading(gameObject);
    }

    void OnGetRewardList(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        Debug.Log(ret.Data.ToJson());
        if (ret.Success)
        {
            m_strShowCDId = null;
            int i32Size = ret.Data["actInfo"].Count;
            for (int i = 0; i < i32Size; ++i)
            {
                GameObject obj = (GameObject)Instantiate(m_objAwardRecordPrefab);
                obj.transform.parent = m_objGrids.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;

                // The four-digit name groups entries by status when ordered by name: for i = 3,
                // status "1" gives "0003", "2" gives "1003" and "0" gives "2003". Any other status
                // leaves the prefab's own name.
                if (ret.Data["actInfo"][i]["status"].ToString() == "0")
                {
                    obj.name = ((int)(i + 2000)).ToString("0000");
                }
                else if (ret.Data["actInfo"][i]["status"].ToString() == "1")
                {
                    obj.name = ((int)(i)).ToString("0000");
                }
                else if (ret.Data["actInfo"][i]["status"].ToString() == "2")
                {
                    obj.name = ((int)(i + 1000)).ToString("0000");
                }

                m_dictItemObjs[ret.Data["actInfo"][i]["id"].ToString()] = obj;

                CDAwardPrefab comCDPrefab = obj.GetComponent<CDAwardPrefab>();
                comCDPrefab.Init(ret.Data["actInfo"][i], this, i);


                // Only the first status "2" entry is kept, so RefreshItem later enables just that
                // one.
                if (ret.Data["actInfo"][i]["status"].ToString() == "2" && m_strShowCDId == null)
                {
                    m_strShowCDId = ret.Data["actInfo"][i]["id"].ToString();
                }
                m_dictAllAwardsState.Add(new KeyValuePair<string, string>(ret.Data["actInfo"][i]["id"].ToString(), ret.Data["actInfo"][i]["status"].ToString()));
            }
            m_objGrids.Reposition();
        }
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Has no caller in this class; its name matches the message the countdown button broadcasts
    /// when its timer reaches zero.
    /// </summary>
    void RefreshItem()
    {
        if (m_strShowCDId != null && m_dictItemObjs.ContainsKey(m_strShowCDId))
        {
            m_dictItemObjs[m_strShowCDId].GetComponent<CDAwardPrefab>().SetRecvBtnActive();
        }
    }

    /// <summary>
    /// Replaces the stored state of each entry with this id by the name of HaveReceive. It then
    /// sets m_strShowCDId to the last entry whose state equals the name of NotReceive, keeping the
    /// old id if none matches.
    /// </summary>
    public void RefreshAwardItemState(string id)
    {
        for (int i = 0; i < m_dictAllAwardsState.Count; ++i)
        {
            if (m_dictAllAwardsState[i].Key == id)
            {
                m_dictAllAwardsState[i] = new KeyValuePair<string, string>(m_dictAllAwardsState[i].Key, CDAwardPrefab.StateType.HaveReceive.ToString());
            }
        }

        foreach (var key in m_dictAllAwardsState)
        {
            if (key.Value == CDAwardPrefab.StateType.NotReceive.ToString())
                m_strShowCDId = key.Key;
        }

        m_objGrids.Reposition();
        m_showCSAwardBtn.Refresh();
    }
}
