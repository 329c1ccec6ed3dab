/*
 * Drives one card slot, which is either locked, unlocked and empty, or holding a card. setLock and
 * setCardID switch the head, lock and quality objects and keep the equip flag, user card ID and
 * cost in step. In select mode, a click reports the card as the prize to SetCardInterface two
 * levels up. Otherwise it opens the card details with an unequip button that sends
 * OnGUIUnEquipCard up the hierarchy.
 */
using UnityEngine;

public class SelectCard : MonoBehaviour
{
	public GameObject m_objCardHead; 			
	public GameObject m_objCardHeadMsg;			
	public GameObject m_objLockHead;			
	public GameObject m_objLockHeadWord;		
	public UITexture  m_uitexCardTex;			
	public UILabel    m_labelNextLevel;
	public UILabel	 m_labelTimeWait;
	public CardQualityManager m_cardQualityManager;

	private bool 	  m_bIsLock = true;
	private string    m_strUserCardId;   
	private string    m_strCardId;        
	private int       m_n32Cost;			
	private int       m_n32Pos = -1;
	private bool m_bEquipCard;

	public GameObject m_objSelectFlag;
	private bool m_bSetFlag;

	public bool GetSetFlag()
	{
		return m_bSetFlag;
	}

	public void SetSelectFlag( bool flag)
	{
		m_bSetFlag = flag;
	}




	//♥卡牌锁
	public void setLock(bool bLock, bool clean)
	{
		// With clean false only the lock flag changes and the visuals stay as they are. With clean
		// true the slot is also emptied and its quality and level views are hidden.
		m_bIsLock = bLock;

		if (clean)
		{
			m_objLockHead.SetActive(m_bIsLock);
			m_objLockHeadWord.SetActive(m_bIsLock);
			
			if (!m_bIsLock)
			{
				m_objCardHead.SetActive(true);
				m_objCardHeadMsg.SetActive(false);
			}
			else
			{
				m_objCardHead.SetActive(false);
			}

			m_labelNextLevel.gameObject.SetActive(false);
			m_cardQualityManager.gameObject.SetActive(false);
			
			m_bEquipCard = false;
			m_strUserCardId = null;
			m_n32Cost = 0;
		}
	}


	//♥设置下一等级不能用，gui没有玩家卡牌升级逻辑
	public void SetNextLevel( int level )
	{

	}

	//♥设置卡牌数字
	public void setCardID(string userCardId, string cardid)
	{
		// Setting a card on a locked slot first unlocks and clears it.
		if (m_bIsLock)
			setLock(false, true);

		// A null or empty userCardId empties the slot but leaves it unlocked with the head shown.
		if (string.IsNullOrEmpty(userCardId))       // 如果为空
		{
			m_objCardHead.SetActive(true);
			m_objCardHeadMsg.SetActive(false);		
			m_cardQualityManager.gameObject.SetActive(false);
			m_bEquipCard = false;
			m_strUserCardId = null;
			m_n32Cost = 0;
			m_strCardId = null;

			return ;
		}

		m_objCardHead.SetActive(true);
		m_objCardHeadMsg.SetActive(true);

		m_bEquipCard = true;
		m_strUserCardId = userCardId;
		m_strCardId = cardid;

		// The cost, star and wait values come from the database entry for cardid.
		CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(cardid);
		m_n32Cost = info.Cost;

		m_cardQualityManager.gameObject.SetActive(true);
		m_cardQualityManager.setCardQuality(info.Star, CardQualityManager.IconSize.Null);
		m_labelTimeWait.text = info.Wait;
		
		ResourceSystem.Load(Common.GetCardHeadPath(info.CardId),
		                    (UnityEngine.Object asset) =>
		                    {
			m_uitexCardTex.mainTexture = asset as Texture;
		});

	}

	//点击事件
	void OnClick()
	{
		// In select mode only a filled slot reacts: it sends its user card ID as the prize and
		// shows its own flag, without clearing other slots' flags.
		if( m_bSetFlag && !string.IsNullOrEmpty(m_strUserCardId))
		{
			transform.parent.parent.GetComponent<SetCardInterface>().SetPrize(m_strUserCardId);
			m_objSelectFlag.SetActive(true);
			return;
		}

		if (!string.IsNullOrEmpty(m_strUserCardId))
		{
			
			// The details view gets level "10" and the value at index 10 of the card's ExpArray.
			// Button 0 asks an ancestor to unequip, and RequireReceiver makes Unity log an error
			// if no ancestor handles it.
			IxleniaCardDetails.CreateTournamentCard( m_strCardId, "round_xiexia", "round_queding", "10",Singleton<CardDataBase>.Instance.GetCardForID(m_strCardId).ExpArray[int.Parse("10")].ToString(), ( string id, int btnid )=> {
				if( btnid == 0)
				{
					SendMessageUpwards("OnGUIUnEquipCard", m_strUserCardId, SendMessageOptions.RequireReceiver);
				}
			},true);
			
		}
	}

	//卡牌全局ID，可以在服务器上通过这个id查询相应卡牌数据
	public string UserCardID
	{
		get
		{
			return m_strUserCardId;
		}
	}

	public string Cardid
	{
		get
		{
			return m_strCardId;
		}
	}

	//卡牌花费
	public int CardCost
	{
		get
		{
			return m_n32Cost;
		}
	}

	/// <summary>
	/// The slot index, which stays -1 until SelectCardSet.Init assigns it.
	/// </summary>
	public int Pos
	{
		get
		{
			return m_n32Pos;
		}
		set
		{
			m_n32Pos = value;
		}
	}

	//是否装备
	public bool IsEquipCard
	{
		get
		{
			return m_bEquipCard;
		}
	}

	//卡牌是否已经被锁起来了，没有等级不能使用
	public bool IsLock
	{
		get
		{
			return m_bIsLock;
		}
	}

}
