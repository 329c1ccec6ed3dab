/*
 * Shows a player's tournament status for a day and, for the local player, turns the detail button
 * into a link to friends' games. Init sets the status label when that player is missing from the
 * data's first entry, or on day "2" from its second. OnClickGames opens FriendGamesInterface and
 * passes it that day's friend list, if there is one.
 */
using UnityEngine;

public class DetailGamesInterface : MonoBehaviour {
	public StringIDLabel m_strLabelStatus;
	
	public UISprite m_uiSpriteButtonDetail;
	
	string m_strUid;
	public void Init(string uid,string day, LitJson.JsonData data)
	{
		m_strUid = uid;
		m_JsData = data;
		m_strDay = day;
		if (uid == UserData.Instance.Info.UID)
		{
			if (!m_JsData[0].Contains("me")){
				m_strLabelStatus.stringID = "cardfightNotJoin";
				m_strLabelStatus.gameObject.SetActive(true);
			}
			else if (day == "2" && !m_JsData[1].Contains("me"))
			{
				m_strLabelStatus.stringID = "cardfightOutMessage";
				m_strLabelStatus.gameObject.SetActive(true);
			}
			
			
			m_uiSpriteButtonDetail.spriteName = "round_haoyoudesaishi";
		}
	}

	public void Init( LitJson.JsonData data)
	{
	}
	
	LitJson.JsonData m_JsData;
	string m_strDay;
	void OnBackButton()
	{
		UISystem.Instance.Backward(gameObject);
	}
	
	void OnClickGames()
	{
		if(m_uiSpriteButtonDetail.spriteName == "round_haoyoudesaishi")
		{
			UISystem.Instance.CreateLayer("Arena/Tournament/FriendGamesInterface",(GameObject obj)=>{
				if(m_JsData[m_strDay].Contains("friend"))
				{
					obj.GetComponent<DynamisCreate>().Init(m_JsData[m_strDay]["friend"]);
				}
			});
		}
	}
}
