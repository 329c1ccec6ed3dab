/*
 * Store screen that shows the player's cash when it loads and routes its buttons: one goes back,
 * one calls PayCenter.OpenWebPay and another opens the Store/Recharge layer.
 */
using UnityEngine;

public class ChannelExchange : MonoBehaviour {
	public UILabel m_CashNum;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnReturn()
	{
		UISystem.Instance.Backward(this.gameObject);
	}

	void OnLoad(UISystem.LoadOperation op)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		m_CashNum.text = UserData.Instance.Info.Cash.ToString();
	}

	void OnALIPayBtn()
	{
		PayCenter.OpenWebPay();
	}

	void OnMsPayBtn()
	{
		UISystem.Instance.CreateLayer("Store/Recharge");
	}
}
