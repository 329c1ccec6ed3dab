/*
 * One row of a ranking list. Init writes the name, level, layer count and rank from a JSON record,
 * loads the head texture, and resizes the sprites that come from the "ui_text" atlas. Update keeps
 * the big collider the width of the background and 20 taller, and holds the small collider's left
 * edge at its local origin.
 */
using UnityEngine;
using LitJson;

public class HistoryRankTarget : MonoBehaviour {

	public UILabel m_labelName;
	public UILabel m_labelLevel;
	public UILabel m_labelFloors;
	public UILabel m_labelRank;
	public UITexture m_texHead;
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;
	public UISprite m_objBackground;
	
	public void Init (JsonData data)
	{
		m_labelName.text = data["NickName"].ToString();
		m_labelLevel.text = "Level." + data["Level"].ToString();
		m_labelFloors.text = data["Layer"].ToString();
		m_labelRank.text = data["Rank"].ToString();

		// The head image path is built from the record's avatar and sex; the texture is assigned
		// whenever the load calls back.
		ResourceSystem.Load(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate(Object texture){
			m_texHead.mainTexture = texture as Texture;
			
		});
		UISprite[] sprites=gameObject.transform.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites)
		{
			if(sprite.atlas.name!="ui_text")
				continue;
			sprite.MakePixelPerfect();
		}
	}
	
	private void Update() {
		// With a background scale of 300x60 the collider is 300x80 centred at (150,10), lined up
		// with the background's left edge.
		m_objBigCollider.size = new Vector3( m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20, m_objBigCollider.size.z );
		m_objBigCollider.center = new Vector3( m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z );
		m_objSmallCollider.center = new Vector3( m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z );
	}
}
