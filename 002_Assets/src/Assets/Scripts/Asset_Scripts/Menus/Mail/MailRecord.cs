/*
 * Represents one row in the mail list, holding its server JSON record and showing the date, title
 * and read state. Init stores the record and the owning menu. ChangeStatus writes the status back
 * into that JsonData, so GetStatus and later reads see the change. Clicking the row asks the
 * owning Menu_Mail to show the body and mark it read.
 */
using UnityEngine;
using LitJson;


public class MailRecord : MonoBehaviour
{
    public UILabel m_objRecordName;
    public UISprite m_objStatusIcon;
    
    private JsonData m_objData;
    private GameObject m_objInterface;

	public void Init(JsonData data, GameObject obj)
	{
        m_objInterface = obj;
		// Only the part of AddDate before the first space is shown: a value "D T" with title "X"
		// displays "D X".
		m_objRecordName.text = data["AddDate"].ToString().Split(new char[]{' '})[0] + " " + data["Title"].ToString();

        m_objData = data;

        ChangeStatus(m_objData["Status"].ToString());
	}

    public string GetStatus()
    {
        return m_objData["Status"].ToString();
    }

    public void ChangeStatus(string status)
    {
        m_objData["Status"] = status;

        // "1" means read and "0" means new; any other value leaves the icon and gradient as they
        // were.
        if (m_objData["Status"].ToString() == "1")
        {
            m_objStatusIcon.spriteName = "icon_arrow_down";
            m_objRecordName.enableGradient = false;
        }
        else if (m_objData["Status"].ToString() == "0")
        {
            m_objStatusIcon.spriteName = "icon_new";
            m_objRecordName.enableGradient = true;
        }
    }

    public string GetTicketId()
    {
        return m_objData["TicketPostId"].ToString();
    }

    void OnClickRecord()
    {
        // Rows that were never given a menu through Init ignore clicks.
        if (m_objInterface == null)
            return;
        
        m_objInterface.GetComponent<Menu_Mail>().ShowContent(this, m_objData["Content"].ToString(), m_objData["Title"].ToString());
        m_objInterface.GetComponent<Menu_Mail>().SetRead();
        
        m_objInterface.GetComponent<Menu_Mail>().m_objDeleteAll.gameObject.SetActive(false);
    }
}
