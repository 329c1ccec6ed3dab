/*
 * A payment-channel menu button. Awake loads the goods-element prefab, or a "_ru" variant when the
 * client language is "ru". Init gives the button its menu index and pay ID. The parent group uses
 * CreateElement to spawn goods rows and SetMenuSelect to highlight the chosen button, and a click
 * sends the index upward as OnClickMenu.
 */
using UnityEngine;

public class ExUIMenuBtn : MonoBehaviour
{
	public UISprite m_btnSprite;
	public string m_strNormalSprite = "button_rect_cyan";
	public string m_strSelectSprite = "button_rect_blue";
	public string m_strID;
	public string m_strChannel;
	
	/// <summary>
	/// Stays -1 until Init runs, so a SetMenuSelect call with index 0 or above never highlights a
	/// button that has not been initialised.
	/// </summary>
	private int m_n32Index = -1;
	private bool m_bIsSelect = false;
	
	public GameObject m_ElementObj;
	void Awake()
	{
		string path = "GUI/Store/RechargeGoods";
		if (GameClient.Instance.m_strLanguage == "ru")
		{
			path = "GUI/Store/RechargeGoods_ru";
		}
		
		ResourceSystem.Load(path, 
			delegate(Object prefab) 
			{ 
				m_ElementObj =  prefab as GameObject;
			});
	}
	
	public void Init(int index,string id)
	{
		m_n32Index = index;
		m_strID = id;
		gameObject.name = m_n32Index.ToString() + gameObject.name;
	}
	
	public GameObject CreateElement(GoodsData parameter)
	{
		// m_ElementObj is only assigned in the Awake load callback, so this depends on that load
		// having finished.
		GameObject obj = GameObject.Instantiate(m_ElementObj) as GameObject;
		
		obj.SendMessage("InitGoods", parameter, SendMessageOptions.DontRequireReceiver);
		
		return obj;
	}
	
	public void SetMenuSelect(int index)
	{
		if (index == m_n32Index)
		{
			m_btnSprite.spriteName = m_strSelectSprite;
		}
		else
		{
			m_btnSprite.spriteName = m_strNormalSprite;
		}
	}
	
	void OnClick()
	{
		SendMessageUpwards("OnClickMenu", m_n32Index);
	}
	
	public bool IsSelect { get{ return m_bIsSelect ;} }
	public string PayChannel { get{ return m_strChannel;} }
	public string PayID { get{ return m_strID;} }
	public int Index { get{ return m_n32Index;} }
}
