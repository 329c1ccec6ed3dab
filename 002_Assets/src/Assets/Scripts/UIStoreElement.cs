/*
 * Fills one store entry from a UIStore.Goods record and handles clicks on it. SetGoods is the
 * entry point: it picks the currency, sets the free-card status and timer fields for cash or
 * ticket goods, fills the labels and starts loading the icon. OnUpdateGoods and OnClick both read
 * the stored goods id, so SetGoods must run first.
 */
using UnityEngine;

public class UIStoreElement : MonoBehaviour
{
	private const   string  m_cstrIconTexPath = "Imgs/Store/store_";
	public enum GoodsType
	{
		eGold 		= 0,
		eCash 		= 1,
		eTicket		= 2
	};

	public enum FreeCardStatus
	{
		Free	= 0,
		Charge  = 1,
	}

	public StringIDLabel		m_labelName 			= null;
	public UILabel				m_lableNum 				= null;
	public UISprite             m_spriteGold			= null;
	public StringIDLabel		m_lableTxt 					= null;
	public StringIDLabel   m_lableTime 			= null;
	public UITexture	        m_utBackGround =null;

	public StringIDLabel 		m_labelFreetime		= null;
	public StringIDLabel 		m_labelFreetimeStatus = null;
		

	/// <summary>
	/// These counters are seeded from Freetime in SetGoods, and the float times take
	/// Time.realtimeSinceStartup in that same call.
	/// </summary>
	public int					m_n32Cashtime			= 0;
	public int					m_n32Ticketime			= 0;

	public int					m_n32CashTotal			= 0;
	public int					m_n32TicketTotal		= 0;

	public float m_fCTime 				= 0;
	public float m_fTTime 				= 0;

	public UISprite m_usFreeback = null;

	private	UIStore.Goods		m_Goods					= null;

	public FreeCardStatus m_cashStatus;
	public FreeCardStatus CashStatus
	{
		get{ return m_cashStatus;}
		set{ m_cashStatus = value; }
	}
	
	public FreeCardStatus m_ticketStatus;
	public FreeCardStatus TicketStatus
	{
		get{ return m_ticketStatus;}
		set{ m_ticketStatus = value; }
	}


	public void SetGoods( UIStore.Goods gData)
	{


		m_Goods = gData;
	
		// A Freetime of -1 hides the free-card background, and the later checks treat -1 as having
		// no free offer.
		if (m_Goods.Freetime == -1)
		{
			m_usFreeback.gameObject.SetActive (false);
		}


		GoodsType eType = GoodsType.eGold;
		int		amount = 0;
		
		// The first positive value among Coins, Cash and Ticket sets the type; if none is
		// positive, it stays gold with amount 0.
		if ( m_Goods.Coins > 0) 
		{
			eType = GoodsType.eGold;
			amount = m_Goods.Coins;
		}
		else if (gData.Cash>0)
		{
			eType = GoodsType.eCash;
			amount = m_Goods.Cash;
		}
		else if  (gData.Ticket>0)
		{
			eType = GoodsType.eTicket;
			amount = m_Goods.Ticket;
		}

		string stringboughtNum = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("boughtNum$0");
		string spriteName = "icon_coin_2";
		switch(eType)
		{
		case GoodsType.eCash:
			// A positive Freetime or -1 makes the card charged, and only exactly 0 makes it free.
			if (m_Goods.Freetime == -1 || m_Goods.Freetime >0)
			{
				m_cashStatus = FreeCardStatus.Charge;

			}
			else
			{
				m_cashStatus = FreeCardStatus.Free;

			}
			m_n32CashTotal	= m_Goods.Freetime;
			m_n32Cashtime	= m_Goods.Freetime;
			m_fCTime = Time.realtimeSinceStartup;
			spriteName = "icon_dimond_2";
			break;
		case GoodsType.eTicket:
			if (m_Goods.Freetime == -1 || m_Goods.Freetime >0)
			{
				m_ticketStatus = FreeCardStatus.Charge;
			}
			else
			{
				m_ticketStatus = FreeCardStatus.Free;

			}
			m_n32TicketTotal = m_Goods.Freetime;
			m_n32Ticketime = m_Goods.Freetime;
			m_fTTime = Time.realtimeSinceStartup;
			spriteName = "icon_piece_1";
			stringboughtNum  = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("exchangedNum$0");
			break;
		}//end switch

		// stringID is set only for the Format call that inserts Count; then Content is prefixed
		// and stringID is cleared.
		m_lableTxt.stringID = "boughtCardNum$0";
		m_lableTxt.Format(m_Goods.Count.ToString());

		m_lableTxt.text = m_Goods.Content + m_lableTxt.text;
		m_lableTxt.stringID = string.Empty;
		
		m_lableTime.text = m_Goods.ExtraContent;
		m_spriteGold.spriteName = spriteName;
		
		m_labelName.text	= m_Goods.Name;
		// Base amount plus Add per Count, e.g. Cash 100, Add 10, Count 2 gives 120.
		m_lableNum.text		= (amount+m_Goods.Add*m_Goods.Count).ToString();

		// A positive Freetime shows a countdown text, while zero hides the time label and shows
		// the free-card text.
		if (m_Goods.Freetime != -1 && m_Goods.Freetime >0)
		{

			m_labelFreetime.text = ShowTime(m_Goods.Freetime);
			m_labelFreetimeStatus.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("freeafter");
		}
		if (m_Goods.Freetime != -1 && m_Goods.Freetime == 0)
		{
			m_labelFreetimeStatus.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("freecard");;
            m_labelFreetime.gameObject.SetActive(false);
		}

		if (GameClient.Instance.m_strLanguage == "en")
		{
			m_labelFreetime.transform.localPosition = new Vector3(117,-85.34f,-3);
			m_labelFreetimeStatus.transform.localPosition = new Vector3(183.5f,-94.48f,-3);
			
		}

		setIcon (m_Goods.GoodsId);

	}

	private void OnUpdateGoods(UIStore.Goods gData)
	{
		if (gData.GoodsId.Equals( m_Goods.GoodsId))
		{
			SetGoods(gData);
		}
	}

	/// <summary>
	/// Loads the texture for this goods id under the store icon path and assigns it in the load
	/// callback.
	/// </summary>
	void setIcon(string id)
	{	
			ResourceSystem.Load (m_cstrIconTexPath+id, delegate(Object text) 
			                     {
				                 m_utBackGround.mainTexture = text as Texture;
			                     });

	}
	/// <summary>
	/// Formats seconds as HH:MM:SS with zero padding, and leaves the hour part out when it is zero,
	/// since null concatenates as empty. For example, 3725 gives 01:02:05 and 125 gives 02:05.
	/// </summary>
	public string ShowTime(int t)
	{
		string result =null;
		string strHour = (t/3600).ToString();
		string strMin = ((t % 3600)/60).ToString();
		string strSec = ((t%3600)%60).ToString();
		if (strHour.Length >= 2)
		{
			result = strHour+":";
		}
		else if (strHour != "0" && strHour.Length== 1)
		{
			result ="0"+strHour+":"; 
		}
		if (strMin.Length == 2)
		{
			result += strMin +":";
		}
		else
		{
			result += "0"+strMin+":";
		}
		if (strSec.Length == 2)
		{
			result += strSec;
		}
		else
		{
			result += "0"+strSec;
		}
		return result;
	}

	/// <summary>
	/// Sends OnStoreElementClick with the goods id to this object and its ancestors.
	/// </summary>
	private void OnClick()
	{
		SendMessageUpwards("OnStoreElementClick", m_Goods.GoodsId);
	}
	
	
}
