/*
 * Drives the legion technology screen: the legion summary header, a grid of up to ten technology
 * icons, a detail panel for the selected technology, and buttons that open the shop and donation
 * windows. InitLegionInfoShow fills the header from cached MyLegion data and stores the tab
 * control used for every loading indicator, so it should run before the other entry points.
 * InitLegionTech or Refresh requests tech data. The reply is stored in the static m_objTechData
 * and rebuilds the grid, and the technology in the static m_n32ID is then selected again.
 * DonateCoinWindow calls back into ChangeLegionResource and Refresh after a donation.
 */
using System;
using System.Linq;
using UnityEngine;
using LitJson;

public class LegionTechnologyInterface : MonoBehaviour
{
    public GameObject m_objLegionName;

    public GameObject m_objLegionCapitalName;

    public GameObject m_objLevelContribute;

    public GameObject m_objLegionResource;

    public GameObject m_objLegionlevel;

    public GameObject m_objMembers;

    public GameObject m_objBadgeFrame;

    public GameObject m_objBadge;

    public GameObject m_objGrids;

    public GameObject m_objTechIconPrefab;

    public GameObject m_objSelectTech;

    public GameObject m_objSelectTechHints;

    public GameObject m_objSelectTechLabelLevel;

    public GameObject m_objSelectTechLabelPro;

    public GameObject m_objSelectTechLevel;

    public GameObject m_objSelectTechPro;

    public GameObject m_objDonateResourceWindowPrefab;

    public GameObject m_objDateTypeWindowPrefabe;

    public GameObject m_objLegionShopPrefab;


    GameObject m_objTabControl;

    /// <summary>
    /// Icons indexed by tech ID; slots for IDs the reply does not contain stay null.
    /// </summary>
    GameObject[] m_objTechs;

    /// <summary>
    /// Last GetTech reply. Being static, it is shared by all instances and kept after this object
    /// is destroyed. SelectTech and OnClickDonate read its Techs map, keyed by tech ID as a string.
    /// </summary>
    public static JsonData m_objTechData;

    public GameObject[] buttonTag = new GameObject[3];

    public LegionTechnologyInterface ()
    {
    }

    /// <summary>
    /// Selected tech ID. Being static, it is kept across instances and reselected after each grid
    /// rebuild.
    /// </summary>
    public static int m_n32ID = 0;

    public JsonData GetTechInfo() {
        return m_objTechData;
    }

    public void InitLegionInfoShow (GameObject control)
    {
        JsonData legionInfo = UserData.Instance.Legions.m_pobjData ["MyLegion"];

        m_objTabControl = control;

        UILabel uiLabel = m_objLegionName.GetComponent<UILabel> ();
        uiLabel.text = legionInfo ["Name"].ToString ();
        uiLabel = m_objLegionCapitalName.GetComponent<UILabel> ();
        uiLabel.text = legionInfo ["HeadName"].ToString ();
        uiLabel = m_objLegionlevel.GetComponent<UILabel> ();
        uiLabel.text = legionInfo ["LegionLevel"].ToString ();
        uiLabel = m_objMembers.GetComponent<UILabel> ();
        uiLabel.text = legionInfo ["MemberCount"].ToString ();

        char[] separator = new char[2];
        separator [0] = '/';
        separator [1] = '\\';

        string[] s = uiLabel.text.Split (separator);

        uiLabel = m_objLevelContribute.GetComponent<UILabel> ();
        uiLabel.text = legionInfo ["Contribute1"].ToString ();
        uiLabel = m_objLegionResource.GetComponent<UILabel> ();
        uiLabel.text = legionInfo ["Resources"].ToString ();

        UISprite uiSprite = m_objBadgeFrame.GetComponent<UISprite> ();
        // Frame sprite name is legion_frame0 followed by the emblem level, e.g. level 2 gives
        // legion_frame02.
        uiSprite.spriteName = "legion_frame0"
        + legionInfo ["EmblemLevel"].ToString ();
        uiSprite = m_objBadge.GetComponent<UISprite> ();
        // Badge sprite name keeps a .jpg suffix, e.g. emblem 3 gives badge3.jpg.
        uiSprite.spriteName = "badge" + legionInfo ["Emblem"].ToString () + ".jpg";

        if (GameClient.Instance.m_strLanguage == "en") {
            m_objLegionCapitalName.transform.localPosition = new Vector3 (344, 116, 0);
            m_objMembers.transform.localPosition = new Vector3 (358.2f, 82.6f, 0);
            m_objLegionResource.transform.localPosition = new Vector3 (647.4f, 81, 0);
            m_objLevelContribute.transform.localPosition = new Vector3 (502.8f, 50, 0);
            m_objSelectTechPro.transform.localPosition = new Vector3(246.92f, -167.4922f, -2);
            m_objSelectTechLevel.transform.localPosition = new Vector3(207.7f, -139.4922f, -2);
            buttonTag [0].transform.localPosition = new Vector3 (175f, 81f, 0);
            buttonTag [1].transform.localPosition = new Vector3 (448.1f, 81f, 0);
            buttonTag[2].transform.localPosition = new Vector3(175, 47, 0);
        }
    }

