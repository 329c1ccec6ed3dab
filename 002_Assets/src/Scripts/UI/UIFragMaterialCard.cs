/*
 * Drives one selectable material card in the fragment composition list, built from server JSON. It
 * tracks two fragment pools against a required count: the card's own chips (m_nNum) and a shared
 * pool (m_nAllNum), with the requirement in m_nMaxNum. UpdateNum redraws both counts and toggles
 * the can-compose marker. subNum spends one composition's worth from the preferred pool and takes
 * any shortfall from the other. OnUseAllFarg and OnUpdateAllFarg change which pool is preferred,
 * or set the shared count for a matching star.
 */
using UnityEngine;
using LitJson;
/*
 合成材料 -服务器数据
 */
public class FragMaterialCard : MonoBehaviour
{
	public StringIDLabel     m_labelName;
	public UILabel m_ChipNum;
	public UILabel m_AllFargNum;
	public UITexture m_texIcon;
	public GameObject[] buttonTag = new GameObject[2];
	public GameObject m_objCanCompose;
	public GameObject m_objSelectCompose;
	/// <summary>
	/// Star key compared against the prefix of OnUpdateAllFarg's argument; it stays empty until
	/// Init runs.
	/// </summary>
	private string m_star = string.Empty;
	
	private string m_strID;
	private int m_nNum;
	private int m_nAllNum;
	private int m_nMaxNum;
	private bool m_bUseAllFarg;
	/// <summary>
	/// Holds the Coins value from the JSON, which GetChipAmount returns.
	/// </summary>
	private string m_nChipAmount;
	//是否可以合成
	public bool CanCompose()
	{
		// Both pools count together; e.g. 3 own plus 5 shared against 8 needed is composable.
		return (m_nNum+m_nAllNum) >= m_nMaxNum;
	}
	//返回合成卡的ID
	public string GetID()
	{
		return m_strID;
	}
	
	public string GetChipAmount()
	{
		return m_nChipAmount;
	}
	
	public string GetStar()
	{
		return m_star;
	}
	
