/*
 * Requests a stage's strategy records from the server and lists each one as a record button in a
 * grid, passing on the star count given to Init. If the request fails, the window closes.
 */
using UnityEngine;
using LitJson;

// Battle records of other players on a stage ("MapStage/StageRecord"), each one replayable.
public class StageRecordUI : MonoBehaviour
{
    public UIGrid m_pobjGrid = null;
    public GameObject m_pobjRecordPrefab = null;

    private int m_n32StarCount = 0;

    void OnLoad(UISystem.LoadOperation op)
    {
        // Marks the window as loading; OnGetRecord ends that with OnLoadOK whether or not the
        // request succeeded.
        op.bInLoading = true;
    }

    public void Init(string strStageID, int n32StarCount)
    {
        m_n32StarCount = n32StarCount;

        WWWForm form = new WWWForm();
        form.AddField("MapStageDetailId", strStageID);
        HttpClient.Instance.Request("mapstage.php?do=GetStrategy", form, OnGetRecord);
    }

    private void OnGetRecord(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        for (int i = 0; i < ret.Data.Count; i++)
        {
            GameObject pobjRecord = Instantiate(m_pobjRecordPrefab) as GameObject;
            pobjRecord.transform.parent = m_pobjGrid.transform;
            pobjRecord.transform.localPosition = Vector3.zero;
            pobjRecord.transform.localScale = Vector3.one;
            // Names are zero-padded to three digits, "000", "001", so their text order matches
            // index order up to 999.
            pobjRecord.name = i.ToString("000");
            pobjRecord.GetComponent<ButtonStageRecord>().Init(ret.Data[i], m_n32StarCount);
        }
        m_pobjGrid.Reposition();
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
