/*
 * Runs the game's main hub screen. On first load it adjusts button sizes for English, loads a 3D
 * background scene with its own camera, and sends a batch of user-data and HTTP requests. Each
 * reply passes through CheckRet, which counts down and, at zero, reports loading done and starts
 * the guide; Update then opens the activity layer once. Hub buttons either open a screen directly
 * or, when camera movement is on, store the destination in the static m_btnType and tween the 3D
 * camera to a preset point before opening it; OnBackButton tweens back. The class also refreshes
 * welfare and free-card labels, runs a timed auto-boss loop with Invoke, and toggles building
 * lights on press and release.
 */
using System;
using LitJson;
using UnityEngine;

public class MainInterface : MonoBehaviour
{
	/// <summary>
	/// The hub destination used for the camera fly-in and the screen opened after it. Null means no
	/// destination, and D3CameraItweenMoving does nothing while it holds Null.
	/// </summary>
	private enum BtnType
	{
		Society,
		Missson,
		Atheletics,
		Scroll,
		Strength,
		Null,
	};

	/// <summary>
	/// Only the first five entries are read, by OnLoad's English resizing loop, so all five must be
	/// assigned or that loop throws.
	/// </summary>
	public GameObject[] buttonTag = new GameObject[5];
	/// <summary>
	/// Static, so the last chosen destination outlives the instance and can be read by the static
	/// OnBackButton to pick the tween's start point. Nothing here resets it to Null.
	/// </summary>
	private static BtnType m_btnType = BtnType.Null;

    /// <summary>
    /// Replies still expected before startup counts as done. AfterLogin sets it to nine and
    /// CheckRet decrements it; nine handlers in this class call CheckRet once each.
    /// </summary>
    private int m_n32RequestCount;
    public GameObject m_objUserSignAwardInterfacePrefab;
    public GameObject m_pobjBackground;
    public ChatHints m_pobjChatHints;
	public GameObject m_pobjRechargePanel;
	public GameObject m_pobjRechargeDailyPanel;
	public GameObject m_objCDAwardRegion;
	public bool m_bGetLevelWelfare = false;
	public bool m_bGetPayWelfare = false;
    /// <summary>
    /// The current online-reward notice. OnGetGameAward destroys any previous one before loading a
    /// replacement.
    /// </summary>
    private GameObject m_objCDAward = null;
    private GameObject m_objCDSginAward = null;
    /// <summary>
    /// Activity payload and its reference time, stored by OnGetActivity and passed once to the
    /// activity layer by Update.
    /// </summary>
    private JsonData m_JsActivitys = null;
    private DateTime m_ServerTime;
    /// <summary>
    /// One-shot trigger set by CheckRet when startup completes. Update clears it, so the activity
    /// layer opens at most once per startup.
    /// </summary>
    private bool m_bActivity = false;
    /// <summary>
    /// Once true, CheckRet stops counting, so later replies to the same handlers cannot repeat the
    /// load-complete steps.
    /// </summary>
    private bool m_bStart = false;
    /// <summary>
    /// Non-null while the gift firework plays. OnClickGift starts no new effect until the effect's
    /// callback clears this.
    /// </summary>
    private Effect m_pobjGiftEffect = null;
    /// <summary>
    /// Root of the loaded 3D background. OnHide destroys it and sets it to null; OnRefresh reloads
    /// the scene only when it is null.
    /// </summary>
    private GameObject m_pobjBackgroundCamera;
	/// <summary>
	/// When true, hub buttons fly the 3D camera before opening a screen. OnLoad sets it to the
	/// inverse of UserSettings.D3CameraMoving.
	/// </summary>
	private bool beCameraMove = true;
	
	/// <summary>
	/// Sentinel meaning "no target", set to -100000 on every axis. HandleInput compares m_targetPos
	/// against it instead of keeping a separate flag.
	/// </summary>
	private Vector3 m_invalidPos;
	private Vector3 m_cameraInitPos;
	private Quaternion m_cameraInitRot;
	private Vector3 m_targetPos;
	/// <summary>
	/// True while HandleInput eases the camera back to its initial pose. While it is set, left
	/// clicks pick no new target.
	/// </summary>
	private bool m_bCameraBack;

    /// <summary>
    /// Static handle that the static OnBackButton uses as the tween's event receiver. It is
    /// assigned only inside OnRefresh's load callback.
    /// </summary>
    public static GameObject m_This;
    /// <summary>
    /// UI camera found under the UI root in OnLoad. Open2DCamera and Close2DCamera switch it off
    /// and on around 3D camera tweens.
    /// </summary>
    public static Camera m_2dCamera;
	public static Camera m_3dCamera;
	public LightControl m_objLightScript;
	
	/// <summary>
	/// Seconds until the next boss fight is allowed. It is parsed from the boss reply and used as
	/// the Invoke delay.
	/// </summary>
	private float m_fCanFightime;
	
	public bool IsCameraMove {
		get{return beCameraMove;}
	}

