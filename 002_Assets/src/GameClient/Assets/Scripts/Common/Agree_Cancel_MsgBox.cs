/*
 * A message box whose text comes from a string id and can be formatted with parameters; its
 * buttons close it with Agree or Cancel.
 */
using UnityEngine;

public class Agree_Cancel_MsgBox : MessageBox
{
    public StringIDLabel m_pobjLabel = null;

    public void Init(string strTextID)
    {
        m_pobjLabel.stringID = strTextID;
    }

    public void Format(params string[] aryParams)
    {
        m_pobjLabel.Format(aryParams);
    }

    void OnAgreeButton()
    {
        Close(ButtonOperation.Agree);
    }

    void OnCancelButton()
    {
        Close(ButtonOperation.Cancel);
    }
}
