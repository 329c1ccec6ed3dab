/*
 * Drives one side of a card battle on screen. Init reads that side's JSON (nickname, avatar,
 * level, HP, cards, runes) into Card and Rune objects keyed by UUID. Later calls move each Card
 * between waiting, battle and dead lists while spawning, tweening and destroying the FightCard
 * objects that show it. Creation methods load prefabs asynchronously, so list changes happen
 * inside the load callback and the caller's callback fires after them. Cards leaving a list are
 * often nulled in place, and the Tidy methods later compact the lists and spring the remaining
 * cards into slots taken from fixed layouts for one to five cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Fighter : MonoBehaviour {

	/// <summary>
	/// Shared battle state: BattleType, the attacker and defender fighters, IsWaitingManualControl
	/// and ActiveManual are all read or called from here.
	/// </summary>
	public BattleGround m_pobjBattleGround;

	public StringIDLabel m_pobjLabelNickName;

	public UILabel m_pobjLabelLevel;

	/// <summary>
	/// Shows HP as a percentage, because Init sets its maximum to 100 and feeds it HPRate. Its
	/// parent transform is also the point that new cards fly from and that effects attach to.
	/// </summary>
	public TweenNumber m_pobjLabelHP;
	
	public UITexture m_pobjHeadImg;
	
	/// <summary>
	/// Child 0 of this transform is the parent of every waiting-card object; the methods here never
	/// use this transform itself as a parent.
	/// </summary>
	public Transform m_pobjWaitingCards;

	public Transform m_pobjBattleCardsLocator;

	/// <summary>
	/// Init pairs the i-th rune in the data with the i-th slot here, so the array needs at least as
	/// many entries as the data has runes.
	/// </summary>
	public FightRune[] m_szobjRunes;

	public Transform m_pobjTomb;

	/// <summary>
	/// Only the attacker side may place or withdraw cards locally and eject waiting cards. The flag
	/// also picks which side of the board the card rows use.
	/// </summary>
	public bool m_bIsAttacker;

	/// <summary>
	/// Index in m_listBattleCards of the first locally placed card, or -1 when there is none.
	/// CreateLocalBattleCard sets it; CreateBattleCard's reuse path and RemoveLocalBattleCard reset
	/// it.
	/// </summary>
	protected int m_n32LocalBattleCardIndex = -1;

	protected JsonData m_pobjData;

	protected int m_n32currHp;

	public Dictionary<string, Card> m_dictobjCards;

	public Dictionary<string, Rune> m_dictobjRunes;

	/// <summary>
	/// The three lists may hold null entries between a card leaving and the next Tidy call, which
	/// compacts them.
	/// </summary>
	public List<Card> m_listWaitingCards;

	public List<Card> m_listBattleCards;

	public List<Card> m_listDeadCards;

	/// <summary>
	/// Always zero or negative; TidyCard and SpringBattleCard store it. A battle card at list index
	/// i uses slot i + offset and is hidden when that slot does not exist.
	/// </summary>
	protected int m_n32BattleCardsOffset = 0;

	/// <summary>
	/// Fan layouts keyed by card count, one entry per slot from left to right.
	/// GetWaitingCardsPosition keeps only the x of each entry.
	/// </summary>
	private static Dictionary<int, List<Vector3>> m_dictWaitingCardsPosition = new Dictionary<int, List<Vector3>>()
	{
		{
			1, new List<Vector3>()
			{
				new Vector3(0f, 32.5f, 0f),
			}
		},
		{
			2, new List<Vector3>()
			{
				new Vector3(-60f, 28f, 2.5f),
				new Vector3(60f, 28f, -2.5f),
			}
		},
		{
			3, new List<Vector3>()
			{
				new Vector3(-120f, 28f, 5f),
				new Vector3(0f, 32.5f, 0f),
				new Vector3(120f, 28f, -5f),
			}
		},
		{
			4, new List<Vector3>()
			{
				new Vector3(-135f, 20f, 7.5f),
				new Vector3(-45f, 28f, 2.5f),
				new Vector3(45f, 28f, -2.5f),
				new Vector3(135f, 20f, -7.5f),
			}
		},
		{
			5, new List<Vector3>()
			{
				new Vector3(-135f, 23f, 10f),
				new Vector3(-67.5f, 30f, 5f),
				new Vector3(0f, 32.5f, 0f),
				new Vector3(67.5f, 30f, -5f),
				new Vector3(135f, 23f, -10f),
			}
		},
	};

	/// <summary>
	/// Eject layouts keyed by card count; GetEjectCardsPosition returns these entries lowered by 40
	/// in y.
	/// </summary>
	private static Dictionary<int, List<Vector3>> m_dictEjectCardsPosition = new Dictionary<int, List<Vector3>>()
	{
		{
		1, new List<Vector3>()
			{
				new Vector3(0f, 167.5f, 0f)
			}
		},
		{
			2, new List<Vector3>()
			{
				new Vector3(-66f, 163f, 2.5f),
				new Vector3(66f, 163f, -2.5f),
			}
		},
		{
			3, new List<Vector3>()
			{
				new Vector3(-132f, 160f, 5f),
				new Vector3(0f, 167.5f, 0f),
				new Vector3(132f, 160f, -5f),
			}
		},
		{
			4, new List<Vector3>()
			{
				new Vector3(-198f, 151f, 7.5f),
				new Vector3(-66f, 163f, 2.5f),
				new Vector3(66f, 163f, -2.5f),
				new Vector3(198f, 151f, -7.5f),
			}
		},
		{
			5, new List<Vector3>()
			{
				new Vector3(-254f, 143f, 10f),
				new Vector3(-128f, 160f, 5f),
				new Vector3(0f, 167.5f, 0f),
				new Vector3(128f, 160f, -5f),
				new Vector3(254f, 143f, -10f),
			}
		},
	};

	public int HP
	{
		get
		{
			return m_n32currHp;
		}

		set
		{
			// No clamping here; HPRate clamps when it converts HP into a percentage.
			m_n32currHp = value;
		}
	}

	public int HPMax
	{
		get
		{
			// Parsed from the JSON on every read. Init copies the same value into the current HP,
			// so a fighter starts at full health.
			return int.Parse(m_pobjData["HP"].ToString());
		}
	}

	public bool hasManualCard
	{
		get
		{
			// True only while the local index points inside the battle list; the -1 sentinel
			// always fails the first test.
			return m_n32LocalBattleCardIndex >= 0 && m_n32LocalBattleCardIndex < m_listBattleCards.Count;
		}
	}

	// Use this for initialization
	void Start () {
		// English nicknames get a fixed 23-point font size; other languages keep the label's own
		// size.
		if(GameClient.Instance.m_strLanguage == "en") {	
			m_pobjLabelNickName.FontSize = new Vector2(23f, 23f);
		}	
	}

	/// <summary>
	/// Whether this fighter belongs to the local user.
	/// </summary>
	public bool IsAvatar
	{
		get
		{
			// Compares the Uid in this fighter's data against the logged-in user's UID as strings.
			string strUID = m_pobjData["Uid"].ToString();
			return UserData.Instance.Info.UID.Equals(strUID);
		}
	}

	public int ManualBattleCardIndex
	{
		get
		{
			return m_n32LocalBattleCardIndex;
		}
	}

	public string ManualCards
	{
		get
		{
			// Joins the UUIDs from the local index to the end of the battle list, each followed by
			// a comma, for example "a,b,". The result is empty when the index is -1, because the
			// loop test fails at once.
			string strManualList = string.Empty;
			for(int i = m_n32LocalBattleCardIndex; i >= 0 && i < m_listBattleCards.Count; ++i) {
				strManualList += m_listBattleCards[i].UUID + ",";
			}
			return strManualList;
		}

	}

	public int Offset
	{
		get
		{
			return m_n32BattleCardsOffset;
		}
	}

	/// <summary>
	/// Must run before any other method here, because it creates the card and rune dictionaries and
	/// the three lists.
	/// </summary>
	public void Init (JsonData data) {
		m_pobjData = data;

		m_pobjLabelNickName.text = data["NickName"].ToString();

		//main image
		string strImgID = data["Avatar"].ToString();
		string strGender = data["Sex"].ToString();
		string strTextureHead = Common.GetCardHeadPath(strImgID, strGender);
		
		// The texture arrives later. The callback checks that the head image still exists before
		// assigning to it.
		ResourceSystem.Load(strTextureHead, delegate(UnityEngine.Object texture) {
			if(texture != null && m_pobjHeadImg != null) {
				m_pobjHeadImg.mainTexture = texture as Texture;
			} else {
				Debug.Log("Can't find card head image!");
			}
		});
		
		//level
		m_pobjLabelLevel.text = data["Level"].ToString();
		
		//hp
		m_pobjLabelHP.SetMax(100);
		m_n32currHp = int.Parse(data["HP"].ToString());
		// In Boss, Thief and Journey battles the defender's HP is hidden, while the attacker's
		// still shows its percentage.
		if( m_pobjBattleGround.BattleType ==  BattleGround.Type.Boss || 
			m_pobjBattleGround.BattleType ==  BattleGround.Type.Thief ||
			m_pobjBattleGround.BattleType ==  BattleGround.Type.Journey) { // this is boss battle, change hp to unknown
			if(!m_bIsAttacker) m_pobjLabelHP.SetUnknown();
			else m_pobjLabelHP.SetCurrent(HPRate);
		} else {
			m_pobjLabelHP.SetCurrent(HPRate);
		}
		
		//cards
		m_dictobjCards = new Dictionary<string, Card>();
		for(int i=0; i<data["Cards"].Count; ++i) {
			JsonData card = data["Cards"][i];
			string strID = card["UUID"].ToString();
			Card objCard = new Card(card);
			
			objCard.m_pobjOwner = this;
			// Cards are keyed by UUID, so a repeated UUID in the data keeps only the later card.
			m_dictobjCards[strID] = objCard;
		}
		
		//runes
		m_dictobjRunes = new Dictionary<string, Rune>();
		for(int i=0; i<data["Runes"].Count; ++i) {
			JsonData rune = data["Runes"][i];
			string strID = rune["UUID"].ToString();
			// Each Rune constructor also initialises its FightRune slot.
			Rune objRune = new Rune(rune, m_szobjRunes[i]);
			
			objRune.m_pobjOwner = this;
			m_dictobjRunes[strID] = objRune;
		}
		
		m_listWaitingCards = new List<Card>();
		m_listBattleCards = new List<Card>();
		m_listDeadCards = new List<Card>();
	}

	public int HPRate
	{
		get
		{
			// Rounds up, then clamps to 0..100. For example, HP 37 of 120 gives 30.83, which is
			// returned as 31.
			float fRate = (float)HP * 100 / (float)HPMax;
			int n32Rate = Mathf.CeilToInt(fRate);
			if(n32Rate < 0) n32Rate = 0;
			else if(n32Rate > 100) n32Rate = 100;
			
			return n32Rate;
		}
	}

	public Card GetCard(string UUID)
	{
		// A null or empty UUID returns null instead of reaching the dictionary lookup.
		if(string.IsNullOrEmpty(UUID)) return null;
		
		Card objCard = null;
		if(m_dictobjCards.TryGetValue(UUID, out objCard)) {
			return objCard;
		}
		
		return null;
	}
	
	public Rune GetRune(string UUID)
	{
		if(string.IsNullOrEmpty(UUID)) return null;
		
		Rune objRune = null;
		if(m_dictobjRunes.TryGetValue(UUID, out objRune)) {
			return objRune;
		}
		
		return null;
	}
	
	public int GetBattleCardIndex(Card pobjCard)
	{
		// Matches by reference and returns -1 when the card is absent. The waiting and dead
		// lookups below work the same way.
		return m_listBattleCards.FindIndex(delegate(Card pobjOther)
		{
			return object.ReferenceEquals(pobjCard, pobjOther);
		});
	}

	public int GetWaitingCardIndex(Card pobjCard)
	{
		return m_listWaitingCards.FindIndex(delegate(Card pobjOther)
		{
			return object.ReferenceEquals(pobjCard, pobjOther);
		});
	}

	public int GetDeadCardIndex(Card pobjCard)
	{
		return m_listDeadCards.FindIndex(delegate(Card pobjOther)
		{
			return object.ReferenceEquals(pobjCard, pobjOther);
		});
	}

	public int GetBattleCardMaxShow()
	{
		// Matches the largest layout count, which GetBattleCardsPosition also clamps to.
		return 5;
	}

	public void ChangeWait(int count)
	{
		foreach(Card card in m_listWaitingCards) {
			// Adds count to each waiting card's wait (a relative change); Card.ChangeWait keeps
			// the result at zero or above.
			card.ChangeWait(count, false);
		}
	}

	public List<Vector3> GetWaitingCardsPosition(int count, bool isAttacker)
	{
		// A count of 0 still uses the one-card layout, and counts above 5 reuse the five-card
		// layout.
		count = Mathf.Clamp(count, 1, 5);
		List<Vector3> list = m_dictWaitingCardsPosition[count];
		List<Vector3> listPos = new List<Vector3>();
		for(int i = 0; i < list.Count; ++i) {
			Vector3 pos = list[i];
			// The output y is 66 for the attacker and -66 for the defender. The output z is always
			// 0, so rotations built from it are zero.
			pos.y = 66f;
			if(!isAttacker) {
				pos.y *= -1;
				pos.z *= -1;
			}
			pos.z = 0;
			listPos.Add(pos);
		}
		return listPos;
	}

	public List<Vector2> GetBattleCardsPosition(int count, bool isAttacker)
	{
		// Uses the larger of both sides' battle counts, so the two rows share the same slot
		// spacing and line up.
		count = Mathf.Max(count, m_pobjBattleGround.m_pobjDefender.m_listBattleCards.Count, m_pobjBattleGround.m_pobjAttacker.m_listBattleCards.Count);
		count = Mathf.Clamp(count, 1, 5);
		// Starting x is half the row width negated, where the row width is count*120 plus the gaps
		// between cells. For count 3 that gives -0.5*(360+8) = -184, so the slots sit at -184, -60
		// and 64.
		float x = -0.5f * (count * 120 + (count - 1) * (BattleCardCellWidth - 120));
		List<Vector2> list = new List<Vector2>();
		for(int i = 0; i < count; ++i) {
			Vector2 pos;
			pos.x = x + BattleCardCellWidth * i;
			// The attacker row sits below the centre line and the defender row above it.
			pos.y = isAttacker ? -100.5f : 100.5f;
			list.Add(pos);
		}
		return list;
	}

	public float BattleCardCellWidth
	{
		get
		{
			return 124f;
		}
	}

	public List<Vector3> GetEjectCardsPosition(int count)
	{
		count = Mathf.Clamp(count, 1, 5);
		List<Vector3> list = m_dictEjectCardsPosition[count];
		List<Vector3> listPos = new List<Vector3>();
		for(int i = 0; i < list.Count; ++i) {
			listPos.Add(new Vector3(list[i].x, list[i].y - 40f, list[i].z));
		}
		return listPos;
	}

	public delegate void OnFightCardCreate(FightCard card);

	public void NewWaitingCard(Card pobjCard, OnFightCardCreate cb)
	{
		string strPath = "GUI/Battle/Prefabs/WaitingCard";
		ResourceSystem.Load(strPath, delegate (UnityEngine.Object prefab) {
			// A card already in the waiting list keeps its own slot among the current count. A new
			// card takes the next slot of a layout one larger. For example, with 2 waiting cards a
			// new card gets slot 2 of the three-card layout.
			int index = GetWaitingCardIndex(pobjCard);
			int total = index == -1 ? m_listWaitingCards.Count + 1 : m_listWaitingCards.Count;
			int i = index == -1 ? m_listWaitingCards.Count : index;
			List<Vector3> list = GetWaitingCardsPosition(total, m_bIsAttacker);
			i = Mathf.Clamp(i, 0, list.Count - 1);
			Vector3 pos = list[i];
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.transform.parent = m_pobjWaitingCards.GetChild(0).transform;
			obj.transform.localScale = Vector3.one;
			// Stacks each card 6 units deeper per slot; the card then travels from From to To.
			obj.transform.localPosition = new Vector3(0, 0, -6 * i);
			obj.name = pobjCard.UUID;
			// The start point is the HP label's parent converted into the waiting container's
			// space, so the card appears to leave the fighter's portrait.
			Vector3 vecFrom = m_pobjWaitingCards.GetChild(0).InverseTransformPoint(m_pobjLabelHP.transform.parent.position);
			vecFrom.z += -5f;
			Vector3 vecTo = new Vector3(pos.x, pos.y, -6 * i);
			vecTo.z += -5f;
			FightCard card = obj.GetComponent<FightCard>();
			card.Init(pobjCard);
			card.From = vecFrom;
			card.To = vecTo;
			card.RotTo = new Vector3(0, 0, pos.z);
			cb(card);
		});
	}

	public void NewBattleCard(Card pobjCard, OnFightCardCreate cb)
	{
		string strPath = "GUI/Battle/Prefabs/BattleCard";
		ResourceSystem.Load(strPath, delegate (UnityEngine.Object prefab) {
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.transform.parent = m_pobjBattleCardsLocator;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.name = pobjCard.UUID;
			
			// Targets the slot after the current battle cards, capped at the last of at most five
			// slots.
			List<Vector2> list = GetBattleCardsPosition(m_listBattleCards.Count + 1, m_bIsAttacker);
			int index = Mathf.Min(m_listBattleCards.Count, list.Count - 1);
			Vector2 pos = list[index];
			FightCard card = obj.GetComponent<FightCard>();
			card.Init(pobjCard);
			Vector3 target = new Vector3(pos.x, pos.y, -5f);
			Vector3 vecFrom = Vector3.zero;
			// A waiting card starts from the waiting object's position and copies its rotation
			// into the tween. A card from the cemetery starts at the locator origin. Any other
			// status is logged and starts from the HP label.
			if(pobjCard.m_eStatus == Card.Status.Waiting) {
				vecFrom = card.Trans.parent.InverseTransformPoint(pobjCard.m_pobjWaitingCard.Trans.position);
				TweenRotation twRot = card.GetComponentInChildren<TweenRotation>();
				twRot.transform.localRotation = pobjCard.m_pobjWaitingCard.Rot;
			} else if(pobjCard.m_eStatus == Card.Status.Cemetery) {
			} else {
				DebugLog.LogError("Error: Create battle card when in status " + pobjCard.m_eStatus.ToString() + " cardID:" + pobjCard.UUID);
				vecFrom = card.Trans.parent.InverseTransformPoint(pobjCard.m_pobjOwner.m_pobjLabelHP.transform.parent.position);
			}
			vecFrom.z += -5f;
			Vector3 distance = target - vecFrom;
			card.From = vecFrom;
			card.SpringMove(distance);
			card.SpringRotTo(Vector3.zero);
			cb(card);
		});
	}

	public void CreateWaitingCard(string cardID, OnFightCardCreate cb)
	{
		Card card = GetCard(cardID);
		if(card == null) {
			DebugLog.LogWarning("Card " +  cardID + " not found");
			cb(null);
			return;
		}
		// Restores current ATK, HP and wait from the JSON before the card enters the waiting row.
		card.Reset();
		card.m_eStatus = Card.Status.Waiting;
		ResourceSystem.Load("Sound/sfx_cardslide", delegate (UnityEngine.Object asset) {
			NGUITools.PlaySound(asset as AudioClip);
		});
		NewWaitingCard(card, delegate(FightCard pobjWaitingCard) {
			card.m_pobjWaitingCard = pobjWaitingCard;
			m_listWaitingCards.Add(card);
			// Compacts the waiting list and springs every card, including the new one, to the
			// layout for the new count.
			TidyWaitingCard(null);
			cb(pobjWaitingCard);
		});
	}

	public void CreateBattleCard(string cardID, OnFightCardCreate cb)
	{
		Card card = GetCard(cardID);
		if(card == null) {
			DebugLog.LogWarning("Card " +  cardID + " not found");
			cb(null);
			return;
		}
		// With no battle object yet, one is built and appended to the list. A card already placed
		// through CreateLocalBattleCard keeps its object and only changes status.
		if(card.m_pobjBattleCard == null) {
			NewBattleCard(card, delegate(FightCard pobjBattleCard) {
				card.m_pobjBattleCard = pobjBattleCard;
				card.m_eStatus = Card.Status.Fighting;
				m_listBattleCards.Add(card);
				if(card.m_pobjWaitingCard != null) {
					int idx = GetWaitingCardIndex(card);
					// The waiting slot is nulled, not removed, so other waiting indexes stay valid
					// until the next tidy.
					m_listWaitingCards[idx] = null;
					Destroy(card.m_pobjWaitingCard.gameObject);
					card.m_pobjWaitingCard = null;
				}
				cb(pobjBattleCard);
			});
		} else {
			card.m_eStatus = Card.Status.Fighting;
			if(card.m_pobjWaitingCard != null) {
				int idx = GetWaitingCardIndex(card);
				m_listWaitingCards[idx] = null;
				Destroy(card.m_pobjWaitingCard.gameObject);
				card.m_pobjWaitingCard = null;
			}
			// Clears the local marker, so hasManualCard turns false and ManualCards returns empty.
			m_n32LocalBattleCardIndex = -1;
			cb(card.m_pobjBattleCard);
		}
	}

	public void CreateLocalBattleCard(string cardID, OnFightCardCreate cb)
	{
		// The defender side cannot place cards locally; the callback still fires, with null.
		if(!m_bIsAttacker) { cb(null); return; }
		Card card = GetCard(cardID);
		// Only waiting cards whose wait has reached zero can be placed.
		if(card == null || card.m_eStatus != Card.Status.Waiting || !card.IsActive) {
			DebugLog.LogWarning("Card " +  cardID + " not in waiting");
			cb(null);
			return;
		}
		NewBattleCard(card, delegate(FightCard pobjBattleCard) {
			// Status stays Waiting and the waiting object is kept, so RemoveLocalBattleCard can
			// still undo the placement.
			card.m_pobjBattleCard = pobjBattleCard;
			m_listBattleCards.Add(card);
			// Only the first locally placed card sets the index and turns manual mode on; later
			// ones just extend the list after it.
			if(m_n32LocalBattleCardIndex == -1) {
				m_n32LocalBattleCardIndex = m_listBattleCards.Count - 1;
				m_pobjBattleGround.ActiveManual(true);
			}
			TidyBattleCard(null);
			cb(pobjBattleCard);
		});
	}

	public void RemoveLocalBattleCard(string cardID, OnFightCardCreate cb)
	{
		if(!m_bIsAttacker) { cb(null); return; }
		Card card = GetCard(cardID);
		// Accepts only a card placed by CreateLocalBattleCard: it has a battle object but is still
		// in Waiting status.
		if(card == null || !card.IsActive || card.m_pobjBattleCard == null || card.m_eStatus != Card.Status.Waiting) {
			DebugLog.LogWarning("Card " +  cardID + " not inwaiting");
			cb(null);
			return;
		}
		NewWaitingCard(card, delegate(FightCard pobjWaitingCard) {
			// The new waiting card is a temporary copy with its wait UI hidden. It flies from the
			// battle card back to the original waiting card's position and rotation.
			pobjWaitingCard.IsTemp = true;
			pobjWaitingCard.m_pobjWaitUI.gameObject.SetActive(false);
			Vector3 vecFrom = card.m_pobjWaitingCard.transform.InverseTransformPoint(card.m_pobjBattleCard.Trans.position);
			vecFrom.z += -5f;
			pobjWaitingCard.From = vecFrom;
			vecFrom = card.m_pobjWaitingCard.Trans.localPosition;
			pobjWaitingCard.To = vecFrom;
			pobjWaitingCard.RotTo = card.m_pobjWaitingCard.Rot.eulerAngles;
			pobjWaitingCard.transform.localPosition = new Vector3(0, 0, card.m_pobjWaitingCard.transform.localPosition.z + 20);
			Destroy(card.m_pobjBattleCard.gameObject);
			card.m_pobjBattleCard = null;
			// Remove shifts later entries down. For example, with list [A,B,L] and index 2,
			// removing L leaves two entries, so the index resets and manual mode turns off.
			m_listBattleCards.Remove(card);
			if(m_n32LocalBattleCardIndex >= m_listBattleCards.Count) {
				m_n32LocalBattleCardIndex = -1;
				m_pobjBattleGround.ActiveManual(false);
			}
			cb(pobjWaitingCard);
		});
	}

	public void CreateDeadCard(string cardID, OnFightCardCreate cb)
	{
		Card card = GetCard(cardID);
		if(card == null) {
			DebugLog.LogWarning("Card " +  cardID + " not found");
			cb(null);
			return;
		}
		// Added before the prefab loads, so the depth below counts this card as well.
		m_listDeadCards.Add(card);
		string strPath = "GUI/Battle/Prefabs/DeadCard";
		ResourceSystem.Load(strPath, delegate (UnityEngine.Object prefab) {
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.transform.parent = m_pobjTomb;
			obj.transform.localScale = Vector3.one;
			// Each later dead card sits one unit further along -z than the one before it.
			obj.transform.localPosition = new Vector3(0, 0, -m_listDeadCards.Count);
			card.m_pobjDeadCard = obj.GetComponent<FightCard>();
			card.m_pobjDeadCard.Init(card);
			if(card.m_eStatus == Card.Status.Fighting) {
				// The dead card starts where its battle or waiting object was, and that object's
				// list slot is nulled before the object is destroyed.
				card.m_pobjDeadCard.From = m_pobjTomb.InverseTransformPoint(card.m_pobjBattleCard.Trans.position);
				int index = GetBattleCardIndex(card);
				m_listBattleCards[index] = null;
				Destroy(card.m_pobjBattleCard.gameObject);
				card.m_pobjBattleCard = null;
			} else if(card.m_eStatus == Card.Status.Waiting) {
				card.m_pobjDeadCard.From = m_pobjTomb.InverseTransformPoint(card.m_pobjWaitingCard.Trans.position);
				int index = GetWaitingCardIndex(card);
				m_listWaitingCards[index] = null;
				Destroy(card.m_pobjWaitingCard.gameObject);
			} else {
				DebugLog.LogError("Error: Create dead card in status " + card.m_eStatus.ToString());
			}
			Vector3 target = Vector3.zero;
			target.z = -2;
			card.m_pobjDeadCard.SpringMoveTo(target);
			// Set only after the branch above, which reads the previous status.
			card.m_eStatus = Card.Status.Cemetery;
			cb(card.m_pobjDeadCard);
		});
	}

	public void RemoveDeadCard(Card card)
	{
		// Ignores cards that are not in the cemetery or that have no dead-card object.
		if(card.m_eStatus != Card.Status.Cemetery || card.m_pobjDeadCard == null) return;
		m_listDeadCards.Remove(card);
		Destroy(card.m_pobjDeadCard.gameObject);
		card.m_pobjDeadCard = null;
	}

	public List<Card> NeedEjectCards()
	{
		List<Card> list = new List<Card>();
		// Returns an empty list unless this is the attacker and the battleground is waiting for
		// manual control.
		if(!m_bIsAttacker || !m_pobjBattleGround.IsWaitingManualControl) return list;
		for(int i = 0; i < m_listWaitingCards.Count; ++i) {
			FightCard card = null;
			if(m_listWaitingCards[i] != null) card = m_listWaitingCards[i].m_pobjWaitingCard;
			// Collects the non-null waiting cards that are active (wait zero) and whose waiting
			// object is of the Card type.
			if(card != null && card.m_eType == FightCard.Type.Card && card.m_pobjCard.IsActive) list.Add(m_listWaitingCards[i]);
		}
		return list;
	}

	public void EjectWaitingCards(List<Card> ejectCards)
	{
		// Runs the coroutine on GameClient, so its lifetime does not depend on this component.
		GameClient.Instance.StartCoroutine(_EjectWaitingCards(ejectCards));
	}
	
	IEnumerator _EjectWaitingCards(List<Card> ejectCards)
	{
		int count = ejectCards.Count;
		if(count == 0) yield break;
		// The delay between cards shrinks as the count grows: 1 card gives 0.1 s, 3 cards give
		// 0.07 s and 5 cards give 0.05 s.
		float time = count == 1 ? 0.1f : 0.1f - 0.01f * count;
		for(int i = 0; i < count; ++i) {
			if(ejectCards[i] == null || ejectCards[i].m_pobjWaitingCard == null) continue;
			ejectCards[i].m_pobjWaitingCard.EjectWaitingCard(count, i);
			yield return new WaitForSeconds(time);
		}
	}

	public void PullWaitingCards()
	{
		GameClient.Instance.StartCoroutine(_PullWaitingCards());
	}

	IEnumerator _PullWaitingCards()
	{
		// After 0.2 s, cards without a battle object slide back. Cards that have one lose their
		// waiting object and list slot, then the list is tidied.
		yield return new WaitForSeconds(0.2f);
		for(int i = 0; i < m_listWaitingCards.Count; ++i) {
			if(m_listWaitingCards[i] == null || m_listWaitingCards[i].m_pobjWaitingCard == null) continue;
			if(m_listWaitingCards[i].m_pobjBattleCard == null) {
				m_listWaitingCards[i].m_pobjWaitingCard.PullWaitingCard();
			} else {
				Destroy(m_listWaitingCards[i].m_pobjWaitingCard.gameObject);
				m_listWaitingCards[i].m_pobjWaitingCard = null;
				m_listWaitingCards[i] = null;
			}
		}
		TidyWaitingCard(null);
	}

	public Vector2 GetReviveBattlePosition(string cardID)
	{
		// Sentinel far to the left; if max never moves, no other fighting card was found.
		Vector2 min = -10000 * Vector2.one;
		Vector2 max = min;
		Card objcard = null;
		for(int i = 0; i < m_listBattleCards.Count; ++i) {
			objcard = m_listBattleCards[i];
			// Skips nulls, the card being revived, and cards not in Fighting status.
			if(objcard == null || objcard.m_pobjBattleCard == null ||
				objcard.UUID.Equals(cardID) || objcard.m_eStatus != Card.Status.Fighting) continue;
			if(objcard.m_pobjBattleCard.Trans.localPosition.x > max.x) {
				Vector3 pos = objcard.m_pobjBattleCard.Trans.localPosition;
				max = new Vector2(pos.x, pos.y);
			}
		}
		if(max == min) {
			// With no other fighting card the revived card takes the first slot. Otherwise it goes
			// one cell to the right of the rightmost card.
			List<Vector2> list = GetBattleCardsPosition(m_listBattleCards.Count, m_bIsAttacker);
			max = list[0];
		} else {
			max.x += BattleCardCellWidth;
		}
		return max;
	}
	public int TidyCard(Callback cb)
	{
		// Type 0 tidies both rows with no offset.
		return TidyCard(cb, 0, 0);
	}
	
	public int TidyWaitingCard(Callback cb)
	{
		// Only the waiting row is tidied. The stored Offset is passed because TidyCard overwrites
		// it.
		return TidyCard(cb, Offset, 1);
	}

	public int TidyBattleCard(Callback cb)
	{
		// With 5 or fewer cards the offset is clamped to 0. With 7 cards it is -2, so the first
		// two cards are hidden and the last five fill the slots.
		return TidyCard(cb, GetBattleCardMaxShow() - m_listBattleCards.Count, 2);
	}

	/// <summary>
	/// Tidies the card.
	/// </summary>
	/// <returns>The card count will play back, if cardcount=0, call cb</returns>
	/// <param name="cb">Callback.</param>
	public int TidyCard(Callback cb, int offset, int type)
	{
		// Positive offsets clamp to zero, so cards can only shift left.
		if(offset > 0) offset = 0;
		m_n32BattleCardsOffset = offset;
		int changed = 0;
		if(type == 0 || type == 1) {
			if(m_listWaitingCards.Count > 0) {
				// Compacts from the end so RemoveAt never skips an entry.
				for(int i = m_listWaitingCards.Count - 1; i >= 0; --i) {
					if(m_listWaitingCards[i] == null) {
						m_listWaitingCards.RemoveAt(i);
					}
				}
				List<Vector3> list = GetWaitingCardsPosition(m_listWaitingCards.Count, m_bIsAttacker);
				for(int i = 0; i < m_listWaitingCards.Count; ++i) {
					// While the attacker waits for manual control, active waiting cards are left
					// where they are.
					if(m_listWaitingCards[i].m_pobjWaitingCard.m_pobjCard.IsActive && m_pobjBattleGround.IsWaitingManualControl && m_bIsAttacker) continue;
					int index = Mathf.Clamp(i, 0, list.Count - 1);
					Vector3 target = new Vector3(list[index].x, list[index].y, 0);
					Vector3 distance = target - m_listWaitingCards[i].m_pobjWaitingCard.Trans.localPosition;
					// Cards already at their target neither move nor count toward the return
					// value.
					if(distance == Vector3.zero) continue;
					changed++;
					m_listWaitingCards[i].m_pobjWaitingCard.transform.localPosition = new Vector3(0, 0, -6 * i);
					// Each moving card carries the callback, and the return value is the number of
					// springs started.
					m_listWaitingCards[i].m_pobjWaitingCard.SetCallback(cb);
					m_listWaitingCards[i].m_pobjWaitingCard.SpringMove(distance);
					m_listWaitingCards[i].m_pobjWaitingCard.SpringRotTo(new Vector3(0, 0, list[index].z));
				}
			}
		}
		if(type == 0 || type == 2) {
			if(m_listBattleCards.Count > 0) {
				for(int i = m_listBattleCards.Count - 1; i >= 0; --i) {
					if(m_listBattleCards[i] == null) {
						m_listBattleCards.RemoveAt(i);
					}
				}
				List<Vector2> list = GetBattleCardsPosition(m_listBattleCards.Count, m_bIsAttacker);
				for(int i = 0; i < m_listBattleCards.Count; ++i) {
					int index = i + offset;
					if(index < 0 || index > list.Count - 1) {
						m_listBattleCards[i].m_pobjBattleCard.SetVisible(false); continue;
					} else {
						m_listBattleCards[i].m_pobjBattleCard.SetVisible(true);
					}
					Vector3 target = new Vector3(list[index].x, list[index].y, 0);
					Vector3 distance = target - m_listBattleCards[i].m_pobjBattleCard.Trans.localPosition;
					if(distance == Vector3.zero) continue;
					changed++;
					m_listBattleCards[i].m_pobjBattleCard.SetCallback(cb);
					m_listBattleCards[i].m_pobjBattleCard.SpringMove(distance);
				}
			}
		}
		// When nothing moves, the method returns 1 and schedules cb for the next tick, so a caller
		// counting callbacks still gets exactly one.
		if(changed == 0) {
			changed = 1;
			if(cb != null) GameClient.Instance.NextTick(cb);
		}
		return changed;
	}

	/// <summary>
	/// Same as the battle half of TidyCard except that null entries are skipped instead of removed,
	/// so list indexes stay unchanged.
	/// </summary>
	public int SpringBattleCard(int offset, Callback cb)
	{
		if(offset > 0) offset = 0;
		m_n32BattleCardsOffset = offset;
		int changed = 0;
		if(m_listBattleCards.Count > 0) {
			List<Vector2> list = GetBattleCardsPosition(m_listBattleCards.Count, m_bIsAttacker);
			for(int i = 0; i < m_listBattleCards.Count; ++i) {
				if(m_listBattleCards[i] == null) continue;
				int index = i + offset;
				if(index < 0 || index > list.Count - 1) {
					m_listBattleCards[i].m_pobjBattleCard.SetVisible(false); continue;
				} else {
					m_listBattleCards[i].m_pobjBattleCard.SetVisible(true);
				}
				Vector3 target = new Vector3(list[index].x, list[index].y, 0);
				Vector3 distance = target - m_listBattleCards[i].m_pobjBattleCard.Trans.localPosition;
				if(distance == Vector3.zero) continue;
				changed++;
				m_listBattleCards[i].m_pobjBattleCard.SetCallback(cb);
				m_listBattleCards[i].m_pobjBattleCard.SpringMove(distance);
			}
		}
		if(changed == 0) {
			changed = 1;
			if(cb != null) GameClient.Instance.NextTick(cb);
		}
		return changed;
	}

	public void CreateEffect(string effectName, Effect.OnEffectCreate cb)
	{
		// A null effect is passed straight to the callback. Otherwise the effect is parented at
		// the HP label's parent origin.
		Effect.Create(effectName, delegate(Effect effect) {
			if(effect == null) {
				cb(null);return;
			}
			effect.transform.parent = m_pobjLabelHP.transform.parent;
			effect.transform.localPosition = Vector3.zero;
			cb(effect);
		});
	}

	public void CreateTombEffect(string effectName, Effect.OnEffectCreate cb)
	{
		// Same as CreateEffect but anchored at the tomb.
		Effect.Create(effectName, delegate(Effect effect) {
			if(effect == null) {
				cb(null);return;
			}
			effect.transform.parent = m_pobjTomb.transform;
			effect.transform.localPosition = Vector3.zero;
			cb(effect);
		});
	}

	/// <summary>
	/// 卡牌对象
	/// </summary>
	public class Card
	{
		/// <summary>
		/// Base stats are parsed from this JSON on every read; the curr fields hold the changing
		/// values.
		/// </summary>
		private JsonData m_pobjData;

		/// <summary>
		/// Set by the Fighter as the card moves between lists; the constructor leaves it at its
		/// default, Instock.
		/// </summary>
		public Status m_eStatus;

		public FightCard m_pobjWaitingCard;

		public FightCard m_pobjBattleCard;

		public FightCard m_pobjDeadCard;

		public Fighter m_pobjOwner;

		public int currATK;

		public int currHP;

		/// <summary>
		/// A waiting card becomes active when this reaches zero.
		/// </summary>
		public int currWait;
		// Use this for initialization
		public Card(JsonData data) {
			m_pobjData = data;
			// Starts the current values at the JSON stats.
			Reset();
		}

		//UUID
		public string UUID
		{
			get
			{
				return m_pobjData["UUID"].ToString();
			}
		}

		//卡牌原型ID
		public string Prototype
		{
			get
			{
				return m_pobjData["CardId"].ToString();
			}
		}

		//卡牌GUID
		public string GUID
		{
			get
			{
				return m_pobjData["UserCardId"].ToString();
			}
		}
		
		//ATK
		public int ATK
		{
			get
			{
				return int.Parse(m_pobjData["Attack"].ToString());
			}
		}
		
		//HP
		public int HP
		{
			get
			{
				return int.Parse(m_pobjData["HP"].ToString());
			}
		}
		
		//WAIT
		public int Wait
		{
			get
			{
				int n32Wait = 0;
				// A missing or unparsable Wait is logged and read as 0, which makes the card
				// active as soon as it waits.
				if(m_pobjData["Wait"] == null || !int.TryParse(m_pobjData["Wait"].ToString(),out n32Wait)) {
					DebugLog.LogError("FightCard Wait error! id:" + Prototype);
				}
				return n32Wait;
			}
		}

		//等级
		public int Level
		{
			get
			{
				return int.Parse(m_pobjData["Level"].ToString());
			}
		}
		
		//is attacker
		public bool IsAttacker
		{
			get
			{
				// The side comes from the UUID prefix, not from the owning Fighter.
				return UUID.StartsWith("atk");
			}
		}
		
		//is defender
		public bool IsDefender
		{
			get
			{
				return UUID.StartsWith("def");
			}
		}
		
		//新技能
		public string SkillNew
		{
			get
			{
				// Empty when the key is absent or null.
				return m_pobjData.Contains("SkillNew") && m_pobjData["SkillNew"] != null ? m_pobjData["SkillNew"].ToString() : string.Empty;
			}
		}
		
		//进化（珀）
		public int Evolution
		{
			get
			{
				// 0 when the key is absent or null; IsEvolution is true only for exactly 1.
				return m_pobjData.Contains("Evolution") && m_pobjData["Evolution"] != null ? int.Parse(m_pobjData["Evolution"].ToString()) : 0;
			}
		}
		
		public int WashTime
		{
			get
			{
				return m_pobjData.Contains("WashTime") && m_pobjData["WashTime"] != null ? int.Parse(m_pobjData["WashTime"].ToString()) : 0;
			}
		}
		
		public bool IsEvolution
		{
			get
			{
				return Evolution == 1;
			}
		}
		
		public bool IsActive
		{
			get
			{
				return m_eStatus == Status.Waiting && currWait == 0;
			}
		}

		public void Reset()
		{
			currHP = HP;
			currATK = ATK;
			currWait = Wait;
		}

		public void ChangeWait(int level, bool bAbsolute)
		{
			// Absolute sets the wait and relative adds to it; either way the result floors at 0.
			// For example, 2 with a relative -3 gives 0. A waiting object must exist, since it is
			// refreshed afterwards.
			if(bAbsolute) currWait = level; else currWait += level;
			if(currWait < 0) currWait = 0;
			m_pobjWaitingCard.UpdateWait();
		}

		public enum Status : int {
			Instock,		//未初始化
			Waiting,		//待命中
			Fighting,		//战斗中
			Cemetery		//墓地
		}
	}
	/// <summary>
	/// 符文道具
	/// </summary>
	public class Rune
	{
		private JsonData m_pobjData;
		
		public FightRune m_pobjFightRune;
		
		public Fighter m_pobjOwner;
		
		public RuneInfo m_pobjRuneData;
		
		public Rune(JsonData data, FightRune fightRune)
		{
			m_pobjData = data;
			m_pobjFightRune = fightRune;
			
			// Looks up the static rune info by prototype ID before the slot is initialised, so the
			// slot's Init can read it.
			m_pobjRuneData = Singleton<RuneDataBase>.Instance.GetRuneForID(ProtoType);
			
			m_pobjFightRune.Init(this);
		}
		
		//UUID
		public string UUID
		{
			get
			{
				return m_pobjData["UUID"].ToString();
			}
		}
		
		//符文原型ID
		public string ProtoType
		{
			get
			{
				return m_pobjData["RuneId"].ToString();
			}
		}
		
		//符文GUID
		public string GUID
		{
			get
			{
				return m_pobjData["UserRuneId"].ToString();
			}
		}
		
		//等级
		public int Level
		{
			get
			{
				return int.Parse(m_pobjData["Level"].ToString());
			}
		}
	}
}
