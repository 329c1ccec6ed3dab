/*
 * Drives the recharge window. On load it takes the first platform that matches and fills the
 * shared m_ExUIMenuGroups with GoodsData items. These come from the server's GetPayInfo list, from
 * a platform SDK's GetPaymentProducts callback, or from the two web pay menus that OnGetPayChannel
 * sets up. OnBuy reads the selected goods and walks a similar platform chain, getting a bill
 * number where a branch needs one and passing price, name and IDs to an SDK or a web page. The
 * m_yiBaoUI card path runs through GetYiBaoChannelInfo, OnYiBaoPayOk and a status poll counted by
 * checkCount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;
using System.Security.Cryptography;

/// <summary>
/// The On… handlers, GetYiBaoPrice and OnYiBaoPayCancel are this class's entry points. No method
/// here calls them, except GetYiBaoChannelInfo, which OnBuy calls.
/// </summary>
public class Recharge : MonoBehaviour {

	/// <summary>
	/// Holds the menus and goods for every path. The product loaders append to it and OnBuy reads
	/// from it, so its SelectMenu and selected goods decide what gets paid for.
	/// </summary>
	public ExUIMenuGroups m_ExUIMenuGroups;
	/// <summary>
	/// Shows the player's Cash. OnLoad sets it and OnGetUserInfo refreshes it, both reading
	/// UserData.Instance.Info.Cash.
	/// </summary>
	public UILabel m_CashNum;
	/// <summary>
	/// Card payment panel. It is hidden in OnLoad by three platform branches and shown by OnBuy
	/// when the selected goods belong to the card menu. OnYiBaoPayOk and OnYiBaoPayCancel hide it
	/// again.
	/// </summary>
	public GameObject m_yiBaoUI;
	public UIInput m_InputValue;
	/// <summary>
	/// Card number input. OnYiBaoPayOk checks it against m_strAccRegex, and both submit and cancel
	/// clear it.
	/// </summary>
	public UIInput m_InputAcc;
	/// <summary>
	/// Card password input. It is checked against m_strPwdRegex and cleared together with
	/// m_InputAcc.
	/// </summary>
	public UIInput m_InputPwd;
	/// <summary>
	/// Hidden alongside m_yiBaoUI when the current language is "en", in the same three OnLoad
	/// branches.
	/// </summary>
	public GameObject m_Obj;

	public float m_fInputHeight = 78f;
	public UISprite m_pobjLine;
	public UIGrid m_pobjGrid;
	public GameObject m_pobjMSStatement;
	/// <summary>
	/// Filled by OnBuy with the face values from GetYiBaoChannelInfo. Its selection reaches
	/// m_strYiBaoPrice only through GetYiBaoPrice.
	/// </summary>
	public UIPopupList m_pobjPopupList;
	/// <summary>
	/// Its stringID becomes "yibaoPay_" plus the selected channel code, so the panel title follows
	/// the chosen card type.
	/// </summary>
	public StringIDLabel m_labelTitle;
	/// <summary>
	/// The BoxCollider on this sprite's parent is switched off in OnGetHAIMAPAYStatus once a bill
	/// number arrives, so the button stops taking clicks.
	/// </summary>
	public UISprite m_objBuyBtn;

	public  int channel_count = 2;
	/// <summary>
	/// Records the pay menus that OnLoad and OnGetPayChannel activate, keyed by menu name or pay
	/// ID. Dictionary.Add throws ArgumentException on a key already present, so this setup must run
	/// only once per instance.
	/// </summary>
	private Dictionary<string,int> m_dicPayChannel = new Dictionary<string, int>();
	private string channel = "ALIPAY_WEB";
	/// <summary>
	/// Card number and password patterns for the current channel. GetYiBaoChannelInfo writes them
	/// and OnYiBaoPayOk reads them, so OnBuy must have opened the card panel before a submit is
	/// checked.
	/// </summary>
	private string m_strAccRegex;
	private string m_strPwdRegex;
	/// <summary>
	/// Face value picked in the popup, copied in by GetYiBaoPrice and sent as cardAmt with two
	/// decimals.
	/// </summary>
	private string m_strYiBaoPrice;
	/// <summary>
	/// Sets up the window for the current platform. Branches are tested in order and only the first
	/// hasPlatform match runs. Most SDK branches set op.bInLoading, register one MASTER_PAY menu
	/// with pay ID 1000 at index 0, then request goods; the callback calls OnLoadOK and appends the
	/// goods. With no match, the else branch skips bInLoading and hands off to OnGetPayChannel(1).
	/// </summary>
	void OnLoad(UISystem.LoadOperation op)
    {
        // The balance is shown right away, before any product request, so the label is filled even
        // while goods are still loading.
        m_CashNum.text = UserData.Instance.Info.Cash.ToString();
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
		{
            // The loading state set here pairs with the OnLoadOK call at the start of
            // ShowUCProducts' response handler.
            op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			// The single menu gets pay ID "1000", the same payID every GoodsData in these branches
			// carries, so added goods match the active menu.
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			ShowUCProducts();
			// This branch and two later ones hide the card panel, because only the SDK menu is
			// offered, and also hide m_Obj for the "en" language.
			m_yiBaoUI.gameObject.SetActive(false);
			if(Singleton<LanguageSystem>.Instance.CurrentLanguage == "en")
			{
				m_Obj.SetActive(false);
			}
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// Goods come from the game server's GetPayInfo list, the same loader the PP branch
			// below uses.
			ShowKYProducts();
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Xy))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			ShowXyProducts();
		}
		else if(GameClient.Instance.hasPlatform(GameClient.SppLoginSdkPlatform.Haima))
		{
			// This test uses the SppLoginSdkPlatform enum rather than MasterPlatform. Its loader,
			// ShowHmProducts, reads a list in a different JSON layout from the GetPayInfo loaders.
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			ShowHmProducts();
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.As))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			ShowAsProducts();
		}else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// Reuses ShowKYProducts, so this platform shows the same server list as the KY branch
			// and differs only in hiding the card panel and m_Obj.
			ShowKYProducts();
			m_yiBaoUI.gameObject.SetActive(false);
			if(Singleton<LanguageSystem>.Instance.CurrentLanguage == "en")
			{
				m_Obj.SetActive(false);
			}
		}else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			Show91Products();
			m_yiBaoUI.gameObject.SetActive(false);
			if(Singleton<LanguageSystem>.Instance.CurrentLanguage == "en")
			{
				m_Obj.SetActive(false);
			}
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// The SDK hands back a JSON array; each element's Memory, Cash and ProductId become
			// one GoodsData. OnLoadOK is the first statement, so loading ends whatever the reply
			// contains.
			P91SDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=>
			{
				UISystem.Instance.OnLoadOK(this.gameObject);
				DebugLog.Log(info.ToJson());
				if(info != null)
				{
					for(int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = "1000";
						// Memory is used as the price unchanged here. Several later branches
						// divide it by 100 first.
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.productDefaultCurrency = "91";
						// The default name is the Award_2 UI string, " x" and the Cash value; for
						// example, Cash "60" gives "<Award_2 text> x60". A ptype entry overwrites
						// this below.
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						// A ptype key marks a month card. Its integer value goes to isMonthCard
						// and the name becomes the yueka UI string; without the key isMonthCard is
						// 0. int.Parse throws FormatException if ptype is not an integer string.
						if(info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					// ShowNowPageGoods runs once after the loop, so the page is drawn with every
					// goods item from this reply already added.
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.XiaoMi))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// Same mapping as the previous branch, except that the price is scaled down by 100 and
			// the currency is the fixed "CNY".
			XiaoMiSDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=>
			                                                                                                     {
				UISystem.Instance.OnLoadOK(this.gameObject);
				DebugLog.Log(info.ToJson());
				if(info != null)
				{
					for(int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = "1000";
						// Integer division drops the remainder: Memory "600" gives "6", and "650"
						// also gives "6". A Memory that is not an integer string makes int.Parse
						// throw.
						goods.productDefaultPrice = Convert.ToString(int.Parse(info[i]["Memory"].ToString()) / 100);
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if(info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android360))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// Divides Memory by 100 like the branch above. OnBuy for this platform multiplies the
			// whole-number price by 100 again before calling Pay, so "600" is shown as 6 and sent
			// as "600".
			P360SDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=>
			                                 
			                                                                                   {
				UISystem.Instance.OnLoadOK(this.gameObject);
				DebugLog.Log(info.ToJson());
				if(info != null)
				{
					for(int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = "1000";
						goods.productDefaultPrice = Convert.ToString(int.Parse(info[i]["Memory"].ToString()) / 100);
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.productDefaultCurrency = "CNY";	
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if(info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Oppo))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// Also scales Memory by 1/100. Unlike its neighbours, the currency label comes from
			// the kebi UI string instead of a fixed code.
			OppoSDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=>
			                                                         
			                                                                                        {
				UISystem.Instance.OnLoadOK(this.gameObject);
				DebugLog.Log(info.ToJson());
				if(info != null)
				{
					for(int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = "1000";
						goods.productDefaultPrice = Convert.ToString(int.Parse(info[i]["Memory"].ToString()) / 100);
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.productDefaultCurrency = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("kebi");
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if(info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.LenovoStore))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// Same divided-by-100 price and "CNY" currency as the branches above.
			LenovoSDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=>
			                                                          
			                                                                                      {
				UISystem.Instance.OnLoadOK(this.gameObject);
				DebugLog.Log(info.ToJson());
				if(info != null)
				{
					for(int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = "1000";
						goods.productDefaultPrice = Convert.ToString(int.Parse(info[i]["Memory"].ToString()) / 100);
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if(info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// Entries keep Memory as the price without scaling, and use "CNY" as currency.
			BaiduDkSDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=>
                                                                          {
				UISystem.Instance.OnLoadOK(this.gameObject);
				DebugLog.Log(info.ToJson());
				if(info != null)
				{
					for(int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = "1000";
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if(info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.WDJ))
		{
			DebugLog.Log("Rechange is getting paymentproducts");
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			WDJSDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=>
			                                                           {
				UISystem.Instance.OnLoadOK(this.gameObject);
				DebugLog.Log(info.ToJson());
				if(info != null)
				{
					for(int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = "1000";
						// Divides Memory by 100 like the XiaoMi branch.
						goods.productDefaultPrice = Convert.ToString(int.Parse(info[i]["Memory"].ToString()) / 100);
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if(info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.DL))
		{
			DebugLog.Log("Rechange is getting paymentproducts");
            op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY", 1000);
            m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY", "1000");
			// DL keeps Memory unscaled, so a reply of "6" is shown and later sent as "6".
			DownjoySDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=>
			                                                            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                DebugLog.Log(info.ToJson());
                if (info != null)
                {
                    for (int i = 0; i < info.Count; i++)
                    {
                        GoodsData goods = new GoodsData();
                        goods.payID = "1000";
                        goods.productDefaultPrice = info[i]["Memory"].ToString();
                        goods.productPoint = info[i]["Cash"].ToString();
                        goods.productId = info[i]["ProductId"].ToString();
                        goods.productDefaultCurrency = "CNY";
                        goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();

						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
                        m_ExUIMenuGroups.AddGoods(goods);
                    }
                    m_ExUIMenuGroups.ShowNowPageGoods();
                }
            }));
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY))
		{
			DebugLog.Log("Rechange is getting paymentproducts");
            op.bInLoading = true;
            m_dicPayChannel.Add("MASTER_PAY", 1000);
            m_ExUIMenuGroups.SelectMenu = 0;
            m_ExUIMenuGroups.ActivateMenu("MASTER_PAY", "1000");
			// TXWY divides Memory by 100 before display, like WDJ above.
			TxwySDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=>
			                                                         {
                UISystem.Instance.OnLoadOK(this.gameObject);
                DebugLog.Log(info.ToJson());
                if (info != null)
                {
                    for (int i = 0; i < info.Count; i++)
                    {
                        GoodsData goods = new GoodsData();
                        goods.payID = "1000";
                        goods.productDefaultPrice = Convert.ToString(int.Parse(info[i]["Memory"].ToString()) / 100);
                        goods.productPoint = info[i]["Cash"].ToString();
                        goods.productId = info[i]["ProductId"].ToString();
                        goods.productDefaultCurrency = "CNY";
                        goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();

						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
                        m_ExUIMenuGroups.AddGoods(goods);
                    }
                    m_ExUIMenuGroups.ShowNowPageGoods();
                }
            }));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// From this branch on, the callbacks do not log the raw reply. A null info therefore
			// only skips the loop after loading has ended.
			AnzhiSDK.Instance.GetPaymentProducts(new CallbackJsonData((info) =>
			                                                         {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = "1000";
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();

						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Meizu))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY", 1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			// Same field mapping as the previous branch; here payID is assigned after the product
			// fields, which does not change the result.
			MeizuSDK.Instance.GetPaymentProducts(new CallbackJsonData((info) =>
			                                                     {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.productDefaultPrice = info[i]["Memory"].ToString();
                        goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.payID = "1000";
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();

						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Vivo))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY", 1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY", "1000");
			VivoSDK.Instance.GetPaymentProducts(new CallbackJsonData((info) =>
			                                               {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.payID = "1000";
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();

						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Kudong))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY", 1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY", "1000");
			KudongSDK.Instance.GetPaymentProducts(new CallbackJsonData((info) =>
			                                                         {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.payID = "1000";
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();

						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Huawei))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY", 1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY", "1000");
			HuaweiSDK.Instance.GetPaymentProducts(new CallbackJsonData((info) =>
			                                                        {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.payID = "1000";
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();

						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Baidu))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			BaiduSDK.Instance.GetPaymentProducts(new CallbackJsonData((info) =>
			                                               {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.payID = "1000";
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if(info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.YXGame))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			YXGameSDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=> 
			                                                        {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();
						goods.payID = "1000";
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.LenovoNew))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			LenovoNewSDK.Instance.GetPaymentProducts(new CallbackJsonData((info) =>
			                                    {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString(); //商品ID
						// waresid is kept in productIap. OnBuy for this platform sends productIap
						// as waresid, not productId.
						goods.productIap = info[i]["waresid"].ToString();
						goods.payID = "1000";
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Youku))
		{
			op.bInLoading = true;
			m_dicPayChannel.Add("MASTER_PAY",1000);
			m_ExUIMenuGroups.SelectMenu = 0;
			m_ExUIMenuGroups.ActivateMenu("MASTER_PAY","1000");
			YoukuSDK.Instance.GetPaymentProducts(new CallbackJsonData((info)=> 
			                                                          {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString();  //商品ID
						goods.productIap = info[i]["waresid"].ToString();
						goods.payID = "1000";
						goods.productDefaultCurrency = "CNY";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Rodcell))
		{
			op.bInLoading = true;
			// Three menus are registered, with pay IDs 1000, 1001 and 1002. SelectMenu 0 makes the
			// first current, and only pay ID "1000" is requested now. The other two load through
			// GetPayChannelProduct when OnClickMenu switches to them.
			m_dicPayChannel.Add("EN_SMS", 1000);
			m_dicPayChannel.Add("EN_CARDS", 1001);
			m_dicPayChannel.Add("EN_IAB", 1002);
			m_ExUIMenuGroups.SelectMenu = 0;

			m_ExUIMenuGroups.ActivateMenu("EN_SMS", "1000");
			m_ExUIMenuGroups.ActivateMenu("EN_CARDS", "1001");
			m_ExUIMenuGroups.ActivateMenu("EN_IAB", "1002");
			// This SDK's GetPaymentProducts takes the pay ID as its first argument, which is what
			// lets GetPayChannelProduct reuse it for any menu.
			Rodcell.Instance.GetPaymentProducts("1000", new CallbackJsonData((info) =>
		 	                                                    {
			 	UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = "1000";
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString(); //商品ID
						goods.productIap = info[i]["waresid"].ToString();
 						goods.productDefaultCurrency = "THB";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else
		{
			DebugLog.Log("PayCenter Android");
			// Without a platform match, OnGetPayChannel activates the two web menus and either
			// loads the selected menu's goods or ends loading.
			OnGetPayChannel(1);
		}
       
	}
	
	void OnBuyVip(){
		DebugLog.Log(channel);
	}


	/// <summary>
	/// Returns the face values offered for a card channel code and stores that channel's number and
	/// password patterns for OnYiBaoPayOk. The code is the selected goods' productName, which
	/// GetPayChannelProduct took from ExUIMenuGroups.m_yiBaoPayName. An unknown code gives an empty
	/// list and leaves both patterns as they were.
	/// </summary>
	public List<string> GetYiBaoChannelInfo(string channel)
	{
		List<string> valueList = new List<string> ();
		
		// The parameter hides the channel field, so the switch reads the argument passed by OnBuy,
		// not the field.
		switch (channel)
		{
		case "SZX":
			valueList.Add ("10");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			valueList.Add ("300");
			valueList.Add ("500");
			// Both patterns are anchored with ^ and $, so the whole entry must fit. For SZX the
			// number needs exactly 17 digits and the password exactly 18, and a 16-digit number
			// fails.
			m_strAccRegex = @"^[0-9]{17}$";
			m_strPwdRegex = @"^[0-9]{18}$";
			break;
		case "SNDACARD":
			valueList.Add ("5");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			valueList.Add ("350");
			valueList.Add ("500");
			// This channel allows letters in the number (15 or 16 characters) and an 8- or 9-digit
			// password; the {m,n} ranges are inclusive.
			m_strAccRegex = @"^[A-Za-z0-9]{15,16}$";
			m_strPwdRegex = @"^[0-9]{8,9}$";
			break;
		case "JUNNET":
			valueList.Add ("5");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			valueList.Add ("300");
			valueList.Add ("500");
			m_strAccRegex = @"^[0-9]{16}$";
			m_strPwdRegex = @"^[0-9]{16}$";
			break;
		case "ZHENGTU":
			valueList.Add ("5");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			valueList.Add ("300");
			valueList.Add ("500");
			m_strAccRegex = @"^[0-9]{16}$";
			m_strPwdRegex = @"^[0-9]{8}$";
			break;
		case "UNICOM":
			valueList.Add ("20");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			valueList.Add ("300");
			valueList.Add ("500");
			m_strAccRegex = @"^[0-9]{15}$";
			m_strPwdRegex = @"^[0-9]{19}$";
			break;
		case "QQCARD":
			valueList.Add ("5");
			valueList.Add ("10");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			valueList.Add ("200");
			m_strAccRegex = @"^[0-9]{9}$";
			m_strPwdRegex = @"^[0-9]{12}$";
			break;
		case "JIUYOU":
			valueList.Add ("5");
			valueList.Add ("10");
			valueList.Add ("30");
			valueList.Add ("50");
			m_strAccRegex = @"^[0-9]{13}$";
			m_strPwdRegex = @"^[0-9]{10}$";
			break;
		case "NETEASE":
			valueList.Add ("10");
			valueList.Add ("15");
			valueList.Add ("20");
			valueList.Add ("30");
			valueList.Add ("50");
			m_strAccRegex = @"^[0-9]{13}$";
			m_strPwdRegex = @"^[0-9]{9}$";
			break;
		case "WANMEI":
			valueList.Add ("10");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			m_strAccRegex = @"^[0-9]{10}$";
			m_strPwdRegex = @"^[0-9]{15}$";
			break;
		case "SOHU":
			valueList.Add ("5");
			valueList.Add ("10");
			valueList.Add ("15");
			valueList.Add ("30");
			valueList.Add ("40");
			valueList.Add ("100");
			m_strAccRegex = @"^[0-9]{20}$";
			m_strPwdRegex = @"^[0-9]{12}$";
			break;
		case "TELECOM":
			valueList.Add ("50");
			valueList.Add ("100");
			m_strAccRegex = @"^[0-9]{19}$";
			m_strPwdRegex = @"^[0-9]{18}$";
			break;
		case "TIANXIA":
			valueList.Add ("5");
			valueList.Add ("10");
			valueList.Add ("15");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			m_strAccRegex = @"^[0-9]{15}$";
			m_strPwdRegex = @"^[0-9]{8}$";
			break;
		case "ZONGYOU":
			valueList.Add ("5");
			valueList.Add ("10");
			valueList.Add ("15");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			m_strAccRegex = @"^[0-9]{15}$";
			m_strPwdRegex = @"^[0-9]{15}$";
			break;
		case "TIANHONG":
			valueList.Add ("5");
			valueList.Add ("10");
			valueList.Add ("15");
			valueList.Add ("30");
			valueList.Add ("50");
			valueList.Add ("100");
			// Numbers of 10 to 12 alphanumerics and passwords of 8 to 10 digits pass; "ABC123" has
			// only six characters and fails.
			m_strAccRegex = @"^[A-Za-z0-9]{10,12}$";
			m_strPwdRegex = @"^[0-9]{8,10}$";
			break;
		}
		
		// The list is new on each call, so assigning it to the popup's items never shares it with
		// an earlier call.
		return valueList;
	}
	
	/// <summary>
	/// Starts payment for the selected goods. The first matching platform branch runs, in an order
	/// close to OnLoad's, and isSpp is tested only after every platform check has failed. Many
	/// branches call GetSelectGoods again inside asynchronous callbacks, so they read whatever is
	/// selected when the reply arrives.
	/// </summary>
	void OnBuy()
	{
		// With no selection, only the select_goods message is shown and no request is made.
		if(m_ExUIMenuGroups.GetSelectGoods() == null)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",(layer)=>{
				Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
				msg.Init("select_goods", null);
			});
			return;
		}
		
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
		{
			// float.Parse accepts a decimal price such as "6.5" here, unlike the int.Parse used by
			// several later branches.
			float price = float.Parse(m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			int server = UCConfig.serverid;
			string userId = UserData.Instance.Info.UID;
			string userName = UserData.Instance.Info.NickName;
			string level = UserData.Instance.Info.Level.ToString();
			string gameServerId = m_ExUIMenuGroups.GetSelectGoods().productId;
            // The notify address is built from m_strMasterLoginURL, so it follows whichever master
            // server the client is configured for.
            string notifyUrl = GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=DepositUC&platform=uc";
			UCGameSdk.pay(false,price,server,userId,userName,level,gameServerId,notifyUrl);
		}
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
        {
			UISystem.Instance.ShowLoading(this.gameObject);
			// A bill number is fetched from the game server first. The pay view opens only after a
			// successful reply; a failed one just clears loading.
			HttpClient.Instance.Request("deposit_kuaiyong.php?do=KuaiYongBillno", null, (ret)=>{
				UISystem.Instance.OnLoadOK(this.gameObject);
				if(!ret.Success)
					return;
				Debug.Log("KuaiYongBillno back:" + ret.ToJson());
				
				// billno is read from ret.Data, the payload of the server reply, and passed
				// through unchanged as the order reference.
				string billno = ret.Data["billno"].ToString();
				string price = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
				string cpId = "YOUR_KY_CP_ID";
				string level = "";
				string productname = m_ExUIMenuGroups.GetSelectGoods().productName;
				string key = "YOUR_KY_APP_KEY";
				string paytype = "";
				
				KYPlugin.showPayView(billno, price, cpId, level, productname, key, paytype);
			});
        }
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.As))
		{
			UISystem.Instance.ShowLoading(gameObject);
			
			// The form carries plat, uin, price as amount, the point count as cash, and the host,
			// so the server can create a bill. Every later branch that calls CommPlatBillno posts
			// the same five fields.
			WWWForm form = new WWWForm();
			form.AddField("plat",UserPassportData.Plat);
			form.AddField("uin",UserPassportData.Uin);
			form.AddField("amount",m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash",m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server",GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno",form,(ret)=>
			                               {
					UISystem.Instance.OnLoadOK(this.gameObject);
					if(!ret.Success)
						return;
					UnityEngine.Debug.Log("asBillno back:" + ret.ToJson());
					
					string billno = ret.Data["billno"].ToString();
					// int.Parse needs a whole-number price string: "6" works, while "6.5" throws
					// FormatException inside the callback.
					int price = int.Parse(m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
					string productname = m_ExUIMenuGroups.GetSelectGoods().productName;
					string userId = UserPassportData.Uin;
					AsSdk.exchangeGoods(price, billno, productname,userId, 1); 	
			});
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Xy))
		{
			UISystem.Instance.ShowLoading(gameObject);
			
			WWWForm form = new WWWForm();
			form.AddField("plat",UserPassportData.Plat);
			form.AddField("uin",UserPassportData.Uin);
			form.AddField("amount",m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash",m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server",GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno",form,(ret)=>
			                               {
					UISystem.Instance.OnLoadOK(this.gameObject);
					if(!ret.Success)
						return;
					UnityEngine.Debug.Log("xy Billno back:" + ret.ToJson());
					
					string billno = ret.Data["billno"].ToString();
					string price = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
					// This SDK takes only the price string and the bill number; the product name
					// and user ID are not passed.
					XySdk.exchangeGoods(price, billno);
			});
			
		}
		else if (GameClient.Instance.hasPlatform(GameClient.SppLoginSdkPlatform.Haima))
		{
			// productIap holds the iap value that ShowHmProducts stored. It is parsed to int here
			// for the query and again in OnGetHAIMAPAYStatus.
			int ipa = int.Parse(m_ExUIMenuGroups.GetSelectGoods().productIap);
			string productId = "HY-IPHONE-CHS-HAIMA";
			
			// The query string joins language, a fixed product code, price, user ID, user name,
			// the game server IP as custom, and iap, without escaping.
			string url = "http://pay.rechargehost.example/channels/hmpay/pay.php" +
				"?lng=" + Singleton<LanguageSystem>.Instance.CurrentLanguage +
					"&product_id=" + productId +
					"&price=" + m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice +
					"&user_id=" + UserData.Instance.Info.UID +
					"&user_name=" + UserData.Instance.Info.UserName +
					"&custom=" + UserPassportData.GameServerIP +
					"&iap=" + ipa;

			// OnGetHAIMAPAYStatus handles the reply: it pulls out the bill number and starts the
			// SDK exchange, or shows pay_failed.
			HttpClient.Instance.RequestUrl(url,OnGetHAIMAPAYStatus);
		}else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP))
		{
			UISystem.Instance.ShowLoading(gameObject);
			
			// ShowLoading here pairs with OnLoadOK at the start of the callback, which runs before
			// the Success check, so a failed request still clears it.
			HttpClient.Instance.Request("deposit_ppApple.php?do=PPBillno", null, (ret)=>{
				UISystem.Instance.OnLoadOK(this.gameObject);
				if(!ret.Success)
					return;
				string orderId = ret.Data["billno"].ToString();
				int amount = int.Parse(m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
				string desc = m_ExUIMenuGroups.GetSelectGoods().productName;
				
				DebugLog.Log("billno:" + orderId);
				// Both the price and GameServerID must be integer strings, because each goes
				// through int.Parse before the SDK call.
				PpPluginSdk.exchangeGoods(amount, orderId, desc, UserData.Instance.Info.UID, int.Parse(UserPassportData.GameServerID));

			});

		}else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91))
		{
			string Price = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;  
			DebugLog.Log("jiaGe::"+Price);
			string name = m_ExUIMenuGroups.GetSelectGoods().productName;
			DebugLog.Log("productName::"+ name);
			// A new Guid is created on each tap and its string form is sent as the order ID, so
			// repeated taps send distinct IDs.
			Guid cporderid = Guid.NewGuid();
			SdkConector_91ios.NdUniPayAsyn(cporderid.ToString(),m_ExUIMenuGroups.GetSelectGoods().productId, m_ExUIMenuGroups.GetSelectGoods().productName, float.Parse(Price), 1, UserPassportData.GameServerID);
		}
		else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91))
		{
			string productId = m_ExUIMenuGroups.GetSelectGoods().productId;
			string productName = m_ExUIMenuGroups.GetSelectGoods().productName;
			string productPrice = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
			string serverName =UserPassportData.ServerName;
			
			// The goods travel to the SDK as one JSON string. An int result of 0 shows pay_success
			// and any other value shows pay_failed.
			JsonData info = new JsonData ();
			info["productId"] = productId;
			info["productName"] = productName;
			info["productPrice"] = productPrice;
			info["serverName"] = serverName;
			
			string infoStr = info.ToJson();

			// SetCallback(null) in both boxes means closing the message runs no follow-up action.
			P91SDK.Instance.Pay(infoStr, (ret)=>{
				if(ret == 0)
				{
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
						Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
						msg.Init("pay_success","dialog_sclose");
						msg.SetCallback(null);
					});
				}else
				{
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
						Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
						msg.Init("pay_failed","dialog_sclose");
						msg.SetCallback(null);
					});
				}
			});
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.XiaoMi))
		{
			string productId = m_ExUIMenuGroups.GetSelectGoods().productId;
			string productName = m_ExUIMenuGroups.GetSelectGoods().productName;
			string productPrice = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
			string serverName =UserPassportData.ServerName;
			string balance = UserData.Instance.Info.Cash.ToString();
			// The JSON also carries balance, level, role and server data taken from UserData and
			// UserPassportData at tap time, with game_vip fixed at "0".
			string vip = "0";
			string lv = UserData.Instance.Info.Level.ToString();
			string partyName = UserData.Instance.Info.LeaderShip.ToString();
			string roleName = UserData.Instance.Info.NickName;
			string roleId = UserData.Instance.Info.UID;
			JsonData info = new JsonData ();
			info["amount"] = productPrice;
			info["user_balance"] = balance;
			info["game_vip"] = vip;
			info["lv"] = lv;
			info["party_name"] = partyName;
			info["role_name"] = roleName;
			info["roleid"] = roleId;
			info["server_name"] = serverName;
			info["productId"] = productId;
			
			string infoStr = info.ToJson();
			XiaoMiSDK.Instance.Pay(infoStr, (ret)=>{
				if(ret == 0)
				{
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
						Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
						msg.Init("pay_success","dialog_sclose");
						msg.SetCallback(null);
					});
				}else
				{
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
						Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
						msg.Init("pay_failed","dialog_sclose");
						msg.SetCallback(null);
					});
				}
			});
    	}
    	else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android360))
		{
			string productId = m_ExUIMenuGroups.GetSelectGoods().productId;
			string productName = m_ExUIMenuGroups.GetSelectGoods().productName;
			string productPrice = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
			string serverName =UserPassportData.ServerName;
			// The notify address is m_strHost plus a fixed script name, so it follows the game
			// host rather than the master server.
			string notifyUrl = GameClient.Instance.m_strHost + "deposit_qh_hy.php";
			string appName = "TTHY";
		
			string rate = "10";
			string appUserName = UserData.Instance.Info.NickName;
			string appUserId = UserData.Instance.Info.UID;
			string appExt1 = "";
			string appExt2 = "";
			string qihooId = UserPassportData.Uin;
			string accessToken = UserPassportData.AccessToken;
			
			JsonData info = new JsonData ();
			info["access_token"] = accessToken;
			info["qihoo_user_id"] = qihooId;
			// The whole-number price is scaled by 100 and sent as a string: "6" becomes "600". A
			// non-integer price makes int.Parse throw before Pay is called.
			info["amount"] = Convert.ToString(int.Parse(productPrice) * 100);
			info["rate"] = rate;
			info["product_name"] = productName;
			info["product_id"] = productId;
			info["roleid"] = appUserId;
			info["notify_uri"] = notifyUrl;
			info["app_name"] = appName;
			info["app_user_name"] = appUserName;
			info["app_user_id"] = appUserId;
			info["app_ext_1"] = appExt1;
			info["app_ext_2"] = appExt2;
			
			string infoStr = info.ToJson();
			
			P360SDK.Instance.Pay(infoStr, (ret2)=>{
				if(ret2 == 0)
				{
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
						Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
						msg.Init("pay_success","dialog_sclose");
						msg.SetCallback(null);
					});
				}else
				{
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
						Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
						msg.Init("pay_failed","dialog_sclose");
						msg.SetCallback(null);
					});
				}
			});
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Oppo))
		{
			// The order ID comes from the SDK's own GetPaymentOrderId. A null reply shows
			// pay_failed and returns before Pay is reached.
			OppoSDK.Instance.GetPaymentOrderId (new CallbackJsonData ((ret) => {
				if (ret == null) {
					UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
						Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
						msg.Init ("pay_failed", "dialog_sclose");
						msg.SetCallback (null);
					});
					return;
				}

				// The bill number is read from the top level of the reply, while BaiduDk and WDJ
				// below read it from data.billno.
				string billno = ret ["billno"].ToString ();
				string productId = m_ExUIMenuGroups.GetSelectGoods ().productId;
				string productName = m_ExUIMenuGroups.GetSelectGoods ().productName;
				string productPrice = m_ExUIMenuGroups.GetSelectGoods ().productDefaultPrice;
				string desc = m_ExUIMenuGroups.GetSelectGoods ().productName;
				string serverName = UserPassportData.ServerName;
				string notifyUrl = GameClient.Instance.m_strHost + "/deposit_oppo.php";
				
				JsonData info = new JsonData ();
				info ["orderid"] = billno;
				// Same ×100 scaling as the previous branch, and goodsCount is fixed at "1".
				info ["amount"] = Convert.ToString (int.Parse (productPrice) * 100);
				info ["desc"] = desc;
				info ["productId"] = productId;
				info ["productName"] = productName;
				info ["callbackUrl"] = notifyUrl;
				info ["goodsCount"] = "1";
				
				string infoStr = info.ToJson ();
				
				OppoSDK.Instance.Pay (infoStr, (ret2) => {
					if (ret2 == 0) {
						UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init ("pay_success", "dialog_sclose");
							msg.SetCallback (null);
						});
					} else {
						UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init ("pay_failed", "dialog_sclose");
							msg.SetCallback (null);
						});
					}
				});
			
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.LenovoStore))
		{
			// Same two-step order-then-pay flow as the branch above, but the JSON keys differ:
			// productId goes in waresid and the product name in cpPrivateInfo.
			LenovoSDK.Instance.GetPaymentOrderId (new CallbackJsonData ((ret) => {
				if (ret == null) {
					UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
						Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
						msg.Init ("pay_failed", "dialog_sclose");
						msg.SetCallback (null);
					});
					return;
				}

				string billno = ret ["billno"].ToString ();
				string productId = m_ExUIMenuGroups.GetSelectGoods ().productId;
				string productName = m_ExUIMenuGroups.GetSelectGoods ().productName;
				string productPrice = m_ExUIMenuGroups.GetSelectGoods ().productDefaultPrice;
				string desc = m_ExUIMenuGroups.GetSelectGoods ().productName;
				string serverName = UserPassportData.ServerName;
				string notifyUrl = GameClient.Instance.m_strHost + "/deposit_lenovo.php";
				
				JsonData info = new JsonData ();
				info ["notifyUrl"] = notifyUrl;
				info ["waresid"] = productId;
				info ["price"] = productPrice;
				info ["cpPrivateInfo"] = productName;
				info ["exorderno"] = billno;
				
				string infoStr = info.ToJson ();
				
				LenovoSDK.Instance.Pay (infoStr, (ret2) => {
					if (ret2 == 0) {
						UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init ("pay_success", "dialog_sclose");
							msg.SetCallback (null);
						});
					} else {
						UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init ("pay_failed", "dialog_sclose");
							msg.SetCallback (null);
						});
					}
				});
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk))
		{
			string orderId = string.Empty;
			
			// orderId is declared outside the callback and assigned inside it, so it is only
			// meaningful once the reply has arrived.
			BaiduDkSDK.Instance.GetPatmentOrderId (new CallbackJsonData ((ret) => {
				if (ret == null) {
					UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
						Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
						msg.Init ("pay_failed", "dialog_sclose");
						msg.SetCallback (null);
					});
					return;
				} else {
					DebugLog.Log("GetPatmentOrderId -->" + ret.ToString());
					// Only status "1" leads to Pay; any other status, like a null reply, shows
					// pay_failed.
					if(ret["status"].ToString() == "1")
					{
						orderId = ret["data"]["billno"].ToString();
						DebugLog.Log("orderId--->" + orderId);
						string productId = m_ExUIMenuGroups.GetSelectGoods().productId;
						string productName = m_ExUIMenuGroups.GetSelectGoods().productName;
						string productPrice = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
						string serverName = UserPassportData.ServerName;
						
						JsonData info = new JsonData ();
						info["orderId"] = orderId;
						info["productId"] = productId;
						info["productName"] = productName;
						info["productPrice"] = productPrice;
						info["serverName"] = serverName;
						
						string infoStr = info.ToJson();
						DebugLog.Log("Will do Pay");
						// The Pay result value is not inspected, so user info is refreshed
						// whatever the SDK reports.
						BaiduDkSDK.Instance.Pay(infoStr, (retu)=>{
							
							GameClient.Instance.payBackRefreshUserInfo();
						});
					}
					else
					{
						UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init ("pay_failed", "dialog_sclose");
							msg.SetCallback (null);
						});
					}
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.WDJ))
		{
			// Same order-then-pay flow as BaiduDk, with the selected goods logged field by field
			// before Pay.
			WDJSDK.Instance.GetPatmentOrderId (new CallbackJsonData ((ret) => {
				if (ret == null) {
					UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
						Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
						msg.Init ("pay_failed", "dialog_sclose");
						msg.SetCallback (null);
					});
					return;
				} else {
					DebugLog.Log("GetPatmentOrderId -->" + ret.ToString());
					if(ret["status"].ToString() == "1")
					{
						string orderId = ret["data"]["billno"].ToString();
						DebugLog.Log("orderId--->" + orderId);
						string productId = m_ExUIMenuGroups.GetSelectGoods().productId;
						string productName = m_ExUIMenuGroups.GetSelectGoods().productName;
						string productPrice = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
						string serverName = UserPassportData.ServerName;
						DebugLog.Log("productId--->" + productId);
						DebugLog.Log("productName--->" + productName);
						DebugLog.Log("productPrice--->" + productPrice);
						DebugLog.Log("serverName--->" + serverName);
						
						JsonData info = new JsonData ();
						info["orderId"] = orderId;
						info["productId"] = productId;
						info["productName"] = productName;
						info["productPrice"] = productPrice;
						info["serverName"] = serverName;
						
						string infoStr = info.ToJson();
						DebugLog.Log("Will do Pay");
						WDJSDK.Instance.Pay(infoStr, (retInfo)=>{
							if(retInfo == 0)
							{
								UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
									Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
									msg.Init("pay_success","dialog_sclose");
									msg.SetCallback(null);
								});
								// Refresh follows only a zero result; a failure shows the box and
								// leaves user info as it is.
								GameClient.Instance.payBackRefreshUserInfo();
							}
							else
							{
								UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
									Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
									msg.Init("pay_failed","dialog_sclose");
									msg.SetCallback(null);
								});
							}
						});
					}
					else
					{
						UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", (layer) => {
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init ("pay_failed", "dialog_sclose");
							msg.SetCallback (null);
						});
					}
				}
			}));
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.DL))
		{
			// No bill number is requested before calling this SDK. On a non-zero result the
			// callback shows nothing.
			string productId = m_ExUIMenuGroups.GetSelectGoods().productId;
			string productName = m_ExUIMenuGroups.GetSelectGoods().productName;
			string productPrice = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
			
			JsonData info = new JsonData ();
			info ["productId"] = productId;
			info ["productName"] = productName;
			info ["productPrice"] = productPrice;
			
			string infoStr = info.ToJson();
			DownjoySDK.Instance.Pay(infoStr, (ret)=>{
				if(ret == 0)
				{
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
						Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
						msg.Init("pay_success","dialog_sclose");
						msg.SetCallback(null);
					});
					GameClient.Instance.payBackRefreshUserInfo();
				}
			});
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY))
		{
			string productId = m_ExUIMenuGroups.GetSelectGoods().productId;
			string productName = m_ExUIMenuGroups.GetSelectGoods().productName;
			string productPrice = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
            string productNum = m_ExUIMenuGroups.GetSelectGoods().productPoint;
            string level = UserData.Instance.Info.Level.ToString();
			string productCurrency = m_ExUIMenuGroups.GetSelectGoods().productDefaultCurrency;
			string productCount = m_ExUIMenuGroups.GetSelectGoods().productPoint;
			
			// Sends the goods and player level straight to the SDK. Only a zero result shows
			// pay_success and refreshes user info.
			JsonData info = new JsonData();
            info["productId"] = productId;
       		info["productName"] = productName;
	       	info["productPrice"] = productPrice;
            info["productNum"] = productPrice;
            info["level"] = level;
	
       		string infoStr = info.ToJson();
			TxwySDK.Instance.Pay(infoStr, (ret)=>{
				if(ret == 0)
				{
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer)=>{
						Alpha_MsgBox msg=layer.GetComponent<Alpha_MsgBox>();
						msg.Init("pay_success","dialog_sclose");
						msg.SetCallback(null);
					});
					GameClient.Instance.payBackRefreshUserInfo();
				}
			});

		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
		{
			// Same CommPlatBillno request as the As branch; the returned bill number becomes
			// orderId in the JSON passed to Pay.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				DebugLog.Log(ret.Data.ToJson());
				
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
                    
				string info = string.Empty;
                JsonData data = new JsonData();
				// productPoint is included as well, so this SDK receives the point count alongside
				// price, name and ID.
				data["orderId"] = billno;
				data["productId"] = m_ExUIMenuGroups.GetSelectGoods().productId;
				data["productName"] = m_ExUIMenuGroups.GetSelectGoods().productName;
				data["productPrice"] = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
                data["productPoint"] = m_ExUIMenuGroups.GetSelectGoods().productPoint;
                info = data.ToJson();

				AnzhiSDK.Instance.Pay(info, (retInfo) =>
				                      {
					if (retInfo == 0)
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_success", "dialog_sclose");
							msg.SetCallback(null);
						});
					}
					else
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_failed", "dialog_sclose");
							msg.SetCallback(null);
						});
					}
				});
			});
			
			// This refresh runs as soon as the request is issued, before any reply; this branch's
			// Pay callback does not refresh again. The later bill-number branches repeat this call
			// in the same place.
			GameClient.Instance.payBackRefreshUserInfo();

		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Meizu))
		{
			// The form and bill request match the Anzhi branch; the JSON adds serverName and
			// leaves out productId.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				DebugLog.Log(ret.Data.ToJson());
				
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
				string info = string.Empty;
				JsonData data = new JsonData();
				data["orderId"] = billno;
				data["productName"] = m_ExUIMenuGroups.GetSelectGoods().productName;
				data["productPrice"] = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
				data["serverName"] = UserPassportData.ServerName;
				info = data.ToJson();
				MeizuSDK.Instance.Pay(info, (retInfo) =>
				                      {
					if (retInfo == 0)
					{
						// A zero result only refreshes user info, with no message box; any other
						// value shows pay_failed.
						GameClient.Instance.payBackRefreshUserInfo();

					}
					else
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_failed", "dialog_sclose");
							msg.SetCallback(null);
						});
					}
				});
			});
			
			GameClient.Instance.payBackRefreshUserInfo();

		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Vivo))
		{
			// Three steps here: server bill number, then an SDK order with signature from
			// GetVivoOrder, then Pay.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				DebugLog.Log(ret.Data.ToJson());
				
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
				string productName = m_ExUIMenuGroups.GetSelectGoods().productName;
				string productPrice = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
				// openId is the local time formatted as yyyyMMddHHmmss, a 14-digit string that
				// changes every second.
				string openId = System.DateTime.Now.ToString("yyyyMMddHHmmss");
				// A null reply from GetVivoOrder returns silently. Pay then gets vivoOrder, not
				// the server billno, as orderId, along with vivoSignature.
				VivoSDK.Instance.GetVivoOrder(billno, openId, productPrice, productName,
				                                 new CallbackJsonData((info)=>{
					if(info == null)
					{
						return;
					}
					string vivoSignature = info["vivoSignature"].ToString();
					string vivoOrder = info["vivoOrder"].ToString();
					JsonData data = new JsonData();
					data["orderId"] = vivoOrder;
					data["productName"] = productName;
					data["productPrice"] = productPrice;
					data["serverName"] = UserPassportData.ServerName;
					data["vivoSignature"] = vivoSignature;
					data["orderDesc"] = VivoSDK.Instance.orderDesc;
					
					string strData = data.ToJson();
					VivoSDK.Instance.Pay(strData, (retInfo) =>
					                      {
						if (retInfo == 0)
						{
							GameClient.Instance.payBackRefreshUserInfo();

						}
						else
						{
							UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
							{
								Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
								msg.Init("pay_failed", "dialog_sclose");
								msg.SetCallback(null);
							});
						}
					});
				}));
			});
			
			GameClient.Instance.payBackRefreshUserInfo();

		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Kudong))
		{
			// Same bill request as above; the JSON carries the server ID and
			// UserPassportData.UserName as nickName instead of product details.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				DebugLog.Log(ret.Data.ToJson());
				
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
				string info = string.Empty;
				JsonData data = new JsonData();
				data["orderId"] = billno;
				data["productPrice"] = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
				data["serverId"] = UserPassportData.GameServerID;
				data["nickName"] = UserPassportData.UserName;
				info = data.ToJson();
				KudongSDK.Instance.Pay(info, (retInfo) =>
				                       {
					if (retInfo == 0)
					{
						GameClient.Instance.payBackRefreshUserInfo();

					}
					else
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_failed", "dialog_sclose");
							msg.SetCallback(null);
						});
					}
				});
			});
			
			GameClient.Instance.payBackRefreshUserInfo();

		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Huawei))
		{
			// Same bill request; the price is reformatted below before it goes to Pay.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				DebugLog.Log(ret.Data.ToJson());
				
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
				string info = string.Empty;
				JsonData data = new JsonData();
				data["orderId"] = billno;
				data["productPrice"] = Convert.ToDouble(m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice).ToString("0.00");
				data["productName"] = m_ExUIMenuGroups.GetSelectGoods().productName;
				info = data.ToJson();
				HuaweiSDK.Instance.Pay(info, (retInfo) =>
				                       {
					if (retInfo == 0)
					{
						GameClient.Instance.payBackRefreshUserInfo();

					}
					else
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_failed", "dialog_sclose");
							msg.SetCallback(null);
						});
					}
				});
			});
			
			GameClient.Instance.payBackRefreshUserInfo();

		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Baidu))
		{
			// Only the bill number and price reach this SDK. A non-zero result shows nothing.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				// This branch and the ones after it skip the debug log of ret.Data and go straight
				// to the Success check.
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
				string info = string.Empty;
				JsonData data = new JsonData();
				data["orderId"] = billno;
				data["productPrice"] = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
				info = data.ToJson();
				BaiduSDK.Instance.Pay(info, (retInfo) =>
				                       {
					if (retInfo == 0)
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_success", "dialog_sclose");
							msg.SetCallback(null);
						});
						
						GameClient.Instance.payBackRefreshUserInfo();

					}
				});
			});
			
			GameClient.Instance.payBackRefreshUserInfo();

		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.YXGame))
		{
			// Same bill request; the JSON adds YXGameSDK.loginUserName as username and the
			// player's nickname as playname.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
				string info = string.Empty;
				JsonData data = new JsonData();
				data["orderId"] = billno;
				data["productPrice"] = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
				// The login name is read from a static on YXGameSDK, so it holds whatever that SDK
				// stored at login.
				data["username"] = YXGameSDK.loginUserName;
				data["playname"] = UserData.Instance.Info.NickName;
				info = data.ToJson();
				YXGameSDK.Instance.Pay(info, (retInfo) =>
				                       {
					if (retInfo == 0)
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_success", "dialog_sclose");
							msg.SetCallback(null);
						});
						
						GameClient.Instance.payBackRefreshUserInfo();

					}
				});
			});
			
			GameClient.Instance.payBackRefreshUserInfo();

		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.LenovoNew))
		{
			// Same bill request as the branches above; the JSON uses this SDK's
			// exorderno/waresid/price keys.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
				string info = string.Empty;
				JsonData data = new JsonData();
				data["notifyurl"] = string.Empty;
				// waresid is the productIap saved from the SDK product list in OnLoad, and
				// exorderno carries the server bill number.
				data["waresid"] = m_ExUIMenuGroups.GetSelectGoods().productIap;
				data["exorderno"] = billno;
				data["price"] = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
				data["notifyurl"] = m_ExUIMenuGroups.GetSelectGoods().productName;
				info = data.ToJson();
				LenovoNewSDK.Instance.Pay(info, (retInfo) =>
				                          {
					if (retInfo == 0)
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_success", "dialog_sclose");
							msg.SetCallback(null);
						});
						
						GameClient.Instance.payBackRefreshUserInfo();

					}
				});
			});
			
			GameClient.Instance.payBackRefreshUserInfo();
		}else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Youku))
		{
			// Same bill request; the JSON holds the order, the price and the game server ID.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
				string info = string.Empty;
				JsonData data = new JsonData();
				string title = UserPassportData.ServerName;
				DebugLog.Log("serverName:" + title);
				DebugLog.Log("serverId:" + UserPassportData.GameServerID);
				data["orderId"] = billno;//订单号
				data["productPrice"] = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;; //支付价格 ，单位：元
				data["serverId"] = UserPassportData.GameServerID; //服务器ID
				info = data.ToJson();
				YoukuSDK.Instance.Pay(info, (retInfo) =>
				                      {
					if (retInfo == 0)
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_success", "dialog_sclose");
							msg.SetCallback(null);
						});
						
						GameClient.Instance.payBackRefreshUserInfo();
						
					}
				});
			});
			
			GameClient.Instance.payBackRefreshUserInfo();
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Rodcell))
		{
			// Same bill request; this SDK gets the product code and the current menu instead of a
			// price.
			WWWForm form = new WWWForm();
			form.AddField("plat", UserPassportData.Plat);
			form.AddField("uin", UserPassportData.Uin);
			form.AddField("amount", m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice);
			form.AddField("cash", m_ExUIMenuGroups.GetSelectGoods().productPoint);
			form.AddField("server", GameClient.Instance.m_strHost);
			
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "mpassport.php?do=CommPlatBillno", form, (ret) =>
			                               {
				if (!ret.Success)
					return;
				string billno = ret.Data["billno"].ToString();
				string info = string.Empty;
				JsonData data = new JsonData();
				string title = UserPassportData.ServerName;
				DebugLog.Log("serverName:" + title);
				DebugLog.Log("serverId:" + UserPassportData.GameServerID);
				data["orderId"] = billno;//订单号
				// product is the waresid value saved as productIap. type is the index of the
				// current menu, an int, so it reflects which of the three pay menus was selected.
				data["product"] = m_ExUIMenuGroups.GetSelectGoods().productIap;
				data["type"] = m_ExUIMenuGroups.SelectMenu;
				info = data.ToJson();
				Rodcell.Instance.Pay(info, (retInfo) =>
				                      {
					if (retInfo == 0)
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
						{
							Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
							msg.Init("pay_success", "dialog_sclose");
							msg.SetCallback(null);
						});
						
						GameClient.Instance.payBackRefreshUserInfo();
						
					}
				});
			});
			
			GameClient.Instance.payBackRefreshUserInfo();
		}
        else if (GameClient.Instance.isSpp)
		{
			// The host and the server name are escaped with Uri.EscapeDataString before going into
			// the query, while userId, userName and priceId are inserted as they are.
			string cpCallbackUrl = GameClient.Instance.m_strHost;
			cpCallbackUrl = System.Uri.EscapeDataString(cpCallbackUrl);
			
			string userId = UserData.Instance.Info.UID;
			string userName = UserData.Instance.Info.UserName;
			string priceId = m_ExUIMenuGroups.GetSelectGoods().productId;
			string serverName = System.Uri.EscapeDataString(UserPassportData.ServerName);

            // Card goods open the m_yiBaoUI panel instead of paying. GetYiBaoChannelInfo fills the
            // popup and sets both patterns, and the title key is the prefix plus the channel code,
            // for example "yibaoPay_SZX".
            if (m_ExUIMenuGroups.IsYiBaoPay())
			{
				DebugLog.Log("is yibao zhifu");
				m_pobjPopupList.items = GetYiBaoChannelInfo(m_ExUIMenuGroups.GetSelectGoods().productName);
				m_labelTitle.stringID = "yibaoPay_" + m_ExUIMenuGroups.GetSelectGoods().productName;
				m_yiBaoUI.gameObject.SetActive(true);
			}else{
				// extra joins the user ID, escaped server name and price ID with underscores and
				// ends in _0. For example, user 42, server S1 and price P6 give
				// ttrz_iphone__42_S1_P6_0.
				string weburl = GameClient.Instance.m_strAliDoPayUrl + "?custom=" + cpCallbackUrl
				+"&lng=chs&n_supports=100&product_id=HY-IPHONE-CHS-YY&sdk_version=1" 
				+ "&user_id=" + userId
				+ "&user_name=" + userName
					+ "&price_id=" + priceId
					+ "&extra=ttrz_iphone__" + userId + "_" + serverName
					+ "_" + priceId + "_0";
			    DebugLog.Log(weburl);
			    // The page opens in a web view with this window's gameObject passed along as the
			    // second argument.
			    RenbemexSDK.OpenWebView(weburl, gameObject);
			}
        }
        else
        {
		    DebugLog.Log("webPay : " + m_ExUIMenuGroups.GetMenuPayID(m_ExUIMenuGroups.SelectMenu) + "   " + m_ExUIMenuGroups.GetSelectGoods());
			// Only a product ID containing "cashpackage", while CardResidueDay is above 0, shows
			// monthCardDaysFull. The remaining days fill the format slot, so 12 days gives the
			// argument "12".
			if (!string.IsNullOrEmpty(m_ExUIMenuGroups.GetSelectGoods().productId)
				&& m_ExUIMenuGroups.GetSelectGoods().productId.IndexOf("cashpackage") != -1
				&& UserData.Instance.Info.CardResidueDay > 0)
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
				{
					Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
					msg.Init("monthCardDaysFull", string.Empty);
					string[] dayFormat = new string[1];
					dayFormat[0] = UserData.Instance.Info.CardResidueDay.ToString();
					msg.setFormatInfo(dayFormat);
				});
			}
        }
	}
	
	/// <summary>
	/// Sends one status request. OnCheckYEEPAYStatus handles the reply and may schedule this method
	/// again.
	/// </summary>
	private void CheckYEEPAYStatus()
	{
		HttpClient.Instance.RequestUrl("http://pay.rechargehost.example/channels/yeepay/pay_result.php?t=code",OnCheckYEEPAYStatus);
	}
	
	/// <summary>
	/// Requests GetPayInfo with MonthCard=1 and turns PayInfos[0].Products into goods with currency
	/// "91". OnLoadOK runs before the Success check, so a failed request still ends loading and
	/// adds nothing.
	/// </summary>
	private void Show91Products()
	{
		HttpClient.Instance.Request("deposit.php?do=GetPayInfo&MonthCard=1",null,(ret)=>{
			UISystem.Instance.OnLoadOK(this.gameObject);
			if(!ret.Success)
				return;
			// Only the first PayInfos entry is read; products in any later entry are not shown.
			JsonData products = ret.Body["PayInfos"][0]["Products"];
			for(int i = 0; i < products.Count; i++)
			{
				GoodsData goods = new GoodsData();
				goods.payID = "1000";
				goods.productDefaultPrice = products[i]["Memory"].ToString();
				goods.productPoint = products[i]["Cash"].ToString();
				goods.productId = products[i]["ProductId"].ToString();
				goods.productDefaultCurrency = "91";
				goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + products[i]["Cash"].ToString();
				
				if(products[i].Contains("ptype"))
				{
					goods.isMonthCard = int.Parse(products[i]["ptype"].ToString());
					goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
				}
				else
				{
					goods.isMonthCard = 0;
				}
				
				m_ExUIMenuGroups.AddGoods(goods);
			}
			m_ExUIMenuGroups.ShowNowPageGoods();
		});
	}
	
    /// <summary>
    /// Same request without MonthCard=1. Names come from each product's Description, and no ptype
    /// check is made, so isMonthCard is never set here.
    /// </summary>
    private void ShowQQProducts()
    {
		HttpClient.Instance.Request("deposit.php?do=GetPayInfo",null,(ret)=>{
			UISystem.Instance.OnLoadOK(this.gameObject);
			if(!ret.Success)
				return;
			JsonData products = ret.Body["PayInfos"][0]["Products"];
			for(int i = 0; i < products.Count; i++)
			{
				GoodsData goods = new GoodsData();
				goods.payID = "1000";
				goods.productDefaultPrice = products[i]["Memory"].ToString();
				goods.productPoint = products[i]["Cash"].ToString();
				goods.productId = products[i]["ProductId"].ToString();
				goods.productDefaultCurrency = "CNY";
				goods.productName = products[i]["Description"].ToString();
				m_ExUIMenuGroups.AddGoods(goods);
			}
			m_ExUIMenuGroups.ShowNowPageGoods();
		});
    }

	/// <summary>
	/// Matches Show91Products except that the currency is "CNY".
	/// </summary>
	private void ShowUCProducts()
	{
		HttpClient.Instance.Request("deposit.php?do=GetPayInfo&MonthCard=1",null,(ret)=>{
			UISystem.Instance.OnLoadOK(this.gameObject);
			if(!ret.Success)
				return;
			JsonData products = ret.Body["PayInfos"][0]["Products"];
			for(int i = 0; i < products.Count; i++)
			{
				GoodsData goods = new GoodsData();
				goods.payID = "1000";
				goods.productDefaultPrice = products[i]["Memory"].ToString();
				goods.productPoint = products[i]["Cash"].ToString();
				goods.productId = products[i]["ProductId"].ToString();
				goods.productDefaultCurrency = "CNY";
				goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + products[i]["Cash"].ToString();
				
				if(products[i].Contains("ptype"))
				{
					goods.isMonthCard = int.Parse(products[i]["ptype"].ToString());
					goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
				}
				else
				{
					goods.isMonthCard = 0;
				}
				
				m_ExUIMenuGroups.AddGoods(goods);
			}
			m_ExUIMenuGroups.ShowNowPageGoods();
		});
	}

	/// <summary>
	/// Uses RequestUrl with the full master address plus GameClient.hycltver and Param appended,
	/// instead of Request with a relative path. The reply is logged before parsing.
	/// </summary>
	private void ShowAsProducts()
	{
		// A null form is passed, so the request carries no posted fields; everything is in the
		// query.
		HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "deposit.php?do=GetPayInfo&MonthCard=1" + GameClient.Instance.hycltver + GameClient.Instance.Param,null,(ret)=>{
			UISystem.Instance.OnLoadOK(this.gameObject);
			if(!ret.Success)
				return;
			DebugLog.Log(ret.ToJson());
			JsonData products = ret.Body["PayInfos"][0]["Products"];
			for(int i = 0; i < products.Count; i++)
			{
				GoodsData goods = new GoodsData();
				goods.payID = "1000";
				goods.productDefaultPrice = products[i]["Memory"].ToString();
				goods.productPoint = products[i]["Cash"].ToString();
				goods.productId = products[i]["ProductId"].ToString();
				goods.productDefaultCurrency = "CNY";
				goods.productName =  Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + products[i]["Cash"].ToString();
				
				if(products[i].Contains("ptype"))
				{
					goods.isMonthCard = int.Parse(products[i]["ptype"].ToString());
					goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
				}
				else
				{
					goods.isMonthCard = 0;
				}
				
				m_ExUIMenuGroups.AddGoods(goods);
			}
			m_ExUIMenuGroups.ShowNowPageGoods();
		});
	}
    
    /// <summary>
    /// Reads a product list in a different layout: code, msg and obj.plist, where each entry has
    /// price, gem, iap, id, unit and an optional monthcard.
    /// </summary>
    private void ShowHmProducts()
    {
        var url = "http://pay.rechargehost.example/channels/hmpay/list.php" + "?product_id=HY-IPHONE-CHS-HAIMA";

        HttpClient.Instance.RequestUrl(url, delegate(UnityEngine.WWW www)
        {
			DebugLog.Log("InitPayList isDone:" + www.isDone + " progress:" + www.progress);
			// The error, isDone and progress are all checked, so a partly downloaded body is never
			// parsed.
			if (!string.IsNullOrEmpty(www.error) || !www.isDone || www.progress < 1f)
			{
				DebugLog.Log(www.error);
				return;
			}
			
			JsonData jsonData = LitJson.JsonMapper.ToObject(www.text);
			if (jsonData == null)
			{
				DebugLog.Log("InitWPPayList failed! text:" + www.text);
				return;
			}
			
			if (!jsonData["code"].Equals("0"))
			{
				DebugLog.Log("InitWPPayList failed! code:" + jsonData["code"].ToString() + 
				                 " msg:" + jsonData["msg"].ToString());
				return;
			}
			
            // OnLoadOK is reached only after code equals "0", later than in the GetPayInfo
            // loaders, which call it first.
            UISystem.Instance.OnLoadOK(this.gameObject);

            JsonData jd_goods_list = jsonData["obj"]["plist"];
			
			for (int i = 0; i < jd_goods_list.Count; ++i)
			{
				// price and gem may arrive as decimals. float.Parse and then the int cast truncate
				// toward zero, so "6.00" and "6.99" both give 6.
				int dda = (int)float.Parse(jd_goods_list[i]["price"].ToString());
				int ddb = (int)float.Parse(jd_goods_list[i]["gem"].ToString());
				
				GoodsData goods = new GoodsData();
				goods.payID = "1000";
				goods.productIap = jd_goods_list[i]["iap"].ToString();
				goods.productDefaultPrice = dda.ToString();
				goods.productPoint = ddb.ToString();
				goods.productId = jd_goods_list[i]["id"].ToString();
				goods.productDefaultCurrency = jd_goods_list[i]["unit"].ToString();
				goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + ddb.ToString();
				
				// A month card needs the monthcard key to be present and non-null. Unlike ptype,
				// it leaves the Award_2 name in place.
				if (jd_goods_list[i].Contains("monthcard") && jd_goods_list[i]["monthcard"] != null)
				{
					goods.isMonthCard = int.Parse(jd_goods_list[i]["monthcard"].ToString());
				}
				else
				{
					goods.isMonthCard = 0;
				}
				
				this.m_ExUIMenuGroups.AddGoods(goods);
			}

			this.m_ExUIMenuGroups.ShowNowPageGoods();
        });
    }

	/// <summary>
	/// Same master-server request and mapping as ShowAsProducts; only the log wording differs.
	/// </summary>
	private void ShowXyProducts()
	{
		HttpClient.Instance.RequestUrl(GameClient.Instance.m_strMasterLoginURL + "deposit.php?do=GetPayInfo&MonthCard=1" + GameClient.Instance.hycltver + GameClient.Instance.Param,null,(ret)=>{
			UISystem.Instance.OnLoadOK(this.gameObject);
			if(!ret.Success)
				return;
			DebugLog.Log(ret.ToJson());
			JsonData products = ret.Body["PayInfos"][0]["Products"];
			for(int i = 0; i < products.Count; i++)
			{
				GoodsData goods = new GoodsData();
				goods.payID = "1000";
				goods.productDefaultPrice = products[i]["Memory"].ToString();
				goods.productPoint = products[i]["Cash"].ToString();
				goods.productId = products[i]["ProductId"].ToString();
				goods.productDefaultCurrency = "CNY";
				goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + products[i]["Cash"].ToString();
				
				if(products[i].Contains("ptype"))
				{
					goods.isMonthCard = int.Parse(products[i]["ptype"].ToString());
					goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
				}
				else
				{
					goods.isMonthCard = 0;
				}
				
				m_ExUIMenuGroups.AddGoods(goods);
			}
			m_ExUIMenuGroups.ShowNowPageGoods();
		});
	}
	
	/// <summary>
	/// Shared by the KY and PP branches of OnLoad; it logs the reply before mapping it.
	/// </summary>
	private void ShowKYProducts()
	{
		HttpClient.Instance.Request("deposit.php?do=GetPayInfo&MonthCard=1",null,(ret)=>{
			UISystem.Instance.OnLoadOK(this.gameObject);
			if(!ret.Success)
				return;
			DebugLog.Log(ret.ToJson());

			JsonData products = ret.Body["PayInfos"][0]["Products"];
			for(int i = 0; i < products.Count; i++)
			{
				GoodsData goods = new GoodsData();
				goods.payID = "1000";
				goods.productDefaultPrice = products[i]["Memory"].ToString();
				goods.productPoint = products[i]["Cash"].ToString();
				goods.productId = products[i]["ProductId"].ToString();
				goods.productDefaultCurrency = "CNY";
				goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + products[i]["Cash"].ToString();
				
				if(products[i].Contains("ptype"))
				{
					goods.isMonthCard = int.Parse(products[i]["ptype"].ToString());
					goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
				}
				else
				{
					goods.isMonthCard = 0;
				}
				
				m_ExUIMenuGroups.AddGoods(goods);
			}
			m_ExUIMenuGroups.ShowNowPageGoods();
		});
	}
	
	/// <summary>
	/// Builds the two web pay menus. returnCode 1 activates pay ID "2" and then pay ID "1"; any
	/// other code activates none. After Reposition, a selected menu's goods load through
	/// GetPayChannelProduct, and with SelectMenu at -1 loading ends at once.
	/// </summary>
	private void OnGetPayChannel(int returnCode)
	{
		// channel_count is reset here before the menus are rebuilt.
		channel_count = 0;

		if (returnCode == 1)
		{
			m_ExUIMenuGroups.ActivateMenu("ALIPAY_WEB","2");
			m_dicPayChannel.Add("2", 0);

			m_ExUIMenuGroups.ActivateMenu("YEEPAY","1");
			m_dicPayChannel.Add("1",1);
		}
		
		// Reposition runs after the menus are activated, so the layout includes both; the
		// selection is read only afterwards.
		m_ExUIMenuGroups.Reposition();
		if (m_ExUIMenuGroups.SelectMenu != -1)
		{
			string payID = m_ExUIMenuGroups.GetMenuPayID (m_ExUIMenuGroups.SelectMenu);
			GetPayChannelProduct (payID);
		} else {
			UISystem.Instance.OnLoadOK(gameObject);
		}
	}
	
	/// <summary>
	/// Switches the selected menu without loading goods. Repeating the current index does nothing;
	/// otherwise the menu buttons refresh and ClearUI is broadcast with the index.
	/// </summary>
	private void OnClickALIMenu(int index) 
	{
		if(m_ExUIMenuGroups.SelectMenu == index)
			return;
		m_ExUIMenuGroups.SelectMenu = index;
		m_ExUIMenuGroups.RefreshMenuBtns(index);
		// BroadcastMessage reaches this object and all its children. DontRequireReceiver keeps
		// Unity from logging an error when none of them has ClearUI.
		BroadcastMessage("ClearUI",index,SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Appends goods for one pay ID; it never clears, so callers clear the menu first. When the
	/// first platform check matches, the SDK supplies goods for any pay ID. Otherwise "1" builds
	/// card entries, "2" downloads the web list, and other IDs add nothing.
	/// </summary>
	private void GetPayChannelProduct(string payID) 
	{
		DebugLog.Log("payID !!!!!!!!!!!! :  " + payID);
		// The same SDK call as in OnLoad, but with the given pay ID, so each of the three menus
		// shows its own list.
		if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Rodcell))
		{
			Rodcell.Instance.GetPaymentProducts(payID, new CallbackJsonData((info) =>
			                                                    {
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (info != null)
				{
					for (int i = 0; i < info.Count; i++)
					{
						GoodsData goods = new GoodsData();
						goods.payID = payID;
						goods.productDefaultPrice = info[i]["Memory"].ToString();
						goods.productPoint = info[i]["Cash"].ToString();
						goods.productId = info[i]["ProductId"].ToString(); //商品ID
						goods.productIap = info[i]["waresid"].ToString();
 						goods.productDefaultCurrency = "THB";
						goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + info[i]["Cash"].ToString();
						
						if (info[i].Contains("ptype"))
						{
							goods.isMonthCard = int.Parse(info[i]["ptype"].ToString());
							goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("yueka");
						}
						else
						{
							goods.isMonthCard = 0;
						}
						m_ExUIMenuGroups.AddGoods(goods);
					}
					m_ExUIMenuGroups.ShowNowPageGoods();
				}
			}));
		}
		else if(payID == "1")
		{
			// One entry is made per name in ExUIMenuGroups.m_yiBaoPayName, with price, point and
			// ID left empty. The name is the channel code that OnBuy passes to GetYiBaoChannelInfo
			// and that OnYiBaoPayOk sends as frp_id.
			for(int i = 0; i < ExUIMenuGroups.m_yiBaoPayName.Length; i++) {
				GoodsData goods = new GoodsData();
				goods.payID = payID;
				goods.productDefaultPrice = string.Empty;
				goods.productPoint = string.Empty;
				goods.productId = string.Empty;
				goods.productDefaultCurrency = string.Empty;
				goods.productName = ExUIMenuGroups.m_yiBaoPayName[i];
				goods.isMonthCard = 0;
				m_ExUIMenuGroups.AddGoods(goods);
			}
			m_ExUIMenuGroups.ShowNowPageGoods();
			UISystem.Instance.OnLoadOK(this.gameObject);
		}
		else if(payID == "2") // alipay
		{
			HttpClient.Instance.RequestUrl(GameClient.Instance.m_strALIPayListUrl,new HttpClient.OnGet(delegate(UnityEngine.WWW www) {
				// OnLoadOK is called first, so loading ends even when the download fails or the
				// code check rejects the list.
				UISystem.Instance.OnLoadOK(this.gameObject);
				if (!string.IsNullOrEmpty(www.error))
				{
					DebugLog.Log(www.error);
					return;
				}
				
				JsonData jsonData = JsonMapper.ToObject(www.text);
				if (jsonData == null)
				{
					DebugLog.Log("InitWPPayList failed! text:" + www.text);
					return;
				}
				if (!jsonData["code"].Equals("0"))
				{
					DebugLog.Log("InitWPPayList failed! code:" + jsonData["code"].ToString() + 
					                 " msg:" + jsonData["msg"].ToString());
					return;
				}
				
				JsonData jd_goods_list = jsonData["obj"]["plist"];
				for (int i = 0; i < jd_goods_list.Count; ++i)
				{
					int dda = (int)float.Parse(jd_goods_list[i]["price"].ToString());
					int ddb = (int)float.Parse(jd_goods_list[i]["gem"].ToString());
					
					GoodsData goods = new GoodsData();
					goods.payID = payID;
					goods.productDefaultPrice = dda.ToString();
					goods.productPoint = ddb.ToString();
					goods.productId = jd_goods_list[i]["id"].ToString();
					goods.productDefaultCurrency = jd_goods_list[i]["unit"].ToString();
					goods.productName = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Award_2") + " x" + ddb.ToString();
					
					if (jd_goods_list[i].Contains("monthcard") && jd_goods_list[i]["monthcard"] != null)
					{
						goods.isMonthCard = int.Parse(jd_goods_list[i]["monthcard"].ToString());
					}
					else
					{
						goods.isMonthCard = 0;
					}
					
					this.m_ExUIMenuGroups.AddGoods(goods);
				}

				this.m_ExUIMenuGroups.ShowNowPageGoods();
			}));
		}
	}
	
	/// <summary>
	/// Loads the goods for the menu at index. Clicking the already selected menu does nothing, and
	/// an empty pay ID leaves everything unchanged. ClearMenu runs before GetPayChannelProduct
	/// because that method only appends.
	/// </summary>
	private void OnClickMenu(int index) 
	{
		if(m_ExUIMenuGroups.SelectMenu == index)
			return;
		string payID = m_ExUIMenuGroups.GetMenuPayID (index);
		// When ShowMSWarning is on and the pay ID is "1", the MSStatement prefab is loaded and the
		// switch waits for its callback; until then SelectMenu keeps the old index.
		if(Singleton<OnlineConfig>.Instance.ShowMSWarning&&payID == "1")
		{	
			ResourceSystem.Load("GUI/Store/MSStatement", (UnityEngine.Object prefab) =>
			                    {
				GameObject mss = (GameObject)Instantiate(prefab);
				mss.transform.parent=transform;
				mss.transform.localScale = Vector3.one;
				mss.transform.localPosition = new Vector3(0,0,-40);
				MSStatement mssComponent = mss.GetComponent<MSStatement>();
				// The switch runs only if the statement invokes this callback, so closing it some
				// other way leaves the previous menu in place.
				mssComponent.setCallback(new Callback(()=>{
					if (!string.IsNullOrEmpty(payID))
					{
						m_ExUIMenuGroups.SelectMenu = index;
						UISystem.Instance.ShowLoading(this.gameObject);
						// ShowLoading precedes the clear and fetch, and GetPayChannelProduct's
						// handlers call OnLoadOK when goods arrive.
						m_ExUIMenuGroups.ClearMenu(payID);
						GetPayChannelProduct(payID);
					}
				}));
			});
		}else{
			if (!string.IsNullOrEmpty(payID))
			{
				m_ExUIMenuGroups.SelectMenu = index;
				UISystem.Instance.ShowLoading(this.gameObject);
				m_ExUIMenuGroups.ClearMenu(payID);
				GetPayChannelProduct(payID);
			}
		}
	}
	
	/// <summary>
	/// Reads Cash from UserData rather than from the ret argument, so the label shows whatever
	/// UserData holds when this runs.
	/// </summary>
	void OnGetUserInfo (Response ret)
	{
		m_CashNum.text = UserData.Instance.Info.Cash.ToString();
	}

	/// <summary>
	/// Requests welfare data and then leaves through Backward; OnBackkeyPress below makes the same
	/// request without navigating.
	/// </summary>
	private void OnReturn()
	{
		UserData.Instance.RequestWelfare();
		UISystem.Instance.Backward(gameObject);
	}
	void OnBackkeyPress()
	{
		UserData.Instance.RequestWelfare();
	}

    //易宝支付
	private void OnYiBaoPayOk()
	{
		// Checks the card number and password against the patterns from GetYiBaoChannelInfo, for
		// example 17 and 18 digits for SZX; either mismatch shows yibao_7 and stops. Otherwise it
		// sends the card request and then clears and hides the panel at once, without waiting for
		// the reply.
		string acc = m_InputAcc.text;
		string pwd = m_InputPwd.text;
		// || short-circuits, so the password is not checked once the number has already failed;
		// both failures give the same message.
		if (!checkRechargeInfo(acc, m_strAccRegex) || !checkRechargeInfo(pwd, m_strPwdRegex))
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
			                                   {
				Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
				msg.Init("yibao_7", "dialog_sclose");
				});
			return;
		}
		GoodsData goods = m_ExUIMenuGroups.GetSelectGoods();
		UISystem.Instance.ShowLoading(gameObject);
		string productId = string.Empty;
		productId = "HY-IPHONE-CHS-YY";
		
		string url = "http://pay.rechargehost.example/channels/yeepay/pay_request.php" +
			"?lng=" + Singleton<LanguageSystem>.Instance.CurrentLanguage +
				"&product_id=" + productId +
				"&user_id=" + UserData.Instance.Info.UID +
				"&user_name=" + UserData.Instance.Info.UserName +
				"&frp_id=" + goods.productName +
				"&custom=" + UserPassportData.GameServerIP +
				"&cardAmt=" + Convert.ToDouble(m_strYiBaoPrice).ToString("0.00") +
				"&serial=" + acc +
				"&password=" + pwd;
		HttpClient.Instance.RequestUrl(url,OnGetYEEPAYStatus);
		
		// The inputs are cleared only after the URL string has been built, so the request still
		// carries the typed values.
		m_InputAcc.text = string.Empty;
		m_InputPwd.text = string.Empty;
		m_yiBaoUI.gameObject.SetActive(false);
		
	}
	/// <summary>
	/// Handles the bill reply for the card-free SDK path that OnBuy starts with a request URL.
	/// </summary>
	private void OnGetHAIMAPAYStatus(UnityEngine.WWW www)
	{
		if (!string.IsNullOrEmpty(www.error) || !www.isDone || www.progress < 1f)
		{
			DebugLog.Log(www.error);
			return;
		}
		
		JsonData jsonData = HttpClient.Instance.Process(www);
		
		// Status "1" with a msg other than "0" means msg holds the bill number; any other
		// combination ends loading and shows pay_failed.
		if (jsonData["status"].ToString().Equals("1")
		    && !jsonData["msg"].ToString().Equals("0"))
		{
			// Turning off the parent's BoxCollider stops the buy button from taking further clicks
			// once a bill has been issued.
			m_objBuyBtn.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = false;
			UnityEngine.Debug.Log("haima Billno back:" + jsonData.ToJson());
			
			string billno = jsonData["msg"].ToString();
			string price = m_ExUIMenuGroups.GetSelectGoods().productDefaultPrice;
			int ipa = int.Parse(m_ExUIMenuGroups.GetSelectGoods().productIap);
 
			DebugLog.Log("ipa:" + ipa);

			HaimaSdk.Instance.exchangeGoods(price, ipa, billno);
		}
		else
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
			                                   {
				Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
				msg.Init("pay_failed", "dialog_sclose");
			});
			return;
		}
	}

	/// <summary>
	/// Handles the card submit reply. msg "success" with t not "0" schedules the first status
	/// check; anything else ends loading and shows pay_failed.
	/// </summary>
	private void OnGetYEEPAYStatus(UnityEngine.WWW www)
	{
		if (!string.IsNullOrEmpty(www.error) || !www.isDone || www.progress < 1f)
		{
			DebugLog.Log(www.error);
			return;
		}
		
		JsonData jsonData = HttpClient.Instance.Process(www);
		
		if (jsonData["msg"].ToString().Equals("success")
		    && !jsonData["t"].ToString().Equals("0"))
		{
			// The check runs through NextTick with a 3f delay, and loading stays up until
			// OnCheckYEEPAYStatus reaches a final outcome.
			GameClient.Instance.NextTick(new Callback(()=>{
				CheckYEEPAYStatus();
			}),3f);
		}
		else
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
			                                   {
				Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
				msg.Init("pay_failed", "dialog_sclose");
			});
			return;
		}
	}
	
	
	/// <summary>
	/// Counts pending status replies in the current poll. Every final outcome resets it to 0 so the
	/// next card payment starts fresh.
	/// </summary>
	int checkCount = 0;

	/// <summary>
	/// Handles one status reply. "1" is a success, "2", "0" or "10" are failures, and any other
	/// status is pending. Pending checks with counts 0 to 3 each increment and reschedule after 3f,
	/// and the fifth pending reply shows yibaoRechargeFailed.
	/// </summary>
	private void OnCheckYEEPAYStatus(UnityEngine.WWW www)
	{
		if (!string.IsNullOrEmpty(www.error) || !www.isDone || www.progress < 1f)
		{
            DebugLog.Log(www.error);
            return;
		}
		JsonData jsonData = HttpClient.Instance.Process(www);
		string status = jsonData["status"].ToString();
		
		// Success ends loading and resets the counter before the message, so no further check is
		// scheduled.
		if (status.Equals("1"))
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			this.checkCount = 0;
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
			                                   {
				Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
				msg.Init("pay_success", "dialog_sclose");
				});
		}
		else if (status.Equals("2") || status.Equals("0") || status.Equals("10"))
		{
			// These three status values are treated as final failures without retrying.
			UISystem.Instance.OnLoadOK(this.gameObject);
			this.checkCount = 0;
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
			                                   {
				Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
				msg.Init("pay_failed", "dialog_sclose");
				});
		}
		else
		{
			DebugLog.Log("reset check");
			// checkCount reaches 4 only after four retries, so at most five status checks follow
			// one card submit.
			if (this.checkCount == 4)
			{
				UISystem.Instance.OnLoadOK(this.gameObject);
				this.checkCount = 0;
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
				{
					Alpha_MsgBox msg = layer.GetComponent<Alpha_MsgBox>();
					msg.Init("yibaoRechargeFailed", "dialog_sclose");
				});
				return;
			}
			else
			{
				this.checkCount++;
				GameClient.Instance.NextTick(new Callback(() =>
				                                          {
					this.CheckYEEPAYStatus();
				}), 3f);
			}
		}
	}

	/// <summary>
	/// Clears both inputs before hiding, so the panel opens empty next time; m_strYiBaoPrice keeps
	/// its last value.
	/// </summary>
	private void OnYiBaoPayCancel()
	{
		m_InputAcc.text = string.Empty;
		m_InputPwd.text = string.Empty;
		m_yiBaoUI.gameObject.SetActive(false);
	}

	/// <summary>
	/// Copies the popup's current selection. OnYiBaoPayOk reads this field, so the selection has to
	/// be copied before a submit.
	/// </summary>
	private void GetYiBaoPrice()
	{
		m_strYiBaoPrice = m_pobjPopupList.selection;
	}

	/// <summary>
	/// The match covers the whole string only because every pattern from GetYiBaoChannelInfo is
	/// anchored with ^ and $. A null str or pattern makes Regex.IsMatch throw
	/// ArgumentNullException.
	/// </summary>
	private bool checkRechargeInfo(string str, string regex)
	{
		return Regex.IsMatch(str, regex);
	}
}
