/*
 * One rank-award row. Init moves labels for English, writes the rank, turns the chip id into a
 * card name through the card database, shows the amount, and loads the chip's head image. Update
 * matches the colliders to the background's scale.
 */
using UnityEngine;
using LitJson;

public class RankAwardTarget : MonoBehaviour {
	public UILabel m_labelRank;
	public UILabel m_labelRes;
	public UILabel m_labelNum;
	public UITexture m_texHead;
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;
	public UISprite m_objBackground;

	public GameObject[] buttonTag=new GameObject[2];


	public void Init (JsonData data)
	{
		if(GameClient.Instance.m_strLanguage=="en")
		{
			// Each buttonTag entry needs a StringIDLabel; each gets font size 24, and the second
			// one is also moved.
			for(int i=0;i<buttonTag.Length;i++)
			{
				StringIDLabel label=buttonTag[i].GetComponent<StringIDLabel>();
				label.FontSize=new Vector2(24,24);
				if(i==1)
				{
					label.transform.localPosition=new Vector3(365,24,-1);
				}
			}
			m_labelRank.gameObject.transform.localPosition=new Vector3(570,26,-1);
		}
		m_labelRank.text = data["Rank"].ToString();
		// If no card matches ChipId, the name label is left empty.
		string strName = string.Empty;
		CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID( data["ChipId"].ToString() );
		if( null != info )
		{
			strName = info.CardName;
		}
		m_labelRes.text = strName;
		// An Amount of 5 is shown as "X 5".
		m_labelNum.text = "X " + data["Amount"].ToString();
		
		ResourceSystem.Load(Common.GetCardHeadPath(data["ChipId"].ToString()), delegate(Object texture){
			m_texHead.mainTexture = texture as Texture;
			
		});
	}
	
	private void Update() {
		// Same collider layout as the other rows: the width follows the background, the height is
		// 20 larger, and the left edge stays aligned.
		m_objBigCollider.size = new Vector3( m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20, m_objBigCollider.size.z );
		m_objBigCollider.center = new Vector3( m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z );
		m_objSmallCollider.center = new Vector3( m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z );
	}
	
}
