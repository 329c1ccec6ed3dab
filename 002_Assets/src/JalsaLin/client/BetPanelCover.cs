/*
 * Overlay for the bet panel: Show activates it with or without its message child, and Hide
 * deactivates the whole object.
 */
#pragma warning disable 0219
#pragma warning disable 0414
using UnityEngine;

public class BetPanelCover : MonoBehaviour {

	public GameObject m_pobjMessage;

	public void Show(bool bMessage)
	{
		gameObject.SetActive(true);

		if( !bMessage )
		{
			m_pobjMessage.SetActive(false);
		}
		else
		{
			m_pobjMessage.SetActive(true);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