    /// <summary>
    /// First-show setup. The background scene loads asynchronously, so m_3dCamera, the camera pose
    /// fields and m_objLightScript stay unset until its callback runs. The light handlers therefore
    /// check m_objLightScript for null.
    /// </summary>
    private void OnLoad(UISystem.LoadOperation op)
    {
        UISystem.Instance.HideLoading();
		// For English only, every button's child sprite and box collider get fixed sizes. Other
		// languages keep the prefab sizes.
		if (GameClient.Instance.m_strLanguage == "en") {
			for (int i = 0; i < 5; ++i) {
				UISprite label = buttonTag[i].GetComponentInChildren<UISprite>();
				label.transform.localScale = new Vector3(164, 75, 1);
				
				BoxCollider collider = buttonTag[i].GetComponent<BoxCollider>();
				collider.size = new Vector3(120, 99, 1);
			}
		}

		PlayerPrefs.SetString("loginedGame", "true");
		PlayerPrefs.Save ();

		// Camera movement is enabled only when the D3CameraMoving setting is false.
		beCameraMove = !UserSettings.D3CameraMoving;

        m_2dCamera = UISystem.Instance.uiRoot.GetComponentInChildren<Camera>();

        ResourceSystem.Load("Effects/Scene_Main/Main", delegate(UnityEngine.Object asset)
            {
                GameObject go = Instantiate(asset) as GameObject;
                m_pobjBackgroundCamera = go;

                go.transform.parent = m_pobjBackground.transform;

                m_3dCamera = go.GetComponentInChildren<Camera>();

                //初始化一些相机参数
                m_invalidPos = Vector3.zero - Vector3.one * 100000;
                // The pose captured here is the one HandleInput returns to after a right click.
                // OnRefresh's reload does not capture it again.
                m_cameraInitPos = go.transform.position;
                m_cameraInitRot = go.transform.rotation;
                m_targetPos = m_invalidPos;
                m_bCameraBack = false;

                m_objLightScript = go.GetComponent<LightControl>();
            });

		// In local test mode the startup requests are skipped here. OnTestLogin can run AfterLogin
		// instead.
		if (!GameClient.Instance.IsLocalTest) {
            DebugLog.Log("GameClient.Instance.IsLocalTest");
			AfterLogin ();
		}
		op.bInLoading = true;

        AudioSystem.PlayMainSound();
    }
    /// <summary>
    /// The first-recharge panel is shown only when user info is loaded and the user has never
    /// charged. Without user info it stays hidden.
    /// </summary>
    private void OnChargeChanged()
    {
        bool bShow = false;
        if (UserData.Instance.Info != null)
        {
            bShow = !UserData.Instance.Info.hadCharged;
        }
        m_pobjRechargePanel.SetActive(bShow);
    }
	
	/// <summary>
	/// Same rule as OnChargeChanged, applied to the daily-charge flag and panel.
	/// </summary>
	private void OnDailyChargeChanged()
    {
        bool bShow = false;
        if (UserData.Instance.Info != null)
        {
            bShow = !UserData.Instance.Info.hadDailyCharged;
        }
        m_pobjRechargeDailyPanel.SetActive(bShow);
    }
	
	/// <summary>
	/// Restores the UI camera and limits it to layer 25 (mask 1 &lt;&lt; 25). It returns early when
	/// already enabled, so the mask is not rewritten. OnBackButton names it as its tween-finished
	/// callback.
	/// </summary>
	private void Open2DCamera()
    {
        if (m_2dCamera.enabled)
        { return; }
        
        m_2dCamera.enabled = true;
        m_2dCamera.cullingMask = 1 << 25;
    }
    
    /// <summary>
    /// Static so that OnBackButton can call it. It disables the UI camera and clears its mask, so
    /// no UI renders while the 3D camera tweens.
    /// </summary>
    public static void Close2DCamera()
    {
        if (!m_2dCamera.enabled)
        { return; }
        
        m_2dCamera.enabled = false;
        m_2dCamera.cullingMask = 0;
    }

    /// <summary>
    /// Chat is shut down on every call. The background and CloseCampaign are handled only when a
    /// background exists, so a second call only shuts chat again. Afterwards OnRefresh will reload
    /// the scene.
    /// </summary>
    private void OnHide()
    {
        ChatUI.Shutdown();
        if (m_pobjBackgroundCamera == null)
        {
            return;
        }

        Destroy(m_pobjBackgroundCamera);
		m_pobjBackgroundCamera = null;

        CloseCampaign();
    }

    /// <summary>
    /// Reverses the fly-in. It hides the UI, then tweens the 3D camera for 0.4 s back to the hub
    /// position, starting from the destination point that matches m_btnType; Open2DCamera runs when
    /// the tween finishes. For Null no from value is assigned. It needs m_3dCamera and m_This to be
    /// set.
    /// </summary>
    public static void OnBackButton()
    {
        Close2DCamera();
        TweenPosition ActivityTween = TweenPosition.Begin(m_3dCamera.gameObject, 0.4f, new Vector3(-1234.391f, -59.64496f, -0.2527487f));
        ActivityTween.eventReceiver = m_This;
        ActivityTween.callWhenFinished = "Open2DCamera";
        if (m_btnType == BtnType.Scroll)
        {
            ActivityTween.from = new Vector3(-919.3007f, -45.33807f, 10.88845f);
        }
        else if (m_btnType == BtnType.Society)
        {
            ActivityTween.from = new Vector3(-955.8972f, -82.02431f, 36.16009f);
        }
        else if (m_btnType == BtnType.Strength)
        {
            ActivityTween.from = new Vector3(-956.7405f, -57.73211f, -27.74581f);
        }
        else if (m_btnType == BtnType.Atheletics)
        {
            // For Atheletics and Missson the to value is assigned again, to the same hub position
            // passed to Begin.
            ActivityTween.to = new Vector3(-1234.391f, -59.64496f, -0.2527487f);
            ActivityTween.from = new Vector3(-938.4852f, -62.98739f, 72.54105f);
        }
        else if (m_btnType == BtnType.Missson)
        {
            ActivityTween.to = new Vector3(-1234.391f, -59.64496f, -0.2527487f);
            ActivityTween.from = new Vector3(-911.5399f, -48.47116f, -64.96185f);
        }
    }

