/*
 * Drives the soft-blog activity screen. Start highlights this tab, uses the Facebook logo when the
 * language system reports English, and enlarges the tab labels when the client language is
 * English. The click handlers switch to the sign-award or activity screens or to the pay center.
 * OnClickPopSoftBlog opens a message box holding the user's invite code, except on some platforms.
 */
using UnityEngine;
using LitJson;

public class SoftBlogInterface : MonoBehaviour
{
	public GameObject m_objSoftBlogMsgBoxPrefab;
	public UISprite m_objbackground_button_SoftBlog;
	public UISprite m_uiSpriteBlogLogo;
	public GameObject[] buttonTag = new GameObject[6];
	private void Start()
	{
		m_objbackground_button_SoftBlog.spriteName = "button_3";
		// This check and the next read two separate language settings, so the logo and the label
		// sizes can change independently.
		if (Singleton<LanguageSystem>.Instance.CurrentLanguage == "en")
		{
			m_uiSpriteBlogLogo.spriteName = "link_facebook";
		}
		if (GameClient.Instance.m_strLanguage == "en")
		{
			for (int i = 0; i < buttonTag.Length; ++i)
			{
				StringIDLabel stringLabel = buttonTag[i].GetComponent<StringIDLabel>();
				stringLabel.FontSize = new Vector2(40, 40);
				if (i == 1)
				{
					// In English only the second tag is also moved to a fixed position.
					stringLabel.transform.localPosition = new Vector3(-280, 197, -2);
				}
			}
		}
	}	

	/// @brief 查看签到奖励
	private void OnClickSignAward()
	{
		UISystem.Instance.CreateLayer("Activity/SignAwardInterface",
			delegate(GameObject layer){
				// This screen stays until the sign-award screen has loaded its data; if that load
				// fails, this screen is not destroyed.
				layer.GetComponent<SignAwardInterface>().loadCompeted = delegate() {
					UISystem.Instance.DestroyLayer(gameObject);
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
	/// @brief  充值
	private void OnClickBuy()
	{
		UISystem.Instance.Backward(gameObject);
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

	private void OnClickPopSoftBlog()
	{
		// On any of these platforms the click does nothing.
		if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC)||
		GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91)||
		GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk)||
		GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP)||
		GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91)||
		GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
		{
			return;
		}
				UISystem.Instance.CreateMessageBox(
					"CommonWindows/SoftBlogMsgBox",
					delegate(GameObject layer)
					{
						SoftBlogMsgBox msgBox = layer.GetComponent<SoftBlogMsgBox>();
						// The invite code is passed as the argument for the "Push_weibo1" text.
						msgBox.Init("Push_weibo1", new string[] { UserData.Instance.Info.InviteCode });
					});
	}
}
