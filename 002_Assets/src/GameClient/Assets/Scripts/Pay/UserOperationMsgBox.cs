/*
 * Action box for another user. Invite, whisper and fight report 2, 3 and 4 to the callback, cancel
 * reports 0, and each button closes the box first.
 */
using UnityEngine;

public class UserOperationMsgBox : MessageBox
{
	
	void OnInviteButton()
	{
		UISystem.Instance.DestroyMessageBox(this.gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback(2);
        }
	}

    void OnWisperButton()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback(3);
        }
    }
	
	void OnFightButton()
	{
		UISystem.Instance.DestroyMessageBox(this.gameObject);
		
		if(m_pfunCallback != null)
		{
			m_pfunCallback(4);
		}
	}
	
	void OnCancel()
	{
		UISystem.Instance.DestroyMessageBox(this.gameObject);
		
		if(m_pfunCallback != null)
		{
			m_pfunCallback(0);
		}
	}
}
