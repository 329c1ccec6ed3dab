/*
 * Backs out of the friend games layer; LastResult hides its button.
 */
using UnityEngine;
using LitJson;

public class FriendGamesInterface : MonoBehaviour {
	public GameObject m_Button;
	
	public void LastResult(){
		m_Button.SetActive(false);
	}
	
	void OnBackButton()
	{
		UISystem.Instance.Backward(gameObject);
	}
}
