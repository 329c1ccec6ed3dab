/*
 * Fills one legion join request row from its JSON entry and reports clicks back to the owning
 * LegionApplyInterface. Init stores the entry and the owner, loads the head picture and fills the
 * labels. OnClick highlights the row and passes its Uid to SetSelect, which calls Cancel on the
 * row chosen before. Update resizes both click colliders to the background's current scale on
 * every frame.
 */
using System;
using UnityEngine;
using LitJson;

public class LegionApplyPanel : MonoBehaviour {
	public GameObject m_objBackground1;
	public GameObject m_objHeaderPic;
	public GameObject m_objName;
	public GameObject m_objRank;
	public GameObject m_objLoginData;
	public GameObject m_objLevel;
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;
	
	private JsonData m_JsData;
	private GameObject m_objLegionApplyInterface;
	
	public void Init(JsonData data,GameObject obj)
	{
		m_JsData = data;
		m_objLegionApplyInterface = obj;
		UITexture pTexHeader = m_objHeaderPic.GetComponent<UITexture>();
		
		string path = string.Empty;
		// The head path uses the Sex field only when the entry has one; Avatar, NickName, Level,
		// LastLoginDate and Rank must always be present.
		if (data.Contains("Sex")) {
			path = Common.GetCardHeadPath(data["Avatar"].ToString(),data["Sex"].ToString());
		}
		else {
			path = Common.GetCardHeadPath(data["Avatar"].ToString());
		}
		ResourceSystem.Load(path,(UnityEngine.Object asset) => {
			pTexHeader.mainTexture = asset as Texture;
		});
		
		UILabel label = m_objName.GetComponent<UILabel>();
		label.text = data["NickName"].ToString();
		
		label = m_objLevel.GetComponent<UILabel>();
		label.text = data["Level"].ToString();
		
		label = m_objLoginData.GetComponent<UILabel>();
		label.text = data["LastLoginDate"].ToString();
		
		label = m_objRank.GetComponent<UILabel>();
		label.text = data["Rank"].ToString();
		// In the English layout, the login date label is moved to a fixed position.
		if (GameClient.Instance.m_strLanguage == "en") {
			m_objLoginData.transform.localPosition = new Vector3(497.53f,28,1);
		}
	}
	
	void OnClick()
	{
		UISprite pSpriteBack = m_objBackground1.GetComponent<UISprite>();
		pSpriteBack.spriteName = "reel";
		LegionApplyInterface contrl = m_objLegionApplyInterface.GetComponent<LegionApplyInterface>();
		contrl.SetSelect(m_JsData["Uid"].ToString(),gameObject);
	}
	
	public void Cancel()
	{
		UISprite pSpriteBack = m_objBackground1.GetComponent<UISprite>();
		pSpriteBack.spriteName = "reel_grey";
	}
	
	void Update()
	{
		// The collider centres sit at half the width, so each collider runs from the pivot to the
		// right. For example, a background scale x of 600 gives size.x 600 and centre.x 300. The
		// big collider takes its centre y from the small one, which is set to 15 just below, so
		// both use 15 from the second frame on.
		m_objBigCollider.size = new Vector3(m_objBackground1.transform.localScale.x,m_objBackground1.transform.localScale.y,m_objBigCollider.size.z);
		m_objBigCollider.center = new Vector3(m_objBigCollider.size.x/2.0f,m_objSmallCollider.center.y,m_objBigCollider.center.z);
		
		m_objSmallCollider.size = new Vector3(m_objBackground1.transform.localScale.x,m_objBackground1.transform.localScale.y,m_objSmallCollider.size.z);
		m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x/2.0f,15.0f,m_objSmallCollider.center.z);
	}
}
