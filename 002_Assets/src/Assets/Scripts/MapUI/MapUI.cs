/*
 * Drives the map-selection screen: it builds one button per map, colours them from the user's
 * stage status, shows the selected map's chapter, opens stage or maze panels and applies battle
 * results. OnLoad creates the buttons and keeps the load operation pending, and OnGetUserStage
 * ends the loading, unlocks buttons and picks a map for LoadMap. LoadStage plays any first-visit
 * dialogue, then starts a counter battle or opens a detail layer. Battles report back to
 * OnBattleResult, which updates local user data before later server refreshes. m_strSelectMapID,
 * m_n32LastSelected and m_strBattleStageID are the state these steps share.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class MapUI : MonoBehaviour {
	public UITexture		m_texBlackPlane;			//黑色遮罩
	public UIGrid			m_pobjGrid;					//Map历:大小
	public GameObject		m_pobjGridPart;				//Map历:整体
	public GameObject		m_pobjButtonMapPrefab;		//Map历按钮Prefab
	public GameObject		m_pobjChapterInstancePrefab;//关卡实例Prefab
	public StringIDLabel	m_strLbName;				//地图文字
	public UILabel			m_pobjStarCount;			//星星数量
	public UILabel			m_pobjAward;				//奖励文本
	public UISprite			m_pobjCounter;				//counter显示

	/// <summary>
	/// Set to this screen's GameObject in OnLoad, so other code can reach the active map screen
	/// statically.
	/// </summary>
	public static GameObject s_MapUI;

	public UIButton			m_pobjButtonClearCounter;
	public UIButton			m_pobjButtonStory;

	/// <summary>
	/// Id of the map now shown; LoadMap returns early when asked for this same id, and PlayerPrefs
	/// key "SelectMapID" mirrors it.
	/// </summary>
	private string	m_strSelectMapID;

	/// <summary>
	/// Buttons in grid order; index i is filled from MapArray[i], and a map's Rank is also used as
	/// an index here.
	/// </summary>
	private ButtonMap[]		m_szobjButtons;
	private ChapterInstance	m_pobjChapterInstance;
	private DetailUI		m_pobjStageUI;
	private MazeUI			m_pobjMazeUI;

	public MapUIWrapper		m_pobjWrapper;

    /// <summary>
    /// Index of the highlighted button, or -1 before the first LoadMap.
    /// </summary>
    private int m_n32LastSelected = -1;

    private const float TimeInterval = 1f;
    /// <summary>
    /// Countdown in seconds; Update refreshes ox each time it drops to zero or below.
    /// </summary>
    private float mTime = TimeInterval;
    /// <summary>
    /// Last sampled x position of the scrolling grid; OnBattleResult uses it to judge whether a
    /// newly unlocked button is on screen.
    /// </summary>
    private float ox;
    /// <summary>
    /// Button count used when the language table exists but has no "map" key.
    /// </summary>
    private int defaultMapDataCount = 8;

    /// <summary>
    /// Write-only: shows or hides the clear-counter button and does nothing if that button is
    /// unassigned.
    /// </summary>
    public bool hasCounter {
        set {
            if (m_pobjButtonClearCounter == null) return;
            m_pobjButtonClearCounter.gameObject.SetActive(value);
        }
    }

    public string SelectMapID {
        get { return this.m_strSelectMapID; }
    }

    void Start()
    {
        ox = 0;
    }

    /// <summary>
    /// With 60 fps (deltaTime about 0.0167) the countdown reaches zero after about 60 frames, so
    /// the grid position is read about once a second rather than every frame.
    /// </summary>
    void Update()
    {
        if (mTime <= 0)
        {
            mTime = TimeInterval;
            CheckButtonState();
        }
        else
        {
            mTime -= Time.deltaTime;
        }
    }

    private void CheckButtonState()
    {
        ox = m_pobjGridPart.transform.localPosition.x;
    }

	private int mapDataCount;
    private float uiGridCellWidth;
    /// <summary>
    /// Column count used with uiGridCellWidth in the on-screen test in OnBattleResult.
    /// </summary>
    private int maxCount = 8;

	private void OnLoad( UISystem.LoadOperation op ) {
        s_MapUI = gameObject;
		m_pobjWrapper = new MapUIWrapper(this);
		// fadein			
		if ( !UserSettings.D3CameraMoving ) {
			m_texBlackPlane.gameObject.SetActive( true );
			TweenAlpha ta = m_texBlackPlane.GetComponent<TweenAlpha>();
			ta.from = 1.0f;
			ta.to = 0.0f;
			ta.duration = 1.0f;
			ta.enabled = true;
		}

		//构造任务数据
		mapDataCount = Singleton<MapDataBase>.Instance.MapArray.Length;

        // The number of buttons is capped by the "map" entry in the language table. Example: 10
        // maps and "map" = "6" gives 6 buttons; with no table there is no cap.
        int level = mapDataCount;
        if (FunctionCtlSystem.m_objLanguageTable != null)
        {
            if (FunctionCtlSystem.m_objLanguageTable.Contains("map"))
            {
                // int.Parse throws if the entry is not a whole number.
                level = int.Parse(FunctionCtlSystem.m_objLanguageTable["map"].ToString());
            }
            else
            {
                // With the key missing the count becomes 8 even if fewer maps exist;
                // OnGetUserStage stops at MapArray.Length, so extra buttons keep their placeholder
                // ids.
                mapDataCount = defaultMapDataCount;
                Debug.LogError("Can't find Key: map in FunctionCtlSystem");
            }
        }

        if (mapDataCount > level) mapDataCount = level;

		//new 出Prefab
		m_szobjButtons = new ButtonMap[mapDataCount];
		for (int i = 0; i < mapDataCount; ++i) {
			GameObject obj = Instantiate( m_pobjButtonMapPrefab ) as GameObject;
			obj.transform.parent = m_pobjGrid.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			// Names run Prefab001, Prefab002, …; the numeric ID set next is only a placeholder
			// until OnGetUserStage assigns real map ids.
			obj.name = m_pobjButtonMapPrefab.name + (i+1).ToString("000" );
			m_szobjButtons[i] = obj.GetComponent<ButtonMap>();
			m_szobjButtons[i].ID = ( i + 1 ).ToString();
		}
		// Lays the new children out in the grid; must follow the loop so every button gets a slot.
		m_pobjGrid.Reposition();		//排序
		hasCounter = false;

		//请求地图状态数据
		if ( !GameClient.Instance.IsLocalTest ) {
			// Local test mode skips the request; OnTestLogin issues it by hand there.
			UserData.Instance.RequestUserStage();
		}

		// Keeps the load pending; OnGetUserStage ends it with OnLoadOK.
		op.bInLoading = true;

        // Cached for the on-screen test of newly unlocked buttons.
        uiGridCellWidth = m_pobjGrid.cellWidth;

        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_strLbName.FontSize = new Vector2(32, 32);
        }
	}

	//刷新
	private void OnRefresh( UISystem.LoadOperation op ) {

	}

	//仅用于本地调试
	private void OnTestLogin() {
		UserData.Instance.RequestUserStage();
		UserData.Instance.RequestUserInfo();
	}
	//Response回调函数
	private void OnGetUserInfo( Response ret ) {
	}

	//Response回调函数
	private void OnGetUserStage( Response ret ) {
		UISystem.Instance.OnLoadOK( gameObject );
		// Without stage data the screen cannot be drawn, so it backs out right after clearing the
		// loading state.
		if ( UserData.Instance.Stages == null ) {
			UISystem.Instance.Backward( gameObject );
			return;
		}

		//根据关卡状态构造按钮显示
		for ( int i = 0; i < m_szobjButtons.Length; ++i ) {
			if ( i >= Singleton<MapDataBase>.Instance.MapArray.Length ) {
				break;
			}
			MapDataBase.MapData data = Singleton<MapDataBase>.Instance.MapArray[i];
			UserMap map = UserData.Instance.Stages.GetMap( data.ID );
			m_szobjButtons[i].ID = data.ID;
			// map is dereferenced without a null check, so every listed map id must exist in the
			// user's stages.
			if ( map.isActive ) {
				m_szobjButtons[i].SetUnLock(this);
			} else {
				m_szobjButtons[i].SetUnLock(this, false);
			}
		}

		// 从PlayerPrefs中读取地图ID
		string preMapID = m_strSelectMapID;
		if ( string.IsNullOrEmpty( preMapID ) && PlayerPrefs.HasKey( "SelectMapID" ) ) {
			preMapID = PlayerPrefs.GetString( "SelectMapID" );
		}
		// 从ID加载地图
		MapDataBase.MapData selectData = null;
		if ( !string.IsNullOrEmpty( preMapID ) ) {
			selectData = Singleton<MapDataBase>.Instance.GetMapData( preMapID );
		}
		// 如果地图锁住则默认加载第一幅地图
		if ( selectData == null || !UserData.Instance.Stages.GetMap( selectData.ID ).isActive ) {
			selectData = Singleton<MapDataBase>.Instance.MapArray[0];
		}
		// Cleared so LoadMap's same-id early return does not skip the rebuild when reloading the
		// current map.
		m_strSelectMapID = null;
		LoadMap( selectData.ID );

		Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMapUI, m_pobjWrapper);
        if (beTicketGuideValid())
        {
            Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMapUIForTicket);
        }
	}

	// 加载地图
	public void LoadMap( string mapID ) {
		// Reselecting the shown map does nothing, which also avoids destroying and recreating the
		// chapter.
		if ( mapID == m_strSelectMapID ) return;

		//	删除存在的ChapterInstance
		if ( m_pobjChapterInstance != null ) {
			Destroy( m_pobjChapterInstance.gameObject );
			m_pobjChapterInstance = null;
		}

		// The assignment inside the call updates the field and saves it in one step.
		PlayerPrefs.SetString( "SelectMapID", m_strSelectMapID = mapID );
		PlayerPrefs.Save();

		MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.GetMapData( SelectMapID );
		UserMap userMap = UserData.Instance.Stages.GetMap( mapData.ID );
		// 名称相关
		m_strLbName.stringID = "Crossing" + mapData.ID;
		m_pobjStarCount.text = userMap.Star + "/" + mapData.StarMax;
		if ( userMap.hasCounter ) {
			m_pobjAward.text = "0";
			m_pobjCounter.gameObject.SetActive( true );
			hasCounter = true;
		} else {
			// Integer award share. Example: Reward 300, Star 8, StarMax 24 gives 2400/24 = 100;
			// remainders are dropped and StarMax 0 would throw.
			m_pobjAward.text = ( ( mapData.Reward * userMap.Star ) / mapData.StarMax ).ToString();
			m_pobjCounter.gameObject.SetActive( false );
			hasCounter = false;
		}

		//	构造关卡信息
		GameObject obj = Instantiate( m_pobjChapterInstancePrefab ) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		obj.name = "ChapterInstance";
		m_pobjChapterInstance = obj.GetComponent<ChapterInstance>();
		m_pobjChapterInstance.Init( this );
        // Un-highlights the previous button before the new map's button is marked.
        if (m_n32LastSelected >= 0 && m_n32LastSelected < m_szobjButtons.Length)
        {
            m_szobjButtons[m_n32LastSelected].OnSelected(false);
        }
        // Rank is used directly as the button index, so it must be below the number of created
        // buttons.
        m_n32LastSelected = Singleton<MapDataBase>.Instance.GetMapData(m_strSelectMapID).Rank;
        m_szobjButtons[m_n32LastSelected].OnSelected(true);

		// The story button is shown and usable only once the map is finished.
		if ( userMap.isFinish ) {
			m_pobjButtonStory.gameObject.SetActive( true );
			m_pobjButtonStory.enabled = true;
		} else {
			m_pobjButtonStory.gameObject.SetActive( false );
			m_pobjButtonStory.enabled = false;
		}
	}

	// 加载并显示关卡结算界面
	public void LoadStage( string stageID ) {
		// Only one detail or maze panel at a time; both references are set only inside the
		// CreateLayer callbacks below.
		if ( m_pobjStageUI != null ) {
			return;
		}
		if ( m_pobjMazeUI != null ) {
			return;
		}

		MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData( stageID );
		UserStage userStage = UserData.Instance.Stages.GetStage( stageID );

		// 仅在第一次开启的时显示剧情
		int lastDialogue = PlayerPrefs.GetInt( UserData.Instance.Info.UID + "_LastDialogue", 0 );
		if ( userStage == null && stageData.DialoguePrev != null && stageData.DialoguePrev.Count > 0
			 && int.Parse( stageID ) > lastDialogue ) {
			DialogueShow.Add( stageData.DialoguePrev );
		}

		// Everything after the dialogue runs in this callback, so it waits for the dialogue to
		// close.
		DialogueShow.Show( delegate(int ret) {
			if ( int.Parse( stageID ) > lastDialogue ) {
				PlayerPrefs.SetInt( UserData.Instance.Info.UID.ToString() + "_LastDialogue", int.Parse( stageID ) );
				PlayerPrefs.Save();
			}
			// A stage with a pending counter skips the panel and goes straight into the counter
			// battle.
			if ( userStage != null && userStage.hasCounter ) {
				StartCounterBattle( stageID );
				return;
			}
			// 迷宫lv20引导
			if ( stageData.isMaze && stageData.MapID == "2" ) {
				if ( UserData.Instance.Info.Level < 20 ) {
					Singleton<GuideSystem>.Instance.OnEvent( GuideCondition.MazeStageUnlock, m_pobjWrapper );
				}
			}
			// 此处有可能剧情导致引导中断，中断则不显示关卡界面
			if ( !m_pobjWrapper.IsPaused() ) {
				if ( stageData.isMaze ) {
					// English builds load separate _en prefabs; the non-English paths are the same
					// without the suffix.
					if ( GameClient.Instance.m_strLanguage == "en" ) {
						UISystem.Instance.CreateLayer( "Maze/MazeUI_en", delegate(GameObject layer) {
							m_pobjMazeUI = layer.GetComponent<MazeUI>();
							m_pobjMazeUI.Init( this, stageID );
						} );
					} else {
						UISystem.Instance.CreateLayer( "Maze/MazeUI", delegate(GameObject layer) {
							m_pobjMazeUI = layer.GetComponent<MazeUI>();
							m_pobjMazeUI.Init( this, stageID );
						} );
					}
				} else {
					if ( GameClient.Instance.m_strLanguage == "en" ) {
						UISystem.Instance.CreateLayer( "MapStage/StageUI_en", delegate(GameObject layer) {
							m_pobjStageUI = layer.GetComponent<DetailUI>();
							m_pobjStageUI.Init( this, stageID );
						} );
					} else {
						UISystem.Instance.CreateLayer( "MapStage/StageUI", delegate(GameObject layer) {
							m_pobjStageUI = layer.GetComponent<DetailUI>();
							m_pobjStageUI.Init( this, stageID );
						} );
					}
				}
			}
		} );
	}

	public void ClearCounter() {
		// Two gates, each ending in a message box: card users only, then level 30 or higher.
		if ( !UserData.Instance.Info.isCardUser ) {
			UISystem.Instance.CreateMessageBox( "CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init( "notOpenAutoClearMaze", "dialog_sclose" );
			} );
			return;
		}
		if ( UserData.Instance.Info.Level < 30 ) {
			UISystem.Instance.CreateMessageBox( "CommonWindows/Alpha_MsgBox", delegate(GameObject layer) {
				Alpha_MsgBox msgBox = layer.GetComponent<Alpha_MsgBox>();
				msgBox.Init( "use_level30", "dialog_sclose" );
			} );
			return;
		}

		UISystem.Instance.ShowLoading( gameObject );
		// On failure only the loading state is cleared; on success the counter button is hidden,
		// stage and user info are requested again, and coins and exp show as one
		// "CoinsExp_<Coins>_<Exp>" bonus.
		HttpClient.Instance.Request( "mapstage.php?do=ClearMonster", null, delegate(Response ret) {
			if ( !ret.Success ) {
				UISystem.Instance.OnLoadOK( gameObject );
				return;
			}
			Debug.Log( ret.Data.ToJson() );
			hasCounter = false;
			UserData.Instance.RequestUserStage();	// 刷新地图信息
			UserData.Instance.RequestUserInfo();	// 刷新经验和弩

			BonusShow.AddBonus( "CoinsExp_" + ret.Data["Coins"] + "_" + ret.Data["Exp"] );
			BonusShow.Show( null );
		} );
	}

	// 发送战斗请求
	public void StartCounterBattle( string stageID ) {
		// Stored for OnBattleResult, which receives no stage id itself; the map screen is hidden
		// only after the battle layer exists.
		m_strBattleStageID = stageID;
		UISystem.Instance.CreateLayer( "Battle/BattleGround", delegate(GameObject layer) {
			BattleGround bg = layer.GetComponent<BattleGround>();
			bg.StartStageCounterBattle( stageID, OnBattleResult );

			base.gameObject.SetActive( false );
		} );
	}
	public void StartBattle( string stageID ) {
		m_strBattleStageID = stageID;
		UISystem.Instance.CreateLayer( "Battle/BattleGround", delegate(GameObject layer) {
			BattleGround bg = layer.GetComponent<BattleGround>();
			bg.StartStageBattle( stageID, OnBattleResult );

			base.gameObject.SetActive( false );
		} );
	}
	// 处理战斗结算结果
	private string	m_strBattleStageID;
	/// <summary>
	/// Returns early on a null result, so no energy, exp or coin changes are applied in that case.
	/// </summary>
	private void OnBattleResult( bool bWin, JsonData result ) {
		if ( result == null ) {
			DebugLog.LogWarning( "Battle result is null when back to MapUI" );
			return;
		}
		MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData( m_strBattleStageID );
		UserStage userStage = UserData.Instance.Stages.GetStage( m_strBattleStageID );
		MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.GetMapData( SelectMapID );
		UserMap userMap = UserData.Instance.Stages.GetMap( SelectMapID );
		// 以下几个状态值由于本地与服务器复杂规则需求特地分离出来，目的是本地在服务器回调前处理界面
		bool bDialogue = false;			// 是否显示剧情
		bool bMapClear = false;			// 是否打完地图
		bool bEnergy = true;			// 是否消耗能量
		int userStageStar = 0;			// 关卡初始星级
		if ( userStage != null && userStage.hasCounter ) {
			bEnergy = false;
		}
		if ( userStage != null ) {
			userStageStar = userStage.Star;
		}

		if ( bWin ) {
			// 如果关卡处于commit状态则处理相关逻辑
			if ( userStage != null && userStage.hasCounter ) {
				userStage.hasCounter = false;
				if ( userMap.hasCounter ) {
					m_pobjAward.text = "0";
					m_pobjCounter.gameObject.SetActive( true );
					hasCounter = true;
				} else {
					m_pobjAward.text = ( ( mapData.Reward * userMap.Star ) / mapData.StarMax ).ToString();
					m_pobjCounter.gameObject.SetActive( false );
					hasCounter = false;

					// 检查所有地图是否有commit
					for ( int i = 0; i < Singleton<MapDataBase>.Instance.MapArray.Length; ++i ) {
						MapDataBase.MapData data = Singleton<MapDataBase>.Instance.MapArray[i];
						UserMap map = UserData.Instance.Stages.GetMap( data.ID );
						if ( map != null && map.hasCounter ) {
							hasCounter = true;
							break;
						}
					}
				}

				m_pobjChapterInstance.Refresh();
				m_szobjButtons[m_n32LastSelected].SetUnLock(this);
			} else if ( int.Parse( result["StarUp"].ToString() ) == 1 ) {
				if ( userStage == null ) {	// 第一次打关卡
					bDialogue = true;
					// 通关关卡
					userStage = UserData.Instance.Stages.CreateStage( m_strBattleStageID );
					MapDataBase.StageData unlockStage = Singleton<MapDataBase>.Instance.GetStageData( stageData.Next );
					// Beating a boss clears the map; the next map's button is unlocked and, if
					// that map is active, the screen switches to it.
					if( stageData.isBoss ){
						bMapClear = true;
						UserMap nextMap = UserData.Instance.Stages.GetMap( mapData.Next );
						MapDataBase.MapData nextMapData = Singleton<MapDataBase>.Instance.GetMapData( mapData.Next );
						if ( nextMap != null && nextMap.isActive ){
							int ID = int.Parse(m_szobjButtons[nextMapData.Rank].ID);
							// On-screen test for the button. Example: cellWidth 100, ID 3,
							// maxCount 8 → ox from -200 to 500 counts as visible and passes true;
							// outside that range passes false.
							if (ox < -uiGridCellWidth * (ID - 1) || ox > uiGridCellWidth * (maxCount - ID))
                			{
                			    m_szobjButtons[nextMapData.Rank].UnLock(this,false);
                			}else{
								m_szobjButtons[nextMapData.Rank].UnLock(this, true);
							}
							LoadMap( nextMap.ID );
						}
					}
					if ( unlockStage != null ) {
						NoticeUI.Create( "stageUnlocked", new string[] { unlockStage.Name } );
					}
					Umeng.GA.FinishLevel( string.Format( "map{0}-{1}", stageData.MapID, stageData.Rank + 1 ) );
				} else {
					++userStage.Star;
				}

				// 显示关卡解锁
				if( userStage.Star >= stageData.LevelCount ){
					MapDataBase.StageData unlockBranch = Singleton<MapDataBase>.Instance.GetStageData( stageData.NextBranch );
					if( unlockBranch != null ){
						NoticeUI.Create( "stageUnlocked", new string[] { unlockBranch.Name } );
					}
				}
				m_pobjChapterInstance.Refresh();
				m_pobjStarCount.text = userMap.Star + "/" + mapData.StarMax;
				m_pobjAward.text = ( ( mapData.Reward * userMap.Star ) / mapData.StarMax ).ToString();
			}
		}

		// Energy is charged for the level played, taken from the star count before the win.
		// Example: 1 star of 3 → GetLevel(1).Energy; already at 3 → nothing.
		int reqEnergy = 0;

		if ( userStage == null ) {
			reqEnergy = stageData.GetLevel( 0 ).Energy;
		} else {
			if ( userStageStar < stageData.LevelCount ) {
				reqEnergy = stageData.GetLevel( userStageStar ).Energy;
			}
		}

		// 处理返回的金币、经验及不符的奖励
		UserData.Instance.Info.Exp = int.Parse( result["Exp"].ToString() );
		UserData.Instance.Info.PrevExp = int.Parse( result["PrevExp"].ToString() );
		UserData.Instance.Info.NextExp = UserData.Instance.Info.NextExpParse( result["NextExp"].ToString() );
		if ( bEnergy ) {
			UserData.Instance.Info.Energy -= reqEnergy;
		}

		int bonusCoins = 0;
		CardInfo eliteCard = null;


		// Reward lists are handled in order Bonus, FirstBonusWin, addBonus; missing or empty lists
		// are skipped.
		Queue<JsonData> bonusQueue = new Queue<JsonData>();
		if ( result.Contains( "Bonus" ) ) {
			bonusQueue.Enqueue( result["Bonus"] );
		}
		if ( result.Contains( "FirstBonusWin" ) ) {
			bonusQueue.Enqueue( result["FirstBonusWin"] );
		}
		if ( result.Contains( "addBonus" ) ) {
			bonusQueue.Enqueue( result["addBonus"] );
		}

		while ( bonusQueue.Count > 0 ) {
			JsonData bonuses = bonusQueue.Dequeue();
			if ( bonuses == null || bonuses.Count == 0 ) {
				continue;
			}
			for ( int i = 0; i < bonuses.Count; ++i ) {
				string bonus = bonuses[i].ToString();
				// "Coins_150" adds 150 to the coin total; Exp entries are skipped because exp was
				// already set above. Other entries go to BonusShow.
				if ( bonus.StartsWith( "Coins" ) || bonus.StartsWith( "Exp" ) ) {
					if ( bonus.StartsWith( "Coins" ) ) {
						bonusCoins += int.Parse( bonus.Split( new char[] {'_'} )[1] );
					}
				} else {
					// For a "Card_<id>" entry, a card of 4 stars or more becomes the elite card
					// (the last one wins), and the user's MaxStar is raised if needed.
					if ( bonus.StartsWith( "Card" ) ) {
						string cardID = bonus.Split( new char[] {'_'} )[1];
						CardInfo card = Singleton<CardDataBase>.Instance.GetCardForID( cardID );
						if ( card != null ) {
							if ( card.Star >= 4 ) {
								eliteCard = card;
							}
							if ( card.Star > UserData.Instance.Cards.MaxStar ) {
								UserData.Instance.Cards.MaxStar = card.Star;
							}
						}
					}
					BonusShow.AddBonus( bonus );
				}
			}
		}

		UserData.Instance.Info.Coins += bonusCoins;
		// After the bonuses close, the post-battle dialogue, share prompts, guide events and
		// server refreshes follow in nested callbacks.
		BonusShow.Show( delegate(int ret1) {
			// 显示剧情
			if ( bDialogue && stageData.DialoguePost != null && stageData.DialoguePost.Count > 0 ) {
				DialogueShow.Add( stageData.DialoguePost );
			}

			// A map clear takes priority over an elite card; on the listed platforms neither share
			// box is shown.
			if ( bMapClear ) {
				if ( GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) ||				//UC渠道 屏蔽微博领取9武器资格
				     GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91) ||		//91渠道 屏蔽微博领取9权资格
				     GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk) ||			//百度渠道 屏蔽微博领取9权资格
				     GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP) ||				//PP助手渠道 屏蔽微博领取9武器资格
					 GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91) ||			//IOS_91 渠道 屏蔽微博领取9武器资格
					 GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi)				//安智渠道 屏蔽微博领取9武器资格
				   ){
				}
				else{
					UISystem.Instance.CreateMessageBox( "CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, delegate(GameObject layer) {
						SoftBlogMsgBox softBlog = layer.GetComponent<SoftBlogMsgBox>();
						softBlog.Init( "Push_weibo3", new string[]{mapData.Name, UserData.Instance.Info.InviteCode}, true, 0, string.Empty);
						// Only Cancel removes the callback; other buttons return and leave it set.
						softBlog.SetCallback( delegate(int ret) {
							if ( ret != (int)MessageBox.ButtonOperation.Cancel ) {
								return;
							}
							softBlog.SetCallback( null );
						} );
					});
				}
			} else if ( eliteCard != null ) {
				if ( GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) ||				//UC渠道 屏蔽微博领取9武器资格
				     GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91) ||		//91渠道 屏蔽微博领取9权资格
				     GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk) ||			//百度渠道 屏蔽微博领取9权资格
				     GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP) ||				//PP助手渠道 屏蔽微博领取9武器资格
					 GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91) ||			//IOS_91 渠道 屏蔽微博领取9武器资格
					 GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi)				//安智渠道 屏蔽微博领取9武器资格
				   ){}
				else{
					UISystem.Instance.CreateMessageBox( "CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, delegate(GameObject layer) {
						SoftBlogMsgBox softBlog = layer.GetComponent<SoftBlogMsgBox>();
						softBlog.Init( "Push_weibo2", new string[]{eliteCard.StarLv, eliteCard.CardName, UserData.Instance.Info.InviteCode});
					});
				}
			}

			DialogueShow.Show( delegate(int ret2) {
			    // 指定战斗返回后再拉指定引导
				Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMapUI, m_pobjWrapper);

                if (beTicketGuideValid())
                {
                    Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMapUIForTicket);
                }

				// 玩家等级比本地高时刷新玩家信息
				if ( int.Parse( result["UserLevel"].ToString() ) > UserData.Instance.Info.Level ) {
					UserData.Instance.RequestUserInfo();
				}
				// 打完地图一章去请求领取添加体力的状态
				if ( bMapClear ) {
					// After a map clear, asks the server for the clear award and refreshes user
					// info if that succeeds.
					WWWForm form = new WWWForm();
					form.AddField( "MapStageId", mapData.ID );
					HttpClient.Instance.Request( "mapstage.php?do=AwardClear", form, delegate(Response clearRet) {
						if ( !clearRet.Success ) {
							return;
						}
						UserData.Instance.RequestUserInfo();
					} );
				}
			} );
		} );
	}

	// 仅第1地图，第1章，第3关显示票据引导
	private bool beTicketGuideValid() {
		// True only when map "1"'s stage from Get(2) is active, the one from Get(3) is not, and
		// the user has at least one ticket.
		MapDataBase.MapData mapData = Singleton<MapDataBase>.Instance.GetMapData("1");
		MapDataBase.StageData stageData_2 = mapData.Get( 2 );
		MapDataBase.StageData stageData_3 = mapData.Get( 3 );
		if ( 
			UserData.Instance.Stages.IsStageActive( stageData_2.ID ) && 
			!UserData.Instance.Stages.IsStageActive( stageData_3.ID ) && 
			UserData.Instance.Info.Ticket >= 1 
		)
		{
			return true;
		}
		return false;
	}

	// 返回主界面
	public void Backward() {
		// Closes this layer, then calls MainInterface.OnBackButton.
		UISystem.Instance.Backward( gameObject );
		MainInterface.OnBackButton();
	}

	private void OnBlackAlphaFinish() {
		m_texBlackPlane.gameObject.SetActive( false );
	}

	private void OnStoryButton() {
		// Rebuilds the map's story: for each stage in order its post dialogue is added, then its
		// pre dialogue, and all of it is shown.
		DialogueShow story = new DialogueShow();
		story.StoryClear();
		
		MapDataBase.MapData data = Singleton<MapDataBase>.Instance.GetMapData( SelectMapID );
		MapDataBase.StageData fdata = null;
		for ( int i = 0; i < data.StageCount; ++i ){
			fdata = data.Get( i );
			if ( fdata.DialoguePost != null ){
				story.AddStory( fdata.DialoguePost );
			}
			if ( fdata.DialoguePrev != null ){
				story.AddStory( fdata.DialoguePrev );
			}
		}
		
		story.ShowStory( null );
	}

	#region 引导相关
	/// <summary>
	/// Handed to guide events; the guide can pause it to stop LoadStage from opening panels, and
	/// can ask the map list to stop or resume moving.
	/// </summary>
	public class MapUIWrapper : IUIWrapper {

		private MapUI		m_mapUI;

		public bool			m_bPaused;

		public MapUIWrapper( MapUI mapui ) {
			m_mapUI = mapui;
		}

		public void Pause() {
			m_bPaused = true;
		}

		public void Resume() {
			m_bPaused = false;
			// 引导相关
			m_mapUI.gameObject.BroadcastMessage( "ResumeMapListMove", SendMessageOptions.DontRequireReceiver );
		}

		public bool IsPaused() {
			return m_bPaused;
		}

		/// <summary>
		/// Only "stopMoving" and "ResumeMoving" are recognised; any other message is ignored.
		/// </summary>
		public void Control( string msg ) {
			if ( msg == "stopMoving" ) {
				Debug.Log( "MapUI StopMoving" );
				m_mapUI.gameObject.BroadcastMessage( "StopMapListMove", SendMessageOptions.DontRequireReceiver );
			} else if ( msg == "ResumeMoving" ) {
				Debug.Log( "MapUI ResumeMoving" );
				m_mapUI.gameObject.BroadcastMessage( "ResumeMapListMove", SendMessageOptions.DontRequireReceiver );
			}
		}
	}
	#endregion
}
