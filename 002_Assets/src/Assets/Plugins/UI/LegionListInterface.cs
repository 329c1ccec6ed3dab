/*
 * Shows a paged list of legions as panels built from a prefab, and lets the player select one,
 * apply to join it, open the create-legion dialog, or search by keyword. Init stores the tab
 * object and builds panels from the list data held by UserData, while the page arrows change
 * LegionsOp's current page and ask UserData for a new list. Search results go through the same
 * path: Clear rebuilds the list container, panels are parented under its grid, and the grid is
 * repositioned. The scroll reset is then deferred one tick through GameClient.NextTick.
 */
using UnityEngine;
using LitJson;

public class LegionListInterface : MonoBehaviour {
	
	public GameObject m_objLegionPanelPrefab;
	public GameObject m_objPageLabel;	
	public GameObject m_objCreatelegionPrefab;
	public GameObject m_objLegionListPrefab;
	public GameObject m_objListAnchor;
	/// <summary>
	/// Container instance that Clear creates from m_objLegionListPrefab. Its first child carries
	/// the UIPanel and UIDraggablePanel, and that child's first child carries the UIGrid the legion
	/// panels are parented under.
	/// </summary>
	private GameObject m_objLegionList;
	
	public GameObject m_objButtonApply;
	public GameObject m_objButtonCreate;
	public GameObject m_objButtonSearch;
	
	public GameObject m_objInputLabel;
	public GameObject m_objSearchUI;
	
	private GameObject m_objControlTab;
	private UIGrid m_objUIGrid;
	private int m_n32LegionCnt;
	/// <summary>
	/// Total page count for the current list at ten legions per page, never below 1.
	/// </summary>
	private int m_n32MaxPage;
	
	/// <summary>
	/// Panels of the list now shown, in the same order as the LegionInfos entries they were built
	/// from. DeleteLegion may destroy entries and leave their slots behind.
	/// </summary>
	private GameObject[] m_objLegions;
    private GameObject m_objSelectLegion; //current select legion
	
	/// <summary>
	/// Tracks a single selection. Switching to another object calls Cancel on the previous panel
	/// first. Passing null cancels the old panel and leaves nothing selected.
	/// </summary>
	public void SetLegion(GameObject obj)
	{
		//same legion already selected
		if(m_objSelectLegion == obj)
		{
			return;
		}
			
		if(m_objSelectLegion != null)
		{
			LegionPanel panel = m_objSelectLegion.GetComponent<LegionPanel>();
			panel.Cancel ();
		}
		
		m_objSelectLegion = obj;
	}
	
	//called when InterfaceControl is init. 	
	public void Init(GameObject objTab)
	{
		//set control
		m_objControlTab = objTab;
		//ui init
	    CreateLegionPanel();
	}
	
	//create panel base on server data
	private void CreateLegionPanel()
	{
		// Must run before the loop, because it creates m_objLegionList, the container the new
		// panels are parented to. On the first call that field is still null.
		Clear();
	 
		//server page size is 10
		m_n32LegionCnt = int.Parse(UserData.Instance.Legions.m_pobjData["Count"].ToString ());
		// Count is the total across all pages. For example, 25 gives 25/10 = 2 plus 1 for the
		// remainder 5, so 3 pages; 20 gives exactly 2; 0 falls to the else branch and gives 1.
		if(m_n32LegionCnt>0)//otherwise max page is 1
			m_n32MaxPage =m_n32LegionCnt /10 + (((m_n32LegionCnt %10)==0)? 0:1);
		else
			m_n32MaxPage =1;
		
		// The panel count comes from the entries of this page, not from the total Count.
		m_objLegions = new GameObject[UserData.Instance.Legions.m_pobjData["LegionInfos"].Count];
		
		for(int i = 0 ; i < m_objLegions.Length ; i++)
		{
			m_objLegions[i] = Instantiate(m_objLegionPanelPrefab) as GameObject;			
			m_objLegions[i].name = "LegionPanel" + i.ToString() ;				
			// Parenting under the grid object lets UIGrid.Reposition below lay the panels out. The
			// position set next is only a starting value.
			m_objLegions[i].transform.parent = m_objLegionList.transform.GetChild (0).transform.GetChild (0).transform;			
			m_objLegions[i].transform.localScale = Vector3.one;
			m_objLegions[i].transform.localPosition = new Vector3(0, 0, -1);	
			
			LegionPanel panel = m_objLegions[i].GetComponent<LegionPanel>();				
			panel.Init (i, gameObject, UserData.Instance.Legions.m_pobjData["LegionInfos"][i]);			
		}
		
		m_objUIGrid = m_objLegionList.transform.GetChild (0).transform.GetChild (0).GetComponent<UIGrid>();		
		m_objUIGrid.Reposition ();
		
		UILabel pageLabel = m_objPageLabel.GetComponent<UILabel>();			
		// Shows the current page over the total, for example "2/3".
		pageLabel.text = Singleton<LegionsOp>.Instance.m_n32CurListPage.ToString()+"/"+m_n32MaxPage.ToString ();
		
		// The scroll reset waits a tick so it runs after the grid's new layout.
		GameClient.Instance.NextTick(RefreshLegionList);
	}
	
