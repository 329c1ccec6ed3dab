using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

public class MenusTests
{
    /// <summary>
    /// Object paths of panels that are spawned as prefab clones under Menu_Set; tests append child
    /// names to reach their inputs and handlers.
    /// </summary>
    const string Heads = "Menu_Set/m_objHeadersSetPrefab(Clone)";
    const string Nick = "Menu_Set/m_objChangeNamePrefab(Clone)";
    const string Pwd = "Menu_Set/m_objChangePwdPrefab(Clone)";
    /// <summary>
    /// Records and Mails end in a slash, so a row index such as 000000 or 0001 can be appended to
    /// reach one list entry.
    /// </summary>
    const string Records = "Menu_FightRecords/m_objGrids/";
    const string Mails = "Menu_Mail/m_objMailRecordList/Panel/Grid/";

    // The player reaches main (seed: NewGame.AtMain's) and opens the game menu.
    static Host.Player AtMenu(Action<Account> seed = null) => Menu(NewGame.AtMain(seed));

    /// <summary>
    /// Polls for up to 3 seconds until the help button is in the dump. The result of Until is
    /// ignored here, so a menu that never opens only fails at the caller's later assertions.
    /// </summary>
    static Host.Player Menu(Host.Player player)
    {
        player.Call("MainInterface", "OnMenu", null);
        player.Until(() => player.Show().Contains("GameMenu_en/m_btnHelp"), 3f);
        return player;
    }

    /// <summary>
    /// The full dump is passed as the failure message, so a mismatch shows what was actually on
    /// screen.
    /// </summary>
    static void Open(Host.Player player, string button, string shown)
    {
        player.Call("GameMenu_en", button, null);
        Assert.True(player.Shows(shown), player.Show());
    }

    /// <summary>
    /// Takes the first account in the server's collection and reads its User and State as the
    /// server stored them.
    /// </summary>
    static Account Me(Host.Player player) => player.Server.Accounts.Values.First();

    static bool Called(Host.Player player, string call)
    {
        // Reads the call list under a lock on the server object, so the read is serialized with
        // any other code that locks the same object.
        lock (player.Server) return player.Server.Calls.Contains(call);
    }

    /// <summary>
    /// Builds a space-separated string of the six settings switches in a fixed order. For each name
    /// it finds the dump line starting with Menu_Set/m_str&lt;Name&gt;Switch and slices off that
    /// path plus its two spaces. For example, "Menu_Set/m_strSoundSwitch  On" gives "On". First
    /// throws if a switch line is missing.
    /// </summary>
    static string Switches(Host.Player player) => string.Join(" ", new[] { "Sound", "Wifi", "AutoBoss", "Notification", "Optimization", "Boss" }
        .Select(s => player.Show().Split('\n').First(l => l.StartsWith("Menu_Set/m_str" + s + "Switch"))[("Menu_Set/m_str" + s + "Switch  ").Length..]));

    [Fact]
    public void EachSwitchTurnsOnOrOffAndIsKeptOnTheDevice()
    {
        using var player = AtMenu(account => account.User["VipCashUp"] = "20000");
        Open(player, "OnClickSetting", "Menu_Set/m_pobjBossOn");
        Assert.Equal("On Off Off On On On", Switches(player));

        // Each handler is paired with the switch at the same position in Switches, so clicking all
        // six inverts the pattern: On Off Off On On On becomes Off On On Off Off Off.
        foreach (string click in new[] { "OnBGMOn", "OnWifiOn", "OnAutoBattleOn", "OnNotificationOn", "OnOptimizationOn", "OnBossOn" })
            player.Call("Menu_Set", click, null);
        Assert.Equal("Off On On Off Off Off", Switches(player));

        // The client is restarted and brought back to the menu; seeing the same inverted pattern
        // shows that the choices survive a restart.
        player.Restart();
        Menu(player.ToMain());
        Open(player, "OnClickSetting", "Menu_Set/m_pobjBossOn");
        Assert.Equal("Off On On Off Off Off", Switches(player));
    }

