/*
 * Shows the player's own legion and the player's own membership details, and handles the legion
 * actions open to that member. Init copies fields from the cached "MyLegion" and "MyInfo" JSON
 * into labels and sprites, records the member count and duty string, and shows buttons according
 * to duty. Exit, revalue and resign each send a request and update the cached duty on success.
 * Badge, slogan and upgrade actions instantiate sibling panels under the same parent. The badge
 * and upgrade actions hide this panel while the new panel is open. m_objTabControl is the object
 * that receives the loading overlay and is passed on to child panels.
 */
using UnityEngine;
using System;
using LitJson;


public class MyLegionInterface : MonoBehaviour
{

    public GameObject m_objLegionName;
    public GameObject m_objLegionCapitalName;
    public GameObject m_objLegionLevel;
    public GameObject m_objMembers;
    public GameObject m_objLegionContribution;
    public GameObject m_objSlogan;

    public GameObject m_objBadgeFrame;
    public GameObject m_objBadge;

    public GameObject m_objName;
    public GameObject m_objDuty;
    public GameObject m_objHeader;
    public GameObject m_objHeaderBg;
    public GameObject m_objLevel;
    public GameObject m_objHonor;
    public GameObject m_objContribution;

    public GameObject m_objUpgradeBadgeInterfacePrefab;
    public GameObject m_objChangeBadgeInterfacePrefab;
    public GameObject m_objChangeSloganInterfacePrefab;

    public GameObject m_objRevalueButton;
    public GameObject m_objResign;
    public GameObject m_objChangeSloganButton;
    public GameObject m_objChangeEmblemButton;

    private GameObject m_objTabControl;
    //Duty
    private string m_strDuty;
    /// <summary>
    /// Only the part before the first '/' or '\' of MemberCount is stored. Exit uses it to detect a
    /// legion with a single member.
    /// </summary>
    private int m_n32Member;
    public GameObject GetTabControl()
    {
        return m_objTabControl;
    }

    private JsonData m_JsData;

