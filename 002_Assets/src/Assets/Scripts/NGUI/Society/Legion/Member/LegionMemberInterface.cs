/*
 * Shows the legion's member list as a scrolling grid that reuses a pool of ten rows, and lets the
 * player act on one selected member. Init sets button visibility from the player's own duty and
 * requests the member list. OnAckLegionMember rebuilds the pool from the response. Update then
 * recycles rows as the panel scrolls. Rows report clicks through SetSelect, which stores the
 * selected uid and nickname that the add-friend, transfer and kick actions send to the server.
 * After a transfer or kick succeeds, the list is requested again through the same callback.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 军团成员界面用区域物体;
/// </summary>
public class LegionMemberInterface:MonoBehaviour{
    /// <summary>
    /// UIGrid,成员规格区域
    /// </summary>
    public UIGrid m_objGrids;
    /// <summary>
    /// 成员Item封装
    /// </summary>
    private class Item
    {
        /// <summary>
        /// Data row this pooled object currently shows; it can run below 0 or past the member
        /// count, and such rows are hidden.
        /// </summary>
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    }
    /// <summary>
    /// 服务器返回的JS数据
    /// </summary>
    private JsonData m_JsData;
    /// <summary>
    /// 转让会长按钮
    /// </summary>
    public GameObject m_objChangeCapitalButton;
    /// <summary>
    /// 踢人按钮
    /// </summary>
    public GameObject m_objRejectButton;
    /// <summary>
    /// 选中者UID
    /// </summary>
    private string m_strSelectUdid;
    /// <summary>
    /// 选中者昵称
    /// </summary>
    private string m_strSelectNickName;
    /// <summary>
    /// 成员item链表
    /// </summary>
    private List<Item> m_objRecords = new List<Item>();
    /// <summary>
    /// ////////////////////////可视区域范围计算////////////////////////////
    /// </summary>
    private float m_fOrignalY;
    /// <summary>
    /// Panel Y seen on the previous frame; Update compares against it to tell the scroll direction.
    /// </summary>
    private float m_fLastY;
    private UIPanel m_objPanel;
    private UIDraggablePanel m_objDraggablePanel;
    private GameObject m_objTabControl;
    /// <summary>
    /// 是否转让会长
    /// </summary>
    private bool m_bChangeCapital;
    /// <summary>
    /// 初始化;
    /// </summary>
    /// <param name="tabControl">tab标签物体</param>
    public void Init(GameObject tabControl)
    {
        // Selection is cleared so the action buttons cannot act on a member chosen during an
        // earlier visit.
        m_strSelectUdid = null;
        m_strSelectNickName = null;
        // Only the three listed groups of duties set the buttons; any other duty value leaves them
        // as they already were.
        switch ((Utils.LegionDutyType)UserData.Instance.Legion.Duty)
        {
            case Utils.LegionDutyType.Capital:
                m_objChangeCapitalButton.SetActive(true);
                m_objRejectButton.SetActive(true);
                m_objChangeCapitalButton.SetActive(true);
                break;
            case Utils.LegionDutyType.Subcapital:
                m_objChangeCapitalButton.SetActive(false);
                m_objRejectButton.SetActive(true);
                break;
            case Utils.LegionDutyType.Chamberlain:
            case Utils.LegionDutyType.Manipular:
            case Utils.LegionDutyType.Centurion:
                m_objChangeCapitalButton.SetActive(false);
                m_objRejectButton.SetActive(false);
                break;
        }
        m_objTabControl = tabControl;
        HttpClient.Instance.Request("legion.php?do=GetMember", null, OnAckLegionMember);
        UISystem.Instance.ShowLoading(m_objTabControl);
		// The draggable panel is taken from the grid's parent, and the clipping UIPanel sits on
		// that same object; OnAckLegionMember and Update both depend on these two references.
		m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel> ();
		m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel> ();
    }
    /// <summary>
    /// 收到服务器端消息
    /// </summary>
    /// <param name="res"></param>
    private void OnAckLegionMember(Response res)
    {
        // The loading indicator is dismissed first, so it is hidden on both failure and success.
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if (res.NetError || !res.Success)
        {
            // On a network or server failure the tab control switches tabs and this view is
            // deactivated, so an empty list is never left on screen.
            LegionTabControl tabCtrl = m_objTabControl.GetComponent<LegionTabControl>();
            tabCtrl.ChangeTab();
            this.gameObject.SetActive(false);
            return;
        }
        m_strSelectUdid = null;
        m_strSelectNickName = null;
        //清除所有属性
        if (m_objRecords.Count !=0)
        {
            for (int i = 0; i < m_objRecords.Count; i++)
            {
                Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_objGrids.gameObject.transform.DetachChildren();
        }
        // The member array is kept so Update can later bind recycled rows to any index in it.
        m_JsData = res.Data["Members"];
        string path = "GUI/Society/legion/Member/LegionMemberPanel_chs";
        if (GameClient.Instance.m_strLanguage == "en")
        {
            path = "GUI/Society/legion/Member/LegionMemberPanel_en";
        }
        //预加载10个;
        for (int i = 0; i < 10; ++i)
        {
            ResourceSystem.Load(path, (UnityEngine.Object prefab) =>
            {
                if (prefab == null)
                {
                    DebugLog.LogWarning(path + " could not found!");
                    return;
                }
                GameObject new_child = Instantiate(prefab) as GameObject;
                new_child.transform.parent = m_objGrids.transform;
                new_child.transform.localPosition = new Vector3(0f, 0f, -1f);
                new_child.transform.localScale = UnityEngine.Vector3.one;
                new_child.name = i.ToString("00000");
                // Rows whose index has no member, for example rows 3 to 9 when there are 3
                // members, stay in the pool but are hidden.
                if (i < res.Data["Members"].Count)
                {
                    LegionMemberPanel Member = new_child.GetComponent<LegionMemberPanel>();
                    Member.Init(m_JsData[i], this.gameObject);
                }
                else
                {
                    new_child.SetActive(false);
                }
                Item add = new Item();
                add.m_n32Index = i;
                add.m_pobjGameObject = new_child;
                m_objRecords.Add(add);
            });
        }
        m_objGrids.Reposition();
        // Set by OnAckChangeCapital, so a list reload that follows a transfer also marks the tab
        // control dirty.
        if (m_bChangeCapital)
        {
            m_objTabControl.GetComponent<LegionTabControl>().SetDirty();
        }
		//计算可视区域范围
		m_objDraggablePanel.transform.localPosition = UnityEngine.Vector3.zero;
		m_objPanel.clipRange = new UnityEngine.Vector4(0f,0f,m_objPanel.clipRange.z,m_objPanel.clipRange.w);
		m_fOrignalY = m_objPanel.transform.localPosition.y;
		m_fLastY = m_objPanel.transform.localPosition.y;
    }
    /// <summary>
    /// 回收与刷新循环链表中的数据;
    /// </summary>
    void    Update()
    {
        // Recycling needs at least two pooled rows, because a moved row takes its index from the
        // row at the other end.
        if( m_objRecords.Count < 2 )
        {
            return;
        }
		int nIndex;
		// Panel Y grew, so the content moved up. nIndex is the first row that should stay pooled,
		// which keeps two rows above the top visible row. Example with cellHeight 100 and a 450
		// scroll: (int)4.5 = 4, minus 2 gives 2, so rows 0 and 1 move to the tail as rows 10 and
		// 11.
		if (m_fLastY < m_objPanel.transform.localPosition.y)
		{
			float fVer = m_objPanel.transform.localPosition.y - m_fOrignalY;	//可视区域改变距离
			nIndex = (int)(fVer / m_objGrids.cellHeight);       //可视区域改变距离对应数据
			m_fLastY = m_objPanel.transform.localPosition.y;
			nIndex -= 2;
			while ( m_objRecords[0].m_n32Index < nIndex)
			{	//移动头部物体到尾部
				Item Item = m_objRecords[0];
				m_objRecords.RemoveAt(0);
				Item.m_n32Index = m_objRecords[m_objRecords.Count-1].m_n32Index+1;

				m_objRecords.Add(Item);
				// Rows are placed by hand at -index × cellHeight rather than through Reposition,
				// which would lay them out in child order.
				Item.m_pobjGameObject.transform.localPosition = new Vector3(0,  - Item.m_n32Index * m_objGrids.cellHeight,0);

				if( Item.m_n32Index >= m_JsData.Count || Item.m_n32Index < 0)
				{
					Item.m_pobjGameObject.SetActive(false);
				}
				else
				{
					Item.m_pobjGameObject.SetActive(true);
					Item.m_pobjGameObject.GetComponent<LegionMemberPanel>().Init(m_JsData[Item.m_n32Index], this.gameObject);
					LegionMemberPanel tempPanel = Item.m_pobjGameObject.GetComponent<LegionMemberPanel>();
					// A recycled row may have shown the selected member before, so its highlight
					// is set again from the stored uid.
					if (tempPanel.GetUid() != m_strSelectUdid)
					{
						tempPanel.Cancel();
					}
					else
					{
						tempPanel.Active();
					}
				}
			}
		}
		else if (m_fLastY > m_objPanel.transform.localPosition.y)
		{
			float fVer = m_objPanel.transform.localPosition.y - m_fOrignalY;	//可视区域改变距离
			nIndex = (int)(fVer / m_objGrids.cellHeight);       //可视区域改变距离对应数据
			m_fLastY = m_objPanel.transform.localPosition.y;
			nIndex -= 2;
			nIndex += 10;
			while ( m_objRecords[m_objRecords.Count-1].m_n32Index > nIndex)
			{
				Item Item = m_objRecords[m_objRecords.Count-1];
				m_objRecords.RemoveAt(m_objRecords.Count-1);
				Item.m_n32Index = m_objRecords[0].m_n32Index - 1;
				m_objRecords.Insert(0,Item);
				Item.m_pobjGameObject.transform.localPosition = new Vector3(0,  - Item.m_n32Index * m_objGrids.cellHeight,0);

                if (Item.m_n32Index >= m_JsData.Count || Item.m_n32Index < 0)
				{
					Item.m_pobjGameObject.SetActive(false);
				}
				else
				{
					Item.m_pobjGameObject.SetActive(true);
					Item.m_pobjGameObject.GetComponent<LegionMemberPanel>().Init(m_JsData[Item.m_n32Index], this.gameObject);
					LegionMemberPanel tempPanel = Item.m_pobjGameObject.GetComponent<LegionMemberPanel>();
					if (tempPanel.GetUid() != m_strSelectUdid)
					{
						tempPanel.Cancel();
					}
					else
					{
						tempPanel.Active();
					}

				}
			}
		}
		// Also records Y when it did not change, so the next frame compares against the latest
		// position.
		m_fLastY = m_objPanel.transform.localPosition.y;
    }

    /// <summary>
    /// 通过Uid查找选择物体;
    /// </summary>
    /// <returns></returns>
    private GameObject findSelectGameObject(string uid)
    {
        // A null or empty uid finds nothing. Only rows currently in the pool are searched, so a
        // selected member scrolled out of the pool is not found.
        if (string.IsNullOrEmpty(uid))
            return null;
        for (int i = 0; i < m_objRecords.Count; i++)
        {
            if (m_objRecords[i] == null)
                continue;
            // GetUid is read from each row's bound JSON, so the match follows whatever data the
            // row shows right now.
            if (uid == m_objRecords[i].m_pobjGameObject.GetComponent<LegionMemberPanel>().GetUid())
            {
                return m_objRecords[i].m_pobjGameObject;
            }
        }
        return null;
    }
    /// <summary>
    /// 保存选择数据并取消intem-选择图片
    /// </summary>
    /// <param name="Uid"></param>
    /// <param name="nickname"></param>
    public void SetSelect(string Uid, string nickname)
    {
        // Clicking the already selected member changes nothing.
        if (Uid == m_strSelectUdid)
            return;
        //取消选择
        if (Uid != m_strSelectUdid
            && m_strSelectUdid != null)
        {
            //通过UID值查找到物体
            GameObject obj = findSelectGameObject(m_strSelectUdid);
            //取消选择
            if (obj)
            {
                // Only the previous row's highlight is cleared here; the clicked row highlights
                // itself before it calls this method.
                LegionMemberPanel panel = obj.GetComponent<LegionMemberPanel>();
                panel.Cancel();
            }

        }
        m_strSelectUdid = Uid;
        m_strSelectNickName = nickname;  
    }
    /// <summary>
    /// 添加好友按钮;
    /// </summary>
    void OnClickAddFriend()
    {
        // With no member selected, or with the player selecting themself, a message box is shown
        // instead of sending the friend request.
        if (string.IsNullOrEmpty(m_strSelectUdid))
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
            {
                Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
                alpha.Init("Record_Friend", "dialog_sclose");
            });
            return;
        }
        if (m_strSelectUdid == UserData.Instance.Info.UID)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
            {
                Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
                alpha.Init("CannotAddSelf", "dialog_sclose");
            });
            return;
        }
        WWWForm WWWData = new WWWForm();
        WWWData.AddField("FUid", m_strSelectUdid);
        HttpClient.Instance.Request("friend.php?do=Apply", WWWData, OnAckAddFriend);
        UISystem.Instance.ShowLoading(m_objTabControl);
    }
    /// <summary>
    /// 申请成为好友回包;
    /// </summary>
    /// <param name="res"></param>
    private void OnAckAddFriend(Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if (res.NetError || !res.Success)
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
        {
            Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
            alpha.Init("havesendapplay", "dialog_sclose");
        });
    }
    /// <summary>
    /// 转让会长点击;
    /// </summary>
    void OnClickChangeCapital()
    {
        if (string.IsNullOrEmpty(m_strSelectUdid))
            return;
        // The selected nickname is inserted into the confirmation text. ChangeCapital runs with
        // the dialog's result, and 1 means confirm.
        string[] strReplace= {   m_strSelectNickName  };
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", (layer) =>
        {
            Agree_Cancel_MsgBox agreeCancel = layer.GetComponent<Agree_Cancel_MsgBox>();
            agreeCancel.Init("resellTip");
            agreeCancel.Format(strReplace);
            agreeCancel.SetCallback(ChangeCapital);
        });

    }
    /// <summary>
    /// 确定转让会长;
    /// </summary>
    /// <param name="ret"></param>
    private void ChangeCapital(int ret)
    {
        if (ret == 1)
        {
            WWWForm WWWData = new WWWForm();
            // Sends the uid selected at confirm time; the selection is not cleared here.
            WWWData.AddField("TransferUid", m_strSelectUdid);
            HttpClient.Instance.Request("legion.php?do=Transfer", WWWData, OnAckChangeCapital);
            UISystem.Instance.ShowLoading(m_objTabControl);
        }
    }
    /// <summary>
    /// 转让会长返回
    /// </summary>
    /// <param name="res"></param>
    private void OnAckChangeCapital(Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if (res.NetError || !res.Success)
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
        {
            Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
            alpha.Init("TransferAdmin", "dialog_sclose");
        });
        //刷新军团列表
        HttpClient.Instance.Request("legion.php?do=GetMember", null, OnAckLegionMember);
        UISystem.Instance.ShowLoading(m_objTabControl);
        m_bChangeCapital = true;
    }
    /// <summary>
    /// 踢人按钮消息
    /// </summary>
    void OnClickReject()
    {
        if (string.IsNullOrEmpty(m_strSelectUdid))
            return;
        // Same confirm flow as a transfer, but with the kick prompt and RejectPlayer as the
        // callback.
        string[] strReplace= {   m_strSelectNickName  };
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", (layer) =>
        {
            Agree_Cancel_MsgBox agreeCancel = layer.GetComponent<Agree_Cancel_MsgBox>();
            agreeCancel.Init("blackTip");
            agreeCancel.Format(strReplace);
            agreeCancel.SetCallback(RejectPlayer);
        });
    }
    /// <summary>
    /// 确认踢人
    /// </summary>
    /// <param name="ret"></param>
    private void RejectPlayer(int ret)
    {
        if (ret == 1)
        {
            WWWForm WWWData = new WWWForm();
            WWWData.AddField("OutUid", m_strSelectUdid);
            HttpClient.Instance.Request("legion.php?do=Out", WWWData, OnAckRejectPlayer);
            UISystem.Instance.ShowLoading(m_objTabControl);
        }
    }
    /// <summary>
    /// 服务器成功踢人回包
    /// </summary>
    /// <param name="res"></param>
    private void OnAckRejectPlayer(Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if (res.NetError || !res.Success)
        {
            return;
        }
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
        {
            Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
            alpha.Init("MakeOutTip", "dialog_sclose");
        });
        //刷新军团列表
        HttpClient.Instance.Request("legion.php?do=GetMember", null, OnAckLegionMember);
        // Reloading the list rebuilds every row and clears the selection, so the removed member
        // disappears.
        UISystem.Instance.ShowLoading(m_objTabControl);
    }
    /// <summary>
    /// 返回
    /// </summary>
    void OnClickBack()
    {
        UISystem.Instance.Backward(m_objTabControl);
    }
}
