/*
 * A message box with info and hint labels set by string id; OnClick closes it with Agree.
 */
using UnityEngine;

public class Alpha_MsgBox : MessageBox
{
    public StringIDLabel m_pobjInfo = null;
    public StringIDLabel m_pobjHints = null;

    public void Init(string strTextID)
    {
        m_pobjInfo.stringID = strTextID;
    }

    public void Init(string strTextID, string strHintsID)
    {
        Init(strTextID);
        setHintsID(strHintsID);
    }

    public void setInfoText(string strText)
    {
        // Clearing the id first makes a later setFormatInfo fill this text instead of reloading
        // the id's text.
        m_pobjInfo.stringID = string.Empty;
        m_pobjInfo.text = strText;
    }

    public void setHintsID(string strHintsID)
    {
        m_pobjHints.stringID = strHintsID;
    }

    public void setFormatInfo(string[] aryParams)
    {
        m_pobjInfo.Format(aryParams);
    }

    public void appendText(string strText)
    {
        m_pobjInfo.text += strText;
    }

    void OnClick()
    {
        Close(ButtonOperation.Agree);
    }
}