	public void ResetPosition()
	{
		GameClient.Instance.NextTick(RefreshLegionList);
	}
	
	private void RefreshLegionList()
	{
		UIDraggablePanel scroll = m_objLegionList.transform.GetChild(0).GetComponent<UIDraggablePanel>();	
		scroll.ResetPosition ();
	}
	//destroy all panel
	private void Clear()
	{	
		LegionTabControl tabcontrol = m_objControlTab.GetComponent<LegionTabControl>();
		// The selected panel is cancelled before its container is destroyed.
		if(m_objSelectLegion != null)
		{
			LegionPanel panel = m_objSelectLegion.GetComponent<LegionPanel>();
			panel.Cancel ();
		}
		
		if(m_objLegionList != null)
			Destroy (m_objLegionList);
		
		// A fresh container replaces the old one on every call, so no earlier panels survive a
		// rebuild.
		m_objLegionList = Instantiate(m_objLegionListPrefab) as GameObject;
		
		m_objLegionList.transform.parent = m_objListAnchor.transform;
		m_objLegionList.transform.localScale = Vector3.one;
		
		// Layout depends on whether the search bar is open. Open shifts the list down 62 and sets
		// the fourth clip value to 310; closed uses 0 and 430. OnClickBack and OnClickShowSearchUI
		// set the same values, so all three places must change together.
		if(m_objSearchUI.activeSelf)
		{
			m_objLegionList.transform.localPosition = new Vector3(0, -62 , -1);
			
			UIPanel panel = m_objLegionList.transform.GetChild(0).GetComponent<UIPanel>();
			
			panel.clipRange = new Vector4(panel.clipRange.x,panel.clipRange.y, panel.clipRange.z, 310); 
		}
		else
		{
			m_objLegionList.transform.localPosition = new Vector3(0, 0, -1);
			
			UIPanel panel = m_objLegionList.transform.GetChild(0).GetComponent<UIPanel>();
			
			panel.clipRange = new Vector4(panel.clipRange.x,panel.clipRange.y,panel.clipRange.z,430); 
		}
	}
	private void OnClickLeft()
	{		
		LegionTabControl tabcontrol = m_objControlTab.GetComponent<LegionTabControl>();
		//logic pages
		if(Singleton<LegionsOp>.Instance.m_n32CurListPage ==1)
		{
			// On page 1 the player gets the FirstPageTip message and no request is sent.
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{   
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init("FirstPageTip", "dialog_sclose");
			});
			return;
		}
			
