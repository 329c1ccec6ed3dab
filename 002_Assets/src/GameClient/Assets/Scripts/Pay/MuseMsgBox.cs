/*
 * Choice box with two options and a cancel button. Each button closes the box, then reports 1, 2
 * or 0 for cancel to the callback when one is set.
 */
using UnityEngine;

public class MuseMsgBox : MessageBox
{
	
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
    void OnCancel()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback(0);
        }
    }
}
