/*
 * Runs the login screen: once the client config has loaded, it fills in the version label and
 * adjusts the logo, fonts and button sprites for the active language and login entry (master,
 * passport or SPP), then wires up the other startup services. Button handlers go through a common
 * gate: network reachability, then the forced-update flag set by UpdateApp. After that they branch
 * to a platform SDK login, a stored-key game-server login, or a device-ID login. Every login path
 * ends in OnLogin or OnMasterLogin. These either hide the loading overlay and show an error, or
 * load the "update" scene. The OnActivate* toggle handlers swap the whole passport configuration
 * and reinitialise the SPP client, clearing saved preferences each time except the first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Renbemex;

/// <summary>
/// A static instance pointer is exposed so other code can reach the live login screen. The PT*
/// callbacks and OnRefresh have empty bodies.
/// </summary>
public class LoginRegisterUI : MonoBehaviour
{

	public GameObject m_objFacebook;
	public GameObject m_objVK;

	public GameObject m_objUIID;
	public GameObject m_objAccount;
	public UISprite m_spriteUIID;
	public UISprite m_spriteAccount;
	public GameObject m_pobjBackground;
	public UILabel m_pobjVersion;
	public GameObject m_pobjPlaytesting;
	public GameObject m_pobjServerSwitch;

	public GameObject m_ButtonCrt;
	public GameObject m_ButtonUpdate;

	GameObject m_pobjBackgroundCamera;
	Camera m_3dCamera;

	public UITexture m_textureBackground;

	/// <summary>
	/// Two entries are expected; Start_ indexes 0 and 1 unconditionally when the language is "en",
	/// so both must be assigned in the scene.
	/// </summary>
	public GameObject[] buttonTag = new GameObject[2];


	public static LoginRegisterUI s_LoginRegisterUI;

	void Awake()
	{
		// Set in Awake, so it is available before any Start runs; a second instance would
		// overwrite it.
		s_LoginRegisterUI = this;
		// Alpha 0 makes the two login buttons' idle tint fully transparent; only their hover and
		// pressed colours show.
		m_objUIID.GetComponent<UIButton>().defaultColor = new Color(1f,1f,1f,0f);
		m_objAccount.GetComponent<UIButton>().defaultColor = new Color(1f,1f,1f,0f);
	}

	/// <summary>
	/// Starts true so that the first ClearPlayerPrefs call after this component is created returns
	/// without deleting anything; it flips to false on that call, and every later call wipes the
	/// preferences.
	/// </summary>
	bool isInitSelectServer = true;

	void Start()
	{
		// Start_ is a coroutine because it has to poll until the config has loaded. SetUpdateUrl
		// runs in the same frame and does not wait for it.
		StartCoroutine(Start_());
		SetUpdateUrl();
	}

	IEnumerator Start_()
	{
		// Yielding null re-checks once per frame; the rest of the setup never runs if configLoaded
		// never becomes true.
		while(!GameClient.Instance.configLoaded)
			yield return null;

		// CompareVersion in UpdateApp reads m_strGameFullVersion, so that value only becomes
		// meaningful after this line has run.
		GameClient.Instance.m_strGameFullVersion = GameClient.Instance.m_strGameVersion;

		string leftText = "ver: " + GameClient.Instance.m_strGameFullVersion;
		
		// For this platform the label shows the version alone; otherwise a second line carries a
		// support address, fixed for "en" and taken from the config for every other language.
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY))
		{
			// intentionally blank
		}
		else if(GameClient.Instance.m_strLanguage == "en")
		{
			leftText += "\nsupport@example.com";
		}
		else
		{
			leftText += "\n" + GameClient.Instance.m_strSupportEmail;
		}

		if(GameClient.Instance.m_strLanguage == "cht")
		{
			m_pobjLogo.gameObject.SetActive(true);
		}
		else if(GameClient.Instance.m_strLanguage == "chs")
		{
			if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Oppo))
			{
				// The texture load is asynchronous and its callback swaps the logo texture later.
				// The logo is activated on the next line without waiting, so it may first show its
				// default texture.
				ResourceSystem.Load("Imgs/Logo/logo_oppo", (Object texture) => {
					m_pobjLogo.mainTexture = texture as Texture;
				});
			}
			m_pobjLogo.gameObject.SetActive(true);
		}
		else if(GameClient.Instance.m_strLanguage == "en")
		{
			// Bounded by 2 to match the two entries in buttonTag.
			for(int i = 0; i < 2; i++)
			{
				StringIDLabel label = buttonTag[i].GetComponent<StringIDLabel>();
				label.FontSize = new Vector2(40f, 40f);
			}
		}

		m_pobjVersion.text = leftText;

		// EmptyIconBadgeNum calls MiniPlugin.IconBadgeNum to reset the app icon's badge.
		EmptyIconBadgeNum();          
		// Only the master entry swaps the sprites without also activating the two login buttons.
		// SPP swaps them only when server info already exists; otherwise OnGetServerList does it
		// later.
		if(GameClient.Instance.isMaster)
		{
			m_spriteUIID.spriteName = "login_bk";
			m_spriteAccount.spriteName = "login_bk";
		}
		else if(GameClient.Instance.isPassport)
		{
			m_objAccount.SetActive(true);
			m_objUIID.SetActive(true);
			m_spriteUIID.spriteName = "login_bk";
			m_spriteAccount.spriteName = "login_bk";
		}
		else if(GameClient.Instance.isSpp)
		{
			m_objAccount.SetActive(true);
			m_objUIID.SetActive(true);
			if(Renbemex.SPP.ServerInfo != null)
			{
				m_spriteUIID.spriteName = "login_bk";
				m_spriteAccount.spriteName = "login_bk";
			}
		}
		
		// GetComponentsInChildren includes this object itself. MakePixelPerfect is applied only to
		// sprites from the "ui_text" atlas, which resizes them to their native pixel size.
		UISprite[] sprites = gameObject.transform.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites)
		{
			if(sprite.atlas.name != "ui_text")
				continue;
			
			sprite.MakePixelPerfect();
		}

		//初始化界面
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY)
		|| GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY))
		{
			// For these two platforms the account login opens automatically, deferred through
			// NextTick instead of being called inline. Only the other platforms play the main
			// sound here.
			GameClient.Instance.NextTick(OnClickAccountLogin);
		}
		else
			AudioSystem.PlayMainSound();

		GameClient.Instance.InitUmeng();
		Singleton<OnlineConfig>.Instance.Refresh ();
		ServerSwitchInit();
	}

	public void SetUpdateUrl()
	{

	}

	/// <summary>
	/// Filled only by UpdateApp for the "App Store" channel. OnClickCrt, OnClickUpdate and the
	/// update message boxes read these, so they stay null until a newer version has been reported
	/// for that channel.
	/// </summary>
	public static string s_updateURL;
	public static string s_crtURL;

	/// <summary>
	/// updateData is keyed by channel name. The lookup needs the current channel's entry and an
	/// "appver" strictly newer than the running version; otherwise m_bForcedUpdate is cleared.
	/// Example: appver "1.10" against running "1.9" compares 10 &gt; 9, so the update path
	/// continues.
	/// </summary>
	public void UpdateApp(JsonData updateData)
	{
		if(false == updateData.Contains(GameClient.Instance.m_strUmengChannel))
		{
			m_bForcedUpdate = false;
			return;
		}

		JsonData channelInfo = updateData[GameClient.Instance.m_strUmengChannel];
		string version = channelInfo["appver"].ToString();
		if(CompareVersion(version, GameClient.Instance.m_strGameFullVersion) <= 0)
		{
			m_bForcedUpdate = false;
			return;
		}

		if(GameClient.Instance.m_strUmengChannel == "App Store")
		{
			// An "update" value of 1 or 2 shows the prompt. Only the value 2 also sets
			// m_bForcedUpdate further down, which then blocks both login buttons.
			if(channelInfo["update"].Equals(1) ||
			   channelInfo["update"].Equals(2))
			{
				s_updateURL = channelInfo["url"].ToString();
				s_crtURL = channelInfo["crt"].ToString();
				
				// On OS version 7.1 and above, the two update buttons are shown and the prompt
				// opens s_crtURL. Below 7.1, no buttons are shown and the prompt opens s_updateURL
				// with different text.
				if(MiniPlugin.getIOSVersion () >= 7.1f)
				{
					m_ButtonCrt.SetActive (true);
					m_ButtonUpdate.SetActive (true);
					//更新提示框
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer2) => {
						Alpha_MsgBox abX = layer2.GetComponent<Alpha_MsgBox>();
						abX.setInfoText(Singleton<LanguageSystem>.Instance.IDTable.GetUIString("updateTxt"));
						abX.setHintsID("dialog_sclose");
						abX.SetCallback((int ret)=>{
							MiniPlugin.UpdateApp(s_crtURL);
						});
					});
				}
				else
				{
					//更新提示框
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer2) => {
						Alpha_MsgBox abX = layer2.GetComponent<Alpha_MsgBox>();
						abX.setInfoText(Singleton<LanguageSystem>.Instance.IDTable.GetUIString("updateTxt2"));
						abX.setHintsID("dialog_sclose");
						abX.SetCallback((int ret)=>{
							MiniPlugin.UpdateApp(s_updateURL);
						});
					});
				}
			}
			
			if(channelInfo["update"].Equals(2))
				m_bForcedUpdate = true;
		}
	}	

	/// <summary>
	/// Returns negative, zero or positive like CompareTo, comparing dot-separated segments left to
	/// right. A missing segment counts as "0", so "1.2" and "1.2.0" are equal. Numeric segments
	/// compare as integers, so "1.10" is greater than "1.9". If either segment of a pair is not an
	/// integer, the pair falls back to string.Compare.
	/// </summary>
	private static int CompareVersion(string a, string b)
	{
		string[] pa = a.Split('.');
		string[] pb = b.Split('.');
		for(int i = 0; i < Mathf.Max(pa.Length, pb.Length); i++)
		{
			string sa = i < pa.Length ? pa[i] : "0";
			string sb = i < pb.Length ? pb[i] : "0";
			int na, nb;
			// Short-circuit evaluation means nb is only parsed when sa parsed. When the string
			// branch is taken, the value of nb is never read.
			int c = (int.TryParse(sa, out na) && int.TryParse(sb, out nb)) ? na.CompareTo(nb) : string.Compare(sa, sb);
			if(c != 0)
				return c;
		}
		return 0;
	}

	void OnClickCrt()
	{
		MiniPlugin.UpdateApp(s_crtURL);
	}

	void OnClickUpdate()
	{
		MiniPlugin.UpdateApp(s_updateURL);
	}

	public static void EmptyIconBadgeNum()
	{
		MiniPlugin.IconBadgeNum();
	}

	void OnLoad(UISystem.LoadOperation op)
	{
		m_pobjPlaytesting.SetActive(false);

		MATPlugins.MATtrackAction(MATPlugins.EventID.Open);
	}

	void OnRefresh(UISystem.LoadOperation op)
	{
	
	}

	// 判断是否可达
	bool isNotReachable()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			//网络未接通提示
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer2) => {
				Alpha_MsgBox abX = layer2.GetComponent<Alpha_MsgBox>();
				string aaa = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("networkSettingsUnavailable");
				abX.setInfoText(aaa);
				abX.setHintsID("dialog_sclose");
			});
			return false;
		}
		return true;
	}

	/// <summary>
	/// Set only by UpdateApp. While true, both login handlers call OnlineConfig.SetUpdateApp and
	/// return before any login is attempted.
	/// </summary>
	public bool m_bForcedUpdate;

	/// <summary>
	/// The order matters: the reachability check and the forced-update check come first. Each
	/// platform quick-login branch then calls its SDK and returns, except the last, which also
	/// falls through into the stored-key check below. Without a stored key, the device-ID login
	/// runs.
	/// </summary>
	void OnClickUDIDLogin()
	{
		if(!isNotReachable())
			return;
		if(m_bForcedUpdate)
		{
			Singleton<OnlineConfig>.Instance.SetUpdateApp();
			return;
		}
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
		{
			UISystem.Instance.ShowLoading(gameObject);
			KYPlugin.loginQuickly();
			return;
		}
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.As))
		{
			UISystem.Instance.ShowLoading(gameObject);
			AsSdk.loginQuickly();
			return;
		}
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Xy))
		{
			UISystem.Instance.ShowLoading(gameObject);
			XySdk.loginQuickly();
			return;
		}
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91))
		{
			SdkConector_91ios.NdLoginEx();
			return;
		}
		if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY))
		{
			TxwySDKIOS.OnBtnLoginClick();
		}

		if(UserPassportData.hasLoginGameKey())
		{
			if(GameClient.Instance.isSpp)
			{
				// A previously saved server wins over the current selection only if its ID is
				// still valid. The resulting selection is then written back as the saved one, so
				// both IDs end up equal.
				if(Renbemex.SPP.SaveServerId != Renbemex.SPP.SelectServerId && Renbemex.SPP.ServerIDIsValid(Renbemex.SPP.SaveServerId))
				{
					Renbemex.SPP.SelectServerId = Renbemex.SPP.SaveServerId;
				}
				Renbemex.SPP.SaveServerId = Renbemex.SPP.SelectServerId;
			}
			UISystem.Instance.ShowLoading(gameObject);
			GameServerLogin.Login(OnLogin);
		}
		else
		{
			if(GameClient.Instance.isSpp)
			{
	   			Renbemex.SPP.SaveServerId = Renbemex.SPP.SelectServerId;
			}				
			UDIDLogin();
		}
	}

	void OnNextTimeClick()
	{
		m_pobjPlaytesting.SetActive(false);
		// ShowPrivacy currently always returns false, so this always proceeds straight to
		// UDIDLogin.
		if (!ShowPrivacy())
			UDIDLogin();
	}

	void OnRegisterClick()
	{
		m_pobjPlaytesting.SetActive(false);
		OnClickAccountLogin();
	}

	/// <summary>
	/// Does nothing unless the entry is SPP. Without server info it hides the loading overlay it
	/// just showed and stops.
	/// </summary>
	void UDIDLogin()
	{
		if(GameClient.Instance.isSpp)
		{
			UISystem.Instance.ShowLoading(gameObject);
			if(Renbemex.SPP.ServerInfo == null)
			{
				UISystem.Instance.OnLoadOK(gameObject);
				return;
			}

			Renbemex.SPP.LoginByUdid((Response ret)=>{
				if(ret.Success)
				{
					if(ret.Data != null)
						GameServerLogin.Login(OnLogin);
					else
					{
						DebugLog.Log("New UDID incoming! Wait for 3 seconds to relogin");
						// A successful call with no data is retried every 3 seconds until data
						// arrives. Invoke looks the method up by its string name, so renaming
						// UDIDLogin would silently stop the retries.
						Invoke ("UDIDLogin", 3);
					}
				}
				else
				{
					UISystem.Instance.OnLoadOK(gameObject);

					if(ret.NetError)
					{
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) => {
							Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
							box.Init("http_io", "dialog_sclose");
						});
					}	
					else
					{
						//其他错误提示
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) => {
							Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
							box.setInfoText(ret.ErrorMessage);
						});
					}
				}
			});
		}
	}

	/// <summary>
	/// Result handler for GameServerLogin. On success, an isSetNick of 0 fetches user info and
	/// continues in OnCheckVersion; any other value hides the loading overlay and calls
	/// AccountLogin_Register.Flashback.
	/// </summary>
	void OnLogin(Response ret)
	{
		if(ret.Success)
		{
			if(int.Parse(ret.Data["isSetNick"].ToString()) == 0)
			{
				HttpClient.Instance.Request("user.php?do=GetUserinfo", null, OnCheckVersion);
			}
			else
			{
				UISystem.Instance.OnLoadOK(gameObject);
				AccountLogin_Register.Flashback(gameObject);
			}
		}
		else
		{
			UISystem.Instance.OnLoadOK(gameObject);
			// A failure whose body has type "2" deletes the stored login key. The next UDID click
			// then takes the device-ID path instead of retrying with that key.
			if(ret.Body != null && ret.Body.Contains("type") && ret.Body["type"].ToString().Equals("2"))
			{
				UserPassportData.deleteLoginGameKey();
				DebugLog.Log("OnLogin Failed -- deleteLoginGameKey");
			}
		}
	}

	void OnClickAccountLogin()
	{
		if(!isNotReachable())
			return;
		if(m_bForcedUpdate)
		{
			Singleton<OnlineConfig>.Instance.SetUpdateApp();
			return;
		}
		// Master entry: the first else-if chain picks one SDK, and most branches share one
		// callback pattern, where 0 shows loading and continues in Master.Login(OnMasterLogin) and
		// any other code hides loading. Only the WP8Player branch returns immediately. The second
		// chain below still runs for the others, so the KY branch can return from there.
		if(GameClient.Instance.isMaster)
		{
			if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC))
			{
				// This SDK has three states. Once initialised, login starts. While initialisation
				// is in progress, an "under init" box is shown. Otherwise initialisation is
				// started, and the user has to press the button again to log in.
				if (UCSDK.Instance.Inited)
				{
					UCGameSdk.login(false, string.Empty);						
				}
				else if (UCSDK.Instance.Uninited)
				{
					//初始化提示框
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer2) => {
						Alpha_MsgBox abX = layer2.GetComponent<Alpha_MsgBox>();
						abX.Init("game_under_init", "dialog_sclose");
					});					
				}
				else
				{
					UCGameSdk.initSDK(UCConfig.debugMode,
                                      UCConfig.logLevel, 
                                      UCConfig.cpid,
		                              UCConfig.gameid,
                                      UCConfig.serverid,
                                      UCConfig.servername,
                                      UCConfig.enablePayHistory,
		                              UCConfig.enableLogout);
	            }
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91))
			{
				// Until init completes, a press only starts init or reports that it is running,
				// then returns without logging in.
				if(!P91SDK.m_bInitCompleted)
				{
					if(P91SDK.m_bInit)
					{
						//初始化提示框
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer2) => {
							Alpha_MsgBox abX = layer2.GetComponent<Alpha_MsgBox>();
							abX.Init("game_under_init", "dialog_sclose");
						});
					}
					else
						P91SDK.Instance.Init();
					return;
				}

				P91SDK.Instance.Login((int ret) =>{
					DebugLog.Log("Should start login now!");
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
						UISystem.Instance.OnLoadOK(gameObject);
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.XiaoMi))
			{
				if(!XiaoMiSDK.m_bInitCompleted)
				{
					if(XiaoMiSDK.m_bInit)
					{
						//初始化提示框
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer2) => {
							Alpha_MsgBox abX = layer2.GetComponent<Alpha_MsgBox>();
							abX.Init("game_under_init", "dialog_sclose");
						});
					}
					else
						XiaoMiSDK.Instance.Init();
					return;
				}
				
				XiaoMiSDK.Instance.Login((int ret) =>{
					DebugLog.Log("Should start login now!");
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
						UISystem.Instance.OnLoadOK(gameObject);
				});
			}
			else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android360))
			{
				if (!P360SDK.m_bInitCompleted)
				{
					if (P360SDK.m_bInit)
					{
						//初始化提示框
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer2) => {
							Alpha_MsgBox abX = layer2.GetComponent<Alpha_MsgBox>();
							abX.Init("game_under_init", "dialog_sclose");
						});
					}
					else
						P360SDK.Instance.Init();
				}
				else if (P360SDK.isFromLogout) // wait logout callback from the sdk
				{					
					P360SDK.Instance.Logout((int ret) =>{
						if (ret == 0)
						{
							UISystem.Instance.ShowLoading(gameObject);
							Master.Login(OnMasterLogin);
						}
						else
							UISystem.Instance.OnLoadOK(gameObject);
					});
				}
				else
				{
					P360SDK.Instance.Login((int ret) =>{
						DebugLog.Log("Should start login now!");
						if (ret == 0)
						{
							UISystem.Instance.ShowLoading(gameObject);
							Master.Login(OnMasterLogin);
						}
						else
							UISystem.Instance.OnLoadOK(gameObject);
					});
				}		
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.LenovoStore))
			{
				LenovoSDK.Instance.Login((int ret) =>{
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
						UISystem.Instance.OnLoadOK(gameObject);
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Oppo))
			{
				OppoSDK.Instance.Login((int ret) =>{
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
						UISystem.Instance.OnLoadOK(gameObject);
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk))
			{
				BaiduDkSDK.Instance.Login((int ret) =>{
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
						UISystem.Instance.OnLoadOK(gameObject);
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.WDJ))
			{
				WDJSDK.Instance.Login((int ret) =>{
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
						UISystem.Instance.OnLoadOK(gameObject);
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.DL))
			{
				DebugLog.Log("downjoy login");
				
				DownjoySDK.Instance.Login((int ret) =>{
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
						UISystem.Instance.OnLoadOK(gameObject);
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY))
			{
				DebugLog.Log("txwy login");
				// Reset before each login, then incremented on each callback, so it counts the
				// callbacks from this login attempt.
				TxwySDK.Instance.m_n32LoingCount = 0;
				TxwySDK.Instance.Login ((int ret) => {
					TxwySDK.Instance.m_n32LoingCount++;
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
						
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
			{
				DebugLog.Log("anzhiSDK 登录");
				AnzhiSDK.Instance.Login ((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}

				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Huawei))
			{
				DebugLog.Log("hwSDK login");
				HuaweiSDK.Instance.Login((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
					
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Meizu))
			{
				DebugLog.Log("mz login");
				MeizuSDK.Instance.Login((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
					
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Vivo))
			{
				DebugLog.Log("VivoSDK login");
				VivoSDK.Instance.Login((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Kudong))
			{
				DebugLog.Log("KudongSDK login");
				KudongSDK.Instance.Login((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
						// After Master.Login has started, any known game server ID is also sent to
						// the SDK; an empty ID is skipped.
						if(UserPassportData.GameServerID != string.Empty)
						{
							KudongSDK.Instance.SendServerId (UserPassportData.GameServerID);
						}
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Baidu))
			{
				DebugLog.Log("BaiduSDK login");
				BaiduSDK.Instance.Login((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.YXGame))
			{
				DebugLog.Log("YXGameSDK login");
				YXGameSDK.Instance.Login((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.LenovoNew))
			{
				DebugLog.Log("LenovoNew login");
				LenovoNewSDK.Instance.Login((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Youku))
			{
				DebugLog.Log("LenovoNew login");
				YoukuSDK.Instance.Login((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
				});
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Wellevo))
			{
				Wellevo.Instance.Login((int ret) => {
					if(ret == 0)
					{
						UISystem.Instance.ShowLoading(gameObject);
						Master.Login(OnMasterLogin);
					}
					else
					{
						UISystem.Instance.OnLoadOK(gameObject);
					}
				});
			}
			else if(Application.platform == RuntimePlatform.WP8Player)
			{
                UISystem.Instance.ShowLoading(gameObject);
                Master.Login(OnMasterLogin);
                return;
			}
			
			if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
			{
				UISystem.Instance.ShowLoading(gameObject);
				KYPlugin.showAccountView();
				return;
			}
			
			if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91))
			{
				SdkConector_91ios.NdLogin();
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP))
			{
				PpPluginSdk.showLogin();
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY))
			{
				DebugLog.Log("OnBtnLoginClickCS");
				TxwySDKIOS.OnBtnLoginClick();
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.As))
			{
				AsSdk.showLogin();
			}
			else if(GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Xy))
			{
				DebugLog.Log("xy login");
				XySdk.showLogin();
			}
		}
		else if(GameClient.Instance.isPassport || GameClient.Instance.isSpp)
		{
			// Passport and SPP entries open the account login layer only once server info exists.
			// Otherwise the press does nothing.
			if(Renbemex.SPP.ServerInfo != null)
			{
				UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin");
			}
			else
			{
				return;
			}
		}
	}
	
	/// <summary>
	/// Public entry that receives a token from outside this class. LogoutBySDK is set before
	/// Master.Login starts, and the token is passed through unchanged.
	/// </summary>
	public void masterLoginCallback(string token)
	{
			DebugLog.Log("masterLoginCallback " + token);
            GameClient.Instance.LogoutBySDK = true;
			Master.Login(OnMasterLogin, token);
	}

	private void PTMInitCallback(string info)
	{
	}

	private void PTMReadFileCallback(string info)
	{
	}

	private void PTMLoginCallback(string info)
	{
	}

	private void PTMLoginOutCallback(string info)
	{
	}

	private void PTMPayCallback(string info)
	{
	}
	
	void OnClickFacebookLogin()
	{
		// A non-zero code from the OAuth step shows a server-error box. Only 0 shows loading and
		// proceeds to LoginGameByFacebook.
		Singleton<RenbemexSDK>.Instance.GetOAuth_Facebook((int retgetoauth)=>
		{
		    if(retgetoauth != 0)
				RenbemexSDK.ShowAlphaMsgBox("passport_svrerror");
			else
			{
				UISystem.Instance.ShowLoading(gameObject);
				LoginGameByFacebook();
			}
		});
	}
	
	/// <summary>
	/// Master login result. A response without "current" is treated as a network error. A "new"
	/// account goes to the server list. Otherwise the game server login runs, followed by either
	/// Flashback or a user-info fetch that loads the "update" scene.
	/// </summary>
	public void OnMasterLogin(Response ret)
	{
		if(ret.Success)
		{
			DebugLog.Log(ret.Data.ToJson());
			if(ret.Data.Contains("current") == false)
			{
				UISystem.Instance.OnLoadOK(gameObject);
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) => {
					Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
					box.Init("http_io", "dialog_sclose");
				});
				UISystem.Instance.OnLoadOK(gameObject);
				return;
			}

			if((bool)(ret.Data["new"]))
			{
				UISystem.Instance.OnLoadOK(gameObject);
				// The server list layer is created first, and its setup waits for the user to
				// dismiss the wifi tip box. Only then are MasterInit and the preselection of the
				// current server's GS_ID run.
				UISystem.Instance.CreateLayer("LoginRegister/AccountLogin/AccountLogin_ServerList", (GameObject layer) => { 
					
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer2) => {
						Alpha_MsgBox box = layer2.GetComponent<Alpha_MsgBox>();
						box.Init("tips_wifi", "dialog_sclose");
						box.SetCallback((int id) =>{
							AccountLogin_ServerList serverlist = layer.GetComponent<AccountLogin_ServerList>();
							serverlist.MasterInit();
							serverlist.SetSelect(Master.currentServer["GS_ID"].ToString());
						});
					});
					} );
			}
			else
			{	
				GameServerLogin.Login((Response retMpLogin)=>{
					if(!retMpLogin.Success)
					{
						UISystem.Instance.OnLoadOK(gameObject);
						UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) => {
							Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
							box.Init("http_io", "dialog_sclose");
						});
					}
					else
					{
						// isSetNick is read from the master login response ret, not from the
						// game-server response. If it is missing or not 1, the user-info fetch
						// runs.
						if (ret.Data.Contains("isSetNick"))
						{
							if(int.Parse(ret.Data["isSetNick"].ToString()) == 1)
							{
								UISystem.Instance.OnLoadOK(gameObject);
								AccountLogin_Register.Flashback(gameObject);
								return;
							}
						}
						
						HttpClient.Instance.Request("user.php?do=GetUserinfo&OpenCardChip=1", null, (Response retInfo)=>{
							if(retInfo.Success)
							{
								GameClient.Instance.LoadScene("update");
							}
						});
					}
				});
			}
		}
		else
		{
			UISystem.Instance.OnLoadOK(gameObject);
			
			if(ret.NetError)
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) => {
					Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
					box.Init("http_io", "dialog_sclose");
				});
			}	
			else
			{
				//其他错误提示
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) => {
					Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
					box.Init(string.Empty, "dialog_sclose");
					box.setInfoText (ret.ErrorMessage);
				});

			}
		}
	}

	/// <summary>
	/// After the SDK call succeeds, this polls every 3 seconds, again through Invoke by name, until
	/// a login game key is stored. Only then does it continue through GameServerLogin into OnLogin.
	/// </summary>
	void LoginGameByFacebook()
	{
		Singleton<RenbemexSDK>.Instance.LoginGameByFacebook((int ret)=>{
			if(ret == 0)
			{
				if(UserPassportData.hasLoginGameKey())
				{	
					UISystem.Instance.ShowLoading(gameObject);
					GameServerLogin.Login(OnLogin);
				}
				else
				{
					Invoke("LoginGameByFacebook", 3f);
				}
			}	
			else
				UISystem.Instance.OnLoadOK(gameObject);
		});
	}

	/// <summary>
	/// Uses the same 3-second polling by method name as LoginGameByFacebook.
	/// </summary>
	void OnClickVKLogin()
	{
		Singleton<RenbemexSDK>.Instance.LoginGameByVK((int ret)=>{
			if(ret == 0)
			{
				if(UserPassportData.hasLoginGameKey())
				{	
					GameServerLogin.Login(OnLogin);
				}
				else
				{
					Invoke("OnClickVKLogin", 3f);
				}				
			}
			else
				UISystem.Instance.OnLoadOK(gameObject);
		});
	}
	
	/// <summary>
	/// Shared continuation after a user-info request. Success loads the "update" scene, and failure
	/// only hides the loading overlay.
	/// </summary>
	void OnCheckVersion(Response ret)
	{
		if(ret.Success)
		{
			GameClient.Instance.LoadScene("update");	
		}
		else
			UISystem.Instance.OnLoadOK(gameObject);
	}

	
	/// <summary>
	/// Returns true when the agreement box was shown, meaning the caller must not log in itself,
	/// because agreeing triggers UDIDLogin and declining quits. It returns false once the
	/// "loginedGame" key exists.
	/// </summary>
	bool ShowMetroPrivacy()
	{
		if(!PlayerPrefs.HasKey("loginedGame"))
		{
			//first login, 读取safety
			string privacyResPath = "Language/service_chs";
			ResourceSystem.Load(privacyResPath, (Object asset) => { 
				TextAsset textAsset = asset as TextAsset;
				string htmlStr = textAsset.text;
				// The text is copied into htmlStr before the asset is unloaded, so the later box
				// still has its content.
				Resources.UnloadAsset(textAsset);
				UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_HtmlMsgBox", (GameObject layer2) => {
					Agree_Cancel_HtmlMsgBox abX = layer2.GetComponent<Agree_Cancel_HtmlMsgBox>();
					abX.Init(htmlStr);
					abX.SetCallback((int ret)=>{
						if(ret == 1)
						{
							UDIDLogin();
						}
						else
						{
							//退出游戏
							Application.Quit();
						}
					});
				});
			});
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same contract as ShowMetroPrivacy. Here, agreeing also stores "loginedGame", so later calls
	/// return false and skip the box.
	/// </summary>
	bool ShowWP8Privacy()
	{
		if(!PlayerPrefs.HasKey("loginedGame"))
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", (GameObject layer) => {
				Agree_Cancel_MsgBox box = layer.GetComponent<Agree_Cancel_MsgBox>();
				box.Init("policy_age");
				box.SetCallback((int ret)=>{
					if(ret == 1)
					{
						PlayerPrefs.SetString("loginedGame", "true");
						UDIDLogin();
					}
					else
					{
						//退出游戏
						Application.Quit();
					}
				});
			});
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Neither privacy box is consulted here; ret stays false.
	/// </summary>
	bool ShowPrivacy()
	{
		bool ret = false;

		return ret;
	}

	/// <summary>
	/// The server switch is hidden first and then shown only on the WP8Player runtime, so it starts
	/// hidden on every other platform.
	/// </summary>
	void ServerSwitchInit()
	{
		m_pobjServerSwitch.SetActive (false);
		if (Application.platform != RuntimePlatform.WP8Player)
			return;
		m_pobjServerSwitch.SetActive (true);
	}

	void OnActivateWP (bool bChecked)
	{
		// Only the checked state applies a preset; unchecking returns without changes. Each
		// OnActivate* handler below follows the same sequence: clear preferences, set the SPP
		// entry and passport fields, then reinitialise SPP.
		if (bChecked == false)
						return;
		DebugLog.Log ("OnActivateWP");
		
		ClearPlayerPrefs ();
		
		// 0: spp 1:master
		GameClient.Instance.m_eLoginEngry = GameClient.LoginEntry.Spp;
		GameClient.Instance.m_strPassPortLoginURL = "http://wspp.passport.example/";
		GameClient.Instance.m_strGameName = "HXHY_WP8_CHS";
		GameClient.Instance.m_strOrigin = "WP8";
		GameClient.Instance.m_strClientType = "wp8";
		GameClient.Instance.m_strLanguage = "chs";
		GameClient.Instance.m_strLocale = "ZH_CN_HY";
		
		// Renbemex.SPP.Init receives the fields just assigned, so they have to be set before this
		// call.
		Renbemex.SPP.Init(GameClient.Instance.m_strPassPortLoginURL,
		               GameClient.Instance.UDID,
		               GameClient.Instance.m_strClientType,
		               GameClient.Instance.m_strGameName,
		               GameClient.Instance.m_strLocale,
		               GameClient.Instance.m_strOrigin
		               );
	}

	void OnActivateEN (bool bChecked)
	{
		if (bChecked == false)
						return;
		DebugLog.Log ("OnActivateEN");
		
		ClearPlayerPrefs ();
		
		// 0: spp 1:master
		GameClient.Instance.m_eLoginEngry = GameClient.LoginEntry.Spp;
		GameClient.Instance.m_strPassPortLoginURL = "http://spp.en-passport.example/";
		GameClient.Instance.m_strGameName = "HXHY_DROID_EN";
		GameClient.Instance.m_strOrigin = "HXHY_DROID_EN";
		GameClient.Instance.m_strClientType = "HXHY_DROID_EN";
		GameClient.Instance.m_strLanguage = "en";
		GameClient.Instance.m_strLocale = "EN_HY";
		
		Renbemex.SPP.Init(GameClient.Instance.m_strPassPortLoginURL,
		               GameClient.Instance.UDID,
		               GameClient.Instance.m_strClientType,
		               GameClient.Instance.m_strGameName,
		               GameClient.Instance.m_strLocale,
		               GameClient.Instance.m_strOrigin
		               );
	}

	void OnActivateENTEST (bool bChecked)
	{
		if (bChecked == false)
						return;
		DebugLog.Log ("OnActivateENTEST");
		
		ClearPlayerPrefs ();
		
		// 0: spp 1:master
		GameClient.Instance.m_eLoginEngry = GameClient.LoginEntry.Spp;
		GameClient.Instance.m_strPassPortLoginURL = "http://test.spp.en-passport.example/";
		GameClient.Instance.m_strGameName = "HXHY_EN_TEST";
		GameClient.Instance.m_strOrigin = "HXHY_EN_TEST";
		GameClient.Instance.m_strClientType = "HXHY_EN_TEST";
		GameClient.Instance.m_strLanguage = "en";
		GameClient.Instance.m_strLocale = "EN_HY";
		
		Renbemex.SPP.Init(GameClient.Instance.m_strPassPortLoginURL,
		               GameClient.Instance.UDID,
		               GameClient.Instance.m_strClientType,
		               GameClient.Instance.m_strGameName,
		               GameClient.Instance.m_strLocale,
		               GameClient.Instance.m_strOrigin
		               );
	}

	void OnActivatePC (bool bChecked)
	{
		if (bChecked == false)
						return;
		DebugLog.Log ("OnActivatePC");
		
		ClearPlayerPrefs ();
		
		// 0: spp 1:master
		GameClient.Instance.m_eLoginEngry = GameClient.LoginEntry.Spp;
		GameClient.Instance.m_strPassPortLoginURL = "http://localhost:8077/";
		GameClient.Instance.m_strGameName = "HXHY_WP8_CHS";
		GameClient.Instance.m_strOrigin = "WP8";
		GameClient.Instance.m_strClientType = "wp8";
		GameClient.Instance.m_strLanguage = "chs";
		GameClient.Instance.m_strLocale = "ZH_CN_HY";
		
		Renbemex.SPP.Init(GameClient.Instance.m_strPassPortLoginURL,
		               GameClient.Instance.UDID,
		               GameClient.Instance.m_strClientType,
		               GameClient.Instance.m_strGameName,
		               GameClient.Instance.m_strLocale,
		               GameClient.Instance.m_strOrigin
		               );
	}
	void OnActivateAndroidiOS (bool bChecked)
	{
		if (bChecked == false)
						return;
		DebugLog.Log ("OnActivateAndroidiOS");
		
		ClearPlayerPrefs ();
		
		// 0: spp 1:master
		GameClient.Instance.m_eLoginEngry = GameClient.LoginEntry.Spp;
		GameClient.Instance.m_strPassPortLoginURL = "http://spp.passport.example/";
		GameClient.Instance.m_strGameName = "HXHY_DROID_CHS";
		GameClient.Instance.m_strOrigin = "ANDROID";
		GameClient.Instance.m_strClientType = "android";
		GameClient.Instance.m_strLanguage = "chs";
		GameClient.Instance.m_strLocale = "ZH_CN_HY";
		
		Renbemex.SPP.Init(GameClient.Instance.m_strPassPortLoginURL,
		               GameClient.Instance.UDID,
		               GameClient.Instance.m_strClientType,
		               GameClient.Instance.m_strGameName,
		               GameClient.Instance.m_strLocale,
		               GameClient.Instance.m_strOrigin
		               );
	}
	void OnActivateTest (bool bChecked)
	{
		if (bChecked == false)
						return;
		DebugLog.Log ("OnActivateTest");
		
		ClearPlayerPrefs ();
		
		// 0: spp 1:master
		GameClient.Instance.m_eLoginEngry = GameClient.LoginEntry.Spp;
		GameClient.Instance.m_strPassPortLoginURL = "http://203.0.113.76/";
		GameClient.Instance.m_strGameName = "CARD-HYRZ-TEST";
		GameClient.Instance.m_strOrigin = "WP8";
		GameClient.Instance.m_strClientType = "wp8";
		GameClient.Instance.m_strLanguage = "chs";
		GameClient.Instance.m_strLocale = "ZH_CN_HY";
		
		Renbemex.SPP.Init(GameClient.Instance.m_strPassPortLoginURL,
		               GameClient.Instance.UDID,
		               GameClient.Instance.m_strClientType,
		               GameClient.Instance.m_strGameName,
		               GameClient.Instance.m_strLocale,
		               GameClient.Instance.m_strOrigin
		               );
	}

	void OnActivateTestSelfSvr (bool bChecked)
	{
		if (bChecked == false)
						return;
		DebugLog.Log ("OnActivateTestSelfSvr");
		
		ClearPlayerPrefs ();
		
		// 0: spp 1:master
		GameClient.Instance.m_eLoginEngry = GameClient.LoginEntry.Spp;
		GameClient.Instance.m_strPassPortLoginURL = "http://192.168.1.222/master/";

		GameClient.Instance.m_strGameName = "CARD-HYRZ-TEST";
		GameClient.Instance.m_strOrigin = "WP8";
		GameClient.Instance.m_strClientType = "wp8";
		GameClient.Instance.m_strLanguage = "chs";
		GameClient.Instance.m_strLocale = "ZH_CN_HY";
		
		Renbemex.SPP.Init(GameClient.Instance.m_strPassPortLoginURL,
		               GameClient.Instance.UDID,
		               GameClient.Instance.m_strClientType,
		               GameClient.Instance.m_strGameName,
		               GameClient.Instance.m_strLocale,
		               GameClient.Instance.m_strOrigin
		               );
	}

	void ClearPlayerPrefs()
	{
		// The first call only consumes the flag. From the second call on, DeleteAll removes every
		// saved preference, including stored server and account data.
		if (isInitSelectServer)
		{
			isInitSelectServer = false;
			return;
		}
		PlayerPrefs.DeleteAll();
		List<string> lUnRemove = new List<string> { "AccountLoginName","loginedGame","PassPort","Master_User","Master_Server","SPP_User","PlayTestSeleted","loginedGame"};
		foreach(string ret in lUnRemove)
		{
			PlayerPrefs.DeleteKey(ret);	
		}
	}

	public UITexture m_pobjLogo;

	/// <summary>
	/// Applies the same sprite swap that Start_ skips when SPP has no server info yet.
	/// </summary>
	void OnGetServerList()
	{
		m_spriteUIID.spriteName = "login_bk";
		m_spriteAccount.spriteName = "login_bk";
	}

}
