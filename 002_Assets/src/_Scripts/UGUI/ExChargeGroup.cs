/*
 * Shows one recharge product entry in the store list and reports clicks on it. InitGoods fills the
 * price, name, icon and description labels from a GoodsData. It uses different layouts for YiBao
 * products, month cards and ordinary products. A click sends the product's index up the hierarchy.
 * A parent broadcasts OnSelectRechargeGoods back to each entry, and each entry then highlights or
 * greys its background through SetSelect.
 */
using UnityEngine;

public class RechargeGoods : MonoBehaviour
{
	public UISprite m_sprBackGroud;
	public UILabel m_labelNum;
	public UILabel m_labelPrice;
	public UISprite m_sprIcon;
	public UISprite m_sprIcon1;		//依宝支付图片
	public StringIDLabel m_labelName;
	public StringIDLabel m_labelDescribe;

	private GoodsData m_GoodsData;

	private bool m_bIsSelect;
	public void InitGoods(GoodsData parameter)
	{		
		m_GoodsData = parameter;

		// The "91" and "oppo" matches are case-sensitive and put the unit after the price. Any
		// other currency is upper-cased and put before the price, so "usd" with price 6 shows
		// "USD6".
		if (parameter.productDefaultCurrency.Equals("91"))
		{
			m_labelPrice.text =  parameter.productDefaultPrice + LanguageSystem.Instance.IDTable.GetUIString("91dou");
		}
		else if (parameter.productDefaultCurrency.Equals("oppo"))
		{
			m_labelPrice.text =  parameter.productDefaultPrice + LanguageSystem.Instance.IDTable.GetUIString("kebi");
		}
		else
		{
			m_labelPrice.text = parameter.productDefaultCurrency.ToUpper( ) + parameter.productDefaultPrice;
		}

		string strLabelText = string.Empty;
		// YiBao products hide the price and count labels. They take their icon and name from the
		// position of productName in m_yiBaoPayName.
		if (!parameter.payID.Equals(ExUIMenuGroups.m_YiBaoPayID))
		{
			strLabelText =  parameter.productName;
			m_sprIcon.gameObject.SetActive(true);
			m_sprIcon1.gameObject.SetActive(false);
		}
		else
		{
			m_labelPrice.gameObject.SetActive(false);
			m_labelNum.gameObject.SetActive(false);
			string strimgName = string.Empty;
			for (int i = 0; i < ExUIMenuGroups.m_yiBaoPayName.Length; i++)
			{
				// The loop does not stop at the first hit, so if a name repeats, the last matching
				// index decides the sprite and text.
				if (ExUIMenuGroups.m_yiBaoPayName[i].Equals(m_GoodsData.productName))
				{
					strimgName =  "yibaoGoods_" + i.ToString();
					strLabelText =   LanguageSystem.Instance.IDTable.GetUIString("yibaoPay_" + ExUIMenuGroups.m_yiBaoPayName[i]);
				}
			}

			// If no name matched, strLabelText stays empty, so the name label is blank and the
			// normal icon stays visible.
			if (!string.IsNullOrEmpty(strimgName))
			{
				m_sprIcon1.spriteName = strimgName;
				m_sprIcon.gameObject.SetActive(false);
				m_sprIcon1.gameObject.SetActive(true);
			}
			else
			{
				m_sprIcon.gameObject.SetActive(true);
				m_sprIcon1.gameObject.SetActive(false);
			}
		}



		m_labelName.text = strLabelText;

		// The month card counts whole days left until two days after CardExpire. If that moment is
		// 3 days 5 hours away, iDay is 3; once it has passed, iDay stays 0.
		if (parameter.isMonthCard == 1)
		{
			int iDay = 0;
			if (UserData.Instance.Info.CardExpire.AddDays(2) > System.DateTime.Now)
			{
				System.TimeSpan timespan = UserData.Instance.Info.CardExpire.AddDays(2) - System.DateTime.Now;
				iDay = timespan.Days;
			}
			m_sprIcon.spriteName = "icon_vip";
			m_labelNum.text = string.Empty;
			m_labelName.text = LanguageSystem.Instance.IDTable.GetUIString("yueka");
			m_labelDescribe.stringID = "monthCard_info$0";
			m_labelDescribe.Format(iDay.ToString());
		}
		else
		{
			// The currency match here is not case-sensitive. An unlisted code falls back to the
			// CNY text set just before.
			string strCurrency = LanguageSystem.Instance.IDTable.GetUIString("currency_CNY");
			switch(parameter.productDefaultCurrency.ToUpper())
			{
				case "CNY":
				strCurrency = LanguageSystem.Instance.IDTable.GetUIString("currency_CNY");
					break;
				case "USD":
					strCurrency = LanguageSystem.Instance.IDTable.GetUIString("currency_USD");
					break;
				case "JPY":
					strCurrency = LanguageSystem.Instance.IDTable.GetUIString("currency_JPY");
					break;
				case "EUR":
					strCurrency = LanguageSystem.Instance.IDTable.GetUIString("currency_EUR");
					break;
				case "91":
					strCurrency = LanguageSystem.Instance.IDTable.GetUIString("91dou");
					break;
				case "OPPO":
					strCurrency = LanguageSystem.Instance.IDTable.GetUIString("kebi");
					break;
			}
			m_labelDescribe.stringID = "rechargeGoodsDescribe";
			m_labelDescribe.Format( parameter.productDefaultPrice.ToString(), strCurrency, parameter.productPoint);
			m_labelNum.text = string.Empty;
		}

		// Any UIPanel on this entry is removed.
		UIPanel panel = this.gameObject.GetComponent<UIPanel>();
		if(panel!=null)
		{
			Object.Destroy(panel);
		}
	}

	public void SetSelect( bool bSelect )
	{
		// m_bIsSelect starts false, so a first SetSelect(false) does not change the sprite, and
		// the prefab's own background stays.
		if( m_bIsSelect != bSelect )
		{
			m_bIsSelect = bSelect;
			if( m_bIsSelect )
			{
				m_sprBackGroud.spriteName = "reel";
			}
			else
			{
				m_sprBackGroud.spriteName = "reel_grey";
			}
		}
	}

	void OnClick()
	{
		// RequireReceiver makes Unity log an error if no object up the hierarchy handles
		// OnClickRechargeGoods.
		SendMessageUpwards("OnClickRechargeGoods",m_GoodsData.index, SendMessageOptions.RequireReceiver);
	}

	/// <summary>
	/// 选择选项
	/// </summary>
	/// <param name="index">商品服务器索引</param>
	void OnSelectRechargeGoods(int index)
	{
		// Only the entry whose server index matches becomes selected, and every other entry that
		// gets the message is greyed.
		if(index == m_GoodsData.index)
		{
			SetSelect(true);
		}
		else
		{
			SetSelect(false);
		}
	}
}