	/// <summary>
	/// 初始化数据
	/// </summary>
	/// <param name="data">数据</param>
	public void Init(JsonData data, int allFargNum, bool isUse, string star)
	{
		m_bUseAllFarg = isUse;
		m_star = star;
		// Init expects the keys CardId, ChipNum, ChipAmount and Coins; ChipNum and ChipAmount must
		// parse as integers or int.Parse throws.
		m_strID = data["CardId"].ToString();
		m_nNum = int.Parse(data["ChipNum"].ToString());
		m_nMaxNum = int.Parse(data["ChipAmount"].ToString());
		m_nChipAmount = data["Coins"].ToString();
		
		//碎片无限数量
		if(m_strID == "6001" || 
			m_strID == "6002" || 
			m_strID == "6003")
		{
			m_AllFargNum.text = "-";
			m_nAllNum = 0;
			m_nNum = allFargNum;
		}
		else
		{
			m_AllFargNum.text = allFargNum.ToString();
			m_nAllNum = allFargNum;
		}
		
		SetCard(m_strID);	
		UpdateNum(m_nNum, m_nAllNum);

        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_ChipNum.transform.localPosition = new Vector3(230f, 1.6f, -2f);
            m_AllFargNum.transform.localPosition = new Vector3(206f, -45.3f, -2f);
            for (int i = 0; i < buttonTag.Length; i++)
            {
                StringIDLabel label = buttonTag[i].GetComponent<StringIDLabel>();
                label.FontSize = new Vector2(23, 23);
            }
        }
	}

	/// <summary>
	/// 设置卡牌图标和信息
	/// </summary>
	/// <param name="id">ID.</param>
	public void SetCard(string id)
	{
		m_strID = id;
		CardInfo cardInfo = CardDataBase.Instance.GetCardForID(id);
		m_labelName.text = cardInfo.CardName;
		// set star
		m_labelName.color = cardInfo.StarColor;
		m_objSelectCompose.SetActive(false);

		ResourceSystem.Load(Common.GetCardHeadPath(m_strID),
            delegate(Object asset) {
                m_texIcon.mainTexture = asset as Texture;
            });
	}
	
	/// <summary>
	/// 选择卡牌
	/// </summary>
	private void OnClick()
	{
		gameObject.SendMessageUpwards("OnSelectCard",this,SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// updates the select condition
	/// </summary>
	/// <param name="bSel">If set to <c>true</c> b sel.</param>
	public void UpdateSelect(bool bSel)
	{
		m_objSelectCompose.SetActive(bSel);
	}
	
	/// <summary>
	/// 碎片减少 返回全部使用最高星数碎片的数量
	/// </summary>
	/// <returns>The num.</returns>
	public int subNum()
	{
		// The preferred pool pays first. If it falls short, it is emptied and the negative
		// remainder is taken from the other pool; e.g. shared 3, own 10, need 5 gives n = -2, so
		// shared becomes 0 and own becomes 8.
		if(m_bUseAllFarg)
		{
			int n = m_nAllNum-m_nMaxNum;
			if(n < 0)
			{
				m_nAllNum = 0;
				m_nNum+=n;
			}
			else
			{
				m_nAllNum = n;
			}
		}
		else
		{
			int n = m_nNum-m_nMaxNum;
			if(n < 0)
			{
				m_nNum = 0;
				m_nAllNum+=n;
			}
			else
			{
				m_nNum = n;
			}
		}
		
		UpdateNum(m_nNum, m_nAllNum);
		//碎片无限数量
		if(m_strID == "6001" || m_strID == "6002" || m_strID == "6003")
		{
			return m_nNum;
		}
		return m_nAllNum;
	}
	
	/// <summary>
	/// 含有的最高星数的碎片
	/// </summary>
	/// <returns>The farg.</returns>
	public int userAllFarg()
	{
		// Reports, without changing state, how many shared fragments one composition takes. When
		// the shared pool is preferred, this is the smaller of shared and needed. Otherwise it is
		// the own-fragment shortfall; e.g. own 2 and need 5 gives 3, and the result is 0 when own
		// covers it.
		if(m_bUseAllFarg)
		{
			int n = m_nAllNum-m_nMaxNum;
			if(n < 0)
			{
				return m_nAllNum;
			}
			return m_nMaxNum;
		}
		else
		{
			int n = m_nNum-m_nMaxNum;
			if(n < 0)
			{
				return -n;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Updates the number.
	/// </summary>
	/// <param name="num">Number.</param>
	public void UpdateNum(int num, int allNum)
	{
		m_nNum = num;
		m_nAllNum = allNum;
		m_ChipNum.text = m_nNum.ToString() + "/" + m_nMaxNum.ToString();
		//碎片无限数量
		if(m_strID == "6001" || m_strID == "6002" || m_strID == "6003")
		{
			m_AllFargNum.text = "-";
			m_nAllNum = 0;
		}
		else
		{
			m_AllFargNum.text = m_nAllNum.ToString();
		}
		
		// The marker uses the same sum rule as CanCompose.
		if(m_nNum + m_nAllNum >= m_nMaxNum)
		{
			m_objCanCompose.SetActive(true);
		}
		else
		{
			m_objCanCompose.SetActive(false);
		}
	}
	
	/// <summary>
	/// 点击头像
	/// </summary>
	private void OnCardHead()
	{
        DebugLog.Log("-------- " + m_strID);
        IxleniaCardDetails.CreateBaseFragID(m_strID, null);
	}

    void OnUseAllFarg(bool isUse)
    {
        m_bUseAllFarg = isUse;
        UpdateNum(m_nNum, m_nAllNum);
    }

    /// <summary>
    /// Expects a "star_count" string. Input that does not split into exactly two parts, or whose
    /// star differs from m_star, is ignored; the count part must parse as an int.
    /// </summary>
    void OnUpdateAllFarg(string s)
    {
        if (string.IsNullOrEmpty(s)) return;
        string[] str = s.Split('_');
        if(str.Length != 2) return;
        if (m_star == str[0])
        {
            m_nAllNum = int.Parse(str[1]);
            UpdateNum(m_nNum, m_nAllNum);
        }
    }
}
