/*
 * Shows a popup for one legion battle map, with the attacking legion on the left and the defending
 * legion on the right. It offers either Join plus Watch1, or only Watch0, depending on whether the
 * player's legion is one of the two sides. Init must run first, because it stores the map record
 * that the click handlers read for its Id. Join and watch open BattleRoomInterface with that Id
 * and mode "1" or "2", and each handler then destroys the popup.
 */
using UnityEngine;
using LitJson;

public class JoinOrWatchInterface : MonoBehaviour 
{
	public UILabel m_labelMapName;
	
	public UISprite m_uiSpriteLeftEmblem;
	public UISprite m_uiSpriteRightEmblem;
	
	public UISprite m_uiSpriteLeftFrame;
	public UISprite m_uiSpriteRightFrame;
	
	public UILabel m_labelLeftLegionName;
	public UILabel m_labelRightLegionName;
	
	public UIButton m_ButtonJoin;
	public UIButton m_ButtonWatch0;
	public UIButton m_ButtonWatch1;
	
	/// <summary>
	/// Map record kept from Init; the click handlers read only its Id.
	/// </summary>
	private JsonData m_JsData;
	
	public void Init(JsonData data, JsonData my)
	{
		m_JsData = data;
		
		m_labelMapName.text = Singleton<MapDataBase>.Instance.GetMapData(data["Id"].ToString()).Name;
		
		// A LegionId of "0" leaves that side's emblem, frame and name as the prefab set them.
		if(data["AttackLegion"]["LegionId"].ToString() != "0")
		{
			m_uiSpriteLeftEmblem.spriteName = "badge" + data["AttackLegion"]["Emblem"].ToString() + ".jpg";
			m_uiSpriteLeftFrame.spriteName = "legion_frame0" + data["AttackLegion"]["EmblemLevel"].ToString();
			m_labelLeftLegionName.text = data["AttackLegion"]["Name"].ToString();
		}
		
		if(data["DefendLegion"]["LegionId"].ToString() != "0")
		{
			m_uiSpriteRightEmblem.spriteName = "badge" + data["DefendLegion"]["Emblem"].ToString() + ".jpg";
			m_uiSpriteRightFrame.spriteName = "legion_frame0" + data["DefendLegion"]["EmblemLevel"].ToString();
			m_labelRightLegionName.text = data["DefendLegion"]["Name"].ToString();
		}
		
		// Compares the player's LegionId with both sides: "12" against sides "12" and "30" shows
		// Join and Watch1, while "7" shows only Watch0. A player whose LegionId is "0" also
		// matches any side whose LegionId is "0".
		if(my["LegionId"].ToString() != data["AttackLegion"]["LegionId"].ToString() && my["LegionId"].ToString() != data["DefendLegion"]["LegionId"].ToString())
		{
			m_ButtonWatch0.gameObject.SetActive(true);
			m_ButtonJoin.gameObject.SetActive(false);
			m_ButtonWatch1.gameObject.SetActive(false);
		}
		else
		{
			m_ButtonWatch0.gameObject.SetActive(false);
			m_ButtonJoin.gameObject.SetActive(true);
			m_ButtonWatch1.gameObject.SetActive(true);
		}
	}
	
	private void OnClickCancel()
	{
		Destroy(gameObject);
	}
	
	private void OnClickJoin()
	{
		UISystem.Instance.CreateLayer("Arena/LegionsBattle/BattleRoomInterface", (layer)=>
        {
			layer.GetComponent<BattleRoomInterface>().Init(m_JsData["Id"].ToString(), "1");
		});
		
		Destroy(gameObject);
	}
	
	private void OnClickWatch()
	{
		UISystem.Instance.CreateLayer("Arena/LegionsBattle/BattleRoomInterface", (layer)=>
        {
			layer.GetComponent<BattleRoomInterface>().Init(m_JsData["Id"].ToString(), "2");
		});
		
		Destroy(gameObject);
	}
}
