/*
 * Lists players who can be added as friends, searches for players by nickname, and sends a friend
 * request for the selected player. UISystem's OnLoad starts the first list request, and
 * OnAckAddFriends builds the rows and shows the friend count. Rows call SetSelectFriend, which
 * keeps one uid and row selected. Refresh and search destroy the rows and clear the selection
 * before asking again. A sent request flags the friendList on m_objLastInterface, given in init,
 * to refresh.
 */
using UnityEngine;
using System;

public class friendSearchInterface : MonoBehaviour {

	public GameObject m_objFriendPanel;
	public GameObject m_objGrids;
	public GameObject m_objLabelFriendCnt;
	public GameObject m_objFriendApplyNoticeButton;
	public GameObject m_objLabel_newPrefab;
	public GameObject m_bojSearchLabel;
	public StringIDLabel m_strLabelFriendCnt;
	
	private GameObject m_objNewFriendNoticeLabel;
	public UILabel m_objLabel;

	/// <summary>
	/// Must hold a friendList component; OnAckApplyFriend uses it to flag that the list needs
	/// reloading.
	/// </summary>
	private GameObject m_objLastInterface;
	private string m_strSelectFriend;
	private GameObject m_objSelectGameObject;
	private GameObject[] m_objFriends;
	
	private UIGrid m_ObjUIGrid;
	
	public void init(GameObject obj)
	{
		m_objLastInterface = obj;
	}
	
	private void OnLoad(UISystem.LoadOperation op)
	{
		m_objLabel.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("pleaseinput");
		m_strLabelFriendCnt.stringID = "friendnum";
		// Keeps the load marked as in progress until OnAckAddFriends calls OnLoadOK on the reply.
		op.bInLoading = true;
		m_ObjUIGrid = m_objGrids.GetComponent<UIGrid>();
		HttpClient.Instance.Request("friend.php?do=GetAddFriends",null,OnAckAddFriends);
	}
	
	void OnAckAddFriends(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		
		// A failed request, or missing user info or friend data, closes this screen, because the
		// count label below needs both.
		if (res.NetError || (!res.Success)) {
			UISystem.Instance.Backward(gameObject);
			return;
		}
		if (UserData.Instance.Info == null || UserData.Instance.Friends == null) {
			UISystem.Instance.Backward(gameObject);
			return;
		}
		UILabel l = m_objLabelFriendCnt.GetComponent<UILabel>();
		// Shows the current friends against the limit, for example 12 friends out of a maximum of
		// 50 gives "12/50".
		l.text = UserData.Instance.Friends.FriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax.ToString();
		
		m_objFriends = new GameObject[res.Data["AddFriends"].Count];
		for (int i = 0;i < m_objFriends.Length;i++) {
			GameObject go = Instantiate(m_objFriendPanel) as GameObject;
			go.transform.parent = m_objGrids.transform;
			go.transform.localScale = Vector3.one;
			friendPanelControl_black contrl = go.GetComponent<friendPanelControl_black>();
			// Init_ returns the row object that is stored. That object is later destroyed by
			// refresh or search and compared by SetSelectFriend.
			m_objFriends[i] = contrl.Init_(i,res.Data["AddFriends"][i],"friendSearchInterface",gameObject);
		}
		
		m_ObjUIGrid.Reposition();
		UISystem.Instance.OnLoadOK(gameObject);
		// The draggable panel is reset one tick later, once the grid has been laid out again.
		GameClient.Instance.NextTick(ListReset);
	}

	private void ListReset() {
		UIDraggablePanel panel = m_ObjUIGrid.transform.parent.GetComponent<UIDraggablePanel>();
		panel.ResetPosition();
	}
	
	public void SetSelectFriend(string Uid,GameObject obj)
	{
		if (m_objSelectGameObject != null && m_objSelectGameObject != obj) {
			friendPanelControl_black contrl = m_objSelectGameObject.GetComponent<friendPanelControl_black>();
			contrl.PrimaryColor();
		}
		
		m_strSelectFriend = Uid;
		m_objSelectGameObject = obj;
	}

