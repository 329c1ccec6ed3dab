/*
 * Keeps the signed-in player's server data in one persistent Unity component and refreshes each
 * part through its own HTTP request. Each reply handler replaces its cached object only when the
 * request succeeds, and then broadcasts the reply to the UI under a fixed message name. The
 * profile reply does more work: it shows level-up bonuses, sets per-account PlayerPrefs flags,
 * runs the analytics and pay setup once per session, and raises m_envGetUserInfo. The welfare
 * reply works out the charge flags and applies them through coroutines that wait until a profile
 * exists. A cool-time purchase first opens a priced confirm box, and only a confirmation sends the
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using LitJson;
using UnityEngine;

public class UserData : MonoBehaviour
{
    /// <summary>
    /// Chooses which price formula and which confirm handler RequestBuyTime wires into the message
    /// box.
    /// </summary>
    public enum ECoolTimeType
    {
        ThievesTime, 
        BossTime, 
        FreeBattle, 
        RankBattle, 
    }

    /// <summary>
    /// Cooldown seconds passed to the last RequestBuyTime. The Calculate methods read it when the
    /// box opens, and the thieves and boss confirm handlers read it again when they send the price.
    /// </summary>
    private int m_n32CoolTime;

    /// <summary>
    /// Raised at the end of each profile reply that is not dropped for battle, after the UI
    /// broadcast, whether or not the request succeeded.
    /// </summary>
    public event Callback m_envGetUserInfo;

    private static UserData _instance = null;
    
    private UserInfo m_pobjUserInfo;

    private UserStages m_pobjUserStage;

    private ThievesInfo m_pobjThievesInfo;

    private UserLegion m_pobjUserLegion;

    private LegionList m_objLegions;

    private UserCardGroups m_pobjCardGroups;

    private UserCards m_pobjCards;

    private UserRunes m_pobjRunes;

    private UserFriends m_pobjFriends;

    /// <summary>
    /// Seeded with the player's level by the first successful profile reply while still 0; Clear
    /// sets it back to 0.
    /// </summary>
    public int m_n32TagLevel_Card = 0;

    public int m_n32TagLevel_Rune = 0;

    /// <summary>
    /// Cache of textures keyed by file name; AddTexture keeps the first texture stored for a name.
    /// </summary>
    public Dictionary<string, Texture2D> m_objTextureData = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Real time of the most recent RequestUserInfo call; while it is still 0, UserInfoTimeout
    /// reports false.
    /// </summary>
    private float m_fRequestInfoTime = 0;
    /// <summary>
    /// Refresh interval in seconds, chosen at random on the first timeout check that passes the
    /// early exit, and kept after that.
    /// </summary>
    private float m_fRequestInfoInterval = 0;

    /// <summary>
    /// Makes the analytics and pay-center setup in OnAckUserinfo run only once per session; Clear
    /// resets it.
    /// </summary>
    private bool m_bHasSetUserInfo = false;

    /// <summary>
    /// While true, OnAckUserinfo drops profile replies entirely: no cache update, no broadcast, no
    /// event.
    /// </summary>
    private bool m_bInBattle = false;
    /// <summary>
    /// Keeps StartRequestUserInfo from scheduling a second repeating invoke; Clear resets it.
    /// </summary>
    private bool m_bInRepeating = false;

    /// <summary>
    /// A name that is already present keeps its existing texture, and the new one is ignored.
    /// </summary>
    public void AddTexture(string filename, Texture2D tex)
    {
        if (!m_objTextureData.ContainsKey(filename))
        {
            m_objTextureData.Add(filename, tex);
        }
    }

    public UserInfo Info
    {
        get { return m_pobjUserInfo; }
    }

    public UserStages Stages
    {
        get { return m_pobjUserStage; }
    }

    public ThievesInfo Thieves
    {
        get { return m_pobjThievesInfo; }
    }

    public UserLegion Legion
    {
        get { return m_pobjUserLegion; }
        // Both branches store the value as given, so assigning null clears the cached legion.
        set {
            if (null == value) {
                m_pobjUserLegion = null;
            } else {
                m_pobjUserLegion = value;
            }
        }
    }

    public LegionList Legions
    {
        get { return m_objLegions; }
    }

    public UserCardGroups CardGroup
    {
        get { return m_pobjCardGroups; }
    }

    public UserCards Cards
    {
        get { return m_pobjCards; }
    }

    public UserRunes Runes
    {
        get { return m_pobjRunes; }
    }

    public UserFriends Friends
    {
        get { return m_pobjFriends; }
    }

    /// <summary>
    /// True only when a profile exists, a request has been sent, and more real time than the
    /// interval has passed since that request. Example: a request at 100 s with a 720 s interval
    /// reports true after 820 s.
    /// </summary>
    public bool UserInfoTimeout
    {
        get {
            if (Info == null || m_fRequestInfoTime < 0.001f) {
                return false;
            }

            if (m_fRequestInfoInterval < 0.001f) {
                // Random.Next excludes its upper bound, so the interval is 600 to 899 whole
                // seconds. Once set it is never below 600, so this branch runs again only if the
                // field is reset.
                System.Random rand = new System.Random();
                m_fRequestInfoInterval = rand.Next(10 * 60, 15 * 60) * 1.0f;
            }

            return (Time.realtimeSinceStartup - m_fRequestInfoTime > m_fRequestInfoInterval);
        }
    }
    /// <summary>
    /// Applies the same change to the card groups and to the full card list so both stay in step; a
    /// list that has not been loaded is skipped.
    /// </summary>
    public void UpdateCard(string id, int level, int exp)
    {
        if (m_pobjCardGroups != null) {
            m_pobjCardGroups.UpdateCard(id, level, exp);
        }
        if (m_pobjCards != null) {
            m_pobjCards.UpdateCard(id, level, exp);
        }
    }

    public void UpdateCard(string id, string skillid)
    {
        if (m_pobjCardGroups != null) {
            m_pobjCardGroups.UpdateCard(id, skillid);
        }
        if (m_pobjCards != null) {
            m_pobjCards.UpdateCard(id, skillid);
        }
    }

    /// <summary>
    /// Rune changes go to the card groups and to the rune list, not to the card list.
    /// </summary>
    public void UpdateRune(string id, int level, int exp)
    {
        if (m_pobjCardGroups != null) {
            m_pobjCardGroups.UpdateRune(id, level, exp);
        }
        if (m_pobjRunes != null) {
            m_pobjRunes.UpdateRune(id, level, exp);
        }
    }

    public bool InBattle {
        get { return m_bInBattle; }
        set { m_bInBattle = value; }
    }

    /// <summary>
    /// Instance finds or creates the singleton. Any other UserData that wakes up destroys its own
    /// GameObject at once, so only one copy survives.
    /// </summary>
    void Awake()
    {
        if (UserData.Instance != this)
        {
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Created lazily. It uses an existing component in the scene if there is one, otherwise a new
    /// GameObject. Either way the object is renamed "UserData" and kept across scene loads.
    /// </summary>
    public static UserData Instance
    {
        get
        {
            if (UserData._instance == null)
            {
                UserData._instance = FindObjectOfType(typeof (UserData)) as UserData;
                if (UserData._instance == null)
                {
                    GameObject go = new GameObject();
                    UserData._instance = go.AddComponent<UserData>();
                }

                UserData._instance.gameObject.name = "UserData";
                DontDestroyOnLoad(UserData._instance.gameObject);
            }

            return UserData._instance;
        }
    }

    /// <summary>
    /// Refreshes the profile every 300 s, with the first call 300 s from now, so nothing is fetched
    /// right away.
    /// </summary>
    public void StartRequestUserInfo()
    {
        if (m_bInRepeating) {
            return;
        }

        m_bInRepeating = true;
        InvokeRepeating("RequestUserInfo", 300.0f, 300.0f);
    }

    /// <summary>
    /// Pushes profile changes to listeners on any frame where the profile is marked dirty.
    /// </summary>
    void Update()
    {
        if (Instance.Info != null && Instance.Info.Dirty)
        {
            Instance.Info.Broadcast();
        }
    }

	/// <summary>
	/// Goes through Request2 and Response2, a different request path from the other fetches here.
	/// </summary>
	public void ResuestPlayGroundState()
	{
        HttpClient.Instance.Request2("login.php?do=getGameStat", null, OnGetPlayGroundStatus);
	}

    /// <summary>
    /// Stamps the time before sending, so UserInfoTimeout counts from the send and not from the
    /// reply.
    /// </summary>
    public void RequestUserInfo()
    {
        m_fRequestInfoTime = Time.realtimeSinceStartup;

        WWWForm rawData = new WWWForm();
        rawData.AddField("hallOpen", "true");
        HttpClient.Instance.Request("user.php?do=GetUserinfo&OpenCardChip=1", rawData, OnAckUserinfo);

    }

    public void RequestUserStage()
    {
        HttpClient.Instance.Request("mapstage.php?do=GetUserMapStages", null, OnAckUserStage);
    }

    public void RequestThieves()
    {
        HttpClient.Instance.Request("arena.php?do=GetThieves", null, OnAckThieves);
    }

    public void RequestLegion()
    {
        HttpClient.Instance.Request("legion.php?do=GetUserLegion", null, OnAckUserLegion);
    }

    public void RequestUserCardGroup()
    {
        HttpClient.Instance.Request("card.php?do=GetCardGroup", null, OnAckUserCardGroup);
    }

    public void RequestUserCards()
    {
        HttpClient.Instance.Request("card.php?do=GetUserCards", null, OnAckUserCards);
    }

    public void RequestUserRunes()
    {
        HttpClient.Instance.Request("rune.php?do=GetUserRunes", null, OnAckUserRunes);
    }

    public void RequestFriendList()
    {
        HttpClient.Instance.Request("friend.php?do=GetFriends", null, OnAckUserFriends);
    }

    public void RequestWelfare()
    {
        HttpClient.Instance.Request("shop.php?do=GetWelfare", null, OnAckGetWelfare);
    }

    public void RequestHideAvatar()
    {
        WWWForm rawData = new WWWForm();
        rawData.AddField("isHide", UserSettings.ShowVIPAvatar ? 0 : 1);
        HttpClient.Instance.Request("vip.php?do=HideAvatar", rawData, OnAckHideAvatar);
    }

    /// <summary>
    /// The offset comes from a 1-based page number: page 3 with amount 10 sends Start 20 and Amount
    /// 10.
    /// </summary>
    public void RequestLegionList()
    {
        WWWForm rawData = new WWWForm();
        rawData.AddField("Start", ((Singleton<LegionsOp>.Instance.m_n32CurListPage - 1) * Singleton<LegionsOp>.Instance.m_n32GetAmount).ToString());
        rawData.AddField("Amount", Singleton<LegionsOp>.Instance.m_n32GetAmount.ToString());
        HttpClient.Instance.Request("legion.php?do=GetLegions", rawData, OnAckLegionList);
    }
	/// <summary>
	/// Unlike the other handlers, a failed reply is not broadcast here.
	/// </summary>
	void OnGetPlayGroundStatus(Response2 res)
	{
        if (false == res.Success) return;
        UISystem.Instance.BroadcastMessage("OnGetPlayGround", res);
	}
    /// <summary>
    /// Stores the cooldown, then opens the confirm box. The box callback picks the confirm handler
    /// and price by type and passes the price to Init as its single parameter.
    /// </summary>
    public void RequestBuyTime(ECoolTimeType type, int time) {
        m_n32CoolTime = time;
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_Buy_MsgBox", (GameObject layer) => {
            var mb = layer.GetComponent<Agree_Cancel_Buy_MsgBox>();
            string[] param = new string[1];
            switch (type) {
                case ECoolTimeType.ThievesTime: mb.SetCallback(OnConfirmBuyThievesTime); 
                    param[0] = CalculateThievesCash(); 
                    break;
                case ECoolTimeType.BossTime: mb.SetCallback(OnConfirmBuyBossTime);
                    param[0] = CalculateBossCash();
                    break;
                case ECoolTimeType.FreeBattle: mb.SetCallback(OnConfirmBuyFreeBattleTime);
                    param[0] = CalculateFreeBattleCash();
                    break;
                case ECoolTimeType.RankBattle: mb.SetCallback(OnConfirmBuyRankBattleTime);
                    param[0] = CalculateRankBattleCash();
                    break;
            }
            mb.Init("clearCoolTime", param);
        });
    }

    /// <summary>
    /// On failure the previous list is kept. The broadcast always happens, so the UI also sees
    /// failures.
    /// </summary>
    private void OnAckLegionList(Response ret)
    {
        if (ret.Success)
        {
            m_objLegions = new LegionList(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetLegionList", ret);
    }

    /// <summary>
    /// Rebuilds the profile from the reply, compares it with the previous one for level-ups, then
    /// does the per-account and once-per-session setup.
    /// </summary>
    private void OnAckUserinfo(Response ret)
    {
        if (InBattle) return;
        
        if (ret.Success)
        {
            // The old profile is kept to detect a level change and to carry over the charge flags.
            // The welfare handler sets those flags, and this rebuild would otherwise lose them.
            UserInfo oldInfo = m_pobjUserInfo;
            m_pobjUserInfo = new UserInfo(ret.Data);
            // 升级奖励
            if (oldInfo != null) {
                m_pobjUserInfo.hadCharged = oldInfo.hadCharged;
                m_pobjUserInfo.hadDailyCharged = oldInfo.hadDailyCharged;
                m_pobjUserInfo.hadDailyChargedNum = oldInfo.hadDailyChargedNum;
                if (oldInfo.Level != Info.Level) {
                    // The bonus code is "Lvup_<leadership gain>_<HP gain>", plus "_<friend cap
                    // gain>" when the cap grew. Example: leadership 50 to 55, HP 1000 to 1100 and
                    // friends 20 to 25 gives "Lvup_5_100_5".
                    string bonus = "Lvup_" + (Info.LeaderShip - oldInfo.LeaderShip).ToString() + "_" + (Info.HP - oldInfo.HP).ToString();
                    if (Info.FriendCountMax > oldInfo.FriendCountMax)
                    {
                        bonus = bonus + "_" + (Info.FriendCountMax - oldInfo.FriendCountMax).ToString();
                    }

                    BonusShow.AddBonus(bonus);
                    BonusShow.Show(UISystem.Layer.Layer_MessageBox_High, LevelCallback);
                    // 升级通知
                    Umeng.GA.SetUserLevel(Info.Level.ToString());
                }
            }
            // Receives null on the first profile fetch after a Clear.
            PopUserSignAward.SignAward(oldInfo);

            // The keys are prefixed with the UID, so several accounts on one device keep separate
            // values.
            PlayerPrefs.SetString(m_pobjUserInfo.UID + "_LastGetUserInfo", DateTime.Now.ToString());
            PlayerPrefs.SetString(m_pobjUserInfo.UID + "LoginTimes", Info.LoginTimes.ToString());
            // int.Parse throws if VipLevel is not numeric. VIP 4 or higher turns the avatar
            // setting on only once per UID, so a player's later change is not overwritten.
            if (int.Parse(m_pobjUserInfo.VipLevel) >= 4 && !PlayerPrefs.HasKey(m_pobjUserInfo.UID + "_SetAvatarFirstTime")) {
                UserSettings.ShowVIPAvatar = true;
                PlayerPrefs.SetInt(m_pobjUserInfo.UID + "_SetAvatarFirstTime", 1);
            }
            // The same once-per-UID rule turns AutoBoss on at VIP 7 or higher.
            if (int.Parse(m_pobjUserInfo.VipLevel) >= 7 && !PlayerPrefs.HasKey(m_pobjUserInfo.UID + "_SetAutoBossFirstTime")) {
                UserSettings.AutoBoss = true;
                PlayerPrefs.SetInt(m_pobjUserInfo.UID + "_SetAutoBossFirstTime", 1);
            }
            PlayerPrefs.Save();
            // Both tag levels are seeded together, keyed on the card tag alone.
            if (m_n32TagLevel_Card == 0) {
                m_n32TagLevel_Card = Info.Level;         
                m_n32TagLevel_Rune = Info.Level;         
            }
            if (!m_bHasSetUserInfo) {
                m_bHasSetUserInfo = true;
                // 设置用户信息
                Umeng.GA.SetUserInfo(m_pobjUserInfo.UID, (Umeng.GA.Gender)(m_pobjUserInfo.Sex + 1), 0, GameClient.Instance.m_strUmengChannel);

                string username = Instance.Info.UID;
                string nickname = Instance.Info.UserName;
                string gameServer = GameClient.Instance.m_strHost;
                // The host is escaped with Uri.EscapeDataString before it is passed to the pay
                // center.
                gameServer = Uri.EscapeDataString(gameServer);

                string mac = GameClient.Instance.m_deviceMac;

                // The pay center is set up only for these two channel strings when isSpp is set;
                // any other channel skips it.
                if (GameClient.Instance.isSpp
                    && GameClient.Instance.m_strUmengChannel == "App Store") {
                    MiniPlugin.InitPayCenter("HY-IPHONE-CHS", username, nickname, mac, "CHS", gameServer);
                }
                else if (GameClient.Instance.isSpp 
                    && GameClient.Instance.m_strUmengChannel == "App Store EN") {
                    MiniPlugin.InitPayCenter("HY-IPHONE-EN", username, nickname, mac, "EN", gameServer);
                }
            }

            // Levels below 2 are reported on every refresh; higher levels are reported only when
            // the level changes above.
            if (Info.Level < 2){
                Umeng.GA.SetUserLevel(Info.Level.ToString());
            }
        }

        // Broadcast even when the request failed, so listeners must check the response.
        UISystem.Instance.BroadcastMessage("OnGetUserInfo", ret);

        if (null != m_envGetUserInfo)
        {
            m_envGetUserInfo();
        }
    }

    /// <summary>
    /// Passed to BonusShow.Show; it reports a level-up event to the guide system and ignores its
    /// argument.
    /// </summary>
    void LevelCallback(int ret)
    {
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.UserLevelUP);
    }

    private void OnAckThieves(Response ret)
    {
        if (ret.Success)
        {
            m_pobjThievesInfo = new ThievesInfo(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetThieves", ret);
    }

    private void OnAckUserStage(Response ret)
    {
        if (ret.Success)
        {
            m_pobjUserStage = new UserStages(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserStage", ret);
    }

    private void OnAckUserLegion(Response ret)
    {
        if (ret.Success)
        {
            m_pobjUserLegion = new UserLegion(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserLegion", ret);
    }

    private void OnAckUserCardGroup(Response ret)
    {
        if (ret.Success)
        {
            m_pobjCardGroups = new UserCardGroups(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserCardGroup", ret);
    }

    private void OnAckUserCards(Response ret)
    {
        if (ret.Success)
        {
            m_pobjCards = new UserCards(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserCards", ret);
    }

    private void OnAckUserRunes(Response ret)
    {
        if (ret.Success)
        {
            m_pobjRunes = new UserRunes(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserRunes", ret);
    }

    private void OnAckUserFriends(Response ret)
    {
        if (ret.Success)
        {
            m_pobjFriends = new UserFriends(ret.Data);
        }

        UISystem.Instance.BroadcastMessage("OnGetUserFriends", ret);
    }

    /// <summary>
    /// Network errors and failed replies are ignored. Otherwise the handler derives the
    /// total-charge and daily-charge flags and, on the two TXWY platforms, the welfare markers.
    /// </summary>
    public void OnAckGetWelfare(Response ret)
    {
        if (ret.NetError || ! ret.Success)
            return;

        // The MainInterface markers are set only if such an object exists in the scene.
        MainInterface mainInterface = Instance == null ? null : FindObjectOfType(typeof(MainInterface)) as MainInterface;
        bool bCharged = true;
        JsonData payWelfare = ret.Data["PayWelfare"];
        JsonData levelWelfare = ret.Data["LevelWelfare"];
        // 7日充值
        bool dailyCharged = true;
        JsonData dailyCharge = null;
        string payCount = null;
        if (ret.Data.Contains("DailyFirstPay")) {
            //判断当前可领取的状态
            dailyCharge = ret.Data["DailyFirstPay"];
            // Only when string.Compare returns exactly 1 is the day marked uncharged, with
            // payCount set to 7 minus PayCount; for example, PayCount 3 gives "4". Otherwise
            // payCount stays null.
            if (string.Compare(dailyCharge["Status"].ToJson(), GameConst.canGetWelfareNext) == 1) {
                dailyCharged = false;
                payCount = (7 - int.Parse(dailyCharge["PayCount"].ToString())).ToString();
            }
        }


        // Pay welfare is flagged when any entry has Get equal to 1. Level welfare is flagged when
        // an entry with no Get field has a Level at or below the player's level.
        if (mainInterface != null && (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.TXWY) || GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY)))
        {
            for (int i = 0; i < payWelfare.Count; i++)
            {
                if (payWelfare[i]["Get"].Equals(new JsonData(1)))
                {
                    mainInterface.m_bGetPayWelfare = true;

                }
            }
            for (int i = 0; i < levelWelfare.Count; i++)
            {
                if (!levelWelfare[i].Contains("Get") && int.Parse(levelWelfare[i]["Level"].ToString()) <= Instance.Info.Level)
                {
                    mainInterface.m_bGetLevelWelfare = true;
                }
            }
        }

        // bCharged becomes false only when the first entry with Id 1001 has Get 0. If no such
        // entry exists, bCharged stays true.
        for (int i = 0; i < payWelfare.Count; i++)
        {
            if (payWelfare[i]["Id"].Equals(new JsonData(1001)))
            {
                if (payWelfare[i]["Get"].Equals(new JsonData(0)))
                {
                    bCharged = false;
                }
                break;
            }
        }
        // Coroutines are used because this reply can arrive before any profile; each one waits
        // frame by frame until the profile is loaded.
        StartCoroutine( setChargedInfo( bCharged, delegate() {
            UISystem.Instance.BroadcastMessage("OnChargeChanged");
        }) );
        StartCoroutine( setDailyChargedInfo( dailyCharged, payCount, delegate() {
            UISystem.Instance.BroadcastMessage("OnDailyChargeChanged");
        }) );
    }

    /// <summary>
    /// Updates the flag and count and calls the callback only when the flag changes, so repeated
    /// identical replies do not rebroadcast.
    /// </summary>
    private IEnumerator setDailyChargedInfo(bool charged, string num, Callback cb)
    {
        while (m_pobjUserInfo == null) {
            yield return null;
        }
        
        if(charged != m_pobjUserInfo.hadDailyCharged) {
            m_pobjUserInfo.hadDailyCharged = charged;
            m_pobjUserInfo.hadDailyChargedNum = num;
            if (cb != null) cb();
        }
    }
    /// <summary>
    /// Same wait-then-apply-on-change rule as the daily version, for the total-charge flag.
    /// </summary>
    private IEnumerator setChargedInfo(bool charged, Callback cb) 
    {
        while (m_pobjUserInfo == null) {
            yield return null;
        }
        
        if(charged != m_pobjUserInfo.hadCharged) {
            m_pobjUserInfo.hadCharged = charged;
            if (cb != null) cb();
        }
    }

    private void OnAckHideAvatar(Response ret) {
        if (ret.NetError || !ret.Success) return;
        DebugLog.Log(ret.ToJson());
    }

    /// <summary>
    /// Costs 5 for each started 600 s block. Example: 1300 s is 2 full blocks plus a remainder, so
    /// 3 blocks give "15"; 0 s gives "0".
    /// </summary>
    private string CalculateThievesCash() {
        int time = m_n32CoolTime / 600;
        time += (m_n32CoolTime % 600) <= 0 ? 0 : 1;
        return (time * 5).ToString();
    }

    /// <summary>
    /// Only a result of 1 sends the purchase, and the price is recomputed from the stored cooldown.
    /// </summary>
    private void OnConfirmBuyThievesTime(int ret) {
        if (ret == 1) {
            WWWForm rawData = new WWWForm();
            rawData.AddField("Cash", CalculateThievesCash());
            HttpClient.Instance.Request("arena.php?do=BuyThievesTime", rawData, OnAckBuyThievesTime);
        }
    }
    /// <summary>
    /// Deducts the Cash amount the server reports, not the amount that was sent.
    /// </summary>
    private void OnAckBuyThievesTime(Response ret) {
        if (ret.Success) {
            int cash = System.Int32.Parse(ret.Data["Cash"].ToString());
            Instance.Info.Cash -= cash;
        }

        UISystem.Instance.BroadcastMessage("OnBuyThievesTime", ret);
    }

    /// <summary>
    /// Costs 10 for each started minute; for example, 61 s counts as 2 minutes and gives "20".
    /// </summary>
    private string CalculateBossCash() {
        int time = m_n32CoolTime / 60;
        time += (m_n32CoolTime % 60) <= 0 ? 0 : 1;
        return (time * 10).ToString();
    }

    private void OnConfirmBuyBossTime(int ret) {
        if (ret == 1) {
            WWWForm rawData = new WWWForm();
            rawData.AddField("Cash", CalculateBossCash());
            HttpClient.Instance.Request("boss.php?do=BuyTime", rawData, OnAckBuyBossTime);
        }
    }

    /// <summary>
    /// On success it also broadcasts OnAutoBoss before OnBuyBossTime.
    /// </summary>
    private void OnAckBuyBossTime(Response ret) {
        if (ret.Success) {
            int cash = int.Parse(ret.Data["Cash"].ToString());
            Instance.Info.Cash -= cash;
            UISystem.Instance.BroadcastMessage ("OnAutoBoss");
        }
        UISystem.Instance.BroadcastMessage("OnBuyBossTime", ret);
    }

    /// <summary>
    /// Costs 5 for each started minute; for example, 120 s gives "10".
    /// </summary>
    private string CalculateFreeBattleCash() {
        int time = m_n32CoolTime / 60;
        time += (m_n32CoolTime % 60) <= 0 ? 0 : 1;
        return (time * 5).ToString();
    }
    /// <summary>
    /// Sends no Cash field, and its reply handler does not change the local cash.
    /// </summary>
    private void OnConfirmBuyFreeBattleTime(int ret) {
        if (ret == 1) {
            HttpClient.Instance.Request("arena.php?do=BuyFreeTime", null, OnAckBuyFreeBattleTime);
        }
    }
    private void OnAckBuyFreeBattleTime(Response res) {
        UISystem.Instance.BroadcastMessage("OnBuyFreeBattleTime", res);
    }
    /// <summary>
    /// Costs 1 for each started minute; for example, 90 s gives "2".
    /// </summary>
    private string CalculateRankBattleCash() {
        int time = m_n32CoolTime / 60;
        time += (m_n32CoolTime % 60) <= 0 ? 0 : 1;
        return time.ToString();
    }
    private void OnConfirmBuyRankBattleTime(int ret) {
        if (ret == 1) {
            HttpClient.Instance.Request("arena.php?do=BuyTime", null, OnAckBuyRankBattleTime);
        }
    }
    private void OnAckBuyRankBattleTime(Response res) {
        UISystem.Instance.BroadcastMessage("OnBuyRankBattleTime", res);
    }

    /// <summary>
    /// Cancels the repeating refresh so StartRequestUserInfo can schedule it again, clears every
    /// cached object and the session flags, resets legion paging to page 1 with 10 per page, and
    /// clears the SDK cookie. It does not touch the texture cache, InBattle or the refresh timing
    /// fields.
    /// </summary>
    public void Clear()
    {
        CancelInvoke("RequestUserInfo");
        m_bInRepeating = false;
        m_pobjUserInfo = null;
        m_pobjUserStage = null;
        m_pobjThievesInfo = null;
        m_pobjUserLegion = null;
        m_objLegions = null;
        m_pobjCardGroups = null;
        m_pobjCards = null;
        m_pobjRunes = null;
        m_pobjFriends = null;
        m_bHasSetUserInfo = false;
        m_n32TagLevel_Card = 0;
        m_n32TagLevel_Rune = 0;
        Singleton<LegionsOp>.Instance.m_n32CurListPage = 1;
        Singleton<LegionsOp>.Instance.m_n32GetAmount = 10;
        Singleton<RenbemexSDK>.Instance.ClearCookie();
    }
}
