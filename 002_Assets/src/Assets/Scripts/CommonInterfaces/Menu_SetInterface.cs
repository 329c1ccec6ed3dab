/*
 * Drives the settings window. On load it shows the player's head image and sets each toggle's
 * sprite and open/close label from UserSettings and AudioSystem. It then shows or hides the
 * account buttons by language, master platform and VIP level. Each toggle handler flips its
 * setting and redraws its own sprite and label with the same names used at load. Account actions
 * create child overlays under this window and keep them in fields. The back handler closes those
 * overlays one at a time, and only when none is open does it upload the chosen avatar and leave
 * the window.
 */
using UnityEngine;
using LitJson;

public class Menu_SetInterface : MonoBehaviour {

    //
    //初始化
    //
    private void OnRefresh() {

        // Picks the Facebook sprite again from the current bind state; for other languages OnLoad
        // keeps that panel hidden, so nothing is refreshed.
        if (GameClient.Instance.m_strLanguage == "en") {
            UpdateFacebookTex();
        }
    }
    private void OnLoad(UISystem.LoadOperation op) {

        // For English, every StringIDLabel under this window is resized: the one named label_title
        // keeps its size, the one named title gets 40x40 and all others get 30x30.
        if (GameClient.Instance.m_strLanguage == "en") {
            StringIDLabel[] labels = gameObject.transform.GetComponentsInChildren<StringIDLabel>();
            foreach (StringIDLabel label in labels)
            {
                if (label.name == "label_title")
                {
                    continue;
                }
                else if (label.name == "title")
                {
                    label.FontSize = new Vector2(40, 40);
                }
                else
                {
                    label.FontSize = new Vector2(30, 30);
                }
            }
        }

        // Loads the head image for the stored avatar and sex; the callback assigns it, and an
        // asset that is not a Texture becomes null through the as cast.
        ResourceSystem.Load(Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()),
            delegate(Object asset) {
            m_uiTexHeader.mainTexture = asset as Texture;
        });

        // Every toggle below uses the sprite pair setting_on/setting_off and the string IDs
        // open/close, the same names its click handler writes further down.
        if (UserSettings.WifiOn)
        {
            m_pobjWifiOn.spriteName = "setting_on";
            m_strWifiSwitch.stringID = "open";
        }
        else
        {
            m_pobjWifiOn.spriteName = "setting_off";
            m_strWifiSwitch.stringID = "close";
        }

        if (UserSettings.OptimizationOn)
        {
            m_pobjOptimizationOn.spriteName = "setting_on";
            m_strOptimizationSwitch.stringID = "open";
        }
        else
        {
            m_pobjOptimizationOn.spriteName = "setting_off";
            m_strOptimizationSwitch.stringID = "close";
        }

        // Sound is one switch for both channels. Any BGM volume above zero counts as on and both
        // volumes are set to full, so a stored 0.4 becomes 1.0 for music and effects; zero mutes
        // both.
        if (AudioSystem.BGMVolume > 0.0f)
        {
            m_pobjBGMOn.spriteName = "setting_on";
            m_strSoundSwitch.stringID = "open";
            AudioSystem.BGMVolume = 1.0f;
            AudioSystem.SFXVolume = 1.0f;
        }
        else
        {
            m_pobjBGMOn.spriteName = "setting_off";
            m_strSoundSwitch.stringID = "close";
            AudioSystem.BGMVolume = 0.0f;
            AudioSystem.SFXVolume = 0.0f;
        }

        if (UserSettings.AutoBattle)
        {
            m_pobjAutoBattleOn.spriteName = "setting_on";
            m_strAutoBossSwitch.stringID = "open";
        }
        else
        {
            m_pobjAutoBattleOn.spriteName = "setting_off";
            m_strAutoBossSwitch.stringID = "close";
        }

        if (UserSettings.NotificationOn)
        {
            m_pobjNotificationOn.spriteName = "setting_on";
            m_strNotificationSwitch.stringID = "open";
        }
        else
        {
            m_pobjNotificationOn.spriteName = "setting_off";
            m_strNotificationSwitch.stringID = "close";
        }

        if (UserSettings.AutoBoss)
        {
            m_pobjBossOn.spriteName = "setting_on";
            m_strBossSwitch.stringID = "open";
        }
        else
        {
            m_pobjBossOn.spriteName = "setting_off";
            m_strBossSwitch.stringID = "close";
        }

