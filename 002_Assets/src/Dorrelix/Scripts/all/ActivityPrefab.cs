/*
 * Activity banner that can swap its default sprite for a supplied texture, show a detail button
 * and open a stored URL in a web view when clicked. Start enlarges the button tag's font to 40
 * when the language is English.
 */
using UnityEngine;

public class ActivityPrefab : MonoBehaviour
{
    public UITexture m_objUITexture;
    public GameObject m_objButton;
    public UISprite m_objUISprite;

    public GameObject buttonTag;
    private string m_strUrl = string.Empty;

    public WebviewBehavior webview;
    private bool webviewInited;

    void Start()
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            StringIDLabel tag = buttonTag.GetComponent<StringIDLabel>();
            tag.FontSize = new Vector2(40, 40);
        }
    }

    /// <summary>
    /// 活动图片替换
    /// </summary>
    /// <param name="tex"></param>
    public void Init(Texture2D tex)
    {
        // A null texture leaves the default sprite showing.
        if (tex != null)
        {
            m_objUITexture.mainTexture = tex;
            m_objUITexture.gameObject.SetActive(true);
            m_objUISprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 有活动链接
    /// </summary>
    /// <param name="url">URL.</param>
    public void SetUrl(string url)
    {
        // A null url is ignored and the previous value kept.
        if (url != null)
        {
            m_strUrl = url;
        }
    }

    /// <summary>
    /// 有活动链接
    /// </summary>
    /// <param name="flag">是否显示按钮</param>
    public void SetButton(bool flag)
    {
        m_objButton.SetActive(flag);
    }

    void OnClickDetail()
    {
        Debug.Log(m_strUrl);
        // With no URL set, the click does nothing.
        if (string.IsNullOrEmpty(m_strUrl))
        {
            return;
        }
        Debug.Log(m_strUrl);
        RenbemexSDK.OpenWebView(m_strUrl, gameObject);
    }
}
