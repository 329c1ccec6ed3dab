/*
 * Runs one card battle screen. A Start method sets the battle type, resets state through
 * InitBattle and asks the server (or a local report file) for a battle. Every reply goes to
 * OnBattleResult, which checks the battle ID, stores the win status, round record and extra result
 * data, sets the buttons and hands the rounds to the record player. When playback ends,
 * OnPlayerFinish either shows the result box or waits for the player, whose manual or auto choice
 * sends cards to a type-specific endpoint and so loops back into OnBattleResult. The result box
 * leads to OnClose, which leaves the screen and calls the caller's callback. A static speed
 * multiplier drives Time.timeScale, and a coroutine preloads the effects named in each reply over
 * several frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class BattleGround : MonoBehaviour
{
    /// <summary>
    /// Set by each Start method. It picks the round endpoint in OnManualBattle and OnAutoBattle and
    /// the award layout in ShowResult.
    /// </summary>
    private Type m_eType;
    /// <summary>
    /// Overwritten from the reply's Win field in OnBattleResult. Every status property below reads
    /// only this value.
    /// </summary>
    protected int m_n32BattleStatus = -1;// -1 no begin 0 in progress 1 win 2 lose
    /// <summary>
    /// Empty from InitBattle until the first successful reply supplies BattleId. Later replies must
    /// carry the same ID, and round submissions send it back.
    /// </summary>
    protected String m_strBattleID;
    /// <summary>
    /// Sent as the stage detail ID in stage and maze requests and used by ShowResult to look up
    /// star levels. Maze battles set it empty.
    /// </summary>
    protected String m_strCurrentStageID;

    /// <summary>
    /// True means the player confirms each round. OnLoad replaces the default with the auto-battle
    /// user setting, a decided battle forces it false and a mid-battle request failure forces it
    /// true.
    /// </summary>
    private bool m_bManual = true;
    /// <summary>
    /// Set when playback of the current rounds ends or a mid-battle request fails, and cleared
    /// whenever cards are sent, so a manual click is accepted only once per round.
    /// </summary>
    protected bool m_bWaitingManual = false;

    /// <summary>
    /// The Battle rounds array of the latest reply, handed to the record player.
    /// </summary>
    protected JsonData m_pobjRecord;
    /// <summary>
    /// The ExtData object of the latest reply, with AwardCards copied in when present. ShowResult
    /// reads awards from it and OnClose passes it to the callback.
    /// </summary>
    protected JsonData m_pobjResult;
    protected BattleRecordPlayer m_pobjRecordPlayer;

    protected GameObject m_pobjScene;
    public GameObject m_pobjBackground;
    public Fighter m_pobjAttacker;
    public Fighter m_pobjDefender;
    public UIButton m_pobjManualButton;
    public UIButton m_pobjAutoButton;
    public UIButton m_pobjAccelerateButton;
    public UIButton m_pobjLookButton;
    public Transform m_pobjFSEffectLocator;
    public UIPanel m_pobjBattleArea;
    public GameObject m_isClick;

    /// <summary>
    /// Caller's completion handler, stored by InitBattle and invoked only from OnClose.
    /// </summary>
    private BattleCallback m_pfuncCallback;

    //new
    private int m_n32Step;
    /// <summary>
    /// Animation on the battle scene's camera, filled in once LoadScene's asynchronous load
    /// completes.
    /// </summary>
    private Animation m_3dCameraAnim;

    /// <summary>
    /// bWin is IsAttackerWin at the moment OnClose runs, and result is the stored ExtData object.
    /// </summary>
    public delegate void BattleCallback(bool bWin, JsonData result);
    public enum Type
    {
        Stage = 0,
        StageCounter,
        Maze,
        StageRecord,
        Thief,
        Boss,
        PVP,
        FreeBattle,
        RankBattle,
        Journey,
        Dungeon, // 地下城
    }

    public Type BattleType
    {
        get { return m_eType; }
    }

    /// <summary>
    /// True for any status other than -1, so it turns true at the first successful reply, whether
    /// Win is 0, 1 or 2.
    /// </summary>
    public bool IsBattleStart
    {
        get { return m_n32BattleStatus != -1; }
    }

    public bool IsBattleInProgress
    {
        get { return m_n32BattleStatus == 0; }
    }

    /// <summary>
    /// Both 1 and 2 count as finished.
    /// </summary>
    public bool IsBattleFinished
    {
        get { return m_n32BattleStatus > 0; }
    }

    public bool IsAttackerWin
    {
        get { return m_n32BattleStatus == 1; }
    }

    public bool IsDefenderWin
    {
        get { return m_n32BattleStatus == 2; }
    }

    /// <summary>
    /// Only Stage battles cannot be skipped once decided. For every other type the manual button
    /// becomes a jump button that opens the result.
    /// </summary>
    public bool CanSkip
    {
        get { return m_eType != Type.Stage; }
    }

    public IUIWrapper Wrapper
    {
        // Delegates to the record player looked up in OnLoad, so it is usable only after that.
        get { return m_pobjRecordPlayer.Wrapper; }
    }

    /// <summary>
    /// True only in manual mode, and only between the end of a round's playback and the next card
    /// submission.
    /// </summary>
    public bool IsWaitingManualControl
    {
        get { return IsManual && m_bWaitingManual; }
    }

    public bool IsManual
    {
        get { return m_bManual; }
    }

    /// <summary>
    /// Screen load handler. It forces a collection, registers this object's Action component as the
    /// shared one, marks the operation as loading and takes manual mode from the user setting. It
    /// then starts the asynchronous scene load, reapplies the persisted speed and starts the card
    /// texture render coroutine.
    /// </summary>
    private void OnLoad(UISystem.LoadOperation op)
    {
        GameClient.Instance.ImmediateGC();
        if (!MainInterface.S_IsCompletionFlash())
        {
            m_isClick.SetActive(true);
        }
        Action.S_Action = gameObject.GetComponent<Action>();
        op.bInLoading = true;
        m_pobjRecordPlayer = GetComponent<BattleRecordPlayer>();
        // The manual button stays disabled until playback of the first rounds ends in
        // OnPlayerFinish or a decided skippable battle turns it into a jump button.
        this.m_pobjManualButton.isEnabled = false;
        this.m_bManual = !UserSettings.AutoBattle;
        LoadScene();
        UILabel label = m_pobjAccelerateButton.GetComponentInChildren<UILabel>();
        label.text = s_iAcceleration + "x";
        // The multiplier is static, so the speed from a previous battle carries over. For example,
        // 2 shows 2x and runs the game at double speed.
        Time.timeScale = (float)s_iAcceleration;
        StartCoroutine(FightCardRender.Instance.RenderToTexture(this));
    }

    void LoadScene()
    {
        // Loading is asynchronous. Until the callback runs, m_pobjScene and m_3dCameraAnim stay
        // null, which Shock checks for.
        ResourceSystem.Load("Effects/Scene_Battle/Battle", delegate(UnityEngine.Object asset)
        {
            GameObject battle = UnityEngine.Object.Instantiate(asset) as GameObject;
            m_pobjScene = battle;
            // Parented under the background with zero local offset, so it follows the background
            // object's transform.
            battle.transform.parent = m_pobjBackground.transform;
            battle.transform.localPosition = Vector3.zero;
            Camera camera = battle.GetComponentInChildren<Camera>();
            m_3dCameraAnim = camera.GetComponent<Animation>();
        });
    }
    
    /// <summary>
    /// Plays the camera animation only after the scene has loaded and only if it is not already
    /// playing, so repeated calls during one shake produce one shake.
    /// </summary>
    public void Shock()
    {
        if (m_3dCameraAnim != null && !m_3dCameraAnim.isPlaying)
        {
            m_3dCameraAnim.Play();
        }
    }

    /// <summary>
    /// On failure the loading indicator is closed and the screen is left. On success a stage battle
    /// starts with a fixed stage ID and no completion callback.
    /// </summary>
    private void OnGetUserStage(Response ret)
    {
        if (!ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            OnClose();
            return;
        }
        StartStageBattle("7", null);
    }

    /// <summary>
    /// Shared reset for every Start method. A new battle begins with no ID and status -1, so the
    /// next successful reply is treated as the first one: fighters are initialised and battle music
    /// starts.
    /// </summary>
    private void InitBattle(BattleCallback callback)
    {
        m_pfuncCallback = callback;
        m_strBattleID = string.Empty;
        m_n32BattleStatus = -1;
        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);
    }

    /// <summary>
    /// isManual tells the server which mode the player is in. The reply goes to OnBattleResult with
    /// the battle timeout.
    /// </summary>
    public void StartStageBattle(string stageID, BattleCallback callback)
    {
        m_eType = Type.Stage;
        m_strCurrentStageID = stageID;
        InitBattle(callback);
        WWWForm form = new WWWForm();
        form.AddField("MapStageDetailId", stageID);
        form.AddField("isManual", m_bManual ? 1 : 0);
        HttpClient.Instance.Request("mapstage.php?do=EditUserMapStages", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
    }

    /// <summary>
    /// The competitor is sent by uid, and the NoChip field is added only when chip is false.
    /// </summary>
    public void  StartFreeBattle(BattleCallback callback, string uid, bool chip)
    {
        m_eType = Type.FreeBattle;
        InitBattle(callback);
        WWWForm form = new WWWForm();
        form.AddField("isManual", m_bManual ? 1 : 0);
        form.AddField("Competitor", uid);
        if (!chip)
        {
            form.AddField("NoChip", "1");
        }
        HttpClient.Instance.Request("arena.php?do=FreeFight", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
        UISystem.Instance.ShowLoading(gameObject);
    }

    /// <summary>
    /// Same setup as StartStageBattle, but the reply is read on the next tick from a local resource
    /// file chosen by the current language. It is fed to OnBattleResult as if it came from the
    /// server. If the file reads as null, the Response is passed on without Init.
    /// </summary>
    public void StartStageBattle2(string stageID, BattleCallback callback)
    {
        m_eType = Type.Stage;
        m_strCurrentStageID = stageID;
        InitBattle(callback);
        GameClient.Instance.NextTick(delegate()
        {
            Response response = new Response();
            string name = "Language/battle_reports_" + LanguageSystem.Instance.CurrentLanguage;
            JsonData body = FileUtils.ReadResourceTextToJson(name);
            if (body != null)
                response.Init(body);
            OnBattleResult(response);
        });
    }

    /// <summary>
    /// Rank battles send no manual flag, only the rank of the chosen opponent.
    /// </summary>
    public void StartRankBattle(BattleCallback callback, string rank)
    {
        m_eType = Type.RankBattle;
        InitBattle(callback);
        WWWForm form = new WWWForm();
        form.AddField("CompetitorRank", rank);
        HttpClient.Instance.Request("arena.php?do=RankFight", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
        UISystem.Instance.ShowLoading(gameObject);
    }

    /// <summary>
    /// Runs a normal stage request, then relabels the type. The form sent is a stage form, but
    /// every later step sees StageCounter, which, unlike Stage, is skippable.
    /// </summary>
    public void StartStageCounterBattle(string stageID, BattleCallback callback)
    {
        StartStageBattle(stageID, callback);
        m_eType = Type.StageCounter;
    }

    /// <summary>
    /// Refuses to start only when all three conditions hold: energy below 2, level under 20 and
    /// guide "12" not complete. For example, energy 1 at level 5 fires the EnergyEmpty guide event
    /// and returns without resetting state, while energy 2 proceeds because 2 - 2 is 0.
    /// </summary>
    public void StartMazeBattle(MazeShow pMaze, int index, BattleCallback callback)
    {
        if (UserData.Instance.Info.Energy - 2 < 0 && UserData.Instance.Info.Level < 20 && !GuideSystem.Instance.IsGuideComplete("12"))
        {            
            GuideSystem.Instance.OnEvent(GuideCondition.EnergyEmpty);
            return;
        }
        
        m_eType = Type.Maze;
        m_strCurrentStageID = string.Empty;
        InitBattle(callback);
        WWWForm form = new WWWForm();
        form.AddField("MapStageId", pMaze.MapID);
        form.AddField("manual", m_bManual ? 1 : 0);
        form.AddField("Layer", pMaze.Floor);
        form.AddField("ItemIndex", index);
        HttpClient.Instance.Request("maze.php?do=Battle", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
    }

    public void StartBossBattle(BattleCallback callback)
    {
        m_eType = Type.Boss;
        InitBattle(callback);
        HttpClient.Instance.Request("boss.php?do=GetFightData", null, OnBattleResult, HttpClient.Instance.BattleTimeout);
    }
    
    public void StartThiefBattle(string thiefID, BattleCallback callback)
    {
        m_eType = Type.Thief;
        InitBattle(callback);
        WWWForm form = new WWWForm();
        form.AddField("UserThievesId", thiefID);
        HttpClient.Instance.Request("arena.php?do=ThievesFight", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
    }

    public void StartJourneyBattle(string id, BattleCallback callback)
    {
        m_eType = Type.Journey;
        InitBattle(callback);
        WWWForm form = new WWWForm();
        form.AddField("userJourneyId", id);
        HttpClient.Instance.Request("Journey.php?do=JourneyFight", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
    }

    public void StartDungeonBattle( string id, BattleCallback callback)
    {
        m_eType = Type.Dungeon;
        InitBattle(callback);
        WWWForm form = new WWWForm();
        form.AddField("Layer", id);
        form.AddField("isManual", m_bManual ? 1 : 0);
        HttpClient.Instance.Request("dungeon.php?do=Fight", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
    }

    public void StartPVPBattle(BattleCallback callback)
    {
        m_eType = Type.PVP;
        InitBattle(callback);
    }

    /// <summary>
    /// Fetches a full URL given by the caller, without a form or the battle timeout, and handles
    /// the reply like any battle reply.
    /// </summary>
    public void StartStageRecord(String url, BattleCallback callback)
    {
        m_eType = Type.StageRecord;
        InitBattle(callback);
        HttpClient.Instance.RequestUrl(url, null, OnBattleResult);
    }

    /// <summary>
    /// Sends the chosen cards for the next stage round under the current battle ID. This sender
    /// rejects only decided battles, while the other senders also reject calls before any result.
    /// Clearing m_bWaitingManual before the request stops a second click from sending twice.
    /// </summary>
    private void MapManualBattle(string cardIDs)
    {
        if (IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }
        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("MapStageDetailId", m_strCurrentStageID);
        form.AddField("isManual", m_bManual ? 1 : 0);
        form.AddField("battleid", m_strBattleID);
        form.AddField("stage", cardIDs);
        HttpClient.Instance.Request("mapstage.php?do=Battle", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
    }

    /// <summary>
    /// Dungeon round submission. It rejects calls before any result has set the status, as well as
    /// decided battles.
    /// </summary>
    private void DungeonManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }
        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("manual", m_bManual ? 1 : 0);
        form.AddField("battleid", m_strBattleID);
        form.AddField("stage",cardIDs);
        HttpClient.Instance.Request("dungeon.php?do=FightManual", form, OnBattleResult,  HttpClient.Instance.BattleTimeout);
    }

    /// <summary>
    /// Maze round submission. It also sends the stage detail ID, which StartMazeBattle set empty.
    /// </summary>
    private void MazeManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }
        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("manual", m_bManual ? 1 : 0);
        form.AddField("battleid", m_strBattleID);
        form.AddField("MapStageDetailId", m_strCurrentStageID);
        form.AddField("stage", cardIDs);
        HttpClient.Instance.Request("maze.php?do=ManualBattle", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
    }

    /// <summary>
    /// Free battle round submission, with the same guards as the dungeon and maze senders.
    /// </summary>
    private void FreeBattleManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }
        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("manual", m_bManual ? 1 : 0);
        form.AddField("battleid", m_strBattleID);
        form.AddField("stage", cardIDs);
        HttpClient.Instance.Request("arena.php?do=FreeFightManual", form, OnBattleResult, HttpClient.Instance.BattleTimeout);
    }

    private void PVPManualBattle(string cardIDs)
    {
        if (!IsBattleStart || IsBattleFinished)
        {
            DebugLog.LogWarning("Manual Battle when battle is finished!");
            return;
        }
        m_bWaitingManual = false;
        UISystem.Instance.ShowLoading(gameObject);
    }

    /// <summary>
    /// Single handler for every battle reply, the first one and each follow-up after a round
    /// submission.
    /// </summary>
    private void OnBattleResult(Response ret)
    {
        // The preload coroutine starts before any state changes. It skips failed replies and
        // replies with a different battle ID on its own.
        StartCoroutine(PreLoadEffects(ret));

        // Closes the loading indicator on success and failure alike.
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
        {
            // A failure before any result leaves the screen. A failure mid-battle drops back to
            // manual waiting with the button enabled, so the player can resend the cards.
            if (!IsBattleStart)
            {
                OnClose();
            }
            else
            {
                m_bManual = true;
                if (m_bManual)
                {
                    m_bWaitingManual = true;
                    m_pobjManualButton.isEnabled = true;
                    EjectWaitingCards();
                }
            }
            return;
        }
        UserData.Instance.InBattle = true;
        // On the first successful reply of a battle, the handler takes its ID, sets up both
        // fighters and starts battle music. Any later reply with a different ID closes the screen.
        if (String.IsNullOrEmpty(m_strBattleID))
        {
            m_strBattleID = ret.Data["BattleId"].ToString();
            m_pobjAttacker.Init(ret.Data["AttackPlayer"]);
            m_pobjDefender.Init(ret.Data["DefendPlayer"]);
            ResourceSystem.Load(AudioSystem.Sound_BGM_Battle, delegate(UnityEngine.Object asset)
                {
                    AudioSystem.PlayBGM(asset as AudioClip, AudioSystem.Sound_BGM_Battle);
                }); 


        }
        else if (m_strBattleID != ret.Data["BattleId"].ToString())
        {
            DebugLog.LogError("BattleId mismatched!");
            OnClose();
            return;
        }
        // Parsed straight into the status field. A reply with Win 1 makes IsBattleFinished and
        // IsAttackerWin true, while Win 0 keeps the battle in progress.
        m_n32BattleStatus = int.Parse(ret.Data["Win"].ToString());
        m_pobjRecord = ret.Data["Battle"];
        m_pobjResult = ret.Data["ExtData"];
        // AwardCards arrives beside ExtData. Copying it in lets ShowResult and the callback find
        // it in one object.
        if (ret.Data.Contains("AwardCards"))
        {
            m_pobjResult["AwardCards"] = ret.Data["AwardCards"];
        }
        // One manual button serves as the jump, attack and next-round control, and its look is
        // switched through this sprite's name.
        UISprite sprite = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
        // Once the battle is decided, no more submissions are possible, so auto is disabled and
        // the manual button becomes a jump button or, for Stage, stays off. While undecided, auto
        // stays available and the manual button waits for OnPlayerFinish.
        if (IsBattleFinished)
        {
            m_bManual = false;
            m_bWaitingManual = false;
            m_pobjAutoButton.isEnabled = false;
            if (CanSkip)
            {
                m_pobjManualButton.isEnabled = true;
                sprite.spriteName = "battle_btn_jump";
                RemindAttackEnd();
            }
            else
            {
                m_pobjManualButton.isEnabled = false;
            }
        }
        else
        {
            m_pobjAutoButton.isEnabled = true;
            m_pobjManualButton.isEnabled = false;
            sprite.spriteName = "round_huihejieshu";
        }
        DebugLog.Log(ret.Body.ToJson());
        
        // Playback of the stored rounds begins only after the buttons are set.
        m_pobjRecordPlayer.Play(m_pobjRecord);
        GuideSystem.Instance.OnEvent(GuideCondition.EnterBattleUI, Wrapper);        
    }

    /// <summary>
    /// Collects the effects the reply's rounds will need and creates them ahead of playback, one
    /// per frame. It also makes one inactive copy each of the battle card and waiting card prefabs.
    /// </summary>
    private IEnumerator PreLoadEffects(Response ret)
    {
        if (!ret.Success || (!String.IsNullOrEmpty(m_strBattleID) && m_strBattleID != ret.Data["BattleId"].ToString()))
        {
            yield break;
        }
        JsonData attacker = ret.Data["AttackPlayer"];
        JsonData defender = ret.Data["DefendPlayer"];
        JsonData rounds = ret.Data["Battle"];
        // Maps each rune UUID of both players to its rune property, which names the rune effects
        // below.
        Dictionary<string, string> runesDict = new Dictionary<string, string>();
        for (int i = 0; i < attacker["Runes"].Count; i++)
        {
            JsonData runeData = attacker["Runes"][i];
            string uuid = runeData["UUID"].ToString();
            string protoType = runeData["RuneId"].ToString(); 
            RuneInfo runeInfo = RuneDataBase.Instance.GetRuneForID(protoType);
            runesDict[uuid] = runeInfo.Property;
        }
        // Yields between phases spread the work over several frames.
        yield return null;
        for (int i = 0; i < defender["Runes"].Count; i++)
        {
            JsonData runeData = defender["Runes"][i];
            string uuid = runeData["UUID"].ToString();
            string protoType = runeData["RuneId"].ToString();
            RuneInfo runeInfo = RuneDataBase.Instance.GetRuneForID(protoType);
            runesDict[uuid] = runeInfo.Property;
        }
        yield return null;

        // The set is rebuilt for each reply, so it holds only the effects of the latest rounds.
        m_dictPreLoadEffects.Clear();

        // Effect names are gathered into the dictionary as a set. The value 1 carries no meaning,
        // and duplicates collapse into one entry.
        for (int round = 0; round < rounds.Count; round++)
        {
            JsonData actions = rounds[round]["Opps"];
            if (actions == null)
            {
                continue;
            }
            for (int action = 0; action < actions.Count; action++)
            {
                JsonData act = actions[action];
                if (act == null)
                {
                    continue;
                }
                // The numeric opcode picks the effect name, and many opcodes add none.
                int opid = int.Parse(act["Opp"].ToString());
                Action.OpCode op = (Action.OpCode)opid;
                string uuid = act["UUID"] != null ? act["UUID"].ToString() : string.Empty;
                switch (op)
                {
                    case Action.OpCode.Op_CardReduceWait:
                    case Action.OpCode.Op_TargetChangeWait:
                        break;
                    case Action.OpCode.Op_CardWaiting:
                        break;

                    case Action.OpCode.Op_CardEnter:
                        break;

                    case Action.OpCode.Op_TidyCard:
                        break;

                    case Action.OpCode.Op_CardDie:
                        break;

                    case Action.OpCode.Op_Attack:
                        m_dictPreLoadEffects["fx_attack_weapon"] = 1;
                        m_dictPreLoadEffects["fx_attack_claw"] = 1;
                        break;

                    case Action.OpCode.Op_RuneDisable:
                        break;

                    case Action.OpCode.Op_HeroHPVary:
                        break;

                    case Action.OpCode.Op_CardHPVary:
                        break;

                    case Action.OpCode.Op_CardATVary:
                        break;

                    case Action.OpCode.Op_CardRevive:
                    case Action.OpCode.Op_CardReviveToWaiting:
                    case Action.OpCode.Op_CardReviveToBattle:
                    case Action.OpCode.Op_CardRemoveOut:
                        break;

                    case Action.OpCode.Op_CardBanish:
                        break;

                    case Action.OpCode.Op_Trap:
                    case Action.OpCode.OP_ThunderStorm:
                    case Action.OpCode.Op_FrostNova:
                    case Action.OpCode.Op_Toxic:
                    case Action.OpCode.Op_Fear:
                    case Action.OpCode.Op_Rend:
                    case Action.OpCode.OP_Burning:
                    case Action.OpCode.Op_Confuse:
                        {
                            // Status opcodes share one naming scheme. For example, opcode 7 would
                            // give fx_buff_7.
                            m_dictPreLoadEffects["fx_buff_" + opid.ToString()] = 1;
                            break;
                        }

                    case Action.OpCode.Op_ClickExit:
                        {
                            break;
                        }

                    case Action.OpCode.Op_Dialogue:
                        {
                            break;
                        }

                    // Any other opcode counts as a skill or rune action. A UUID containing "rune"
                    // adds the generic rune effect plus fx_rune_P for that rune's property P;
                    // otherwise fx_skill_ plus the opcode is added.
                    default:
                        if (uuid.Contains("rune"))
                        {
                            m_dictPreLoadEffects["fx_rune_active"] = 1;
                            m_dictPreLoadEffects["fx_rune_" + runesDict[uuid]] = 1;
                        }
                        else
                        {
                            m_dictPreLoadEffects["fx_skill_" + opid.ToString()] = 1;
                        }
                        break;
                }
            }
        }
        yield return null;

        // Preloaded objects are placed at local z 10000 under the battle area.
        Vector3 pos = new Vector3(0, 0, 10000);

        foreach (var pair in m_dictPreLoadEffects)
        {
            // Effect.Create completes through a callback, and each created effect is flagged
            // PreLoad.
            Effect.Create(pair.Key, delegate(Effect effect)
            {
                effect.PreLoad = true;
                effect.transform.parent = m_pobjBattleArea.transform;
                effect.transform.localPosition = pos;
            });
            yield return null;
        }

        // Each card prefab is loaded and instantiated once, inactive, so its asset is loaded
        // before playback creates cards.
        ResourceSystem.Load("GUI/Battle/Prefabs/BattleCard", delegate(UnityEngine.Object prefab)
        {
            GameObject prefabObj = UnityEngine.Object.Instantiate(prefab) as GameObject;
            prefabObj.transform.parent = m_pobjBattleArea.transform;
            prefabObj.transform.localPosition = pos;
            prefabObj.SetActive(false);
        });
        yield return null;
        ResourceSystem.Load("GUI/Battle/Prefabs/WaitingCard", delegate(UnityEngine.Object prefab)
        {
            GameObject prefabObj = UnityEngine.Object.Instantiate(prefab) as GameObject;
            prefabObj.transform.parent = m_pobjBattleArea.transform;
            prefabObj.transform.localPosition = pos;
            prefabObj.SetActive(false);
        });
        yield return null;
    }

    /// <summary>
    /// Looks each effect name up with GameObject.Find, which finds only active objects and only one
    /// object per name, destroys it and then empties the set.
    /// </summary>
    private void DestroyPreLoadedEffects()
    {
        foreach (var pair in m_dictPreLoadEffects)
        {
            GameObject obj = GameObject.Find(pair.Key);
            if (obj != null)
            {
                GameObject.Destroy(obj);
            }
        }
        m_dictPreLoadEffects.Clear();
    }

    /// <summary>
    /// The button has two roles. After a decided, skippable battle it pauses playback and shows the
    /// result. Otherwise it submits the attacker's manual cards for the next round, but only in
    /// manual mode while a round is awaited.
    /// </summary>
    public void OnManualBattle()
    {
        RemindAttackEnd();
        if (IsBattleFinished && CanSkip)
        {
            m_pobjRecordPlayer.Pause();
            ShowResult();
        }
        else
        {
            if (!m_bManual || !m_bWaitingManual)
                return;
            PullWaitingCards();
            // Only Stage, StageCounter, Maze, FreeBattle and Dungeon have a round endpoint. For
            // other types nothing is sent, though the waiting flag is still cleared and the guide
            // event fires.
            if (m_eType == Type.Stage
                || m_eType == Type.StageCounter)
            {
                MapManualBattle(m_pobjAttacker.ManualCards);
            }
            else if (m_eType == Type.Maze)
            {
                MazeManualBattle(m_pobjAttacker.ManualCards);
            }
            else if (m_eType == Type.FreeBattle)
            {
                FreeBattleManualBattle(m_pobjAttacker.ManualCards);
            }
            else if (m_eType == Type.Dungeon)
            {
                DungeonManualBattle(m_pobjAttacker.ManualCards);
            }
            GuideSystem.Instance.OnEvent(GuideCondition.ClickButtonManualBattle, Wrapper);
        }
    }

    /// <summary>
    /// Switching to auto cannot be undone here. m_bManual goes false and the current cards are sent
    /// once with the manual flag 0. The waiting state is not required, and PullWaitingCards runs
    /// even when already in auto mode.
    /// </summary>
    public void OnAutoBattle()
    {
        PullWaitingCards();
        if (!m_bManual)
            return;
        m_bManual = false;
        if (m_eType == Type.Stage
            || m_eType == Type.StageCounter)
        {
            MapManualBattle(m_pobjAttacker.ManualCards);
        }
        else if (m_eType == Type.Maze)
        {
            MazeManualBattle(m_pobjAttacker.ManualCards);
        }
        else if (m_eType == Type.FreeBattle)
        {
            FreeBattleManualBattle(m_pobjAttacker.ManualCards);
        }
        else if (m_eType == Type.Dungeon)
        {
            DungeonManualBattle(m_pobjAttacker.ManualCards);
        }
        GuideSystem.Instance.OnEvent(GuideCondition.ClickButtonAutoBattle);
    }

    /// <summary>
    /// On Windows editor or player builds with the client's fake VIP flag and a level above 1, it
    /// only shows the result box. Otherwise it closes any open White_Dialog, drops guide "0" and
    /// all active guides, and leaves battle state. It also sets the completion flag, re-enables
    /// input, shows the SetNickUI layer, destroys this screen's layer, returns to main sound and
    /// logs an analytics event.
    /// </summary>
    public void SkipBattle()
    {
        if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (GameClient.Instance.m_bFakeVIP && UserData.Instance.Info != null && UserData.Instance.Info.Level > 1)
            {
                ShowResult();
                return;
            }
        }
    
        if (White_Dialog.s_White_Dialog != null)
            White_Dialog.s_White_Dialog.OnClick();

        GuideSystem.m_objGuidesData.Remove("0");
        GuideSystem.m_queActiveGuides.Clear();
        UserData.Instance.InBattle = false;
        MainInterface.s_IsCompletionFlash = true;
        UISystem.Instance.EnableControl(true);
        UISystem.Instance.ShowLayer(UISystem.Instance.m_dictLayers["SetNickUI"]);
        UISystem.Instance.DestroyLayer(UISystem.Instance.m_dictLayers["BattleGround"]);
        AudioSystem.PlayMainSound();

        Umeng.Analytics.Event("battledemo_click_pass");
    }

    
    
    /// <summary>
    /// Puts the shared speed back to 1x.
    /// </summary>
    public static void Reset()
    {
        s_iAcceleration = 1;
    }
    /// <summary>
    /// Static, so one speed value is shared by every battle screen and persists between battles.
    /// </summary>
    static private int s_iAcceleration = 1;
    /// <summary>
    /// Names of the preloaded effects, used as a set.
    /// </summary>
    private Dictionary<string, int> m_dictPreLoadEffects = new Dictionary<string, int>();

    /// <summary>
    /// Each click doubles the speed and wraps past 4 back to 1, so a player who has charged cycles
    /// 1, 2, 4, 1. Players who never charged are held to 1x below level 10, with the 2X message
    /// shown on every click. From level 10 they may use 2x, but the click from 2 to 4 shows the 4X
    /// message and drops back to 1.
    /// </summary>
    public void OnAccelerateClick()
    {
        s_iAcceleration *= 2;
        if (!UserData.Instance.Info.hadCharged)
        {
            if (UserData.Instance.Info.Level < 10)
            {
                s_iAcceleration = 1;
                UISystem.Instance.CreateScaleMessageBox(UISystem.Layer.Layer_MessageBox_Top, delegate(GameObject layer)
                {
                    Scalable_MsgBox msgBox2 = layer.GetComponent<Scalable_MsgBox>();
                    msgBox2.SetContentIDString("2X");
                });
                return;
            }
            else if (s_iAcceleration > 2)
            {             
                UISystem.Instance.CreateScaleMessageBox(UISystem.Layer.Layer_MessageBox_Top, delegate(GameObject layer)
                {
                    Scalable_MsgBox msgBox2 = layer.GetComponent<Scalable_MsgBox>();
                    msgBox2.SetContentIDString("4X");
                });
                s_iAcceleration = 1;
            }
        }
        if (s_iAcceleration > 4)
        {
            s_iAcceleration = 1;
        }
        UILabel label = m_pobjAccelerateButton.GetComponentInChildren<UILabel>();
        label.text = s_iAcceleration + "x";
        Time.timeScale = (float)s_iAcceleration;
    }

    /// <summary>
    /// Time.timeScale is global, so leaving the screen restores normal speed for whatever comes
    /// next.
    /// </summary>
    void OnDestroy()
    {
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Switches the manual button between its attack and next-round looks, and the next-round look
    /// also stops any pulse. In auto mode the call is refused with an error.
    /// </summary>
    public void ActiveManual(bool active)
    {
        if (!m_bManual)
        {
            DebugLog.LogError("Active manual in auto mode");
            return;
        }
        UISprite sprite = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
        if (active)
            sprite.spriteName = "battle_btn_attack";
        else
        {
            sprite.spriteName = "battle_btn_nextround";
            RemindAttackEnd();
        }
    }

    /// <summary>
    /// Called when playback of the current rounds ends. A decided battle goes to the result box;
    /// otherwise the screen waits for the player with the next-round button enabled.
    /// </summary>
    public void OnPlayerFinish()
    {
        m_n32Step++;

        if (IsBattleFinished)
        {
            ShowResult();
        
        }
        else
        {
            m_bWaitingManual = true;
        
            // The sprite name and enabled state are set before EjectWaitingCards, because it acts
            // only when the button is enabled and shows the next-round sprite.
            UISprite sprite = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
            sprite.spriteName = "battle_btn_nextround";
            RemindAttackEnd();
            m_pobjManualButton.isEnabled = true;

            EjectWaitingCards();
        }
    }

    public void OnLookClick()
    {

    }

    private void ShowCover(bool show)
    {
    }

    /// <summary>
    /// Turns on manual card operations in the record player only when the button is in its
    /// next-round state and the attacker has cards to eject. With zero such cards nothing changes.
    /// </summary>
    private void EjectWaitingCards()
    {
        UISprite sprite = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
        
        if (m_pobjManualButton.isEnabled && sprite.spriteName.Equals("battle_btn_nextround"))
        {
            List<Fighter.Card> needEjectCards = m_pobjAttacker.NeedEjectCards();
            if (needEjectCards.Count > 0)
            {
                ShowCover(true);
                m_pobjRecordPlayer.ActiveManualOp(true);
            }
        }
    }

    /// <summary>
    /// Undoes EjectWaitingCards and clears the waiting flag, so the current round can be submitted
    /// only once.
    /// </summary>
    private void PullWaitingCards()
    {
        m_bWaitingManual = false;

        ShowCover(false);
                                
        m_pobjRecordPlayer.ActiveManualOp(false);
    }

    /// <summary>
    /// Opens the result box, fills it by battle type and routes its callback to
    /// OnMessageBoxCallback.
    /// </summary>
    public void ShowResult()
    {
        UISystem.Instance.CreateMessageBox("CommonWindows/Battle_Result_MsgBox", delegate(GameObject layer)
        {
            Battle_Result_MsgBox msgBox = layer.GetComponent<Battle_Result_MsgBox>();
            // Journey and Dungeon call Init again below with their own mode, replacing this first
            // setup.
            msgBox.Init(IsAttackerWin, 1, m_strCurrentStageID);
            if (m_eType == Type.Stage || m_eType == Type.StageCounter)
            {
                // Stage awards arrive as strings such as Coins_120 or Exp_30 in three lists:
                // Bonus, FirstBonusWin and addBonus. Their numbers are summed by prefix, and other
                // entries are ignored. For Bonus [Coins_100, Exp_30] and FirstBonusWin [Coins_50],
                // the box shows 150 coins and 30 exp.
                int coins = 0, exp = 0;
                if (m_pobjResult["Bonus"] != null && m_pobjResult["Bonus"].Count > 0)
                {
                    for (int i = 0; i < m_pobjResult["Bonus"].Count; i++)
                    {
                        string bonus = m_pobjResult["Bonus"][i].ToString();
                        if (bonus.StartsWith("Coins"))
                        {
                            coins += int.Parse(bonus.Replace("Coins_", string.Empty));
                        }
                        else if (bonus.StartsWith("Exp"))
                        {
                            exp += int.Parse(bonus.Replace("Exp_", string.Empty));
                        }
                    }
                }
                if (m_pobjResult.Contains("FirstBonusWin") && m_pobjResult["FirstBonusWin"].Count > 0)
                {
                    for (int i = 0; i < m_pobjResult["FirstBonusWin"].Count; i++)
                    {
                        string bonus = m_pobjResult["FirstBonusWin"][i].ToString();
                        if (bonus.StartsWith("Coins"))
                        {
                            coins += int.Parse(bonus.Replace("Coins_", string.Empty));
                        }
                        else if (bonus.StartsWith("Exp"))
                        {
                            exp += int.Parse(bonus.Replace("Exp_", string.Empty));
                        }
                    }                    
                }
                if (m_pobjResult.Contains("addBonus") && m_pobjResult["addBonus"].Count > 0)
                {
                    for (int i = 0; i < m_pobjResult["addBonus"].Count; i++)
                    {
                        string bonus = m_pobjResult["addBonus"][i].ToString();
                        if (bonus.StartsWith("Coins"))
                        {
                            coins += int.Parse(bonus.Replace("Coins_", string.Empty));
                        }
                        else if (bonus.StartsWith("Exp"))
                        {
                            exp += int.Parse(bonus.Replace("Exp_", string.Empty));
                        }
                    }
                }
                msgBox.SetCoins(coins);
                msgBox.SetExp(exp);

                // Star is the next star level to earn: 1 for a stage with no saved record,
                // otherwise one more than the saved stars.
                var data = MapDataBase.Instance.GetStageData(m_strCurrentStageID);
                var stage = UserData.Instance.Stages.GetStage(m_strCurrentStageID);
                int Star = 0;
                if (stage == null)
                {
                    Star = 1;
                }
                else
                {
                    Star = stage.Star + 1;
                }
                
                
                // Counter stages, and stages whose stars are all earned (Star above LevelCount),
                // get the plain hint. Otherwise level Star - 1 supplies its achievement text with
                // the StarUp flag on a win, or its hint on a loss. With 2 saved stars out of 3,
                // that is level index 2.
                if ((stage != null && stage.hasCounter) || Star > data.LevelCount)
                    msgBox.SetHint("0");
                else
                    if (IsAttackerWin)
                        msgBox.SetCondition(data.GetLevel(Star - 1).AchievementText, int.Parse(m_pobjResult["StarUp"].ToString()) == 1);
                    else
                        msgBox.SetHint(data.GetLevel(Star - 1).Hint);
            }
            else if(m_eType == Type.Maze)
            {
                // Maze, rank, boss and thief results read coins and exp from ExtData's Award
                // object.
                msgBox.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                msgBox.SetExp(int.Parse(m_pobjResult["Award"]["Exp"].ToString()));
                msgBox.SetHint("0");
            }
            else if (m_eType == Type.FreeBattle || m_eType == Type.StageRecord)
            {
                msgBox.SetCoins(0);
                msgBox.SetExp(0);
                msgBox.SetHint("0");
            }
            else if (m_eType == Type.RankBattle)
            {
                msgBox.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                msgBox.SetExp(int.Parse(m_pobjResult["Award"]["Exp"].ToString()));
                msgBox.SetHint("0");
            }
            else if (m_eType == Type.Boss || m_eType == Type.Thief)
            {
                msgBox.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                msgBox.SetExp(int.Parse(m_pobjResult["Award"]["Exp"].ToString()));
                if (m_eType == Type.Boss)
                {
                    msgBox.SetHornor(int.Parse(m_pobjResult["Award"]["Honor"].ToString()));
                }
                else
                {
                    msgBox.SetHint("0");
                }
            }
            else if(m_eType == Type.Journey)
            {
                msgBox.Init(IsAttackerWin, 2);
                msgBox.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                msgBox.SetExp(0);
                msgBox.SetPoints(m_pobjResult["Award"]["attackPoint"].ToString());
                // A cooldown is shown only when mvpCDTime is not zero.
                if (int.Parse(m_pobjResult["Award"]["mvpCDTime"].ToString()) != 0)
                {
                    msgBox.SetT(int.Parse(m_pobjResult["Award"]["mvpCDTime"].ToString()));
                }
                msgBox.SetHint("0");
            }
            else if (m_eType == Type.Dungeon)
            {
                msgBox.Init(IsAttackerWin, 3);
                msgBox.SetCoins(int.Parse(m_pobjResult["Award"]["Coins"].ToString()));
                msgBox.SetExp(int.Parse(m_pobjResult["Award"]["Exp"].ToString()));
                msgBox.SetAnger(m_pobjResult["Award"]["Anger"].ToString());
                msgBox.SetHint("0");
            }
            else
            {
                msgBox.SetHint("0");
            }
            msgBox.SetCallback(OnMessageBoxCallback);
        });        
    }

    /// <summary>
    /// Ends the screen on every path. Main music is loaded and played, the screen is popped, battle
    /// state is cleared and memory is collected. The callback then receives the attacker-win flag
    /// and ExtData, and a close before any result reports false because the status is still -1.
    /// </summary>
    public void OnClose()
    {
        ResourceSystem.Load(AudioSystem.Sound_BGM_Main, delegate(UnityEngine.Object asset)
            {
                AudioSystem.PlayBGM(asset as AudioClip, AudioSystem.Sound_BGM_Main);
            }); 
        UISystem.Instance.Backward(gameObject);
        UserData.Instance.InBattle = false;
        GameClient.Instance.GC();
        if (m_pfuncCallback != null)
        {
            m_pfuncCallback(IsAttackerWin, m_pobjResult);
        }
    }

    /// <summary>
    /// Codes 0 and 1 close the screen. Any attacker win also requests the share status, whatever
    /// button was chosen.
    /// </summary>
    void OnMessageBoxCallback(int ret)
    {
        //0 continue 1 retry 2 more 3 level up 4 weixin get right
        //only on stage mode
        if (ret == 0 || ret == 1)
        {
            OnClose();
        }
        if (IsAttackerWin)
        {
            HttpClient.Instance.Request("weixinshare.php?", null, OnWeixinshare);
        }
    }

    /// <summary>
    /// Only a successful reply whose data serialises to false opens the share dialog.
    /// </summary>
    void OnWeixinshare(Response ret)
    {
        if (ret.Success)
        {
            DebugLog.Log("ret:"+ret.Data.ToJson());
            if (ret.Data.ToJson() == "true")
            { 
            }
            else if (ret.Data.ToJson() == "false")
            {
                showShare();
            }
            return;
        }
    }

    void OnWeixinGet(Response ret)
    {
        if (ret.Success && ret.Status == 1)
        {
        }
    }

    /// <summary>
    /// The share box appears only when none of the listed platform checks holds. Choosing option 4
    /// in it sends the set-share request.
    /// </summary>
    void showShare()
    {
        if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) ||
            GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91) ||
            GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk) ||
            GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP) ||
            GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91) ||
            GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
        {            
        }
        else{
            UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, delegate(GameObject layer)
            {
                SoftBlogMsgBox cbMsgBox = layer.GetComponent<SoftBlogMsgBox>();
                cbMsgBox.Init("weixinfenxiang3", new string[2], true, 1, "weixinfenxiang2");
                cbMsgBox.SetCallback(delegate(int ret)
                {
                    if (ret == 4)
                    {
                        HttpClient.Instance.Request("weixinshare.php?do=SetShare", null, OnWeixinGet);
                    }
                });
            });
        }
    }
    /// <summary>
    /// Pulses the manual button sprite's alpha between 1 and 0.3 in ping-pong with a 0.3 duration,
    /// and schedules RemindAttackEnd after four durations (1.2).
    /// </summary>
    public void RemindAttack()
    {
        UISprite sprite = m_pobjManualButton.tweenTarget.GetComponent<UISprite>();
        TweenAlpha tween = TweenAlpha.Begin(sprite.gameObject, 0.3f, 1.0f);
        tween.from = 1.0f;
        tween.to = 0.3f;
        tween.style = UITweener.Style.PingPong;
        GameClient.Instance.NextTick(RemindAttackEnd, tween.duration * 4);
    }

    /// <summary>
    /// Stops the pulse by forcing alpha back to 1 and disabling the tween if one exists. It is
    /// called before button changes so no half-faded sprite remains.
    /// </summary>
    private void RemindAttackEnd()
    {
        m_pobjManualButton.tweenTarget.GetComponent<UISprite>().alpha = 1.0f;
        TweenAlpha tween = m_pobjManualButton.tweenTarget.GetComponent<TweenAlpha>();
        if (tween != null)
        {
            tween.enabled = false;
        }
    }
}