	private void OnClickApplyButton()
	{
		// The check against the player's own uid comes first, so selecting yourself shows a
		// message and sends nothing.
		if (m_strSelectFriend == UserData.Instance.Info.UID) {
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
			                                   (GameObject layer) => {
				Alpha_MsgBox control = layer.GetComponent<Alpha_MsgBox>();
				control.Init("CannotAddSelf", "dialog_sclose");
			});
			return;
		}
		
		if (m_strSelectFriend != null) {
			// The selected row goes back to its normal colour before the request, whether or not
			// the request succeeds.
			friendPanelControl_black contrl = m_objSelectGameObject.GetComponent<friendPanelControl_black>();
			contrl.PrimaryColor();
			WWWForm form = new WWWForm();
			form.AddField("FUid",m_strSelectFriend);
			HttpClient.Instance.Request("friend.php?do=Apply",form,OnAckApplyFriend);
			UISystem.Instance.ShowLoading(gameObject);
		}
		else {
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
			                                   (GameObject layer) => {
				Alpha_MsgBox control = layer.GetComponent<Alpha_MsgBox>();
				control.Init("Record_Friend","dialog_sclose");
			});
		}
	}

	private void OnClickFreshButton()
	{
		if (m_objFriends != null) {
			for (int i = 0;i < m_objFriends.Length;i++) {
				Destroy(m_objFriends[i]);
			}
		}
		// The rows and selection are cleared before the request, and the reply is handled by
		// OnAckAddFriends, which builds a new list.
		m_objFriends = null;
		m_strSelectFriend = null;
		m_objSelectGameObject = null;
		HttpClient.Instance.Request("friend.php?do=GetAddFriends",null,OnAckAddFriends);
		UISystem.Instance.ShowLoading(gameObject);
	}

	private void OnClickBackButton()
	{
		UISystem.Instance.Backward(gameObject);
	}
	
	void OnAckApplyFriend(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if (!res.Success || res.NetError ) {
			DebugLog.Log("Apply Friend is error");
			return;
		}
		
		friendList list = m_objLastInterface.GetComponent<friendList>();
		// The previous screen reloads its friend list when it is shown again. The selection is
		// cleared, but the row itself stays in this list.
		list.setRefresh(true);
		
		m_strSelectFriend = null;
		m_objSelectGameObject = null;
		
		UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
		                                   (GameObject layer) => {
			Alpha_MsgBox control = layer.GetComponent<Alpha_MsgBox>();
			control.Init("havesendapplay","dialog_sclose");
		});
	}

	private void OnSearchButton()
	{
		UILabel name = m_bojSearchLabel.GetComponent<UILabel>();
		// An empty search box does nothing and keeps the current list.
		if (name.text == "" || name.text == null) {
			return;
		}
		// The old results are removed before the request is sent, so if the search fails or finds
		// nobody the list stays empty.
		if (m_objFriends != null) {
			for (int i = 0;i < m_objFriends.Length;i++) {
				Destroy(m_objFriends[i]);
			}
		}
		m_objFriends = null;
		m_strSelectFriend = null;
		m_objSelectGameObject = null;
		WWWForm form = new WWWForm();
		form.AddField("NickName",name.text);
		HttpClient.Instance.Request("friend.php?do=Search",form,OnAckSearch);
		UISystem.Instance.ShowLoading(gameObject);
	}
	
	void OnAckSearch(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if (!res.Success || res.NetError) {
			DebugLog.Log("Apply Friend is error");
			return;
		}
		
		// A missing or empty Friends array leaves the list empty, with no message shown.
		if (res.Data["Friends"] == null || res.Data["Friends"].Count == 0) {
			return;
		}
		
		DebugLog.Log("search count " + res.Data["Friends"].Count);
		DebugLog.Log(res.Data.ToString());
		
		// Builds the rows the same way as OnAckAddFriends, but the friend count label and the
		// panel position are left unchanged.
		m_objFriends = new GameObject[res.Data["Friends"].Count];
		for (int i = 0;i < res.Data["Friends"].Count;i++) {
			GameObject go = Instantiate(m_objFriendPanel) as GameObject;
			go.transform.parent = m_objGrids.transform;
			go.transform.localScale = Vector3.one;
			friendPanelControl_black contrl = go.GetComponent<friendPanelControl_black>();
			m_objFriends[i] = contrl.Init_(i,res.Data["Friends"][i],"friendSearchInterface",gameObject);
		}
		
		m_ObjUIGrid.Reposition();
	}
}
