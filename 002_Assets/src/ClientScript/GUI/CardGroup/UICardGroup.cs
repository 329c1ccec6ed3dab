/*
 * Drives the card-group screen: it tracks which card group is the default, keeps that default in
 * sync with the server, and fills the card and rune panels with the chosen group's contents.
 * OnLoad and OnRefresh start a fetch through OnGUIGetCardGroup, and OnGetUserCardGroup then
 * redraws the panels and runs tutorial hooks. Choosing a group from the selection box sends
 * SetDefalutGroup and redraws the panels once the server accepts it. m_strNowGroupId holds the
 * last default confirmed locally, and UserData.Instance.Info.DefaultGroup is reset to it when a
 * request fails.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Renbemex;

public class UICardGroup : MonoBehaviour
{
	private const string m_strGroupRunesSetPrefab = "GUI/CardGroup/CardsRunesSet";
	/// <summary>
	/// Set by setEquipCardsRunes: true when no group ID was given. It is passed to the cards/runes
	/// editor and decides whether GroupId is sent when saving.
	/// </summary>
	private bool m_bIsCreateNewGroud;
	
	public UIRuneMain m_UIRuneMain;
	public UICardMain m_UICardMain;
	public UICardUserInfo m_UICardUserInfo;
    public GameObject m_objScaleObject;
   
	/// <summary>
	/// Only incremented, once per successful group fetch.
	/// </summary>
	private int m_n32GetUserCardGroupCnt;
	
	/// <summary>
	/// 1 marks the fight (defend) group and 0 any other group. It is set in OnLoad from the group's
	/// Type and in OnClickCardGroupChg.
	/// </summary>
	private int m_GroupType;
	
	/// <summary>
	/// Last default group ID known to be in effect. Other methods copy it back into DefaultGroup
	/// when a server call fails.
	/// </summary>
	private string m_strNowGroupId;
	static UISystem.OnLayerCreate ws;
	
    public GameObject[] buttonTag = new GameObject[9];

	string m_sFightGroupTxt = "defendcardgroup";

	/// <summary>
	/// Label keys for ordinary group slots, indexed by slot position in OnGUIShowCardGroupChg, so
	/// at most ten slots can be labelled.
	/// </summary>
	string[] g_szCardGroupTxtKey = {
		"group1","group2","group3","group4",
		"group5","group6","group7","group8",
		"group9","group10"
	};

    /// <summary>
    /// For English only, shrinks the button labels to fit. Indexes 0–7 get explicit font sizes, and
    /// index 0 also gets a line width.
    /// </summary>
    void Awake()
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            for (int i = 0; i < buttonTag.Length; i++)
            {
                StringIDLabel sl = buttonTag[i].GetComponent<StringIDLabel>();
                switch (i)
                {
                    case 0:
                        sl.FontSize = new Vector2(22, 22);
                        sl.lineWidth = 200;
                        break;
                    case 1:
                        sl.FontSize = new Vector2(18, 18);
                        break;
                    case 2:
                    case 3:
                        sl.FontSize = new Vector2(20, 20);
                        break;
                    case 4:
                        sl.FontSize = new Vector2(20, 20);
                        break;
                    case 5:
                    case 6:
                    case 7:
                        sl.FontSize = new Vector2(20, 20);
                        break;
                    default:
                        break;
                }
            }
            buttonTag[8].transform.localScale = new Vector2(20, 20);
        }                    
    }			
	
	// Use this for initialization
	void Start ()
	{
		if (UserData.Instance.Info != null)
		{
			m_strNowGroupId = UserData.Instance.Info.DefaultGroup;
		}
	}

	void OnRefresh(UISystem.LoadOperation op)
	{
		op.bInLoading = true;

		// DefaultGroup may have been changed elsewhere while this screen was open. If it differs
		// from the confirmed ID, the server is told first. The list is refetched on success or
		// failure, with the local value reverted on failure.
		if (!string.IsNullOrEmpty(UserData.Instance.Info.DefaultGroup) &&  
			!UserData.Instance.Info.DefaultGroup.Equals(m_strNowGroupId))
		{
			WWWForm form = new WWWForm();
			form.AddField("GroupId", UserData.Instance.Info.DefaultGroup);
			HttpClient.Instance.Request("card.php?do=SetDefalutGroup", form, (ret) => {
				if (ret.Success)
				{
					m_strNowGroupId = UserData.Instance.Info.DefaultGroup; 
					OnGUIGetCardGroup();
				}
				else
				{
					UserData.Instance.Info.DefaultGroup = m_strNowGroupId;
					OnGUIGetCardGroup();
				}
			});
		}
		else
		{
			OnGUIGetCardGroup();
		}
	}
	
	void OnGUIExitGardGroup()
	{
		Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickButtonBack);
		UISystem.Instance.Backward(gameObject);
	}
	
	void OnGUIShowGroupSet()
	{
		showCardsRunesSet(true);
	}
	
	void OnGUIShowRunesSet()
	{
		showCardsRunesSet(false);
	}
	
	void OnGUIShowCardGroupChg()
	{
        UISystem.Instance.CreateMessageBox("CommonWindows/SelectGroup", delegate(GameObject layer)
		{
		    SelectGroup sg = layer.GetComponent<SelectGroup>();

		    // Players at level 11 or above also see the fight group. It is listed with ID -1 when
		    // they have not created one yet.
		    if (UserData.Instance.Info.Level >= 11)
		    {
		        int n32FightGroup = string.IsNullOrEmpty(UserData.Instance.CardGroup.GetFightGroup())
		            ? -1
		            : Int32.Parse(UserData.Instance.CardGroup.GetFightGroup());

                sg.AddElement(m_sFightGroupTxt, n32FightGroup);
		    }

			int n32CardGroupNum = UserInfo.CardGroupNumThatLevel(UserData.Instance.Info.Level);
		    string[] asCardGroupIDs = UserData.Instance.CardGroup.GetUserCardGroupIDs();
		    
		    int k = 0;
		    // j counts label slots and k walks the user's group IDs. Skipping the fight group with
		    // continue leaves j unchanged, so it uses no label. Example: 3 slots, IDs ["5","9"],
		    // fight group "9" gives group1→5, then group2→0 and group3→0, where 0 marks an empty
		    // slot.
		    for (int j = 0; j < n32CardGroupNum; k++)
		    {
                if (k < asCardGroupIDs.Length)
                {
                    if (asCardGroupIDs[k] == UserData.Instance.CardGroup.GetFightGroup())
                    {
                        continue;
                    }
                    sg.AddElement(g_szCardGroupTxtKey[j], Int32.Parse(asCardGroupIDs[k]));
                }
                else
                {
                    sg.AddElement(g_szCardGroupTxtKey[j], 0);
                }
                j++;
		    }

            if (!string.IsNullOrEmpty(UserData.Instance.Info.DefaultGroup))
                sg.setSelectElement(Int32.Parse(UserData.Instance.Info.DefaultGroup));
			sg.ShowGroup(OnClickCardGroupChg);
		});        
	}

	void OnClickCardGroupChg(int id) 
	{
	    // Either the placeholder -1 or the real fight group ID counts as the fight group.
	    if (id == -1 || (!string.IsNullOrEmpty(UserData.Instance.CardGroup.GetFightGroup()) &&
	        id == Int32.Parse(UserData.Instance.CardGroup.GetFightGroup())))
	    {
	        m_GroupType = 1;
	    }
	    else
	    {
	        m_GroupType = 0;
	    }

        // Only an existing group can become the default. The server must accept it before the
        // local IDs change and the panels are redrawn.
        if (UserData.Instance.CardGroup.GetUserCardGroup(id.ToString()) != null)
        {
            UISystem.Instance.ShowLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("GroupId", id);
            HttpClient.Instance.Request("card.php?do=SetDefalutGroup", form, (ret) => {
                UISystem.Instance.OnLoadOK(gameObject);
                if (ret.Success)
                {
                    m_strNowGroupId = id.ToString();

                    UserData.Instance.Info.DefaultGroup = id.ToString();
                    setEquipCardsRunes(id.ToString());
                    m_UICardUserInfo.updateAck();
                }
            });            
        }
        else
        {
            // There is no group yet, so the panels are cleared and put into create-new mode. For
            // the fight group, a dialog is also shown.
            setEquipCardsRunes(null);

            if (m_GroupType == 1)
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (layer) =>
                {
                    Alpha_MsgBox a = layer.GetComponent<Alpha_MsgBox>();
                    a.Init(string.Empty, "dialog_sclose");
                    a.setInfoText(Singleton<LanguageSystem>.Instance.IDTable.GetUIString("fightcardgroupdiscript"));
                });
            }
        }
    }

    void OnGetUserCardGroup(Response ret)
	{	 
	    // On failure the screen closes and the default group goes back to the last confirmed ID.
	    if (ret.NetError || !ret.Success)
	    {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            UserData.Instance.Info.DefaultGroup = m_strNowGroupId; 
            return;
	    }

		m_n32GetUserCardGroupCnt++;
        
        setEquipCardsRunes(UserData.Instance.Info.DefaultGroup);
        m_UICardUserInfo.updateAck();
        UISystem.Instance.OnLoadOK(gameObject);
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterCardRuneGroup);

	    // Starts polling for a selection box to close, at a 0.5 s base interval.
	    StartCoroutine(ResolveSelectGroupInGuild(0.5f));
        
        // 新手引导，卸下符文
        if (Singleton<GuideSystem>.Instance.InGuide("4") &&
            Singleton<GuideSystem>.Instance.CurrentGuideStep() == 6)
        {
            string[] asRuneIDs = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserRuneIDs();
            if (asRuneIDs.Length > 0)
            {
                GuideUnloadRunes(UserData.Instance.Info.DefaultGroup);
            }
        }
        
    }

    IEnumerator ResolveSelectGroupInGuild(float delay)
    {
        if (0f == delay)
        {
            yield return null;
        }
        else
        {
            // Each wait grows by delay, so with 0.5 the checks run at about 0.5, 1.5, 3, 5, 7.5
            // and 10.5 seconds. Polling stops at the first check that closes the box.
            for (int i = 0; i < 6; i++)
            {
                yield return new WaitForSeconds(delay * (i+1));
                if (DestroySelectGroupInGuild())
                    yield break;
            }
        }
    }

    /// <summary>
    /// Closes a SelectGroup under the UI camera, but only when an active Box is also present there.
    /// Returns whether it did so.
    /// </summary>
    bool DestroySelectGroupInGuild()
    {
        Box box = UISystem.Instance.uiCamera.GetComponentInChildren<Box>();
        if (box != null && box.gameObject.activeInHierarchy)
        {
            SelectGroup sg = UISystem.Instance.uiCamera.GetComponentInChildren<SelectGroup>();
            if (sg != null)
            {
                sg.OnClose();
                DebugLog.Log("DestroySelectGroupInGuild Success");
                return true;
            }
        }
        return false;
    }

	void OnLoad(UISystem.LoadOperation op)
	{
		op.bInLoading = true;
        
	    // Takes the current default as confirmed before fetching, so a later OnRefresh only
	    // contacts the server if something changes it.
	    m_strNowGroupId = UserData.Instance.Info.DefaultGroup;
	    OnGUIGetCardGroup();

        m_UICardUserInfo.updateUserInfo();

        if (UserData.Instance.CardGroup.GetUserCardGroup(m_strNowGroupId) != null)
            m_GroupType = UserData.Instance.CardGroup.GetUserCardGroup(m_strNowGroupId).Type;
	}
	
	void showCardsRunesSet(bool bShowCards)
	{
	    UISystem.Instance.CreateLayer("CardGroup/CardsRunesSet", delegate(GameObject layer)
			{
			    UICardsRunesSet ucrs = layer.GetComponent<UICardsRunesSet>();
				ucrs.IsCreateNewGroud = m_bIsCreateNewGroud;
				ucrs.Init(bShowCards, this, m_GroupType);
			});
	}
	
	public void OnGUIUpdateCardGroup()
	{
	}
    
    public string NowGroupId
	{
		get{return m_strNowGroupId;}
		set{m_strNowGroupId = value;}
	}
	
	/// <summary>
	/// Always clears both panels and resets slot limits from the player's level before loading
	/// anything. A null or empty ID leaves them empty and sets create-new mode.
	/// </summary>
	void setEquipCardsRunes(string groupID)
	{
        m_UICardMain.cleanEquipCards();
        m_UIRuneMain.cleanEquipRunes();

        int equipNum = UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level);
        
        int unlockLevel = UserInfo.CardNextSlotLevel(UserData.Instance.Info.Level);
        m_UICardMain.setMaxEquipNum(equipNum, unlockLevel);

        equipNum = UserInfo.RuneSlotThatLevel(UserData.Instance.Info.Level);

        unlockLevel = UserInfo.RuneNextSlotLevel(UserData.Instance.Info.Level);
        m_UIRuneMain.setMaxEquipNum(equipNum, unlockLevel);

        if (string.IsNullOrEmpty(groupID))
        {
            m_bIsCreateNewGroud = true;
            return;
        }

        m_bIsCreateNewGroud = false;
        
        string[] asCardIDs = UserData.Instance.CardGroup.GetUserCardGroup(groupID).GetUserCardIDs();
	    for (int i = 0; i < asCardIDs.Length; ++i)
	    {
            m_UICardMain.EquipCard(asCardIDs[i]);
	    }
		
        // Runes are read from the current DefaultGroup, while cards are read from groupID.
        string[] asRuneIDs = UserData.Instance.CardGroup.GetUserCardGroup(UserData.Instance.Info.DefaultGroup).GetUserRuneIDs();
        for (int i = 0; i < asRuneIDs.Length; ++i)
        {
            m_UIRuneMain.EquipRune(asRuneIDs[i]);
        }
	}
    
    // 新手引导专用
	void GuideUnloadRunes(string groupID)
	{
	    WWWForm form = new WWWForm();
		string strRet = string.Empty;
	    string[] asCardIDs = UserData.Instance.CardGroup.GetUserCardGroup(groupID).GetUserCardIDs();
	    if (asCardIDs != null)
	    {
	        // Joins the non-empty card IDs with "_". For example, ["12","","34"] gives "12_34".
	        for (int i = 0; i < asCardIDs.Length; ++i)
	        {
	            if (!string.IsNullOrEmpty(asCardIDs[i]))
	            {
                    if (strRet != string.Empty)
                        strRet += "_";
                    strRet += asCardIDs[i];
	            }
	        }
	    }
        
	    form.AddField("Type", m_GroupType);
		form.AddField("Cards", strRet);

		// GroupId is left out in create-new mode, so the save targets a new group.
		if (!m_bIsCreateNewGroud)
		{
			form.AddField("GroupId", groupID);
		}

        form.AddField("Runes", string.Empty);
        HttpClient.Instance.Request("card.php?do=SetCardGroup", form, (ret) =>
            {
                // A successful reply must carry data with a GroupId. That ID becomes the default,
                // and the list is refetched.
                if (ret.Success && ret.Body.Contains("data") && ret.Data.Contains("GroupId"))
                {
                    UserData.Instance.Info.DefaultGroup = ret.Data["GroupId"].ToString();
                    OnGUIGetCardGroup();
                }
            });
	}

    void OnGUIGetCardGroup()
    {
        UserData.Instance.RequestUserCardGroup();
    }
}
