/*
 * Base class for guide dialogs. Init copies the Dialogue fields into protected fields that
 * subclasses read, sizes any child Box mask, and, for English, enlarges the font of the first
 * StringIDLabel on two named dialogs. SetCallback stores the callback that subclasses invoke on
 * interaction.
 */
using UnityEngine;

public class StepDialog : MonoBehaviour
{
    protected MessageBox.MessageBoxCallback m_pfunCallback;
    protected string m_strId;
    protected string m_strContent;
    protected string m_strLeftPerson;
    protected string m_strRightPerson;
    protected string m_strLeftName;
    protected string m_strRightName;
    protected string m_strFlyCard;
    protected bool m_bIsPlayback;
    public void SetCallback(MessageBox.MessageBoxCallback cb)
    {
        this.m_pfunCallback = cb;
    }
    public virtual void Init(Dialogue param, string name)
    {
        this.m_strId = param.strId;
        this.m_strContent = param.content;
        this.m_strLeftPerson = param.leftPerson;
        this.m_strRightPerson = param.rightPerson;
        this.m_strLeftName = param.leftName;
        this.m_strRightName = param.rightName;
        this.m_strFlyCard = param.dialogFlyCard;
        this.m_bIsPlayback = param.isPlayback;
        // Only the first Box found among the children is initialised.
        Box componentInChildren = base.GetComponentInChildren<Box>();
        if (componentInChildren != null)
        {
            componentInChildren.Init();
        }
        if (GameClient.Instance.m_strLanguage == "en")
        {
            // Matched by exact name; the subclasses shown here pass null, which matches neither.
            if (string.Compare(name, "Guide/ClickDetailCard_Dialog") == 0 || string.Compare(name, "Guide/Dialog_ClickRechargeBtn") == 0)
            {
                StringIDLabel componentInChildren2 = base.GetComponentInChildren<StringIDLabel>();
                componentInChildren2.FontSize = new Vector2(30f, 30f);
            }
        }
    }
}
