/*
 * Fills one activity-reward row from JSON. Init serves entries with status "1", "2" or "3" and an
 * "actPoint" value, and InitJourney serves entries with status "0" or "1" and a "point" value.
 * Both choose the reward display from the first key found in "reward", and they store a card id or
 * a chip id. OnClick opens the details for whichever id was stored.
 */
using UnityEngine;
using LitJson;

public class ItemPrefab : MonoBehaviour {
	public StringIDLabel m_strlabelName;
	public StringIDLabel m_strlabelPoint;
	public StringIDLabel m_strlabelStatus;
	public StringIDLabel m_strlabelCardInfo;
	public UISprite m_uiSprite;
	private string m_n32CardId;
	private string m_n32RunId;
	private string m_n32CardChipId;

	public void Init(JsonData data) {
		// Ids are cleared and the star sprite hidden first, since a reused row must not keep the
		// previous reward.
		m_n32RunId = null;
		m_n32CardId = null;
		m_n32CardChipId = null;
		m_uiSprite.gameObject.SetActive(false);
		// Each status sets the colours and the status string. Any other status keeps the colours
		// and status text of the row's earlier use.
		if (data ["status"].ToString () == "3") {
			m_strlabelName.color = new Color(1, 1, 0, 1);
			m_strlabelPoint.color = new Color(1, 1, 0, 1);
			m_strlabelStatus.color = new Color(1, 0, 0, 1);
			m_strlabelCardInfo.color = new Color(1, 1, 0, 1);
			m_strlabelStatus.stringID = "dwarfNotFin";
		}
		else if (data ["status"].ToString () == "2") {
			m_strlabelName.color = new Color(1, 1, 0, 1);
			m_strlabelPoint.color = new Color(1, 1, 0, 1);
			m_strlabelStatus.color = new Color(0, 1, 0, 1);
			m_strlabelCardInfo.color = new Color(1, 1, 0, 1);
			m_strlabelStatus.stringID = "dwarfFin";
		}
		else if (data ["status"].ToString () == "1") {
			m_strlabelName.color = new Color(1, 1, 0, 1);
			m_strlabelPoint.color = new Color(1, 1, 0, 1);
			m_strlabelStatus.color = new Color(0, 1, 0, 1);
			m_strlabelCardInfo.color = new Color(1, 1, 0, 1);
			m_strlabelStatus.stringID = "dwarfGot";
		}
		m_strlabelPoint.text = data ["actPoint"].ToString () + " " + LanguageSystem.Instance.IDTable.GetUIString("points");
		// Keys are tried in order and only the first match is shown, so an entry with both "coins"
		// and "card" shows only coins.
		if (data["reward"].Contains ("coins")) {
			m_strlabelName.stringID = "activity1";
			m_strlabelName.Format(new string[] { data["reward"]["coins"].ToString() });
		}
		else if (data["reward"].Contains ("ticket")) {
			m_strlabelName.stringID = "activity3";
			m_strlabelName.Format(new string[] { data["reward"]["ticket"].ToString() });
		}
		else if (data["reward"].Contains ("card")) {
			m_uiSprite.gameObject.SetActive(true);
			// Only the first card in the reward array is used.
			m_n32CardId = data["reward"]["card"][0].ToString();
			CardInfo card = CardDataBase.Instance.GetCardForID(data["reward"]["card"][0].ToString());
			if (card != null) {
				// The star sprite name is built from the card's star count, so a star count of 5
				// gives "card_star_5".
				m_uiSprite.spriteName = "card_star_" + card.Star.ToString();
				m_strlabelCardInfo.text = LanguageSystem.Instance.IDTable.GetUIString(LanguageSystem.Instance.IDTable.GetUIString("Award_4")) + " " + card.CardName;
			}
			else {
				DebugLog.LogError("don't find Card "+data["reward"]["card"][0].ToString());
			}
		}
		else if (data["reward"].Contains ("cash")) {
			m_strlabelName.stringID = "activity2";
			m_strlabelName.Format(new string[] { data["reward"]["cash"].ToString() });
		}
		else if (data["reward"].Contains ("cardChips")) {
			m_uiSprite.gameObject.SetActive(true);
			// In this format, "cardChips" is an array of objects that each carry a chipId and a
			// num.
			m_n32CardChipId = data["reward"]["cardChips"][0]["chipId"].ToString();
			CardInfo card = CardDataBase.Instance.GetCardForID(data["reward"]["cardChips"][0]["chipId"].ToString());
			if (card != null) {
				m_uiSprite.spriteName = "card_star_" + card.Star.ToString();
				m_strlabelCardInfo.text = LanguageSystem.Instance.IDTable.GetUIString("chip") + " " + card.CardName + " X" + data["reward"]["cardChips"][0]["num"].ToString();
			}
			else {
				DebugLog.LogError("don't find Card chip "+data["reward"]["cardChips"][0]["chipId"].ToString());
			}
		}
	}

