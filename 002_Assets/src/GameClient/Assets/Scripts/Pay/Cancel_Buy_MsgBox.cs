/*
 * Message box with one label and two buttons. Cancel reports 0 and recharge reports 1, each after
 * closing the box.
 */
using UnityEngine;

public class Cancel_Buy_MsgBox : MessageBox
{
    public StringIDLabel m_pobjLabel = null;
	
	public void Init(string stringID, string[] paramList)
	{
	    m_pobjLabel.stringID = stringID;
		
	    // Format runs only when parameters are given. Init(stringID) passes null, so the label
	    // keeps its string ID unformatted.
	    if (paramList != null)
	    {
	        m_pobjLabel.Format(paramList);
	    }

        // English sets a 30-point font on every StringIDLabel under the box.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            StringIDLabel[] all_pobjLabel = this.gameObject.transform.GetComponentsInChildren<StringIDLabel>();
            foreach (StringIDLabel pobjLabel in all_pobjLabel)
            {
                pobjLabel.FontSize = new Vector2(30, 30);
            }
        }
	}

	public void Init(string stringID)
	{
	    Init(stringID, null);
	}
	
	void OnCancelButton()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback(0);
        }
    }

    void OnClickReChargeButton()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback(1);
        }
    }
}
