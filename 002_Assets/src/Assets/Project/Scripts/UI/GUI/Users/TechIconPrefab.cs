/*
 * Icon that stores a parent object and an ID, picks its sprite from that ID (0 to 9; any other ID
 * leaves the sprite unchanged), and on click passes the ID to the parent's
 * LegionTechnologyInterface.SelectTech.
 */
using UnityEngine;

public class TechIconPrefab : MonoBehaviour
{
	public GameObject m_objPic;
	private GameObject m_objLegionTechnologyInterface;
	private int m_n32ID = -1;

	public int GetID()
	{
		return m_n32ID;
	}
	public void Init(GameObject obj, int index)
	{
		m_objLegionTechnologyInterface = obj;
		m_n32ID = index;
		UISprite pic = m_objPic.GetComponent<UISprite>();
		switch (m_n32ID)
		{
			case 0:
				pic.spriteName = "cangku";
				break;
			case 1:
				pic.spriteName = "legionLevel";
				break;
			case 2:
				pic.spriteName = "jinbi";
				break;
			case 3:
				pic.spriteName = "exp";
				break;
			case 4:
				pic.spriteName = "cardExp";
				break;
			case 5:
				pic.spriteName = "senlin";
				break;
			case 6:
				pic.spriteName = "guowang";
				break;
			case 7:
				pic.spriteName = "manghuan";
				break;
			case 8:
				pic.spriteName = "diyu";
				break;
			case 9:
				pic.spriteName = "legionShop";
				break;
		}
	}

	void OnClick()
	{
		// The component is looked up on every click, so the object given to Init must carry a
		// LegionTechnologyInterface.
		LegionTechnologyInterface obj = m_objLegionTechnologyInterface.GetComponent<LegionTechnologyInterface>();
		obj.SelectTech(m_n32ID);
	}
}
