/*
 * Drives a dialog for donating to one legion technology by one of three donation types. Init fills
 * the hint labels and stores the panel that shows the loading overlay and the technology id. Types
 * 1 and 2 ask for confirmation, then post a Donate request. On success they refresh the parent
 * LegionTechnologyInterface and deduct a fixed amount from the local cash. Type 3 opens a separate
 * coin-donation window. On close, the legion list is requested again only if at least one donation
 * succeeded while the window was open.
 */
using UnityEngine;
using LitJson;

public class ChangeDonateTypeWindow : MonoBehaviour
{
    /// <summary>
    /// Set by a successful type 1 or type 2 donation. OnClickClose reads it to decide whether the
    /// legion list must be requested again.
    /// </summary>
    private bool m_bChange;
    public UILabel m_objHints1;
    public UILabel m_objHints2;
    public UILabel m_objHints3;
    /// <summary>
    /// Stays -1 until Init runs. OnClickType1 and OnClickType2 do nothing while it is still -1.
    /// </summary>
    private int m_n32TechId = -1;
    public GameObject m_objDonateCoinWindowPrefab;
    public UISprite m_pusBlack;
    private GameObject m_objControl;
    
    private int m_n32RequestCnt;

    /// <summary>
    /// Every hint string has each '_' turned into a line break, so "a_b" shows on two lines. The
    /// background sprite is dimmed to 0.8 alpha.
    /// </summary>
    public void Init(GameObject control, int type)
    {
        m_objHints1.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("legionContribution1").Replace("_","\n");
        m_objHints2.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("legionContribution2").Replace("_", "\n");
        m_objHints3.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("legionContribution3").Replace("_", "\n");
        m_objControl = control;
        m_n32TechId = type;
        m_pusBlack.alpha = 0.8f;
    }

