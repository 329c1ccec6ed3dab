/*
 * Shows a list of tournament cards and lets the player pay coins or cash to redraw it. SetCards
 * stores the payment type ("1" for coins, "2" for cash), the redraws left, the price and an
 * underscore-joined card string, then builds the grid. A click checks the redraws left, asks for
 * confirmation, checks the balance and posts ResetCardGroupAll. The reply deducts the price
 * locally, refreshes the count and price, and rebuilds the grid once the card details view calls
 * back. Going back passes the latest card string to SetCardInterface.
 */
using UnityEngine;

public class ChangeCardsInterface : MonoBehaviour {
	private string m_strType;
	private int m_n32ChangeCount;
	private int m_n32Spend;
	
	public GameObject m_StoreCard;
	public UIDraggablePanel m_UIDraggablePanel;
	public UIGrid m_UIGrid;
	public UILabel m_labelCoins;
	public UILabel m_labelCash;
	public UILabel m_labelTicket;
	
	private string m_strCards;
	
	/// <summary>
	/// Fills the three currency labels from the user info held in UserData.
	/// </summary>
	void OnLoad( UISystem.LoadOperation op )
	{
		m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
		m_labelCash.text = UserData.Instance.Info.Cash.ToString();
		m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
	}
	
	/// <summary>
	/// Must run before any click handler, because those handlers read the type, count and price
	/// stored here.
	/// </summary>
	public void SetCards(string type,string strCards,int count,int spend)
	{
		m_strType = type;
		m_n32Spend = spend;
		m_n32ChangeCount = count;
		
		m_strCards=strCards;
		
		UpdateCardList(strCards);

	}

	void UpdateCardList(string strCards)
	{
		// Destroy only takes effect at the end of the frame, so the children stay in place while
		// this loop reads them by index. DetachChildren then removes them from the grid at once,
		// so Reposition sees only the new cards.
		for (int i = 0; i < m_UIGrid.transform.childCount; i++)
		{
			GameObject.Destroy(m_UIGrid.transform.GetChild(i).gameObject);
		}
		m_UIGrid.transform.DetachChildren();
		
		// For example, "101_205_330" gives three cards with IDs 101, 205 and 330.
		string[] strcards=strCards.Split('_');
		for(int i=0;i<strcards.Length;i++)
		{
			GameObject go=Instantiate(m_StoreCard) as GameObject;
			go.transform.parent=m_UIGrid.transform;
			go.transform.localPosition=Vector3.zero;
			go.transform.localScale=Vector3.one;
			
			StoreCard item = go.GetComponent<StoreCard>();
			item.SetCardID(strcards[i]);
		}
		
		// Resetting the scroll and forcing Reposition lays the new cards out from the top.
		m_UIDraggablePanel.ResetPosition();
		m_UIGrid.repositionNow = true;
		m_UIGrid.Reposition();
	}