    [Fact]
    public void TheOwnedHeadsAreLitAndThePickedOneIsKeptWithTheVipAvatarSetting()
    {
        using var player = AtMenu(account => account.User["VipCashUp"] = "2000");
        Open(player, "OnClickSetting", "Menu_Set/m_uiTexHeader");
        player.Call("Menu_Set", "OnClickChangeHeader", null);
        // The picked grid entry shows a card texture and no header sprite, while the other entry
        // checked shows a header sprite.
        Assert.True(player.Shows(Heads + "/m_objGrids/3_1_0000000015/m_uitexCardTex"));
        string show = player.Show();
        Assert.DoesNotContain(Heads + "/m_objGrids/3_1_0000000015/m_uiHeaderSprite", show);
        Assert.Contains(Heads + "/m_objGrids/1_2_0000000003/m_uiHeaderSprite", show);

        // Avatar setting is toggled before a head is picked and confirmed. The confirm closes the
        // heads panel, and leaving the settings panel is followed by the server holding Avatar 15
        // and hideAvatar 1.
        player.Call(Heads, "OnAvatarSetting", null);
        player.Call(Heads + "/m_objGrids/3_1_0000000015", "OnClickHeader", null);
        player.Call(Heads, "OnSure", null);
        Assert.DoesNotContain(Heads, player.Show());
        player.Call("Menu_Set", "OnRetrun", null);
        // Polled for up to 2 seconds because the saved avatar may not be on the server yet when
        // OnRetrun returns.
        Assert.True(player.Until(() => (string)Me(player).User["Avatar"] == "15", 2f));
        Assert.Equal("1", (string)Me(player).State["hideAvatar"]);
    }

    [Fact]
    public void ANewNameCostsThePriceTheServerAsks()
    {
        using var player = AtMenu();
        Open(player, "OnClickSetting", "Menu_Set/m_uiTexHeader");
        player.Call("Menu_Set", "OnClickChangeNickName", null);
        // The price in the hint comes from the server. An unseeded account starts with 500 gems,
        // as the gift-code tests also assume, so 500 - 50 = 450 is checked on the gem label and in
        // Cash.
        Assert.True(player.Shows(Nick + "/m_strLabelHint  A new name costs 50 gems."));

        player.Type(Nick + "/m_input", "Lancelot");
        player.Call(Nick, "OnClickSure", null);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Change your name to Lancelot for 50 gems?", player.Show());
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        Assert.True(player.Shows("MainInterface/m_pobjNameLabel  Lancelot"));
        Assert.Contains("MainInterface/m_pobjGemLabel  450", player.Show());
        Assert.Equal("450", (string)Me(player).User["Cash"]);
    }

