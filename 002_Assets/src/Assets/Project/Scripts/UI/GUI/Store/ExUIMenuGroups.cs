/*
 * Runs the store's payment-channel menu and the goods grid beneath it. ActivateMenu switches on
 * the buttons that match a channel string and numbers them in activation order. AddGoods files
 * goods under their payID. ShowPageGoods rebuilds the grid for one menu index from those lists.
 * The selected menu and goods indexes are kept here for GetSelectGoods and IsYiBaoPay, and
 * m_YiBaoPayID is static, so all instances share it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExUIMenuGroups : MonoBehaviour
{
	public ExUIMenuBtn[] m_ExUIMenuBtn;
	public UIGrid m_GridMenuBtns;
	public UIGrid m_GridGoods;

	public static string m_YiBaoPayID = null;
	public const string m_YiBaoPayChannel = "YEEPAY";
	public static string[] m_yiBaoPayName = new string[] {"QQCARD", "TELECOM", "JIUYOU", "ZHENGTU", "JUNNET", "UNICOM", "SNDACARD", "SOHU", "TIANHONG", "TIANXIA", "WANMEI", "NETEASE", "SZX", "ZONGYOU"};


	/// <summary>
	/// Next menu index to hand out; this class only ever increments it, so repeated ActivateMenu
	/// calls keep numbering upward.
	/// </summary>
	private int m_n32MenuNum = 0;					// 菜单数量

	private int m_n32SelectMenu = -1;				// 选择了哪个支付渠道
	private int m_n32SelectGoods = -1;				// 选择了哪件商品

	private Dictionary<string, List<GoodsData>> m_DicGoods = new Dictionary<string,List<GoodsData>>();			// 存储goods

	void Awake()
	{
		ClearUI();
		for (int i = 0; i < m_ExUIMenuBtn.Length; ++i)
		{
			m_ExUIMenuBtn[i].gameObject.SetActive(false);
		}
		if (m_ExUIMenuBtn.Length > 0)
		{
			m_n32SelectMenu = -1;
			m_n32SelectGoods = -1;
		}
	}

	// 启用可用的支付按钮
	public void ActivateMenu(string channel, string payID)
	{
		for (int i = 0; i < m_ExUIMenuBtn.Length; ++i)
		{
			// IndexOf is a substring test, so one channel string can switch on several buttons;
			// "A,B" would activate both an A and a B button with consecutive indexes.
			int index = channel.IndexOf(m_ExUIMenuBtn[i].PayChannel);
			if (index != -1)
			{
				m_ExUIMenuBtn[i].gameObject.name = m_n32MenuNum.ToString() + channel;
				m_ExUIMenuBtn[i].gameObject.SetActive(true);	// 只有当前充值支持如此渠道才激活
				m_ExUIMenuBtn[i].Init(m_n32MenuNum, payID);
				if (m_n32SelectMenu == -1)
				{
					m_n32SelectMenu = m_n32MenuNum;
				}
				++m_n32MenuNum;
			}

			// 易宝特殊处理
			if (string.IsNullOrEmpty(m_YiBaoPayID))
			{
				// This check runs on every loop pass, but once set, the value is not overwritten
				// here: the first payID whose channel contains m_YiBaoPayChannel sticks.
				index  = channel.IndexOf(m_YiBaoPayChannel);
				if (index != -1)
				{
					m_YiBaoPayID = payID;
				}
			}
		}
	}

	public void Reposition()
	{
		m_GridMenuBtns.repositionNow = true;
	}

	// 添加商品
	public void AddGoods(GoodsData goods)
	{
		// Each list keeps insertion order, and ShowPageGoods treats list position as the goods
		// index.
		if (m_DicGoods.ContainsKey(goods.payID))
		{
			m_DicGoods[goods.payID].Add(goods);
		}
		else
		{
			List<GoodsData> gdList = new List<GoodsData>();
			gdList.Add(goods);
			m_DicGoods.Add(goods.payID, gdList);
		}
	}
	
	// 清除所有UI菜单，用于刷新
	void ClearUI()
	{
		// Resets the scroll panel only when rows exist, which requires the grid's parent to carry
		// a UIDraggablePanel.
		if (m_GridGoods.transform.childCount > 0)
		{
			// 重置了列表的位置
			UIDraggablePanel dragPanel = m_GridGoods.transform.parent.GetComponent<UIDraggablePanel>();
			dragPanel.ResetPosition();
		}

		// Destroy takes effect only at the end of the frame, so the children are also detached at
		// once; this brings childCount to zero and keeps stale rows out of the next grid
		// reposition.
		for (int i = 0; i < m_GridGoods.transform.childCount; ++i)
		{
			GameObject.Destroy(m_GridGoods.transform.GetChild(i).gameObject);	// 现有的
  		}
		m_GridGoods.transform.DetachChildren();
	}

	// 清除商品数据
	void ClearGoodsData()
	{
		m_DicGoods.Clear();
	}

	// 清除某个支付渠道的商城数据
	public void ClearMenu(string payID)
	{
		if (m_DicGoods.ContainsKey(payID))
		{
			m_DicGoods.Remove(payID);
		}
	}

	// 重新显示当前菜单页的UI
	public void ShowNowPageGoods()
	{
		ShowPageGoods(SelectMenu);
	}

	// 显示某个渠道下的充值对象(不同的渠道进入的商品都不同)
	private void ShowPageGoods(int index)
	{
		// This bound uses the array length, but a button's Index comes from activation order
		// rather than array position, so the loop below finds the button that carries this index.
		if (index < 0 || index >= m_ExUIMenuBtn.Length)
		{
			return;
		}

		ClearUI();
		m_n32SelectMenu = index;
		m_n32SelectGoods = -1;

		int payBtn = -1;
		for (int i = 0; i < m_ExUIMenuBtn.Length; ++i)
		{
			if (m_ExUIMenuBtn[i].Index == index)
			{
				payBtn = i;
				break;
			}
		}
		if (payBtn == -1)
		{
			return;
		}

		string payid = m_ExUIMenuBtn[payBtn].PayID;
		if (m_DicGoods.ContainsKey(payid))
		{
			List<GoodsData> gdList = m_DicGoods[payid];
			for (int i = 0; i < gdList.Count; ++i)
			{
				GoodsData gd = gdList[i];
				// The index is rewritten to the list position, and GetSelectGoods later reads
				// m_n32SelectGoods as a position in this same list.
				gd.index = i;
				GameObject obj = m_ExUIMenuBtn[payBtn].CreateElement(gd);
				obj.transform.parent = m_GridGoods.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				obj.name = gd.index.ToString() + "_Goods";
			}
			m_GridGoods.repositionNow = true;
		}

		RefreshMenuBtns(index);
	}

	// 刷新所有菜单按钮的显示
	public void RefreshMenuBtns(int index)
	{
		for (int i = 0; i < m_ExUIMenuBtn.Length; ++i)
		{
			m_ExUIMenuBtn[i].SetMenuSelect(index);
		}
	}


	// 构建易宝支付的特殊列表
	void yiBaoAddGoods(int n, int btnIndex, GoodsData data)
	{
		// Expands one goods entry into one element per m_yiBaoPayName entry, all sharing its price
		// and product data; with 14 names, n = 1 gives indexes 14 to 27.
		for (int i = 0; i < m_yiBaoPayName.Length; ++i)
		{
			GoodsData child = new GoodsData();
			child.index = i + n * m_yiBaoPayName.Length;
			child.productName = m_yiBaoPayName[i];
			child.payID = data.payID;
			child.productDefaultCurrency = data.productDefaultCurrency;
			child.productDefaultPrice = data.productDefaultPrice;
			child.productId = data.productId;
			child.productPoint = data.productPoint;
			GameObject obj = m_ExUIMenuBtn[btnIndex].CreateElement(child);
			obj.transform.parent = m_GridGoods.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.name = child.index.ToString() + "_Goods";
		}
	}

	// 选择了菜单（充值点Goods)
	void OnClickRechargeGoods(int index)
	{
		m_GridGoods.gameObject.BroadcastMessage("OnSelectRechargeGoods", index, SendMessageOptions.DontRequireReceiver);

		m_n32SelectGoods = index;

	}

	public int SelectMenu
	{
		set { m_n32SelectMenu = value; }
		get { return m_n32SelectMenu; }
	}

	// 获取某个索引下的渠道支付ID
	public string GetMenuPayID(int index)
	{
		// Searches by menu Index, not array slot, and returns null when no button carries that
		// index.
		int payBtn = -1;
		for (int i = 0; i < m_ExUIMenuBtn.Length; ++i)
		{
			if (m_ExUIMenuBtn[i].Index == index)
			{
				payBtn = i;
				break;
			}
		}
		if (payBtn == -1)
		{
			return null;
		}

		if (payBtn >= 0 && payBtn < m_ExUIMenuBtn.Length)
		{
			return m_ExUIMenuBtn[payBtn].PayID;
		}
		return null;
	}

	public string GetMenuPayChannel(int index)
	{
		int payBtn = -1;
		for (int i = 0; i < m_ExUIMenuBtn.Length; ++i)
		{
			if (m_ExUIMenuBtn[i].Index == index)
			{
				payBtn = i;
				break;
			}
		}
		if (payBtn == -1)
		{
			return null;
		}
		
		if (payBtn >= 0 && payBtn < m_ExUIMenuBtn.Length)
		{
			return m_ExUIMenuBtn[payBtn].PayChannel;
		}
		return null;
	}

	// 获取选择的物品
	public GoodsData GetSelectGoods()
	{
		// 获取所有支付列表，通过菜单列表(SelcetMenu)取得这个列表
		string payID = GetMenuPayID(m_n32SelectMenu);
		if (!string.IsNullOrEmpty(payID))
		{
			// -1 means nothing is chosen and yields null; otherwise the index must fall inside the
			// list for the selected menu's payID.
			if (m_n32SelectGoods >= 0 && m_n32SelectGoods < m_DicGoods[payID].Count)
			{
				GoodsData gd = m_DicGoods[payID][m_n32SelectGoods];
				return gd;
			}
		}
		return null;
	}

	// 返回某个选定的支付菜单是否为易宝方式
	public bool IsYiBaoPay()
	{
		// True only when the selected menu's payID equals the payID that ActivateMenu recorded for
		// m_YiBaoPayChannel.
		string payID = GetMenuPayID(m_n32SelectMenu);
		if (!string.IsNullOrEmpty(payID) && !string.IsNullOrEmpty(m_YiBaoPayID) && payID == m_YiBaoPayID)
		{
			return true;
		}
		return false;
	}
}
