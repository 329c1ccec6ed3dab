/*
 * Holds the card catalogue as a JSON array plus a CardInfo lookup keyed by card id. The
 * constructor loads the array cached by DataBaseStorage. Refresh asks the server for all cards,
 * and NetRGetAllCard replaces the data, rebuilds the lookup, rewrites the cache and runs each
 * queued callback once. Static helpers map race codes and star counts to sprite names. GetCards
 * filters cards by CardMask and returns them in ComparerByStar order.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using LitJson;

public class CardDataBase : Singleton<CardDataBase>
{
	/// <summary>
	/// Storage key for the cached catalogue JSON.
	/// </summary>
	const string m_cstrCardDatasKey = "AllCards";
	bool m_bLoaded;
	JsonData m_szCardDatas;
	CardInfo[] m_CardInfos;
	/// <summary>
	/// Callbacks pile up across Refresh calls until a response arrives, then all run and the list
	/// is cleared.
	/// </summary>
	HttpClient.OnResponse m_pfunOnUpdated;
	Dictionary<string, CardInfo> m_dictCardInfos = new Dictionary<string, CardInfo>();

	/// <summary>
	/// When the cache is missing, is not an array or is empty, IsLoaded stays false and both
	/// lookups stay empty until a Refresh succeeds.
	/// </summary>
	public CardDataBase()
	{
		if (DataBaseStorage.HasKey(m_cstrCardDatasKey))
		{
			string jsonStr = DataBaseStorage.GetString(m_cstrCardDatasKey);
			m_szCardDatas = JsonMapper.ToObject(jsonStr);
			if (m_szCardDatas.IsArray && m_szCardDatas.Count > 0)
			{
				m_bLoaded = true;
				InitCardDatas();
				return;
			}
		}
	}

	public bool IsLoaded
	{
		get { return m_bLoaded; }
	}

	public JsonData GetAllCards()
	{
		return m_szCardDatas;
	}

	public CardInfo GetCardForID(string cardID)
	{
		if (m_dictCardInfos.ContainsKey(cardID))
			return m_dictCardInfos[cardID];

		return null;
	}

	/// <summary>
	/// Linear scan that returns the first match in dictionary order.
	/// </summary>
	public CardInfo GetCardForName(string cardName)
	{
		foreach (CardInfo info in m_dictCardInfos.Values)
		{
			if (info.CardName.Equals(cardName))
				return info;
		}

		return null;
	}

	/// <summary>
	/// Searches the JSON array rather than the dictionary and returns null while data is not
	/// loaded.
	/// </summary>
	public JsonData GetCardDataForID(string cardID)
	{
		if (!m_bLoaded)
		{
			return null;
		}
		for (int i = 0; i < m_szCardDatas.Count; ++i)
		{
			string iid = (string)m_szCardDatas[i]["CardId"];
			if (string.Equals(iid, cardID))
			{
				return m_szCardDatas[i];
			}
		}

		DebugLog.Log("not find card, id: " + cardID);

		return null;
	}

	//更新数据,外部调取
	public void Refresh(HttpClient.OnResponse callback)
	{
		m_pfunOnUpdated += callback;
		NetSGetAllCard();
	}

	void NetSGetAllCard()
	{
		// Cleared before the request, so IsLoaded is false and GetCardDataForID returns null while
		// the request is in flight.
		m_bLoaded = false;
		m_szCardDatas = null;
		HttpClient.Instance.Request("card.php?do=GetAllCard", (WWWForm)null, NetRGetAllCard);
	}

	void NetRGetAllCard(Response ret)
	{
		if (ret.Success)
		{
			m_bLoaded = true;
			m_szCardDatas = ret.Data["Cards"];
			// Cleared first because Dictionary.Add throws on a key already present.
			m_dictCardInfos.Clear();
			InitCardDatas();

			DebugLog.Log("Cards: " + m_szCardDatas.Count);
			if (m_szCardDatas.IsArray && m_szCardDatas.Count > 0)
			{
				DataBaseStorage.SetString(m_cstrCardDatasKey, m_szCardDatas.ToJson());
			}
		}

		if (m_pfunOnUpdated != null)
		{
			// Callbacks run on failure too and receive the same response.
			m_pfunOnUpdated(ret);
			m_pfunOnUpdated = null;
		}
	}

	void InitCardDatas()
	{
		m_CardInfos = new CardInfo[m_szCardDatas.Count];
		for (int i = 0; i < m_CardInfos.Length; i++)
		{
			m_CardInfos[i] = new CardInfo(m_szCardDatas[i]);
			m_dictCardInfos.Add(m_CardInfos[i].CardId, m_CardInfos[i]);
		}
	}

	#region "设置"
	/// <summary>
	/// Races "1".."4" have their own frames, with the evolved variant when isEvolution is set.
	/// Races "98" and "99" share the item frame, and any other code gets the default.
	/// </summary>
	public static string GetCardFrameMiddle(string race, bool isEvolution)
	{
		bool i = isEvolution;
		switch (race)
		{
		case "1": return i ? "cardbg_wangguo_mjh" : "cardbg_wangguo_m";
		case "2": return i ? "cardbg_senlin_mjh" : "cardbg_senlin_m";
		case "3": return i ? "cardbg_manhuan_mjh" : "cardbg_manhuan_m";
		case "4": return i ? "cardbg_diyu_mjh" : "cardbg_diyu_m";
		case "98":
			return "cardbg_items_m";
		case "99":
			return "cardbg_items_m";
		default: return "cardbg_moshen_m";
		}
	}

	public static string GetCardFrameSmall(string race, bool isEvolution)
	{
		bool i = isEvolution;
		switch (race)
		{
		case "1": return i ? "cardbg_wangguo_sjh" : "cardbg_wangguo_s";
		case "2": return i ? "cardbg_senlin_sjh" : "cardbg_senlin_s";
		case "3": return i ? "cardbg_manhuan_sjh" : "cardbg_manhuan_s";
		case "4": return i ? "cardbg_diyu_sjh" : "cardbg_diyu_s";
		case "98":
			return "cardbg_items_s";
		case "99":
			return "cardbg_items_s";
		default: return "cardbg_moshen_s";
		}
	}

	/// <summary>
	/// 5 gives "s", 4 gives "a", and any other value gives "bcd".
	/// </summary>
	public static string GetCardFrameSmall(int star)
	{
		if (star == 5)
			return "s";
		if (star == 4)
			return "a";
		return "bcd";
	}

	public static string GetCardRace(string race, bool isEvolution)
	{
		bool i = isEvolution;
		switch (race)
		{
		// Both branches of each case return the same name, so isEvolution has no effect here.
		case "1": return i ? "cardicon_ren" : "cardicon_ren";
		case "2": return i ? "cardicon_ling" : "cardicon_ling";
		case "3": return i ? "cardicon_kui" : "cardicon_kui";
		case "4": return i ? "cardicon_pan" : "cardicon_pan";
		case "97":
			return "cardicon_renzhe";
		case "100":
			return "cardicon_wei";
		case "99":
		case "98":
			return "cardicon_mei";
		default: return "cardicon_ren";
		}
	}

	public static string GetCardStar(int star)
	{
		return "card_star_" + star;
	}

	#endregion

	#region 获取卡集合

	public CardInfo[] GetCards(CardMask mask)
	{
		// Insertion keeps the result in ComparerByStar order, which parses Race and CardId as
		// integers.
		SortList<CardInfo> pobjList = new SortList<CardInfo>(new CardInfo.ComparerByStar());
		foreach (string cardID in m_dictCardInfos.Keys)
		{
			CardInfo info = m_dictCardInfos[cardID];
			CardMask temp = CardMask.None;
			switch (info.Race)
			{
				case "1":
					temp |= CardMask.Race_1;
					break;
				case "2":
					temp |= CardMask.Race_2;
					break;
				case "3":
					temp |= CardMask.Race_3;
					break;
				case "4":
					temp |= CardMask.Race_4;
					break;
			}
			switch (info.Star)
			{
				case 1:
					temp |= CardMask.Star_1;
					break;
				case 2:
					temp |= CardMask.Star_2;
					break;
				case 3:
					temp |= CardMask.Star_3;
					break;
				case 4:
					temp |= CardMask.Star_4;
					break;
				case 5:
					temp |= CardMask.Star_5;
					break;
			}

			// A card passes when every bit it has is also in the mask. A race or star outside the
			// cases adds no bit: race "97" with star 5 needs only Star_5, and a card with neither
			// gets None and passes any mask.
			if ((mask & temp) == temp)
			{
				pobjList.Add(info);
			}
		}
		CardInfo[] cds = new CardInfo[pobjList.Count];
		pobjList.CopyTo(cds, 0);
		return cds;
	}

	#endregion
}
