/*
 * Email-binding screen. Start resizes text sprites, enlarges the button captions when the client
 * language is "en", then ends the loading state; OnReturn steps back a layer.
 */
using UnityEngine;

public class AccountLogin_BindingEmail : MonoBehaviour {

    public UIInput m_objAccount;
    public UIInput m_objPassword;
    public UIInput m_objEmail;

    public GameObject[] buttonTag = new GameObject[5];

    void Start () 
    {
        UISprite[] sprites = gameObject.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite sp in sprites)
        {
            if (sp.atlas.name != "ui_text")
            {
                continue;
            }

            sp.MakePixelPerfect();
        }

        #region tags
        if (GameClient.Instance.m_strLanguage == "en")
        {

            // Every buttonTag entry must be set and carry a StringIDLabel, since each is given a
            // 40 by 40 font size without a check.
            for (int i = 0; i < buttonTag.Length; i++)
            {
                StringIDLabel temp = buttonTag[i].GetComponent<StringIDLabel>();
                temp.FontSize = new Vector2(40f,40f);
            }
        }
        #endregion

        UISystem.Instance.OnLoadOK(gameObject);
    }

    void OnClickOk()
    {
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
