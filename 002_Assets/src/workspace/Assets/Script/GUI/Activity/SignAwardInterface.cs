/*
 * Builds the sign-in award screen from a server reply. OnLoad posts an award-info request with the
 * OpenCardChip field and shows a loading indicator. OnAckGetSignAward then fills the grid with one
 * AwardInfo row per entry, builds a card from the last entry's AwardValue, and lays a
 * UserSignAwardInterface calendar on top. After that it fires loadCompeted, so a screen that
 * opened this one can wait for the data before removing itself. The click handlers move to the
 * activity, welfare, blog or pay screens.
 */
using UnityEngine;
using LitJson;

public class SignAwardInterface : MonoBehaviour
{
	public GameObject m_objCardAwardPrefab;
	public GameObject m_objCard;
	public UISprite m_objbackground_button_signAward;
	public GameObject m_objUserSignAwardInterfacePrefab;
	public GameObject m_objAwardInfoPrefab;
	public UIGrid m_objGrid;
	public GameObject m_objButtonWelfare;
	public GameObject m_objButtonBlog;
	/// <summary>
	/// In English, Start sets every element's label font to 40x40, so every slot must hold an
	/// object with a StringIDLabel.
	/// </summary>
	public GameObject[] buttonTag = new GameObject[6];
	private GameObject[] m_objAwardsInfo;
	private GameObject m_objCardAward; 

	/// <summary>
	/// Fired only at the end of a successful reply; on a failed reply it is never called.
	/// </summary>
	public Callback loadCompeted;

	public void Start()
	{
		m_objButtonWelfare.SetActive(true);
		m_objButtonBlog.SetActive(false);
		if (GameClient.Instance.m_strLanguage == "en")
		{
			for (int i = 0; i < buttonTag.Length; ++i)
			{
				StringIDLabel stringLabel = buttonTag[i].GetComponent<StringIDLabel>();
				stringLabel.FontSize = new Vector2(40,40);
			}
		}
	}

	/// @brief 窗口创建时调用
	/// 用于绑定 UI 事件
	private void OnLoad(UISystem.LoadOperation op)
	{
		m_objbackground_button_signAward.spriteName = "button_3";
		// Marks the load as still pending; the reply handler closes it with OnLoadOK.
		op.bInLoading = true;

		// 签到奖励
		WWWForm form = new WWWForm();
		form.AddField("OpenCardChip", "1");
		HttpClient.Instance.Request(
			"activity.php?do=SigninAwardinfo",
			form,
			OnAckGetSignAward);

		UISystem.Instance.ShowLoading(this.gameObject);
	}

	/// @brief 处理签到奖励的回包
	private void OnAckGetSignAward(Response res)
	{
		UISystem.Instance.OnLoadOK(this.gameObject);
		// On a failed reply this screen is backed out and loadCompeted is not fired, so a caller
		// waiting on it keeps its own layer.
		if (res.NetError || !res.Success)
		{
			UISystem.Instance.Backward(this.gameObject);
			return;
		}

		// Declared outside the loop so that afterwards it equals Data.Count, and i - 1 picks the
		// last entry for the card.
		int i = 0;

		m_objAwardsInfo = new GameObject[res.Data.Count];
		for(; i < res.Data.Count; ++i)
		{
			m_objAwardsInfo[i] = GameObject.Instantiate(m_objAwardInfoPrefab) as GameObject;
			// LoginTimes is zero-padded to three digits (7 becomes "007"), so ordering by name
			// matches numeric order ("007" before "012").
			m_objAwardsInfo[i].name = int.Parse(res.Data[i]["LoginTimes"].ToString()).ToString("000");
			m_objAwardsInfo[i].transform.parent = m_objGrid.transform;
			m_objAwardsInfo[i].transform.localPosition = new Vector3(0, 0, -1);
			m_objAwardsInfo[i].transform.localScale = Vector3.one;
			m_objAwardsInfo[i].GetComponent<AwardInfo>().Init(res.Data[i], i);
		}
		// Called once after every row is parented, so the grid lays them out together.
		m_objGrid.Reposition();

		//创建卡牌
		m_objCardAward = GameObject.Instantiate(m_objCardAwardPrefab) as GameObject;
		m_objCardAward.transform.parent = m_objCard.transform;
		m_objCardAward.transform.localPosition = new Vector3(0, 0, -1);
		m_objCardAward.transform.localScale = Vector3.one;

		CardAward cardAward = m_objCardAward.GetComponent<CardAward>();
		cardAward.Init(res.Data[i - 1]["AwardValue"].ToString());

		GameObject obj = GameObject.Instantiate(m_objUserSignAwardInterfacePrefab) as GameObject;
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localScale = Vector3.one;
		// At z -20 the calendar sits in front of the rows and card, which are placed at -1.
		obj.transform.localPosition = new Vector3(0, 0, -20);
		// The "Activity" source makes the calendar's click destroy it directly instead of through
		// DestroyMessageBox.
		obj.GetComponent<UserSignAwardInterface>().Init(res.Data, "Activity");
		if (loadCompeted != null)
		{
			loadCompeted();
		}
	}

	/// @brief 查看签到奖励
	private void OnClickSignAward()
	{
	}
	/// @brief  活动
	private void OnClickActivity()
	{
		UISystem.Instance.CreateLayer(
			"Activity/ActivityInterface",
			delegate(GameObject layer)
			{
				// This layer is destroyed before Enter runs on the new activity layer.
				UISystem.Instance.DestroyLayer(gameObject);
				layer.GetComponent<ActivityInterface>().Enter();
			});
	}
	/// @brief  充值
	private void OnClickBuy()
	{
		// This screen is backed out before the pay center opens.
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
		UISystem.Instance.CreateLayer(
			"Activity/SoftBlogInterface",
			delegate(GameObject obj)
			{
				UISystem.Instance.DestroyLayer(this.gameObject);
			});
	}
	/// @brief 福利
	private void OnClickWelfare()
	{
		UISystem.Instance.CreateLayer(
			"Activity/WelfareInterface",
			delegate(GameObject layer)
			{
				// This screen is destroyed only when the welfare screen reports that it has
				// loaded.
				layer.GetComponent<WelfareInterface>().loadCompeted = delegate()
					{
						UISystem.Instance.DestroyLayer(this.gameObject);
					};
			});
	}
}
