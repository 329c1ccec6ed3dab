/*
 * Shows a card's name, star colour and head picture by id, and opens that card's details when the
 * picture is clicked.
 */
using UnityEngine;

public class JourneyCard : MonoBehaviour {
	
	public StringIDLabel m_strlabelHint;
	public UITexture m_tex;
	string cardid;
	
	/// <summary>
	/// Returns false and hides the object when the id is not in CardDataBase.
	/// </summary>
	public bool Init(string id)
	{
		cardid = id;
		CardInfo card = CardDataBase.Instance.GetCardForID (cardid);
		
		if (card == null) 
		{
			gameObject.SetActive(false);
			DebugLog.LogError ("don't find Card  "+id);
			return false;		
		}
		
		m_strlabelHint.text = card.CardName;
		m_strlabelHint.color = card.StarColor;

		ResourceSystem.Load( Common.GetCardHeadPath(card.CardId), 
		                    (UnityEngine.Object asset) => { 
			m_tex.mainTexture = asset as Texture;
			});

		return true;
	}
	
	void OnClickTex()
	{
		// Looks the card up again from the stored id and ignores the click if it is not found.
		CardInfo card = CardDataBase.Instance.GetCardForID (cardid);
		
		if (card == null) 
		{
			return;
		}

		IxleniaCardDetails.CreateBaseCardID(card.CardId,0,0);
	}
}
