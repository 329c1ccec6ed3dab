/*
 * Runs the create-legion panel. Start fills the limit label with the level and gem limits from
 * LegionSetting, sizes text-atlas sprites to their native pixel size, and shrinks the button fonts
 * for English. OnClickCreate trims the typed name and checks it. If it passes, it posts the name
 * to the server and shows loading on the object given to Init. OnAckCreate clears that loading. On
 * success it lowers the local cash, tells LegionTabControl, and destroys the panel. Init must run
 * before a create click, because both the loading call and the reply use m_objTabs.
 */
using System;
using UnityEngine;

public class CreateLegion : MonoBehaviour
{
    public UISprite m_pusBlack;
    public UIInput m_InputLegionName;
    public GameObject m_objLimit;

    public GameObject[] buttonTag = new GameObject[4];

    /// <summary>
    /// This is the tab-control object passed in through Init. Loading is shown and cleared on it,
    /// and its LegionTabControl is notified when a create succeeds.
    /// </summary>
    private GameObject m_objTabs;

    void Start()
    {
        m_pusBlack.alpha = 0.8f;

        StringIDLabel label = m_objLimit.GetComponent<StringIDLabel>();
        label.Format(Singleton<LegionSetting>.Instance.create_level_limit().ToString(), Singleton<LegionSetting>.Instance.Gem_Limit().ToString());

        UISprite[] sprites = gameObject.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            // Only sprites from the text atlas are snapped to pixel-perfect size. Every other
            // sprite keeps its laid-out size.
            if (sprite.atlas.name != "ui_text")
                continue;

            sprite.MakePixelPerfect();
        }

        if (GameClient.Instance.m_strLanguage == "en")
        {
            buttonTag[0].GetComponent<StringIDLabel>().FontSize = new UnityEngine.Vector2(35, 35);
            buttonTag[1].GetComponent<StringIDLabel>().FontSize = new UnityEngine.Vector2(35, 35);
            buttonTag[2].GetComponent<StringIDLabel>().FontSize = new UnityEngine.Vector2(35, 35);
            buttonTag[2].transform.localPosition = new Vector3(-204.57f, 63.1f, -1);
            buttonTag[3].GetComponent<StringIDLabel>().FontSize = new UnityEngine.Vector2(28, 28);
        }
    }

    public void Init(GameObject obj)
    {
        m_objTabs = obj;
    }

    private void OnClickCreate()
    {
        string strName = m_InputLegionName.text.Trim();

        string str = Singleton<LanguageSystem>.Instance.Sensitive.GetSensitiveString(strName);
        // A non-empty result from the sensitive-word filter means the name holds a filtered word.
        // The request is then never sent.
        if (!string.IsNullOrEmpty(str))
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
            delegate(GameObject layer)
            {
                Alpha_MsgBox logic = layer.GetComponent<Alpha_MsgBox>();
                logic.Init("sensitive_filter", "dialog_sclose");
            });
            return;
        }

        // The name is rejected if it fails CheckStringIllegal against the input's font, or if it
        // contains an ASCII or full-width comma.
        if (false == Common.CheckStringIllegal(strName, m_InputLegionName.label.font)
            || (-1 != strName.IndexOf(","))
            || (-1 != strName.IndexOf("，"))
            )
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
            delegate(GameObject layer)
            {
                Alpha_MsgBox logic = layer.GetComponent<Alpha_MsgBox>();
                logic.Init("login_gameNameErr", "dialog_sclose");
            });
            return;
        }


        WWWForm form = new WWWForm();
        form.AddField("Name", strName);
        HttpClient.Instance.Request("legion.php?do=Create", form, OnAckCreate);
        UISystem.Instance.ShowLoading(m_objTabs);
        
    }

    private void OnClickCancel()
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    private void OnAckCreate(Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabs);
        // Loading is cleared before this check, so a failed reply leaves the panel open and the
        // cash unchanged.
        if (res.NetError || !res.Success)
        {
            return;
        }
        
        // The local cash is lowered by the configured gem limit, not by a value read from the
        // reply.
        UserData.Instance.Info.Cash -= int.Parse(Singleton<LegionSetting>.Instance.Gem_Limit().ToString());
        LegionTabControl tabs = m_objTabs.GetComponent<LegionTabControl>();
        tabs.CreateLegionSucess();
        UnityEngine.Object.Destroy(gameObject);
    }
    
}
