/*
 * Purchase-choice box. Each button closes the box first and then reports its choice to the
 * callback, if one is set: 1, 2 or 3 for the three options, or 0 for cancel.
 */
using UnityEngine;

public class BuyCoinsCardMsgBox : MessageBox
{
    public UISprite             m_objTen = null;
    public UISprite m_objThirty = null;
	
	void OnOneButton()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback(1);
        }
    }
	
	void OnTenButton()
    {
		UISystem.Instance.DestroyMessageBox(this.gameObject);
		
		if(m_pfunCallback != null)
		{
			m_pfunCallback(2);
		}
    }
    void OnThiryButton()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback(3);
        }
    }
    void OnCancel()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback(0);
        }
    }
}
