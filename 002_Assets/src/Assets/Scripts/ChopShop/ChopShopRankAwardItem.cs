/*
 * Fills one row of the rank-reward list from a JSON entry that has a rank range, a reward type, a
 * value and, for card rewards, a card id. Init must run first: it sets the labels and icon and
 * stores the entry, and OnClickTex later reads that stored entry to decide whether to open the
 * card details.
 */
using UnityEngine;
using LitJson;

public class ChopShopRankAwardItem : MonoBehaviour {
	public UISprite m_sprHeaderPic;
	public UITexture m_texHeaderPic;
	public UILabel m_labelCoin;
	public UILabel m_labelRankNum;
	public StringIDLabel m_strlabelType;
	public UILabel m_lblAwardDetailName;
	public UITexture m_texHeadCover;
	public UILabel m_lblAwardCount;
	private JsonData m_JsData = null;

	public void Init (JsonData data) {
		// For English only, every StringIDLabel under this row is set to size 36 and the rank
		// label is moved to a fixed spot.
		if (GameClient.Instance.m_strLanguage == "en") {
			StringIDLabel[] array = gameObject.transform.GetComponentsInChildren<StringIDLabel>();
			foreach (StringIDLabel item in array) {
				item.FontSize = new Vector2(36f, 36f);
			}
			m_labelRankNum.transform.localPosition = new Vector3(567f, -55f, -1f);
		}
		// The range is compared as text. A start of 3 and an end of 3 shows "3", while 4 and 10
		// show "4-10".
		if (data["range"]["start"].ToString() == data["range"]["end"].ToString()) {
			m_labelRankNum.text = data["range"]["start"].ToString();
		}
		else {
			m_labelRankNum.text = data["range"]["start"].ToString() + "-" + data["range"]["end"].ToString();
		}

		m_JsData = data;
		// Reset first because the row can be set up again. A type not handled below keeps these
		// blanks and whatever icons were visible before.
		m_lblAwardDetailName.text = string.Empty;
		// The award value is appended to this prefix in each handled case, so a value of 500 shows
		// "x 500".
		m_lblAwardCount.text = "x ";
		m_texHeadCover.gameObject.SetActive(false);
		switch (int.Parse(data["type"].ToString())) {
		case 1:
			m_sprHeaderPic.gameObject.SetActive(true);
			m_sprHeaderPic.spriteName = "icon_coin_2";
			m_texHeaderPic.gameObject.SetActive(false);
			m_lblAwardCount.text += data["value"].ToString();
			m_strlabelType.stringID = "Award_1";
			break;
		case 2:
			m_sprHeaderPic.gameObject.SetActive(true);
			m_sprHeaderPic.spriteName = "icon_dimond_2";
			m_texHeaderPic.gameObject.SetActive (false);
			m_lblAwardCount.text += data["value"].ToString();
			m_strlabelType.stringID = "Award_2";
			break;
		case 3:
			m_sprHeaderPic.gameObject.SetActive(true);
			m_sprHeaderPic.spriteName = "icon_piece_1";
			m_texHeaderPic.gameObject.SetActive (false);
			m_lblAwardCount.text += data["value"].ToString();
			m_strlabelType.stringID = "Award_3";
			break;
		case 4:
			// The head texture arrives through a callback and may be assigned after Init has
			// returned.
			ResourceSystem.Load(Common.GetCardHeadPath(data["id"].ToString()), delegate(Object asset) {
				m_texHeaderPic.mainTexture = asset as Texture;
			});

			m_sprHeaderPic.gameObject.SetActive(false);
			CardInfo card = CardDataBase.Instance.GetCardForID(data["id"].ToString());
			// If the card is not in the local database, the name and type labels are cleared while
			// the count and texture are still shown.
			if (card != null) {
				m_lblAwardDetailName.text = card.CardName;
				m_strlabelType.stringID = "Award_4";
			}
			else {
				m_lblAwardDetailName.text = string.Empty;
				m_strlabelType.text = string.Empty;
			}
			m_lblAwardCount.text += data["value"].ToString();
			m_texHeaderPic.gameObject.SetActive(true);
			break;
		case 7:
				//碎片
			ResourceSystem.Load(Common.GetCardHeadPath(data["id"].ToString()), delegate(Object asset) {
				m_texHeaderPic.mainTexture = asset as Texture;
			});

			m_sprHeaderPic.gameObject.SetActive(false);
			// Type 7 differs from type 4 only in showing this cover over the head and in using the
			// "chip" type label.
			m_texHeadCover.gameObject.SetActive(true);
			CardInfo cards = CardDataBase.Instance.GetCardForID(data["id"].ToString());
			if (cards != null) {
				m_lblAwardDetailName.text = cards.CardName;
				m_strlabelType.stringID = "chip";
			}
			else {
				m_lblAwardDetailName.text = string.Empty;
				m_strlabelType.text = string.Empty;
			}
			m_lblAwardCount.text += data["value"].ToString();
			m_texHeaderPic.gameObject.SetActive(true);
			break;
		}
	}

	void OnClickTex () {
		// Only a type 4 entry opens the card details; every other type ignores the click.
		if (!m_JsData["type"].Equals(4)) {
			return;
		}
		CardInfo card = CardDataBase.Instance.GetCardForID(m_JsData["id"].ToString());
		if (card == null) {
			return;
		}
		IxleniaCardDetails.CreateBaseCardID (card.CardId, null, null, null);
	}
}
