/*
 * Manages a Unity UI as a stack of full-screen layers under the main UI camera, plus separate
 * overlays for message boxes, notices, a dialog guide, a loading screen and an input-blocking
 * board. A lazily created singleton scans the scene for UIRoot objects and adopts the single child
 * left under the UI camera as the root layer. CreateLayer loads prefabs asynchronously through
 * ResourceSystem and pushes them onto the stack; Backward and BacktoRoot pop them. Layers are
 * hidden by moving them to z 100000 and shown by moving them back to zero, while overlays sit at
 * the negative z values of the Layer enum. A scene change must be wrapped in OnPreChangeScene and
 * OnPostChangeScene, and many operations refuse to run between those two calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UISystem
{
	/// <summary>
	/// UIRoots tagged Debug or Profiler are sorted into their own fields so they are never taken as
	/// the main root; if several untagged roots exist, the last one found wins.
	/// </summary>
	private UIRoot m_pobjUIRoot = null;
	private UIRoot m_pobjDebugRoot = null;
	private UIRoot m_pobjProfilerRoot = null;

    /// <summary>
    /// Found by the "RTT" tag; the RTT camera is the first UICamera below it, or null when no
    /// tagged object exists.
    /// </summary>
    private GameObject m_pobjRTTRoot = null;

	/// <summary>
	/// Parent of every layer and overlay. When the main root has no UICamera, FindUIRoots stops
	/// before the layer stack is built.
	/// </summary>
	private UICamera m_pobjUICamera = null;

    private UICamera m_pobjRTTCamera = null;
    
    /// <summary>
    /// Maps a layer's name (the last path segment) to its object and is kept in step with
    /// m_listLayers, so layer names must be unique. Because the field is public, edits from outside
    /// can break that pairing.
    /// </summary>
    public Dictionary<string,GameObject> m_dictLayers;
	/// <summary>
	/// Holds the layers in push order: index 0 is the root, and the last entry is the current top.
	/// </summary>
	private List<GameObject> m_listLayers;
	/// <summary>
	/// Only one guide dialog can exist at a time. While it is set, Escape offers the quit prompt
	/// instead of going back.
	/// </summary>
	private GameObject m_objDialogGuide;
	/// <summary>
	/// Board instance that blocks input after EnableControl(false); it is null while control is
	/// enabled.
	/// </summary>
	private GameObject m_pobjDisableBox;

	/// <summary>
	/// Tracks the latest scalable box; creating another one destroys this one first.
	/// </summary>
	private GameObject m_pobjScaleMessageBox;
    /// <summary>
    /// Message boxes in arrival order. Only the front box sits at its own z; the others wait at z
    /// 100000 until DestroyMessageBox removes the boxes ahead of them.
    /// </summary>
    private Queue<GameObject> m_pqueMessageBox;

    /// <summary>
    /// Notices in arrival order; only the front notice is active.
    /// </summary>
    private Queue<GameObject> m_queNotices;

    /// <summary>
    /// True between OnPreChangeScene and OnPostChangeScene.
    /// </summary>
    private bool m_bInChanging = false;

    /// <summary>
    /// Each value is used directly as a local z position under the UI camera. Layer_Hide equals the
    /// 100000 used to park hidden layers and boxes, and Layer_Normal is the z of a shown layer.
    /// </summary>
    public enum Layer
    {
        Layer_Loading = -800,
        Layer_MessageBox_High = -900,
        Layer_MessageBox_Top = -1000,
        
        Layer_MessageBox_Low = -500,
        Layer_Notice = -600,
        Layer_MessageBox_Medium = -700,

        Layer_Hide = 100000,
        
        Layer_Normal = 0,
    }

    /// <summary>
    /// Callback for asynchronous creation. Some paths pass null on failure; CreateLayer passes the
    /// existing object when the name is already on the stack.
    /// </summary>
    public delegate void OnLayerCreate(GameObject layer);

    /// <summary>
    /// The first access builds the instance and scans the scene, so it must happen after the
    /// scene's UI exists. Later scenes depend on OnPostChangeScene to rescan.
    /// </summary>
    private static UISystem s_Instance = null;
    public static UISystem Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new UISystem();
                s_Instance.FindUIRoots();
            }

            return s_Instance;
        }
    }

    public UIRoot uiRoot
    {
        get
        {
            return m_pobjUIRoot;
        }
    }
    public UICamera uiCamera
    {
        get
        {
            return m_pobjUICamera;
        }
    }
    public GameObject RTTRoot
    {
        get
        {
            return m_pobjRTTRoot;
        }
    }

    public UICamera RTTCamera
    {
        get
        {
            return m_pobjRTTCamera;
        }
    }

    /// <summary>
    /// Returns the bottom layer, or null when the stack is empty.
    /// </summary>
    public GameObject Root
    {
        get
        {
            if (null != m_listLayers && m_listLayers.Count > 0)
            {
                return m_listLayers[0];
            }
            return null;
        }
    }

    public GameObject Top
    {
        get
        {
            if (null != m_listLayers && m_listLayers.Count > 0)
            {
                return m_listLayers[m_listLayers.Count - 1];
            }

            return null;
        }
    }

    /// <summary>
    /// True only when the root layer alone is on the stack.
    /// </summary>
    public bool InRoot
    {
        get
        {
            return m_listLayers.Count == 1;
        }
    }

    public bool InChanging
    {
        get
        {
            return m_bInChanging;
        }
    }

    /// <summary>
    /// Only allocates the containers; the scene lookup happens in the Instance getter and in
    /// OnPostChangeScene.
    /// </summary>
    public UISystem()
    {
        m_dictLayers = new Dictionary<string, GameObject>();
        m_listLayers = new List<GameObject>();

        m_pqueMessageBox = new Queue<GameObject>();

        m_queNotices = new Queue<GameObject>();
	}

	/// <summary>
	/// Fills the root, RTT and camera fields, configures the UI camera, trims the camera's children
	/// down to one, and registers that child as the root layer before loading it.
	/// </summary>
	private void FindUIRoots()
    {
		UIRoot[] pobjUIRoots = UnityEngine.Object.FindObjectsOfType(typeof(UIRoot)) as UIRoot[];

        foreach (UIRoot j in pobjUIRoots)
        {
            if (j.tag == "Debug")
            {
                m_pobjDebugRoot = j;
            }
            else if(j.tag == "Profiler")
            {
                m_pobjProfilerRoot = j;
            }
            else
            {
                if (null != m_pobjUIRoot)
                {
                    DebugLog.LogWarning("UIRoot has more than 1!");
                }
                
                m_pobjUIRoot = j;
            }
        }

        // The RTT lookup runs before the main-root check, so the RTT fields are refreshed even
        // when no main root exists.
        m_pobjRTTRoot = GameObject.FindGameObjectWithTag("RTT");
        m_pobjRTTCamera = null != m_pobjRTTRoot ? m_pobjRTTRoot.GetComponentInChildren<UICamera>() : null;

		if( null == m_pobjUIRoot )
		{
            DebugLog.LogWarning("No UIRoot found!"); 
			return;
		}
		
		m_pobjUICamera = m_pobjUIRoot.GetComponentInChildren<UICamera>();
		if( null == m_pobjUICamera )
        {
            DebugLog.LogWarning("No UICamera found!"); 
            return;
        }
        // Reapplied on every rescan. CameraClearFlags.Depth keeps what earlier cameras drew and
        // clears only the depth buffer.
        m_pobjUICamera.camera.nearClipPlane = -8.32f; 
        m_pobjUICamera.camera.farClipPlane = 0.5f;
        m_pobjUICamera.camera.clearFlags = CameraClearFlags.Depth;
        
        // Turns off multi-touch on every UICamera in the scene, not only the main one.
        UnuseMouse();

        // Cleared here so that a rescan always starts from an empty stack.
        m_dictLayers.Clear();
        m_listLayers.Clear();

        // Takes the last child each pass and destroys it until one remains; that child becomes the
        // root layer. For example, children A, B, C lead to C and B being destroyed and A being
        // adopted.
        while(m_pobjUICamera.transform.childCount > 0)
        {
            GameObject pobjLayer = m_pobjUICamera.transform.GetChild(m_pobjUICamera.transform.childCount - 1).gameObject;
            if(m_pobjUICamera.transform.childCount == 1)
            {
                m_dictLayers.Add(pobjLayer.name, pobjLayer);
                m_listLayers.Add(pobjLayer);
                break;
            }

            DebugLog.LogWarning("Multiple origin layer in scene " + Application.loadedLevelName + "! Have destroy " + pobjLayer.name);
            // DestroyImmediate is needed because Destroy is deferred to the end of the frame;
            // childCount would then never drop and the loop would not end.
            GameObject.DestroyImmediate(pobjLayer);
        }

        // Sends OnLoad to the adopted root and shows it.
        LoadLayer();
    }

    /// <summary>
    /// Forgets every layer, queued box, notice, loading UI, quit box and guide without destroying
    /// them. The loading flag and count and the disable board are left as they are.
    /// </summary>
    public void OnPreChangeScene()
    {
        m_bInChanging = true;

        m_dictLayers.Clear();
		m_listLayers.Clear();

        m_pqueMessageBox.Clear();
        m_queNotices.Clear();

        m_pobjLoadingUI = null;
        m_pobjQuitMessageBox = null;
        m_objDialogGuide = null;
    }

    public void OnPostChangeScene()
    {
        // The flag is cleared before FindUIRoots, so OnLoad handlers of the new root can call back
        // into UISystem without being refused.
        m_bInChanging = false;

        FindUIRoots();
    }

    private GameObject m_pobjLastInput;
    /// <summary>
    /// When NGUI's selected object changes to one carrying a UIInput, it is deselected and input is
    /// blocked. The method returns early when the selection matches m_pobjLastInput or nothing is
    /// selected.
    /// </summary>
    private void CheckInput()
    {
        if (UICamera.selectedObject == m_pobjLastInput || null == UICamera.selectedObject)
            return;

        UIInput uiInput = UICamera.selectedObject.GetComponent<UIInput>();
        if (null == uiInput)
            return;

        uiInput.selected = false;

        DebugLog.Log("Create Input Instance");

        EnableControl(false);
    }

	/// <summary>
	/// Must be called each frame. Escape is handled in priority order: the connector, then an open
	/// quit box, then the front message box, and finally the layer stack.
	/// </summary>
	public void OnUpdate()
	{
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            //连接系统响应退出游戏隐藏
            if(GameClient.Instance.Connector.OnBackKeyPressed())
            {
                return;
            }

            if (null != m_pobjQuitMessageBox)
            {
                m_pobjQuitMessageBox.SendMessage("OnCancelButton");
            }
            else if (m_pqueMessageBox.Count > 0)
            {
                // Cancels only the front box; the next one is brought forward when its owner calls
                // DestroyMessageBox.
                MessageBox mb = m_pqueMessageBox.Peek().GetComponent<MessageBox>();
                mb.Cancel(true);
            }
            else
            {
                // Broadcast to all UI before the decision below, so layers are notified even when
                // the quit prompt follows.
                Instance.BroadcastMessage("OnBackkeyPress");
                BattleGround bg = Top.GetComponent<BattleGround>();
                // A quit prompt replaces going back during a guide, a guide dialog, loading, at
                // the root, or when the top layer holds a BattleGround.
                if (Singleton<GuideSystem>.Instance.InAnyGuide || null != m_objDialogGuide || m_bInLoading || Top == Root || null != bg)
                {
                    if (null == m_pobjQuitMessageBox)
                    {
                        if (null != bg)
                        {
                            bg.Wrapper.Pause();
                        }

						// On this platform the SDK's exit flow replaces the prompt and the method
						// returns, leaving any battleground paused.
						if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
						{
							UCGameSdk.exitSDK();
							return;
						}

                        // Built through _createMessageBox rather than CreateMessageBox, so it
                        // skips the message-box queue and is tracked only in m_pobjQuitMessageBox.
                        // This is why DestroyMessageBox checks it first.
                        _createMessageBox("CommonWindows/Agree_Cancel_MsgBox", UISystem.Layer.Layer_MessageBox_Top, delegate(GameObject layer)
                        {
                            m_pobjQuitMessageBox = layer;
                            Agree_Cancel_MsgBox box = layer.GetComponent<Agree_Cancel_MsgBox>();
                            box.OnLoad(true);
                            box.Init("app_back");
                            // A result of 1 quits the app; any other value resumes the paused
                            // battleground.
                            box.SetCallback(delegate(int ret)
                            {
                                if (ret == 1)
                                {
                                    QuitApp();
                                }
                                else
                                {
                                    if (null != bg)
                                    {
                                        bg.Wrapper.Resume();
                                    }
                                }
                            });
                        });
                    }
                }
                else if (Top != Root && null == bg)
                {
                    // Top counts as a child of its own transform, so Backward takes its pop branch
                    // here.
                    Backward(Top);
                }
            }
        }
	}

    

	/// <summary>
	/// A result of 1 quits; any other value does nothing.
	/// </summary>
	private void OnQuit(int ret)
	{
		if(ret == 1)
		{
			QuitApp();
		}
	}

	private void QuitApp()
	{
        Application.Quit();
    }

    private void UnuseMouse()
    {
        UICamera[] cams = UnityEngine.Object.FindObjectsOfType(typeof(UICamera)) as UICamera[];
        foreach (UICamera c in cams)
        {
            DebugLog.Log(c.name + ": Unuse Mouse and disable MultiTouch");
            c.allowMultiTouch = false;
        }
    }

    /// <summary>
    /// Not reference-counted: any number of disable calls create one board, and a single enable
    /// call removes it.
    /// </summary>
    public void EnableControl(bool enable)
	{
		if(enable)
		{
			if(null != m_pobjDisableBox)
            {
				UnityEngine.Object.Destroy(m_pobjDisableBox);
			}
			m_pobjDisableBox = null;
		}
		else
		{
			if(null == m_pobjDisableBox)
			{
                GameObject pobjBoard = Resources.Load("GUI/Internal/_static_board") as GameObject;
                m_pobjDisableBox = UnityEngine.Object.Instantiate(pobjBoard) as GameObject;
                m_pobjDisableBox.transform.parent = uiCamera.transform;
                // z -995 lies between Layer_MessageBox_Top (-1000) and Layer_MessageBox_High
                // (-900).
                m_pobjDisableBox.transform.localPosition = new Vector3(0f, 0f, -995f);
                m_pobjDisableBox.transform.localScale = Vector3.one;
            }
        }
	}
    
    /// <summary>
    /// Compares names only, so "A/Shop" and "B/Shop" both match a top layer named Shop.
    /// </summary>
    public bool InLayer(string name)
    {
        return Top.name == GetLayerName(name);
    }

    public bool HasLayer(string name)
    {
        return m_dictLayers.ContainsKey(GetLayerName(name));
    }

    public bool IsRootLayer(string name)
    {
        return Root.name == GetLayerName(name);
    }

    /// <summary>
    /// Returns the last non-empty segment split on either slash. For example, "UI/Shop\\Main/"
    /// gives "Main", and a path made only of separators gives an empty string.
    /// </summary>
    private string GetLayerName(string path)
    {
        char[] delimiter = new char[2] { '/', '\\' };

        string[] aTemp = path.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

        string name = string.Empty;
        if (aTemp.Length != 0)
        { 
            name = aTemp[aTemp.Length - 1];
        }

        return name;
    }

    /// <summary>
    /// Goes through ShowLoading2, which shows the loading screen and calls the two-argument
    /// overload after a delay.
    /// </summary>
    public void CreateLayer(string path)
    {
        ShowLoading2(path);
    }
    /// <summary>
    /// Refuses during a scene change and returns the existing layer for a duplicate name without
    /// moving it to the top. A missing prefab is logged and the callback is not invoked.
    /// </summary>
    public void CreateLayer(string path, OnLayerCreate cb)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't CreatLayer when changing scene hasn't finished");
            if (cb != null)
            {
                cb(null);
            }
            return;
        }

        string  layerName = GetLayerName(path);

        GameObject pobjLayer = null;
        if (m_dictLayers.TryGetValue(layerName, out pobjLayer))
        {
            DebugLog.LogWarning("Layer " + layerName + " has already in the stack and try to create again");
            if (cb != null)
            {
                cb(pobjLayer);
            }
            return;
        }

        ResourceSystem.Load("GUI/" + path, delegate(UnityEngine.Object prefab)
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("GUI prefab GUI/" + path + " could not found!");
                return;
            }

            pobjLayer = UnityEngine.Object.Instantiate(prefab) as GameObject;
            // The local transform is reset after parenting so the prefab's saved offsets do not
            // move the layer.
            pobjLayer.transform.parent = m_pobjUICamera.transform;
            pobjLayer.transform.localScale = Vector3.one;
            pobjLayer.transform.localPosition = Vector3.zero;
            pobjLayer.transform.localEulerAngles = Vector3.zero;
            // The name is set to the lookup key because DestroyLayer finds layers by layer.name.
            pobjLayer.name = layerName;

            m_dictLayers.Add(layerName, pobjLayer);
            m_listLayers.Add(pobjLayer);

            // Runs after the push so that the new layer is the top that receives OnLoad.
            LoadLayer();

            if (cb != null)
            {
                cb(pobjLayer);
            }
        });
    }

    /// <summary>
    /// Hides by moving rather than deactivating. OnHide is sent only when the z actually changes,
    /// so hiding twice does not resend it.
    /// </summary>
    private void HideLayer(GameObject pobjLayer)
    {
        Vector3 pos = new Vector3(0f, 0f, 100000f);
        if (pobjLayer.transform.localPosition != pos)
        {
            pobjLayer.transform.localPosition = pos;

            pobjLayer.SendMessage("OnHide", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Mutable flags handed to OnLoad and OnRefresh receivers: setting bInLoading defers showing,
    /// and clearing bResetSprite skips the pixel-perfect pass.
    /// </summary>
    public class LoadOperation
    {
        public bool bInLoading = false;
        public bool bResetSprite = true;
    }

    /// <summary>
    /// Loads the top layer and returns true when a receiver asked to defer showing it.
    /// </summary>
    private bool LoadLayer()
    {
        LoadOperation loadOperation = new LoadOperation();

        m_listLayers[m_listLayers.Count - 1].SendMessage("OnLoad", loadOperation, SendMessageOptions.DontRequireReceiver);

        if (loadOperation.bResetSprite)
        {
            // Only for languages other than these three codes, sprites from the "ui_text" atlas
            // and textures whose names start with "text" are resized to their native pixel size.
            if (GameClient.Instance.m_strLanguage != "chs" && GameClient.Instance.m_strLanguage != "cht" && GameClient.Instance.m_strLanguage != "en")
            {
                if (loadOperation.bResetSprite)
                {
                    UISprite[] sprites = m_listLayers[m_listLayers.Count - 1].transform.GetComponentsInChildren<UISprite>();
                    foreach (UISprite s in sprites)
                    {
                        if (s.atlas.name == "ui_text")
                        {
                            s.MakePixelPerfect();
                        }
                    }

                    UITexture[] texs = m_listLayers[m_listLayers.Count - 1].transform.GetComponentsInChildren<UITexture>();
                    foreach (UITexture t in texs)
                    {
                        if (t.name.StartsWith("text"))
                        {
                            t.MakePixelPerfect();
                        }
                    }
                }
            }
        }
        
        // Not deferred: all lower layers are hidden and the top is shown. Deferred: only the new
        // top is parked, so the previous layer stays visible until OnLoadOK.
        if (!loadOperation.bInLoading)
        {
            for (int i = 0; i < m_listLayers.Count - 1; ++i )
            {
                HideLayer(m_listLayers[i]);
            }
            ShowLayer(m_listLayers[m_listLayers.Count - 1]);
            return false;
        }
        else
        {
            // The root layer is never parked, even when its loading is deferred.
            if (m_listLayers.Count > 1)
            {
                HideLayer(m_listLayers[m_listLayers.Count - 1]);
            }
            return true;
        }
    }

    private void RefreshLayer(GameObject pobjLayer)
    {
        LoadOperation loadOperation = new LoadOperation();

        // The layer is shown before OnRefresh is sent, so the handler sees it active at z 0.
        ShowLayer(pobjLayer);

        pobjLayer.SendMessage("OnRefresh", loadOperation, SendMessageOptions.DontRequireReceiver);

        if (!loadOperation.bInLoading)
        {
            return;
        }
    }

	/// <summary>
	/// Resets z to zero and activates the layer only if it is not already active in the hierarchy.
	/// </summary>
	public void ShowLayer(GameObject layer)
    {
        layer.transform.localPosition = Vector3.zero;

        if (!layer.activeInHierarchy)
        {
            layer.SetActive(true);
        }

    }

    /// <summary>
    /// Resolves the layer by the last path segment, then removes it like the overload below.
    /// </summary>
    private void DestroyLayer(string path)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            return;
        }

        string layerName = GetLayerName(path);

        GameObject pobjLayer = null;
        if (m_dictLayers.TryGetValue(layerName, out pobjLayer))
        {
            DestroyLayer(pobjLayer);
        }
    }

    /// <summary>
    /// Removes any registered layer, not only the top, from both containers. DestroyImmediate makes
    /// it gone before callers refresh the new top; this method does not show that top itself.
    /// </summary>
    public void DestroyLayer(GameObject layer)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            return;
        }

        if (m_dictLayers.ContainsKey(layer.name))
        {
            m_dictLayers.Remove(layer.name);
            m_listLayers.Remove(layer);
            UnityEngine.Object.DestroyImmediate(layer);
        }
        else
        {
            DebugLog.LogWarning("Try to destroy an unexist layer!");
        }
    }

    /// <summary>
    /// source may be the top layer or anything beneath it. It is passed to DestroyLayer, which acts
    /// only when source's name is a registered layer name; the new top is then refreshed and
    /// returned. For example, with [Main, Shop], Backward(Shop) removes Shop, refreshes Main and
    /// returns Main.
    /// </summary>
    public GameObject Backward(GameObject source)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            return null;
        }

        if (m_listLayers.Count > 1 && source.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            DestroyLayer(source);

            RefreshLayer(m_listLayers[m_listLayers.Count - 1]);

            return m_listLayers[m_listLayers.Count - 1];
        }
        else if (m_listLayers.Count == 1 && source.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            DebugLog.LogWarning("Have backward to the root layer");
        }
        else if(!source.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            DebugLog.LogError("Backward operation from wrong layer");
        }

        return null;
    }

    /// <summary>
    /// Pops every layer above the named one and refreshes it. For example, with [Main, Shop, Bag,
    /// Detail], Backward("Shop") finds index 1, destroys Detail and then Bag, and refreshes Shop.
    /// Naming the current top only refreshes it.
    /// </summary>
    public GameObject Backward(string name)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            return null;
        }

        if (m_listLayers.Count > 1)
        {
            string layerName = GetLayerName(name);

            GameObject gameObj = null;
            if (m_dictLayers.TryGetValue(layerName, out gameObj))
            {
                int index = m_listLayers.LastIndexOf(gameObj);
                while (m_listLayers.Count > index + 1)
                {
                    DestroyLayer(m_listLayers[m_listLayers.Count - 1]);
                }

                RefreshLayer(gameObj);

                return gameObj;
            }
            else
            {
                DebugLog.LogError("Try to backward to an unexist layer");
                return null;
            }
        }
        else if (m_listLayers.Count == 1)
        {
            DebugLog.LogWarning("Have backward to the root layer");
        }
        return null;
    }

    /// <summary>
    /// Above the root, everything but index 0 is destroyed and the root is refreshed. At the root,
    /// a ChatUI sibling is closed instead.
    /// </summary>
    public void BacktoRoot()
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DestroyLayer when changing scene hasn't finished");
            
            return;
        }
		
        if (m_listLayers.Count > 1)
        {
            while(m_listLayers.Count > 1)
            {
                DestroyLayer(m_listLayers[m_listLayers.Count - 1]);
            }
            
            RefreshLayer(m_listLayers[0]);
        }
        else
        {
            Transform trans = null;
            // Searches the UI camera's direct children, the root layer's siblings, for an object
            // named "ChatUI".
            trans = m_listLayers[m_listLayers.Count - 1].transform.parent.FindChild("ChatUI");
            if(trans != null && trans.gameObject.GetComponent<ChatUI>() != null)
            {
                trans.gameObject.GetComponent<ChatUI>().ShutdownSelf();//close chatUI when backtoroot
            }
        }
    }

	//各系统分配的dialogbox层次
	//1、提示框（无所谓）
	//2、金币不足框 -500
	//3、alert框    -700
	//4、升级框     -900
	//5、退出框     -1000

	public void CreateScaleMessageBox(OnLayerCreate cb)
	{
		// Defaults to Layer_MessageBox_Low (z -500).
		CreateScaleMessageBox(Layer.Layer_MessageBox_Low, cb);
	}

    /// <summary>
    /// 首次出现，需求尺寸改变出现更大尺寸返回提示
    /// </summary>
	public void CreateScaleMessageBox(Layer layerIndex, OnLayerCreate cb)
	{
		// When creation fails, this returns without invoking cb.
		_createScaleMessageBox(layerIndex, delegate(GameObject layer) {
            if (null == layer)
            {
                return;
            }

            Scalable_MsgBox box = layer.GetComponent<Scalable_MsgBox>();
            box.PlayAction();

            cb(layer);
		});
	}

    /// <summary>
    /// 需求尺寸改变出现更大尺寸返回提示
    /// </summary>
	private void _createScaleMessageBox(Layer layerIndex, OnLayerCreate cb)
	{
		// The previous box is destroyed before the load starts, so at most one scalable box stays
		// tracked.
		if( null != m_pobjScaleMessageBox )
		{
            UnityEngine.Object.Destroy(m_pobjScaleMessageBox);
            m_pobjScaleMessageBox = null;
		}
		
        ResourceSystem.Load("GUI/CommonWindows/Scalable_MsgBox", delegate(UnityEngine.Object prefab)
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("GUI prefab GUI/CommonWindows/Scalable_MsgBox could not found!");
                cb(null);
                return;
            }

            GameObject pobjBox = UnityEngine.Object.Instantiate(prefab) as GameObject;
            pobjBox.transform.parent = m_pobjUICamera.transform;
            pobjBox.transform.localScale = Vector3.one;
            pobjBox.transform.localPosition = new Vector3(0f, 0f, (float)layerIndex);
            pobjBox.transform.localEulerAngles = Vector3.zero;
            pobjBox.name = "Scalable_MsgBox";

            m_pobjScaleMessageBox = pobjBox;
            MessageBox messageBox = pobjBox.GetComponent<MessageBox>();
            // Stores the layer on the box so its z can be restored later.
            messageBox.Layer = layerIndex;

            cb(pobjBox);
        });
	}
	

	public void CreateMessageBox(string path, OnLayerCreate cb)
	{
		CreateMessageBox(path, Layer.Layer_MessageBox_Low, cb);
	}

	/// <summary>
	/// The first box in an empty queue opens shown. Later boxes get OnLoad(false) and wait at z
	/// 100000. For example, if A is open and B arrives, B waits until A is destroyed through
	/// DestroyMessageBox.
	/// </summary>
	public void CreateMessageBox(string path, Layer layerIndex, OnLayerCreate cb)
	{
		_createMessageBox(path, layerIndex, delegate(GameObject layer) {
            if (null == layer)
            {
                cb(null);
                return;
            }

            MessageBox messageBox = layer.GetComponent<MessageBox>();
			if (m_pqueMessageBox.Count > 0)
            {
                messageBox.OnLoad(false);
				layer.transform.localPosition = new Vector3(0f, 0f, 100000f);
			}
            else
            {
                messageBox.OnLoad(true);
			}

            m_pqueMessageBox.Enqueue(layer);

			cb(layer);
		});
	}

	/// <summary>
	/// Instantiates the box at the z of layerIndex, places a static board child at the box's
	/// origin, and records the layer on the MessageBox. Refuses during a scene change.
	/// </summary>
	private void _createMessageBox(string path, Layer layerIndex, OnLayerCreate cb)
	{
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't MessageBox when changing scene hasn't finished");
            cb(null);
            return;
        }

		string boxName = GetLayerName(path);

        ResourceSystem.Load("GUI/" + path, delegate(UnityEngine.Object prefab)
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("GUI prefab GUI/" + path + " could not found!");
                cb(null);
                return;
            }

            GameObject pobjBox = UnityEngine.Object.Instantiate(prefab) as GameObject;
            pobjBox.transform.parent = m_pobjUICamera.transform;
            pobjBox.transform.localScale = Vector3.one;
            pobjBox.transform.localPosition = new Vector3(0f, 0f, (float)layerIndex);
            pobjBox.transform.localEulerAngles = Vector3.zero;
            pobjBox.name = boxName;

            // Each box gets its own board child instance, which is separate from the board managed
            // by EnableControl.
            GameObject pobjBoard = Resources.Load("GUI/Internal/_static_board") as GameObject;
            GameObject pobjBackgroundBoard = UnityEngine.Object.Instantiate(pobjBoard) as GameObject;
            pobjBackgroundBoard.transform.parent = pobjBox.transform;
            pobjBackgroundBoard.transform.localPosition = Vector3.zero;
            pobjBackgroundBoard.transform.localScale = Vector3.one;

            MessageBox messageBox = pobjBox.GetComponent<MessageBox>();
            messageBox.Layer = layerIndex;

            cb(pobjBox);
        });
	}

	/// <summary>
	/// Accepts the box or any object beneath it. The quit box is checked first; otherwise only the
	/// front of the queue may be destroyed.
	/// </summary>
	public void DestroyMessageBox(GameObject pobjBox)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't MessageBox when changing scene hasn't finished");
            return;
        }

		if(null != m_pobjQuitMessageBox && null != pobjBox && pobjBox.transform.IsChildOf(m_pobjQuitMessageBox.transform))
        {
			UnityEngine.Object.Destroy(m_pobjQuitMessageBox);
			m_pobjQuitMessageBox = null;
        }
		else if(null == m_pqueMessageBox ||
            m_pqueMessageBox.Count == 0 ||
            !pobjBox.transform.IsChildOf(m_pqueMessageBox.Peek().transform))
		{
			DebugLog.LogError("Try to destroy an not top MessageBox");
		}
		else
		{
            // Destroy is deferred, but the dequeue happens at once, so Peek below already sees the
            // next box.
            UnityEngine.Object.Destroy(m_pqueMessageBox.Dequeue());

			if (m_pqueMessageBox.Count > 0)
            {
                MessageBox tempMB = m_pqueMessageBox.Peek().GetComponent<MessageBox>();
                // The next box returns from z 100000 to the z stored when it was created, then is
                // refreshed.
                tempMB.transform.localPosition = new Vector3(0f, 0f, (float)tempMB.Layer);
                tempMB.OnRefresh();
			}
		}
	}


	/// <summary>
	/// Set only by the quit prompt's callback in OnUpdate, and cleared by DestroyMessageBox or
	/// OnPreChangeScene.
	/// </summary>
	private GameObject m_pobjQuitMessageBox;
	/// <summary>
	/// Clears the guide field right after the call returns. Whether a guide was tracked at that
	/// point depends on whether ResourceSystem.Load ran its callback before returning.
	/// </summary>
	public void CreateDialogGuideBox(string path, bool flag, OnLayerCreate cb)
	{
		CreateDialogGuideBox(path,cb);
		if(flag)
		{
			m_objDialogGuide = null;
		}
	}

	/// <summary>
	/// Allows only one guide at a time; a second request gets null. Input is blocked while the
	/// prefab loads and unblocked on both success and failure.
	/// </summary>
	public void CreateDialogGuideBox(string path, OnLayerCreate cb)
	{
		if (m_bInChanging)
		{
			DebugLog.LogWarning("Don't DialogGuide when changing scene hasn't finished");
			cb(null);
			return;
		}

		if (null != m_objDialogGuide)
        {
            cb(null);
			return;
		}
		EnableControl(false);
		string boxName = GetLayerName(path);
		
		ResourceSystem.Load("GUI/" + path, delegate(UnityEngine.Object prefab)
        {
            if (prefab == null)
            {
                DebugLog.LogWarning("GUI prefab GUI/" + path + " could not found!");
                EnableControl(true);
                cb(null);
                return;
            }

            m_objDialogGuide = UnityEngine.Object.Instantiate(prefab) as GameObject;
            m_objDialogGuide.transform.parent = m_pobjUICamera.transform;
            m_objDialogGuide.transform.localScale = Vector3.one;
            // -800 + 100 gives z -700, the same z as Layer_MessageBox_Medium.
            m_objDialogGuide.transform.localPosition = new Vector3(0f, 0f, (float)Layer.Layer_Loading + 100f);
            m_objDialogGuide.transform.localEulerAngles = Vector3.zero;
            m_objDialogGuide.name = boxName;

            EnableControl(true);
            cb(m_objDialogGuide);
        });   
	}
    
	public void DestroyGuideDialog(GameObject pobjBox)
	{
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't DialogGuide when changing scene hasn't finished");
            return;
        }

		// Only the exact tracked object is accepted; a child of the guide is rejected.
		if(null != m_objDialogGuide && null != pobjBox && pobjBox == m_objDialogGuide)
		{
            GameObject.Destroy(m_objDialogGuide);
            m_objDialogGuide = null;
		}
		else
		{
			DebugLog.LogWarning("Try to destroy an unmatched DialogGuide");
		}
	}


    /// <summary>
    /// The first notice in the queue is active; later ones start inactive until the notices ahead
    /// of them are destroyed. This method has no scene-change check.
    /// </summary>
    public void CreateNotice(OnLayerCreate cb)
    {
        ResourceSystem.Load("GUI/CommonWindows/NoticeUI", delegate(UnityEngine.Object prefab)
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
            go.transform.parent = m_pobjUICamera.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0f, 0f, (float)Layer.Layer_Notice);
            go.transform.localEulerAngles = Vector3.zero;

            m_queNotices.Enqueue(go);

            if (m_queNotices.Count > 1)
            {
                go.SetActive(false);
            }

            cb(go);

        });	
	}
    
    /// <summary>
    /// Only the front notice may be destroyed; the next one is then activated.
    /// </summary>
    public void DestroyNotice(GameObject notice)
    {
        if (m_queNotices.Count > 0 && m_queNotices.Peek() == notice)
        {
            GameObject.Destroy(notice);

            m_queNotices.Dequeue();

            if (m_queNotices.Count > 0)
            {
                m_queNotices.Peek().SetActive(true);
            }
        }
        else
        {
            DebugLog.LogWarning("Try to destroy an unmatched NoticeUI");
        }
    }


    /// <summary>
    /// m_bInLoading is true from a loading request until HideLoading. m_iInLoadingCount counts
    /// ShowLoading2 requests and the ShowLoading screens actually created, and each is balanced by
    /// one OnLoadOK.
    /// </summary>
    private bool m_bInLoading = false;
    private int m_iInLoadingCount = 0;
    private GameObject m_pobjLoadingUI;
    /// <summary>
    /// Logs a warning when the layer is outside the top layer but still shows loading.
    /// </summary>
    public void ShowLoading(GameObject pobjLayer)
    {
        if(m_bInChanging)
        {
            DebugLog.LogWarning("Don't ShowLoading when changing scene hasn't finished");

            return;
        }

        if (null != pobjLayer && !pobjLayer.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            DebugLog.LogWarning("ShowLoading not happen on the top layer");
        }

        ShowLoading();
    }

    public void ShowLoading()
    {
		// The flag is set before the asynchronous load, so repeat calls are ignored. If
		// HideLoading runs before the prefab arrives, the callback sees false and creates nothing.
		if(m_bInLoading)
        {
			return;
		}
		
        m_bInLoading = true;
        ResourceSystem.Load("GUI/CommonWindows/LoadingUI", delegate(UnityEngine.Object prefab)
        {
            if (!m_bInLoading)
            {
                return;
            }

            ++m_iInLoadingCount;

            m_pobjLoadingUI = UnityEngine.Object.Instantiate(prefab) as GameObject;
            m_pobjLoadingUI.transform.parent = m_pobjUICamera.transform;
            m_pobjLoadingUI.transform.localScale = Vector3.one;
            m_pobjLoadingUI.transform.localPosition = new Vector3(0f, 0f, (float)Layer.Layer_Loading);
            m_pobjLoadingUI.transform.localEulerAngles = Vector3.zero;

            LoadingUI loadingui = m_pobjLoadingUI.GetComponent<LoadingUI>();
            loadingui.NetLoading = true;
        });
    }
    
	//独立于loadconfig的加载模式
    private void ShowLoading2(string path)
    {
        ResourceSystem.Load("GUI/CommonWindows/LoadingUI", delegate(UnityEngine.Object prefab)
        {
            ++m_iInLoadingCount;

            if (!m_bInLoading)
            {
                m_bInLoading = true;

                m_pobjLoadingUI = UnityEngine.Object.Instantiate(prefab) as GameObject;
                m_pobjLoadingUI.transform.parent = m_pobjUICamera.transform;
                m_pobjLoadingUI.transform.localScale = Vector3.one;
                m_pobjLoadingUI.transform.localPosition = new Vector3(0f, 0f, (float)Layer.Layer_Loading);
                m_pobjLoadingUI.transform.localEulerAngles = Vector3.zero;

                // The coroutine runs on the UI camera's MonoBehaviour, so destroying that camera
                // stops it.
                m_pobjUICamera.StartCoroutine(DelayCreateLayer(0.2f, path));

                LoadingUI loadingui = m_pobjLoadingUI.GetComponent<LoadingUI>();
                loadingui.NetLoading = false;
            }
            else
            {
                LoadingUI loadingui = m_pobjLoadingUI.GetComponent<LoadingUI>();
                float timer = loadingui.OnShortLoadOver();
                m_pobjUICamera.StartCoroutine(DelayCreateLayer(timer, path));
                
            }
        });
}
    
    /// <summary>
    /// Calls the direct overload after the wait, which refuses if a scene change has started in the
    /// meantime.
    /// </summary>
    private IEnumerator DelayCreateLayer(float waitTime, string path)
    {
        yield return new WaitForSeconds(waitTime);

        CreateLayer(path, null);
    }

    /// <summary>
    /// Resets the count and flag whatever requests are still pending.
    /// </summary>
    public void HideLoading()
    {
        m_iInLoadingCount = 0;
        m_bInLoading = false;
        UnityEngine.Object.Destroy(m_pobjLoadingUI);
        m_pobjLoadingUI = null;
    }
    
    /// <summary>
    /// After hiding loading, finds the lowest layer at z 0 and backs out to it, removing the layers
    /// above it. For example, with [Main(100000), Shop(0), New(100000)], Backward("Shop") destroys
    /// New and refreshes Shop.
    /// </summary>
    public void ForceHideLoading()
    {
		HideLoading();
        if(null == m_listLayers)
		{
			return;
		}
        GameObject layer = null;
		for(int i=0;i<m_listLayers.Count;i++)
		{
			layer = m_listLayers[i];
            Vector3 pos = new Vector3(0f, 0f, 100000f);
			if(layer.transform.localPosition == Vector3.zero && null != layer)
			{
				Backward(layer.name);
				break;
			}
		}
    }

    /// <summary>
    /// Ignored during a scene change. Each call balances one counted request and returns while
    /// others remain: a count of 2 drops to 1 and returns, and the next call continues.
    /// </summary>
    public void OnLoadOK(GameObject pobjLayer = null)
    {
        if(m_bInChanging)
        {
            return;
        }

        --m_iInLoadingCount;
        
        if (m_iInLoadingCount > 0)
        {
            return;
        }

        // Clamps to zero, so a call made with a count of 0 (which gives -1) does not leave the
        // count negative.
        m_iInLoadingCount = 0;

        // Lower layers are hidden and the top is shown only when pobjLayer lies within the current
        // top.
        if (null != pobjLayer && pobjLayer.transform.IsChildOf(m_listLayers[m_listLayers.Count - 1].transform))
        {
            for (int i = 0; i < m_listLayers.Count - 1; ++i)
            {
                HideLayer(m_listLayers[i]);
            }

            ShowLayer(m_listLayers[m_listLayers.Count - 1]);
        }

        if (m_bInLoading)
        {
            if (null != m_pobjLoadingUI)
            {
                LoadingUI loadingui = m_pobjLoadingUI.GetComponent<LoadingUI>();
                if (loadingui.IsCreation)
                {
                    HideLoading();
                    return;
                }

                UIPanel tempPanel = m_pobjLoadingUI.GetComponent<UIPanel>();
                // The wait shrinks as the panel becomes more opaque. For example, alpha 0.5 gives
                // (1 - 0.5) * 0.2 = 0.1 s, and alpha 1 gives no wait.
                float time = (1.0f - tempPanel.alpha) * 0.2f;

                m_pobjUICamera.StartCoroutine(DelayHideLoading(time));
            }
        }
    }

    /// <summary>
    /// Fades the loading UI from 1 to 0 over 0.5 s, then hides it after that same 0.5 s whether or
    /// not the UI still exists.
    /// </summary>
    private IEnumerator DelayHideLoading(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if (null != m_pobjLoadingUI)
        {
            TweenAlpha tweenAlpha = TweenAlpha.Begin(m_pobjLoadingUI, 0.5f, 0.0f);
            tweenAlpha.from = 1.0f;
            
        }

        yield return new WaitForSeconds(0.5f);

        HideLoading();
    }
	
    /// <summary>
    /// Sends to every component under the main UIRoot, which covers all layers and overlays. Does
    /// nothing without a root or during a scene change.
    /// </summary>
    public void BroadcastMessage(string function, object param)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't BroadcastMessage when changing scene hasn't finished");
            return;
        }

        if (null != m_pobjUIRoot)
        {
            m_pobjUIRoot.BroadcastMessage(function, param, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void BroadcastMessage(string function)
    {
        if (m_bInChanging)
        {
            DebugLog.LogWarning("Don't BroadcastMessage when changing scene hasn't finished");
            return;
        }

        if (null != m_pobjUIRoot)
        {
            m_pobjUIRoot.BroadcastMessage(function, SendMessageOptions.DontRequireReceiver);
        }
    }
    }
