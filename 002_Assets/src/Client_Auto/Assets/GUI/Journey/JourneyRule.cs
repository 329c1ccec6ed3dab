/*
 * A rules popup. Init requests the rules and shows a loading indicator, and the reply clears it.
 * On failure the popup destroys itself; otherwise CreateItem adds one card per "actCards" entry to
 * the grid. Closing destroys the popup and asks a parent JourneyShow to refresh.
 */
using UnityEngine;

public class JourneyRule : MonoBehaviour 
{
    public UIGrid m_ItemGrid;
    public GameObject ruleObj;
    void Start()
    {
        // In English the rule label gets a smaller font and a fixed position.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            StringIDLabel stryplayerCount = ruleObj.GetComponent<StringIDLabel>();
            stryplayerCount.FontSize = new Vector2(20f, 20f);
            stryplayerCount.gameObject.transform.localPosition = new Vector3(-325.0f, 140.0f, -3.0f);
        }
    }
    public void Init()
    {
        HttpClient.Instance.Request("Journey.php?do=GetRules", null, OnAckGetRule);
        UISystem.Instance.ShowLoading(null);
    }

    void OnAckGetRule(Response res)
    {
        UISystem.Instance.OnLoadOK(null);
        if(res.NetError || !res.Success)
        {
            Destroy(gameObject);
            return;
        }
        CreateItem(res.Data);       
    }
    public void CreateItem(LitJson.JsonData data)
    {
        if (data.Contains("actCards"))
        {
            for (int i = 0; i < data["actCards"].Count; i++)
            {
                // The load callback may run after the loop has moved on, and C# shares one
                // variable for all iterations of a for loop, so each callback needs its own copy
                // of the index.
                int j = i;

                ResourceSystem.Load("GUI/Journey/JourneyCard", delegate (UnityEngine.Object prefab)
                {
                    GameObject obj = Instantiate(prefab) as GameObject;
                    obj.transform.parent = m_ItemGrid.gameObject.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = new Vector3(0, 0, -5);
                    // Zero-padded names keep alphabetical order equal to index order up to 999,
                    // for example "002" before "010".
                    obj.name = j.ToString("000");

                    JourneyCard item = obj.GetComponent<JourneyCard>();
                    item.Init(data["actCards"][j].ToString());
                });
            }
            m_ItemGrid.Reposition();
        }      
    }

    void OnClickClose()
    {
        // Destroy is deferred to the end of the frame, so the parent lookups below still work.
        Destroy(gameObject);

        if (GameClient.Instance.m_strLanguage == "en")
        {
            if (gameObject.transform.parent.GetComponent("JourneyShow") != null)
            {
                gameObject.transform.parent.GetComponent<JourneyShow>().RefreshJourneyInfo();
            }
        }
        else 
        {
            if (gameObject.transform.parent.GetComponent("JourneyShow") != null)
            {
                gameObject.transform.parent.GetComponent<JourneyShow>().RefreshJourneyInfo();
            }
        }
    }
}
