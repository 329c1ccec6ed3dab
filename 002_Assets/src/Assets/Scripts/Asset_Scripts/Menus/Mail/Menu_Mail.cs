/*
 * Runs the mail menu: it lists the player's tickets from the server, opens one in a detail view,
 * and can mark it read, delete it or delete all. OnLoad requests the list, and OnAckGetTickets
 * builds one MailRecord per entry while counting unread ones. A row click calls ShowContent and
 * then SetRead; ShowContent stores the open record in m_objOpeanMail, which the read and delete
 * paths then use. Leaving from the list writes the unread count to UserData. Delete-all destroys
 * every row and requests the list again, reusing OnAckGetTickets to rebuild it.
 */
using UnityEngine;
using LitJson;


public class Menu_Mail : MonoBehaviour
{
    public GameObject m_objMailRecordPrefab;
    public UIGrid m_objListGrids;
    public GameObject m_objMailRecordList;
    public GameObject m_objContentTitleBackground;
    public GameObject m_objDetailObj;
    public StringIDLabel m_objDetailContent;
    public StringIDLabel m_objTitle;
    public GameObject m_objContentBackground;
    public GameObject m_objComplaintPrefab;
    public UISprite m_uiSpriteButtonBackground1;
    public UIDraggablePanel m_objDraagablePanel;
    /// <summary>
    /// Shown for "chs" and "cht", hidden for "en"; for other languages its prefab state is kept.
    /// </summary>
    public GameObject m_obj;

    public UIButton m_objDeleteAll;

    private MailRecord m_objOpeanMail;
    /// <summary>
    /// Starts as the number of rows with status "0", drops when an unread mail is read or deleted,
    /// and is copied to UserData.Instance.Info.NewEmail when the menu closes.
    /// </summary>
    private int m_n32NewMailCnt;


    /// <summary>
    /// Holds the row objects in server order; a deleted row's slot is set to null rather than
    /// removed.
    /// </summary>
    private GameObject[] mails;

    void OnLoad(UISystem.LoadOperation op)
    {
        // The menu stays in loading until OnAckGetTickets calls OnLoadOK.
        op.bInLoading = true;
        HttpClient.Instance.Request("ticket.php?do=GetTicket", null, OnAckGetTickets);

        if (GameClient.Instance.m_strLanguage == "chs")
        {
            m_obj.SetActive(true);
        }
        else if (GameClient.Instance.m_strLanguage == "cht")
        {
            m_obj.SetActive(true);
        }
        else if (GameClient.Instance.m_strLanguage == "en")
        {
            m_obj.SetActive(false);
            // For "en", both detail labels switch to a font loaded through HTMLEngine at its
            // default size.
            HTMLEngine.NGUI.NGUIFont font = HTMLEngine.HtEngine.Device.LoadFont("Font_msyh_entai", HTMLEngine.HtEngine.DefaultFontSize, false, false) as HTMLEngine.NGUI.NGUIFont;

            m_objTitle.font = font.uiFont;
            m_objDetailContent.font = font.uiFont;
        }
    }

    void OnAckGetTickets(Response res)
    {
        // Reset here because this handler also rebuilds the list after delete-all.
        m_n32NewMailCnt = 0;

        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            // If the list request fails, the whole menu closes.
            UISystem.Instance.Backward(gameObject);
            return;
        }

        mails = new GameObject[res.Data.Count];

        for (int i = 0; i < res.Data.Count; ++i)
        {
            mails[i] = Instantiate(m_objMailRecordPrefab) as GameObject;
            mails[i].transform.parent = m_objListGrids.gameObject.transform;
            mails[i].transform.localScale = Vector3.one;
            mails[i].transform.localPosition = new Vector3(0, 0, 0);
            mails[i].name = i.ToString("0000");

            if (res.Data[i]["Status"].ToString() == "0")
            {
                m_n32NewMailCnt++;
            }

             // Passes the menu's own GameObject so the row can call ShowContent and SetRead on it.
             mails[i].GetComponent<MailRecord>().Init(res.Data[i], gameObject);

        }

