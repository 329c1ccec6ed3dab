/*
 * Runs a timed roulette betting screen as a state machine driven by Update: Open accepts bets
 * until m_fLockTime, Lock sends any unconfirmed bets and starts the roller, WaitResult waits for
 * the getPrize reply, and Result waits ResultTime before BeginRound opens the next round. Round
 * ids, times and token balances come from HTTP replies to roulette.php, while bets live in
 * m_dictBetTable keyed by bet id. OnLoad must run Init before Open, because Open's reply already
 * calls into Panel and Roller. After the reply, Roller.StopRoll is given the prize index; once
 * OnRollStop is called, the stored reply is shown in a result box.
 */
#pragma warning disable 0219
#pragma warning disable 0414
#pragma warning disable 0168

using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class RouletteInterface : MonoBehaviour {
	
	/// <summary>
	/// Stat_OffLine is the default value, so until Open's reply arrives Update only refreshes the
	/// token label.
	/// </summary>
	private enum Status
	{
		Stat_OffLine,
		Stat_Open,
		Stat_Lock,
		Stat_WaitResult,
		Stat_Result,
		Stat_Close,
	}

	/// <summary>
	/// Overwritten by the server's "interval" in Open; it is also the upper bound of the random
	/// delay before the result request in Lock.
	/// </summary>
	public float IdleTime = 15f;
	/// <summary>
	/// Seconds between OnRollStop and the next BeginRound.
	/// </summary>
	public float ResultTime = 6f;
	private Status m_eCurrState;

	// UI
	public StringIDLabel m_pobjTimeCounter;
	public StringIDLabel m_pobjHint;
	public UILabel m_pobjTokens;

	public int Width = 8;
	public int Height = 7;
	/// <summary>
	/// Filled in Init from Width and Height; with 8 and 7 this gives 3, 10, 16 and 23.
	/// </summary>
	[HideInInspector]public int[] Corner = new int[4];

	// tokens ready to bet
	private int[] m_szTokens = new int[4]{10,50,100,500};
	
	//token bet
	public Dictionary<int,int> m_dictBetTable = new Dictionary<int,int>();

	/// <summary>
	/// True once bets were sent or the server reported existing antes; it makes CanBet false for
	/// the rest of the round.
	/// </summary>
	private bool m_bConfirmed = false;

	/// <summary>
	/// Cleared while a setAnte request is in flight, so Update stops rewriting the token label
	/// until the reply arrives.
	/// </summary>
	private bool flag = true;

	// round status
	private int m_nBetLimit;
	private int m_nRoundID;
	/// <summary>
	/// Time.time at which the Result state hands over to BeginRound.
	/// </summary>
	private float m_fBeginTime;
	/// <summary>
	/// Time.time at which betting closes and Lock is called.
	/// </summary>
	private float m_fLockTime;
	/// <summary>
	/// Time.time at which the getPrize request is sent while locked.
	/// </summary>
	private float m_fRequestTime;
	/// <summary>
	/// Data from the last getPrize reply, which OnRollStop reads later.
	/// </summary>
	private JsonData m_pobjResult;

	// message box
	private MessageBox m_pobjResultBox;
	/// <summary>
	/// Set only while the confirm dialog is open, so Apply can close it when Lock fires first.
	/// </summary>
	private MessageBox m_pobjConfirmBox;

	public bool CanBet { get { return m_eCurrState == Status.Stat_Open && !m_bConfirmed; } }
	public bool HasBet { get { return m_dictBetTable.Count > 0; } }
	/// <summary>
	/// Repeat is offered only on an empty table, because it copies the last round's bets over the
	/// current ones.
	/// </summary>
	public bool CanRepeat { get { return CanBet && m_dictLastBets != null && m_dictLastBets.Count > 0 && m_dictBetTable.Count == 0; } }
	public bool CanConfirm { get { return CanBet && m_dictBetTable.Count > 0; } }

	// repeat
	Dictionary<int,int> m_dictLastBets; 

	protected BetPanel m_pobjBetPanel;
	protected RouletteRoller m_pobjRoller;

	/// <summary>
	/// Maps the panel's selected index 0 to 3 onto 10, 50, 100 or 500 tokens.
	/// </summary>
	public int CurrToken { get { return m_szTokens[m_pobjBetPanel.CurrentToken]; } }

	public BetPanel Panel { get { return m_pobjBetPanel; } }
	public RouletteRoller Roller { get { return m_pobjRoller; } }

	private GameObject m_pobjHelp;

	/// <summary>
	/// Corner is computed before Roller.Init and Panel.Init, since both receive this object and may
	/// read it.
	/// </summary>
	protected void Init()
	{
		Corner[0] = Height/2;
		Corner[1] = Corner[0] + Width - 1;
		Corner[2] = Corner[1] + Height - 1;
		Corner[3] = Corner[2] + Width - 1;

		m_pobjBetPanel = GetComponentInChildren<BetPanel>();
		m_pobjRoller = GetComponentInChildren<RouletteRoller>();

		Roller.Init(this);
		Panel.Init(this);

		if( m_pobjHint != null )
			m_pobjHint.gameObject.SetActive(false);
	}

	void OnLoad(UISystem.LoadOperation op)
	{
		Init();

		// Loading stays flagged until OnLoadOK is called from Open's reply.
		op.bInLoading = true;

		if( !GameClient.Instance.IsLocalTest ) 
			Open();
	}

	void OnHide()
	{
		ChatUI.Shutdown();
	}
	
	void OnDestroy()
	{
		ChatUI.Shutdown();
	}

	void OnTestLogin()
	{
		WWWForm args = new WWWForm();
		
		args.AddField("server", UserPassportData.GameServerIP);
		args.AddField("UserName", UserPassportData.UserName);
		args.AddField("Password", UserPassportData.Uid);
		
		args.AddField("Udid", GameClient.Instance.UDID);
		args.AddField("Devicetoken", string.Empty);
		args.AddField("time", UserPassportData.Timestamp);
		args.AddField("key", UserPassportData.Key);
		args.AddField("Origin", GameClient.Instance.m_strOrigin);
		
		// User info is requested before the success check, so it is fetched even when the login
		// fails.
		HttpClient.Instance.Request2("login.php?do=verifyAccount", args, delegate(Response2 ret) {
			
			UserData.Instance.RequestUserInfo();
			
			// failure
			if( !ret.Success )
			{
				return;
			}
			
			Singleton<PlayGroundData>.Instance.m_n32Exchange = int.Parse(ret.Data["hall"]["exchange"].ToString());
			Singleton<PlayGroundData>.Instance.m_n32Tokens = int.Parse(ret.Data["hall"]["tokens"].ToString());
			Singleton<PlayGroundData>.Instance.m_strSuid = ret.Data["hall"]["suid"].ToString();

			DebugLog.Log("RouletteInterface Test Login Playground Server OK!");

			Open();
		});
	}

	/// <summary>
	/// Returns 0 when betting is closed, so after a confirmed bet the label shows the server
	/// balance, which already has the stakes deducted.
	/// </summary>
	private int TotalBetTokens
	{
		get 
		{
			if( !CanBet )
				return 0;

			int total = 0;

			foreach( KeyValuePair<int,int> pair in m_dictBetTable )
			{
				total += pair.Value;
			}

			return total;
		}
	}

	void OnGetUserInfo()
	{
		UISystem.Instance.OnLoadOK(gameObject);
	}

	void Open()
	{
		m_dictBetTable.Clear();

		m_pobjTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();

		WWWForm args = new WWWForm();
		
		args.AddField("suid", Singleton<PlayGroundData>.Instance.m_strSuid);
		
		// The loading screen is released whatever the result; on failure the screen is left.
		HttpClient.Instance.Request2("roulette.php?do=openRoulette", args, delegate(Response2 ret) {
			
			UISystem.Instance.OnLoadOK(gameObject);
			
			// failure
			if( !ret.Success )
			{
				UISystem.Instance.Backward(gameObject);
				return;
			}

			DebugLog.Log("Roulette Open, " + ret.Data.ToJson());

			// close
			if( ret.Data["stats"]!=null && !ret.Data["stats"].Equals(1) )
			{
				UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {

					Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();

					box.Init("arcade_10007", "dialog_sclose");

					box.SetCallback( delegate(int btn) {

						UISystem.Instance.Backward(gameObject);
					
					});
				});

				return;
			}

			// open
			IdleTime = int.Parse(ret.Data["interval"].ToString());
			m_nBetLimit =  int.Parse(ret.Data["limit"].ToString());
			m_nRoundID = (int)ret.Data["id"];
			// "lefttime" is the number of seconds until betting closes.
			m_fLockTime = Time.time + (int)ret.Data["lefttime"];

			int waittime = int.Parse(ret.Data["waittime"].ToString());
			if( waittime > 0 )
			{
				m_fLockTime = Time.time;
				Lock();
				m_fRequestTime = Time.time + waittime;
			}
			else
			{
				BeginRound();
			}
			
			// An "antes" value of -1 means no bets yet; otherwise bets with a positive token are
			// restored and the round counts as confirmed.
			if( !ret.Data["antes"].Equals(-1) )
			{
				for( int i = 0; i < ret.Data["antes"].Count; i++)
				{
					int token = (int)ret.Data["antes"][i]["token"];

					if( token <= 0 )
						continue;

					m_dictBetTable[(int)ret.Data["antes"][i]["id"]] = token;
				}

				BroadcastMessage("OnRefreshTokens", SendMessageOptions.DontRequireReceiver);

				m_bConfirmed = true;
			}
		});
	}

	protected void SetBetTable(int id , int bet)
	{
		m_dictBetTable[id] = bet;
	}

	void Update()
	{
		if( flag )
		m_pobjTokens.text = (Singleton<PlayGroundData>.Instance.m_n32Tokens - TotalBetTokens).ToString();

		if( m_eCurrState == Status.Stat_Open )
		{
			// For example 125.7 seconds left shows 00:02:05.
			float timediff = m_fLockTime - Time.time;

			m_pobjTimeCounter.text =
			Singleton<LanguageSystem>.Instance.IDTable.GetUIString("arcade_g1_countdown") +
			((int)(timediff / 3600)).ToString("00") + ":"
			+ ((int)(timediff / 60 % 60)).ToString("00") + ":"
			+ ((int)(timediff % 60)).ToString("00");

			if(timediff <= 0)
			{
				Lock();
			}
		}
		else if( m_eCurrState == Status.Stat_Lock )
		{
			m_pobjTimeCounter.text = "00:00:00";

			// The state changes to WaitResult at once, so the request is sent only once; a failed
			// reply goes back to Lock and retries 3 seconds later.
			if( Time.time >= m_fRequestTime )
			{
				DebugLog.Log("Round " + m_nRoundID + " getting result");

				WWWForm args = new WWWForm();
			
				args.AddField("id", m_nRoundID);
			
				args.AddField("suid", Singleton<PlayGroundData>.Instance.m_strSuid);
			
				HttpClient.Instance.Request2("roulette.php?do=getPrize", args, delegate(Response2 ret) {
					
					UISystem.Instance.OnLoadOK(gameObject);
					
					// failure
					if( !ret.Success )
					{
						m_eCurrState = Status.Stat_Lock;
						m_fRequestTime+=3f;
						return;
					}

					DebugLog.Log("Round " + m_nRoundID + " Roll to " + ret.Data["prize"]["id"]);

					// next round
					m_nRoundID = (int)ret.Data["nextId"];

					m_fLockTime = Time.time + (int)ret.Data["nextTime"];

					Singleton<PlayGroundData>.Instance.m_n32Tokens = int.Parse(ret.Data["leftToken"].ToString());
					
					m_pobjResult = ret.Data;

					// let the roller stop
					Roller.StopRoll(int.Parse(ret.Data["prize"]["id"].ToString())-101);
				});

				m_eCurrState = Status.Stat_WaitResult;
			}
		}
		else if( m_eCurrState == Status.Stat_Result )
		{
			if( Time.time >= m_fBeginTime )
			{
				BeginRound();
			}
		}
	}
	
	public void Clear(bool newRound)
	{
		Panel.Clear(newRound);
		
		Roller.Clear(newRound);

		if( m_pobjResultBox != null )
		{
			// Clicking the open result box closes it before the next round starts.
			m_pobjResultBox.SendMessage("OnClick");
			m_pobjResultBox = null;
		}

		if( m_pobjHint != null )
			m_pobjHint.gameObject.SetActive(false);
	}

	public void BeginRound()
	{
		Clear(true);

		// should never run here
		if( m_nRoundID < 0 )
		{
			m_eCurrState = Status.Stat_Close;

			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {

				Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
				
				box.Init("arcade_10007", "dialog_sclose");
				
				box.SetCallback( delegate(int btn) {
					
					UISystem.Instance.Backward(gameObject);
					
				});
			});

			return;
		}

		// A new dictionary is created instead of clearing the old one, so m_dictLastBets keeps the
		// old bets for Repeat.
		m_dictLastBets = m_dictBetTable;

		m_dictBetTable = new Dictionary<int,int>();

		m_bConfirmed = false;

		m_eCurrState = Status.Stat_Open;

		DebugLog.Log("Round " + m_nRoundID + " Open");

		Panel.UpdateStatus();
	}

	/// <summary>
	/// Returns the new stake on betID. With a limit of 500, a stake of 450 and a token of 100, only
	/// 50 is added, giving 500. When the free balance is below the token, the stake stays as it is.
	/// </summary>
	public int Bet(int betID)
	{
		if( !CanBet )
			return 0;

		int tokenLeft = Singleton<PlayGroundData>.Instance.m_n32Tokens - TotalBetTokens;

		int cache = 0;

		m_dictBetTable.TryGetValue(betID,out cache);

		if( tokenLeft < CurrToken )
		{
			return cache;
		}

		int toBet = CurrToken;

		if( cache + CurrToken > m_nBetLimit )
		{
			toBet = m_nBetLimit - cache;
		}

		tokenLeft -= toBet;
		cache += toBet;

		m_dictBetTable[betID] = cache;

		Panel.UpdateStatus();

		m_pobjTokens.text = tokenLeft.ToString();
		
		return cache;
	}

	/// <summary>
	/// Copies the last round's stakes onto their bet ids, then tells child objects to redraw their
	/// token counts.
	/// </summary>
	public void Repeat()
	{
		if( !CanRepeat )
			return;

		foreach( KeyValuePair<int,int> pair in m_dictLastBets )
		{
			m_dictBetTable[pair.Key] = pair.Value;
		}

		BroadcastMessage("OnRefreshTokens", SendMessageOptions.DontRequireReceiver);

		Panel.UpdateStatus();
	}

	public void Reset()
	{
		if( !CanBet )
			return;

		// Drops all unconfirmed bets for the round.
		m_dictBetTable = new Dictionary<int,int>();

		BroadcastMessage("OnRefreshTokens", SendMessageOptions.DontRequireReceiver);

		Panel.UpdateStatus();
	}

	/// <summary>
	/// Asks the player first; button 0 cancels, any other button calls Apply.
	/// </summary>
	public void Confirm() 
	{ 
		if( !CanConfirm )
			return;

		UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer) {

			Agree_Cancel_MsgBox box = layer.GetComponent<Agree_Cancel_MsgBox>();

			m_pobjConfirmBox = box;
			
			box.Init("arcade_g1_confirm");
			
			box.SetCallback( delegate(int btn) {

				m_pobjConfirmBox = null;

				if( btn == 0 )
					return;
	
				Apply();
			});
		});
	}

	/// <summary>
	/// Also called from Lock, so it first closes any open confirm dialog and then does nothing when
	/// there is nothing to send. Bets are sent as a JSON array such as [{"id":5,"token":100}].
	/// </summary>
	void Apply()
	{
		if( m_pobjConfirmBox != null )
		{
			m_pobjConfirmBox.Cancel(true);
		}

		if( !CanConfirm )
			return;

		m_bConfirmed = true;

		WWWForm args = new WWWForm();
		
		args.AddField("suid", Singleton<PlayGroundData>.Instance.m_strSuid);
		
		args.AddField("id", m_nRoundID);

		JsonData arr = JsonMapper.ToObject("[]");
		
		foreach( KeyValuePair<int,int> pair in m_dictBetTable )
		{
			JsonData obj = JsonMapper.ToObject("{}");

			obj["id"] = pair.Key;
			obj["token"] = pair.Value;

			arr.Add(obj);
		}

		args.AddField("antes", arr.ToJson());

		flag = false;
		
		HttpClient.Instance.Request2("roulette.php?do=setAnte", args, delegate(Response2 ret) {

			flag = true;

			// failure
			if( !ret.Success )
			{
				// On failure the bets are dropped and the round is opened again for betting, with
				// the label set back to the full balance.
				Clear(false);
				m_dictBetTable = new Dictionary<int,int>();
				m_bConfirmed = false;
				BroadcastMessage("OnRefreshTokens", SendMessageOptions.DontRequireReceiver);
				Panel.UpdateStatus();
				m_pobjTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();

				return;
			}
			
			Singleton<PlayGroundData>.Instance.m_n32Tokens = int.Parse(ret.Data["leftToken"].ToString());

			m_pobjHint.gameObject.SetActive(true);

			return;
		});

		// Runs right after the request is sent, so the panel shows the confirmed state before the
		// reply arrives.
		Panel.UpdateStatus();
	}
	
	public void Lock()
	{
		// Apply must run while the state is still Open, since CanConfirm needs Stat_Open; after
		// the switch the bets could no longer be sent.
		Apply();
		
		m_eCurrState = Status.Stat_Lock;
		
		Panel.Lock();
		
		// With IdleTime 15 the request comes 10 to 16 seconds after locking.
		m_fRequestTime = Time.time + Random.Range(10f,IdleTime+1f);

		Roller.StartRoll();

		DebugLog.Log("Round " + m_nRoundID + " Lock");
	}

	/// <summary>
	/// Moves to Result and builds the result box from m_pobjResult. The prize's "token" sets the
	/// step count and the win or lose title, and a positive "bigPrize" adds a second title. The
	/// first title is changed again when the player bet on the prize id.
	/// </summary>
	public void OnRollStop()
	{
		m_eCurrState = Status.Stat_Result;
		m_fBeginTime = Time.time + ResultTime;

		m_pobjTokens.text = Singleton<PlayGroundData>.Instance.m_n32Tokens.ToString();

		UISystem.Instance.CreateMessageBox("PlayGround/Roulette/RoulettePrize", delegate(GameObject layer) {
			
			Slider_MsgBox box = layer.GetComponent<Slider_MsgBox>();
			
			m_pobjResultBox = box;

			box.Init();

			int step = 0;

			if( m_pobjResult["prize"].Contains("token") )
				step = int.Parse(m_pobjResult["prize"]["token"].ToString());

			box.Set("StepNumber",step);

			if( step > 0 )
			{
				box.Set("SetTitle","arcade_g1_result1");
				box.Set("ShowTexture2",true);
			}
			else
			{
				box.Set("SetTitle","arcade_g1_result2");
				box.Set("ShowTexture2",false);
				box.Set("SetMonochrome",true);
			}

			int baseToken = int.Parse(m_pobjResult["prize"]["bigPrize"].ToString());

			if( baseToken > 0 )
			{
				box.Set("SetTitle2","arcade_g1_result4");
				box.Set("FillTitle2",new string[]{ baseToken.ToString() });

				if( m_dictBetTable.ContainsKey(int.Parse(m_pobjResult["prize"]["id"].ToString()) ) )
				{
					box.Set("SetTitle","arcade_g1_result3");
					box.Set("FillTitle",new string[]{ baseToken.ToString() });
					box.Set("SetParticle",true);
				}
			}
			else
			{
				box.Set("SetTitle2",string.Empty);
			}
			
			box.SetCallback( delegate(int btn) {
				
			});
		});
	}

	/// <summary>
	/// Toggles the help layer; its button is pointed back at ShowHelp, so pressing it closes the
	/// layer.
	/// </summary>
	void ShowHelp()
	{
		if( m_pobjHelp != null)
		{
			Destroy(m_pobjHelp);
			
			m_pobjHelp = null;

			return;
		}

		ResourceSystem.Load("GUI/PlayGround/Roulette/RouletteHelp", delegate(Object asset) {

			GameObject obj = Instantiate(asset) as GameObject;
			
			m_pobjHelp = obj;
			
			obj.transform.parent = gameObject.transform;
			
			obj.transform.localScale = Vector3.one;
			
			obj.transform.localPosition = new Vector3(0, 0, -350);
			
			UIButtonMessage msg = obj.transform.GetComponentInChildren<UIButtonMessage>();
			
			msg.target = gameObject;
			
			msg.functionName = "ShowHelp";
			
			return;
			
		});
	}

	void OnClickQuit()
	{
		// When unconfirmed bets exist, leaving needs confirming; only button 1 leaves.
		if( CanConfirm )
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer) {
				
				Agree_Cancel_MsgBox box = layer.GetComponent<Agree_Cancel_MsgBox>();
				
				box.Init("arcade_g1_cancel");
				
				box.SetCallback( delegate(int btn) {
					
					if( btn == 1 )
					{
						UISystem.Instance.Backward(gameObject);
					}

				});
			});
			
			return;
		}

		UISystem.Instance.Backward(gameObject);
	}

	void OnAddToken()
	{
		// Loads the add-token layer as a child of this screen, placed in front of it.
		ResourceSystem.Load("GUI/PlayGround/AddTokenInterface",
		delegate (Object prefab)
		{
			GameObject obj = Instantiate(prefab) as GameObject;

			obj.transform.parent = gameObject.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0, 0, -50); 
		});
	}

	void OnMyRecords()
	{
		UISystem.Instance.CreateLayer("PlayGround/Roulette/RouletteMyRecords");
	}

	void OnClickRecords()
	{
		// Gives the records layer a reference to this object.
		UISystem.Instance.CreateLayer("PlayGround/Roulette/RouletteRecords" ,
		    delegate(GameObject layer){ layer.GetComponent<RouletteRecords>().SetParent(this);} );
	}
}