		// The page number changes before the request, and a loading indicator covers the tab until
		// the reply.
		Singleton<LegionsOp>.Instance.m_n32CurListPage--;
		//loading for request
		UISystem.Instance.ShowLoading(m_objControlTab);		
		UserData.Instance.RequestLegionList();
	}
	
	private void OnClickRight()
	{
		// With no legions there is only one page, so the right arrow does nothing.
		if(m_n32LegionCnt <1)
		{
			return;
		}
		
		LegionTabControl tabcontrol = m_objControlTab.GetComponent<LegionTabControl>();
		//logic pages
		if(m_n32MaxPage == Singleton<LegionsOp>.Instance.m_n32CurListPage)
		{
			// At the last page, for example page 3 of 3, a LastPageTip message is shown instead of
			// a request.
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{   
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init("LastPageTip", "dialog_sclose");
			});
			
			return;
		}
		
		Singleton<LegionsOp>.Instance.m_n32CurListPage++;
		//loading for request
		UISystem.Instance.ShowLoading(m_objControlTab);		
		UserData.Instance.RequestLegionList();
	}
	
	//called while press create legion button
	private void OnClickCreateLegion()
	{
		// Below the creation level the message receives two format values: the level limit and the
		// gem limit.
		if(UserData.Instance.Info.Level < Singleton<LegionSetting>.Instance.create_level_limit())
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{   
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				string[] str = new string[2];
				str[0] = Singleton<LegionSetting>.Instance.create_level_limit().ToString();
				str[1] = Singleton<LegionSetting>.Instance.Gem_Limit().ToString();
				msgBox.Init("CreateLegionLvLimit", "dialog_sclose");
				msgBox.setFormatInfo(str);
			});
			
			return;
		}
		// The create dialog becomes a child of this interface at z -50, placed in front of the
		// list, and gets the tab object through Init.
		GameObject messageObj = Instantiate(m_objCreatelegionPrefab) as GameObject;
		
		messageObj.transform.parent = gameObject.transform;
		messageObj.transform.localScale = Vector3.one;
		messageObj.transform.localPosition = new Vector3(0 , 0 , -50);
		
		CreateLegion mesage = messageObj.GetComponent<CreateLegion>();
		mesage.Init (m_objControlTab);
	}
	
	private void OnClickApply()
	{
		// Without a selection, Apply does nothing. A destroyed selection also tests false here
		// under Unity's object truth test.
		if(m_objSelectLegion)
		{
			// A player below the join level gets a message formatted with that level, and no
			// request is sent.
			if(UserData.Instance.Info.Level < Singleton<LegionSetting>.Instance.join_legion_level())
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
				{   
					Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
					string[] str = new string[1];
					str[0] = Singleton<LegionSetting>.Instance.join_legion_level().ToString();
					msgBox.Init("JoinLegionLvLimit", "dialog_sclose");
					msgBox.setFormatInfo(str);
				});
				
				return;
			}
			
			LegionPanel panel = m_objSelectLegion.GetComponent<LegionPanel>();
			
			WWWForm form = new WWWForm();
	        // The request carries only the id of the selected panel's legion.
	        form.AddField("LegionId", panel.GetLegionId());
	        //post form
	        HttpClient.Instance.Request("legion.php?do=Apply", form, OnAckApply);
			
			UISystem.Instance.ShowLoading(m_objControlTab);
		}
	}
	
	//called while server has response
	private void OnAckApply(Response res)
	{
		// Loading is hidden before the result is checked, so it also closes on network errors and
		// failures.
		UISystem.Instance.OnLoadOK(m_objControlTab);
		
 		// Failed replies return silently here; only success shows the applySuccess message.
 		if (res.NetError || !res.Success)
            return;
		//show information
		UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
		{   
			Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
			msgBox.Init("applySuccess", "dialog_sclose");
		});
	}
	
	private void OnClickBack()
	{
		// Back first closes an open search bar and restores the full-height list. Only when the
		// bar is already closed does it leave the tab through Backward.
		if(m_objSearchUI.activeSelf)
		{
			m_objSearchUI.SetActive(false);
			m_objLegionList.transform.localPosition = new Vector3(0, 0 , -1);
			
			UIPanel panel = m_objLegionList.transform.GetChild(0).GetComponent<UIPanel>();
			
			panel.clipRange = new Vector4(panel.clipRange.x,panel.clipRange.y,panel.clipRange.z,430); 
			
			UIDraggablePanel scroll = m_objLegionList.transform.GetChild(0).GetComponent<UIDraggablePanel>();
			scroll.ResetPosition();
		}
		else
			UISystem.Instance.Backward(m_objControlTab);
	}
	
	private void OnClickShowSearchUI()
	{
		// Ignored if the bar is already open, so the list is not shifted twice.
		if(m_objSearchUI.activeSelf)
			return;
		m_objSearchUI.SetActive(true);
		m_objLegionList.transform.localPosition = new Vector3(0, -62 , -1);
		
		UIPanel panel = m_objLegionList.transform.GetChild(0).GetComponent<UIPanel>();
		
		panel.clipRange = new Vector4(panel.clipRange.x,panel.clipRange.y, panel.clipRange.z, 310); 
		
		UIDraggablePanel scroll = m_objLegionList.transform.GetChild(0).GetComponent<UIDraggablePanel>();
		scroll.ResetPosition();
	}
	
	private void OnClickSearch()
	{
		//get input	
		UILabel label = m_objInputLabel.GetComponent<UILabel>();
		
		// An empty keyword shows SearchLegionTip and sends no request.
		if(label.text == string.Empty)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{   
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init("SearchLegionTip", "dialog_sclose");
			});
			
			return;
		}
		
		WWWForm form = new WWWForm();
        form.AddField("KeyWord", label.text);
        //post form
        HttpClient.Instance.Request("legion.php?do=Search", form, OnAckSearch);
		
		UISystem.Instance.ShowLoading(m_objControlTab);
	}
	//called while server has response
	private void OnAckSearch(Response res)
	{
		// Loading is closed first for every reply, as in OnAckApply.
		UISystem.Instance.OnLoadOK(m_objControlTab);
		
 		if (res.NetError || !res.Success)
            return;
		
		//no data
		if(res.Data["LegionInfos"].Count == 0 )
		{
			//show information
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{   
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init("NoLegionFound", "dialog_sclose");
			});
			
			return;
		}
		
		//clear
		Clear();
		
		//make panels
		m_objLegions = new GameObject[res.Data["LegionInfos"].Count];
		
		for(int i = 0 ; i < m_objLegions.Length ; i++)
		{
			m_objLegions[i] = Instantiate(m_objLegionPanelPrefab) as GameObject;			
			m_objLegions[i].name = "LegionPanel" + i.ToString() ;				
			m_objLegions[i].transform.parent = m_objLegionList.transform.GetChild (0).transform.GetChild (0).transform;			
			m_objLegions[i].transform.localScale = Vector3.one;
			m_objLegions[i].transform.localPosition = new Vector3(0, 0, -1);	
			
			LegionPanel panel = m_objLegions[i].GetComponent<LegionPanel>();				
			panel.Init (i, gameObject, res.Data["LegionInfos"][i]);			
		}
		
		m_objUIGrid = m_objLegionList.transform.GetChild (0).transform.GetChild (0).GetComponent<UIGrid>();		
		m_objUIGrid.Reposition ();
		
		GameClient.Instance.NextTick(RefreshLegionList);
	}
	
	public void HideButton()
	{
		m_objButtonApply.SetActive(false);
		m_objButtonCreate.SetActive(false);
		
		// With Apply and Create hidden, Search moves up to y -180. ActiveButton puts the other two
		// back and returns Search to -296.
		m_objButtonSearch.transform.localPosition = new Vector3(0, -180 , 0);
	}
	
	public void ActiveButton()
	{
		m_objButtonApply.SetActive(true);
		m_objButtonCreate.SetActive(true);
		
		m_objButtonSearch.transform.localPosition = new Vector3(0, -296 , 0);
	}
	/// <summary>
	/// Finds the first panel whose legion id matches and destroys it. The array slot is not
	/// cleared, but a destroyed object compares equal to null in Unity, so later scans skip it
	/// through the null check.
	/// </summary>
	public void DeleteLegion(string strlegionId)
	{
		if(m_objLegions == null)
			return;
			
		int search = -1;
		for(int i = 0 ; i < m_objLegions.Length ; i++)
		{
			if(m_objLegions[i] == null)
				continue;
			LegionPanel panel = m_objLegions[i].GetComponent<LegionPanel>();
			if(panel.GetLegionId() == strlegionId)
			{
				search = i;
				break;
			}
		}
		
		if(search != -1)	
			Destroy(m_objLegions[search]);
	}
}
