/*
 * Sets up the invite screen when it starts. It fills label IDs, shows card "121" as the reward
 * preview and formats the description with that card's name. Then it shows the player's invite
 * code and invite count, picks the share icon by language and hides the share button on five
 * listed platforms. OnShare opens a share message box carrying the invite code unless one of six
 * listed platforms is active.
 */
using UnityEngine;

public class FriendInviteInterface : MonoBehaviour {
	
	public GameObject m_objInviteCodeLabel;
	public GameObject m_objInviteNumLabel;
	public StringIDLabel m_strLabelInviteCnt;
	public StringIDLabel m_strLabelActivity;
	public StringIDLabel m_strLabelContent;
	public StringIDLabel m_strLabelCode;
	public AwardCardPrefab m_objCard;
	public UISprite m_objWeibo;
	public GameObject m_objButtonWeibo;
	public GameObject[] buttonTag = new GameObject[1];

	void Start () 
	{
		m_strLabelInviteCnt.stringID = "applynum";
		
		m_strLabelActivity.stringID = "activityrole";
		string[] values = new string[1];

		CardInfo MeridaInfo = Singleton<CardDataBase>.Instance.GetCardForID("121");
		values[0] = MeridaInfo.CardName;
		
		m_objCard.Init(MeridaInfo, 0);
		
		// The card name fills the $0 slot of this string.
		m_strLabelContent.stringID = "friendinventdis[$0]";
		m_strLabelContent.Format(values);
		
		m_strLabelCode.stringID = "invitationCode";

		// The loading indicator is cleared before the data check, so it also clears when the
		// screen backs out for missing user data.
		UISystem.Instance.OnLoadOK(gameObject);

		if (UserData.Instance.Info == null)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}

		UILabel objLabel = m_objInviteCodeLabel.GetComponent<UILabel>();
		objLabel.text = UserData.Instance.Info.InviteCode;
		
		UILabel objInviteNum = m_objInviteNumLabel.GetComponent<UILabel>();
		objInviteNum.text = UserData.Instance.Info.InviteNum.ToString();

		// "chs" and "cht" share a sprite, "ru" has its own, and every other language uses the
		// default.
		if(GameClient.Instance.m_strLanguage == "chs")
		{
			m_objWeibo.spriteName = "link_sina";
		}
		else if(GameClient.Instance.m_strLanguage == "cht")
		{
			m_objWeibo.spriteName = "link_sina";
		}
		else if(GameClient.Instance.m_strLanguage == "ru")
		{
			m_objWeibo.spriteName = "link_vk";
		}
		else
		{
			m_objWeibo.spriteName = "link_facebook";
		}

		//这些平台不需要分享按钮
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) ||
		   GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91) ||
		   GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk) ||
		   GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91) ||
		   GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP))
		{
			m_objButtonWeibo.SetActive(false);
		}
		
		// With "en", the invite-code caption and label are moved to fixed positions.
		if(GameClient.Instance.m_strLanguage == "en")
		{
			buttonTag[0].transform.localPosition = new Vector3(68.75f, -90.0f, 0.0f);
			m_objInviteCodeLabel.transform.localPosition = new Vector3(84.19f, -90.0f, 0.0f);
		}

	}

	void OnClickBack()
	{
		UISystem.Instance.Backward(gameObject);
	}
	void OnShare()
	{
		// The check lists six platforms, one more than the five that Start hides the button for.
		if(!GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) &&
		   !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91) &&
		   !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk) &&
		   !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91) &&
		   !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP) &&
		   !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", delegate(GameObject layer)
			{
				SoftBlogMsgBox script = layer.GetComponent<SoftBlogMsgBox>();
				script.Init("Push_weibo1", new string[1] { UserData.Instance.Info.InviteCode });
			});
		}
	}
	static UISystem.OnLayerCreate aly;
}
