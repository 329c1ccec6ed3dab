/*
 * Runs the previous ranking screen. It fetches GetOldRank and fills a ListCycle with one
 * HistoryRankTarget row per entry in Ranks. A failed request closes the screen.
 */
using UnityEngine;
using LitJson;

public class HistoryRank : MonoBehaviour {

    public ListCycle m_Cycle;
    public UIGrid m_objGrids;
    JsonData m_JsData;

    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;

        HttpClient.Instance.Request("dungeon.php?do=GetOldRank", null, OnGetRank);
    }

    void OnGetRank(Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (!res.Success || res.NetError)
        {
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        m_JsData = res.Data["Ranks"];
        m_Cycle.Init(res.Data["Ranks"].Count, new ListCycle.UpdateCallback(this.Callback));
    }

    void Callback(int index, GameObject obj)
    {
        // Row index matches the position in the stored Ranks array.
        obj.GetComponent<HistoryRankTarget>().Init(m_JsData[index]);
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
