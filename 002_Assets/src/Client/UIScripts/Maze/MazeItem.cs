/*
 * Draws one maze piece, chosen by the absolute value of its type, and animates its moves between
 * cells. Init picks the sprite, removes the swords overlay for some types, and mirrors or nudges
 * stair pieces. SetDepth then layers the piece by row. StepTo tweens the piece to a new position
 * and passes the caller's callback on once the tween ends.
 */
using UnityEngine;

public class MazeItem : MonoBehaviour
{
	public UISprite m_pobjSprite;
	public UISprite m_pobjSwords;
	private int m_n32Type;
	public TweenPosition m_pobjTweener;
	private Callback m_pfuncCallback;

	public void Init(int type, bool bFinished, bool bLeft)
	{
		m_n32Type = type;
		switch (Mathf.Abs(type))
		{
		case 0:
			int vipLevel = int.Parse(UserData.Instance.Info.VipLevel);
			m_pobjSprite.spriteName = "chess_piece_player";
			if (UserSettings.ShowVIPAvatar)
			{
				// Later checks override earlier ones: VIP 5 gives VIP4, 8 gives VIP7, and 10
				// passes all three checks and ends on VIP10.
				if (vipLevel > 3)
					m_pobjSprite.spriteName = "VIP4";
				if (vipLevel > 6)
					m_pobjSprite.spriteName = "VIP7";
				if (vipLevel == 10)
					m_pobjSprite.spriteName = "VIP10";
			}
			Destroy(m_pobjSwords.gameObject);
			// Cleared after destroying so that SetDepth and the stair code skip the overlay.
			m_pobjSwords = null;
			m_pobjSprite.MakePixelPerfect();
			break;
		case 3:
			m_pobjSprite.spriteName = "chess_piece_monster";
			m_pobjSprite.MakePixelPerfect();
			break;
		case 100:
			m_pobjSprite.spriteName = "braizer";
			Destroy(m_pobjSwords.gameObject);
			m_pobjSwords = null;
			m_pobjSprite.MakePixelPerfect();
			break;
		case 2:
			m_pobjSprite.spriteName = "treasure_close";
			break;
		case 4:
			m_pobjSprite.spriteName = "downstairs";
			Destroy(m_pobjSwords.gameObject);
			m_pobjSwords = null;
			if (!bLeft)
				m_pobjSprite.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
			m_pobjSprite.MakePixelPerfect();
			break;
		case 5:
			m_pobjSprite.spriteName = "upstairs";
			if (bFinished)
			{
				Destroy(m_pobjSwords.gameObject);
				m_pobjSwords = null;
			}
			if (bLeft)
				m_pobjSprite.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
			Vector3 spritePos = m_pobjSprite.transform.localPosition;
			spritePos.x += bLeft ? -17 : 17;
			m_pobjSprite.transform.localPosition = spritePos;
			if (m_pobjSwords != null)
			{
				Vector3 swordsPos = m_pobjSwords.transform.localPosition;
				swordsPos.x += bLeft ? -11 : 11;
				m_pobjSwords.transform.localPosition = swordsPos;
			}
			m_pobjSprite.MakePixelPerfect();
			break;
		}
	}

	public void SetDepth(int y)
	{
		// Each row owns five depth values. For row 4 the sprite gets 21, the swords get 22, and
		// the player piece gets 23 so that it draws above the swords.
		m_pobjSprite.depth = y * 5 + 1;
		if (m_pobjSwords != null)
			m_pobjSwords.depth = y * 5 + 2;
		if (m_n32Type == 0)
			m_pobjSprite.depth = y * 5 + 3;
	}

	public void StepTo(Vector3 position, Callback cb)
	{
		m_pobjTweener.enabled = true;
		m_pfuncCallback = cb;
		m_pobjTweener.style = UITweener.Style.Once;
		m_pobjTweener.from = transform.localPosition;
		m_pobjTweener.to = position;
		m_pobjTweener.eventReceiver = gameObject;
		m_pobjTweener.callWhenFinished = "OnStepArrive";
		m_pobjTweener.Reset();
	}

	private void OnStepArrive()
	{
		m_pobjTweener.enabled = false;
		GameClient.Instance.NextTick(m_pfuncCallback);
	}
}
