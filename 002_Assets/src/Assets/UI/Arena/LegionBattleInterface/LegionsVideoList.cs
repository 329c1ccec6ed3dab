/*
 * Lists the battle videos of one map in a grid and opens a BattleGround layer that plays a video
 * when its row is clicked. OnLoad keeps the layer loading, Init asks the server for the map's
 * list, and the reply ends loading, going back if it failed.
 */
using UnityEngine;
using LitJson;

// Replays of the legion battles fought on a map ("Arena/LegionsBattle/VideoListInterface").
public class LegionsVideoList : MonoBehaviour
{
    public UIGrid m_pobjGrid = null;
    public GameObject m_pobjItemPrefab = null;

    void OnLoad(UISystem.LoadOperation op)
    {
        // Stays loading until OnAckVideoList calls OnLoadOK.
        op.bInLoading = true;
    }

    public void Init(string strMapId)
    {
        WWWForm form = new WWWForm();
        form.AddField("Id", strMapId);
        HttpClient.Instance.Request("legionattack.php?do=videolist", form, OnAckVideoList);
    }

    private void OnAckVideoList(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        for (int i = 0; i < ret.Data.Count; i++)
        {
            JsonData pobjVideo = ret.Data[i];
            GameObject pobjItem = Instantiate(m_pobjItemPrefab) as GameObject;
            pobjItem.transform.parent = m_pobjGrid.transform;
            pobjItem.transform.localPosition = Vector3.zero;
            pobjItem.transform.localScale = Vector3.one;
            // Zero-padded names keep name order the same as list order, e.g. 002 before 010.
            pobjItem.name = i.ToString("000");
            pobjItem.GetComponent<UILabel>().text = pobjVideo["AttackLegion"] + " VS " + pobjVideo["DefendLegion"] + "  " + pobjVideo["Time"];

            // Read per row so each click handler captures its own URL, with the client's Param
            // appended.
            string strUrl = pobjVideo["Url"].ToString() + GameClient.Instance.Param;
            UIEventListener.Get(pobjItem).onClick = delegate(GameObject go)
            {
                UISystem.Instance.CreateLayer("Battle/BattleGround", delegate(GameObject layer)
                {
                    layer.GetComponent<BattleGround>().StartStageRecord(strUrl, null);
                });
            };
        }
        m_pobjGrid.Reposition();
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
