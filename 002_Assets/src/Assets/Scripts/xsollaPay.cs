/*
 * For Russian-language clients only, a click starts an SDK payment and shows a success message box
 * when the callback returns 0.
 */
using UnityEngine;

public class xsollaPay : MonoBehaviour {

	private void OnClick()
	{

		if(GameClient.Instance.m_strLanguage != "ru" )
		{
			return ;
		}

		Singleton<RenbemexSDK>.Instance.XsollaPay( delegate(int ret) 
		{
			if (ret == 0)
			{
				
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",delegate (GameObject layout)
				{
					Alpha_MsgBox msg = layout.GetComponent<Alpha_MsgBox>();
					msg.Init("Pay_success","dialog_sclose");
				});
				
			}
			
			
		});  


	}
}
