/*
 * One entry in the battle-record list. Init shows the name and level and builds the replay URL; a
 * click opens the battle layer and plays the record from that URL.
 */
using UnityEngine;
using LitJson;

public class RecordItem : MonoBehaviour {

	public UILabel m_pobjName;
	public UILabel m_pobjLevel;

	private string m_strUrl;

	public void Init (JsonData data)
	{
		m_pobjName.text = data["NickName"].ToString();
		m_pobjLevel.text = "LV." + data["Level"].ToString();

		// The client's Param string is appended to the URL given by the server.
		m_strUrl = data["Url"].ToString() + GameClient.Instance.Param;

	}

	private void OnClick ()
	{
		UISystem.Instance.CreateLayer("Battle/BattleGround", delegate(GameObject layer){
			BattleGround currLayerScript = layer.GetComponent<BattleGround>();
			currLayerScript.StartStageRecord(m_strUrl, null);
			
		});

	}
}
