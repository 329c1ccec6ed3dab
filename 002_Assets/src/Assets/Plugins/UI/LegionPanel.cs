/*
 * Fills one row of a legion list from a JSON record, then handles its selection. Init must run
 * first: it stores the list object that OnClick later reports to, and it writes the emblem, frame,
 * level, member count, names and slogan into the child widgets. A click swaps the background to
 * the highlighted sprite and passes this row to LegionListInterface.SetLegion. Cancel restores the
 * grey background. Every frame, Update resizes both colliders to follow the background's scale.
 */
using UnityEngine;
using LitJson;

public class LegionPanel : MonoBehaviour {
	
	public GameObject m_objBackground1;
	public GameObject m_objEmblemPic;
	public GameObject m_objEmblemFrame;
	public GameObject m_objLegionLevel;
	public GameObject m_objPerson;
	public GameObject m_objLegionName;
	public GameObject m_objCapitalName;
	public GameObject m_objCapitalLevel;
	public GameObject m_objSlogan;
	
	public BoxCollider m_objBigCollider;
	public BoxCollider m_objSmallCollider;
	public GameObject[] buttonTag = new GameObject[3];
	
	private int m_n32Pos;
	private string LegionId;
	private GameObject m_objLegionListInterface;
	
	public string GetLegionId()
	{
		return LegionId;
	}
		
	void Start()
	{	
		UISprite[] uis = gameObject.transform.GetComponentsInChildren<UISprite>();
		foreach(UISprite ui in uis)
		{
			// Only sprites from the "ui_text" atlas are snapped to their native pixel size, and
			// every other sprite keeps its scale.
			if(ui.atlas.name != "ui_text")
				continue;
			
			ui.MakePixelPerfect();
		}
	}
	
	public void Init(int pos ,GameObject obj ,JsonData data)
	{
		// The English layout moves the labels and buttons, and narrows the slogan's wrap width to
		// 340.
		if(GameClient.Instance.m_strLanguage == "en")
		{
			m_objPerson.transform.localPosition = new Vector3(651.1f,-42,0);
			m_objCapitalName.transform.localPosition = new Vector3(353.6f,12,0);
			m_objCapitalLevel.transform.localPosition = new Vector3(573.3f,12,0);
			m_objSlogan.transform.localPosition = new Vector3(383.2f,-10.7f,0);
			m_objLegionLevel.transform.localPosition = new Vector3(400.46f,-41,0);
			m_objSlogan.GetComponent<UILabel>().lineWidth = 340;		
			buttonTag[0].transform.localPosition = new Vector3(269.5f,13,0);
			buttonTag[1].transform.localPosition = new Vector3(197.2f,-23,0);
			buttonTag[2].transform.localPosition = new Vector3(550.0f,13,0);
		}
		
		
		m_objLegionListInterface = obj;
		m_n32Pos = pos;
		//initial info
		LegionId = data["LegionId"].ToString();
		//emblem		
		UISprite sprite = m_objEmblemPic.GetComponent<UISprite>();
		// For example, an Emblem value of 3 gives the sprite name "badge3.jpg".
		sprite.spriteName = "badge" + data["Emblem"].ToString() + ".jpg";
		//emblem frame
		sprite = m_objEmblemFrame.GetComponent<UISprite>();
		// The "0" is fixed in the prefix, so an EmblemLevel of 2 gives "legion_frame02".
		sprite.spriteName = "legion_frame0" + data["EmblemLevel"].ToString();
		//legion level
		UILabel label = m_objLegionLevel.GetComponent<UILabel>();
		label.text = data["LegionLevel"].ToString();
		//member count
		label = m_objPerson.GetComponent<UILabel>();
		label.text = data["MemberCount"].ToString();
		//legion name
		label = m_objLegionName.GetComponent<UILabel>();
		label.text = data["Name"].ToString();
		//captain name
		label = m_objCapitalName.GetComponent<UILabel>();
		label.text = data["HeadName"].ToString();
		//captain level
		label = m_objCapitalLevel.GetComponent<UILabel>();
		label.text = data["HeadLevel"].ToString();
		//slogan
		label = m_objSlogan.GetComponent<UILabel>();
		label.text = data["Slogan"].ToString();
		
		
	}
	private void OnClick()
	{
		UISprite sprite = m_objBackground1.GetComponent<UISprite>();
		// "reel" marks the chosen row, and Cancel sets it back to "reel_grey".
		sprite.spriteName = "reel";
		
		// This depends on Init having stored the list object, so a click before Init reaches a
		// null reference.
		LegionListInterface listInterface = m_objLegionListInterface.GetComponent<LegionListInterface>();
		listInterface.SetLegion (gameObject);
	}
	
	public void Cancel()
	{
		//set backgroung sprite
		UISprite sprite = m_objBackground1.GetComponent<UISprite>();
		sprite.spriteName = "reel_grey";
	}
	
	void Update()
	{
		// The collider's centre x is half its width, so each box spans from the local origin to
		// the right. For example, a background scale x of 600 gives size 600 and centre 300.
		m_objBigCollider.size = new Vector3(m_objBackground1.transform.localScale.x, m_objBackground1.transform.localScale.y , m_objBigCollider.size.z);
		m_objBigCollider.center = new Vector3(m_objBigCollider.size.x/2 , 25 , m_objBigCollider.center.z);
		
		m_objSmallCollider.size = new Vector3(m_objBackground1.transform.localScale.x, m_objBackground1.transform.localScale.y , m_objSmallCollider.size.z);
		m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x/2 , 15 , m_objSmallCollider.center.z);
	}
	
}
