/*
 * Shows a rune's icon and coloured frame under the mouse while it is dragged. Init must run before
 * the first Update, because it fetches the UI camera that Update uses to map the mouse position to
 * world space. Only x and y follow the pointer; z stays unchanged.
 */
using UnityEngine;
//===============================================
//作用：显示卡片信息
//===============================================

public class UIDragRune : MonoBehaviour {
	private const float m_fZcordDeeep = -500f;

	public UITexture m_uitexRuneTex;
	public UITexture m_utRuneFrame;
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
		RuneInfo runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(id);
		if (runeInfo != null) {
			ResourceSystem.Load(Common.GetRuneIconPath(id), (Object asset) => {
				m_uitexRuneTex.mainTexture = asset as Texture;
				// The icon object is switched on only after its texture finishes loading.
				m_uitexRuneTex.gameObject.SetActive(true);
			});
			setProperty(runeInfo.Property);
			
		} else {
			// For an unknown ID, only the icon texture is cleared; the frame is left as it was.
			m_uitexRuneTex.mainTexture = null;
			Debug.LogWarning("runeInfo not find : " + id);
			
		}
	}
	
	/// <summary>
	/// Properties "1" to "4" each pick a frame name. Any other value leaves the name empty, and
	/// that empty name is still passed to the frame load.
	/// </summary>
	private void setProperty(string property) {
		string  isPath = string.Empty;
		switch(property) {
		case  "1":
			isPath = "juanzhou_purple";
			break;
		case  "2":
			isPath = "juanzhou_blue";
			break;
		case  "3":
			isPath = "juanzhou_green";
			break;
		case  "4":
			isPath = "juanzhou_red";
			break;
		}
		
		ResourceSystem.Load(Common.GetRuneFramePath(isPath), (Object asset) => {
			m_utRuneFrame.mainTexture = asset as Texture;
		});
	}
}
