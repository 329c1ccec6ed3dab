using UnityEngine;

public class HelpInfoUI : MonoBehaviour
{
    public StringIDLabel m_pobjContent = null;

    public void Init(int n32HelpID)
    {
        Init(n32HelpID.ToString());
    }

    // One or more help ids ("25|15,26"): the texts "helpInfo_<id>", one after another.
    public void Init(string strHelpIDs)
    {
        string[] aryTexts = strHelpIDs.Split('|', ',');
        for (int i = 0; i < aryTexts.Length; i++)
        {
            aryTexts[i] = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("helpInfo_" + aryTexts[i].Trim());
        }
        m_pobjContent.stringID = string.Empty;
        m_pobjContent.text = string.Join("\n\n", aryTexts);
    }

    // The daily recharge rebate help (32) shows the amount recharged today.
    public void SetFanli(string strAmount)
    {
        m_pobjContent.Format(strAmount);
    }

    void OnClick()
    {
        Destroy(gameObject);
    }
}
