/*
 * Builds and refreshes the honor roll panel. Init requests the worship list, and OnGetHonorRoll
 * instantiates one HonorRollPrefab for each returned user under the matching slot in m_pobjItems,
 * giving slot i the type i + 1. Refresh requests the list again and re-initialises the instances
 * kept in m_pobjHonorPrefabs instead of creating new ones, so it relies on the first load having
 * filled those slots.
 */
using UnityEngine;
using LitJson;

public class HonorRollUI : MonoBehaviour {

    public Transform[] m_pobjItems = new Transform[3];
    /// <summary>
    /// Instances created by OnGetHonorRoll, indexed like m_pobjItems; Refresh reuses them.
    /// </summary>
    GameObject[] m_pobjHonorPrefabs = new GameObject[3];
    public GameObject[] buttonTag = new GameObject[1];


    public void Init()
    {
        UISystem.Instance.ShowLoading(this.gameObject);

        HttpClient.Instance.Request("worship.php?do=Get", null, OnGetHonorRoll);
        if(GameClient.Instance.m_strLanguage == "en")
        {
            
            buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(28, 28);
            
        }

    }

    void OnGetHonorRoll(Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        Debug.Log(ret.Data.ToJson());
        if (ret.Success)
        {
            int count = ret.Data["WorshipUsers"].Count;
            for (int i = 0; i < count; i++)
            {
                // Copy of the loop counter so each asynchronous load callback uses its own slot
                // index rather than the final value of i.
                int index = i;
                ResourceSystem.Load("GUI/MainInterface/HonorRoll/HonorRollPrefab", delegate(Object layer)
                {
                    GameObject item = GameObject.Instantiate(layer) as GameObject;

                    item.transform.parent = m_pobjItems[index];
                    // Local position and scale are reset after parenting so the item sits at its
                    // slot's origin at its own size.
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localScale = Vector3.one;
                    item.name = "HonorRollPrefab" + index.ToString();

                    m_pobjHonorPrefabs[index] = item;

                    HonorRollPrefab hrp = item.GetComponent<HonorRollPrefab>();
                    hrp.Init(this,ret.Data["WorshipUsers"][index], index + 1);

                });
            }
        }
    }

    public void Refresh()
    {
        UISystem.Instance.ShowLoading(this.gameObject);
        HttpClient.Instance.Request("worship.php?do=Get", null, OnRefreshHonorRoll);
    }

    void OnRefreshHonorRoll(Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        Debug.Log(ret.Data.ToJson());
        if (ret.Success)
        {
            // Returned user i updates the instance in slot i, so the reply is expected to hold no
            // more users than there are loaded slots.
            int count = ret.Data["WorshipUsers"].Count;
            for (int i = 0; i < count; i++)
            {
                var item = m_pobjHonorPrefabs[i].GetComponent<HonorRollPrefab>();
                item.Init(this,ret.Data["WorshipUsers"][i], i + 1);
            }
        }
    }



    private void OnClose()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
