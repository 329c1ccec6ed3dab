/*
 * Builds the welfare window. On load it marks the load operation as busy, sends a GetWelfare
 * request and adds badges based on the flags of the scene's MainInterface. The reply handler
 * passes the data to UserData, rebuilds the pay and level lists from one prefab, and then fires
 * loadCompeted. Update clears badges every frame once those flags are off. Refresh and Next choose
 * which level entry the single m_scriptLevelWelfare view shows, and both depend on the level data
 * the reply stored.
 */
using System;
using UnityEngine;
using LitJson;

public class WelfareInterface : MonoBehaviour
{
	/// <summary>
	/// When the language is "en", OnLoad reads a StringIDLabel from every entry, so each slot must
	/// be filled.
	/// </summary>
	public GameObject[] buttonTag = new GameObject[4];
	public WelfarePrefab m_scriptLevelWelfare;
	public UIGrid m_payGrid;
	public UIGrid m_LevelGrid;
	public UISprite m_objbackground_button_welfare;
	public GameObject m_objLevelWelfare;
	public GameObject m_objPayWelfare;
	public UIDraggablePanel m_levelWelfare;
	public UIDraggablePanel m_payWelfare;
	public GameObject m_pobjLabel;
	private GameObject m_objLabelWelfare;
	private GameObject m_objLabelLevel;
	private GameObject m_objLabelPay;
	public UIButton m_pobjLevelButton;
	public UIButton m_pobjPayButton;
	public UIButton m_pobjWelfareButton;

	/// <summary>
	/// Level entries from the last reply. This stays null until a reply with "LevelWelfare"
	/// arrives, and Refresh and Next index it directly.
	/// </summary>
	private JsonData m_JsDataLevel;
	/// <summary>
	/// Items built from the last reply, kept so the next reply can destroy them first.
	/// </summary>
	private GameObject[] m_objs;
	private MainInterface m_scriptMainInterface;
	/// <summary>
	/// Index of the level entry shown by m_scriptLevelWelfare. Refresh sets it only when it picks a
	/// reached, unclaimed entry, and Next advances it.
	/// </summary>
	private int m_n32LevelIndex;

	public Callback loadCompeted;

	/// @brief 窗口创建时调用
	/// 用于绑定 UI 事件
	private void OnLoad(UISystem.LoadOperation op)
	{
		m_objbackground_button_welfare.spriteName = "button_3";
		m_JsDataLevel = null;

		// Stays busy until OnAckGetWelfare calls OnLoadOK.
		op.bInLoading = true;
		if (GameClient.Instance.m_strLanguage == "en")
		{
			for (int i = 0; i < buttonTag.Length; ++i)
			{
				StringIDLabel stringLabel = buttonTag[i].GetComponent<StringIDLabel>();
				stringLabel.FontSize = new Vector2(40, 40);
			}
		}
		// 请求福利
        HttpClient.Instance.Request(
            "shop.php?do=GetWelfare",
            (WWWForm)null,
            OnAckGetWelfare);
		// Update reads this every frame, so a MainInterface must exist in the scene when the
		// window loads.
		m_scriptMainInterface=(MainInterface)FindObjectOfType(typeof(MainInterface));
		if(m_scriptMainInterface.m_bGetLevelWelfare)
		{
        	// A pending level reward both adds the level badge and opens the level tab.
        	CreateNewWelfare(2);
			OnLevelWelfare();
		}
		else
		{
			DestroyNewWelfare(2);
		}
		if(m_scriptMainInterface.m_bGetPayWelfare)
		{
			CreateNewWelfare(1);
		}
		else
		{
			DestroyNewWelfare(1);
		}
		UISystem.Instance.ShowLoading(this.gameObject);
	}

