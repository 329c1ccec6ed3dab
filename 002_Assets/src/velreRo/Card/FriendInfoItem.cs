/*
 * Fills one friend row from a JSON array: the first entry supplies the name and avatar, and the
 * last entry supplies the group status and bonus. The bonus icon follows the tournament type held
 * in TournamentLogicData. The detail click opens a DynamisCreate list over the whole array.
 */
using UnityEngine;

public class FriendInfoItem : MonoBehaviour {
	public UITexture m_texHead;
	
	public UILabel m_labelName;
	
	public StringIDLabel m_strLabelStatus;
	
	LitJson.JsonData m_JsData;
	public UILabel m_labelBonus;
	public UISprite m_uiSpriteBonus;
	public GameObject[] buttonTag = new GameObject[3];
	public void Init(LitJson.JsonData data)
	{
		// For English, the three tagged objects get fixed positions and the third also gets a
		// fixed scale.
		if (GameClient.Instance.m_strLanguage == "en")
		{
			buttonTag[0].transform.localPosition = new Vector3(-340.18f,0,-2);
			buttonTag[1].transform.localPosition = new Vector3(-338.9f,-32.8f,-2);
			buttonTag[2].transform.localPosition = new Vector3(-115.9f,-69.27255f,0 );
			buttonTag[2].transform.localScale = new Vector3(153.1f,35,1);
		}
		if(Singleton<TournamentLogicData>.Instance.type == "1")
		{
			m_uiSpriteBonus.spriteName="icon_coin_2";
		}
		else if(Singleton<TournamentLogicData>.Instance.type == "2")
		{
			m_uiSpriteBonus.spriteName="icon_dimond_2";
		}
		m_JsData=data;
		m_labelName.text = data[0]["NickName"].ToString();
		ResourceSystem.Load(Common.GetCardHeadPath(data[0]["Avatar"].ToString(),data[0]["Sex"].ToString()),
		                    (UnityEngine.Object texture)=>{
			m_texHead.mainTexture = texture as Texture;
		});
		
		// Group "1", "2" and "3" pick the winner, loser and obsolete labels; any other value
		// leaves the label as it was.
		if(data[data.Count-1]["Group"].ToString() == "1")
		{
			m_strLabelStatus.stringID = "winner_group";
		}
		else if(data[data.Count-1]["Group"].ToString() == "2")
		{
			m_strLabelStatus.stringID = "loser_group";
		}
		else if(data[data.Count-1]["Group"].ToString() == "3")
		{
			m_strLabelStatus.stringID = "obsolete_group";
		}
		
		m_labelBonus.text = data[data.Count-1]["Bonus"].ToString();
		
		// Only sprites from the ui_text atlas snap to their native pixel size; all other sprites
		// keep their set size.
		UISprite[] allSprite = gameObject.transform.GetComponentsInChildren<UISprite>();
		foreach (UISprite s in allSprite)
		{
			if (s.atlas.name != "ui_text")
			{
				continue;
			}
			s.MakePixelPerfect();
		}
	}
	
	void OnClickDetail()
	{
		UISystem.Instance.CreateLayer("Arena/Tournament/FriendDetailGamesInterface",(GameObject obj)=>{
			obj.GetComponent<DynamisCreate>().Init(m_JsData);
			
		});
	}
}
