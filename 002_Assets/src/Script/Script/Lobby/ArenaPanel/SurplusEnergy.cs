/*
 * Claims energy from one friend. A click sends the friend id from m_scriptFriendRecord to the
 * server. On success it shows a message, adds one to the cached energy, clears the friend's
 * EnergySurplus flag and greys out and disables the button.
 */
using UnityEngine;

public class SurplusEnergy : MonoBehaviour {
	
	public GameObject 			m_objFriendPanel;
	public GameObject 			m_objEnergySurplusBackground;
	public friendPanelControl_blue 	m_scriptFriendRecord;
	private friendPanelControl_blue m_FriendPanelControl;
	
	
	// Use this for initialization
	void Start () {
		m_FriendPanelControl = m_objFriendPanel.GetComponent<friendPanelControl_blue>();
	}
	
	/// <summary>
	/// Disabling the UIButton on success makes later clicks return here, so the same friend cannot
	/// be claimed twice from this row.
	/// </summary>
	void OnClick()
	{
		UIButton btnSign = gameObject.GetComponent<UIButton>();
		if (!btnSign.enabled)
			return;

		//get surpus energy
		WWWForm strFrom = new WWWForm();
		strFrom.AddField("Fid", m_scriptFriendRecord.GetFriendId());
		HttpClient.Instance.Request("fenergy.php?do=GetFEnergy", strFrom, OnAckSurplus);
		
		// Paired with OnLoadOK(null), which runs first in OnAckSurplus on every path.
		UISystem.Instance.ShowLoading(null);

	}
	void OnAckSurplus(Response res)
	{
		UISystem.Instance.OnLoadOK (null);
		
		if (res.Success == false || res.NetError)
		{
			DebugLog.Log("Surplus energy frilure");
			return;
		}
		
		Friend TempFriend = UserData.Instance.Friends.GetFriend(m_scriptFriendRecord.GetFriendId());
		if(TempFriend == null)
			return;
		// VipLevel is stored as a string and must parse as an int.
		int nVipLevel = int.Parse(UserData.Instance.Info.VipLevel);
		string[] values = new string[2];
		values[0] = TempFriend.Name;
		// The second format value is the VIP level plus 12, e.g. VipLevel "3" gives "15".
		values[1] = (nVipLevel + 12) .ToString();
		UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",delegate(GameObject layer) {
			Alpha_MsgBox alpha_msgbox = layer.GetComponent<Alpha_MsgBox>();
			alpha_msgbox.Init("GetEnergyOk", "dialog_sclose");
			alpha_msgbox.setFormatInfo(values);
		});
		// The energy and the friend's flag change only in the cached data here.
		UserData.Instance.Info.Energy ++;

		TempFriend.EnergySurplus = false;
		//将会体力置灰
		UISprite btnSprite = m_objEnergySurplusBackground.GetComponent<UISprite>();
		btnSprite.spriteName = "button_0_gray";
		
		//禁用点击事件
		UIButton btnSprite2 =gameObject.GetComponent<UIButton>();
		btnSprite2.enabled = false;
	
		// Recolours the first StringIDLabel found under the background's parent.
		StringIDLabel m_desstrid = m_objEnergySurplusBackground.transform.parent.GetComponentInChildren<StringIDLabel>();
		m_desstrid.color = new Color32(254,176,42,255);
		
	}
}
