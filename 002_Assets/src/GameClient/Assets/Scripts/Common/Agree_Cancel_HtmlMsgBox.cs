/*
 * A message box that shows HTML through NGUIHTML; its buttons close it with Agree or Cancel.
 */
using UnityEngine;

public class Agree_Cancel_HtmlMsgBox : MessageBox
{
    public NGUIHTML m_pobjHtml = null;

    public void Init(string strHtml)
    {
        m_pobjHtml.html = strHtml;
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
