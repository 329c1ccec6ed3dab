/*
 * Account menu. Start snaps text sprites and reports loading finished, OnLoad hides the bind-mail
 * and change-password buttons in SPP mode, and each button handler opens its own login layer or
 * goes back.
 */
using UnityEngine;

public class AccountManager : MonoBehaviour
{
    public GameObject m_bindMailBtn;         // 绑定邮箱 
    public GameObject m_changePwdBtn;        // 修改密码 

    // Use this for initialization
    void Start()
    {
        UISprite[] objUISprites = gameObject.transform.GetComponentsInChildren<UISprite>();

        foreach (UISprite sp in objUISprites)
        {
            if (sp.atlas.name != "ui_text")
                continue;

            sp.MakePixelPerfect();
        }

        UISystem.Instance.OnLoadOK(gameObject);
    }

    // 根据不同渠道版本 显示不同界面 
    void OnLoad()
    {
        if (GameClient.Instance.isSpp)
        {
            m_bindMailBtn.SetActive(false);
            m_changePwdBtn.SetActive(false);
        }
    }

    void OnBindingEmail()
    {
        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_BindingEmail");
    }

    void OnChangePassword()
    {
        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_ChangePassword");
    }

    /// <summary>
    /// Finding a password stays available in every mode, because OnLoad hides only the other two
    /// buttons.
    /// </summary>
    void OnFindPassword()
    {
        UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_findPassword");
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
