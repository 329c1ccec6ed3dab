/*
 * Lets the player enter a coin amount and donate it either to the legion's resource pool or to one
 * legion technology, depending on the tech ID passed to Init. The amount is held only as the text
 * of the label on m_objLabel. The Add and Max buttons write that text, and the confirm button
 * reads it, checks it against the player's coins and the contribution limit, then posts it to the
 * server. OnAckAdd handles the reply: it updates the parent LegionTechnologyInterface, shows a
 * message and subtracts the coins locally. Init must run before any button handler, since it
 * stores the tab control used for loading indicators and the tech ID.
 */
using System;
using UnityEngine;
using LitJson;

public class DonateCoinWindow : MonoBehaviour
{
    public GameObject m_objLabel;
    public UISprite m_pusBlack;
    public GameObject[] buttonTag = new GameObject[2];

    GameObject m_objTabControl;
    /// <summary>
    /// Amount text captured when the request is sent, so the reply handler deducts what was
    /// submitted even if the label changes meanwhile; cleared on failure.
    /// </summary>
    string m_strAddResource;
    /// <summary>
    /// Zero selects the resource-pool donation; any other value is sent as TechType.
    /// </summary>
    int m_n32TechID;
    /// <summary>
    /// Set once a technology donation succeeds; closing the window then requests a fresh legion
    /// list.
    /// </summary>
    bool m_bChange;

    public DonateCoinWindow ()
    {
    }

    public void Init (GameObject control, int id)
    {
        m_pusBlack.alpha = 0.8f;
        m_objTabControl = control;
        m_n32TechID = id;

        // Only sprites from the ui_text atlas are resized to their native pixel size; all other
        // sprites keep their layout size.
        UISprite[] pasButton = gameObject.transform.GetComponentsInChildren<UISprite> ();
        foreach (UISprite each in pasButton) {
            if (each.atlas.name != "ui_text")
                continue;
            each.MakePixelPerfect ();
        }

        if (GameClient.Instance.m_strLanguage == "en") {
            buttonTag [0].GetComponent<StringIDLabel> ().FontSize = new Vector2 (32, 32);
            buttonTag [1].GetComponent<StringIDLabel> ().FontSize = new Vector2 (32, 32);
        }
    }

    void OnClickAdd (){
        UILabel uiLabel = m_objLabel.GetComponent<UILabel> ();
        if (uiLabel.text == string.Empty || uiLabel.text == null) {
            uiLabel.text = "0" ;
        }
        // Each press adds 1000; an empty label counts as 0, so the first press gives 1000.
        uiLabel.text = (int.Parse(uiLabel.text) + 1000) + "";
    }

    void OnCancelButton()
    {
        // Only after a successful tech donation does closing reload the legion list and show
        // loading on the tab control.
        if (m_bChange) {
            UserData.Instance.RequestLegionList ();
            UISystem.Instance.ShowLoading (m_objTabControl);
        }
        Destroy (gameObject);
    }

    void OnClickMax ()
    {
        UILabel uiLabel = m_objLabel.GetComponent<UILabel> ();
        // Max fills in the smaller of the player's coins and the limit, e.g. 5000 coins with a
        // 3000 limit gives 3000.
        if (UserData.Instance.Info.Coins >= Singleton<LegionSetting>.Instance.conis_contribute_limit ()) {
            uiLabel.text = Singleton<LegionSetting>.Instance.conis_contribute_limit ().ToString ();
        }else {
            uiLabel.text = UserData.Instance.Info.Coins.ToString ();
        }

    }

    void OnSureButton ()
    {
        Alpha_MsgBox script;

        UILabel uiLabel = m_objLabel.GetComponent<UILabel> ();
        if (uiLabel.text == string.Empty)
            return;

        // An amount above the player's coins, then one above the contribution limit, shows a
        // message and stops before any request is sent.
        if (uiLabel.text != null && int.Parse (uiLabel.text) > UserData.Instance.Info.Coins) {
            UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                script = layer.GetComponent<Alpha_MsgBox>();
                script.Init("MoreThanCurrentCoins","dialog_sclose");
            });

            return;
        }

        if (int.Parse (uiLabel.text) > Singleton<LegionSetting>.Instance.conis_contribute_limit ()) {
            UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
                script = layer.GetComponent<Alpha_MsgBox>();
                script.Init("InputOverflow","dialog_sclose");
            });

            return;
        }

        // Resource donations send only Coins; tech donations add the tech ID and a Type field of
        // 3, and both replies go to OnAckAdd.
        if (m_n32TechID == 0) {
            WWWForm form = new WWWForm ();
            form.AddField ("Coins", uiLabel.text);
            HttpClient.Instance.Request ("legion.php?do=Resources", form, OnAckAdd);
        } else {
            WWWForm form = new WWWForm ();
            form.AddField ("TechType", m_n32TechID.ToString ());
            form.AddField ("Type", "3");
            form.AddField ("Coins", uiLabel.text);
            HttpClient.Instance.Request ("legion.php?do=Donate", form, OnAckAdd);
        }
        UISystem.Instance.ShowLoading (m_objTabControl);
        m_strAddResource = uiLabel.text;
    }

    void OnAckAdd (Response res)
    {
        // On failure the loading indicator is cleared and the pending amount is dropped, so no
        // coins are deducted.
        if (res.NetError || !res.Success) {
            UISystem.Instance.OnLoadOK (m_objTabControl);
            m_strAddResource = null;
            return;
        }

        LegionTechnologyInterface script;
        // The window must be a child of a LegionTechnologyInterface, as CreateDonateResourceWindow
        // makes it.
        script = gameObject.transform.parent.GetComponent<LegionTechnologyInterface>();
        // A resource donation adds the amount straight onto the shown total. A tech donation marks
        // the window changed and re-requests tech data through Refresh, which also shows loading
        // again.
        if (m_n32TechID == 0) {
            UISystem.Instance.OnLoadOK (m_objTabControl);

            script.ChangeLegionResource (m_strAddResource);
        } else {
            m_bChange = true;
            script.Refresh();
        }

        if (m_n32TechID == 0) {
            UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox",delegate(GameObject layer) {
                Alpha_MsgBox _script = layer.GetComponent<Alpha_MsgBox>();
                _script.Init("DonateAssetDone","dialog_sclose");
            });
        }else {
            UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox",delegate(GameObject layer) {
                Alpha_MsgBox _script = layer.GetComponent<Alpha_MsgBox>();
                _script.Init("Donated","dialog_sclose");
            });
        }

        // Coins are deducted locally from the submitted amount, not read back from the reply.
        UserData.Instance.Info.Coins -= int.Parse (m_strAddResource);
    }
}
