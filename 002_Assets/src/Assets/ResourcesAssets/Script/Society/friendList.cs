/*
 * Runs the friends screen. On load it asks for user info and for the friend list, and each
 * response handler reports to isOK, which fills the count label and ends loading only once both
 * have arrived. The list uses a fixed pool of ten rows. Update recycles these rows as the panel
 * scrolls and rebinds each moved row to the friend at its new index in m_JsData. Update also runs
 * the batch send and get energy jobs, one request at a time, each waiting for OnAckSend or
 * OnAckGet before the next. Refresh removes the rows and asks for both data sets again, so the
 * screen is rebuilt through the same handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class friendList : MonoBehaviour
{
  /// <summary>
  /// Pairs a pooled row with the list index it currently shows. Update rewrites the index when it
  /// recycles the row. The index may run past the data or below zero, and then the row is hidden.
  /// </summary>
  private class Item
  {
    public int m_n32Index;
    public GameObject m_pobjGameObject;
  }

  public GameObject m_objFriendPanel;
  public UIGrid m_objGrids;
  public GameObject m_objLabelFriendCnt;
  public GameObject m_objNoticeButton;
  public GameObject m_objLabel_newPrefab;
  public GameObject m_objNoticeButtonBackground;
  public GameObject m_objGetButton;
  public GameObject m_objSendButton;
  public GameObject m_objInviteBtn;

  public StringIDLabel m_strLabelFriendCnt;

  private GameObject m_objNewFriendNoticeLabel;
  /// <summary>
  /// Keeps the send loop in Update to one request in flight. It is cleared when a request goes out
  /// and set again by a successful OnAckSend.
  /// </summary>
  private bool m_bNextSendFriend = true;
  /// <summary>
  /// Does the same for the get loop, and is set again by a successful OnAckGet.
  /// </summary>
  private bool m_bNextGetFriend = true;
  /// <summary>
  /// Uids still to be sent to. The head of the list is the target of the current request and is
  /// removed on success.
  /// </summary>
  private List<string> m_listSendfriends = new List<string>();
  /// <summary>
  /// Uids still to get energy from, used head-first like the send list.
  /// </summary>
  private List<string> m_listGetfriends = new List<string>();
  /// <summary>
  /// Uids of all friends from the last friend list response, in response order. Both batch lists
  /// are copied from it.
  /// </summary>
  private List<string> friendsList = new List<string>();

  private UIGrid m_ObjUIGrid;
  /// <summary>
  /// Rows in display order: the first item has the lowest index and the last the highest. Update
  /// relies on this order to recycle from either end.
  /// </summary>
  private List<Item> m_objRecords = new List<Item>();

  private UIPanel m_objPanel;
  private UIDraggablePanel m_objDraggablePanel;

  /// <summary>
  /// True while a batch send runs. Update checks it every frame.
  /// </summary>
  private bool m_bInSend = false;
  private bool m_bInGet = false;

  /// <summary>
  /// Arms OnRefresh so that its next call rebuilds the list.
  /// </summary>
  public void setRefresh(bool flag)
  {
    m_bRefresh = flag;
  }

  /// <summary>
  /// Each flag records that its response has arrived in the current load round. isOK clears both
  /// once the pair is complete.
  /// </summary>
  private bool m_bReceiveUserInfoFirst = false;
  private bool m_bReceiveFriendsFirst = false;

  /// <summary>
  /// Keeps the screen in its loading state until isOK calls OnLoadOK, then fires both requests. The
  /// draggable panel is the grid's parent, and the UIPanel on that object gives the clip range and
  /// scroll position that Update reads.
  /// </summary>
  void OnLoad(UISystem.LoadOperation op)
  {
    op.bInLoading = true;

    m_ObjUIGrid = m_objGrids.GetComponent<UIGrid>();

    UserData.Instance.RequestUserInfo();
    UserData.Instance.RequestFriendList();

    m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
    m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();
  }

  /// <summary>
  /// On failure it both ends loading and backs out, so the screen is not left stuck in loading. A
  /// missing Info backs out without ending loading.
  /// </summary>
  void OnGetUserInfo(Response res)
  {
    if (res.NetError || !res.Success)
    {
      UISystem.Instance.OnLoadOK(gameObject);
      UISystem.Instance.Backward(gameObject);

      return;
    }

    if (null == UserData.Instance.Info)
    {
      UISystem.Instance.Backward(gameObject);
      return;
    }

    // Shows a badge on the notice button when friend applications are pending. OnClickNoticeButton
    // destroys the badge.
    if (UserData.Instance.Info.FriendApplyNum > 0)
    {
      m_objNewFriendNoticeLabel = Instantiate(m_objLabel_newPrefab) as GameObject;
      m_objNewFriendNoticeLabel.transform.parent = m_objNoticeButton.transform;
      m_objNewFriendNoticeLabel.transform.localScale = Vector3.one;
      m_objNewFriendNoticeLabel.transform.localPosition = new Vector3(0, 0, -1);
    }

    // Only the first user info response of a round reports to isOK.
    if (m_bReceiveUserInfoFirst == false)
    {
      m_bReceiveUserInfoFirst = true;
      isOK();
    }
  }

  /// <summary>
  /// Friends array from the last friend list response. Update reads its Count and its entries when
  /// it binds recycled rows.
  /// </summary>
  private JsonData m_JsData;

  /// <summary>
  /// Builds a pool of ten rows under the grid whatever the friend count. Rows for the first
  /// FriendCnt friends are bound, and the rest stay hidden until scrolling gives them an index
  /// inside the data. With 4 friends, rows 0 to 3 show and rows 4 to 9 are hidden.
  /// </summary>
  void OnGetUserFriends(Response res)
  {
    if (res.NetError || !res.Success)
    {
      UISystem.Instance.OnLoadOK(gameObject);
      UISystem.Instance.Backward(gameObject);

      return;
    }
    m_JsData = res.Data["Friends"];
    for (int i = 0; i < 10; ++i)
    {
      GameObject obj = Instantiate(m_objFriendPanel) as GameObject;
      obj.transform.parent = m_objGrids.transform;
      obj.transform.localScale = Vector3.one;
      obj.transform.localPosition = new Vector3(0, 0, -1);
      // Zero-padded names, such as 00003, sort as strings in the same order as the row indices.
      obj.name = i.ToString("00000");
      if (i < UserData.Instance.Friends.FriendCnt)
      {
        friendPanelControl_blue component = obj.GetComponent<friendPanelControl_blue>();
        if (component != null)
        {
          component.Init(res.Data["Friends"][i]["Uid"].ToString(), gameObject);
        }
      }
      else
      {
        obj.SetActive(false);
      }
      Item item = new Item();
      item.m_n32Index = i;
      item.m_pobjGameObject = obj;
      m_objRecords.Add(item);
    }

    // Collects every friend's uid, not only the ten bound rows, as input for the batch send and
    // get actions.
    friendsList.Clear();
    for (int i = 0; i < UserData.Instance.Friends.FriendCnt; ++i)
    {
      friendsList.Add(res.Data["Friends"][i]["Uid"].ToString());
    }

    m_ObjUIGrid.Reposition();

    // Moves the scroll view back to its start. The panel offset and the clip offset go to zero,
    // and the clip size is kept.
    m_objDraggablePanel.transform.localPosition = Vector3.zero;
    m_objPanel.clipRange = new Vector4(0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);

    // The scroll origin and the last seen position both start at the current panel y, so Update
    // sees no movement until the panel moves.
    m_fOrignalY = m_objPanel.transform.localPosition.y;
    m_fLastY = m_objPanel.transform.localPosition.y;

    if (m_bReceiveFriendsFirst == false)
    {
      m_bReceiveFriendsFirst = true;
      isOK();
    }

    else
    {
      // Reached when the friend list arrives a second time in a round before user info, so only
      // the count label is updated.
      UILabel objLabelFriendCnt = m_objLabelFriendCnt.GetComponent<UILabel>();
      objLabelFriendCnt.text = UserData.Instance.Friends.FriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax.ToString();
    }

  }

  /// <summary>
  /// Finishes loading once both responses of a round are in. It fills the count label as friends
  /// over maximum, for example 7/50, calls OnLoadOK, and clears both flags so a later Refresh
  /// starts a new round.
  /// </summary>
  void isOK()
  {

    if (m_bReceiveUserInfoFirst == true &&
        m_bReceiveFriendsFirst == true)
    {
      UILabel objLabelFriendCnt = m_objLabelFriendCnt.GetComponent<UILabel>();
      objLabelFriendCnt.text = UserData.Instance.Friends.FriendCnt.ToString() + "/" + UserData.Instance.Info.FriendCountMax.ToString();


      UISystem.Instance.OnLoadOK(gameObject);
      m_bReceiveUserInfoFirst = false;
      m_bReceiveFriendsFirst = false;
    }
  }

  //刷新成功后调用此方法刷新页面
  void OnRefresh(UISystem.LoadOperation op)
  {
    // Runs once for each setRefresh(true), because the flag is cleared afterwards.
    if (m_bRefresh)
    {
      Refresh();
      m_bRefresh = false;
      op.bInLoading = true;
    }
  }

  //刷新列表
  private bool m_bRefresh = false;
  /// <summary>
  /// Destroys every pooled row, empties the record list and detaches anything left under the grid.
  /// It then asks again for the friend list and user info, and OnGetUserFriends builds a new pool
  /// of ten.
  /// </summary>
  void Refresh()
  {
    if (0 != m_objRecords.Count)
    {
      for (int i = 0; i < m_objRecords.Count; i++)
        Destroy(m_objRecords[i].m_pobjGameObject);
      m_objRecords.Clear();
      m_objGrids.gameObject.transform.DetachChildren();
    }

    UserData.Instance.RequestFriendList();
    UserData.Instance.RequestUserInfo();
  }

  /// <summary>
  /// Panel y when the list was built, which is the zero point for scroll distance. m_fLastY holds
  /// the y from the previous frame and gives the scroll direction.
  /// </summary>
  private float m_fOrignalY = 0;
  private float m_fLastY = 0;
  //循环队列的实现
  void Update()
  {
    // Recycling needs at least two rows, because a moved row takes its new index from the row at
    // the other end.
    if (2 <= m_objRecords.Count)
    {
      // The panel rose, so the list moved toward later rows. The number of cells scrolled, minus a
      // margin of two, is the lowest index to keep, and rows below it move to the end. With
      // cellHeight 100 and a rise of 500, MovedCells is 5 - 2 = 3, so rows 0, 1 and 2 become 10,
      // 11 and 12.
      if (m_fLastY < m_objPanel.transform.localPosition.y)
      {
        float MoveY = m_objPanel.transform.localPosition.y - m_fOrignalY;
        int MovedCells = (int)(MoveY / m_objGrids.cellHeight);
        m_fLastY = m_objPanel.transform.localPosition.y;
        MovedCells -= 2;
        while (m_objRecords[0].m_n32Index < MovedCells)
        {
          Item temp = m_objRecords[0];
          m_objRecords.RemoveAt(0);
          temp.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
          m_objRecords.Add(temp);

          // Rows go downward one cellHeight per index, so index 12 with a height of 100 sits at y
          // -1200.
          temp.m_pobjGameObject.transform.localPosition = new Vector3(0, -temp.m_n32Index * m_objGrids.cellHeight, 0);
          // An index outside the data, past the end or below zero, leaves the row hidden and
          // unbound.
          if (temp.m_n32Index >= m_JsData.Count || temp.m_n32Index < 0)
          {
            temp.m_pobjGameObject.SetActive(false);
          }
          else
          {
            temp.m_pobjGameObject.SetActive(true);
            temp.m_pobjGameObject.GetComponent<friendPanelControl_blue>().Init(m_JsData[temp.m_n32Index]["Uid"].ToString(), gameObject);
          }
        }//end while
      }
      else if (m_fLastY > m_objPanel.transform.localPosition.y)
      {
        // The panel dropped, so the list moved back. The highest index to keep is the cells
        // scrolled minus two plus the pool size of ten, and rows above it move to the front. At an
        // offset of 300 with rows 3 to 12, the limit is 3 - 2 + 10 = 11, so row 12 becomes 2 and
        // the window becomes 2 to 11.
        float MoveY = (m_objPanel.transform.localPosition.y - m_fOrignalY);
        int MovedCells = (int)(MoveY / m_objGrids.cellHeight);
        m_fLastY = m_objPanel.transform.localPosition.y;
        MovedCells -= 2;
        MovedCells += 10;
        while (m_objRecords[m_objRecords.Count - 1].m_n32Index > MovedCells)
        {
          Item temp = m_objRecords[m_objRecords.Count - 1];
          m_objRecords.RemoveAt(m_objRecords.Count - 1);
          temp.m_n32Index = m_objRecords[0].m_n32Index - 1;
          m_objRecords.Insert(0, temp);

          temp.m_pobjGameObject.transform.localPosition = new Vector3(0, -temp.m_n32Index * m_objGrids.cellHeight, 0);
          if (temp.m_n32Index >= m_JsData.Count || temp.m_n32Index < 0)
          {
            temp.m_pobjGameObject.SetActive(false);
          }
          else
          {
            temp.m_pobjGameObject.SetActive(true);
            temp.m_pobjGameObject.GetComponent<friendPanelControl_blue>().Init(m_JsData[temp.m_n32Index]["Uid"].ToString(), gameObject);
          }
        }//end while
      }
      // Stored every frame, moved or not, so the next comparison is against this frame.
      m_fLastY = m_objPanel.transform.localPosition.y;
    }

    #region
    // The batch send stops when its counter equals 20 or when no uids remain. In both cases the
    // finish box shows and the list reloads. Otherwise a new request goes out only after the
    // previous one has been acknowledged.
    if (m_bInSend)
    {
      if (pressSendCount == 20)
      {
        SendFinishNotice();

        m_bInSend = false;
        Refresh();
        return;
      }
      if (0 == m_listSendfriends.Count)
      {
        m_bInSend = false;
        SendFinishNotice();
        Refresh();
        return;
      }

      if (m_bNextSendFriend == true)
      {
        m_bNextSendFriend = false;

        DoSendEnergy();
      }
    }
    #endregion
    #region
    // The batch get works the same way, with 12 in place of 20.
    if (m_bInGet)
    {
      if (pressGetCount == 12)
      {
        GetFinishNotice();

        m_bInGet = false;
        Refresh();
        return;
      }
      if (0 == m_listGetfriends.Count)
      {
        m_bInGet = false;
        GetFinishNotice();

        Refresh();
        return;
      }

      if (m_bNextGetFriend == true)
      {
        m_bNextGetFriend = false;

        DoGetEnergy();
      }
    }
    #endregion
  }

  /// <summary>
  /// Shows the yijianlingqu box with the VIP level plus 12 as its value, so VIP level 3 shows 15.
  /// </summary>
  void GetFinishNotice()
  {
    int n32VipLevel = int.Parse(UserData.Instance.Info.VipLevel);
    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer)
    {
      Alpha_MsgBox obj = layer.GetComponent<Alpha_MsgBox>();
      obj.Init("yijianlingqu", "dialog_sclose");
      string[] values = new string[1];
      values[0] = (n32VipLevel + 12).ToString();
      obj.setFormatInfo(values);
    });
  }

  /// <summary>
  /// Shows the yijianzengsong box with the VIP level plus 20, so VIP level 3 shows 23.
  /// </summary>
  void SendFinishNotice()
  {
    int n32VipLevel = int.Parse(UserData.Instance.Info.VipLevel);
    UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer)
    {
      Alpha_MsgBox obj = layer.GetComponent<Alpha_MsgBox>();
      obj.Init("yijianzengsong", "dialog_sclose");
      string[] values = new string[1];
      values[0] = (n32VipLevel + 20).ToString();
      obj.setFormatInfo(values);
    });
  }

  /// <summary>
  /// Posts a get request for the uid at the head of m_listGetfriends and shows the loading overlay.
  /// OnAckGet handles the reply.
  /// </summary>
  void DoGetEnergy()
  {
    WWWForm form = new WWWForm();
    form.AddField("Fid", m_listGetfriends[0].ToString());

    HttpClient.Instance.Request("fenergy.php?do=GetFEnergy", form, OnAckGet);
    UISystem.Instance.ShowLoading(null);
  }

  /// <summary>
  /// Posts a send request for the head of m_listSendfriends. OnAckSend handles the reply.
  /// </summary>
  void DoSendEnergy()
  {
    WWWForm form = new WWWForm();
    form.AddField("Fid", m_listSendfriends[0].ToString());

    HttpClient.Instance.Request("fenergy.php?do=SendFEnergy", form, OnAckSend);
    UISystem.Instance.ShowLoading(null);
  }

  void OnClickInviteButton()
  {
    UISystem.Instance.CreateLayer("Society/friend/InviteFriendInterface");
  }

  void OnClickSearchButton()
  {
    UISystem.Instance.CreateLayer("Society/friend/SearchFriendInterface",
        delegate (GameObject layer)
        {
          friendSearchInterface obj = layer.GetComponent<friendSearchInterface>();
          obj.init(gameObject);
        });
  }

  /// <summary>
  /// Removes the badge and zeros the pending count in the local user info before the apply screen
  /// opens. This screen is passed to that screen as its parent.
  /// </summary>
  void OnClickNoticeButton()
  {
    if (m_objNewFriendNoticeLabel)
    {
      Destroy(m_objNewFriendNoticeLabel);
    }

    if (UserData.Instance.Info != null)
    {
      UserData.Instance.Info.FriendApplyNum = 0;
    }

    UISystem.Instance.CreateLayer("Society/friend/FriendApplyInterface",
      delegate (GameObject layer)
      {
        FriendApplyInterface obj = layer.GetComponent<FriendApplyInterface>();
        obj.init(gameObject);
      });
  }

  /// <summary>
  /// Starts as the number of friends with EnergySurplus false when the batch began, and grows by
  /// one for each successful get. Update ends the batch when it equals 12.
  /// </summary>
  private int pressGetCount = 0;
  /// <summary>
  /// Only card users can run the batch. The uid list is copied, and friends with EnergySurplus
  /// false are removed and counted. If any uid has no Friend record, the click does nothing
  /// further. If every friend was removed, the meiyoutililingqu box shows; otherwise the Update
  /// loop starts.
  /// </summary>
  void OnClickGetButton()
  {
    if (!UserData.Instance.Info.isCardUser)
    {
      UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer)
      {
        Alpha_MsgBox obj = layer.GetComponent<Alpha_MsgBox>();
        obj.Init("notOpenAutoClearMaze", "dialog_sclose");
      });
      return;
    }
    pressGetCount = 0;
    m_listGetfriends.Clear();

    for (int i = 0; i < friendsList.Count; ++i)
    {
      m_listGetfriends.Add(friendsList[i]);
    }

    for (int i = 0; i < m_listGetfriends.Count; i++)
    {
      Friend temp = UserData.Instance.Friends.GetFriend(m_listGetfriends[i].ToString());
      if (null == temp)
      {
        return;
      }
      if (!temp.EnergySurplus)
      {
        ++pressGetCount;
        // i steps back so the element that shifted into this slot is not skipped.
        m_listGetfriends.RemoveAt(i);
        i--;
      }
    }

    if (pressGetCount == UserData.Instance.Friends.FriendCnt)
    {
      UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer)
      {
        Alpha_MsgBox obj = layer.GetComponent<Alpha_MsgBox>();
        obj.Init("meiyoutililingqu", "dialog_sclose");
      });
      return;
    }

    m_bInGet = true;
    m_bNextGetFriend = true;
  }

  /// <summary>
  /// A failure ends the batch and reloads the list. On success the head uid is dropped, the count
  /// grows by one, and Update may send the next request.
  /// </summary>
  void OnAckGet(Response res)
  {
    UISystem.Instance.OnLoadOK(null);

    if (!res.Success || res.NetError)
    {
      m_bInGet = false;
      Refresh();
      return;
    }

    pressGetCount++;
    m_listGetfriends.RemoveAt(0);
    m_bNextGetFriend = true;
  }

  /// <summary>
  /// Plays the same role as pressGetCount for sending; Update compares it with 20.
  /// </summary>
  private int pressSendCount = 0;
  /// <summary>
  /// Works like OnClickGetButton but filters on EnergySend.
  /// </summary>
  void OnClickSendButton()
  {
    if (!UserData.Instance.Info.isCardUser)
    {
      UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer)
      {
        Alpha_MsgBox obj = layer.GetComponent<Alpha_MsgBox>();
        obj.Init("notOpenAutoClearMaze", "dialog_sclose");
      });
      return;
    }
    m_listSendfriends.Clear();

    for (int i = 0; i < friendsList.Count; ++i)
    {
      m_listSendfriends.Add(friendsList[i]);
    }


    pressSendCount = 0;
    for (int i = 0; i < m_listSendfriends.Count; i++)
    {
      Friend temp = UserData.Instance.Friends.GetFriend(m_listSendfriends[i].ToString());
      if (null == temp)
      {
        return;
      }
      if (!temp.EnergySend)
      {
        ++pressSendCount;
        m_listSendfriends.RemoveAt(i);
        i--;
      }
    }

    // Every friend was removed. With a count of at most 20 the tilizengsongwanbi box shows. Above
    // 20 the zengsongshangxian box shows with the VIP level plus 20, so VIP level 2 shows 22.
    if (pressSendCount == UserData.Instance.Friends.FriendCnt)
    {
      if (pressSendCount <= 20)
      {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer)
        {
          Alpha_MsgBox obj = layer.GetComponent<Alpha_MsgBox>();
          obj.Init("tilizengsongwanbi", "dialog_sclose");
        });
      }
      else
      {

        int n32VipLevel = int.Parse(UserData.Instance.Info.VipLevel);
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer)
        {
          Alpha_MsgBox obj = layer.GetComponent<Alpha_MsgBox>();
          obj.Init("zengsongshangxian", "dialog_sclose");
          string[] values = new string[1];
          values[0] = (n32VipLevel + 20).ToString();
          obj.setFormatInfo(values);
        });
      }
      return;
    }
    m_bInSend = true;
    m_bNextSendFriend = true;
  }

  /// <summary>
  /// Handles a send reply the same way OnAckGet handles a get reply.
  /// </summary>
  void OnAckSend(Response res)
  {
    UISystem.Instance.OnLoadOK(null);

    if (!res.Success || res.NetError)
    {
      m_bInSend = false;
      Refresh();
      return;
    }

    pressSendCount++;
    m_listSendfriends.RemoveAt(0);
    m_bNextSendFriend = true;
  }

  void OnClickBack()
  {
    UISystem.Instance.Backward(gameObject);
  }
}