    /// <summary>
    /// The tab control must be passed before any request is made, because every loading overlay in
    /// this class targets it.
    /// </summary>
    public void Init(GameObject tabControl)
    {
        m_objTabControl = tabControl;
        UILabel lable = m_objLegionName.GetComponent<UILabel>();
        lable.text = UserData.Instance.Legions.m_pobjData["MyLegion"]["Name"].ToString();
        lable = m_objLegionCapitalName.GetComponent<UILabel>();
        lable.text = UserData.Instance.Legions.m_pobjData["MyLegion"]["HeadName"].ToString();
        lable = m_objLegionLevel.GetComponent<UILabel>();
        lable.text = UserData.Instance.Legions.m_pobjData["MyLegion"]["LegionLevel"].ToString();
        lable = m_objMembers.GetComponent<UILabel>();
        lable.text = UserData.Instance.Legions.m_pobjData["MyLegion"]["MemberCount"].ToString();
        // Splitting "12/30" yields "12", so m_n32Member becomes 12. A count with no separator is
        // parsed whole.
        char[] separator = new char[] { '/', '\\' };
        string[] arr = lable.text.Split(separator);
        m_n32Member = int.Parse(arr[0]);
        lable = m_objLegionContribution.GetComponent<UILabel>();
        lable.text = UserData.Instance.Legions.m_pobjData["MyLegion"]["Contribute1"].ToString();
        lable = m_objSlogan.GetComponent<UILabel>();
        lable.text = UserData.Instance.Legions.m_pobjData["MyLegion"]["Slogan"].ToString();

        UISprite sprite = m_objBadgeFrame.GetComponent<UISprite>();
        // The frame sprite name is "legion_frame0" followed by the emblem level, for example
        // "legion_frame02".
        sprite.spriteName = "legion_frame0" + UserData.Instance.Legions.m_pobjData["MyLegion"]["EmblemLevel"].ToString();

        sprite = m_objBadge.GetComponent<UISprite>();
        sprite.spriteName = "badge" + UserData.Instance.Legions.m_pobjData["MyLegion"]["Emblem"].ToString() + ".jpg";

        sprite = m_objHeaderBg.GetComponent<UISprite>();
        // The three checks run in order and later matches overwrite earlier ones. VIP 5 gives
        // "head1", VIP 8 gives "head2" and VIP 10 gives "head3". At VIP 3 or below the sprite is
        // left unchanged.
        if(UserSettings.ShowVIPAvatar)
        {
            if(int.Parse(UserData.Instance.Info.VipLevel) > 3)
                sprite.spriteName = "head1";
            if (int.Parse(UserData.Instance.Info.VipLevel) > 6)
                sprite.spriteName = "head2";
            if (int.Parse(UserData.Instance.Info.VipLevel) == 10)
                sprite.spriteName = "head3";
        }
        lable = m_objName.GetComponent<UILabel>();
        lable.text = UserData.Instance.Info.NickName;

        StringIDLabel stringIDLabel = m_objDuty.GetComponent<StringIDLabel>();
        stringIDLabel.stringID = "Duty" + UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"].ToString();
        // Kept as a string rather than read again from the JSON, so that later handlers compare
        // against the value the panel currently shows.
        m_strDuty = "Duty" + UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"].ToString();
        ShowButton();
        UITexture headTexture = m_objHeader.GetComponent<UITexture>();
        string headPath = Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString());
        ResourceSystem.Load(headPath, delegate(UnityEngine.Object asset)
        {
            headTexture.mainTexture = asset as Texture;
        });
        lable = m_objLevel.GetComponent<UILabel>();
        lable.text = UserData.Instance.Info.Level.ToString();
        lable = m_objHonor.GetComponent<UILabel>();
        lable.text = UserData.Instance.Legions.m_pobjData["MyInfo"]["Honor"].ToString();
        lable = m_objContribution.GetComponent<UILabel>();
        lable.text = UserData.Instance.Legions.m_pobjData["MyInfo"]["Contribute"].ToString();

        


    }

    /// <summary>
    /// Reads the duty from the cached JSON each time, so callers must update "MyInfo"/"Duty" before
    /// calling it. Duty 1 gets the slogan and emblem buttons but no revalue or resign. Duty 2 gets
    /// slogan, revalue and resign. Duties 3 and 4 get revalue and resign. Duty 5 gets only revalue.
    /// Any other value leaves the buttons as they were.
    /// </summary>
    private void ShowButton()
    {
        switch (int.Parse(UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"].ToString()))
        {
            case 1:
                m_objChangeSloganButton.SetActive(true);
                m_objChangeEmblemButton.SetActive(true);
                m_objRevalueButton.SetActive(false);
                m_objResign.SetActive(false);
                break;
            case 2:
                m_objChangeSloganButton.SetActive(true);
                m_objChangeEmblemButton.SetActive(false);
                m_objRevalueButton.SetActive(true);
                m_objResign.SetActive(true);
                break;
            case 3:
            case 4:
                m_objChangeSloganButton.SetActive(false);
                m_objChangeEmblemButton.SetActive(false);
                m_objRevalueButton.SetActive(true);
                m_objResign.SetActive(true);
                break;
            case 5:
                m_objChangeSloganButton.SetActive(false);
                m_objChangeEmblemButton.SetActive(false);
                m_objRevalueButton.SetActive(true);
                m_objResign.SetActive(false);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Null is ignored so that a caller with no selection leaves the badge sprite unchanged.
    /// </summary>
    public void ChangeEmblem(string spriteName)
    {
        if(spriteName == null)
            return;
        UISprite tSprite = m_objBadge.GetComponent<UISprite>();
        tSprite.spriteName = spriteName;
    }

    public void ChangeSlogan(string slogan)
    {
        if(slogan == null)
            return;
        UILabel tLabel = m_objSlogan.GetComponent<UILabel>();
        tLabel.text = slogan;
    }

    void OnClickExitLegion()
    {
        // A single-member legion whose member holds Duty1 gets a different warning text. Both
        // branches confirm into the same ExitLegion handler.
        if(m_n32Member == 1 && m_strDuty == "Duty1")
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
            {
                Agree_Cancel_MsgBox script = layer.GetComponent<Agree_Cancel_MsgBox>();
                script.Init("LegionHeadExitTip");
                script.SetCallback(new MessageBox.MessageBoxCallback(ExitLegion));
            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
            {
                Agree_Cancel_MsgBox script = layer.GetComponent<Agree_Cancel_MsgBox>();
                script.Init("exitLegionTip");
                script.SetCallback(new MessageBox.MessageBoxCallback(ExitLegion));
            });
        }
    }

    private void ExitLegion(int ret)
    {
        // Only a confirm result of 1 sends the exit request, which carries no form data.
        if(ret == 1)
        {
            HttpClient.Instance.Request("legion.php?do=Exit", null, OnAckExit);
            UISystem.Instance.ShowLoading(m_objTabControl);
        }
    }

    private void OnAckExit(Response res)
    {
        // The overlay is cleared before the result is checked, so it closes whether or not the
        // request succeeded.
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if (res.NetError || !res.Success)
            return;

        LegionTabControl tabControl = gameObject.transform.parent.GetComponent<LegionTabControl>();
        
        // Uses the member count and duty captured at Init. When the sole member holding Duty1
        // leaves, the tab control is also told to delete the legion by its id before ExitLegion
        // runs.
        if (m_n32Member == 1 && m_strDuty == "Duty1")
        {
            tabControl.DeleteLegion(UserData.Instance.Legions.m_pobjData["MyLegion"]["LegionId"].ToString());
        }

        tabControl.ExitLegion();
    }

    private void OnClickRevalue()
    {
        // Duty1 returns before any request is sent, because the step chain below has no duty above
        // it.
        if (m_strDuty == "Duty1")
            return;
        UISystem.Instance.ShowLoading(m_objTabControl);
        HttpClient.Instance.Request("legion.php?do=ApplyDuty", null, OnAckRevalue);
    }

    private void OnAckRevalue(Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);
        
        if(res.NetError || !res.Success)
            return;

        // Each successful request moves the duty one step toward 1, for example Duty4 becomes
        // Duty3. The number is written to both the Legions "MyInfo" cache and the Legion cache, so
        // other screens that read either cache see the change. A duty outside 2 to 5 is left as it
        // is.
        if(m_strDuty == "Duty5")
        {
            m_strDuty = "Duty4";
            UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "4";
            UserData.Instance.Legion.m_pobjData["Duty"] = "4";
        }
        else if(m_strDuty == "Duty4")
        {
            m_strDuty = "Duty3";
            UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "3";
            UserData.Instance.Legion.m_pobjData["Duty"] = "3";
        }
        else if(m_strDuty == "Duty3")
        {
            m_strDuty = "Duty2";
            UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "2";
            UserData.Instance.Legion.m_pobjData["Duty"] = "2";
        }
        else if(m_strDuty == "Duty2")
        {
            m_strDuty = "Duty1";
            UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "1";
            UserData.Instance.Legion.m_pobjData["Duty"] = "1";
        }

        // The label, the buttons and the message then all reflect the new m_strDuty.
        StringIDLabel stringIDLabel = m_objDuty.GetComponent<StringIDLabel>();
        stringIDLabel.stringID = m_strDuty;
        ShowButton();
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
            script.Init("DutyUpDone", "dialog_sclose");
        });
    }


    private void OnClickResign()
    {
            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
            {
                Agree_Cancel_MsgBox script = layer.GetComponent<Agree_Cancel_MsgBox>();
                script.Init("resignTip");
                script.SetCallback(new MessageBox.MessageBoxCallback(Resign));
            });
    }

    private void Resign(int ret)
    {
        if(ret == 1)
        {
            HttpClient.Instance.Request("legion.php?do=Resign", null, OnAckResign);
            UISystem.Instance.ShowLoading(m_objTabControl);
        }
    }

    private void OnAckResign(Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabControl);
        if(res.NetError || !res.Success)
            return;

        // A successful resign always sets duty 5 in both caches, whatever the previous duty was.
        m_strDuty = "Duty5";
        UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "5";
        UserData.Instance.Legion.m_pobjData["Duty"] = "5";

        StringIDLabel stringIDLabel = m_objDuty.GetComponent<StringIDLabel>();
        stringIDLabel.stringID = m_strDuty;
        ShowButton();
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
            script.Init("ResignLegionDone", "dialog_sclose");
        });
    }

    /// <summary>
    /// The badge panel receives the sprite names and slogan as currently displayed, plus this panel
    /// so that it can be shown again later. This panel is hidden until then.
    /// </summary>
    void OnClickChangeBadge()
    {
        GameObject go = Instantiate(m_objChangeBadgeInterfacePrefab) as GameObject;
        go.transform.parent = gameObject.transform.parent;
        go.transform.localPosition = new Vector3(0f, 0f, -25f);
        go.transform.localScale = Vector3.one;

        ChangeBadgeInterface script = go.GetComponent<ChangeBadgeInterface>();
        UISprite badge = m_objBadge.GetComponent<UISprite>();
        UISprite badgeFrame = m_objBadgeFrame.GetComponent<UISprite>();
        UILabel slogan = m_objSlogan.GetComponent<UILabel>();
        script.Init(gameObject, m_objTabControl, badge.spriteName, badgeFrame.spriteName, UserData.Instance.Legions.m_pobjData["MyLegion"]["Name"].ToString(), slogan.text);

        gameObject.SetActive(false);
    }

    void OnClickChangeSlogan()
    {
        GameObject go = Instantiate(m_objChangeSloganInterfacePrefab) as GameObject;
        go.transform.parent = gameObject.transform.parent;
        go.transform.localPosition = new Vector3(0f, 0f, -25f);
        go.transform.localScale = Vector3.one;


        // The slogan panel gets the current label text and this panel, and this panel stays
        // visible.
        ChangeSloganInterface script = go.GetComponent<ChangeSloganInterface>();
        UILabel slogan = m_objSlogan.GetComponent<UILabel>();
        script.Init(slogan.text, gameObject);
    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(m_objTabControl);
    }
    void OnClickUpgradeBadge()
    {
        GameObject c = Instantiate(m_objUpgradeBadgeInterfacePrefab) as GameObject;
        c.transform.parent = gameObject.transform.parent;
        c.transform.localPosition = new Vector3(0f, 0f, -25f);
        c.transform.localScale = Vector3.one;

        UpgradeBadgeInterface script = c.GetComponent<UpgradeBadgeInterface>();
        // The whole Legions JSON is passed in, and the upgrade panel reads
        // "MyLegion"/"EmblemLevel" from it.
        script.Init(UserData.Instance.Legions.m_pobjData, gameObject, m_objTabControl, m_objBadge.GetComponent<UISprite>().spriteName);
        gameObject.SetActive(false);
    }
}
