/*
 * Shows event text indented by two spaces, with each <br> starting a new indented line; a click
 * removes the view.
 */
using UnityEngine;

public class EventDetailInterface : MonoBehaviour {
	
	public StringIDLabel m_labelContent;
	
	public void Init(string content)
	{
		m_labelContent.text = "  "+content;
		m_labelContent.text = m_labelContent.text.Replace("<br>", "\r\n  ");
	}
	
	void OnClick()
	{
		Destroy(gameObject);
	}
}