    /// <summary>
    /// Each call runs GameClient's GC and raises the enter-main-UI guide event. The 3D scene is
    /// reloaded only if OnHide destroyed it. When the scene still exists the method returns early,
    /// so CloseCampaign and the CloseAwardBox broadcast are skipped.
    /// </summary>
    private void OnRefresh(UISystem.LoadOperation op)
    {
        GameClient.Instance.GC();
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMainUI);

        if (m_pobjBackgroundCamera != null)
        {
            return;
        }

        ResourceSystem.Load("Effects/Scene_Main/Main", delegate(UnityEngine.Object asset)
        {
            GameObject go = Instantiate(asset) as GameObject;
            m_pobjBackgroundCamera = go;

            go.transform.parent = m_pobjBackground.transform;

            // Unlike OnLoad's callback, this one does not reset the camera pose fields, so
            // HandleInput keeps the pose captured on first load.
            m_3dCamera = go.GetComponentInChildren<Camera>();

            // This is the only assignment of m_This. OnBackButton needs a refresh that reloaded
            // the scene before it has a receiver.
            m_This = this.gameObject;

            m_objLightScript = go.GetComponent<LightControl>();
        });

        CloseCampaign();

        this.gameObject.BroadcastMessage("CloseAwardBox", SendMessageOptions.DontRequireReceiver);
    }

    private void OnDestroy()
    {
        ChatUI.Shutdown();
    }

    /// <summary>
    /// Shows a loading screen owned by this object, then sends six UserData requests and three HTTP
    /// requests whose replies reach CheckRet. On the Rodcell platform one extra user-info request
    /// is sent, and its reply does not count.
    /// </summary>
    private void AfterLogin()
    {
        UISystem.Instance.ShowLoading(this.gameObject);

        UserData.Instance.RequestUserInfo();
        UserData.Instance.RequestThieves();
        UserData.Instance.RequestLegion();
		UserData.Instance.RequestUserCardGroup();
		UserData.Instance.RequestUserCards();
		UserData.Instance.RequestUserRunes();
        
        HttpClient.Instance.Request("activity.php?do=ActivityInfo", null, OnGetActivity);

        HttpClient.Instance.Request("shop.php?do=GetWelfare", null, OnAckGetWelfare);
		
		HttpClient.Instance.Request("user.php?do=GetBackGround", null, OnGetBackGround);
		
		if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Rodcell))
		{
			sendUid ();
		}

        // Set after the requests are sent. It must equal the number of CheckRet calls expected
        // before startup counts as done.
        m_n32RequestCount = 9;
    }

	private void sendUid()
	{
		// Posts hallOpen=true with the OpenCardChip query. The reply is used only to forward the
		// UID.
		WWWForm form = new WWWForm ();
		form.AddField ("hallOpen", "true");
		HttpClient.Instance.Request("user.php?do=GetUserinfo&OpenCardChip=1", form, OnAckUserinfo);
	}
	
	private void OnAckUserinfo(Response ret)
	{
		// The UID is forwarded only on success, on the Rodcell platform and outside the Windows
		// editor. It reads UserData.Instance.Info, so that must already be set.
		if (ret.Success && GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Rodcell)) {
			if(Application.platform != RuntimePlatform.WindowsEditor)
				Rodcell.Instance.SendServerId(UserData.Instance.Info.UID);
		}
	}

    private void OnTestLogin()
    {
        AfterLogin();
    }

    /// <summary>
    /// Logs the payload. When actStatus.status is anything but "0", the method replaces the notice
    /// under m_objCDAwardRegion with a fresh CDAwardNotice and hands the whole payload to
    /// ShowCDAward.
    /// </summary>
    private void OnGetGameAward(Response ret)
    {
        DebugLog.Log(ret.Data.ToJson());
        if (ret.Success && ret.Data["actStatus"]["status"].ToString() != "0")
        {
            if (null != m_objCDAward)
            {
                Destroy(m_objCDAward);
                m_objCDAward = null;
            }
            ResourceSystem.Load("GUI/MainInterface/CDAwardNotice", delegate(UnityEngine.Object prefab)
            {
                m_objCDAward = Instantiate(prefab) as GameObject;
                m_objCDAward.transform.parent = m_objCDAwardRegion.transform;
                m_objCDAward.transform.localScale = Vector3.one;
                m_objCDAward.transform.localPosition = Vector3.zero;
                ShowCDAward showAward = m_objCDAward.GetComponent<ShowCDAward>();
                showAward.Init(ret.Data);
            });
        }
    }

    public void GetFreeCardStatus()
    {
        // The reply goes to OnGetFreeCardStatus, which broadcasts to the UI to show or hide the
        // free-card label.
        HttpClient.Instance.Request("freecard.php?do=CheckStatus", null, OnGetFreeCardStatus);
    }
	
	private void OnGetFreeCardStatus(Response ret)
	{
		if (ret.Success) 
        {
            // The label is created when either key "2" or key "3" is "0", and destroyed only when
            // both are non-zero. Example: {"2":"0","3":"5"} creates it. A failed reply changes
            // nothing.
            if (ret.Data["2"].ToString().Equals("0") || ret.Data["3"].ToString().Equals("0"))
            {
                UISystem.Instance.BroadcastMessage("CreateFreeCardLabel");
            }

            else
            {
                UISystem.Instance.BroadcastMessage("DestroyFreeCardLabel");
            }
        }
	}

    private void GetWelfare()
    {
        HttpClient.Instance.Request("shop.php?do=GetWelfare", null, OnGetWelfare);
    }

    /// <summary>
    /// Recomputes both flags from false on each success. Pay welfare is set when any entry has Get
    /// equal to 1. Level welfare is set when any entry lacks a Get key and its Level is at or below
    /// the player's level. Example: an entry with Level 10 and no Get, for a level 12 player, sets
    /// the flag. Either flag shows the welfare label; if neither is set, the label is destroyed.
    /// </summary>
    private void OnGetWelfare(Response ret)
    {
        if (!ret.NetError && ret.Success)
        {
            DebugLog.Log(ret.ToJson());
            JsonData PayWelfare = ret.Data["PayWelfare"];
            JsonData LevelWelfare = ret.Data["LevelWelfare"];
            m_bGetPayWelfare = false;
            m_bGetLevelWelfare = false;
            for (int i = 0; i < PayWelfare.Count; i++)
            {
                if (PayWelfare[i]["Get"].Equals(1))
                {
                    m_bGetPayWelfare = true;
                }
            }

            for (int i = 0; i < LevelWelfare.Count; ++i)
            {
                if (!LevelWelfare[i].Contains("Get") && int.Parse(LevelWelfare[i]["Level"].ToString()) <= UserData.Instance.Info.Level)
                {
                    m_bGetLevelWelfare = true;
                }
            }

            if (m_bGetPayWelfare || m_bGetLevelWelfare)
            {
                UISystem.Instance.BroadcastMessage("CreateWelfareLabel");
            }
            else
            {
                UISystem.Instance.BroadcastMessage("DestroyWelfareLabel");
            }
        }
    }

    /// <summary>
    /// On success it starts user-info handling, connects the message handler outside the editor or
    /// when m_bConnectTcp is set, and calls the SDK share. It then asks for the online reward only
    /// when the language table has a non-zero "gameaward", checks free cards, and on TXWY platforms
    /// refreshes welfare. CheckRet runs even on failure, so a failed reply still counts toward
    /// startup.
    /// </summary>
    private void OnGetUserInfo(Response ret)
    {
        if (ret.Success)
        {
            UserData.Instance.StartRequestUserInfo();
            if (!Application.isEditor || GameClient.Instance.m_bConnectTcp)
            {
				Singleton<MsgHandler>.Instance.Connect();
            }

            RenbemexSDK.ShareData();
            if (FunctionCtlSystem.m_objLanguageTable != null && FunctionCtlSystem.m_objLanguageTable.Contains("gameaward"))
            {
				if (int.Parse(FunctionCtlSystem.m_objLanguageTable["gameaward"].ToString()) != 0) 
                {
                    HttpClient.Instance.Request("onlineReward.php?do=GetCurStatus", null, OnGetGameAward);
                }
            }
            GetFreeCardStatus();

			if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY) 
				|| GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY)) 
            {
                GetWelfare();
            }
        }

        CheckRet(ret);
    }

    private void OnGetThieves(Response ret)
    {
        CheckRet(ret);
    }

    private void OnGetBackGround(Response ret)
    {
        CheckRet(ret);
    }

    /// <summary>
    /// CheckRet runs before the payload is stored. If this is the last reply, m_bActivity is set
    /// first, and Update reads both fields on a later frame.
    /// </summary>
    private void OnGetActivity(Response ret)
    {
        CheckRet(ret);
        if (ret.Success)
        {
            m_JsActivitys = ret.Data;
            // The activity layer gets the server time when the reply carries one and the local
            // clock otherwise. GameClient.ServerTime is assigned ret.ServerTime in both cases.
            if (ret.IsServerTime)
            {
                m_ServerTime = ret.ServerTime;
            }
            else
            {
                m_ServerTime = DateTime.Now;
            }

            GameClient.Instance.ServerTime = ret.ServerTime;
        }
    }

    private void OnGetUserLegion(Response ret)
    {
        CheckRet(ret);
    }

    private void OnGUIRecharge()
    {
        PayCenter.Open();
    }

	private void OnAckGetWelfare(Response ret)
	{
        CheckRet(ret);
		UserData.Instance.OnAckGetWelfare (ret);
	}
	
    /// <summary>
    /// Each call first calls SdkConector_91ios.NdShowToolBar(1). While startup is running, it then
    /// decrements the counter; at zero or below it reports load complete to UISystem, arms the
    /// activity trigger and stops counting. The guide is initialised only if user info has already
    /// arrived. With the count at nine, the ninth call ends startup.
    /// </summary>
    private void CheckRet(Response ret)
    {
        SdkConector_91ios.NdShowToolBar(1);
        if (!m_bStart)
        {
            m_n32RequestCount--;
            if (m_n32RequestCount <= 0)
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                m_bActivity = true;
                m_bStart = true;

                if (UserData.Instance.Info != null)
                {
                    Singleton<GuideSystem>.Instance.InitGuideData();
                    Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMainUI);
                }
            }
        }
    }
	
	/// <summary>
	/// Static flag read through S_IsCompletionFlash. This class never writes it.
	/// </summary>
	public static bool s_IsCompletionFlash = true;
    public static bool S_IsCompletionFlash()
    {
        return s_IsCompletionFlash;
    }

    private void OnGetUserCardGroup(Response ret)
	{
        CheckRet(ret);
	}
	
	private void OnGetUserCards(Response ret)
	{
		CheckRet(ret);
	}
	
	private void OnGetUserRunes(Response ret)
	{
        CheckRet(ret);
	}

    /// <summary>
    /// Waits until user info exists, then consumes the one-shot m_bActivity. The flag is cleared
    /// first, so a null payload or a guide veto skips the activity layer for good instead of
    /// retrying every frame.
    /// </summary>
    private void Update()
    {
        if (UserData.Instance.Info == null)
        {
            return;
        }
		
        if (m_bActivity)
        {
            m_bActivity = false;
            if (m_JsActivitys == null)
            {
                DebugLog.Log("Activitys is null");
                return;
            }
            
            if (!Singleton<GuideSystem>.Instance.IsShowActivityUI())
            {
                return;
            }
            UISystem.Instance.CreateLayer("Activity/ActivityInterface", delegate(GameObject layer)
            {
                layer.GetComponent<ActivityInterface>().Init(m_JsActivitys, m_ServerTime);
            });
        }
    }

    /// <summary>
    /// Left click on a collider named TargetSphere sets a target 80 units short of it, along the
    /// line from the initial camera position. Example: a sphere at (0,0,200) with the camera
    /// starting at the origin gives a target of (0,0,120). A right click with no target starts the
    /// return.
    /// </summary>
    private void HandleInput()
	{
		Camera cam = m_pobjBackground.GetComponentInChildren<Camera>();
		if (cam == null) 
		{
			return;
		}
		
		if ((Input.GetMouseButtonUp (0)) && (!m_bCameraBack))
		{
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) 
			{
				GameObject go = hit.collider.gameObject;
				if(go != null && go.name == "TargetSphere")
				{
					m_targetPos = go.transform.position;
					m_targetPos = m_targetPos - 80 * Vector3.Normalize(m_targetPos - m_cameraInitPos);
				}
			}
		}
		else if ((Input.GetMouseButtonUp (1)) && (m_targetPos == m_invalidPos))
		{
			m_bCameraBack = true;
		}
		
		if (m_targetPos != m_invalidPos) 
		{
			// The camera eases toward the target at deltaTime*2 per call, turning to face it,
			// until it is within 0.5. Then the target is cleared back to the sentinel.
			if(Vector3.Distance (cam.transform.position, m_targetPos) > 0.5)
			{
				cam.transform.position = Vector3.Lerp (cam.transform.position, m_targetPos, Time.deltaTime * 2);
				
				Quaternion end = Quaternion.LookRotation (m_targetPos - cam.transform.position);
				cam.transform.rotation = Quaternion.Slerp (cam.transform.rotation, end, Time.deltaTime * 2);
			}
			else{
				m_targetPos = m_invalidPos;
			}
		}
		else if(m_bCameraBack)
		{
			// The return eases faster, at deltaTime*5, and snaps exactly to the initial pose
			// within 0.5 before clearing the flag.
			cam.transform.position = Vector3.Lerp (cam.transform.position, m_cameraInitPos, Time.deltaTime * 5);
			
			Quaternion end = Quaternion.LookRotation (cam.transform.position - m_cameraInitPos);
			cam.transform.rotation = Quaternion.Slerp (cam.transform.rotation, m_cameraInitRot, Time.deltaTime * 5);
			
			if(Vector3.Distance(cam.transform.position, m_cameraInitPos) < 0.5)
			{
				cam.transform.position = m_cameraInitPos;
				cam.transform.rotation = m_cameraInitRot;
				m_bCameraBack = false;
			}
		}
	}
	
    private void GuideFinish(bool complete)
    {
        if (!complete)
        {
            return;
        }
    }

    /// <summary>
    /// Tween-finished callback named by D3CameraItweenMoving. It restores the UI camera, tears down
    /// the 3D scene through OnHide and moves this hub object 100000 units along z, then opens the
    /// screen for m_btnType. Missions use an English-specific map layer.
    /// </summary>
    private void OnCamItwMovFinish()
    {
        Open2DCamera();
        OnHide();
        // 隐藏3D界面
        this.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 100000.0f);
        switch (m_btnType)
        {
            case BtnType.Atheletics:
                UISystem.Instance.CreateLayer("Arena/Arena");
                break;
            case BtnType.Missson:
                if (GameClient.Instance.m_strLanguage == "en")
                {
                    UISystem.Instance.CreateLayer("MapStage/MapUI_en");
                }
                else
                {
                    UISystem.Instance.CreateLayer("MapStage/MapUI");
                }
                break;
            case BtnType.Scroll:
                UISystem.Instance.CreateLayer("Muse/muse_main");
                break;
            case BtnType.Society:
                UISystem.Instance.CreateLayer("Society/SocietyMainInterface");
                break;
            case BtnType.Strength:
                UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenMainInterface");
                break;
            case BtnType.Null:
                break;
            default:
                break;
        }
       
    }
    
    
    private void OnCamItwRotFinish()
    {

    }
    
    /// <summary>
    /// Hides the UI and starts a 0.4 s tween on the 3D camera, with OnCamItwMovFinish as the finish
    /// callback. For each non-Null type, from is overwritten with the hub position and to with the
    /// destination's point, replacing the target passed to Begin. These points match the from
    /// values in OnBackButton.
    /// </summary>
    private void D3CameraItweenMoving()
    {
		if (m_btnType == BtnType.Null)
			return;
		
		Close2DCamera();

        Vector3 v3Init = new Vector3(-1234.391f, -59.64496f, -0.2527487f);
        TweenPosition ActivityTween = TweenPosition.Begin(m_3dCamera.gameObject, 0.4f, new Vector3(-520, -28.0f, 38.0f));
        ActivityTween.eventReceiver = this.gameObject;
        ActivityTween.callWhenFinished = "OnCamItwMovFinish";
        if (m_btnType == BtnType.Scroll)
        {
            ActivityTween.from = v3Init;
            ActivityTween.to = new Vector3(-919.3007f, -45.33807f, 10.88845f);
        }
        else if (m_btnType == BtnType.Society)
        {
            ActivityTween.from = v3Init;
            ActivityTween.to = new Vector3(-955.8972f, -82.02431f, 36.16009f);
        }
        else if (m_btnType == BtnType.Strength)
        {
            ActivityTween.from = v3Init;
            ActivityTween.to = new Vector3(-956.7405f, -57.73211f, -27.74581f);
        }
        else if(m_btnType == BtnType.Atheletics)
        {
            ActivityTween.from = v3Init;
            ActivityTween.to = new Vector3(-938.4852f, -62.98739f, 72.54105f);
        }
        else if(m_btnType == BtnType.Missson)
        {
            ActivityTween.from = v3Init;
            ActivityTween.to = new Vector3(-911.5399f, -48.47116f, -64.96185f);
        }      
    }

    /// <summary>
    /// The auto-boss loop continues only while user info's Boss flag and the AutoBoss setting are
    /// both on. Info must be non-null here.
    /// </summary>
    private void OnAutoBoss()
    {
        if (UserData.Instance.Info.Boss && UserSettings.AutoBoss)
        {
			NetSGetAutoBoss();
        }
    }
    
    private void NetSGetAutoBoss()
    {
        HttpClient.Instance.Request("boss.php?do=GetBoss", null, NetRGetAutoBoss);
    }
    
    /// <summary>
    /// Cancels any pending OnAutoBoss, so at most one stays scheduled, and updates an open BossWar
    /// view. While the boss has HP, it fights now when CanFightTime is zero or less, or schedules
    /// OnAutoBoss after that many seconds. Example: HP 500 and CanFightTime 30 re-check in 30 s. A
    /// boss at zero HP ends the loop.
    /// </summary>
    private void NetRGetAutoBoss(Response ret)
    {
        if (ret.NetError || !ret.Success)
        {
            return;
        }
        if (IsInvoking("OnAutoBoss"))
        {
            CancelInvoke("OnAutoBoss");
        }
        BossWar _bossWar = (BossWar)FindObjectOfType(typeof(BossWar));
		
		m_fCanFightime = float.Parse(ret.Data["CanFightTime"].ToString());
		
		int bossCurHp = int.Parse(ret.Data["Boss"]["BossCurrentHp"].ToString());
		
		if (_bossWar != null)
        {
			_bossWar.setHp (bossCurHp, int.Parse(ret.Data["Boss"]["BossHp"].ToString()));
			_bossWar.m_TimeCount.setTime(int.Parse(ret.Data["CanFightTime"].ToString()));			
			_bossWar.m_labelMyHonor.text =ret.Data["MyHonor"].ToString();
        }
		
		if(bossCurHp > 0 && m_fCanFightime <= 0)
		{
			NetSAutoFight ();
		}
		else if(bossCurHp > 0 && m_fCanFightime > 0)
		{
			Invoke ("OnAutoBoss", m_fCanFightime);
		}
    }
    
    private void NetSAutoFight()
    {
        HttpClient.Instance.Request("boss.php?do=Fight", null, NetRAutoFight);
    }
    
    /// <summary>
    /// A successful fight re-enters OnAutoBoss, which fetches the boss state again; a failed fight
    /// ends the loop.
    /// </summary>
    private void NetRAutoFight(Response ret)
    {
        if (ret.Success == true)
        {
			OnAutoBoss();
        }
    }

    /// <summary>
    /// Each click instantiates a ShowRecharge under the recharge panel at z -20 and initialises it
    /// with "152".
    /// </summary>
    private void OnClickSideBtn()
    {
        ResourceSystem.Load("GUI/MainInterface/ShowRecharge", delegate(UnityEngine.Object prefab)
        {
            GameObject discount = Instantiate(prefab) as GameObject;
            discount.transform.parent = m_pobjRechargePanel.transform;
            discount.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            discount.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);
            ShowRecharge control = discount.GetComponent<ShowRecharge>();
            control.Init("152");
        });
    }
	
	/// <summary>
	/// Opens the help window with id 32 and passes it the user's daily charged amount through
	/// SetFanli.
	/// </summary>
	private void OnClickChargeDailyBtn()
    {
        DebugLog.Log("UserData.Instance.Info.hadDailyChargedNum:" + UserData.Instance.Info.hadDailyChargedNum);
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", delegate(UnityEngine.Object prefab)
        {
            GameObject discount = Instantiate(prefab) as GameObject;
            discount.GetComponent<HelpInfoUI>().Init(32);
            discount.GetComponent<HelpInfoUI>().SetFanli(UserData.Instance.Info.hadDailyChargedNum);
            discount.transform.parent = this.gameObject.transform;
            discount.transform.localScale = Vector3.one;
            discount.transform.localPosition = new Vector3(0.0f, 0.0f, -500.0f);
        });
    }

    private void OnCommonActivity()
    {
        
    }

    private void OnShop()
    {
        UISystem.Instance.CreateLayer("Store/UIStore");
    }

    private void OnMenu()
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            UISystem.Instance.CreateLayer("GameMenu/GameMenu_en");
        }
        else
        {
            UISystem.Instance.CreateLayer("GameMenu/GameMenu");
        }
    }

    private void OnClickActivity()
    {
        UISystem.Instance.CreateLayer("Activity/ActivityInterface", delegate(GameObject layer)
        {
            layer.GetComponent<ActivityInterface>().Enter();
        });
    }

    private void OnClickHonorRoll()
    {
        UISystem.Instance.CreateLayer("MainInterface/HonorRoll/HonorRollInterface", delegate(GameObject layer)
        {
            HonorRollUI honorUI = layer.GetComponent<HonorRollUI>();
            honorUI.Init();
        });
    }

    /// <summary>
    /// The pattern shared by the hub buttons: with camera movement on, store the destination and
    /// fly in; otherwise open the layer at once. Society has no level gate.
    /// </summary>
    private void OnClickSociety()
    {
		if (IsCameraMove)
		{
			m_btnType = BtnType.Society;
			D3CameraItweenMoving();
		}
		else
		{
			UISystem.Instance.CreateLayer("Society/SocietyMainInterface");
		}
    }

    private void OnClickAtheletics()
    {
        // The arena needs level 11 or more. Below that only a message box appears, and neither
        // path runs.
        if (UserData.Instance.Info.Level < 11)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("openArenaByLevel", "dialog_sclose");
            });
            return;
        }
		if (IsCameraMove)
		{
			m_btnType = BtnType.Atheletics;
			D3CameraItweenMoving();
		}
		else
		{
	        UISystem.Instance.CreateLayer("Arena/Arena");
		}
    }

    private void OnButtonMissson()
    {
		if (IsCameraMove)
		{
			m_btnType = BtnType.Missson;
			D3CameraItweenMoving();
		}
		else
		{
	        if (GameClient.Instance.m_strLanguage == "en")
	        {
	            UISystem.Instance.CreateLayer("MapStage/MapUI_en");
	        }
	        else
	        {
	            UISystem.Instance.CreateLayer("MapStage/MapUI");
	        }
		}
    }

    private void OnClickStrength()
    {
		// Set before the level check, so it stays set even when level 7 is not reached and the
		// screen is not opened.
		StrengthenMainInterface.s_isStrengthenAnimation = true;
		if (UserData.Instance.Info.Level < 7)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("openStrengthByLevel", "dialog_sclose");
            });
            return;
        }
		if (IsCameraMove)
		{
			m_btnType = BtnType.Strength;
			D3CameraItweenMoving();
		}
		else
		{
	        UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenMainInterface");
		}
    }

    private void OnClickScroll()
    {
        // The scroll screen needs level 21 or more. Lower levels get a message box instead.
        if (UserData.Instance.Info.Level < 21)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
            {
                Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
                msgBox.Init("openTempleByLevel", "dialog_sclose");
            });
            return;
        }
		if (IsCameraMove)
		{
			m_btnType = BtnType.Scroll;
			D3CameraItweenMoving();
		}
		else
		{
	        UISystem.Instance.CreateLayer("Muse/muse_main");
		}
    }

    private void OnVipBtn()
    {
		// English uses a separate VIP prefab; both variants call Init once the layer exists.
		if (GameClient.Instance.m_strLanguage == "en")
		{
        	UISystem.Instance.CreateLayer("Vip/VipInterface_en", delegate(GameObject layer) {
            	VipInterface vipUI = layer.GetComponent<VipInterface>();
            	vipUI.Init();
        	});
		}
		else
		{
			UISystem.Instance.CreateLayer("Vip/VipInterface", delegate(GameObject layer) {
            	VipInterface vipUI = layer.GetComponent<VipInterface>();
            	vipUI.Init();
        	});
		}
    }

    // 按下按钮灯光变化
    void OnPressStrengthen()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenStrengthenLight(true);
        }
    }

    // 松开按钮灯光变化
    void OnReleaseStrengthen()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenStrengthenLight(false);
        }
    }

    /// <summary>
    /// Each press and release pair turns a building light on and off. Before the background's
    /// LightControl is found, the pair does nothing.
    /// </summary>
    void OnPressAtheletics()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenAtheleticsLight(true);
        }
    }
    void OnReleaseAtheletics()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenAtheleticsLight(false);
        }
    }
    void OnPressMission()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenMissionLight(true);
        }
    }
    void OnReleaseMission()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenMissionLight(false);
        }
    }
    void OnPressScroll()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenScrollLight(true);
        }
    }
    void OnReleaseScroll()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenScrollLight(false);
        }
    }
    void OnPressSocial()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenSocialsLight(true);
        }
    }
    void OnReleaseSocial()
    {
        if (m_objLightScript != null)
        {
            m_objLightScript.OpenSocialsLight(false);
        }
    }

    private void OnClickApplyFriend()
    {
        UISystem.Instance.CreateLayer("Society/friend/InviteFriendInterface");
    }

    private void OnClickBossWar()
    {
        UISystem.Instance.CreateLayer("BossWar/BossWar");
    }

    private void OnClickThieveWar()
    {
        UISystem.Instance.CreateLayer("ThieveWar/ThieveList");
    }

    private void OnClickCoinBtn()
    {
        // English loads its own Coinday prefab. The panel is parented here at z -20 and receives
        // this object through Init.
        string path = "GUI/MainInterface/Coinday";
        if (GameClient.Instance.m_strLanguage == "en")
        {
            path = "GUI/MainInterface/Coinday_en";
        }
        ResourceSystem.Load(path, delegate(UnityEngine.Object prefab) {
            GameObject coinDay = Instantiate(prefab) as GameObject;
            coinDay.transform.parent = this.gameObject.transform;
            coinDay.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            coinDay.transform.localPosition = new Vector3(0.0f, 0.0f, -20.0f);
            coinDay.GetComponent<CoinDay>().Init(this.gameObject);
        });
    }

    private void OnClickSignBtn()
    {
        UISystem.Instance.CreateLayer("MainInterface/Award/SignAwardPrefabInterface");
    }

    private void OnRewardStore()
    {
        UISystem.Instance.CreateLayer("Store/UIStore");
    }
	

    private void OnClickChopShopBtn()
    {

        // The chop shop is parented to this object at z -120 and receives this object through
        // Init.
        ResourceSystem.Load("GUI/ChopShop/ChopShop", delegate(UnityEngine.Object prefab) {

            GameObject chopshop = Instantiate(prefab) as GameObject;
            chopshop.transform.parent = this.gameObject.transform;
            chopshop.transform.localScale = Vector3.one;
            chopshop.transform.localPosition = new Vector3(0.0f, 0.0f, -120.0f);
            chopshop.GetComponent<ChopShopInterface>().Init(this.gameObject);
        });

    }

    private void OnClickGame()
    {
        UISystem.Instance.CreateLayer("PlayGround/PlayGroundInterface");
    }

    private void OnClickMysticMaze()
    {
        UISystem.Instance.CreateLayer("MysticMaze/MysticMazeUI", delegate(GameObject layer)
        {
        });
    }

    private void OnClickJourney()
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            UISystem.Instance.CreateLayer("Journey/JourneyInterface_en", delegate(GameObject layer)
            {
            });
        }
        else
        {
            UISystem.Instance.CreateLayer("Journey/JourneyInterface", delegate(GameObject layer)
            {
            });
        }
    }

    /// <summary>
    /// Both steps run inside the NextTick callback: the chat hint is clicked first, then ChatUI
    /// gets the uid to whisper to.
    /// </summary>
    private void OnWisperToFriend(string uid)
    {
        GameClient.Instance.NextTick(delegate()
        {
            m_pobjChatHints.SendMessage("OnClick");
            ChatUI.Instance.OnWisperToFriend(uid);
        });
    }

    /// <summary>
    /// If Effect.Create yields null, the field stays null and a later click can try again. The
    /// effect is parented to the background and placed at its child named EFF_YanHua_Da, or at the
    /// origin if there is none. It needs the background scene to be loaded.
    /// </summary>
    private void OnClickGift()
    {
        if (m_pobjGiftEffect != null)
        {
            return;
        }
        
        Effect.Create("EFF_XinNian/EFF_YanHua_Da", delegate(Effect effect)
        {
            m_pobjGiftEffect = effect;
            if (effect == null)
            {
                return;
            }

            Transform trans = m_pobjBackgroundCamera.transform.FindChild("EFF_YanHua_Da");
            effect.transform.parent = m_pobjBackgroundCamera.transform;
            if (trans != null)
            {
                effect.transform.localPosition = trans.localPosition;
            }
            else
            {
                effect.transform.localPosition = Vector3.zero;
            }
            effect.SetCallback(delegate()
            {
                m_pobjGiftEffect = null;
            });
        });
    }

    private void OnClickCampaign()
    {

    }

    private void CloseCampaign()
    {

    }
}
