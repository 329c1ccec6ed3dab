/*
 * Drives a legion screen with five tabs, each backed by one interface instance parented under this
 * object. OnLoad builds the interfaces, hides every tab button except the list's, requests legion
 * data and holds the screen in loading. A successful OnGetUserLegion then asks for the legion
 * list. OnGetLegionList clears loading, initialises the interfaces, and, when no tab is active
 * yet, opens my-legion for a member or the list otherwise. Every tab handler shares
 * m_objActiveButton and m_bDirty, and decides whether the player is a member from
 * UserData.Instance.Legion.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LegionTabControl : MonoBehaviour
{
    public GameObject m_objLegionListButton;
    public GameObject m_objLegionMemberButton;
    public GameObject m_objMyLegionButton;
    public GameObject m_objTechButton;
    public GameObject m_objApplyButton;

    public GameObject m_objPrefab_LegionList;
    public GameObject m_objPrefab_LegionApply;
    public GameObject m_objPrefab_LegionMember;
    public GameObject m_objPrefab_LegionTech;

    /// <summary>
    /// Marks the cached legion data as stale. The next switch to a tab that isn't already active
    /// re-requests it and then clears this flag.
    /// </summary>
    private bool m_bDirty = false;

    /// <summary>
    /// These hold one interface per tab, created in InitAllInterface. A tab handler brings its own
    /// interface forward at z -10 and parks the other four at z 100, inactive.
    /// </summary>
    private GameObject m_objLegionListInterface;
    private GameObject m_objLegionMemberInterface;
    private GameObject m_objLegionMyLegionInterface;
    private GameObject m_objLegionTechInterface;
    private GameObject m_objLegionApplyInterface;

    /// <summary>
    /// This is the highlighted tab button. Null means no tab is chosen, which lets OnGetLegionList
    /// pick one and keeps the same-tab early return in the handlers from firing.
    /// </summary>
    private GameObject m_objActiveButton;

    /// <summary>
    /// Other code can call this to force a data refresh on the next tab switch.
    /// </summary>
    public void SetDirty()
    {
        m_bDirty = true;
    }
    public bool GetDirty()
    {
        return m_bDirty;
    }

    /// <summary>
    /// Each instance is reparented here with unit scale and placed at z 100, behind the z -10 used
    /// for the shown tab.
    /// </summary>
    private void InitAllInterface()
    {
        // Legion List
        m_objLegionListInterface = Instantiate(m_objPrefab_LegionList) as GameObject;
        m_objLegionListInterface.transform.parent = gameObject.transform;
        m_objLegionListInterface.transform.localScale = Vector3.one;
        m_objLegionListInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionListInterface.SetActive(false);
        // The my-legion prefab path depends on the client language. English also sets all five tab
        // labels to font size 40.
        string path = "GUI/Society/legion/";
        if (GameClient.Instance.m_strLanguage == "en")
        {
            // EN
            path += "MyLegion/MyLegionInterface_en";
            m_objLegionListButton.GetComponentInChildren<StringIDLabel>().FontSize = new Vector2(40, 40);
            m_objLegionMemberButton.GetComponentInChildren<StringIDLabel>().FontSize = new Vector2(40, 40);
            m_objMyLegionButton.GetComponentInChildren<StringIDLabel>().FontSize = new Vector2(40, 40);
            m_objTechButton.GetComponentInChildren<StringIDLabel>().FontSize = new Vector2(40, 40);
            m_objApplyButton.GetComponentInChildren<StringIDLabel>().FontSize = new Vector2(40, 40);
        }
        else // Cn
            path += "MyLegion/MyLegionInterface_chs";

        // m_objLegionMyLegionInterface is assigned only inside this callback. If the prefab is not
        // found, a warning is logged and the field is never set, yet OnGetLegionList and the tab
        // handlers all use it.
        ResourceSystem.Load(path, delegate(UnityEngine.Object prefab)
        {
            if (null == prefab)
            {
                DebugLog.LogWarning(path + " could not found!");
                return;
            }
            m_objLegionMyLegionInterface = Instantiate(prefab) as GameObject;
            m_objLegionMyLegionInterface.transform.parent = gameObject.transform;
            m_objLegionMyLegionInterface.transform.localScale = Vector3.one;
            m_objLegionMyLegionInterface.transform.localPosition = new Vector3(0, 0, 100);
            m_objLegionListInterface.SetActive(false);
        });
        
        // Legion Apply
        m_objLegionApplyInterface = Instantiate(m_objPrefab_LegionApply) as GameObject;
        m_objLegionApplyInterface.transform.parent = gameObject.transform;
        m_objLegionApplyInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionApplyInterface.transform.localScale = Vector3.one;
        m_objLegionListInterface.SetActive(false);
        // Legion Member
        m_objLegionMemberInterface = Instantiate(m_objPrefab_LegionMember) as GameObject;
        m_objLegionMemberInterface.transform.parent = gameObject.transform;
        m_objLegionMemberInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionMemberInterface.transform.localScale = Vector3.one;
        m_objLegionListInterface.SetActive(false);
        // Legion Technology
        m_objLegionTechInterface = Instantiate(m_objPrefab_LegionTech) as GameObject;
        m_objLegionTechInterface.transform.parent = gameObject.transform;
        m_objLegionTechInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionTechInterface.transform.localScale = Vector3.one;
        m_objLegionListInterface.SetActive(false);       
    }

    private void OnLoad(UISystem.LoadOperation op)
    {
        // The screen is held in loading here. Either OnGetUserLegion's failure path or
        // OnGetLegionList calls OnLoadOK to release it.
        op.bInLoading = true;
        op.bResetSprite = false;

        InitAllInterface();

        // Only the list button stays visible until membership is known. OnList and OnMyLegion turn
        // the others back on.
        m_objLegionMemberButton.SetActive(false);
        m_objMyLegionButton.SetActive(false);
        m_objTechButton.SetActive(false);
        m_objApplyButton.SetActive(false);
        UserData.Instance.RequestLegion();
        UISystem.Instance.ShowLoading(gameObject);
    }

    private void OnGetUserLegion(Response res)
    {
        // On failure, loading is cleared and the screen is backed out. On success, loading stays
        // up while the list is requested, and OnGetLegionList clears it.
        if (res.NetError || !res.Success)
        {
             UISystem.Instance.OnLoadOK(gameObject);
             UISystem.Instance.Backward(gameObject);
             return;
        }
        UserData.Instance.RequestLegionList();
    }

    private void OnGetLegionList(Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if(res.NetError || !res.Success)
        {
             UISystem.Instance.Backward(gameObject);
             return;
        }

        LegionListInterface listInterface = m_objLegionListInterface.GetComponent<LegionListInterface>();
        listInterface.Init(gameObject);

        // MyLegion is an empty JSON object when the player has no legion, since Chat_RejectLegion
        // and ExitLegion reset it to "{}". A count of zero therefore skips the member-only
        // initialisation.
        if (res.Data["MyLegion"].Count != 0)
        {
            MyLegionInterface myLegionInterface = m_objLegionMyLegionInterface.GetComponent<MyLegionInterface>();
            myLegionInterface.Init(gameObject);

            LegionTechnologyInterface legionTech = m_objLegionTechInterface.GetComponent<LegionTechnologyInterface>();
            legionTech.InitLegionInfoShow(gameObject);
        }       
        // A default tab is chosen only when none is active. Chat_EnterLegion and
        // CreateLegionSucess clear the active button first, so their refreshes reopen a tab here.
        if(null == m_objActiveButton)
        { 
            if (res.Data["MyLegion"].Count != 0)
                OnMyLegion();
            else
                OnList();
        } 
    }

    // legion interface
    private void Chat_RejectLegion()
    {
        // Local membership is wiped to empty objects. The active button is then cleared so that
        // OnList does not return early when the list tab is already highlighted.
        UserData.Instance.Legions.m_pobjData["MyLegion"] = JsonMapper.ToObject("{}");
        UserData.Instance.Legions.m_pobjData["MyInfo"] = JsonMapper.ToObject("{}");
        actButton(null);
        OnList();
    }

    private void Chat_EnterLegion()
    {
        // Loading is cleared by OnGetLegionList. Clearing the active button lets that handler open
        // my-legion if the player is now a member.
        UISystem.Instance.ShowLoading(gameObject);
        UserData.Instance.RequestLegionList();
        actButton(null);
    }
    /// <summary>
    /// Swaps highlight sprites. The old button goes back to "button_2" and the new one becomes
    /// "button_3".
    /// </summary>
    private void actButton(GameObject button)
    {
        UIButton tempButton;
        UISprite tempSprite;
        // A previous button that is no longer active in the hierarchy is left as it is, including
        // its highlight sprite.
        if(null != m_objActiveButton && m_objActiveButton.activeInHierarchy) 
        {
            m_objActiveButton.transform.localPosition = new Vector3(m_objActiveButton.transform.localPosition.x, m_objActiveButton.transform.localPosition.y, m_objActiveButton.transform.localPosition.z);
            tempButton = m_objActiveButton.GetComponent<UIButton>();
            tempSprite = tempButton.GetComponentInChildren<UISprite>();
            tempSprite.spriteName = "button_2";
        }
       
        m_objActiveButton = button;
        // Passing null only removes the highlight. No button is marked as current afterwards.
        if(null == button)
            return;

        m_objActiveButton.transform.localPosition = new Vector3(m_objActiveButton.transform.localPosition.x, m_objActiveButton.transform.localPosition.y, m_objActiveButton.transform.localPosition.z);
        tempButton = m_objActiveButton.GetComponent<UIButton>();
        tempSprite = tempButton.tweenTarget.GetComponent<UISprite>();
        tempSprite.spriteName = "button_3";
    }

    private void OnList()
    {
        // Nothing happens if the list tab is already the active one, not even the dirty-data
        // refresh.
        if (m_objActiveButton == m_objLegionListButton)
            return;

        if (m_bDirty)
        {
            UserData.Instance.RequestLegion();
            UISystem.Instance.ShowLoading(gameObject);
            m_bDirty = false;
        }

        m_objLegionListInterface.SetActive(true);
        m_objLegionListInterface.transform.localPosition = new Vector3(0, 0, -10);
        m_objLegionMyLegionInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionApplyInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionMemberInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionTechInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionMyLegionInterface.SetActive(false);
        m_objLegionApplyInterface.SetActive(false);
        m_objLegionMemberInterface.SetActive(false);
        m_objLegionTechInterface.SetActive(false);

        LegionListInterface listInterface = m_objLegionListInterface.GetComponent<LegionListInterface>();
        // A missing Legion object or a LegionId of "0" means the player has no legion. In that
        // case the four member tabs are hidden and the list's ActiveButton is called. For a
        // member, the tabs are shown and HideButton is called instead.
        if (UserData.Instance.Legion == null || UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            m_objLegionMemberButton.SetActive(false);
            m_objMyLegionButton.SetActive(false);
            m_objTechButton.SetActive(false);
            m_objApplyButton.SetActive(false);
            listInterface.ActiveButton();
        }
        else
        {
            m_objLegionMemberButton.SetActive(true);
            m_objMyLegionButton.SetActive(true);
            m_objTechButton.SetActive(true);
            m_objApplyButton.SetActive(true);
            listInterface.HideButton();
        }

        actButton(m_objLegionListButton);
        listInterface.ResetPosition();
    }

    private void OnMyLegion()
    {
        // Member-only tabs fall back to the list when there is no Legion object or when LegionId
        // is "0". OnMember, OnTech and OnApply use the same guard.
        if (UserData.Instance.Legion == null)
        { 
            OnList();
            return;
        }
        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
            return;
        }

        if (m_objActiveButton == m_objMyLegionButton)
            return;

        if (m_bDirty)
        {
            UserData.Instance.RequestLegion();
            UISystem.Instance.ShowLoading(gameObject);
            m_bDirty = false;
        }

        m_objLegionMyLegionInterface.SetActive(true);
        m_objLegionMyLegionInterface.transform.localPosition = new Vector3(0, 0, -10);
        m_objLegionListInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionApplyInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionMemberInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionTechInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionListInterface.SetActive(false);
        m_objLegionApplyInterface.SetActive(false);
        m_objLegionMemberInterface.SetActive(false);
        m_objLegionTechInterface.SetActive(false);
        // The member tab buttons are re-enabled here because OnGetLegionList can open this tab
        // directly after OnLoad hid them, without going through OnList.
        m_objLegionMemberButton.SetActive(true);
        m_objMyLegionButton.SetActive(true);
        m_objTechButton.SetActive(true);
        m_objApplyButton.SetActive(true);
        actButton(m_objMyLegionButton);
    }

    private void OnMember()
    {
        if (UserData.Instance.Legion == null)
        {
            OnList();
            return;
        }
        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
            return;
        }

        if (m_objActiveButton == m_objLegionMemberButton)
            return;

        if (m_bDirty)
        {
            UserData.Instance.RequestLegion();
            UISystem.Instance.ShowLoading(gameObject);
            m_bDirty = false;
        }

        // The member interface is re-initialised every time the tab is entered, while my-legion is
        // initialised only in OnGetLegionList.
        LegionMemberInterface memberInterface = m_objLegionMemberInterface.GetComponent<LegionMemberInterface>();
        memberInterface.Init(gameObject);
        m_objLegionMemberInterface.SetActive(true);
        m_objLegionMemberInterface.transform.localPosition = new Vector3(0, 0, -10);
        m_objLegionListInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionMyLegionInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionApplyInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionTechInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionListInterface.SetActive(false);
        m_objLegionMyLegionInterface.SetActive(false);
        m_objLegionApplyInterface.SetActive(false);
        m_objLegionTechInterface.SetActive(false);
        actButton(m_objLegionMemberButton);
    }

    private void OnTech()
    {
        if (UserData.Instance.Legion == null)
        {
            OnList();
            return;
        }
        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
            return;
        }

        if (m_objActiveButton == m_objTechButton)
            return;

        if (m_bDirty)
        {
            UserData.Instance.RequestLegion();
            UISystem.Instance.ShowLoading(gameObject);
            m_bDirty = false;
        }
        LegionTechnologyInterface techInterface = m_objLegionTechInterface.GetComponent<LegionTechnologyInterface>();
        // The technology list is rebuilt on every entry to this tab, while its legion-info part is
        // set up in OnGetLegionList.
        techInterface.InitLegionTech();
        m_objLegionTechInterface.SetActive(true);
        m_objLegionTechInterface.transform.localPosition = new Vector3(0, 0, -10);
        m_objLegionListInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionMyLegionInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionApplyInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionMemberInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionListInterface.SetActive(false);
        m_objLegionMyLegionInterface.SetActive(false);
        m_objLegionApplyInterface.SetActive(false);
        m_objLegionMemberInterface.SetActive(false);
        actButton(m_objTechButton);
    }

    private void OnApply()
    {
        if (UserData.Instance.Legion == null)
        {
            OnList();
            return;
        }

        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
            return;
        }

        if (m_objActiveButton == m_objApplyButton)
            return;

        if (m_bDirty)
        {
            UserData.Instance.RequestLegion();
            UISystem.Instance.ShowLoading(gameObject);
            m_bDirty = false;
        }

        // The apply interface is re-initialised with this object on every entry to the tab.
        LegionApplyInterface applyInterface = m_objLegionApplyInterface.GetComponent<LegionApplyInterface>();
        applyInterface.Init(gameObject);

        m_objLegionApplyInterface.SetActive(true);
        m_objLegionApplyInterface.transform.localPosition = new Vector3(0, 0, -10);
        m_objLegionListInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionMyLegionInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionMemberInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionTechInterface.transform.localPosition = new Vector3(0, 0, 100);
        m_objLegionListInterface.SetActive(false);
        m_objLegionMyLegionInterface.SetActive(false);
        m_objLegionMemberInterface.SetActive(false);
        m_objLegionTechInterface.SetActive(false);
        actButton(m_objApplyButton);
    }

    // MyLegion interface
    public void ExitLegion()
    {
        // Resets the local legion fields to their no-membership values. A LegionId of 0 makes the
        // tab guards treat the player as having no legion.
        if (UserData.Instance.Legion != null)
        {
            UserData.Instance.Legion.m_pobjData["LegionId"] = 0;
            UserData.Instance.Legion.m_pobjData["LegionName"] = string.Empty;
            UserData.Instance.Legion.m_pobjData["StrengExpAdd"] = 0;
            UserData.Instance.Legion.m_pobjData["Duty"] = 0;
        }
        else
        {
            // With no Legion object, the screen is backed out, but the code still goes on to clear
            // Legions and show the message.
            DebugLog.Log("UserData.Instance.Legion == null");
            UISystem.Instance.Backward(gameObject);
        }
        UserData.Instance.Legions.m_pobjData["MyLegion"] = JsonMapper.ToObject("{}");
        UserData.Instance.Legions.m_pobjData["MyInfo"] = JsonMapper.ToObject("{}");
        // If the list tab is already active, OnList returns at once, so the member tab buttons
        // keep their current visibility.
        OnList();
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox",
        delegate(GameObject layer)
        {
            Alpha_MsgBox logic = layer.GetComponent<Alpha_MsgBox>();
            logic.Init("ExitLegionDone", "dialog_sclose");
        });
    }

    // Create Legion interface
    public void CreateLegionSucess()
    {
        // Called by CreateLegion after the server confirms the new legion. Legion data is fetched
        // again, and the active button is cleared so that OnGetLegionList will pick a tab again
        // when it next runs.
        UISystem.Instance.ShowLoading(gameObject);
        UserData.Instance.RequestLegion();
        actButton(null);
    }

    public void DeleteLegion(string strLegionId)
    {
        // Removal from the list is left to the list interface, keyed by the legion id string.
        LegionListInterface logic = m_objLegionListInterface.GetComponent<LegionListInterface>();
        logic.DeleteLegion(strLegionId);
    }

    public void ChangeTab()
    {
        // Unlike the tab handlers, this reads Legion without a null check, so
        // UserData.Instance.Legion must be set before ChangeTab is called.
        if (UserData.Instance.Legion.m_pobjData["LegionId"].ToString() == "0")
        {
            OnList();
        }
        else 
        {
            OnMyLegion();
        }
    }

}