	/// @brief 处理福利的回包
	private void OnAckGetWelfare(Response res)
	{
		// Loading ends before the result is checked, so a failed request also clears it before the
		// window backs out.
		UISystem.Instance.OnLoadOK(this.gameObject);
		if (res.NetError || !res.Success)
		{
			UISystem.Instance.Backward(this.gameObject);
			return;
		}
		UserData.Instance.OnAckGetWelfare(res);
		// Children are detached at once because Destroy only takes effect at the end of the frame,
		// so the grids would otherwise still hold the old items.
		if (m_objs != null)
		{
			for (int i = 0; i < m_objs.Length; ++i)
			{
				UnityEngine.Object.Destroy(m_objs[i]);
			}
			m_objs = null;
			this.m_payGrid.gameObject.transform.DetachChildren();
			this.m_LevelGrid.gameObject.transform.DetachChildren();
		}
		
		
		if (res.Data.Contains("PayWelfare"))
		{
			m_objs = new GameObject[res.Data["PayWelfare"].Count];
			for (int i = 0; i < res.Data["PayWelfare"].Count; ++i)
			{
				// Each pay entry gets its own prefab load, and the item is parented to the pay
				// grid and initialised with type "1".
				ResourceSystem.Load(
				  "GUI/Activity/WelfarePrefab",
				  delegate(UnityEngine.Object prefab)
				  {
				 	 m_objs[i] = GameObject.Instantiate(prefab) as GameObject;
				 	 m_objs[i].transform.parent = m_payGrid.transform;
				 	 // The custom format "100" keeps the 1 as a literal and fills the zeros with
				 	 // digits, so entry 5 is named "105" when Get is "2" and "005" otherwise.
				 	 if (res.Data["PayWelfare"][i]["Get"].ToString() == "2")
				 	 {
				    	m_objs[i].name = i.ToString("100");
				 	 }
				 	 else
				 	 {
				    	m_objs[i].name = i.ToString("000");
				 	 }
				 	 m_objs[i].transform.localScale = Vector3.one;
				 	 m_objs[i].transform.localPosition = new Vector3(0,0,0);
				 	 m_objs[i].GetComponent<WelfarePrefab>().Init(res.Data["PayWelfare"][i], "1", this);
				 	 
				  });
			}
			m_payGrid.Reposition();
		}

		if (res.Data.Contains("LevelWelfare"))
		{
			m_JsDataLevel = res.Data["LevelWelfare"];
			m_objs = new GameObject[res.Data["LevelWelfare"].Count];
			for (int i = 0; i < res.Data["LevelWelfare"].Count; ++i)
			{
				ResourceSystem.Load(
				  "GUI/Activity/WelfarePrefab",
				  delegate(UnityEngine.Object prefab)
				  {
				 	 m_objs[i] = GameObject.Instantiate(prefab) as GameObject;
				 	 m_objs[i].transform.parent = m_LevelGrid.transform;
				 	 // Here the name prefix depends only on whether the entry has a "Get" key, not
				 	 // on its value.
				 	 if (res.Data["LevelWelfare"][i].Contains("Get"))
				 	 {
				    	m_objs[i].name = i.ToString("100");
				 	 }
				 	 else
				 	 {
				    	m_objs[i].name = i.ToString("000");
				 	 }
			 	 	 m_objs[i].transform.localScale = Vector3.one;
			 	 	 m_objs[i].transform.localPosition = new Vector3(0,0,0);
				 	 m_objs[i].GetComponent<WelfarePrefab>().Init(res.Data["LevelWelfare"][i], "2", this);
				  });
			}
			m_LevelGrid.Reposition();
		}
		if (loadCompeted != null)
		{
			loadCompeted();
		}

	}
	private void OnLevelWelfare()
	{
		m_objLevelWelfare.SetActive(true);
		m_objPayWelfare.SetActive(false);
	}

	/// <summary>
	/// Adds a badge to the pay button (code 1) or the level button (any other code), plus one on
	/// the welfare button.
	/// </summary>
	private void CreateNewWelfare(int code)
	{
		// Returns only when both badges already exist. A second call with the same code still
		// creates a new badge.
		if (m_objLabelPay != null && m_objLabelLevel != null)
		{
			return;
		}
		if (code == 1)
		{
			m_objLabelPay = (GameObject)GameObject.Instantiate(m_pobjLabel);
			m_objLabelPay.transform.parent = m_pobjPayButton.transform;
			m_objLabelPay.transform.localPosition = new Vector3(-63, 13, -3);
			m_objLabelPay.transform.localScale = Vector3.one;
		}
		else
		{
			m_objLabelLevel = (GameObject)GameObject.Instantiate(m_pobjLabel);
			m_objLabelLevel.transform.parent = m_pobjLevelButton.transform;
			m_objLabelLevel.transform.localPosition = new Vector3(-63, 13, -3);
			m_objLabelLevel.transform.localScale = Vector3.one;
		}
		m_objLabelWelfare = (GameObject)GameObject.Instantiate(m_pobjLabel);
		m_objLabelWelfare.transform.parent = m_pobjWelfareButton.transform;
		m_objLabelWelfare.transform.localPosition = new Vector3(-88, 13, -3);
		m_objLabelWelfare.transform.localScale = Vector3.one;
	}

