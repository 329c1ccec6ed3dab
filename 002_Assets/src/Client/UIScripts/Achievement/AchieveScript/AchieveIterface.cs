/*
 * Builds the achievement list from two chained server requests. The first reply holds every
 * achievement definition and fills a fixed slot array with one prefab record each; the second
 * holds the user's progress and marks records reached. Records are found by slot index, so the
 * slot layout built in the first handler must match the ids used in the second. The screen stays
 * in its loading state until the second reply arrives, and the label ends up as reached count over
 * total.
 */
using UnityEngine;
using LitJson;

public class AchieveIterface : MonoBehaviour
{
	GameObject[] m_objAchievement;
	public GameObject m_objAchievementPrefab;
	public UIGrid m_objListGrids;
	public UILabel m_labelCnt; // 成就完成数量
	private string totalNum;
	
	private void OnLoad(UISystem.LoadOperation op)
	{
		op.bInLoading = true;
		HttpClient.Instance.Request("achievement.php?do=GetAchievement", null, OnAckGetAchievement);
		UISystem.Instance.ShowLoading(gameObject);
	}
	
	void OnAckGetAchievement(Response res)
	{
		if (res.NetError || !res.Success)
		{
			UISystem.Instance.OnLoadOK(gameObject);
			UISystem.Instance.Backward(gameObject);
			return;
		}
		
		HttpClient.Instance.Request("achievement.php?do=GetUserAchievement", null, OnAckGetUserAchievement);
		
		// Slots 31–34, 71 and 76 are skipped and left null, so definition j lands at slot j up to
		// 30 and is shifted after that; for example j = 31 goes to slot 35 and is named 00000036.
		m_objAchievement = new GameObject[100];
		totalNum = res.Data["Achievement"].Count.ToString();
		int i = 0;
		int j = 0;
		while( j < res.Data["Achievement"].Count )
		{
			if (i > 30 && i < 35 || i == 71 || i == 76){
				++i;
				continue;
			}
			m_objAchievement[i] = Instantiate(m_objAchievementPrefab) as GameObject;
			m_objAchievement[i].transform.parent = m_objListGrids.gameObject.transform;
			m_objAchievement[i].transform.localScale = Vector3.one;
			m_objAchievement[i].transform.localPosition = new Vector3(0f, 0f, 0f);
			m_objAchievement[i].name = (i+1).ToString("00000000");
			m_objAchievement[i].GetComponent<AchieveRecord>(). Init( res.Data["Achievement"][j] );
			++i;
			++j;
		}
		m_objListGrids.Reposition();
	}
	
	void OnAckGetUserAchievement(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		
		if (res.NetError || !res.Success)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
		
		int index = 0;
		for (int i = 0; i < res.Data["Achievement"].Count; i++) {
			// Ids are one-based and slots are zero-based: AchievementId 36 maps to slot 35.
			int id = int.Parse(res.Data["Achievement"][i]["AchievementId"].ToString()) - 1;
			if (m_objAchievement[id].GetComponent<AchieveRecord>().Select(res.Data["Achievement"][i]["Num"].ToString()))
			{
				index++;
				// Drops four leading zeros, so 00000036 becomes 000036, which compares greater
				// than any unreached eight-digit name.
				m_objAchievement[id].name = "0000" + int.Parse(m_objAchievement[id].name);
			}
		}
		
		m_objListGrids.Reposition();
		m_labelCnt.text = index.ToString() + "/" + totalNum;
	}
	
    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickHelp()
    {
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", delegate(Object prefab)
				 {
					GameObject obj = Instantiate(prefab) as GameObject;
                    obj.GetComponent<HelpInfoUI>().Init(17);
					obj.transform.parent = gameObject.transform;
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = new Vector3(0,0,-500);
				 });
    }
}