        m_objListGrids.Reposition();
        RefreshList();
    }

    void RefreshList()
    {
        m_objDraagablePanel.ResetPosition();
        m_objListGrids.Reposition();
    }

    public void ShowContent(MailRecord obj, string content, string title)
    {
        m_objOpeanMail = obj;

        m_objMailRecordList.SetActive(false);
        m_objDetailObj.SetActive(true);
        // Line breaks are doubled first, then each "<br>" becomes a break plus two spaces:
        // "a<br>b" becomes "a\r\n  b".
        m_objDetailContent.text = content.Replace("\r\n", "\r\n\r\n");
        m_objDetailContent.text = m_objDetailContent.text.Replace("<br>", "\r\n  ");
        // The shared button's sprite changes because OnClickComplaintOrDel deletes in the detail
        // view and opens the complaint form from the list.
        m_uiSpriteButtonBackground1.spriteName = "round_shanchu";
        m_objTitle.text = title;
        

        GameClient.Instance.NextTick(new Callback(ResetContentPos));
    }

    void Update()
    {
        if (m_objDetailObj.activeSelf)
        {
            // The label's offset from the background is subtracted on both sides. A background 600
            // wide at x 0 with the label at x 30 gives 600 - 60 = 540.
            m_objDetailContent.lineWidth = (int)(m_objContentBackground.transform.localScale.x - (m_objDetailContent.gameObject.transform.localPosition.x - m_objContentBackground.gameObject.transform.localPosition.x) * 2);

            BoxCollider collider = m_objDetailContent.transform.gameObject.GetComponent<BoxCollider>();
            collider.size = new Vector3(m_objContentBackground.transform.localScale.x / m_objDetailContent.transform.localScale.x, m_objDetailContent.relativeSize.y * m_objDetailContent.transform.localScale.y, collider.size.z);
            collider.center = new Vector3(collider.size.x / 2, -collider.size.y / 2, collider.center.z);

            // The title strip follows the content background's width.
            m_objContentTitleBackground.transform.localScale = new Vector3(m_objContentBackground.transform.localScale.x, m_objContentTitleBackground.transform.localScale.y, m_objContentTitleBackground.transform.localScale.z);
        }
    }

    void ResetContentPos()
    {
        // Resets the detail panel, re-lays the grid and resets the list panel. This lets one
        // callback serve both opening a mail and deleting one.
        m_objDetailContent.gameObject.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        m_objListGrids.Reposition();
        m_objListGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    /// <summary>
    /// Relies on m_objOpeanMail being set, which ShowContent does before MailRecord calls this.
    /// Only an unread mail lowers the count and sends ReadTicket. The status flips locally before
    /// the reply arrives, and OnAckRead only clears loading.
    /// </summary>
    public void SetRead()
    {
        if (m_objOpeanMail.GetStatus() == "0")
        {
            m_n32NewMailCnt--;
            m_objOpeanMail.ChangeStatus("1");

            WWWForm form = new WWWForm();
            form.AddField("TicketPostId", m_objOpeanMail.GetTicketId());

            HttpClient.Instance.Request("ticket.php?do=ReadTicket", form, OnAckRead);

            UISystem.Instance.ShowLoading(gameObject);
        }
    }

    void OnClickBack()
    {
        // From the detail view, Back returns to the list and forgets the open mail; from the list
        // it saves the unread count and leaves.
        if (m_objDetailObj.activeSelf)
        {
            m_objMailRecordList.SetActive(true);
            m_objDetailObj.SetActive(false);
            m_uiSpriteButtonBackground1.spriteName = "round_wanjiashensu";
            m_objDetailContent.text = string.Empty;
            m_objTitle.text = string.Empty;
            m_objOpeanMail = null;
            m_objDeleteAll.gameObject.SetActive(true);
        }
        else
        {
            UserData.Instance.Info.NewEmail = m_n32NewMailCnt;
            UISystem.Instance.Backward(gameObject);
        }
    }

    void OnAckRead(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
    }

    void OnClickComplaintOrDel()
    {
        if (m_objDetailObj.activeSelf)
        {
            // In the detail view this deletes the open mail.
            WWWForm form = new WWWForm();
            form.AddField("TicketPostId", m_objOpeanMail.GetTicketId());

            HttpClient.Instance.Request("ticket.php?do=DelTicket", form, OnAckDel);

            UISystem.Instance.ShowLoading(gameObject);
        }
        else
        {
            GameObject obj = Instantiate(m_objComplaintPrefab) as GameObject;
            obj.transform.parent = gameObject.transform;
            obj.transform.localScale = Vector3.one;
            // The complaint prefab becomes a child of this menu, offset -15 on z.
            obj.transform.localPosition = new Vector3(0, 0, -15);
        }
    }

    void OnAckDel(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        // On failure the detail view stays open on the same mail.
        if (res.NetError || !res.Success)
        {
            return;
        }

        m_objMailRecordList.SetActive(true);
        m_objDetailObj.SetActive(false);
        m_uiSpriteButtonBackground1.spriteName = "round_wanjiashensu";
        m_objDeleteAll.gameObject.SetActive(true);
        m_objDetailContent.text = string.Empty;
        m_objTitle.text = string.Empty;


        // Finds the open mail's row by object identity; null slots left by earlier deletes never
        // match.
        for (int i = 0; i < mails.Length; ++i)
        {
            if (mails[i] == m_objOpeanMail.gameObject)
            {
                // Deleting an unread mail also lowers the unread count.
                if (m_objOpeanMail.GetStatus() == "0")
                {
                    m_n32NewMailCnt--;
                }

                DestroyObject(mails[i]);
                mails[i] = null;
                m_objOpeanMail = null;
                break;
            }
        }

        // Unity's Destroy takes effect after the current frame, so the grid is re-laid on the next
        // tick, once the row is gone.
        GameClient.Instance.NextTick(new Callback(ResetContentPos));
    }

    void OnDeleteAll()
    {
        // With no rows, no confirmation box is shown.
        if (mails.Length == 0)
            return;

        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject obj)
        {
            obj.GetComponent<Agree_Cancel_MsgBox>().Init("mail_clearall");
            obj.GetComponent<Agree_Cancel_MsgBox>().SetCallback(delegate(int cb)
            {
                // Only button result 1 sends the delete-all request.
                if (1 == cb)
                {
                    HttpClient.Instance.Request("ticket.php?do=DelTicketAll", null, OnAckDeleteAll);

                    UISystem.Instance.ShowLoading(gameObject);
                }
            });
        });
    }

    void OnAckDeleteAll(Response res)
    {
        // On success, loading stays up; OnAckGetTickets clears it once the new list arrives.
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }

        for (int i = 0; i < mails.Length; ++i)
        {
            DestroyObject(mails[i]);
        }

        // Detaching removes the grid's children at once, because destroyed rows linger until the
        // frame ends and would otherwise be laid out with the new list.
        m_objListGrids.gameObject.transform.DetachChildren();

        mails = null;

        HttpClient.Instance.Request("ticket.php?do=GetTicket", null, OnAckGetTickets);
    }
}
