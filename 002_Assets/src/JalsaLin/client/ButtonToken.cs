/*
 * Token button that swaps its background sprite between active and inactive, and forwards clicks
 * through OnClickEvent to BetPanel.
 */
#pragma warning disable 0219
#pragma warning disable 0414
using UnityEngine;

public class ButtonToken : MonoBehaviour {
	
	private UISprite m_pobjBackground;
	
	public void Active(bool bActive)
	{
		// The child sprite is looked up lazily on the first call.
		if( m_pobjBackground == null )
			m_pobjBackground = transform.GetComponentInChildren<UISprite>();

		if( bActive )
		{
			m_pobjBackground.spriteName = "button_10";
		}
		else
		{
			m_pobjBackground.spriteName = "button_11";
		}
	}
	
	void OnClick()
	{
		if( OnClickEvent != null )
			OnClickEvent();
	}
	
	public event Callback OnClickEvent; 
}
