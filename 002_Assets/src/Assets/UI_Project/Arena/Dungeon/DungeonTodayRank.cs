/*
 * Runs today's ranking screen. On load it requests the first 50 entries from rank 1 and fills a
 * ListCycle with one TodayRankTarget row per entry. The floor set by DungeonMain goes to the
 * RankAward screen. A failed request closes the screen.
 */
using UnityEngine;
using LitJson;

public class DungeonTodayRank : MonoBehaviour
{

    public ListCycle m_Cycle;
    public UIGrid m_objGrids;
    string m_strCurFloor;
    JsonData m_JsData;
	// Use this for initialization
    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;
        WWWForm form = new WWWForm();
        form.AddField("Amount", 50);
        form.AddField("StartRank", 1);
        HttpClient.Instance.Request("dungeon.php?do=GetRankUsers", form, OnGetTodayRank);
    }

    void OnGetTodayRank(Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (!res.Success || res.NetError)
        {
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        m_JsData = res.Data["Ranks"];
        // The row count is the length of the Ranks array, and each row reads its entry by the same
        // index.
        m_Cycle.Init(res.Data["Ranks"].Count, new ListCycle.UpdateCallback(this.Callback));
    }

    void Callback(int index,GameObject obj)
    {
        obj.GetComponent<TodayRankTarget>().Init(m_JsData[index]);
    }

    public void SetFloor(string floor)
    {
        // Kept as text for RankAward's label and not used for the ranking request.
        m_strCurFloor = floor;
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    void OnClickRank()
    {
        UISystem.Instance.CreateLayer("Arena/Dungeon/RankAward",
        layer =>
        {
            layer.GetComponent<RankAward>().m_labelCurFoor.text = m_strCurFloor;
        });
    }



    void OnClickHistory()
    {
        UISystem.Instance.CreateLayer("Arena/Dungeon/HistoryRank");
    }
}