    void OnClickType1()
    {
        if (m_n32TechId == -1)
            return;
        JsonData legion = UserData.Instance.Legions.m_pobjData["MyLegion"];
        string progress = LegionTechnologyInterface.m_objTechData["Techs"][LegionTechnologyInterface.m_n32ID.ToString()]["Progress"].ToString();
        string[] pArr = progress.Split(new char[] { '/' });
        // Donation is refused when the selected technology is already at the legion's level and
        // its "current/max" progress string has equal halves, for example level 3 in a level-3
        // legion with progress "500/500". The technology is read from LegionTechnologyInterface's
        // static id, not from m_n32TechId.
        if (int.Parse(LegionTechnologyInterface.m_objTechData["Techs"][LegionTechnologyInterface.m_n32ID.ToString()]["Level"].ToString()) == int.Parse(legion["LegionLevel"].ToString()) && (pArr[0] == pArr[1]))
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
                script.Init("cantuptec", "dialog_sclose");
            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
            {
                Agree_Cancel_MsgBox script = layer.GetComponent<Agree_Cancel_MsgBox>();
                script.Init("contribution1");
                // DonateType1 runs when the confirmation box closes and receives the button result
                // as an int.
                script.SetCallback(new MessageBox.MessageBoxCallback(DonateType1));
            });
        }
    }

    private void DonateType1(int ret)
    {
        // Only a result of 1 sends the request. Any other value closes the box without a request.
        if (ret == 1)
        {
            WWWForm data = new WWWForm();
            data.AddField("Coins", "0");
            data.AddField("TechType", m_n32TechId.ToString());
            data.AddField("Type", "1");
            // Type 1 sends Coins as "0" and only the type differs from DonateType2. The loading
            // overlay shown on m_objControl is cleared in the failure branch of the callback.
            HttpClient.Instance.Request("legion.php?do=Donate", data, OnDonateType1);
            UISystem.Instance.ShowLoading(m_objControl);
        }
    }
    private void OnDonateType1(Response res)
    {
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(m_objControl);
            return;
        }

        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
            script.Init("Donated", "dialog_sclose");
        });

        // The cash change is made locally by a fixed 100. The amount is not read from the
        // response.
        UserData.Instance.Info.Cash -= 100;

        // Assumes this window is parented directly under the LegionTechnologyInterface object, so
        // that its data can be refreshed after the donation.
        LegionTechnologyInterface tabControl = gameObject.transform.parent.GetComponent<LegionTechnologyInterface>();
        tabControl.Refresh();
        m_bChange = true;
    }

    void OnClickType2()
    {
        if (m_n32TechId == -1)
            return;
        JsonData legion = UserData.Instance.Legions.m_pobjData["MyLegion"];
        string progress = LegionTechnologyInterface.m_objTechData["Techs"][LegionTechnologyInterface.m_n32ID.ToString()]["Progress"].ToString();
        string[] pArr = progress.Split(new char[] { '/' });
        if (int.Parse(LegionTechnologyInterface.m_objTechData["Techs"][LegionTechnologyInterface.m_n32ID.ToString()]["Level"].ToString()) == int.Parse(legion["LegionLevel"].ToString()) && (pArr[0] == pArr[1]))
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
                script.Init("cantuptec", "dialog_sclose");
            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
            {
                Agree_Cancel_MsgBox script = layer.GetComponent<Agree_Cancel_MsgBox>();
                script.Init("contribution2");
                script.SetCallback(new MessageBox.MessageBoxCallback(DonateType2));
            });
        }
    }
    private void DonateType2(int ret)
    {
        if (ret == 1)
        {
            WWWForm data = new WWWForm();
            data.AddField("Coins", "0");
            data.AddField("TechType", m_n32TechId.ToString());
            data.AddField("Type", "2");
            HttpClient.Instance.Request("legion.php?do=Donate", data, OnDonateType2);
            UISystem.Instance.ShowLoading(m_objControl);
        }
    }

    private void OnDonateType2(Response res)
    {
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(m_objControl);
            return;
        }
        
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
        {
            Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
            script.Init("Donated", "dialog_sclose");
        });

        // Type 2 deducts a fixed 20 locally.
        UserData.Instance.Info.Cash -= 20;

        LegionTechnologyInterface tabControl = gameObject.transform.parent.GetComponent<LegionTechnologyInterface>();
        tabControl.Refresh();
        m_bChange = true;
    }

    void OnClickType3()
    {
        // Uses the same level/progress check as type 1 and type 2, but runs it without checking
        // m_n32TechId.
        JsonData legion = UserData.Instance.Legions.m_pobjData["MyLegion"];
        string progress = LegionTechnologyInterface.m_objTechData["Techs"][LegionTechnologyInterface.m_n32ID.ToString()]["Progress"].ToString();
        string[] pArr = progress.Split(new char[] { '/' });
        if (int.Parse(LegionTechnologyInterface.m_objTechData["Techs"][LegionTechnologyInterface.m_n32ID.ToString()]["Level"].ToString()) == int.Parse(legion["LegionLevel"].ToString()) && (pArr[0] == pArr[1]))
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox script = layer.GetComponent<Alpha_MsgBox>();
                script.Init("cantuptec", "dialog_sclose");
            });
        }
        else
        {
            // The coin window is placed under the same parent as this window, at z -35, and is
            // given the same loading panel and technology id.
            GameObject go = Instantiate(m_objDonateCoinWindowPrefab) as GameObject;
            go.transform.parent = gameObject.transform.parent.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 0, -35);

            DonateCoinWindow tScript = go.GetComponent<DonateCoinWindow>();
            tScript.Init(m_objControl, m_n32TechId);
        }
    }

    void OnClickClose()
    {
        // Skips the legion list request when nothing was donated, so a window closed without
        // donating costs no round trip.
        if(m_bChange)
        {
            UserData.Instance.RequestLegionList();
            UISystem.Instance.ShowLoading(m_objControl);
        }
        Destroy(gameObject);
    }
}
