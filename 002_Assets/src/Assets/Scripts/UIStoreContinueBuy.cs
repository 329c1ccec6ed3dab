/*
 * Shows the cards won from a store purchase in a scrolling grid and lets the player buy the same
 * goods again. SetCards stores the goods id, the per-purchase coin, cash and ticket costs and the
 * underscore-separated card and fragment ids, then rebuilds the grid. Buying again either sends
 * one Buy request handled by NetRBuy, or, when the last list held 50 cards, ten requests whose
 * replies BuyTenCard gathers until a countdown reaches zero. After a purchase the cards are listed
 * at once if the store's Skip is set, or else after a reveal whose callback rebuilds the list; the
 * store is then asked to refresh its goods.
 */
using UnityEngine;

public class UIStoreContinueBuy : MonoBehaviour
	{
		
		private string 		m_strGoodsID			= null;

		public	GameObject	m_StoreCard 				= null;
		public	UIDraggablePanel	m_UIDraggablePanel 	= null;
		public	UIGrid				m_UIGrid 		= null;
		
		private	string 				m_strCardIDs 		= null;
		private	string 				m_strFragIDs 		= null;
		/// <summary>
		/// Costs are deducted locally from UserData after each successful reply; a cost of 0
		/// disables that currency's affordability check.
		/// </summary>
		private	int					m_n32CutCoins 		= 0;
		private	int 				m_n32CutCash 		= 0;
		private int					m_n32CutTicket		= 0;

		public UILabel		m_labelCoins;
		public UILabel 		m_labelCash;
		public UILabel		m_labelTicket;

		private	UIStore				m_UIStore 			= null;
	

		/// <summary>
		/// Sorted ids from the last SoftCards call; OnGUIContinueBuy uses its length to choose
		/// between one request and ten.
		/// </summary>
		private string[]			m_strCards 			= null ;	


	/// <summary>
	/// Counts down outstanding replies in a ten-request batch and is reset to 10 once the batch is
	/// processed.
	/// </summary>
	private int 				m_n32CoinsCardCount 		= 10;
	

	private void OnLoad ( UISystem.LoadOperation op )
		{
			m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
			m_labelCash.text = UserData.Instance.Info.Cash.ToString();
		    m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
		}
		
		public void SetCards(UIStore store, string strCards,string strFrags,string id,int coins,int cash,int ticket)
		{
			m_UIStore 	 = store;
			m_strGoodsID = id;
			m_n32CutCoins  = coins;
			m_n32CutCash = cash;
			m_n32CutTicket = ticket;

			m_strCardIDs = strCards;
			m_strFragIDs = strFrags;
			
			UpdateCardList( strCards,strFrags );
			ShowBlogMsg(strCards);

		}
		
		private void UpdateCardList(string strCards,string strFrags)
		{
			// Destroy only takes effect at frame end, so DetachChildren below is what removes the
			// old cards from the grid before Reposition.
			for ( int i = 0; i < m_UIGrid.transform.childCount; ++i) 
			{
				Destroy( m_UIGrid.transform.GetChild(i).gameObject );
			}
			
			m_UIGrid.transform.DetachChildren ();
			
			// Cards are placed in star order; fragments follow in server order, flagged with true.
			string[] ids  =SoftCards(strCards);
			
			for ( int i = 0; i < ids.Length; ++i)
			{
				GameObject go = Instantiate ( m_StoreCard ) as GameObject;
				go.transform.parent = m_UIGrid.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				
				StoreCard card = go.GetComponent<StoreCard>();
				card.SetCardID ( ids[i]);
			}
			
			if ( !string.IsNullOrEmpty( strFrags ) )
			{
				string[] fragIds  = strFrags.Split('_');
				
				for ( int i = 0; i < fragIds.Length; ++i)
				{
					GameObject go = Instantiate ( m_StoreCard ) as GameObject;
					go.transform.parent = m_UIGrid.transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
					
					StoreCard card = go.GetComponent<StoreCard>();
					card.SetCardID ( fragIds[i],true);
				}
			}

			// Scroll and layout are reset only after every new child is parented.
			m_UIDraggablePanel.ResetPosition ();
			m_UIGrid.repositionNow = true;   
			m_UIGrid.Reposition ();
		}
		
		private void NetSBuy()
		{
		// The first currency that is short shows its message and returns before any request; e.g.
		// cost 300 coins with 250 held shows "nomorecoin".
		if (m_n32CutCoins>0 && UserData.Instance.Info.Coins<m_n32CutCoins)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",delegate(GameObject layer)
			{
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init("nomorecoin");
				
			});
			return;
		}

		if (m_n32CutCash >0 &&  UserData.Instance.Info.Cash <m_n32CutCash)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Cancel_Buy_MsgBox",delegate(GameObject layer)
			  {
				Cancel_Buy_MsgBox msgbox = layer.GetComponent<Cancel_Buy_MsgBox>();
				msgbox.Init("nomoregamecoin");
			  });
			return;
		}

		if (m_n32CutTicket >0 && UserData.Instance.Info.Ticket <m_n32CutTicket)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",delegate(GameObject layer){
				Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
				msgbox.Init("no_magicCard","dialog_sclose");
			});
			return;
		}
		
			// Cleared again in NetRBuy through OnLoadOK.
			UISystem.Instance.ShowLoading( gameObject );
			
			WWWForm form = new WWWForm();
			form.AddField("GoodsId",m_strGoodsID);
			form.AddField("Chip","1");
			HttpClient.Instance.Request("shop.php?do=Buy", form,NetRBuy);
		}
		
		private void NetRBuy( Response ret )
		{
			UISystem.Instance.OnLoadOK( gameObject );
			if(ret.Success)
			{
				DebugLog.Log( ret.Body.ToJson() );

				UserData.Instance.Info.Coins -=m_n32CutCoins;
				UserData.Instance.Info.Cash -= m_n32CutCash;
				UserData.Instance.Info.Ticket -= m_n32CutTicket;
				
				m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
				m_labelCash.text = UserData.Instance.Info.Cash.ToString();
				m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
				
				// Fragments are reset so a reply without "chips" leaves no stale fragments from
				// the last purchase.
				m_strCardIDs = (string)ret.Data;
				m_strFragIDs = null;
				
				if(ret.Body.Contains("chips"))
				{
					m_strFragIDs = ret.Body["chips"].ToString();
				}
				if (m_UIStore.Skip)
				{
					UpdateCardList(m_strCardIDs , m_strFragIDs );
					ShowBlogMsg(m_strCardIDs);
				}
				else
				{
					IxleniaCardDetails.CreateBaseCards( m_strCardIDs,true,OnGUIEndShowCards);
				}
				
				
				m_UIStore.NetSGetGoods();
			}
			else
			{
				// A failed purchase closes this window.
				OnGUIRetrun ();
			}
		}

	private void BuyTenCards( )
	{
		// No loading screen is shown here, since OnGUIContinueBuy shows it once for the whole
		// batch.
		WWWForm form = new WWWForm();
		form.AddField("GoodsId",m_strGoodsID);
		form.AddField("Chip","1");
		HttpClient.Instance.Request("shop.php?do=Buy", form,BuyTenCard);
	}

	private void BuyTenCard( Response ret )
	{
		// Decremented on failure too, so the batch still completes when some requests fail.
		m_n32CoinsCardCount--;
		if(ret.Success)
			{
				// Only coins are deducted on this path.
				UserData.Instance.Info.Coins -=m_n32CutCoins;
				// The separator is added only after the first id: "" then "a_b" gives "a_b", then
				// adding "c" gives "a_b_c".
				m_strCardIDs += (string.IsNullOrEmpty(m_strCardIDs) ? "" : "_") + (string)ret.Data;

				if(ret.Body.Contains("chips"))
				{
					m_strFragIDs += (string.IsNullOrEmpty(m_strFragIDs) ? "" : "_") + ret.Body["chips"].ToString();
				}
				
			}
				if(m_n32CoinsCardCount == 0)
				{
					m_n32CoinsCardCount = 10;
					// If no request in the batch succeeded, the window closes.
					if (string.IsNullOrEmpty(m_strCardIDs))
					{
						OnGUIRetrun ();
					}
					else if (m_UIStore.Skip)
					{
						UpdateCardList(m_strCardIDs , m_strFragIDs );
						ShowBlogMsg(m_strCardIDs);
					}
					else
					{
						IxleniaCardDetails.CreateBaseCards( m_strCardIDs,true,OnGUIEndShowCards);
					}

					m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
					m_UIStore.NetSGetGoods();
				}
	}

	private void OnGUIEndShowCards(string id,int btnid)
	{
		// Button 3 sets the store's Skip, so later purchases list cards without the reveal.
		if (btnid == 3)
		{
			m_UIStore.Skip = true;
		}
		UpdateCardList(m_strCardIDs , m_strFragIDs );
		ShowBlogMsg(m_strCardIDs);
	}
		private void OnGUIContinueBuy ()
			{
		// With 50 ids, coins must cover ten purchases; e.g. a cost of 100 needs 1000 coins. Cash
		// and ticket are not checked here.
		if (m_strCards.Length ==50)
		{
			if (m_n32CutCoins>0 && UserData.Instance.Info.Coins<m_n32CutCoins*10)
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",delegate(GameObject layer)
			                                       {
					Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
					msgBox.Init("nomorecoin");
					
				});
				return;
			}
			UISystem.Instance.ShowLoading (gameObject);
			// The accumulators are cleared so BuyTenCard's concatenation starts from empty.
			m_strCardIDs = null;
			m_strFragIDs = null;
			for (int i = 1;i<=10;i++)
			{
				BuyTenCards ();
			}

		}
		else 
		{	
			NetSBuy();
		}
			}
		
		private void OnGUIRetrun()
		{
			UISystem.Instance.Backward (gameObject);
		}
		
		private void OnGUIBtnRetrun( int ret )
		{
			UISystem.Instance.Backward( gameObject );
		}
		
		/// <summary>
		/// Opens one high-layer share box for each card with Star of 4 or more, showing its star
		/// level, name and the user's invite code, unless one of the listed platforms is active;
		/// fragments are not passed in.
		/// </summary>
		private void ShowBlogMsg(string strCards)
		{
			if ( string.IsNullOrEmpty (strCards ) )
					return;
			
			string[] cards = strCards.Split('_');
			for (int i = 0; i < cards.Length; ++i)
			{
				CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID( cards[i] );
				if ( cardInfo.Star >= 4)
				{
				if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
				{
					continue;
					
				}
				if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91))
				{
					continue;
				}
				if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk))
				{
					continue;
				}
				if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP))
				{
					continue;
				}
				if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91))
				{
					continue;
				}
				if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
				{
					continue;
				}

				UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox",UISystem.Layer.Layer_MessageBox_High, delegate(GameObject layer){
					SoftBlogMsgBox softBlog = layer.GetComponent<SoftBlogMsgBox>();
					softBlog.Init("Push_weibo2",cardInfo.StarLv,cardInfo.CardName, UserData.Instance.Info.InviteCode);
					return;
				});

				}
			}
		}

	private string[] SoftCards(string strCard)
	{
		// Zero-or-one-id results are returned unsorted, but still stored in m_strCards.
		m_strCards = strCard.Split ('_');

		if (m_strCards.Length<=1) return m_strCards;

		// Each id is resolved to a CardInfo and inserted into a star-ordered list, then the ids
		// are written back in place in that order.
		SortList<CardInfo> softlist = new SortList<CardInfo>(new CardInfo.ComparerByStar());

		for (int i=0;i<m_strCards.Length;++i)
		{
			CardInfo tmp = Singleton<CardDataBase>.Instance.GetCardForID( m_strCards[i] );
			softlist.Add(tmp);
		}

		CardInfo[] tmpStrs  = softlist.ToArray();
		for (int i=0;i<m_strCards.Length;++i)
		{
			m_strCards[i] =tmpStrs[i].CardId;
		}

		return m_strCards;
	}
		
}
