/*
 * Runs an in-game shop screen that fetches goods from the server, lists them in a scrolling grid,
 * and buys single or bulk cards with coins, cash or tickets. Loading calls NetSGetGoods, whose
 * response rebuilds m_dictGoods and the element grid through AddGoods. A click stores the selected
 * id in m_strSelectID, and OnGUIBuy then routes through dialogs and the RejectBuy helpers into
 * NetSBuy or BuyTenCards. The response handlers read the cost fields and free-card flags those
 * calls left behind, deduct the local balances, and show the received cards. After each completed
 * purchase the goods list is re-requested, and Update counts down the free-card timers for two
 * fixed goods ids.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class UIStore : MonoBehaviour
{
	/// <summary>
	/// Kept as a private constant; nothing here reads it.
	/// </summary>
	private const float timeValue = 0.3f;
	public StoreUIWrapper m_pobjStoreWrapper;

	public UILabel m_labelCoins;
	public UILabel m_labelCash;
	public UILabel m_labelTicket;

	public GameObject m_GoodsElement;
	public UIGrid m_UIGrid;
	private GameObject m_pobjGe;

	/// <summary>
	/// Id of the good being bought; every later purchase step looks the good up in m_dictGoods by
	/// this key.
	/// </summary>
	private string	m_strSelectID;
	/// <summary>
	/// Card ids returned by the server. BuyTenCards joins several results with "_", and the card
	/// display and continue-buy layer read the string.
	/// </summary>
	private string	m_strCardIDs;
	private string	m_strFragIDs;
	/// <summary>
	/// Costs recorded by NetSBuy or BuyTenCards so the response handlers know what to subtract from
	/// the local balances.
	/// </summary>
	private int		m_n32CutCoins;
	private int		m_n32CutCash;
	private int		m_n32CutTicket;

	private bool    m_bSkip = false;
	public bool Skip
	{
		get { return m_bSkip; }
		set { m_bSkip = value; }
	}
	/// <summary>
	/// Currency of the purchase in flight; chooses whether the gesture effect plays and which
	/// response path shows cards.
	/// </summary>
	private BugType m_bugType = BugType.Coin;
	
	/// <summary>
	/// Set true when a buy response arrives and cleared when the gesture effect finishes; it is
	/// public static, so code outside this class can read it.
	/// </summary>
	public static bool m_gbeReceiveNetBugInfo = false;
	public GameObject m_ObjInter;

	public enum BugType
	{
		Coin = 0,
		Cash = 1,
		Ticket = 2,
	}

	/// <summary>
	/// Read-only view over one goods record from the server; every numeric getter parses its JSON
	/// string on each access.
	/// </summary>
	public class Goods
	{
		private JsonData m_jsonData;

		public Goods(JsonData data) { m_jsonData = data; }
	
		public string GoodsId { get { return m_jsonData["GoodsId"].ToString(); }}
		public string Name { get { return m_jsonData["Name"].ToString(); }}
		public string Content { get { return m_jsonData["Content"].ToString(); }}
		/// <summary>
		/// Returns an empty string when the record has no ExtraContent key.
		/// </summary>
		public string ExtraContent { get { if (m_jsonData.Contains("ExtraContent"))
				return m_jsonData["ExtraContent"].ToString(); 
				return string.Empty;
			}
		}
		public int Coins { get { return int.Parse(m_jsonData["Coins"].ToString()); }}
		public int Cash { get { return int.Parse(m_jsonData["Cash"].ToString()); }}
		public int Ticket { get { return int.Parse(m_jsonData["Ticket"].ToString()); }}
		/// <summary>
		/// The setter stores the count back as a string, so the getter's int.Parse still works
		/// after AddBuyGoodsCount increments it.
		/// </summary>
		public int Count { get { return int.Parse(m_jsonData["Count"].ToString()); }
			set { m_jsonData["Count"] = value.ToString(); }}
		public int Add { get { return int.Parse(m_jsonData["Add"].ToString()); }}
		/// <summary>
		/// Returns -1 when the key is absent. The buy paths treat -1 like a positive value, meaning
		/// the paid route, and treat 0 as a free card.
		/// </summary>
		public int Freetime { get { return m_jsonData.Contains("Freetime") ? 
				int.Parse(m_jsonData["Freetime"].ToString()) : -1; }}
	}

	private Dictionary<string, Goods> m_dictGoods = new Dictionary<string, Goods>();
	private Dictionary<string, UIStoreElement> m_dictGoodsElement = new Dictionary<string, UIStoreElement>();
	/// <summary>
	/// Counts the ten-pack responses still outstanding. BuyTenCard decrements it and resets it to
	/// 10 after the last response.
	/// </summary>
	private int m_n32CoinsCardCount = 10;

	public UIButton m_pobjBtnLeft;
	public UIButton m_pobjBtnRight;
	public UIDraggablePanel m_pobjDragPanel;
	public GameObject m_pobjChapter;
	public Transform m_pGrid;

	/// <summary>
	/// Current horizontal scroll offset of the goods panel, the negated x position of
	/// m_pobjChapter.
	/// </summary>
	private float ox;
	private float uiGridCellWidth;

	/// <summary>
	/// Number of goods in the last server reply; showRightBtn uses it to compute the full content
	/// width.
	/// </summary>
	private int storeDataCount;
	/// <summary>
	/// One-shot flags telling NetRBuy whether to skip the cash or ticket deduction. m_bNotFreecard
	/// forces the cash deduction for multi-buys.
	/// </summary>
	private bool m_bCashFreecard = false;
	private bool m_bNotFreecard = false;
	private bool m_bTicketFreecard = false;

	private void OnLoad(UISystem.LoadOperation op)
	{
		m_pobjStoreWrapper = new StoreUIWrapper(this, m_pobjDragPanel);
		// Marks the load as pending; NetRGetGoods calls OnLoadOK once the goods reply arrives.
		op.bInLoading = true;
		m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
		m_labelCash.text = UserData.Instance.Info.Cash.ToString();
		m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();

		// netRequest info
		m_ObjInter.SetActive(false);
		NetSGetGoods();

		// Cached cell width used as the scroll step in OnLeftButton and OnRightButton and in the
		// right-edge test.
		uiGridCellWidth = m_pGrid.GetComponent<UIGrid>().cellWidth;

		// Passes the wrapper so the guide system can pause or stop the drag panel while it guides
		// the player.
		Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterShop, m_pobjStoreWrapper);
	}

	private void OnRefresh(UISystem.LoadOperation op)
	{
		m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
		m_labelCash.text = UserData.Instance.Info.Cash.ToString();
		m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
	}

	private void OnRefreshTicket()
	{
		m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
	}

	public void NetSGetGoods()
	{
		var httpClient = HttpClient.Instance;
		httpClient.Request("shop.php?do=GetGoods", null, NetRGetGoods);
	}

	/// <summary>
	/// OnLoadOK runs first, so the loading state ends whether or not the request succeeded. On
	/// failure the screen is closed through Backward.
	/// </summary>
	private void NetRGetGoods(Response ret)
	{
	    DebugLog.Log(ret.ToJson());

		UISystem.Instance.OnLoadOK(gameObject);

		if(ret.NetError || !ret.Success)
		{
			UISystem.Instance.Backward(gameObject);
			return ;
		}

		if(ret.Success)
		{
			m_dictGoods.Clear();
		    // Arrow buttons are shown only when more than three goods exist; with three or fewer,
		    // everything is taken to fit without scrolling.
		    if(ret.Data.Count > 3)
		    {
                m_pobjBtnLeft.gameObject.SetActive(true);
                m_pobjBtnRight.gameObject.SetActive(true);
		    }
		    else
		    {
                m_pobjBtnLeft.gameObject.SetActive(false);
                m_pobjBtnRight.gameObject.SetActive(false);
		    }

		    storeDataCount = ret.Data.Count;

			for(int i = 0; i < ret.Data.Count; i++)
			{
				Goods goods = new Goods(ret.Data[i]);
			    // Dictionary.Add throws if the reply contains two goods with the same GoodsId.
			    m_dictGoods.Add(goods.GoodsId, goods);
			}
			
			AddGoods();
		}
	}

	/// <summary>
	/// Rebuilds the grid from m_dictGoods. Old children are destroyed first; Destroy removes
	/// objects only at the end of the frame, so the index loop still sees every child.
	/// </summary>
	void AddGoods()
	{
		m_dictGoodsElement.Clear();
	    for(int i = 0; i < m_UIGrid.transform.childCount; i++)
	    {
            
	        GameObject obj = m_UIGrid.transform.GetChild(i).gameObject;
	        Destroy(obj);
	    }
		foreach(var key in m_dictGoods.Keys)
		{
			GameObject obj = Instantiate(m_GoodsElement) as GameObject;
			// Parenting is set before the position and scale are reset, so the values are local to
			// the grid. repositionNow then asks UIGrid to lay the new children out.
			obj.transform.parent = m_UIGrid.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.name = "storeElement" + key;

			Goods goods = m_dictGoods[key];
			UIStoreElement goodsElement = obj.GetComponent<UIStoreElement>();
			goodsElement.SetGoods(goods);
			m_dictGoodsElement.Add(key, goodsElement);
		}
        // reset element position
	    m_UIGrid.repositionNow = true;

	}

	
	void OnStoreElementClick(string id)
	{
		m_strSelectID = id;
		OnGUIBuy();
	}

	/// <summary>
	/// Chooses the purchase path by the first nonzero price: coins, then cash, then ticket. A good
	/// with both a coin and a cash price takes the coin path. An unknown selected id makes the
	/// dictionary lookup throw.
	/// </summary>
	void OnGUIBuy()
	{
		if(string.IsNullOrEmpty(m_strSelectID))
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				var box = layer.GetComponent<Alpha_MsgBox>();
				box.Init("select_goods", "dialog_sclose");
			});
			return ;
		}
		Goods gData = m_dictGoods[m_strSelectID];
		if(gData.Coins > 0)
		{
			// Coin dialog: the thirty-pack button is hidden and the ten-pack button moved into its
			// place. Callback result 0 cancels, 1 buys one card and 2 buys ten.
			UISystem.Instance.CreateMessageBox("CommonWindows/BuyCoinsCardMsgBox", delegate(GameObject layer)
			{
                UIButton[] btns = layer.transform.GetComponentsInChildren<UIButton>();
                foreach (UIButton btn in btns)
                {
                    if (btn.name == "ButtonTen")
                    {
                        btn.transform.localPosition = new Vector3(140.0f, -35.0f, -1);
                    }
                    if (btn.name == "ButtonThirty")
                    {
                        btn.gameObject.SetActive(false);
                    }
                }
                var box = layer.GetComponent<MessageBox>();
				box.SetCallback(ret => 
				{
					if(ret == 0)
                        return;
					if (ret == 1)
					{
						// The price rises with purchases already made: Coins + Add * Count. For
						// example, Coins 100, Add 10, Count 3 gives 130 for one card and 1300 for
						// the ten-pack check below.
						if (UserData.Instance.Info.Coins < gData.Coins + gData.Add * gData.Count)
						{
							UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer1)
							{
								var box1 = layer1.GetComponent<Alpha_MsgBox>();
								box1.Init("nomorecoin", "dialog_sclose");
							});
						}
                        else
                        {
                            NetSBuy(BugType.Coin, gData.GoodsId, gData.Coins, 0, 0, false, 1);
                        }
					}
                    if (ret == 2)
                    {
                        // Cleared because BuyTenCard appends to these strings with +=;
                        // concatenating with null in C# yields just the appended text.
                        m_strCardIDs = null;
                        m_strFragIDs = null;
                        // Ten-card purchases require isCardUser; other players get a message and
                        // nothing is sent.
                        if (!UserData.Instance.Info.isCardUser)
                        {
                            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer1)
                            {
                                var box1 = layer1.GetComponent<Alpha_MsgBox>();
                                box1.Init("notOpenAutoClearMaze", "dialog_sclose");
                            });
                            return;
                        }
                        if (UserData.Instance.Info.Coins < ((gData.Coins + gData.Add * gData.Count) * 10))
                        {
                            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer1)
                            {
                                var box1 = layer1.GetComponent<Alpha_MsgBox>();
                                box1.Init("nomorecoin", "dialog_sclose");
                            });
                            return;
                        }
                        // Sends ten independent single-card requests. BuyTenCard gathers their
                        // results and, on the last one, deducts ten times the base coin price.
                        UISystem.Instance.ShowLoading(gameObject);
                        for (int i = 1; i <= 10; i++)
                        {
                            BuyTenCards(BugType.Coin, gData.GoodsId, gData.Coins, 0, 0);
                        }
                    }
                });
			});
		}
		else if(gData.Cash > 0)
		{
		    string id = m_dictGoods[m_strSelectID].GoodsId;
		    // Good "7" skips the quantity dialog and goes straight to a single cash purchase after
		    // the balance check.
		    if (id == "7")
		    {
		        if (UserData.Instance.Info.Cash < gData.Cash + gData.Add * gData.Count)
		        {
		            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer1)
		            {
		                var box1 = layer1.GetComponent<Alpha_MsgBox>();
		                box1.Init("nomoregamecoin", "dialog_sclose");
		                // The insufficient-cash box routes its button result to RejectRecharge.
		                box1.SetCallback(RejectRecharge);
		            });
		        }
		        else
		        {
		            RejectBuyCash(1);
		        }
                
		    }
		    else
		    {
		        UISystem.Instance.CreateMessageBox("CommonWindows/BuyCoinsCardMsgBox", delegate (GameObject layer)
		        {
                    var box = layer.GetComponent<MessageBox>();
                    box.SetCallback(ret => 
					{
						if(ret == 0)
							return ;
						if(ret == 1)
						{
						    // A single buy clears the forced-deduction flag, so NetRBuy honours
						    // m_bCashFreecard.
						    m_bNotFreecard = false;
                            // Freetime 0 means a free card is available. Then m_bCashFreecard is
                            // set and the request goes out without any balance check; NetRBuy
                            // skips the cash deduction for it.
                            if (gData.Freetime > 0 || gData.Freetime == -1)
						    {
						        if (UserData.Instance.Info.Cash < gData.Cash + gData.Add*gData.Count)
						        {
						            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
						                delegate(GameObject layer1)
						                {
						                    var box1 = layer1.GetComponent<Alpha_MsgBox>();
						                    box1.Init("nomoregamecoin", "dialog_sclose");
						                    box1.SetCallback(RejectRecharge);
						                });
						        }
						        else
						        {
						            RejectBuyCash(1);
						        }
						    }
						    else
						    {
						        m_bCashFreecard = true;
                                RejectBuyCash(1);
						    }
						}
						if(ret == 2)
						{
						    // Multi-buys (result 2 gives 10, result 3 gives 30) set m_bNotFreecard
						    // so NetRBuy always deducts cash. The balance check here compares
						    // against the single-card price only.
						    m_bNotFreecard = true;
                            if (UserData.Instance.Info.Cash < gData.Cash + gData.Add*gData.Count)
                            {
                                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
                                    delegate(GameObject layer1)
                                    {
                                        var box1 = layer1.GetComponent<Alpha_MsgBox>();
                                        box1.Init("nomoregamecoin", "dialog_sclose");
                                        box1.SetCallback(RejectRecharge);
                                    });
                            }
						    else
                                RejectBuyCash(10);
						}
						if(ret == 3)
						{
						    m_bNotFreecard = true;
                            if (UserData.Instance.Info.Cash < gData.Cash + gData.Add*gData.Count)
                            {
                                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
                                    delegate(GameObject layer1)
                                    {
                                        var box1 = layer1.GetComponent<Alpha_MsgBox>();
                                        box1.Init("nomoregamecoin", "dialog_sclose");
                                        box1.SetCallback(RejectRecharge);
                                    });
                            }
                            else
                                RejectBuyCash(30);
						}
					});
				});
		    }
		}
		else if (gData.Ticket > 0 )
		{
		    // Ticket goods follow the same free-card rule as cash: Freetime 0 sets
		    // m_bTicketFreecard and skips the balance check.
		    if (gData.Freetime > 0 || gData.Freetime == -1)
		    {
		        if (UserData.Instance.Info.Ticket < gData.Ticket + gData.Add*gData.Count)
		        {
		            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
		            {
		                var box1 = layer.GetComponent<Alpha_MsgBox>();
		                box1.Init("no_magicCard", "dialog_sclose");
		                box1.SetCallback(RejectRecharge);
		            });
		        }
		        else
		        {
		            RejectBuyTicket(1);
		        }
		    }
		    else
		    {
		        m_bTicketFreecard = true;
                RejectBuyTicket(1);
            }
		}
	}

    /// <summary>
    /// Handles the insufficient-balance box: result 1 does nothing, and any other result is only
    /// logged.
    /// </summary>
    private void RejectRecharge(int ret)
    {
        if (ret == 1)
        {
        }
        else
        {
            DebugLog.Log("Recharge---------0");
        }
    }

	/// <summary>
	/// ret is the quantity. With 1 it sends a single buy, flagged free when Freetime is 0. With
	/// more than 1 it sends a bulk buy that is never free. With 0 or less it does nothing.
	/// </summary>
	private void RejectBuyCash(int ret)
	{
	    Goods gData = m_dictGoods[m_strSelectID];
		if(ret == 1)
		{
            if (gData.Freetime > 0 || gData.Freetime == -1)
                NetSBuy(BugType.Cash, gData.GoodsId, 0, gData.Cash, 0, false, ret);
			else
                NetSBuy(BugType.Cash, gData.GoodsId, 0, gData.Cash, 0, true, ret);
			return ;
		}
        if (ret > 1)
            NetSBuy(BugType.Cash, gData.GoodsId, 0, gData.Cash, 0, false, ret);
    }

	/// <summary>
	/// Only quantity 1 sends a request; any other value is just logged.
	/// </summary>
	private void RejectBuyTicket(int ret)
	{
		if(ret == 1)
		{
            Goods gData = m_dictGoods[m_strSelectID];
		    if (gData.Freetime > 0 || gData.Freetime == -1)
                NetSBuy(BugType.Ticket, gData.GoodsId, 0, 0, gData.Ticket, false, 1);
		    else
                NetSBuy(BugType.Ticket, gData.GoodsId, 0, 0, gData.Ticket, true, 1);
			return ;
		}
		DebugLog.Log("Ticket---------0");
	}

	/// <summary>
	/// Stores the costs and currency before sending, because NetRBuy reads them when the reply
	/// arrives. Cash and ticket buys start the gesture effect right away, alongside the network
	/// request.
	/// </summary>
	private void NetSBuy(BugType type, string id, int coins, int cash, int ticket, bool free, int times)
	{
		m_n32CutCoins = coins;
		m_n32CutCash = cash;
		m_n32CutTicket = ticket;
		m_bugType = type;

		if(m_bugType == BugType.Cash || m_bugType == BugType.Ticket)
			ShowGesture();

        WWWForm form = new WWWForm();
        // A single buy posts the selected GoodsId to shop.php. A bulk buy posts the fixed GoodsId
        // "2" with the quantity as BuyType to mshop.php.
        if (times == 1)
        {
            form.AddField("GoodsId", id);
            form.AddField("Chip", "1");
            if (free)
                form.AddField("isFree", "true");
            HttpClient.Instance.Request("shop.php?do=Buy", form, NetRBuy);
        }
        else
        {
            form.AddField("GoodsId", "2");
            form.AddField("BuyType", times);
            HttpClient.Instance.Request("mshop.php?do=Buy", form, NetRBuy);
        }
	}

	/// <summary>
	/// Sends one coin card request and records the per-card coin price. Its callback is BuyTenCard,
	/// which handles the batch bookkeeping instead of NetRBuy.
	/// </summary>
	private void BuyTenCards(BugType type, string id, int coins, int cash, int ticket)
	{
		m_n32CutCoins = coins;
		m_n32CutCash = cash;
		m_n32CutTicket = ticket;
		m_bugType = type;
        WWWForm form = new WWWForm();
        form.AddField("GoodsId", id);
        form.AddField("Chip", "1");

        HttpClient.Instance.Request("shop.php?do=Buy", form, BuyTenCard);
	}
	
	/// <summary>
	/// For ticket buys, Resume first re-enables the drag panel. When the gesture finishes, the
	/// cards stored by NetRBuy are shown, either in the continue-buy layer when m_bSkip is set or
	/// in the card display followed by OnGUIEndShowCards.
	/// </summary>
	private void ShowGesture()
	{
	    if (m_bugType == BugType.Ticket)
	    {
	        m_pobjStoreWrapper.Resume();
	    }
        ResourceSystem.Load("GUI/Store/Gesture", (UnityEngine.Object prefab) =>
		{
			m_pobjGe = Instantiate(prefab) as GameObject;
			m_pobjGe.transform.parent = gameObject.transform;
			m_pobjGe.transform.localScale = Vector3.one;
			m_pobjGe.transform.localPosition = new Vector3(0, 0, -100);
			m_pobjGe.GetComponent<GestureEffect>().StartShow(() =>
			{
			    // The flag is cleared here, after the gesture has finished, so it stays true
			    // between the buy reply and the end of the animation.
			    m_gbeReceiveNetBugInfo = false;
				Destroy(m_pobjGe);
				m_pobjGe = null;

				if(m_bSkip)
				{
					UISystem.Instance.CreateLayer("Store/UIStoreContinueBuy", delegate(GameObject layer)
					{
						var ui = layer.GetComponent<UIStoreContinueBuy>();
						Goods goods = m_dictGoods[m_strSelectID];
						ui.SetCards(this, m_strCardIDs, m_strFragIDs, goods.GoodsId, goods.Coins, goods.Cash, goods.Ticket);
					    if (m_bugType == BugType.Ticket)
					    {
					        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.FinishGesture);
					    }
					});
				}
				else
				{
					IxleniaCardDetails.CreateBaseCards(m_strCardIDs, m_strFragIDs, true, OnGUIEndShowCards);
				    if (m_bugType == BugType.Ticket)
				    {
				        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.FinishGesture);
				    }
				}
			});
		});
	}

	/// <summary>
	/// Deducts the recorded costs, refreshes the labels and stores the returned card and fragment
	/// ids. Only coin buys show cards here; cash and ticket cards are shown when the gesture
	/// completes.
	/// </summary>
	private void NetRBuy(Response ret)
	{
	    m_gbeReceiveNetBugInfo = true;
	    if (ret.Success)
        {

            // Coins are always subtracted; for cash and ticket buys m_n32CutCoins is 0.
            UserData.Instance.Info.Coins -= m_n32CutCoins;
            // Cash is skipped only for a single free buy: m_bNotFreecard false and m_bCashFreecard
            // true. That flag is cleared here, so it applies to one response only.
            if (m_bNotFreecard)
            {
                UserData.Instance.Info.Cash -= m_n32CutCash;
            }
            else
            {
                if (!m_bCashFreecard)
                {
                    UserData.Instance.Info.Cash -= m_n32CutCash;
                }
                else
                {
                    m_bCashFreecard = false;
                }
            }
            
		    if (!m_bTicketFreecard)
		    {
                UserData.Instance.Info.Ticket -= m_n32CutTicket;
		    }
		    else
		    {
		        m_bTicketFreecard = false;
		    }
		    
			m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
			m_labelCash.text = UserData.Instance.Info.Cash.ToString();
			m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
			
			m_strCardIDs = (string)ret.Data;
			m_strFragIDs = null;
	        // Fragment ids come from the optional "chips" field in the response body; otherwise
	        // they stay null.
	        if (ret.Body.Contains("chips"))
	        {
	            m_strFragIDs = ret.Body["chips"].ToString();
	        }
			if(m_bugType == BugType.Coin)
			{
				if(m_bSkip)
				{
					UISystem.Instance.CreateLayer("Store/UIStoreContinueBuy", delegate(GameObject layer)
					{
						var ui = layer.GetComponent<UIStoreContinueBuy>();
						Goods goods = m_dictGoods[m_strSelectID];
						ui.SetCards(this, m_strCardIDs, m_strFragIDs, goods.GoodsId, goods.Coins, goods.Cash, goods.Ticket);
					});
				}
				else
					IxleniaCardDetails.CreateBaseCards(m_strCardIDs, m_strFragIDs, true, OnGUIEndShowCards);
			}
	
			// Reloads user info and the goods list, so prices that depend on Count and the
			// free-card timers reflect the purchase.
			UserData.Instance.RequestUserInfo();
			NetSGetGoods();
		}
	}

    private void BuyTenCard(Response ret)
    {
        m_gbeReceiveNetBugInfo = true;
        // The counter drops before the success check, so a failed reply still counts toward the
        // ten.
        m_n32CoinsCardCount--;
        if (ret.Success)
        {
            
            // The last arriving reply adds its id without a trailing "_"; the nine before it add
            // "_" after theirs, giving "a_b_..._j". The order follows arrival, not sending order.
            if (m_n32CoinsCardCount == 0)
            {
                m_strCardIDs += (string)ret.Data;
            }
            else
            {
                m_strCardIDs += (string)ret.Data + "_";
            }
            if (ret.Body.Contains("chips"))
            {
                // Fragment ids are joined with "_", and no separator is added before the first
                // one.
                m_strFragIDs += (string.IsNullOrEmpty(m_strFragIDs) ? "" : "_") + ret.Body["chips"].ToString();
            }
            if (m_bugType == BugType.Coin && m_n32CoinsCardCount == 0)
            {
                if (m_bSkip)
                {
                    UISystem.Instance.CreateLayer("Store/UIStoreContinueBuy", delegate (GameObject layer)
                    {
                        var ui = layer.GetComponent<UIStoreContinueBuy>();
                        Goods goods = m_dictGoods[m_strSelectID];
                        ui.SetCards(this, m_strCardIDs, m_strFragIDs, goods.GoodsId, goods.Coins, goods.Cash, goods.Ticket);
                    });
                }
                else
                    IxleniaCardDetails.CreateBaseCards(m_strCardIDs, m_strFragIDs, true, OnGUIEndShowCards);

                UISystem.Instance.OnLoadOK(gameObject);
                // Deducts ten times the base price and floors the balance at 0. For example, 100
                // coins per card with 1200 coins gives 200.
                UserData.Instance.Info.Coins -= m_n32CutCoins * 10;
                if (UserData.Instance.Info.Coins < 0)
                    UserData.Instance.Info.Coins = 0;
                m_labelCoins.text = UserData.Instance.Info.Coins .ToString();
                // Resets the counter so the next ten-pack starts again from 10.
                m_n32CoinsCardCount = 10;
                NetSGetGoods();
            }
        }
    }

	/// <summary>
	/// When id is a known good, increments the Count of the currently selected good and broadcasts
	/// OnUpdateGoods to this object's children so the elements can refresh.
	/// </summary>
	public void AddBuyGoodsCount(string id)
	{
		if(m_dictGoods.ContainsKey(id))
		{
			Goods goods = m_dictGoods[m_strSelectID];
			goods.Count++;
			m_dictGoods[m_strSelectID] = goods;
			gameObject.BroadcastMessage("OnUpdateGoods", goods, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnGUIRecharge()
	{
		PayCenter.Open();
	}
	
	void OnGUIFragment()
	{
		UISystem.Instance.CreateLayer("Store/MagicCardFragment");
	}

	void OnGUIRetrun()
	{
		UISystem.Instance.Backward(gameObject);
	}

	void OnClickHelp()
	{
		ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", delegate(UnityEngine.Object prefab)
		{
			GameObject help = Instantiate(prefab) as GameObject;
			help.GetComponent<HelpInfoUI>().Init(6);
			help.transform.parent = gameObject.transform;
			help.transform.localScale = Vector3.one;
			help.transform.localPosition = new Vector3(0,0, -500);
		});
	}

	/// <summary>
	/// Button 3 sets m_bSkip, so later purchases open the continue-buy layer directly instead of
	/// the card display. The layer opens on every call.
	/// </summary>
	void OnGUIEndShowCards(string id, int btnid)
	{
		if(btnid == 3)
			m_bSkip = true;
		UISystem.Instance.CreateLayer("Store/UIStoreContinueBuy", delegate(GameObject layer)
		{
			var ui = layer.GetComponent<UIStoreContinueBuy>();
			Goods goods = m_dictGoods[m_strSelectID];
			ui.SetCards(this, m_strCardIDs, m_strFragIDs, goods.GoodsId, goods.Coins, goods.Cash, goods.Ticket);
		});
	}
	
	public void GiftCode()
	{

    }

	// Use this for initialization
	void Start () 
	{
		ox = 0.0f;
	
	}
	/// <summary>
	/// Recomputes each good's countdowns every frame: remaining time = total − (now − start),
	/// truncated to an int. For example, total 60 with 59.4 s elapsed gives 0. A zero on either
	/// timer broadcasts CreateFreeCardLabel.
	/// </summary>
	private void Update()
	{
		foreach (var key in m_dictGoods.Keys)
		{
			UIStoreElement uiGoods;
			m_dictGoodsElement.TryGetValue(key, out uiGoods);
			int cashTime = (int)(uiGoods.m_n32CashTotal - (Time.realtimeSinceStartup - uiGoods.m_fCTime));
			int ticketTime = (int)(uiGoods.m_n32TicketTotal - (Time.realtimeSinceStartup - uiGoods.m_fTTime));
			if(cashTime == 0||ticketTime==0)
			{
				UISystem.Instance.BroadcastMessage("CreateFreeCardLabel");
			}
			// Goods "2" and "3" carry the cash and ticket free-card timers. Once a timer hits
			// zero, the element is marked Free, so later frames skip it and avoid repeated
			// reloads.
			if(key.Equals("2"))
			{
				if(uiGoods.m_cashStatus == UIStoreElement.FreeCardStatus.Free)
				{
				    continue;
				}
			    if(cashTime > 0)
			    {
			        uiGoods.m_labelFreetime.text = uiGoods.ShowTime(cashTime);
			    }
			    else if (cashTime > -1 && cashTime <= 0)
			    {
			        uiGoods.m_n32Cashtime = 0;
			        uiGoods.m_n32CashTotal = 0;
                    NetSGetGoods();
			        uiGoods.m_cashStatus = UIStoreElement.FreeCardStatus.Free;
                    uiGoods.m_labelFreetimeStatus.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("freecard");
                    uiGoods.m_labelFreetime.gameObject.SetActive(false);
			    }		
			}
			else if(key.Equals("3"))
			{
				if(uiGoods.m_ticketStatus == UIStoreElement.FreeCardStatus.Free)
			    {
			        continue;
			    }
			    if(ticketTime > 0)
			    {
			        uiGoods.m_labelFreetime.text = uiGoods.ShowTime(ticketTime);
			    }
			    else if (ticketTime > -1 && ticketTime <= 0)
			    {
			        uiGoods.m_n32Ticketime = 0;
			        uiGoods.m_n32TicketTotal = 0;
			        NetSGetGoods();
			        uiGoods.m_ticketStatus = UIStoreElement.FreeCardStatus.Free;
                    uiGoods.m_labelFreetimeStatus.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("freecard");
                    uiGoods.m_labelFreetime.gameObject.SetActive(false);
                }
			}
		}
	}

    /// <summary>
    /// The left arrow is hidden while the scroll offset is within 5 units of the start.
    /// </summary>
    private bool showLeftBtn()
    {
        return Mathf.Abs(ox) <= 5.0f ? false : true;
    }

    private bool showRightBtn()
    {
        // The right arrow is hidden when the content width minus the offset is within 5 of 675.
        // For example, 5 cells of 225 give 1125; an offset of 450 leaves 675, so the arrow is
        // hidden.
        return Mathf.Abs(uiGridCellWidth * storeDataCount - ox - 675) <= 5.0f ? false : true;
    }

    private void CheckButtonState()
    {
        ox = -m_pobjChapter.transform.localPosition.x;
        if (!showLeftBtn())
        {
            m_pobjBtnLeft.gameObject.SetActive(false);
        }
        else
        {
            m_pobjBtnLeft.gameObject.SetActive(true);
        }
        if (!showRightBtn())
        {
            m_pobjBtnRight.gameObject.SetActive(false);
        }
        else
        {
            m_pobjBtnRight.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each arrow scrolls by one cell width from the panel's current position.
    /// </summary>
    private void OnLeftButton()
    {
        ox = -m_pobjChapter.transform.localPosition.x;
        ox -= uiGridCellWidth;
        Moving(ox);
    }

    private void OnRightButton()
    {
        ox = -m_pobjChapter.transform.localPosition.x;
        ox += uiGridCellWidth;
        Moving(ox);
    }

    /// <summary>
    /// Moves the panel by the difference between the old clip x and the new offset, and sets the
    /// clip x to that offset, so the content appears shifted by one cell. For example, clip x 0 and
    /// offset 225 move the panel x by −225. RestrictWithinBounds then clamps the position at either
    /// end.
    /// </summary>
    private void Moving(float offset)
    {
        var range = m_pobjChapter.GetComponent<UIPanel>().clipRange;
        var panelPosition = m_pobjChapter.GetComponent<UIPanel>().transform.localPosition;
        panelPosition.x += (range.x - offset);
        m_pobjChapter.GetComponent<UIPanel>().transform.localPosition = panelPosition;
        range.x = offset;
        m_pobjChapter.GetComponent<UIPanel>().clipRange = range;
        m_pobjChapter.GetComponent<UIDraggablePanel>().RestrictWithinBounds(false);
    }



	/// <summary>
	/// Adapter handed to the guide system. Pause only sets a flag, while Resume and Control switch
	/// the target behaviour, here the drag panel, on or off.
	/// </summary>
	public class StoreUIWrapper : IUIWrapper
	{
		public bool m_bPaused;
		private UIStore m_storeUI;
		private MonoBehaviour m_target;

		public StoreUIWrapper(UIStore storeUI, MonoBehaviour target)
		{
			m_storeUI = storeUI;
			m_target = target;
		}

		public void Pause()
		{
			m_bPaused = true;
		}

		public bool IsPaused()
		{
			return m_bPaused;
		}

		public void Resume()
		{
			m_bPaused = false;
			if (!m_target.enabled)
			{
			    m_target.enabled = true;
			}
		}

		/// <summary>
		/// "StopMoving" disables the target and "ResumeMoving" enables it; any other message is
		/// ignored.
		/// </summary>
		public void Control(string msg)
		{
			if(msg == "StopMoving")
				m_target.enabled = false;
			else if (msg == "ResumeMoving")
				m_target.enabled = true;
		}
	}
}
