/*
 * Shows a dialog that edits the legion slogan. Init fills in the current text and adjusts sprites
 * and fonts. Confirming screens the text for sensitive words before it posts to the server. On
 * success the new slogan is handed back to the MyLegionInterface passed to Init, and the dialog
 * destroys itself.
 */
using UnityEngine;

/// <summary>
/// 修改军团宣言界面物体
/// </summary>
public class ChangeSloganInterface : MonoBehaviour
{
    /// <summary>
    /// 军团宣言
    /// </summary>
	public GameObject m_objSlogan; 
    /// <summary>
    /// 所需要调用的对象
    /// </summary>
    private GameObject m_objMyLegionInterface;
    public UISprite m_pusBlack;

    public GameObject[] buttonTag = new GameObject[2];

    public void Init(string Slogan, GameObject myLegionInterface)
    {
        // Sets the dim backdrop behind the dialog to 0.8 alpha.
        m_pusBlack.alpha = 0.8f;
        m_objMyLegionInterface = myLegionInterface;
        UILabel label = m_objSlogan.GetComponent<UILabel>();
        label.text = Slogan;
        UISprite[] sprites = base.gameObject.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite sp in sprites)
        {
            // Only sprites from the "ui_text" atlas are made pixel perfect; all other sprites keep
            // their set size.
            if (sp.atlas.name !="ui_text")
            {
                continue;
            }
            sp.MakePixelPerfect();
        }

        string str = GameClient.Instance.m_strLanguage;
        if(str == "en")
        {
            // For English, both button labels use a 35×35 font size.
            buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(35,35);
            buttonTag[1].GetComponent<StringIDLabel>().FontSize = new Vector2(35,35);
        }
    }
    /// <summary>
    /// 取消界面
    /// </summary>
    void OnClickCancel()
    {
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 发送请求给服务器，修改宣言
    /// </summary>
    void OnClickSure()
    {
        UILabel slogan = m_objSlogan.GetComponent<UILabel>();
        // An empty slogan is not sent.
        if (string.IsNullOrEmpty(slogan.text))
            return;
		//增加存在屏蔽词的提示
		string Slogan = Singleton<LanguageSystem>.Instance.Sensitive.GetSensitiveString(slogan.text);
		// A non-empty result from the sensitive-word check means the text contains a filtered
		// word. A warning is shown and no request is made.
		if(!string.IsNullOrEmpty(Slogan)){
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
			{
				Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
				alpha.Init("sensitive_filter", "dialog_sclose");
			});
			return;
		}
        WWWForm WWWData = new WWWForm();
        WWWData.AddField("Slogan", slogan.text);
        // No loading indicator is shown for this request, so the dialog stays usable while it is
        // pending.
        HttpClient.Instance.Request("legion.php?do=Slogan", WWWData, OnAckChangeSlogan);
    }
    /// <summary>
    /// 服务器修改传回
    /// </summary>
    /// <param name="res"></param>
    private void OnAckChangeSlogan(Response res)
    {
        // On failure the dialog stays open with the text unchanged, so the player can try again.
        if (res.NetError || !res.Success)
        {
            return;
        }

        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
        {
            Alpha_MsgBox alpha = layer.GetComponent<Alpha_MsgBox>();
            alpha.Init("LegionSloganUpdated", "dialog_sclose");
        });

        // The label's current text is what gets passed on, so edits made after sending are passed
        // on too.
        UILabel label = m_objSlogan.GetComponent<UILabel>();
        MyLegionInterface myLegion = m_objMyLegionInterface.GetComponent<MyLegionInterface>();
        myLegion.ChangeSlogan(label.text);
        Destroy(this.gameObject);
    }
}
