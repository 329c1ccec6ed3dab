/*
 * Screen that shows the cards the user holds fragments for. OnLoad grays every card, hides the tip
 * and requests chip.php?do=GetUserChip. The reply builds one MagicCardData per card, marks owned
 * cards and finishes the load. A card click arrives as OnSetTipText, which fills in the tip label.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicCardFragment : MonoBehaviour
{
	public class MagicCardData
	{
		public int index;
		public int type;
		public int num;
	}

	public MagicCard[] m_MagicCards;
	public StringIDLabel m_tipText;
	//记录魔法卡密的碎片数量
	public List<MagicCardData> m_MagicDatas = new List<MagicCardData>();

	void OnLoad(UISystem.LoadOperation op)
	{
		// Set before the request is sent; both reply paths below call OnLoadOK to finish the load.
		op.bInLoading = true;

		// 重置所有卡片为灰色
		for (int i = 0; i < m_MagicCards.Length; ++i)
		{
			m_MagicCards[i].SetMagicCard(0, false);
		}
		m_tipText.gameObject.SetActive(false);
		NetSGetUserChip();
	}

	void OnGUIRetrun()
	{
		UISystem.Instance.Backward(gameObject);
	}

	//GuildHelp界面中OK按钮消息
	void OnClickHelp()
	{
		ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", delegate(UnityEngine.Object prefab)
		{
			GameObject dialog = GameObject.Instantiate(prefab) as GameObject;
			dialog.GetComponent<HelpInfoUI>().Init(24);
			dialog.transform.parent = gameObject.transform;
			dialog.transform.localScale = Vector3.one;
			dialog.transform.localPosition = new Vector3(0, 0, -500);
		});
	}

	//-------------------------------------------------------------------------
	void NetSGetUserChip()
	{
		HttpClient.Instance.Request("chip.php?do=GetUserChip", null, NetRGetUserChip);
	}

	void NetRGetUserChip(Response ret)
	{
		// On failure the screen finishes loading and backs out straight away.
		if (ret.NetError || !ret.Success)
		{
			UISystem.Instance.OnLoadOK(gameObject);
			UISystem.Instance.Backward(gameObject);
			return;
		}
		if (ret.Success)
		{
			//type 1->10进阶魔法卡片 3->12进阶魔法卡片
			//num 拥有的碎片数量 大于1时按照编辑器顺序显示相应的图片
			// 重新计算获得的魔法卡
			m_MagicDatas.Clear();
			Debug.Log(ret.Data.ToJson());
			for (int i = 0; i < m_MagicCards.Length; ++i)
			{
				MagicCardData magicData = new MagicCardData();
				magicData.index = i;
				// Reply entries use 1-based string keys, so card 0 reads key "1"; a card counts as
				// owned when it has at least one fragment.
				magicData.type = int.Parse(ret.Data[(i + 1).ToString()]["type"].ToString());
				magicData.num = int.Parse(ret.Data[(i + 1).ToString()]["num"].ToString());
				m_MagicDatas.Add(magicData);
				m_MagicCards[i].SetMagicCard(i, magicData.num >= 1);
			}
		}
		UISystem.Instance.OnLoadOK(gameObject);
	}

	void OnSetTipText(int index)
	{
		if (index < 0 || index >= m_MagicDatas.Count)
		{
			return;
		}
		m_tipText.gameObject.SetActive(true);
		MagicCardData magicData = m_MagicDatas[index];
		// The tip ID joins a prefix to the card's type, so type 3 gives getFragmentWay3; the first
		// format argument is the 1-based card number.
		string strUIid = "getFragmentWay" + magicData.type.ToString();
		m_tipText.stringID = strUIid;
		//格式化数据
		string[] value = new string[2];
		value[0] = (index + 1).ToString();
		if (magicData.num > 0)
		{
			value[1] = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("gotFragment");
		}
		else
		{
			value[1] = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("ungotFragment");
		}
		m_tipText.Format(value);
	}
}