    void OnAckGetTech (Response res)
    {
        // The loading indicator is cleared before the check; on failure the screen keeps its
        // current content.
        UISystem.Instance.OnLoadOK (m_objTabControl);
        if (res.NetError || !res.Success) {
            return;
        }

        ShowTechInfo(res);
    }

    void ShowTechInfo(Response res){
        // A failed reply switches the tab control to another tab and hides this screen.
        if (res.NetError || !res.Success) {
            LegionTabControl legionTabControl;

            legionTabControl = m_objTabControl.GetComponent<LegionTabControl> ();
            legionTabControl.ChangeTab ();
            gameObject.SetActive (false);
            return;
        }

        m_objTechData = res.Data;

        UIGrid uiGrid = m_objGrids.GetComponent<UIGrid> ();
        // Previous icons are destroyed and detached before the rebuild, as in the shop grid.
        if (m_objTechs != null) {
            for (int i=0; i<m_objTechs.Length; i++) {
                Destroy (m_objTechs [i]);
            }
            m_objGrids.transform.DetachChildren ();
            m_objTechs = null;
        }

        // Ten fixed slots, one per tech ID 0 to 9; an icon is created only for IDs present as keys
        // in Techs.
        m_objTechs = new GameObject[10];

        for (int i=0; i<10; i++) {
            if (res.Data ["Techs"].Contains (i.ToString ())) {
                m_objTechs [i] = Instantiate (m_objTechIconPrefab) as GameObject;
                m_objTechs [i].name = i.ToString ("000000");
                m_objTechs [i].transform.parent = m_objGrids.transform;
                m_objTechs [i].transform.localPosition = new Vector3 (0f, 0f, -1f);
                m_objTechs [i].transform.localScale = Vector3.one;

                TechIconPrefab techIconPrefab = m_objTechs [i].GetComponent<TechIconPrefab>();

                techIconPrefab.Init(this.gameObject, i);
            }
        }

        uiGrid.Reposition ();
        // Reselects the stored tech so the detail panel shows the freshly loaded data.
        SelectTech (m_n32ID);
    }

    /// <summary>
    /// Needs m_objTechData loaded. The ID is stored even when Techs lacks it, and the panel is then
    /// left unchanged. Otherwise it sets the icon, the description, and the Level and Progress
    /// rows, each shown only when the entry has that field.
    /// </summary>
    public void SelectTech (int Id)
    {
        m_n32ID = Id;
        if (m_objTechData ["Techs"].Contains (Id.ToString ())) {
            UISprite uiSprite = m_objSelectTech.GetComponent<UISprite> ();

            // IDs outside 0 to 9 keep the current sprite.
            switch (Id) {
            case 0:
                uiSprite.spriteName = "cangku";
                break;

            case 1:
                uiSprite.spriteName = "legionLevel";
                break;

            case 2:
                uiSprite.spriteName = "jinbi";
                break;

            case 3:
                uiSprite.spriteName = "exp";
                break;

            case 4:
                uiSprite.spriteName = "cardExp";
                break;

            case 5:
                uiSprite.spriteName = "senlin";
                break;

            case 6:
                uiSprite.spriteName = "guowang";
                break;

            case 7:
                uiSprite.spriteName = "manghuan";
                break;

            case 8:
                uiSprite.spriteName = "diyu";
                break;

            case 9:
                uiSprite.spriteName = "legionShop";
                break;
            }

            DebugLog.Log (m_objTechData ["Techs"] [Id.ToString ()].ToJson ());
            StringIDLabel uiLabel = m_objSelectTechHints.GetComponent<StringIDLabel> ();
            uiLabel.text = m_objTechData ["Techs"] [Id.ToString ()] ["Description"].ToString ();

            UILabel uiLabel1;

            if (m_objTechData ["Techs"] [Id.ToString ()].Contains ("Level")) {
                m_objSelectTechLevel.SetActive (true);
                m_objSelectTechLabelLevel.SetActive (true);

                uiLabel1 = m_objSelectTechLevel.GetComponent<UILabel> ();
                // Level must parse as an integer; it is shown as the parsed number.
                uiLabel1.text = int.Parse (m_objTechData ["Techs"] [Id.ToString ()] ["Level"].ToString ()).ToString ();
            } else {
                m_objSelectTechLevel.SetActive (false);
                m_objSelectTechLabelLevel.SetActive (false);
            }

            if (m_objTechData ["Techs"] [Id.ToString ()].Contains ("Progress")) {
                m_objSelectTechPro.SetActive (true);
                m_objSelectTechLabelPro.SetActive (true);

                uiLabel1 = m_objSelectTechPro.GetComponent<UILabel> ();
                uiLabel1.text = m_objTechData ["Techs"] [Id.ToString ()] ["Progress"].ToString ();
            } else {
                m_objSelectTechPro.SetActive (false);
                m_objSelectTechLabelPro.SetActive (false);
            }
        }
    }

