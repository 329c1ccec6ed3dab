/*
 * Shows the legion emblem frame at its current level next to the next level, with the requirements
 * for upgrading. Init reads the level from the legion JSON, and change() advances the preview
 * after each successful UpEmblem request. Both treat a level equal to the Emblem table count plus
 * one as the top level, where the upgrade button is hidden. On success the server-reported cash is
 * deducted locally and the legion list is requested again. Back shows the parent panel again and
 * destroys this one.
 */
using UnityEngine;

using LitJson;

public class UpgradeBadgeInterface : MonoBehaviour
{

    GameObject m_objTabControl;
    GameObject m_objParent;

    public GameObject m_objButtonUpgrade;
    public GameObject m_objOldFrame;
    public GameObject m_objNewFrame;

    public GameObject m_objLine1;
    public GameObject m_objLine2;

    public GameObject m_objOldEmblem;
    public GameObject m_objNewEmblem;

    /// <summary>
    /// Two button labels, whose font size is set to 35 for English only.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[2];

    public void Init(JsonData res, GameObject parent, GameObject tabControl, string pic)
    {

        if(GameClient.Instance.m_strLanguage == "en")
        {
            buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(35, 35);
            buttonTag[1].GetComponent<StringIDLabel>().FontSize = new Vector2(35, 35);
        }

        m_objParent = parent;
        m_objTabControl = tabControl;

        UISprite spriteOld = m_objOldEmblem.GetComponent<UISprite>();
        spriteOld.spriteName = pic;
        UISprite spriteNew = m_objNewEmblem.GetComponent<UISprite>();
        spriteNew.spriteName = pic;

        spriteOld = m_objOldFrame.GetComponent<UISprite>();
        spriteNew = m_objNewFrame.GetComponent<UISprite>();

        spriteOld.spriteName = "legion_frame0" + res["MyLegion"]["EmblemLevel"].ToString();
DebugLog.Log(int.Parse(res["MyLegion"]["EmblemLevel"].ToString()));
        DebugLog.Log(Singleton<LegionSetting>.Instance.m_objData["Emblem"].Count);
        // With a four-entry Emblem table, level 5 is the top level. In that case the new frame
        // copies the old frame, the second line is cleared and the first line shows
        // "LegionUpToTop".
        if (int.Parse(res["MyLegion"]["EmblemLevel"].ToString()) == Singleton<LegionSetting>.Instance.m_objData["Emblem"].Count+1)
        {
            StringIDLabel labelTemp = m_objLine2.GetComponent<StringIDLabel>();
            labelTemp.stringID = string.Empty;
            labelTemp.text = string.Empty;
            labelTemp = m_objLine1.GetComponent<StringIDLabel>();
            labelTemp.stringID = "LegionUpToTop";
            m_objButtonUpgrade.SetActive(false);
            spriteNew.spriteName = spriteOld.spriteName; 
            return;
        }

        spriteNew = m_objNewFrame.GetComponent<UISprite>();
        // For example, level 2 previews "legion_frame03".
        spriteNew.spriteName = "legion_frame0" + (int.Parse(res["MyLegion"]["EmblemLevel"].ToString()) +1).ToString();

        string[] param = new string[1];
        param[0] = res["MyLegion"]["EmblemLevel"].ToString();
        StringIDLabel stringIDLabel = m_objLine1.GetComponent<StringIDLabel>();
        stringIDLabel.Format(param);


        string[] param1 = new string[4];
        // The requirements come from the Emblem entry keyed by the current level, not the next
        // level, so level 2 shows the cash, member, contribute and honor values of entry "2".
        param1[0] = Singleton<LegionSetting>.Instance.m_objData["Emblem"][res["MyLegion"]["EmblemLevel"].ToString()]["Cash"].ToString();
        param1[1] = Singleton<LegionSetting>.Instance.m_objData["Emblem"][res["MyLegion"]["EmblemLevel"].ToString()]["Member"].ToString();
        param1[2] = Singleton<LegionSetting>.Instance.m_objData["Emblem"][res["MyLegion"]["EmblemLevel"].ToString()]["Contribute"].ToString();
        param1[3] = Singleton<LegionSetting>.Instance.m_objData["Emblem"][res["MyLegion"]["EmblemLevel"].ToString()]["Honor"].ToString();
        stringIDLabel = m_objLine2.GetComponent<StringIDLabel>();
        stringIDLabel.Format(param1);

        UISprite[] sprites = gameObject.transform.GetComponentsInChildren<UISprite>();

        // Only sprites from the "ui_text" atlas are resized to pixel-perfect.
        foreach (UISprite sprite in sprites)
        {
            if (sprite.atlas.name != "ui_text")
            {
                continue;
            }
            sprite.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Moves the preview forward one level after an upgrade. The old frame takes the new frame's
    /// sprite, then the same top-level check and requirement text as in Init are applied to the new
    /// level.
    /// </summary>
    void change()
    {
        UISprite spriteNew = m_objNewFrame.GetComponent<UISprite>();
        UISprite spriteOld = m_objOldFrame.GetComponent<UISprite>();
        spriteOld.spriteName = spriteNew.spriteName;
        // The level is the final character of the sprite name, so "legion_frame03" gives 3. Only
        // one digit is read.
        int level = int.Parse(spriteOld.spriteName.ToCharArray()[spriteOld.spriteName.Length-1].ToString());
        if(level == Singleton<LegionSetting>.Instance.m_objData["Emblem"].Count + 1) 
        {
            StringIDLabel labelTemp = m_objLine2.GetComponent<StringIDLabel>();
            labelTemp.stringID = string.Empty;
            labelTemp.text = string.Empty;
            labelTemp = m_objLine1.GetComponent<StringIDLabel>();
            labelTemp.stringID = "LegionUpToTop";
            m_objButtonUpgrade.SetActive(false);
            return;
        }
        spriteNew.spriteName = "legion_frame0" + (level+1).ToString();

        string[] param = new string[1];
        param[0] = level.ToString();
        StringIDLabel stringIDLabel = m_objLine1.GetComponent<StringIDLabel>();
        stringIDLabel.Format(param);

        string[] param1 = new string[4];
        param1[0] = Singleton<LegionSetting>.Instance.m_objData["Emblem"][level.ToString()]["Cash"].ToString();
        param1[1] = Singleton<LegionSetting>.Instance.m_objData["Emblem"][level.ToString()]["Member"].ToString();
        param1[2] = Singleton<LegionSetting>.Instance.m_objData["Emblem"][level.ToString()]["Contribute"].ToString();
        param1[3] = Singleton<LegionSetting>.Instance.m_objData["Emblem"][level.ToString()]["Honor"].ToString();
        stringIDLabel = m_objLine2.GetComponent<StringIDLabel>();
        stringIDLabel.Format(param1);
    }

    void OnClickBack()
    {
        m_objParent.SetActive(true);
        Destroy(gameObject);
    }

    void OnClickUpgrade()
    {
        HttpClient.Instance.Request("legion.php?do=UpEmblem", null, OnAckUpgrade);
        UISystem.Instance.ShowLoading(m_objTabControl);
    }

    void OnAckUpgrade(Response res)
    {

        // On failure only the overlay is cleared. No state changes.
        if(res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(m_objTabControl);
            return;
        }
        change();
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
            script.Init("LegionBadgeUpdated", "dialog_sclose");
        });
        LegionTabControl tabControl = m_objTabControl.GetComponent<LegionTabControl>();
        // The cash spent comes from the response's Cash field. The legion list request then
        // updates the rest of the cached legion data.
        UserData.Instance.Info.Cash = UserData.Instance.Info.Cash - int.Parse(res.Data["Cash"].ToString());
        UserData.Instance.RequestLegionList();
    }
}
