/*
 * Shows one ranking row from a JSON entry and keeps that entry for the getters, which therefore
 * work only after Init. Each frame Update fits the click colliders to the background's current
 * scale, and Cancel and Active switch the background sprite between two looks.
 */
using UnityEngine;
using LitJson;

public class ChopShopRankItem : MonoBehaviour {
	public UISprite m_objBackground;
	public UILabel m_labelName;
	public UILabel m_labelLevel;
	public UILabel m_labelPoints;
	public UILabel m_labelRank;
	public UITexture m_objHeaderTex;
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;
	private JsonData m_JsData;
	private GameObject m_objInterface;

	public string GetNickName () {
		return m_JsData["nickName"].ToString();
	}

	public void Init (JsonData data, GameObject Interface) {
		m_JsData = data;
		m_objInterface = Interface;
		m_labelName.text = data ["nickName"].ToString();
		m_labelLevel.text = "Level." + data ["level"].ToString();
		m_labelPoints.text = data ["point"].ToString();
		m_labelRank.text = data ["rank"].ToString();

		// The avatar texture is chosen from both avatar and sex, and it arrives later through a
		// callback.
		ResourceSystem.Load(Common.GetCardHeadPath(data["avatar"].ToString(), data["sex"].ToString()), (Object texture) => {
				m_objHeaderTex.mainTexture = texture as Texture;
		});
	}

	void Update () {
		// Colliders follow the background scale. A background scaled 600 by 80 gives a big
		// collider of 600 by 100 centred at X 300, Y 10.
		m_objBigCollider.size = new Vector3 (m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20, m_objBigCollider.size.z);
		m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z);
		m_objSmallCollider.center = new Vector3 (m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
	}

	public void Cancel () {
		m_objBackground.spriteName = "background4";
	}

	public void Active () {
		m_objBackground.spriteName = "background3";
	}

	public string GetUid () {
		return m_JsData ["uid"].ToString ();
	}

	public string GetRank () {
		return m_JsData ["rank"].ToString ();
	}
}
