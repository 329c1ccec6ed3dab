/*
 * Shows one player's stage record (name, level and stars). When clicked, it opens the battle layer
 * to replay that record from the stored URL with GameClient's Param appended.
 */
using UnityEngine;
using LitJson;

public class ButtonStageRecord : MonoBehaviour 
{
	public UILabel m_pobjName;
	public UILabel m_pobjLevel;
	public GameObject[] m_pobjStars;
	private string m_strUrl;
	
	public void Init(JsonData data, int starCount)
	{
		m_pobjName.text = data["NickName"].ToString();
		m_pobjLevel.text = "LV." + data["Level"].ToString();
		m_strUrl = data["Url"].ToString() + GameClient.Instance.Param;
		if(starCount > m_pobjStars.Length)
		{
			starCount = m_pobjStars.Length;
		}
		// Stars are destroyed from the end down to index starCount. With 3 stars and a starCount
		// of 1, two are destroyed.
		for(int i = m_pobjStars.Length-1; i >= starCount; i--)
		{
			Destroy(m_pobjStars[i]);
		}
	}
	
	void OnClick()
	{
		UISystem.Instance.CreateLayer("Battle/BattleGround",
		(layer)=>{
			BattleGround script = layer.GetComponent<BattleGround>();
			script.StartStageRecord(m_strUrl, null);
		});
	}
}