        // Chooses which change-head entry is shown from LanguageSystem's current language: chs, en
        // and cht use the Chs object, and any other language uses the plain one; the Chs nickname
        // object is hidden in every branch.
        if (Singleton<LanguageSystem>.Instance.CurrentLanguage == "chs" || Singleton<LanguageSystem>.Instance.CurrentLanguage == "en")
        {
            m_objChangeNickNameChs.SetActive(false);
            m_objChangeHeadChs.SetActive(true);
            m_objChangeHead.SetActive(false);
        }
        else if (Singleton<LanguageSystem>.Instance.CurrentLanguage == "cht")
        {
            m_objChangeNickNameChs.SetActive(false);
            m_objChangeHeadChs.SetActive(true);
            m_objChangeHead.SetActive(false);
        }
        else
        {
            m_objChangeNickNameChs.SetActive(false);
            m_objChangeHeadChs.SetActive(false);
            m_objChangeHead.SetActive(true);
        }
        // For a master-platform login, password change and account binding are hidden. The
        // user-center button shows only when one of the five listed platforms is present, the same
        // five that OnClickUserCenter tests.
        if (GameClient.Instance.isMaster)
        {
            m_objChangePwdBtn.SetActive(false);
            m_objBindAccountBtn.SetActive(false);
            bool show = GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY) ||
            GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP) ||
            GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY) ||
            GameClient.Instance.hasPlatform(GameClient.MasterPlatform.As)||
            GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Xy);
            m_objUserCenterBtn.SetActive(show);
        }
        // The Facebook panel is hidden through the sprite's parent object, so the whole group goes
        // for non-English languages.
        if (GameClient.Instance.m_strLanguage != "en") {
            m_pobjBGFacebook.transform.parent.gameObject.SetActive (false);
        } else {
            UpdateFacebookTex();
        }

        // VipLevel is a string, and int.Parse throws on a non-numeric value. The boss setting
        // shows from level 7 up, e.g. "7" shows it and "6" hides it.
        if (int.Parse(UserData.Instance.Info.VipLevel) >= 7)
        {
            m_settingBoss.SetActive(true);
        }
        else
        {
            m_settingBoss.SetActive(false);
        }
        // Reports to UISystem that loading has finished, after every widget above has been set.
        UISystem.Instance.OnLoadOK(gameObject);
    }

    //
    // 选择头像
    //
    public void Select(string cardid) {
        // Shows the chosen card head at once and stores the choice only in the local UserData; the
        // server gets it when OnRetrun posts Avatar on leaving.
        ResourceSystem.Load(Common.GetCardHeadPath(cardid, UserData.Instance.Info.Sex.ToString()),
            delegate(Object asset)
            {
                m_uiTexHeader.mainTexture = asset as Texture;
            });
        UserData.Instance.Info.Avatar = cardid;
    }


    //
    // 点击修改头像
    //
    private void OnClickChangeHeader() {
        // Each click creates a fresh overlay and stores it in m_objHeadersSet, which DeleteHeader
        // and OnRetrun later destroy.
        m_objHeadersSet = Instantiate(m_objHeadersSetPrefab) as GameObject;
        m_objHeadersSet.transform.parent = gameObject.transform;
        m_objHeadersSet.transform.localScale = Vector3.one;
        m_objHeadersSet.transform.localPosition = new Vector3(0, 0, -10);

        m_objHeadersSet.GetComponent<HeadersInterface>().Init(gameObject);
    }
    //
    // 删除头像
    //
    private void DeleteHeader() {
        // Unity's bool test on an object is also false for an already destroyed object, so this
        // skips both null and destroyed overlays.
        if (m_objHeadersSet) {
            Destroy(m_objHeadersSet);
            m_objHeadersSet = null;
        }
    }
    //
    // 点击修改角色名
    //
    private void OnClickChangeNickName() {
        // Unlike the other overlays, the nickname overlay sits at (-100, 100, -25) and its Init
        // gets no reference to this window.
        m_objChangeName = Instantiate(m_objChangeNamePrefab) as GameObject;
        m_objChangeName.transform.parent = gameObject.transform;
        m_objChangeName.transform.localScale = Vector3.one;
        m_objChangeName.transform.localPosition = new Vector3(-100, 100, -25);
      
        m_objChangeName.GetComponent<ChangeNickNameInterface>().Init();
    }
    //
    // 点击修改密码
    //
    private void OnClickChangePwd() {
        // Kept in m_objChangePwd so that OnRetrun can close it before leaving the window.
        m_objChangePwd = Instantiate(m_objChangePwdPrefab) as GameObject;
        m_objChangePwd.transform.parent = gameObject.transform;
        m_objChangePwd.transform.localScale = Vector3.one;
        m_objChangePwd.transform.localPosition = new Vector3(0, 0, -10);

        m_objChangePwd.GetComponent<ChangePwdPrefab>().Init(gameObject);
    }
    //
    // 点击绑定账号
    //
    private void OnClickBindAccount() {
        // Kept in m_objBindAccount so that OnRetrun can close it before leaving the window.
        m_objBindAccount = Instantiate(m_objBindAccountPrefab) as GameObject;
        m_objBindAccount.transform.parent = gameObject.transform;
        m_objBindAccount.transform.localScale = Vector3.one;
        m_objBindAccount.transform.localPosition = new Vector3(0, 0, -10);

        m_objBindAccount.GetComponent<BindAccountPrefab>().Init(gameObject);
    }
    //
    // 点击邀请码
    //
    private void OnClickInviteCode() {
        // Kept in m_objInviteCode so that OnRetrun can close it before leaving the window.
        m_objInviteCode = Instantiate(m_objInviteCodePrefab) as GameObject;
        m_objInviteCode.transform.parent = gameObject.transform;
        m_objInviteCode.transform.localScale = Vector3.one;
        m_objInviteCode.transform.localPosition = new Vector3(0, 0, -10);

        m_objInviteCode.GetComponent<InviteCodePrefab>().Init(gameObject);
    }
    //
    // 点击帐户中心
    //
    private void OnClickUserCenter() {
        // Tests the platforms in the same order as the visibility check in OnLoad; the first match
        // wins, and with none present the click does nothing.
        if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.KY))
        {
            KYPlugin.showSetAccountView();
        }
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP))
        {
            PpPluginSdk.showCenter();
        }
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_TXWY))
        {
            // This platform's center is given the game server ID, the player's nickname and the
            // client version.
            TxwySDKIOS.showCenterView(UserPassportData.GameServerID, UserData.Instance.Info.NickName, GameClient.Instance.m_strGameVersion);
        }
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.As))
        {
            AsSdk.showCenter();
        }
        else if (GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Xy))
        {
            XySdk.showCenter();
        }
    }
    //
    // 返回
    //
    private void OnRetrun() {
        // Each back press closes at most one overlay, in this order: head picker, password, bind
        // account, invite code. Only when all are null does it upload the avatar and leave.
        if( m_objHeadersSet != null)
        {
            Destroy(m_objHeadersSet);
            m_objHeadersSet = null;
        }
        else if (m_objChangePwd != null)
        {
            Destroy(m_objChangePwd);
            m_objChangePwd = null;
        }
        else if (m_objBindAccount != null)
        {
            Destroy(m_objBindAccount);
            m_objBindAccount = null;
        }
        else if(m_objInviteCode != null)
        {
            Destroy(m_objInviteCode);
            m_objInviteCode = null;
        }
        else
        {
            // 上传修改信息
            WWWForm form = new WWWForm();
            // Posts the avatar set through Select, or the unchanged one, and leaves without
            // waiting for the reply; OnAckEditAvatar does nothing with the response.
            form.AddField("Avatar", UserData.Instance.Info.Avatar);
            HttpClient.Instance.Request("user.php?do=EditAvatar", form, OnAckEditAvatar);

            UISystem.Instance.Backward(gameObject);
        }
    }
    private void OnClickHelp() {
        // Loads the shared help window and places it as a child of this window at z -500.
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", delegate(Object prefab)
        {
            GameObject obj = Instantiate(prefab) as GameObject;
            obj.GetComponent<HelpInfoUI>().Init(18);
            obj.transform.parent = gameObject.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, -500);
        });
    }

    private void OnAckEditAvatar(Response res)
    {
    }

    //
    // 点击BGM开关按钮
    //
    private void OnBGMOn()
    {
        // Uses the same rule as OnLoad: one click from any nonzero volume mutes both channels, and
        // one click from zero restores both to 1.0.
        if (AudioSystem.BGMVolume > 0.0f)
        {
            m_pobjBGMOn.spriteName = "setting_off";
            m_strSoundSwitch.stringID = "close";
            AudioSystem.BGMVolume = 0.0f;
            AudioSystem.SFXVolume = 0.0f;
        }
        else
        {
            m_pobjBGMOn.spriteName = "setting_on";
            m_strSoundSwitch.stringID = "open";
            AudioSystem.BGMVolume = 1.0f;
            AudioSystem.SFXVolume = 1.0f;
        }
    }
    //
    //点击免战牌开关
    //
    private void OnAutoBattleOn()
    {
        // The label paired with m_pobjAutoBattleOn is m_strAutoBossSwitch, the same one OnLoad
        // sets for AutoBattle; the boss toggle uses m_strBossSwitch.
        if (UserSettings.AutoBattle)
        {
            m_pobjAutoBattleOn.spriteName = "setting_off";
            m_strAutoBossSwitch.stringID = "close";
            UserSettings.AutoBattle = false;
        }
        else
        {
            m_pobjAutoBattleOn.spriteName = "setting_on";
            m_strAutoBossSwitch.stringID = "open";
            UserSettings.AutoBattle = true;
        }
    }

    //
    //点击推送开关
    //
    private void OnNotificationOn()
    {
        // Redraws first, then writes the flipped value to UserSettings.NotificationOn, the
        // property OnLoad reads.
        if (UserSettings.NotificationOn)
        {
            m_pobjNotificationOn.spriteName = "setting_off";
            m_strNotificationSwitch.stringID = "close";
            UserSettings.NotificationOn = false;
        }
        else
        {
            m_pobjNotificationOn.spriteName = "setting_on";
            m_strNotificationSwitch.stringID = "open";
            UserSettings.NotificationOn = true;
        }
    }

    //
    //点击3G开关
    //
    private void OnWifiOn()
    {
        // Redraws first, then writes the flipped value to UserSettings.WifiOn, the property OnLoad
        // reads.
        if (UserSettings.WifiOn)
        {
            m_pobjWifiOn.spriteName = "setting_off";
            m_strWifiSwitch.stringID = "close";
            UserSettings.WifiOn = false;
        }
        else
        {
            m_pobjWifiOn.spriteName = "setting_on";
            m_strWifiSwitch.stringID = "open";
            UserSettings.WifiOn = true;
        }
    }

    //
    //点击优化开关
    //
    private void OnOptimizationOn()
    {
        // Redraws first, then writes the flipped value to UserSettings.OptimizationOn, the
        // property OnLoad reads.
        if (UserSettings.OptimizationOn)
        {
            m_pobjOptimizationOn.spriteName = "setting_off";
            m_strOptimizationSwitch.stringID = "close";
            UserSettings.OptimizationOn = false;
        }
        else
        {
            m_pobjOptimizationOn.spriteName = "setting_on";
            m_strOptimizationSwitch.stringID = "open";
            UserSettings.OptimizationOn = true;
        }
    }

    private void OnAckBindFacebook() {
        // Opens the Facebook bind layer through UISystem by its path.
        UISystem.Instance.CreateLayer("Menu_Set/BindFacebook");
    }

    //
    //点击BOSS战开关
    //
    private void OnBossOn()
    {
        // Redraws first, then writes the flipped value to UserSettings.AutoBoss; OnLoad shows this
        // row only from VIP level 7 up.
        if (UserSettings.AutoBoss)
        {
            m_pobjBossOn.spriteName = "setting_off";
            m_strBossSwitch.stringID = "close";
            UserSettings.AutoBoss = false;
        }
        else
        {
            m_pobjBossOn.spriteName = "setting_on";
            m_strBossSwitch.stringID = "open";
            UserSettings.AutoBoss = true;
        }
    }

    /// <summary>
    /// A bound Facebook account shows the disconnect sprite and an unbound one shows the connect
    /// sprite; OnLoad and OnRefresh call this only for English.
    /// </summary>
    private void UpdateFacebookTex() {

        if (UserPassportData.isBindType("facebook")) {
            m_pobjBGFacebook.spriteName = "rect_FacebookDisconnect";
        } else {
            m_pobjBGFacebook.spriteName = "rect_FacebookConnect";
        }
    }

    //
    // 内部成员
    //
    private GameObject m_objHeadersSet = null;
    /// <summary>
    /// Open child overlays; each one is null while its overlay is closed.
    /// </summary>
    private GameObject m_objChangeName = null;
    private GameObject m_objChangePwd = null;
    private GameObject m_objBindAccount = null;
    private GameObject m_objInviteCode = null;
    /// <summary>
    /// Public fields, so Unity serializes them on the component.
    /// </summary>
    public  GameObject m_objHeadersSetPrefab;
    public  GameObject m_objChangePwdPrefab;
    public  GameObject m_objBindAccountPrefab;
    public  GameObject m_objChangeNickNameChs;
    public  GameObject m_objInviteCodePrefab;
    public  GameObject m_objChangeHead;
    public  GameObject m_objChangeHeadChs;
    public  GameObject m_objChangePwdBtn;
    public  GameObject m_objBindAccountBtn;
    public  GameObject m_objUserCenterBtn;
    public  GameObject m_objInviteCodeBtn;
    public GameObject m_settingNotification;
    public GameObject m_settingBoss;
    public GameObject m_objChangeNamePrefab;
    /// <summary>
    /// Sprite and label pairs for the toggles: each sprite shows setting_on or setting_off and its
    /// label shows open or close.
    /// </summary>
    public UITexture m_uiTexHeader = null;
    public UISprite m_pobjBGMOn = null;
    public UISprite m_pobjAutoBattleOn = null;
    public UISprite m_pobjNotificationOn = null;
    public UISprite m_pobjOptimizationOn = null;
    public UISprite m_pobjBossOn = null;
    public UISprite m_pobjWifiOn = null;
    public UISprite m_pobjBGFacebook = null;
    public StringIDLabel m_strAutoBossSwitch;
    public StringIDLabel m_strSoundSwitch;
    public StringIDLabel m_strBossSwitch;
    public StringIDLabel m_strOptimizationSwitch;
    public StringIDLabel m_strNotificationSwitch;
    public StringIDLabel m_strWifiSwitch;
}
