/*
 * One row in the free-battle list. Init fills the labels from a competitor's JSON record and keeps
 * that record and the owning FreeBattle. A click highlights the row and reports it to
 * FreeBattle.SelectRecord, which greys the previously selected row through Cancel. GetUid gives
 * the fight target, and Update keeps the colliders matched to the background every frame.
 */
using UnityEngine;
using LitJson;

public class FreeBattleTarget : MonoBehaviour {

	public UISprite m_objBackground;
	public UILabel	m_labelName;
	public UILabel	m_labelLevel;
	public UILabel	m_labelRate;
	public UILabel	m_labelCnt;
	public UILabel	m_labelRank;
	public UITexture m_objHeaderTex;
	public UISprite m_objChip;

	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;

	private JsonData m_JsData;

	private FreeBattle m_objInterfaceScript;

	public void Init( JsonData data, FreeBattle script )
	{
		m_JsData = data;
		m_objInterfaceScript = script;
		m_labelName.text = data["NickName"].ToString();
		m_labelLevel.text = "Lv." + data["Level"].ToString();
		// The win rate is an integer percentage that rounds down: Win 7, Lose 3 gives 700/10 =
		// 70%, and Win 1, Lose 2 gives 100/3 = 33%. The zero check below avoids dividing by zero.
		int battleNum = int.Parse( data["Win"].ToString() ) + int.Parse( data["Lose"].ToString() );
		if( int.Parse( data["Win"].ToString() ) == 0 && int.Parse( data["Lose"].ToString() ) == 0 )
		{
			m_labelRate.text = "--";
		}
		else
		{
			m_labelRate.text = ( int.Parse( data["Win"].ToString() ) * 100 / battleNum ).ToString()+"%";
		}
		m_labelCnt.text = battleNum.ToString();
		m_labelRank.text = data["Rank"].ToString();
		// With the English language the rate and count labels move to fixed positions.
		if(GameClient.Instance.m_strLanguage=="en")
		{
			m_labelCnt.transform.localPosition=new Vector3(358.46f,-39,-1);
			m_labelRate.transform.localPosition=new Vector3(373,-2,-1);
		}

		ResourceSystem.Load(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate(Object texture){
			// A list refresh can destroy the row before the load finishes; Unity's null comparison
			// then skips the assignment.
			if( null != texture && null != m_objHeaderTex )
			{
				m_objHeaderTex.mainTexture = texture as Texture;
			}
			
		});

		// "Chip" must be a JSON boolean for this cast. When it is false, the chip marker is
		// hidden.
		if( !( bool )data["Chip"] )
		{
			m_objChip.gameObject.SetActive(false);
		}

		// Only sprites from the "ui_text" atlas are resized to their pixel size.
		UISprite[] sprites=gameObject.transform.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites)
		{
			if(sprite.atlas.name!="ui_text")
				continue;
			sprite.MakePixelPerfect();
		}


	}

	private void Update() {
		// The big collider's width follows the background and its height is 20 larger. With a
		// background scale of 400x80 it becomes 400x100 centred at (200,10), so its left edge
		// lines up with the background's left edge.
		m_objBigCollider.size = new Vector3( m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20, m_objBigCollider.size.z );
		m_objBigCollider.center = new Vector3( m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z );
		m_objSmallCollider.center = new Vector3( m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z );
	}

	public void Cancel()
	{
		m_objBackground.spriteName = "reel_grey";
	}

	public string GetUid()
	{
		return m_JsData["Uid"].ToString();
	}

	public void OnClickRecord()
	{
		m_objBackground.spriteName = "reel";
		m_objInterfaceScript.SelectRecord(this);
	}
}
