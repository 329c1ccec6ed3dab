/*
 * Shows or hides the wall's sprite object through a private toggle.
 */
using UnityEngine;

public class MazeWall : MonoBehaviour
{
	public UISprite m_pobjSprite;

	private void Show(bool show)
	{
		m_pobjSprite.gameObject.SetActive(show);
	}
}
