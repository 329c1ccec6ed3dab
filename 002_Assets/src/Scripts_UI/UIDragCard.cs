/*
 * Shows a card's head image and star frame under the mouse while it is dragged. Init must run
 * before the first Update, because it fetches the UI camera that Update uses each frame to turn
 * the mouse position into world space. Only x and y follow the pointer; z keeps its current value.
 */
using UnityEngine;
//===============================================
//作用：显示卡片信息
//===============================================

public class UIDragCard : MonoBehaviour {
	private const float m_fZcordDeeep = -500f;
	public CardQualityManager m_CardQualityManager;
	public UITexture m_uitexCardTex;
	
	Camera m_myCamera;

	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		//得到当前鼠标位置
		Vector3 vMousePos = m_myCamera.ScreenToWorldPoint(Input.mousePosition);
		transform.position = new Vector3(vMousePos.x, vMousePos.y, transform.position.z);
	}
	
	public void Init(string id) {
		//得到当前鼠标位置
		Vector3 vMousePos = Input.mousePosition;
		m_myCamera = UISystem.Instance.uiCamera.transform.GetComponent< Camera > ();
		vMousePos = m_myCamera.ScreenToWorldPoint(vMousePos);
		transform.position = new Vector3(vMousePos.x, vMousePos.y, transform.position.z);
		
		//tex card head
		CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(id);
		if (cardInfo != null) {
			// The texture is assigned later, when the load callback runs.
			ResourceSystem.Load(Common.GetCardHeadPath(cardInfo.CardId), (Object asset) => {
				m_uitexCardTex.mainTexture = asset as Texture;
			});
			m_CardQualityManager.setCardQuality((int)cardInfo.Star, CardQualityManager.IconSize.Null);
		} else {
			// For an unknown ID, the quality frame is hidden and the head texture cleared, so only
			// an empty element follows the mouse.
			m_CardQualityManager.gameObject.SetActive(false);
			m_uitexCardTex.mainTexture = null;
			Debug.LogWarning("cardInfo not find : " + id);
		}
	}
}
