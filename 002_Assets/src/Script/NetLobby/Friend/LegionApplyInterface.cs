/*
 * Shows the list of pending legion join requests, lets one be selected, and sends an agree or
 * reject decision for it. Init sets the button visibility from the player's duty, then requests
 * the list; OnAckApplyLegion rebuilds one LegionApplyPanel row per request under the grid.
 * Clicking a row calls SetSelect, which keeps one uid and row as the current choice. OnClickAgree
 * and OnClickReject post that uid, and their replies remove only the selected row and lay out the
 * grid again.
 */
using UnityEngine;
using System;

public class LegionApplyInterface : MonoBehaviour {

	public GameObject m_objLegionApplyPanelPrefab;
	public GameObject m_objGrids;
	public GameObject m_objAgreeButton;
	public GameObject m_objRejectButton;

	/// <summary>
	/// Uid of the selected request; it is set and cleared together with m_objSelectLegionApply, and
	/// agree or reject does nothing while it is null or empty.
	/// </summary>
	private string m_strSelectUdid;
	private GameObject m_objSelectLegionApply;
	private GameObject[] m_objApplys;
	private GameObject m_objTabControl;
	
	public void Init(GameObject tabControl)
	{
		// Duties 1 to 3 get the agree and reject buttons and duties 4 and 5 do not; any other
		// value leaves the buttons as they were in the scene.
		switch (UserData.Instance.Legion.Duty) {
		case 1:case 2:case 3:
			m_objAgreeButton.SetActive(true);
			m_objRejectButton.SetActive(true);
			break;
		
		case 4:case 5:
			m_objAgreeButton.SetActive(false);
			m_objRejectButton.SetActive(false);
			break;
		}
		
		m_objTabControl = tabControl;
		HttpClient.Instance.Request("legion.php?do=ApplyList",null,OnAckApplyLegion);
		UISystem.Instance.ShowLoading(m_objTabControl);
	}
	
	void OnAckApplyLegion(Response res)
	{
		UISystem.Instance.OnLoadOK(m_objTabControl);
		
		// A failed list request switches the tab control away and hides this panel, so an empty
		// list is never left on screen.
		if (res.NetError || !res.Success) {
			LegionTabControl contrl = m_objTabControl.GetComponent<LegionTabControl>();
			contrl.ChangeTab();
			gameObject.SetActive(false);
			return;
		}
		
		// The old rows are about to be destroyed, so the selection is cleared first to keep it
		// from pointing at a removed row.
		if (m_objSelectLegionApply != null) {
			LegionApplyPanel contrl = m_objSelectLegionApply.GetComponent<LegionApplyPanel>();
			contrl.Cancel();
			m_objSelectLegionApply = null;
			m_strSelectUdid = null;
		}
		
		if (m_objApplys != null) {
			for (int i = 0;i < m_objApplys.Length;i++) {
				Destroy(m_objApplys[i]);
			}
			// Destroy only takes effect at the end of the frame, so the rows are detached here to
			// keep the grid from laying out rows that are about to disappear.
			m_objGrids.transform.DetachChildren();
			m_objApplys = null;
		}
		
		// The array is sized to the number of requests in the reply, so zero requests leave an
		// empty array and an empty grid.
		m_objApplys = new GameObject[res.Data["Applys"].Count]; 
		string strPath = "GUI/Society/legion/Apply/LegionApplyPanel_chs";
		for (int i = 0;i < res.Data["Applys"].Count;i++) {
			ResourceSystem.Load(strPath, (UnityEngine.Object prefab) => {
				if (prefab == null) {
					DebugLog.LogWarning(strPath + " could not found!");
					return;
				}
				m_objApplys[i] = Instantiate(prefab) as GameObject;
				m_objApplys[i].transform.parent = m_objGrids.transform;
				m_objApplys[i].transform.localScale = Vector3.one;
				m_objApplys[i].transform.localPosition = new Vector3(0,0,-1.0f);
				m_objApplys[i].transform.localEulerAngles = Vector3.zero;
				m_objApplys[i].name = "LegionApply" + i.ToString();
				LegionApplyPanel contrl = m_objApplys[i].GetComponent<LegionApplyPanel>();
				contrl.Init(res.Data["Applys"][i],gameObject);
			});
		}
		
		UIGrid grid = m_objGrids.GetComponent<UIGrid>();
		grid.Reposition();
	}
	
	public void SetSelect(string Uid,GameObject obj)
	{
		// Only a different, still-existing row is greyed back; clicking the same row twice keeps
		// its highlight.
		if (m_objSelectLegionApply && m_objSelectLegionApply != obj) {
			LegionApplyPanel contrl = m_objSelectLegionApply.GetComponent<LegionApplyPanel>();
			contrl.Cancel();
		}
		m_strSelectUdid = Uid;
		m_objSelectLegionApply = obj;
	}
	
	void OnClickBack()
	{
		UISystem.Instance.Backward(m_objTabControl);
	}
	
	void OnClickAgree()
	{
		if (m_strSelectUdid == null || m_strSelectUdid == string.Empty) {
			return;
		}
		WWWForm form = new WWWForm();
		form.AddField("ApplyUid",m_strSelectUdid);
		form.AddField("Type","1");//1同意 2 拒绝
		HttpClient.Instance.Request("legion.php?do=Handle",form,OnAckAgree);
		UISystem.Instance.ShowLoading(m_objTabControl);
	}
	
	void OnAckAgree(Response res)
	{
		UISystem.Instance.OnLoadOK(m_objTabControl);
		if (res.NetError || !res.Success) {
			DebugLog.Log("agree friend apply failure");
			return;
		}
		
		// The selected row is found by reference in the array. Its slot is set to null instead of
		// being removed, so the array length stays the same and the later loops must accept null
		// entries.
		if (m_objApplys != null) {
			for (int i = 0;i < m_objApplys.Length;i++) {
				if (m_objApplys[i] == m_objSelectLegionApply) {
					Destroy(m_objSelectLegionApply);
					m_objSelectLegionApply = null;
					m_objApplys[i] = null;
					m_strSelectUdid = null;
					break;
				}
			}
			UIGrid grid = m_objGrids.GetComponent<UIGrid>();
			grid.Reposition();
		}
	}
	
	void OnClickReject()
	{
		if (m_strSelectUdid == null || m_strSelectUdid == string.Empty) {
			return;
		}
		WWWForm form = new WWWForm();
		form.AddField("Type","2");//1同意 2 拒绝
		form.AddField("ApplyUid",m_strSelectUdid);
		HttpClient.Instance.Request("legion.php?do=Handle",form,OnAckDelete);
		UISystem.Instance.ShowLoading(m_objTabControl);
	}
	
	void OnAckDelete(Response res)
	{
		UISystem.Instance.OnLoadOK(m_objTabControl);
		if (res.NetError || !res.Success) {
			DebugLog.Log("delete friend apply failure");
			return;
		}
		
		// Same removal as after an agree: if the selected row is not in the array, nothing is
		// destroyed but the grid is still laid out again.
		if (m_objApplys != null) {
			for (int i = 0;i < m_objApplys.Length;i++) {
				if (m_objApplys[i] == m_objSelectLegionApply) {
					Destroy(m_objSelectLegionApply);
					m_objSelectLegionApply = null;
					m_objApplys[i] = null;
					m_strSelectUdid = null;
					break;
				}
			}
			UIGrid grid = m_objGrids.GetComponent<UIGrid>();
			grid.Reposition();
		}
	}
}
