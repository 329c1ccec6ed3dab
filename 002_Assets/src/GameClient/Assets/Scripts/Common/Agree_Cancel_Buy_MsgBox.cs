/// <summary>
/// Shows a text id's message, filling its placeholders when parameters are given.
/// </summary>
public class Agree_Cancel_Buy_MsgBox : Agree_Cancel_MsgBox
{
    public void Init(string strTextID, string[] aryParams)
    {
        Init(strTextID);
        if (aryParams != null)
        {
            Format(aryParams);
        }
    }
}