	/// <summary>
	/// Status "0" is shown with a red status text, and status "1" is shown with every label in a
	/// cyan colour.
	/// </summary>
	public void InitJourney(JsonData data) {
		m_n32RunId = null;
		m_n32CardId = null;
		m_n32CardChipId = null;
		m_uiSprite.gameObject.SetActive(false);
		if (data ["status"].ToString () == "0") {
			m_strlabelName.color = new Color(1, 1, 0, 1);
			m_strlabelPoint.color = new Color(1, 1, 0, 1);
			m_strlabelStatus.color = new Color(1, 0, 0, 1);
			m_strlabelCardInfo.color = new Color(1, 1, 0, 1);
			m_strlabelStatus.stringID = "dwarfNotFin";
		}
		else if (data ["status"].ToString () == "1") {
			m_strlabelName.color = new Color(0.1f, 0.9f, 0.8f, 1);
			m_strlabelPoint.color = new Color(0.1f, 0.9f, 0.8f, 1);
			m_strlabelStatus.color = new Color(0.1f, 0.9f, 0.8f, 1);
			m_strlabelCardInfo.color = new Color(0.1f, 0.9f, 0.8f, 1);
			m_strlabelStatus.stringID = "dwarfGot";
		}
		// Journey entries take their points from "point", not "actPoint".
		m_strlabelPoint.text = data ["point"].ToString () + " " + LanguageSystem.Instance.IDTable.GetUIString("points");
		if (data["reward"].Contains ("coins")) {
			m_strlabelName.stringID = "activity1";
			m_strlabelName.Format(new string[] { data["reward"]["coins"].ToString() });
		}
		else if (data["reward"].Contains ("ticket")) {
			m_strlabelName.stringID = "activity3";
			m_strlabelName.Format(new string[] { data["reward"]["ticket"].ToString() });
		}
		else if (data["reward"].Contains ("card")) {
			m_uiSprite.gameObject.SetActive(true);
			m_n32CardId = data["reward"]["card"][0].ToString();
			CardInfo card = CardDataBase.Instance.GetCardForID(data["reward"]["card"][0].ToString());
			if (card != null) {
				m_uiSprite.spriteName = "card_star_" + card.Star.ToString();
				m_strlabelCardInfo.text = LanguageSystem.Instance.IDTable.GetUIString(LanguageSystem.Instance.IDTable.GetUIString("Award_4")) + " " + card.CardName;
			}
			else {
				DebugLog.LogError("don't find Card "+data["reward"]["card"][0].ToString());
			}
		}
		else if (data["reward"].Contains ("cash")) {
			m_strlabelName.stringID = "activity2";
			m_strlabelName.Format(new string[] { data["reward"]["cash"].ToString() });
		}
		else if (data["reward"].Contains ("honor")) {
			
		}
		else if (data["reward"].Contains ("cardChip")) {
			m_uiSprite.gameObject.SetActive(true);
			// In this format, "cardChip" is an array of ids, and the counts sit in a parallel
			// "cardChipNum" array that is also read at index 0.
			m_n32CardChipId = data["reward"]["cardChip"][0].ToString();
			CardInfo card = CardDataBase.Instance.GetCardForID(data["reward"]["cardChip"][0].ToString());
			if (card != null) {
				m_uiSprite.spriteName = "card_star_" + card.Star.ToString();
				m_strlabelCardInfo.text = LanguageSystem.Instance.IDTable.GetUIString("chip") + " " + card.CardName + " X" + data["reward"]["cardChipNum"][0].ToString();
			}
			else {
				DebugLog.LogError("don't find Card chip "+data["reward"]["cardChip"][0].ToString());
			}
		}
	}
	
	void OnClick () {
		// The ids are checked one by one, so every id that is set opens its own details view.
		if(m_n32CardId != null) {
			IxleniaCardDetails.CreateBaseCardID (m_n32CardId, string.Empty, string.Empty, null);
		}
		if (m_n32RunId != null) {
			IxleniaCardDetails.CreateBaseRuneID (m_n32RunId, string.Empty, string.Empty, null);
		}
		if (m_n32CardChipId != null) {
			IxleniaCardDetails.CreateBaseFragID(m_n32CardChipId);
		}
	}
}
