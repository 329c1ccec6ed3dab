/*
 * Shows one tournament match record as a left/right pair: Init fills the left side from Record.win
 * and the right side from Record.lose, and shows a placeholder for a side whose object is empty.
 * Init keeps the whole record and each side's uid in fields that the detail and play handlers read
 * later, so Init has to run before those handlers. The detail handlers open a card-group layer for
 * the stored uid, and the play handler opens a battle layer that replays the record's Video field.
 */
using UnityEngine;
using LitJson;

public class DetailResultItem : MonoBehaviour {
	public UITexture m_texLeft;
	public UITexture m_texRight;
	
	public UILabel m_labelLeftName;
	public UILabel m_labelRightName;
	
	public StringIDLabel m_lbGroupWinLeft;
	public StringIDLabel m_lbGroupLostLeft;
	public StringIDLabel m_lbGroupWinRight;
	public StringIDLabel m_lbGroupLostRight;
	
	public GameObject m_objLeftNone;
	public GameObject m_objRightNone;
	public GameObject m_objLeftPerson;
	public GameObject m_objRightPerson;
	public GameObject m_objPlayButton;
	
	/// <summary>
	/// Set only when Init finds a player on that side, so otherwise it keeps its earlier value,
	/// which is null at first.
	/// </summary>
	string m_strUidLeft;
	string m_strUidRight;
	
	/// <summary>
	/// Kept by Init so that OnClickPlay can read the "Video" field later.
	/// </summary>
	LitJson.JsonData m_JsData;
	
	public void Init(JsonData data)
	{
		m_JsData= data;
		// A win object with Count 0 means no player on this side, so the "none" object is shown
		// instead of the person.
		if(data["Record"]["win"].Count!= 0 )
		{
			m_objLeftPerson.SetActive(true);
			m_objLeftNone.SetActive(false);
			m_labelLeftName.text = data["Record"]["win"]["NickName"].ToString();
			ResourceSystem.Load(Common.GetCardHeadPath(data["Record"]["win"]["Avatar"].ToString(),data["Record"]["win"]["Sex"].ToString()),
			                    (UnityEngine.Object texture)=>{
				m_texLeft.mainTexture = texture as Texture;
			});
			m_strUidLeft = data["Record"]["win"]["Uid"].ToString();
			
			// Group "1" shows the win label and "2" the lost label; any other value leaves both
			// labels in their previous state.
			if(data["Record"]["win"]["Group"].ToString()=="1")
			{
				m_lbGroupWinLeft.gameObject.SetActive(true);
				m_lbGroupLostLeft.gameObject.SetActive(false);
			}
			else if(data["Record"]["win"]["Group"].ToString()=="2")
			{
				m_lbGroupWinLeft.gameObject.SetActive(false);
				m_lbGroupLostLeft.gameObject.SetActive(true);
			}
		}
		else
		{
			m_objLeftPerson.SetActive(false);
			m_objLeftNone.SetActive(true);
		}
		
		if(data["Record"]["lose"].Count!= 0)
		{
			m_objRightPerson.SetActive(true);
			m_objRightNone.SetActive(false);
			m_labelRightName.text = data["Record"]["lose"]["NickName"].ToString();
			ResourceSystem.Load(Common.GetCardHeadPath(data["Record"]["lose"]["Avatar"].ToString(),data["Record"]["lose"]["Sex"].ToString()),
			                    (UnityEngine.Object texture)=>{
				m_texRight.mainTexture = texture as Texture;
			});
			m_strUidRight = data["Record"]["lose"]["Uid"].ToString();
			
			if(data["Record"]["lose"]["Group"].ToString()=="1")
			{
				m_lbGroupWinRight.gameObject.SetActive(true);
				m_lbGroupLostRight.gameObject.SetActive(false);
			}
			else if(data["Record"]["lose"]["Group"].ToString()=="2")
			{
				m_lbGroupWinRight.gameObject.SetActive(false);
				m_lbGroupLostRight.gameObject.SetActive(true);
			}
		}
		else
		{
			m_objRightPerson.SetActive(false);
			m_objRightNone.SetActive(true);
		}
		
		// The play button is shown only when the day string is exactly "3".
		if(Singleton<TournamentLogicData>.Instance.day =="3")
			m_objPlayButton.SetActive(true);
		else 
			m_objPlayButton.SetActive(false);
		
		
		// Only sprites from the "ui_text" atlas are made pixel-perfect; all other sprites keep
		// their current size.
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
	
	void OnClickDetail_Left()
	{
		UISystem.Instance.CreateLayer("Arena/Tournament/TournamentCardGroupInterface",(GameObject obj)=>{
			TournamentCardGroupInterface card = obj.GetComponent<TournamentCardGroupInterface>();
			// Passes the uid saved by Init for the left side.
			card.Init(m_strUidLeft,
			          Singleton<TournamentLogicData>.Instance.type,
			          true);
		});
	}
	void OnClickDetail_Right()
	{
		UISystem.Instance.CreateLayer("Arena/Tournament/TournamentCardGroupInterface",(GameObject obj)=>{
			TournamentCardGroupInterface card = obj.GetComponent<TournamentCardGroupInterface>();
			card.Init(m_strUidRight,
			          Singleton<TournamentLogicData>.Instance.type,
			          true);
		});
	}
	
	void OnClickPlay()
	{
		UISystem.Instance.CreateLayer("Battle/BattleGround",(GameObject layer)=>{
			BattleGround battleGround = layer.GetComponent<BattleGround>();
			// Replays the Video field of the record kept by Init.
			battleGround.StartStageRecord(m_JsData["Video"].ToString(),OnBattleResult);
		});
	}
	
	void OnBattleResult(bool bWin,LitJson.JsonData result)
	{
	}
}
