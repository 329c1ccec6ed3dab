/*
 * Fills one exchange-good cell from JSON holding a card id, a point cost and a count. Init looks
 * the card up and returns false when it is missing, and OnClickTex uses the stored id to open the
 * card details.
 */
using UnityEngine;
using LitJson;

public class GoodPrefab : MonoBehaviour {
	public StringIDLabel m_strlabelHint;
	public UILabel m_labelCount;
	public UITexture m_tex;

	private string cardid;

	public bool Init(JsonData data) {
		cardid = data["cardId"].ToString();
		CardInfo card = CardDataBase.Instance.GetCardForID(data["cardId"].ToString());
		// With no card found, the hint leaves out the card name and neither the texture nor the
		// English font size is set.
		if (card == null) {
			DebugLog.LogError("don't find Card  "+data["cardId"].ToString());
			m_strlabelHint.text = "1=" + data["point"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("points");
			m_labelCount.text = data["num"].ToString();
			return false;
		}
		
		// Builds the hint as "1", the card name, "=", the point cost and the localized word for
		// points, for example "1" + name + "=50" + points.
		m_strlabelHint.text = "1" + card.CardName + "=" + data["point"].ToString() + LanguageSystem.Instance.IDTable.GetUIString("points");
		m_labelCount.text = data["num"].ToString();
		
		ResourceSystem.Load(Common.GetCardHeadPath(card.CardId), delegate(Object asset) {
			m_tex.mainTexture = asset as Texture;
		});

		if (GameClient.Instance.m_strLanguage == "en") {
			m_strlabelHint.FontSize = new Vector2(25f, 25f);
		}
		return true;
	}

	public void Clear() {
		m_labelCount.text = "0";
	}

	void OnClickTex () {
		CardInfo card = CardDataBase.Instance.GetCardForID(cardid);
		if (card == null) {
			return;
		}
		IxleniaCardDetails.CreateBaseCardID (card.CardId, null, null, null);
	}
}