    [Fact]
    public void ANameWithAWordNotAllowedIsNotAskedFor()
    {
        using var player = AtMenu();
        Open(player, "OnClickSetting", "Menu_Set/m_uiTexHeader");
        player.Call("Menu_Set", "OnClickChangeNickName", null);
        // Its result is not asserted; the call only waits for the rename panel before typing.
        player.Shows(Nick + "/m_strLabelHint  A new name costs 50 gems.");

        // The disallowed word is rejected before any confirm box opens, and the account keeps its
        // default nickname Player1001.
        player.Type(Nick + "/m_input", "admin");
        player.Call(Nick, "OnClickSure", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  The text contains words that are not allowed.", player.Show());
        Assert.DoesNotContain("Agree_Cancel_MsgBox", player.Show());
        Assert.Equal("Player1001", (string)Me(player).User["NickName"]);
    }

    [Fact]
    public void ADeviceAccountTakesANameAndPasswordAndThenChangesThePassword()
    {
        using var player = AtMenu();
        Open(player, "OnClickSetting", "Menu_Set/m_uiTexHeader");
        player.Call("Menu_Set", "OnClickBindAccount", null);
        // Fills the bind dialog's account and first password fields. The password bound here is
        // then used as the old password in the change below.
        player.Type("Menu_Set/m_objBindAccountPrefab(Clone)/m_objAccount", "knight");
        player.Type("Menu_Set/m_objBindAccountPrefab(Clone)/m_objPassword1", "sword");
        player.Call("Menu_Set/m_objBindAccountPrefab(Clone)", "OnClickOk", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  Your Facebook account is now connected."));
        Assert.DoesNotContain("m_objBindAccountPrefab(Clone)", player.Show());
        // The message box is dismissed before the change-password panel is opened.
        player.Click("Alpha_MsgBox");

        player.Call("Menu_Set", "OnClickChangePwd", null);
        player.Type(Pwd + "/m_objPasswordOld", "sword");
        player.Type(Pwd + "/m_objPassword1", "lance");
        player.Type(Pwd + "/m_objPassword2", "lance");
        player.Call(Pwd, "OnClickOk", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  Your password has been changed."));
        Assert.DoesNotContain(Pwd, player.Show());
    }

    [Fact]
    public void APasswordChangeWithoutTheOldPasswordIsNotSent()
    {
        using var player = AtMenu();
        Open(player, "OnClickSetting", "Menu_Set/m_uiTexHeader");
        // The old-password field is left empty, so the client refuses. Called confirms that
        // passport/changepassword never reached the server.
        player.Call("Menu_Set", "OnClickChangePwd", null);
        player.Type(Pwd + "/m_objPassword1", "lance");
        player.Type(Pwd + "/m_objPassword2", "lance");
        player.Call(Pwd, "OnClickOk", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Please enter your password.", player.Show());
        Assert.False(Called(player, "passport/changepassword"));
    }

    [Fact]
    public void BindingFacebookFailsWithNoOneSignedInToIt()
    {
        using var player = AtMenu();
        Open(player, "OnClickSetting", "Menu_Set/m_uiTexHeader");
        // Nothing signs in to the external service in this host, so confirming the bind dialog
        // ends in the not-responding message.
        player.Call("Menu_Set", "OnAckBindFacebook", null);
        Assert.True(player.Shows("BindFacebook/m_objPwd"));
        player.Call("BindFacebook", "OnClickOK", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  The account server is not responding. Please try again later.", player.Show());
    }

    // The channel's config shows the gift-code button (style 0) for a level-10 player.
    static Host.Player AtGiftCode()
    {
        var player = NewGame.Start();
        player.Server.World["onlineConfig"]["GiftCode"]["HXHY_DROID_EN"]["style"] = 0;
        // Hooked before ToMain, so every account created from then on gets the level 10 and
        // nickname that the gift-code button needs.
        player.Server.AccountCreated += account =>
        {
            account.User["NickName"] = "Player" + account.Uid;
            account.User["Level"] = "10";
        };
        Menu(player.ToMain());
        Assert.Contains("GameMenu_en/m_btnGiftCode", player.Show());
        Open(player, "OnClickGiftCode", "Menu_Gift/giftCodeLabel");
        return player;
    }

    [Fact]
    public void AGiftCodeGivesItsCoinsGemsTicketsAndCardsOnce()
    {
        using var player = AtGiftCode();
        player.Type("Menu_Gift/giftCodeLabel", "WELCOME");
        player.Call("Menu_Gift", "onSendBtnClick", null);
        // Rewards arrive one slider box at a time in this order. Each box is awaited until its
        // collider is enabled before its title is checked and the box is clicked away, which lets
        // the next one come up.
        foreach (string title in new[] { "Coins +1000", "Gems +50", "Tickets +2", "You got cards: Town Archer x1" })
        {
            Assert.True(player.Until(() => player.Find("Slider_MsgBox").GetComponent<UnityEngine.Collider>().enabled), title);
            Assert.Contains("m_pobjLabelTitle  " + title, player.Show());
            player.Click("Slider_MsgBox");
        }
        JsonObject user = Me(player).User;
        // Coins 6000 and gems 550 mean starting balances of 5000 and 500 plus the code's 1000 and
        // 50; tickets start at 0, so they end at 2. Six cards is one more than the starting set.
        Assert.Equal(new[] { "6000", "550", "2" }, new[] { (string)user["Coins"], (string)user["Cash"], (string)user["Ticket"] });
        Assert.Equal(6, Me(player).State["cards"].AsArray().Count);
        Assert.True(player.Shows("MainInterface/m_pobjGemLabel  550"));
    }

    [Fact]
    public void AnUnknownGiftCodeGivesNothing()
    {
        using var player = AtGiftCode();
        player.Type("Menu_Gift/giftCodeLabel", "NOSUCHCODE");
        player.Call("Menu_Gift", "onSendBtnClick", null);
        // An unknown code shows an error and no reward box, and Cash stays at its starting 500.
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  This gift code is not valid."));
        Assert.DoesNotContain("Slider_MsgBox", player.Show());
        Assert.Equal("500", (string)Me(player).User["Cash"]);
    }

    [Fact]
    public void TheHelpListsItsTopicsAndShowsOne()
    {
        using var player = AtMenu();
        // Open waits for row 0003 of the topic list, so the list is filled before row 0001 is
        // clicked.
        Open(player, "OnClickHelp", "Menu_Help/m_objListGrids/0003/m_objRecordName  Legion");
        player.Call("Menu_Help/m_objListGrids/0001", "OnClickRecord", null);
        Assert.Contains("Menu_Help/m_objTitle  Campaign", player.Show());
        Assert.Contains("Menu_Help/m_objDetailObj/Panel/Content  Win the stages of each map", player.Show());

        // The first Back closes only the topic detail. The second closes the help panel, which may
        // take a moment, hence the poll.
        player.Call("Menu_Help", "OnClickBack", null);
        Assert.DoesNotContain("Menu_Help/m_objTitle  Campaign", player.Show());
        player.Call("Menu_Help", "OnClickBack", null);
        Assert.True(player.Until(() => !player.Show().Contains("Menu_Help"), 2f));
    }

    [Fact]
    public void AMailReadIsMarkedOneDeletedGoesAndDeletingAllEmptiesTheBoxAndTheBadge()
    {
        // Appends an already read ticket (Status 1) after the account's existing Welcome ticket.
        // The list therefore shows Welcome, dated today, at row 0000 and the seeded ticket at
        // 0001.
        using var player = AtMenu(account => account.State["tickets"].AsArray().Add(new JsonObject
        {
            ["TicketPostId"] = "2", ["AddDate"] = "2024-03-05 10:00:00", ["Title"] = "Reply", ["Content"] = "Your card is back.", ["Status"] = "1",
        }));
        // The new-mail badge is present while the Welcome ticket is unread.
        Assert.Contains("GameMenu_en/m_labelNewEmailParent/m_labelNewEmailPrefab(Clone)", player.Show());
        Open(player, "OnClickEmail", Mails + "0001/m_objRecordName  2024-03-05 Reply");
        Assert.Contains(Mails + "0000/m_objRecordName  " + DateTime.Now.ToString("yyyy-MM-dd") + " Welcome", player.Show());

        player.Call(Mails + "0000", "OnClickRecord", null);
        Assert.Contains("Menu_Mail/m_objDetailObj/Panel/Content  Welcome to the realm, hero!", player.Show());
        // Opening the Welcome mail must set its server-side Status to 1.
        Assert.True(player.Until(() => (string)Me(player).State["tickets"][0]["Status"] == "1", 2f));
        // With a mail open, this button deletes it; exactly one ticket remains on the server.
        player.Call("Menu_Mail", "OnClickComplaintOrDel", null);
        Assert.True(player.Until(() => !player.Show().Contains(Mails + "0000"), 2f));
        Assert.Single(Me(player).State["tickets"].AsArray());

        player.Call("Menu_Mail", "OnDeleteAll", null);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Delete all your mail?", player.Show());
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        Assert.True(player.Until(() => !player.Show().Contains(Mails + "0001"), 2f));
        Assert.Empty(Me(player).State["tickets"].AsArray());
        player.Call("Menu_Mail", "OnClickBack", null);
        // Waits for the badge parent's line to appear with nothing after its path. The client's
        // NewEmail count must also be 0.
        Assert.True(player.Until(() => player.Show().Contains("GameMenu_en/m_labelNewEmailParent\n"), 2f));
        Assert.Equal(0, UserData.Instance.Info.NewEmail);
    }

    [Fact]
    public void ATicketWrittenFromTheMailboxIsSent()
    {
        using var player = AtMenu();
        Open(player, "OnClickEmail", Mails + "0000/m_objRecordName");
        // With no mail open, the same button opens the complaint form instead of deleting
        // anything.
        player.Call("Menu_Mail", "OnClickComplaintOrDel", null);
        player.Type("Menu_Mail/m_objComplaintPrefab(Clone)/m_objInputTitle", "Lost card");
        player.Type("Menu_Mail/m_objComplaintPrefab(Clone)/m_objInputContent", "My Griffin Rider is gone.");
        player.Call("Menu_Mail/m_objComplaintPrefab(Clone)", "OnClickSend", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  Your message has been sent. We will answer you soon."));
        // The new ticket is stored at index 1, after the Welcome ticket at index 0.
        JsonNode ticket = Me(player).State["tickets"][1];
        Assert.Equal(new[] { "Lost card", "My Griffin Rider is gone." }, new[] { (string)ticket["Title"], (string)ticket["Content"] });
    }

    // The player's free battle lost to Osric is listed (the player's cards now at level 15); a rank filter hides it, a friend request goes to Osric, a new fight
    // with him is listed first and its replay plays.
    [Fact]
    public void TheFightRecordsListTheArenaFightsToFilterBefriendFightAgainAndReplay()
    {
        // me captures only the first account the seed runs on. The early return stops any later
        // run of the seed from marking another account shared or raising its card levels.
        Account me = null;
        using var player = AtMenu(account =>
        {
            if (me != null) return;
            me = account;
            account.State["shared"] = true;
            foreach (JsonNode card in account.State["cards"].AsArray()) card["Level"] = 15;
        });
        Account osric = player.Server.NewAccount();
        osric.User["NickName"] = "Osric";
        osric.User["Level"] = "13";
        osric.User["Win"] = "3";
        osric.User["Lose"] = "1";
        Me(player).User["Lose"] = "1";
        // One lost free battle (Type 1) from a minute ago against the opponent. The totals are
        // therefore rate 0%, one fight and zero wins, and the opponent's 3 wins and 1 loss give 3
        // / 4 = 75%.
        Me(player).State["arenaFights"] = new JsonArray(new JsonObject
        {
            ["Uid"] = osric.Uid, ["Type"] = 1, ["Time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, ["IsWin"] = false, ["BattleId"] = "0",
        });
        Open(player, "OnClickFightRecords", Records + "000000/m_labelName  Osric");
        string show = player.Show();
        foreach (string line in new[] { "m_objRate  0%", "m_objAllCounter  1", "m_objWinCounter  0", "m_objGrids/000000/m_labelLevel  Lv.13",
            "m_objGrids/000000/m_labelRate  75%", "m_objGrids/000000/m_objRecordType  Free battle" })
            Assert.Contains("Menu_FightRecords/" + line, show);
        Assert.DoesNotContain(Records + "000000/m_labelBattleResult  win", show);

        // Each filter pick reopens the class selector first. Element 2 hides the record and
        // element 0 brings it back.
        player.Call("Menu_FightRecords", "OnClickClass", null);
        player.Call("SelectGroup", "OnSelectGroupClickElement", "2");
        Assert.True(player.Until(() => !player.Show().Contains(Records + "000000"), 2f));
        player.Call("Menu_FightRecords", "OnClickClass", null);
        player.Call("SelectGroup", "OnSelectGroupClickElement", "0");
        Assert.True(player.Shows(Records + "000000/m_labelName  Osric"));

        // A record must be selected before the friend request. The request lands in the opponent's
        // friendApplys as this player's Uid.
        player.Call(Records + "000000", "OnClickRecord", null);
        player.Call("Menu_FightRecords", "OnClickFriendApply", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  Your friend request has been sent."));
        Assert.Contains(Me(player).Uid, osric.State["friendApplys"].AsArray().Select(u => (string)u));
        player.Click("Alpha_MsgBox");

        // Plays a real battle, sped up and on auto, and allows 30 seconds for the result box.
        player.Call("Menu_FightRecords", "OnClickBattle", null);
        Assert.True(player.Shows("BattleGround/m_pobjDefender/m_pobjLabelNickName  Osric", 10f));
        player.Click("BattleGround/m_pobjAccelerateButton");
        player.Click("BattleGround/m_pobjAutoButton");
        Assert.True(player.Shows("Battle_Result_MsgBox", 30f), player.Show());
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        // After the result box closes, the earlier fight moves to row 000001 and the total becomes
        // 2, so the new fight is row 000000.
        Assert.True(player.Shows(Records + "000001/m_labelName  Osric"), player.Show());
        Assert.Contains("Menu_FightRecords/m_objAllCounter  2", player.Show());

        // Replaying row 000000, the newest fight, opens the battleground against the same
        // opponent.
        player.Call(Records + "000000", "OnClickPlay", null);
        Assert.True(player.Shows("BattleGround/m_pobjDefender/m_pobjLabelNickName  Osric", 10f));
    }

    [Fact]
    public void AFriendRequestWithNoRecordPickedIsNotSent()
    {
        using var player = AtMenu();
        // With no fights the rate shows --. The request is refused on the client, so
        // friend.php/Apply is never called.
        Open(player, "OnClickFightRecords", "Menu_FightRecords/m_objRate  --");
        player.Call("Menu_FightRecords", "OnClickFriendApply", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Please pick a record first.", player.Show());
        Assert.False(Called(player, "friend.php/Apply"));
    }
}
