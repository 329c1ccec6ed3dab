/*
 * Password-change screen with account, old password and two new-password inputs. Start resizes
 * text sprites, enlarges the button captions for "en", then ends the loading state; OnReturn steps
 * back.
 */
using UnityEngine;

public class AccountLogin_ChangePassword : MonoBehaviour {

    public UIInput m_objAccount ;
    public UIInput m_objPassword1;
    public UIInput m_objPassword2;
    public UIInput m_objPasswordOld;

    public GameObject[] buttonTag = new GameObject[6];
	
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

        #region 主动修改tags
        if (GameClient.Instance.m_strLanguage == "en")
        {

            // All six buttonTag slots are walked, so each must hold an object with a StringIDLabel
            // before Start runs in English.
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
