/*
 * Drives the lobby's player header and its collapsible panel of activity shortcut buttons. Server
 * responses and user-info refreshes decide which activities are on. Each CreateXxx or DestroyXxx
 * wrapper records that in m_activityStatusList and makes sure the common toggle button is visible.
 * The matching underscore method clones m_pobjActivityItem into m_objActivityList only while the
 * panel is expanded (beShowActivity). OnCommonActivity_ rebuilds the buttons from the status flags
 * when the panel opens and destroys them when it closes. The same refresh also adds or removes the
 * badges on the header buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserInfoNotice : MonoBehaviour
{
    /// <summary>
    /// Header labels that OnUpdateUserInfo fills with level, nickname, gems (info.Cash), coins and
    /// VIP level.
    /// </summary>
    public UILabel m_pobjLvLabel;
    public UILabel m_pobjNameLabel;
    public UILabel m_pobjGemLabel;
    public UILabel m_pobjCoinLabel;
    public UILabel m_pobjVipLabel;
    /// <summary>
    /// Menu, shop and activity buttons act only as parents for the mail, free-card and welfare
    /// badges, which are placed at fixed local offsets.
    /// </summary>
    public UIButton m_pobjMenuButton;
    public UIButton m_pobjShopButton;
    public UIButton m_pobjActivityButton;
    public GameObject m_PlayerHeader;
    /// <summary>
    /// Holder and prefab for the single award icon that CreateAward and DestroyAward manage.
    /// </summary>
    public GameObject  m_objAwardParent;
    public GameObject  m_objAwardPrefab;
    public GameObject m_objPlayGround;
    public UITexture m_objHeaderPic;
    public UISprite   m_objHeadBgSprite;
    /// <summary>
    /// Badge templates that are cloned, never shown directly: m_LabelNew for friend requests,
    /// m_LabelSigh for mail and welfare, m_LabelFree for the shop.
    /// </summary>
    public GameObject m_LabelNew;
    public GameObject m_LabelSigh;
    public GameObject m_LabelFree;
    /// <summary>
    /// Grid that lays out the activity buttons; it is repositioned after every button is added or
    /// removed.
    /// </summary>
    public UIGrid     m_objActivityList;
    public GameObject m_pObjCommon;
    /// <summary>
    /// Prefab cloned once for every activity button; each clone gets its own name, sprite and click
    /// handler.
    /// </summary>
    public GameObject m_pobjActivityItem;
	
    /// <summary>
    /// Live badge clones; a null field means the badge is absent, and each Create method checks it
    /// before cloning.
    /// </summary>
    GameObject m_objLabelNew;
    GameObject m_objLabelSigh;
    GameObject m_objLabelFree;
	GameObject m_objLabelWelfare;

    /// <summary>
    /// Live activity buttons, one per ActivityType member; they are non-null only while the panel
    /// is expanded and the activity's flag is 1.
    /// </summary>
    GameObject m_objBossNotice;
    GameObject m_objThieveNotice;
    GameObject m_objChopshopNotice;
    GameObject m_objMisteryNotice;
    GameObject m_objRenLoad;
    GameObject m_objApplyFriend;
    GameObject m_objCoinNotice;
	GameObject m_objSignNotice;

    /// <summary>
    /// Must equal the number of ActivityType members (eight), because the enum values index
    /// m_activityStatusList.
    /// </summary>
    private const int activityCount = 8;
    /// <summary>
    /// One entry per ActivityType: 1 means the activity is on and its button should exist whenever
    /// the panel is open; 0 means off. The flags outlive the buttons, so collapsing and reopening
    /// the panel restores them.
    /// </summary>
    private int[] m_activityStatusList = new int[activityCount];

    public UIButton m_btnCommon;
    private GameObject m_objAward;
	
    /// <summary>
    /// Second grid, holding the playground and other entry buttons; OnGetPlayGround and RefreshGrid
    /// reposition it.
    /// </summary>
    public UIGrid m_Gride;
    public GameObject m_btnStrength;
    public GameObject m_btnAtheletics;
    public GameObject m_btnScroll;
    public UISprite m_usExpIcon;

    public GameObject m_btnSocial;

    public UISprite m_btnCommonBk;
    public GameObject m_objCommonBtn;

    /// <summary>
    /// beActiveActivity is true while the common toggle button is shown; beShowActivity is true
    /// while the activity panel is expanded and its buttons exist.
    /// </summary>
    private bool beActiveActivity = false;
    private bool beShowActivity = false;

    /// <summary>
    /// The numeric values are array indexes into m_activityStatusList, so members must stay
    /// contiguous from 0 and their count must match activityCount.
    /// </summary>
    enum ActivityType
    {
        Boss = 0,
        Thieve,
        Chopshop,
        Mistery,
        Renload,
        ApplyFriend,
        Coin,
		Sign,
    }
	
    // Use this for initialization
    void Start ()
    {
        // Sets every activity to off before any create or destroy call can run.
        for (int i = 0; i < activityCount; ++i)
        {
            m_activityStatusList[i] = 0;
        }
    }

    /// <summary>
    /// Response callback for a user-info request; on failure it only logs and leaves the header as
    /// it is.
    /// </summary>
    void OnGetUserInfo(Response ret)
    {
        if (!ret.Success)
        {
            DebugLog.Log("Get User Info failure");            
            return;
        }
        OnUpdateUserInfo();
    }

    /// <summary>
    /// A stat of "0" hides the playground entry. Any other stat shows it only at level 10 or
    /// higher; below that its current state is left untouched. Either way the entry grid is laid
    /// out again.
    /// </summary>
    void OnGetPlayGround(Response2 res)
    {
        if(!res.Success)
        {
            return;
        }
        if(res.Data["stat"].ToString()=="0")
        {
            m_objPlayGround.SetActive(false);
        }
        else
        {
            if(UserData.Instance.Info.Level>= 10)
                m_objPlayGround.SetActive(true);
        }
        m_Gride.Reposition();
    }

    /// <summary>
    /// Shows the common toggle button and marks it active before the level check, so later wrappers
    /// skip this path. The beShow argument is not read.
    /// </summary>
    void OnShowCommon(bool beShow)
    {
        m_objCommonBtn.gameObject.SetActive(true);
        beActiveActivity = true;
        StartCoroutine(HideComActivityByLowLevel());
    }
    /// <summary>
    /// If user info has not arrived yet, waits 0.2 seconds once before reading the level. Only
    /// players above level 1 get the panel opened automatically; for them OnCommonActivity_ builds
    /// the buttons already flagged.
    /// </summary>
    IEnumerator HideComActivityByLowLevel()
    {
        if(UserData.Instance.Info == null)
            yield return new WaitForSeconds(0.2f);
        if(UserData.Instance.Info.Level >1)
        {
            beShowActivity = true;
            OnCommonActivity_();
        }
    }

    /// <summary>
    /// Hides the toggle button and the panel once no activity button object exists. It checks the
    /// objects, not the status flags.
    /// </summary>
    void RefreshCommonActive()
    {
        if (m_objBossNotice== null &&
            m_objChopshopNotice == null &&
            m_objMisteryNotice == null &&
            m_objThieveNotice == null &&
            m_objRenLoad == null &&
            m_objApplyFriend == null &&
            m_objCoinNotice == null &&
			m_objSignNotice == null)
        {
            m_objCommonBtn.gameObject.SetActive(false);
            beActiveActivity = false;
            m_pObjCommon.gameObject.SetActive(false);
        }
    }

    void OnCommonShowOver()
    {

    }

    /// <summary>
    /// Looks only at the first thief in UserData.Instance.Thieves. An alive thief with FleeTime
    /// above 0 and no button yet schedules creation. A dead thief, or FleeTime below 0, schedules
    /// removal. An alive thief with FleeTime exactly 0 changes nothing.
    /// </summary>
    void OnGetThieves(Response ret)
    {
        ThievesInfo thi = UserData.Instance.Thieves;
        // An empty or missing list removes an existing thief button.
        if (thi != null && thi.Count > 0)
        {
            if (thi.Get(0) != null && !thi.Get(0).isDead &&
                thi.Get(0).FleeTime > 0
                && m_objThieveNotice == null)
            {
                // Creation and removal are handed to GameClient.Instance.NextTick rather than
                // called here.
                GameClient.Instance.NextTick(CreateThievesNotice);
            }

            if (thi.Get(0) != null)
            {
                if (thi.Get(0).isDead || thi.Get(0).FleeTime < 0)
                {
                    GameClient.Instance.NextTick(DestroyThievesNotice);
                }
            }
                 
        }
        else if (m_objThieveNotice != null)
        {
            GameClient.Instance.NextTick(DestroyThievesNotice);
        }

       
    }

    /// <summary>
    /// Every CreateXxx wrapper follows the same steps. It flags the activity first, so the button
    /// can be rebuilt later even if nothing is shown now. Next it reveals the toggle button if
    /// needed. It creates the button only when the panel is expanded.
    /// </summary>
    void CreateThievesNotice()
    {
        m_activityStatusList[(int)ActivityType.Thieve] = 1;

        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }
        // With the panel collapsed, the flag alone is kept; OnCommonActivity_ creates the button
        // when the panel opens.
        if (!beShowActivity)
            return;
        CreateThievesNotice_();
    }

    void CreateSignNotice()
    {
        m_activityStatusList[(int)ActivityType.Sign] = 1;

        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }
        if (!beShowActivity)
            return;
        CreateSignNotice_();
    }

    /// <summary>
    /// Every underscore creator does nothing if its button already exists, so repeated refreshes
    /// never duplicate a button. Otherwise it parents a clone under the activity grid at the origin
    /// with unit scale. It sets the first child sprite and points the clone's UIButtonMessage at
    /// this object with the click handler's method name. Finally it lays out the grid again.
    /// </summary>
    void CreateSignNotice_()
    {
        if (m_objSignNotice != null)
        {
            return;
        }

        m_objSignNotice = (GameObject)Instantiate(m_pobjActivityItem);
		m_objSignNotice.name = "Sign_button";
        // Parenting through transform.parent keeps world position, so the local position and scale
        // are reset right after.
        m_objSignNotice.transform.parent = m_objActivityList.transform;
        m_objSignNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objSignNotice.transform.localScale = Vector3.one;
        UISprite sprite = m_objSignNotice.gameObject.GetComponentInChildren<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "sign";
        }
        // The handler name is a plain string and must match the name of a method that receives
        // clicks on this object.
        m_objSignNotice.GetComponent<UIButtonMessage>().target = gameObject;
        m_objSignNotice.GetComponent<UIButtonMessage>().functionName = "OnClickSignBtn";

        m_objActivityList.Reposition();
    }

    /// <summary>
    /// Every DestroyXxx clears the flag even when no button exists, so a collapsed panel will not
    /// recreate it later. If a button does exist, it is destroyed, the grid is laid out again, and
    /// the toggle button may be hidden.
    /// </summary>
    void DestroySignNotice()
    {
        m_activityStatusList[(int)ActivityType.Sign] = 0;
        if (m_objSignNotice != null)
        {
            Destroy(m_objSignNotice);
            // The field is cleared at once because Unity destroys the object only at the end of
            // the frame; a later null check in the same frame would otherwise still see it.
            m_objSignNotice = null;
            m_objActivityList.Reposition();
            RefreshCommonActive();
        }
    }

    void CreateCoinNotice()
    {
        m_activityStatusList[(int)ActivityType.Coin] = 1;

        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }
        if (!beShowActivity)
            return;
        CreateCoinNotice_();
    }

    void CreateCoinNotice_()
    {
        if (m_objCoinNotice != null)
        {
            return;
        }

        m_objCoinNotice = (GameObject)Instantiate(m_pobjActivityItem);
		m_objCoinNotice.name = "coin_button";
        m_objCoinNotice.transform.parent = m_objActivityList.transform;
        m_objCoinNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objCoinNotice.transform.localScale = Vector3.one;
        UISprite sprite = m_objCoinNotice.gameObject.GetComponentInChildren<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "activity_find";
        }
        m_objCoinNotice.GetComponent<UIButtonMessage>().target = gameObject;
        m_objCoinNotice.GetComponent<UIButtonMessage>().functionName = "OnClickCoinBtn";

        m_objActivityList.Reposition();
    }

    void DestroyCoinNotice()
    {
        m_activityStatusList[(int)ActivityType.Coin] = 0;
        if (m_objCoinNotice != null)
        {
            Destroy(m_objCoinNotice);
            m_objCoinNotice = null;
            m_objActivityList.Reposition();
            RefreshCommonActive();
        }
    }

    void CreateThievesNotice_()
    {
        if (m_objThieveNotice != null)
        {
            return;
        }

        m_objThieveNotice = (GameObject)Instantiate(m_pobjActivityItem);
		m_objThieveNotice.name = "thief_button";
        m_objThieveNotice.transform.parent = m_objActivityList.transform;
        m_objThieveNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objThieveNotice.transform.localScale = Vector3.one;
        UISprite sprite = m_objThieveNotice.gameObject.GetComponentInChildren<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "thieve";
        }
        m_objThieveNotice.transform.GetComponent<UIButtonMessage>().target = gameObject;
        m_objThieveNotice.transform.GetComponent<UIButtonMessage>().functionName = "OnClickThieveWar";

        m_objActivityList.Reposition();
    }

    void DestroyThievesNotice()
    {
        m_activityStatusList[(int)ActivityType.Thieve] = 0;
        if (m_objThieveNotice != null)
        {
            Destroy(m_objThieveNotice);
            m_objThieveNotice = null;
            m_objActivityList.Reposition();
            RefreshCommonActive();
        }
    }

    /// <summary>
    /// Same pattern as the other wrappers, for the boss activity.
    /// </summary>
    void CreateBossLabel()
    {
        m_activityStatusList[(int)ActivityType.Boss] = 1;

        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }
        if(!beShowActivity)
            return;
        CreateBossLabel_();
    }

    void CreateBossLabel_()
    {
        if (m_objBossNotice != null)
        {
            return;
        }

        m_objBossNotice = (GameObject)Instantiate(m_pobjActivityItem);
		m_objBossNotice.name = "boss_button";
        m_objBossNotice.transform.parent = m_objActivityList.transform;
        m_objBossNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objBossNotice.transform.localScale = Vector3.one;
        UISprite sprite = m_objBossNotice.gameObject.GetComponentInChildren<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "boss";
        }
        m_objBossNotice.GetComponent<UIButtonMessage>().target = gameObject;
        m_objBossNotice.GetComponent<UIButtonMessage>().functionName = "OnClickBossWar";

        m_objActivityList.Reposition();
    }

    /// <summary>
    /// Same pattern, for friend applications.
    /// </summary>
    void CreateApplyFriendNotice()
    {
        m_activityStatusList[(int)ActivityType.ApplyFriend] = 1;

        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }
        if (!beShowActivity)
            return;
        CreateApplyFriendNotice_();
    }

    void CreateApplyFriendNotice_()
    {
        if (m_objApplyFriend != null)
        {
            return;
        }

        m_objApplyFriend = (GameObject)Instantiate(m_pobjActivityItem);
		m_objApplyFriend.name = "apply_button";
        m_objApplyFriend.transform.parent = m_objActivityList.transform;
        m_objApplyFriend.transform.localPosition = new Vector3(0, 0, 0);
        m_objApplyFriend.transform.localScale = Vector3.one;
        UISprite sprite = m_objApplyFriend.gameObject.GetComponentInChildren<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "round_yaoqing";
        }
        m_objApplyFriend.GetComponent<UIButtonMessage>().target = gameObject;
        m_objApplyFriend.GetComponent<UIButtonMessage>().functionName = "OnClickApplyFriend";

        m_objActivityList.Reposition();
    }

    void DestroyBossLabel()
    {
        m_activityStatusList[(int)ActivityType.Boss] = 0;
        if (m_objBossNotice != null)
        {
            Destroy(m_objBossNotice);
            m_objBossNotice = null;
            m_objActivityList.Reposition();
            RefreshCommonActive();
        }
    }

    /// <summary>
    /// Same pattern, for the chopshop activity.
    /// </summary>
    void CreateChopshopNotice()
    {
        m_activityStatusList[(int)ActivityType.Chopshop] = 1;

        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }
        if (!beShowActivity)
            return;
        CreateChopshopNotice_();
    }

    void CreateChopshopNotice_()
    {
        if (m_objChopshopNotice != null)
        {
            return;
        }

        m_objChopshopNotice = (GameObject)Instantiate(m_pobjActivityItem);
		m_objChopshopNotice.name = "chopshop_button";
        m_objChopshopNotice.transform.parent = m_objActivityList.transform;
        m_objChopshopNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objChopshopNotice.transform.localScale = Vector3.one;
        UISprite sprite = m_objChopshopNotice.gameObject.GetComponentInChildren<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "miao_shop";
        }
        m_objChopshopNotice.GetComponent<UIButtonMessage>().target = gameObject;
        m_objChopshopNotice.GetComponent<UIButtonMessage>().functionName = "OnClickChopShopBtn";

        m_objActivityList.Reposition();
    }

    void DestroyChopshopNotice()
    {
        m_activityStatusList[(int)ActivityType.Chopshop] = 0;
        if (m_objChopshopNotice != null)
        {
            Destroy(m_objChopshopNotice);
            m_objChopshopNotice = null;
            m_objActivityList.Reposition();
            RefreshCommonActive();
        }
    }

    /// <summary>
    /// Same pattern, for the mystery activity.
    /// </summary>
    void CreateMisteryNotice()
    {
        m_activityStatusList[(int)ActivityType.Mistery] = 1;

        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }
        if (!beShowActivity)
            return;
        CreateMisteryNotice_();
    }

    void CreateMisteryNotice_()
    {
        if (m_objMisteryNotice != null)
        {
            return;
        }

        m_objMisteryNotice = (GameObject)Instantiate(m_pobjActivityItem);
		m_objMisteryNotice.name = "mistery_button";
        m_objMisteryNotice.transform.parent = m_objActivityList.transform;
        m_objMisteryNotice.transform.localPosition = new Vector3(0, 0, 0);
        m_objMisteryNotice.transform.localScale = Vector3.one;
        UISprite sprite = m_objMisteryNotice.gameObject.GetComponentInChildren<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "mistery";
        }
        m_objMisteryNotice.GetComponent<UIButtonMessage>().target = gameObject;
        m_objMisteryNotice.GetComponent<UIButtonMessage>().functionName = "OnClickMysticMaze";

        m_objActivityList.Reposition();
    }

    void DestroyMisteryNotice()
    {
        m_activityStatusList[(int)ActivityType.Mistery] = 0;
        if (m_objMisteryNotice != null)
        {
            Destroy(m_objMisteryNotice);
            m_objMisteryNotice = null;
            m_objActivityList.Reposition();
            RefreshCommonActive();
        }
    }

    /// <summary>
    /// Same pattern, for the journey activity, whose button opens OnClickJourney.
    /// </summary>
    void CreateRenLoadNotice()
    {
        m_activityStatusList[(int)ActivityType.Renload] = 1;

        if (!beActiveActivity)
        {
            OnShowCommon(true);
        }
        if (!beShowActivity)
            return;
        CreateRenLoadNotice_();
    }

    void CreateRenLoadNotice_()
    {
        if (m_objRenLoad != null)
        {
            return;
        }

        m_objRenLoad = (GameObject)Instantiate(m_pobjActivityItem);
		m_objRenLoad.name = "load_button";
        m_objRenLoad.transform.parent = m_objActivityList.transform;
        m_objRenLoad.transform.localPosition = new Vector3(0, 0, 0);
        m_objRenLoad.transform.localScale = Vector3.one;
        UISprite sprite = m_objRenLoad.gameObject.GetComponentInChildren<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "ren_load";
        }
        m_objRenLoad.GetComponent<UIButtonMessage>().target = gameObject;
        m_objRenLoad.GetComponent<UIButtonMessage>().functionName = "OnClickJourney";

        m_objActivityList.Reposition();
    }

    void DestroyRenLoadNotice()
    {
        m_activityStatusList[(int)ActivityType.Renload] = 0;
        if (m_objRenLoad != null)
        {
            Destroy(m_objRenLoad);
            m_objRenLoad = null;
            m_objActivityList.Reposition();
            RefreshCommonActive();
        }
    }
	
	/// <summary>
	/// Lays out the entry grid again; OnRefresh forwards here.
	/// </summary>
	void RefreshGrid()
	{
		m_Gride.Reposition();
    }

    /// <summary>
    /// Lays out the activity grid again.
    /// </summary>
    void RefreshActivityGrid()
    {
        m_objActivityList.Reposition();
    }
	
	/// <summary>
	/// Adds the welfare badge to the activity button. It reuses the m_LabelSigh template at a
	/// slightly different offset from the mail badge.
	/// </summary>
	void CreateWelfareLabel()
	{
		if(m_objLabelWelfare != null)
		{
			return;
		}
		
		m_objLabelWelfare = (GameObject)Instantiate(m_LabelSigh);
		m_objLabelWelfare.transform.parent = m_pobjActivityButton.transform;
		m_objLabelWelfare.transform.localPosition = new Vector3(-78,13,-3);
		m_objLabelWelfare.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// The field is not cleared. Once Unity completes the destruction, its overloaded equality
	/// makes the field compare equal to null, so the matching Create method can clone again. Within
	/// the same frame it still looks present. The other badge and award Destroy methods behave the
	/// same way.
	/// </summary>
	void DestroyWelfareLabel()
	{
		if(m_objLabelWelfare != null)
		{
			Destroy(m_objLabelWelfare);	
		}	
	}
	
    /// <summary>
    /// Mail badge on the menu button; OnUpdateUserInfo adds it when NewEmail is above 0.
    /// </summary>
    void CreateNewMailLabel()
    {
        if(m_objLabelSigh != null)
        {
            return;
        }

        m_objLabelSigh = (GameObject)Instantiate(m_LabelSigh);
        m_objLabelSigh.transform.parent = m_pobjMenuButton.transform;
        m_objLabelSigh.transform.localPosition = new Vector3(-63, 13, -3);
        m_objLabelSigh.transform.localScale = Vector3.one;
    }
    
    void OnRefresh()
    {
        RefreshGrid();
    }

    void DestroyNewMailLabel()
    {
        if (m_objLabelSigh != null)
        {
            Destroy(m_objLabelSigh);
        }
    }

    /// <summary>
    /// Friend-request badge on the social button; it is driven by FriendApplyNum.
    /// </summary>
    void CreateNewFriendLabel()
    {
        if (m_objLabelNew != null)
        {
            return;
        }

        m_objLabelNew = (GameObject)Instantiate(m_LabelNew);
        m_objLabelNew.transform.parent = m_btnSocial.transform;
        m_objLabelNew.transform.localPosition = new Vector3(-86, 0, 0);
        m_objLabelNew.transform.localScale = Vector3.one;
    }

    void DestroyNewFriendLabel()
    {
        if (m_objLabelNew != null)
        {
            Destroy(m_objLabelNew);
        }
    }

    /// <summary>
    /// Places the award icon slightly in front of its parent (z = -1) and sizes it to its sprite
    /// with MakePixelPerfect.
    /// </summary>
    void CreateAward()
    {
        if (m_objAward != null)
        {
            return;
        }

        m_objAward = Instantiate(m_objAwardPrefab) as GameObject;
        m_objAward.transform.parent = m_objAwardParent.transform;
        m_objAward.transform.localPosition = new Vector3(0, 0, -1);
        m_objAward.GetComponent<UISprite>().MakePixelPerfect();
    }

    void DestroyAward()
    {
        if (m_objAward != null)
        {
            Destroy(m_objAward);
        }
    }

    /// <summary>
    /// Free-card badge on the shop button. It is never created or destroyed within this class's own
    /// methods.
    /// </summary>
    void CreateFreeCardLabel()
    {
        if (m_objLabelFree != null)
        {
            return;
        }

        m_objLabelFree = (GameObject)Instantiate(m_LabelFree);
        m_objLabelFree.transform.parent = m_pobjShopButton.transform;
        m_objLabelFree.transform.localPosition = new Vector3(-63, 13, -3);
        m_objLabelFree.transform.localScale = Vector3.one;
    }

    void DestroyFreeCardLabel()
    {
        if (m_objLabelFree != null)
        {
            Destroy(m_objLabelFree);
        }
    }

    /// <summary>
    /// Click handler for the common toggle button: flips between expanded and collapsed, then
    /// rebuilds or tears down the buttons to match.
    /// </summary>
    void OnCommonActivity()
    {
        beShowActivity = !beShowActivity;

        OnCommonActivity_();
    }

    /// <summary>
    /// Expanding creates a button for every activity whose flag is 1, in enum-listed order except
    /// for the thief. Collapsing destroys every button but leaves the flags, so the next expansion
    /// restores the same set.
    /// </summary>
    void OnCommonActivity_()
    {
        // The panel object is shown or hidden before its contents change.
        m_pObjCommon.gameObject.SetActive(beShowActivity);
        if (beShowActivity)
        {
            if (m_activityStatusList[(int)ActivityType.Boss] == 1)
            {
                CreateBossLabel_();
            }
            if (m_activityStatusList[(int)ActivityType.Chopshop] == 1)
            {
                CreateChopshopNotice_();
            }
            if (m_activityStatusList[(int)ActivityType.Mistery] == 1)
            {
                CreateMisteryNotice_();
            }
            if (m_activityStatusList[(int)ActivityType.Renload] == 1)
            {
                CreateRenLoadNotice_();
            }
            if (m_activityStatusList[(int)ActivityType.Thieve] == 1)
            {
                CreateThievesNotice_();
            }
            if (m_activityStatusList[(int)ActivityType.ApplyFriend] == 1)
            {
                CreateApplyFriendNotice_();
            }
            if (m_activityStatusList[(int)ActivityType.Coin] == 1)
            {
                CreateCoinNotice_();
            }
			if (m_activityStatusList[(int)ActivityType.Sign] == 1)
            {
                CreateSignNotice_();
            }
        }
        else
        {
            // Buttons are destroyed here without a grid reposition, since the whole panel has just
            // been hidden.
            if (m_objApplyFriend != null)
            {
                Destroy(m_objApplyFriend);
                m_objApplyFriend = null;
            }
            if (m_objThieveNotice != null)
            {
                Destroy(m_objThieveNotice);
                m_objThieveNotice = null;
            }
            if (m_objBossNotice != null)
            {
                Destroy(m_objBossNotice);
                m_objBossNotice = null;
            }
            if (m_objChopshopNotice != null)
            {
                Destroy(m_objChopshopNotice);
                m_objChopshopNotice = null;
            }
            if (m_objMisteryNotice != null)
            {
                Destroy(m_objMisteryNotice);
                m_objMisteryNotice = null;
            }
            if (m_objRenLoad != null)
            {
                Destroy(m_objRenLoad);
                m_objRenLoad = null;
            }
            if (m_objCoinNotice != null)
            {
                Destroy(m_objCoinNotice);
                m_objCoinNotice = null;
            }
			if (m_objSignNotice != null)
            {
                Destroy(m_objSignNotice);
                m_objSignNotice = null;
            }
        }
    }
	
    /// <summary>
    /// Refreshes the header from UserData.Instance.Info and syncs every badge and activity with it.
    /// It returns quietly while info is null. Badge and boss changes go through
    /// GameClient.Instance.NextTick, while the chopshop, mystery, journey, coin and sign activities
    /// are created or destroyed directly.
    /// </summary>
    void OnUpdateUserInfo()
    {
        UserInfo info = UserData.Instance.Info;
        if (info == null)
        {
            return;
        }
        m_pobjLvLabel.text = "Lv:" + info.Level.ToString();
        m_pobjGemLabel.text = info.Cash.ToString();
        m_pobjCoinLabel.text = info.Coins.ToString();
        m_pobjNameLabel.text = info.NickName;
        m_pobjVipLabel.text = info.VipLevel;
        m_usExpIcon.GetComponent<ControlExp>().SetFill();

        UISprite bgVipAnim = m_objHeadBgSprite.GetComponent<UISprite>();
        // With AvaterNum 0 the head frame follows VIP level. Each later check overwrites the
        // earlier one: VIP 5 gives headbg1, VIP 8 gives headbg2 and VIP 10 gives headbg3. VIP 3 or
        // lower leaves the sprite as it was. int.Parse throws if VipLevel is not an integer
        // string.
        if(Singleton<OnlineConfig>.Instance.AvaterNum==0)
        {
            if(int.Parse(info.VipLevel) > 3)
            {
                  bgVipAnim.spriteName = "headbg1";
            }
            if(int.Parse(info.VipLevel) > 6)
            {
                bgVipAnim.spriteName = "headbg2";
            }
            if(int.Parse(info.VipLevel) == 10)
            {
                bgVipAnim.spriteName = "headbg3";
            }
        }
        else
        {
            // A non-zero AvaterNum overrides VIP: for example, 2 selects "festival_2".
            bgVipAnim.spriteName = "festival_" + Singleton<OnlineConfig>.Instance.AvaterNum.ToString();
        }
        //update avatar
        ResourceSystem.Load(Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()), (Object asset) =>
        {
            // The avatar texture is set only when the load callback runs, so the picture can lag
            // behind the labels.
            m_objHeaderPic.mainTexture = asset as Texture;
        });


        // A badge is scheduled only when its presence differs from the counter, so a refresh that
        // changes nothing schedules nothing.
        if (info.FriendApplyNum > 0)
        {
            if (m_objLabelNew == null)
            {
                GameClient.Instance.NextTick(CreateNewFriendLabel);
            }
        }
        else
        {
            if (m_objLabelNew != null)
            {
                GameClient.Instance.NextTick(DestroyNewFriendLabel);
            }
        }

        if (info.NewEmail > 0)
        {
            if (m_objLabelSigh == null)
            {
                GameClient.Instance.NextTick(CreateNewMailLabel);
            }
        }
        else
        {
            if (m_objLabelSigh != null)
            {
                GameClient.Instance.NextTick(DestroyNewMailLabel);
            }
        }

        // The boss button also needs the "boss" entry in the function table to be something other
        // than "0". Whenever creation is scheduled, "OnAutoBoss" is broadcast through UISystem as
        // well. A missing key is only logged.
        if (info.Boss)
        {
            if (null != FunctionCtlSystem.m_objLanguageTable)
            {
                if (FunctionCtlSystem.m_objLanguageTable.Contains("boss"))
                {
                    if (((FunctionCtlSystem.m_objLanguageTable["boss"]).ToString() != "0") && m_objBossNotice == null)
                    {
                        GameClient.Instance.NextTick(CreateBossLabel);
					    UISystem.Instance.BroadcastMessage("OnAutoBoss");
                    }
                }
                else
                {
                    Debug.LogError("Can't find key: boss in FunctionCtlSystem");
                }
            }
        }
        else
        {
            if (m_objBossNotice != null)
            {
                GameClient.Instance.NextTick(DestroyBossLabel);
            }
        }

        // A SalaryCount above 0 adds the award icon and exactly 0 removes it. A negative count
        // changes nothing.
        if (info.SalaryCount > 0 && m_objAward == null)
        {
            if (m_objAward == null)
            {
                GameClient.Instance.NextTick(CreateAward);
            }
        }
        else
        {
            if (info.SalaryCount == 0 && m_objAward != null && m_objAward != null)
            {
                GameClient.Instance.NextTick(DestroyAward);
            }
        }
        
        // The chopshop button depends on three things: the "chopshop" table entry parsing to a
        // non-zero integer, the user data holding DevoteActStatus with a maze key, and then the
        // maze flag read through info.DevoteActStatus. If any precondition fails, the current
        // state is kept.
        if (null != FunctionCtlSystem.m_objLanguageTable)
        {
            if (FunctionCtlSystem.m_objLanguageTable.Contains("chopshop"))
            {
                if ((int.Parse(FunctionCtlSystem.m_objLanguageTable["chopshop"].ToString()) != 0) && 
                   (info.m_pobjData.Contains("DevoteActStatus")) && (info.m_pobjData["DevoteActStatus"].Contains("maze")))
                {
                    if ((bool)info.DevoteActStatus["maze"])
                    {
                        CreateChopshopNotice();
                    }
                    else
                    {
                        DestroyChopshopNotice();
                    }
                }
            }
            else
            {
                Debug.LogError("Can't find key: chopshop in FunctionCtlSystem");
            }
        }

        if (null != FunctionCtlSystem.m_objLanguageTable)
        {
            // The "arcane tower" entry is indexed directly and parsed as an integer. The mystery
            // button is shown only when openMysticalMaze equals "1", and destroyed for any other
            // value.
            if ((int.Parse(FunctionCtlSystem.m_objLanguageTable["arcane tower"].ToString()) != 0) && info.m_pobjData.Contains("openMysticalMaze"))
            {
                if (info.m_pobjData["openMysticalMaze"].ToString() == "1")
                {
                    CreateMisteryNotice();
                }
                else
                {
                    DestroyMisteryNotice();
                }
            }
        }

        // The journey button follows JourneyActStatus.isOpen, which must be a boolean because of
        // the cast.
        if (info.m_pobjData.Contains("JourneyActStatus"))
        {
            if ((bool)info.m_pobjData["JourneyActStatus"]["isOpen"])
            {
                CreateRenLoadNotice();
            }
            else
            {
                DestroyRenLoadNotice();
            }
        }

        // The coin activity follows actStatus.activityCoins and is left alone when either key is
        // missing.
        if (info.m_pobjData.Contains("actStatus") && info.m_pobjData["actStatus"].Contains("activityCoins"))
        {
            if ((bool)info.m_pobjData["actStatus"]["activityCoins"])
            {
                CreateCoinNotice();
            }
            else
            {
                DestroyCoinNotice();
            }
        }

        // The sign button appears only while sign-in is open and isFinish is "0"; any other
        // combination removes it.
        if (info.m_pobjData.Contains("SignInStatus"))
        {
            if ((bool)info.m_pobjData["SignInStatus"]["isOpen"] && info.m_pobjData["SignInStatus"]["isFinish"].ToString() == "0")
            {
                CreateSignNotice();
            }
            else
            {
                DestroySignNotice();
            }
        }
    }
	
    /// <summary>
    /// Opens the shared message box with the "unlockButtonLevel" text and fills its format
    /// placeholder with 7. OnUnLock11 and OnUnLock21 do the same with 11 and 21.
    /// </summary>
    void OnUnLock7()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
        {
            Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
            msgBox.Init("unlockButtonLevel", "dialog_sclose");
            msgBox.setFormatInfo(new string[]
            {
                "7"
            });
        }
        );
    }
	
    void OnUnLock11()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
        {
            Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
            msgBox.Init("unlockButtonLevel", "dialog_sclose");
            msgBox.setFormatInfo(new string[]
            {
                "11"
            });

        }
        );
    }
	
    void OnUnLock21()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) => {
            Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
            msgBox.Init("unlockButtonLevel", "dialog_sclose");
            msgBox.setFormatInfo(new string[]
            {
                "21"
            });
        }
        );
    }
}
