/*
 * Opens the energy purchase dialog on click and performs the purchase once the player agrees. The
 * dialog gets two parameters: 20 and a price picked from the number of purchases already made. On
 * agreement it requests the purchase from the server, applies the returned cash cost and purchase
 * count locally, adds 20 energy and asks for fresh user info.
 */
using UnityEngine;
using System;

public class popWindow_Buy : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
    void OnClick()
    {

        // Notifies the guide system before the dialog opens.
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterPurchaseUI);
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_Buy_MsgBox", delegate(GameObject layer)
        {
            Agree_Cancel_Buy_MsgBox msgbox = layer.GetComponent<Agree_Cancel_Buy_MsgBox>();
            string[] Param = new string[2];
            Param[0] = "20";
            // Price by the upcoming purchase number: the first and second cost 100, the third 200,
            // the fourth 300, and the fifth or later 400.
            switch (UserData.Instance.Info.EnergyBuyCount + 1)
            {
                case 1:
                case 2: Param[1] = "100"; break;
                case 3: Param[1] = "200"; break;
                case 4: Param[1] = "300"; break;
                case 5: Param[1] = "400"; break;
                default: Param[1] = "400"; break;
            }
            msgbox.Init("buyMoveAbility", Param);
            //加载完msgbox界面后的回调函数
            msgbox.SetCallback(OnBuyEnergy);
        });
        

    }

    private void OnBuyEnergy(int ret)
    {
        if (ret == 1)
        {    
            HttpClient.Instance.Request("user.php?do=EditEnergy", null, OnAckBuyEnergy);
            UISystem.Instance.ShowLoading(this.gameObject);	
        }
    }

    void OnAckBuyEnergy(Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
		
        if (res.NetError || res.Success == false)
        {
            return;
        }	
    	
        // The reply's Cash is subtracted as the cost, and EnergyBuyCount replaces the local count
        // so the next dialog picks the right price.
        UserData.Instance.Info.Cash -= Int32.Parse(res.Data["Cash"].ToString());
        UserData.Instance.Info.EnergyBuyCount = Int32.Parse(res.Data["EnergyBuyCount"].ToString());
        UserData.Instance.Info.Energy += 20;
        UserData.Instance.RequestUserInfo();
    }
}
