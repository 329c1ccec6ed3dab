/*
 * A complaint form where the player enters a title and body and sends them to the server as a
 * ticket. Start caches the two input colliders and makes "ui_text" sprites pixel-perfect. Update
 * keeps the label widths, the colliders and the title background matched to the content
 * background's scale on every frame. OnClickSend posts both texts and shows loading on the parent
 * object. OnAckSend clears that loading and, on success, shows a confirmation and empties both
 * inputs; OnClickBack destroys the form.
 */
using UnityEngine;

public class Complaint : MonoBehaviour
{
    public UILabel m_objTitle;
    public UIInput m_objInputTitle;
    public UILabel m_objContent;
    public UIInput m_objInputContent;
    public GameObject m_objContentTitleBackground;
    public GameObject m_objContentBackground;
    public GameObject m_objTitle1;

    /// <summary>
    /// Cached in Start because Update reads both colliders on every frame.
    /// </summary>
    private BoxCollider m_objInputTitleBox;
    private BoxCollider m_objInputConentBox;

    void Start()
    {
        m_objInputConentBox = m_objInputContent.gameObject.GetComponent<BoxCollider>();
        m_objInputTitleBox = m_objInputTitle.gameObject.GetComponent<BoxCollider>();
        // Every language other than "en" shows the extra title object.
        if (GameClient.Instance.m_strLanguage != "en")
        {
            m_objTitle1.SetActive(true);
        }

        UISprite[] allSprite = gameObject.transform.GetComponentsInChildren<UISprite>();

        foreach (UISprite sprite in allSprite)
        {
            // Only sprites from the "ui_text" atlas are resized to their pixel size; the rest keep
            // their layout scale.
            if(sprite.atlas.name != "ui_text")
                continue;

            sprite.MakePixelPerfect();
        }
    }
    
    void Update()
    {
        // The content label width is the background width minus the label's x offset minus 10.
        m_objContent.lineWidth = (int)(m_objContentBackground.transform.localScale.x - m_objContent.gameObject.transform.localPosition.x - 10);
        m_objInputConentBox.size = new Vector3(m_objContentBackground.transform.localScale.x, m_objContentBackground.transform.localScale.y, m_objInputConentBox.size.z);
        m_objInputConentBox.center = new Vector3(m_objInputConentBox.size.x / 2, m_objInputConentBox.center.y, m_objInputConentBox.center.z);
        // The title background copies only the content background's width, so both strips line up
        // while keeping their own heights.
        m_objContentTitleBackground.transform.localScale = new Vector3(m_objContentBackground.transform.localScale.x, m_objContentTitleBackground.transform.localScale.y, m_objContentTitleBackground.transform.localScale.z);
        m_objTitle.lineWidth = (int)(m_objContentTitleBackground.transform.localScale.x - m_objTitle.gameObject.transform.localPosition.x - 20);
        // The title collider is 10 units narrower than its background. Setting the center x to
        // half the width keeps its left edge at the input's origin.
        m_objInputTitleBox.size = new Vector3(m_objContentTitleBackground.transform.localScale.x - 10, m_objContentTitleBackground.transform.localScale.y, m_objInputConentBox.size.z);
        m_objInputTitleBox.center = new Vector3(m_objInputTitleBox.size.x / 2, m_objInputTitleBox.center.y, m_objInputTitleBox.center.z);
    }

    void OnClickBack()
    {
        DestroyObject(gameObject);
    }

    void OnClickSend()
    {
        WWWForm form = new WWWForm();
        form.AddField("Content", m_objInputContent.text);
        form.AddField("Title", m_objInputTitle.text);

        HttpClient.Instance.Request("ticket.php?do=SetTicket", form, OnAckSend);
        // Loading is shown on the parent object, the same object OnAckSend later calls OnLoadOK
        // on.
        UISystem.Instance.ShowLoading(gameObject.transform.parent.gameObject);
    }

    void OnAckSend(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject.transform.parent.gameObject);
        // On a network or server failure the inputs are left filled, so the same text can be sent
        // again.
        if (res.NetError || !res.Success)
            return;

        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
            msgbox.Init("sentSucced", "dialog_sclose");
        });

        m_objInputContent.text = string.Empty;
        m_objInputTitle.text = string.Empty;
    }
}