	void OnClickChangeCards()
	{
		// With no redraws left, only an informational box appears and no request is sent.
		if(m_n32ChangeCount<=0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>{
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init("cardFightNoResettimes","dialog_sclose");
			});
			return;
		}
		// A type other than "1" or "2" makes the click do nothing.
		if (m_strType == "1")
		{
			// args carries the redraws left and then the price to the box's Format call.
			string[] args = new string[2];
			args[0] = m_n32ChangeCount.ToString();
			args[1] = m_n32Spend.ToString();
			UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", (GameObject layer) =>
			                                          {
				Agree_Cancel_MsgBox msgBox = layer.GetComponent<Agree_Cancel_MsgBox>();
				msgBox.Init("$0cardFightResetCardGoldTips$1");
				msgBox.Format(args);
				msgBox.SetCallback(OnClickSureCoin);
			});
		}
		else if (m_strType == "2")
		{
			string[] args = new string[2];
			args[0] = m_n32ChangeCount.ToString();
			args[1] = m_n32Spend.ToString();
			UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", (GameObject layer) =>
			                                          {
				Agree_Cancel_MsgBox msgBox = layer.GetComponent<Agree_Cancel_MsgBox>();
				msgBox.Init("$0cardFightResetCardCashTips$1");
				msgBox.Format(args);
				msgBox.SetCallback(OnClickSureCash);
			});
		}
	}

	void OnClickSureCoin(int ret)
	{
		
		// Only ret 1 goes on to the request; any other value leaves the list unchanged.
		if (ret == 1)
		{
			// A price of zero or less skips the balance check. A price of 50 with 30 coins shows
			// the not-enough box and stops.
			if (m_n32Spend > 0 && UserData.Instance.Info.Coins < m_n32Spend)
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer)=>{
					Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
					msgBox.Init("nomorecoin", null);
				});
				return ;

			}
			// The loading overlay stays up until OnAckChangeCards calls OnLoadOK.
			UISystem.Instance.ShowLoading(gameObject);
			
			
			WWWForm form = new WWWForm();
			form.AddField("type","1");
			
			HttpClient.Instance.Request("melee.php?do=ResetCardGroupAll", form, OnAckChangeCards);
		}
	}

	void OnClickSureCash(int ret)
	{
		
		if (ret == 1)
		{
			// Same check as the coin path, but against Cash and with a buy prompt.
			if (m_n32Spend > 0 && UserData.Instance.Info.Cash < m_n32Spend)
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Cancel_Buy_MsgBox", (GameObject layer)=>{
					Cancel_Buy_MsgBox msgBox = layer.GetComponent<Cancel_Buy_MsgBox>();
					msgBox.Init("nomoregamecoin");
				});
				return ;
				
			}
			UISystem.Instance.ShowLoading(gameObject);
			
			
			WWWForm form = new WWWForm();
			form.AddField("type","2");
			
			HttpClient.Instance.Request("melee.php?do=ResetCardGroupAll", form, OnAckChangeCards);
		}
	}

	void OnAckChangeCards(Response ret)
	{
		// OnLoadOK runs first, so the overlay closes on both success and failure.
		UISystem.Instance.OnLoadOK(gameObject);
		
		if (ret.Success)
		{
			// The deduction uses the price that was in effect when the request was sent, before
			// ResetPrice below replaces it.
			if (m_strType == "1")
			{
				UserData.Instance.Info.Coins -= m_n32Spend;
			}
			else if (m_strType == "2")
			{
				UserData.Instance.Info.Cash -= m_n32Spend;
			}
			
			m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
			m_labelCash.text = UserData.Instance.Info.Cash.ToString();
			m_labelTicket.text = UserData.Instance.Info.Ticket.ToString();
			
			// ResetTime is read unconditionally. ResetPrice is optional: when it is missing, null
			// or empty, the old price is kept.
			m_n32ChangeCount = int.Parse(ret.Data["ResetTime"].ToString());
			if(ret.Data.Contains("ResetPrice") && ret.Data["ResetPrice"]!=null && ret.Data["ResetPrice"].ToString()!=string.Empty)
			{
				m_n32Spend = int.Parse(ret.Data["ResetPrice"].ToString());
			}
			
			// The grid and m_strCards are updated only inside the callback, after the details view
			// for the new cards reports back.
			var ack = ret.Data;
			
			IxleniaCardDetails.CreateTournamentCards(ret.Data["CardAll"].ToString(), "10", null, (string id,int btnid) =>{
				m_strCards = ack["CardAll"].ToString();
				UpdateCardList(ack["CardAll"].ToString());
			});

		}
		else
		{
			// A failed reply closes this layer.
			UISystem.Instance.Backward(gameObject);
		}
	}


	/// <summary>
	/// Closes this layer and reopens SetCardInterface with the latest card string.
	/// </summary>
	void OnGUIRetrun()
	{
		UISystem.Instance.Backward(gameObject);

		UISystem.Instance.CreateLayer("Arena/Tournament/SetCardInterface",(GameObject obj)=>{
			obj.GetComponent<SetCardInterface>().Init(m_strCards,null,null);
		});
	}
}