    /// <summary>
    /// Adds the donated amount to the shown total, e.g. 1200 plus 500 gives 1700. Both strings must
    /// parse as integers.
    /// </summary>
    public void ChangeLegionResource(string resource){
        UILabel resourceS = m_objLegionResource.GetComponent<UILabel> ();
        resourceS.text = (int.Parse (resourceS.text) + int.Parse (resource)).ToString ();
    }

    /// <summary>
    /// Same as ChangeLegionResource, applied to the level contribution label.
    /// </summary>
    public void ChangeLegionLevelContribute(string v){
        UILabel ContributeS = m_objLevelContribute.GetComponent<UILabel> ();
        ContributeS.text = (int.Parse (ContributeS.text) + int.Parse (v)).ToString ();
    }
        
    public void InitLegionTech ()
    {
        UISystem.Instance.ShowLoading (m_objTabControl);
        Refresh ();
    }

    public void Refresh(){
        HttpClient.Instance.Request ("legion.php?do=GetTech"
            , null, OnAckGetTech);
        UISystem.Instance.ShowLoading (m_objTabControl);
    }

    void OnClickBack ()
    {
        UISystem.Instance.Backward (m_objTabControl);
    }

    void OnClickLegionShop ()
    {
        // The shop is parented to this screen, so Unity destroys it together with this screen.
        GameObject layer = Instantiate (m_objLegionShopPrefab) as GameObject;
        layer.transform.parent = gameObject.transform;
        layer.transform.localScale = Vector3.one;
        layer.transform.localPosition = new Vector3 (0f, 0f, -15f);

        LegionShopInterface legionShopInterface = layer.GetComponent<LegionShopInterface> ();
        legionShopInterface.Init (m_objTabControl);
    }

    /// <summary>
    /// Tech 0 opens the coin donation window, and tech 1 always opens the donation type window.
    /// Techs 2 to 9 open that window unless blocked by the check below. Any other ID does nothing.
    /// </summary>
    void OnClickDonate (){
        switch (m_n32ID) {
        case 0:
            CreateDonateResourceWindow ();
            break;
        
        case 1:
            CreateDonateTypeWindow();
            break;

        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
            JsonData legioninfo = UserData.Instance.Legions.m_pobjData ["MyLegion"];
            string temp = m_objTechData["Techs"][m_n32ID.ToString()]["Progress"].ToString();
            // Progress is read as current/max, e.g. 40/40, with result[0] the current value and
            // result[1] the maximum.
            string[] result = temp.Split(new char[]{'/'});
            // When the tech's level equals the legion's level and its progress is full, the
            // cantuptec message is shown instead of the window.
            if (int.Parse(m_objTechData["Techs"][m_n32ID.ToString()]["Level"].ToString()) == int.Parse(legioninfo["LegionLevel"].ToString()) && result[0] == result[1]) {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer){
                    Alpha_MsgBox Script = layer.GetComponent<Alpha_MsgBox>();
                    Script.Init("cantuptec", "dialog_sclose");
                });
            }else {
                CreateDonateTypeWindow();
            }
            break;
        }
    }

    /// <summary>
    /// Called only for tech 0, so the coin window always gets ID 0 and makes a resource-pool
    /// donation.
    /// </summary>
    void CreateDonateResourceWindow() {
        GameObject layer = Instantiate (m_objDonateResourceWindowPrefab) as GameObject;
        layer.transform.parent = gameObject.transform;
        layer.transform.localScale = Vector3.one;
        layer.transform.localPosition = new Vector3 (0f, 0f, -15f);

        DonateCoinWindow donateCoin = layer.GetComponent<DonateCoinWindow> ();
        donateCoin.Init (m_objTabControl, m_n32ID);
    }

    void CreateDonateTypeWindow(){
        GameObject layer = Instantiate (m_objDateTypeWindowPrefabe) as GameObject;
        layer.transform.parent = gameObject.transform;
        layer.transform.localScale = Vector3.one;
        layer.transform.localPosition = new Vector3 (0f, 0f, -15f);

        ChangeDonateTypeWindow changeDonateTypeWindow = layer.GetComponent<ChangeDonateTypeWindow> ();
        changeDonateTypeWindow.Init (m_objTabControl, m_n32ID);
    }
}
