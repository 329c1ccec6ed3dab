/*
 * Static entry points for opening recharge. Open first sends users who have never charged and have
 * not done the recharge guide to the root screen and raises a guide event. Otherwise it chooses by
 * platform: a closed-payment message box, the Store/Recharge layer, a TxwySDKIOS.Pay call carrying
 * the player level, or MiniPlugin's pay center when the origin is "IOS". Store/Recharge is also
 * the fallback.
 */
using UnityEngine;
using System;

using LitJson;

public class PayCenter: MonoBehaviour
{
	private static UISystem.OnLayerCreate m_pfnLayerCreate;

	public static void Open()
	{

		if (!UserData.Instance.Info.hadCharged && !(UserSettings.HaveDoRechargeGuide))
		{
			//检测是否需要首充引导
			UISystem.Instance.BacktoRoot();
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickRechageBtn);
			return;
		}
		// The checks run in order, so a client matching more than one platform takes the first
		// matching branch.
		if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) { Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>(); msgBox.Init("pay_closed", "dialog_sclose"); });
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY)
		         || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP)
		         || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91)
		         || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.As)
		         || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Xy)
		         || GameClient.Instance.hasPlatform(GameClient.SppLoginSdkPlatform.Haima))
		{
			UISystem.Instance.CreateLayer("Store/Recharge");
		}
		else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY))
		{
			//tx代充值，调用txwySDKIOS中的充值接口
			string level = UserData.Instance.Info.Level.ToString();
			// The level is passed twice, as a JSON string and as a parsed int; level 30 gives
			// {"level":"30"} and 30.
			JsonData tmpData = new JsonData();
			tmpData["level"] = level;
			var jsonData = tmpData.ToJson();
			TxwySDKIOS.Pay(UserPassportData.GameServerID, jsonData, Int32.Parse(level));
		}
		else if (GameClient.Instance.m_strOrigin == "IOS")
		{
			MiniPlugin.ShowPayCenter();
		}
		else
		{
			UISystem.Instance.CreateLayer("Store/Recharge");
		}

	}

	public static void OpenWebPay()
	{

	}

	public static void Pay(Platform.PayChannelProductInfo channel)
	{
		string uid = UserData.Instance.Info.UID;
		string userName = UserData.Instance.Info.UserName;
		string hostUrl = GameClient.Instance.m_strHost;
		hostUrl = Uri.EscapeDataString(hostUrl);
		string devMac = GameClient.Instance.m_deviceMac;
		string serverName = UserPassportData.ServerName;

	}
}
