using UnityEngine;

public class SloganControl : MonoBehaviour {
	public GameObject m_objBackground;
	
	void Update()
	{
		UILabel slogan= gameObject.GetComponent<UILabel>();
		
		// A background width of 500 and a label x of 120 give a line width of 370, which leaves a
		// 10-unit right margin.
		slogan.lineWidth = (int)(m_objBackground.transform.localScale.x - gameObject.transform.localPosition.x - 10);
	}
}