	private void DestroyNewWelfare(int code)
	{
		// While either tab badge is set, only the badge for the given code is destroyed. The
		// welfare button badge is destroyed only when neither is set.
		if (m_objLabelPay != null ||m_objLabelLevel != null)
		{
			if (code == 1)
			{
				Destroy(m_objLabelPay);
			}
			else
			{
				Destroy(m_objLabelLevel);
			}
		}
		else if (m_objLabelWelfare != null)
		{
			Destroy(m_objLabelWelfare);
		}
	}

	void Update()
	{
		// Runs every frame, so badges disappear as soon as MainInterface clears its flags.
		if (!m_scriptMainInterface.m_bGetLevelWelfare)
		{
			DestroyNewWelfare(2);
		}
		if (!m_scriptMainInterface.m_bGetPayWelfare)
		{
			DestroyNewWelfare(1);
		}
	}

	public void Refresh()
	{
		// Example: entries at levels 10, 20 and 30, with the player at 25 and entry 0 already
		// holding "Get". Entry 1 is shown and the index becomes 1. At player level 5, entry 0 is
		// shown because it is not yet reached.
		for (int i = 0; i < m_JsDataLevel.Count; ++i)
		{
			if (int.Parse(m_JsDataLevel[i]["Level"].ToString()) <= UserData.Instance.Info.Level)
			{
				if (!m_JsDataLevel[i].Contains("Get"))
				{
					m_scriptLevelWelfare.Init(m_JsDataLevel[i], "2", this);
					m_n32LevelIndex = i;
					return;
				}
			}
			else
			{
				m_scriptLevelWelfare.Init(m_JsDataLevel[i], "2", this);
				return;
			}
		}
		// Every entry is reached and claimed, so the last one is shown.
		m_scriptLevelWelfare.Init(m_JsDataLevel[m_JsDataLevel.Count-1], "2", this);
	}

	public void Next()
	{
		// Stops at the last entry and shows it again instead of stepping past the end.
		if (m_n32LevelIndex + 1 >= m_JsDataLevel.Count)
		{
			m_scriptLevelWelfare.Init(m_JsDataLevel[m_JsDataLevel.Count-1], "2", this); 
			return;
		}
		m_scriptLevelWelfare.Init(m_JsDataLevel[++m_n32LevelIndex], "2", this);
	}

	/// @brief 查看签到奖励
	private void OnClickSignAward()
	{
		UISystem.Instance.CreateLayer(
			"Activity/SignAwardInterface",
			delegate(GameObject layer)
			{
				// This window is destroyed only after the sign award layer reports that its load
				// has finished.
				layer.GetComponent<SignAwardInterface>().loadCompeted = delegate()
					{
						UISystem.Instance.DestroyLayer(this.gameObject);
					};
			});
	}
	/// @brief  活动
	private void OnClickActivity()
	{
		UISystem.Instance.CreateLayer(
			"Activity/ActivityInterface",
			delegate(GameObject layer)
			{
				UISystem.Instance.DestroyLayer(gameObject);
				layer.GetComponent<ActivityInterface>().Enter();
			});
	}
	/// @brief  等级福利
	private void OnClickLevelWelfare()
	{
		m_objLevelWelfare.SetActive(true);
		m_objPayWelfare.SetActive(false);
		m_levelWelfare.ResetPosition();
	}
	/// @brief  充值福利
	private void OnClickPayWelfare()
	{
		m_objPayWelfare.SetActive(true);
		m_objLevelWelfare.SetActive(false);
		m_payWelfare.ResetPosition();
	}
	/// @brief  充值
	private void OnClickBuy()
	{
		// The window backs out before the pay centre opens.
		UISystem.Instance.Backward(this.gameObject);
		PayCenter.Open();
	}

	/// @brief 处理关闭事件
	private void OnClickClose()
	{
		UISystem.Instance.Backward(this.gameObject);
	}

	/// @brief 处理软文博客事件
	private void OnClickSoftBlog()
	{
	}

	/// @brief 福利
	private void OnClickWelfare()
	{
	}
}
