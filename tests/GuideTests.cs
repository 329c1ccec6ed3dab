using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

public class GuideTests
{
    /// <summary>
    /// Single throws unless the server holds exactly one account, so every helper built on this
    /// also asserts that there is only one; the log-out test, which makes three accounts, never
    /// calls it.
    /// </summary>
    static Account OnlyAccount(Host.Player player) => player.Server.Accounts.Values.Single();

    // Taps the guide's next dialogues as each shows; returns what each said.
    static List<string> Tap(Host.Player player, int count)
    {
        // Show returns lines of the form path, two spaces, text; the content prefix is 27
        // characters long, so Substring(27) keeps just the dialogue's words.
        var said = new List<string>();
        for (int i = 0; i < count; i++)
        {
            // Each wait is labelled with its 1-based index, so a failed Until names the dialogue
            // that never showed, e.g. "dialogue 3".
            Assert.True(player.Until(() => player.Show().Contains("White_Dialog/m_objContent  ")), "dialogue " + (i + 1));
            said.Add(player.Show().Split('\n').First(l => l.StartsWith("White_Dialog/m_objContent  ")).Substring(27));
            // Clicking dismisses the dialogue and the next pass waits for the following one, so
            // count must not exceed the dialogues the guide shows, or the assertion fails.
            player.Click("White_Dialog");
        }
        return said;
    }

    // A named player of that level at main, past the guides of fresh (guide: step).
    static Host.Player AtMain(int level, JsonObject fresh, Action<Account> seed = null) => NewGame.AtMain(account =>
    {
        // The seed is invoked after the level and steps are written, so it can override either; a
        // JsonNode can have only one parent, which is why callers pass DeepClone of the shared
        // step maps.
        account.User["Level"] = level.ToString();
        account.User["FreshStep"] = fresh;
        seed?.Invoke(account);
    });

    // The award boxes shown one after another, each tapped away once it has slid in.
    static List<string> Awards(Host.Player player, int count)
    {
        var shown = new List<string>();
        for (int i = 0; i < count; i++)
        {
            // The box's collider being enabled is taken as the sign it has slid in; the click
            // waits for it.
            Assert.True(player.Until(() => player.Find("Slider_MsgBox").GetComponent<UnityEngine.Collider>().enabled), "award " + (i + 1));
            // The title is the text between the first and second double-space separators, e.g.
            // "Coins +1000"; a title holding its own double space, such as one listing coins and
            // exp, would be cut to its first part.
            shown.Add(player.Show().Split('\n').First(l => l.StartsWith("Slider_MsgBox/") && l.Contains("m_pobjLabelTitle  ")).Split("  ")[1]);
            player.Click("Slider_MsgBox");
            // Waits up to 3 seconds for the box to leave; the result is not asserted, so a
            // lingering box only delays the next award's wait.
            player.Until(() => !player.Show().Contains("Slider_MsgBox/"), 3f);
        }
        return shown;
    }

    /// <summary>
    /// Counts the entries of an account state list whose key matches id as text; a missing list
    /// gives 0 through the null-conditional, e.g. four awarded spirits give 4 for CardId 62.
    /// </summary>
    static int Count(Host.Player player, string list, string key, string id) =>
        OnlyAccount(player).State[list]?.AsArray().Count(item => item[key].ToString() == id) ?? 0;

    /// <summary>
    /// Read as a string; the guide tests compare it with the value they expect after each step.
    /// </summary>
    static string LostPoint(Host.Player player) => (string)OnlyAccount(player).State["LostPoint"];

    // Guide 1 from the main scene up to the box over stage 1-1 on the map.
    static Host.Player AtStage1_1Box()
    {
        var player = NewGame.ThroughOpening(NewGame.Archers);
        // Six dialogues open at main; only the first text is checked, to prove the first guide is
        // the one running.
        Assert.Equal("Where... where am I? The battle with the Dark Lord... was it all a dream?", Tap(player, 6)[0]);
        Assert.True(player.Until(() => player.Show().Contains("Map_Dialog")));
        // Opening the map through its handler is the event that moves the guide on to its next
        // five dialogues, the fifth being checked.
        player.Call("MainInterface", "OnButtonMissson", null);
        Assert.Equal("Here goes!", Tap(player, 5)[4]);
        Assert.True(player.Until(() => player.Show().Contains("Dialog_ClickStage1_1")));
        // The player is returned on the map with the step waiting at stage 1-1's box and LostPoint
        // at 4; both stage-1-1 tests start from here.
        Assert.Equal("4", LostPoint(player));
        return player;
    }

    // Logs out from the menu, registers a new account on this device and plays its opening.
    static void LogOutAndRegister(Host.Player player, string email)
    {
        player.LogOut();
        // After logging out, the login screen's account button leads to AccountLogin, where the
        // register form is then filled.
        player.Click("LoginRegisterUI/m_objAccount");
        Assert.True(player.Shows("\nAccountLogin\n"));
        player.Call("AccountLogin", "OnRegister", null);
        player.Type("AccountLogin_Register/m_objAccount", email);
        player.Type("AccountLogin_Register/m_objPassword1", "secret1");
        player.Type("AccountLogin_Register/m_objPassword2", "secret1");
        player.Call("AccountLogin_Register", "OnRegister", null);
        // Dismisses the message box that follows registration, then plays the new account's
        // opening.
        player.Click("Alpha_MsgBox");
        player.Opening();
    }

    [Fact]
    public void ALogOutDropsTheGuidesSoEachAccountHasItsOwn()
    {
        // The device's new player, then a registered player past the guides, then a new registered player.
        int made = 0;
        // made counts the accounts the server creates through this seed; only the second gets
        // PastTheGuides, so the first and the third start their guides fresh.
        using var player = NewGame.ThroughOpening(account => { if (++made == 2) NewGame.PastTheGuides(account); });
        // The device's first player sees the guide's opening line.
        Assert.StartsWith("Where... where am I?", Tap(player, 1)[0]);

        LogOutAndRegister(player, "past@example.com");
        // The account past the guides lands on the activity screen with no guide dialogue, so the
        // first account's guide state was not carried over.
        Assert.True(player.Shows("ActivityInterface"));
        Assert.DoesNotContain("White_Dialog", player.Show());

        LogOutAndRegister(player, "new@example.com");
        // Three accounts: the device's player and the two registered ones.
        Assert.Equal(3, made);
        // The third account gets the opening line again, so the second account's finished guides
        // were dropped at its log-out too.
        Assert.StartsWith("Where... where am I?", Tap(player, 1)[0]);
    }

    [Fact]
    public void ANewPlayerPlaysTheOpeningBattleThenTakesANameAndReachesMain()
    {
        using var player = NewGame.Start();
        // This channel's entry offers the skip (style 2); style 1 plays the opening without one.
        player.Server.World["onlineConfig"]["GuideBattle"]["HXHY_DROID_EN"]["style"] = 1;
        // Taps through the logo and the login screen's UID button into the opening.
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");
        // The opening starts with its first subtitle over the first background.
        Assert.True(player.Until(() => player.Show().Contains("Subtitle(Clone)/m_uiLabel  Long ago, the Dread Host")));
        Assert.Contains("Background_1(Clone)", player.Show());
        // Pauses a little over a second before tapping the subtitle on.
        player.Wait(1.1f);
        player.Click("Subtitle(Clone)");
        Assert.True(player.Until(() => player.Show().Contains("White_Dialog/m_objContent")));
        // The battle shows no tap target while the opening's dialogues run.
        Assert.DoesNotContain("BattleGround/m_isClick", player.Show());

        // The seven speakers in order; the seventh dialogue must also carry the closing line,
        // checked at i == 6.
        string[] speakers = { "Masked Sage", "Aren the Bold", "Masked Sage", "Dark Lord", "Dark Lord", "Aren the Bold", "Queen Isolde" };
        for (int i = 0; i < speakers.Length; i++)
        {
            Assert.True(player.Until(() => player.Show().Contains("White_Dialog/m_objContent")), "dialogue " + (i + 1));
            Assert.Contains("Name  " + speakers[i] + "\n", player.Show());
            if (i == 6) Assert.Contains("White_Dialog/m_objContent  The Dark Lord falls...", player.Show());
            player.Click("White_Dialog");
        }

        Assert.True(player.Until(() => player.Show().Contains("Subtitle(Clone)/m_uiLabel  Years have passed.")));
        Assert.Contains("Background_2(Clone)", player.Show());
        player.Wait(1.1f);
        player.Click("Subtitle(Clone)");
        Assert.True(player.Until(() => !player.Show().Contains("BattleGround")));
        Assert.Contains("SetNickUI/m_objName", player.Show());

        // A blank name is refused with a message box, which is closed before the second try.
        player.Type("SetNickUI/m_objName", " ");
        player.Call("SetNickUI", "OnClickStart", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  This name cannot be used. Please choose another one.", player.Show());
        player.Click("Alpha_MsgBox");
        player.Type("SetNickUI/m_objName", "Rowan");
        player.Call("SetNickUI", "OnClickStart", null);
        // Naming and loading main can take a while, hence the 20-second limit.
        Assert.True(player.Until(() => player.Show().StartsWith("MainInterface"), 20f));
        Assert.Contains("MainInterface/m_pobjNameLabel  Rowan", player.Show());
        Assert.Equal("Rowan", (string)OnlyAccount(player).User["NickName"]);
        // After the opening and naming, the server keeps LostPoint at 2.
        Assert.Equal("2", (string)OnlyAccount(player).State["LostPoint"]);
        // No recorded server call contains "battle", so the opening fight makes no battle request.
        Assert.DoesNotContain("battle", string.Join(",", player.Server.Calls));
    }

    [Fact]
    public void TheFirstCampaignGuideLeadsThroughStage1_1AndItsFirstBattleAndIsKept()
    {
        using var player = AtStage1_1Box();
        // Tapping stage 1-1's button opens the stage window and moves LostPoint from 4 to 5.
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        Assert.True(player.Until(() => player.Show().Contains("Battle_Dialog")));
        Assert.Contains("StageUI_en/m_pobjName  Village Gate", player.Show());
        Assert.Equal("5", LostPoint(player));

        player.Click("StageUI_en/m_pobjGrid/0");
        // Entering the fight raises LostPoint to 6 once the first card dialogue shows.
        Assert.True(player.Until(() => player.Show().Contains("Battle_Card1_Dialog"), 20f));
        Assert.Equal("6", LostPoint(player));
        // Putting the first waiting card in, then pressing manual and then auto, walks the guide
        // through card dialogues 1, 2 and 4.
        player.Call("BattleGround/m_pobjAttacker/m_pobjWaitingCards/Cards/atk_1", "WaitingToBattle", null);
        Assert.True(player.Until(() => player.Show().Contains("Battle_Card2_Dialog")));
        player.Click("BattleGround/m_pobjManualButton");
        Assert.True(player.Until(() => player.Show().Contains("Battle_Card4_Dialog"), 20f));
        player.Click("BattleGround/m_pobjAutoButton");
        // The step is checked on the server's account as the string "22", then in the client's
        // UserData as the int 22, so both sides keep it.
        Assert.True(player.Until(() => (string)OnlyAccount(player).User["FreshStep"]["1"] == "22"));
        Assert.Equal("7", LostPoint(player));
        Assert.Equal(22, UserData.Instance.Info.GetFreshStep("1"));
        Assert.DoesNotContain("Battle_Card4_Dialog", player.Show());
    }

    [Fact]
    public void AnotherEventThanTheStepsOwnMovesTheGuideNot()
    {
        using var player = AtStage1_1Box();
        // Back to the main scene and into the map again: the step waits for the stage's window.
        player.Call("MapUI_en", "Backward", null);
        player.Call("MainInterface", "OnButtonMissson", null);
        // Half a second is allowed for a wrong dialogue to appear; none does, and LostPoint stays
        // at 4.
        player.Wait(0.5f);
        Assert.Contains("Dialog_ClickStage1_1", player.Show());
        Assert.DoesNotContain("White_Dialog", player.Show());
        Assert.Equal("4", LostPoint(player));

        // Only the step's own event, the stage's window opening, moves LostPoint on to 5.
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        Assert.True(player.Until(() => player.Show().Contains("Battle_Dialog")));
        Assert.Equal("5", LostPoint(player));
    }

    [Fact]
    public void AGuidesAwardIsGrantedByTheServerShownAndSpentOnAStrengthen()
    {
        // Level 7, with guides 1, 2 and 4 at the steps given; the first dialogue belongs to guide
        // 3, whose step the server then keeps at 6.
        using var player = AtMain(7, new JsonObject { ["1"] = "22", ["2"] = "17", ["4"] = "13" });
        // Coins are read before the guide, so the award's 1000 can be checked as a difference.
        int coins = int.Parse((string)OnlyAccount(player).User["Coins"]);
        Assert.Equal("My cards feel weak against these foes.", Tap(player, 4)[0]);
        // Three award boxes in order: a card, four spirits and coins.
        Assert.Equal(new[] { "You got a card: Elf Scout", "You got cards: Training Spirit x4", "Coins +1000" }, Awards(player, 3));
        Assert.True(player.Until(() => player.Show().Contains("Strength_Dialog")));
        Assert.Equal("6", (string)OnlyAccount(player).User["FreshStep"]["3"]);
        // On the server, CardId 9 counts once and CardId 62 four times.
        Assert.Equal(1, Count(player, "cards", "CardId", "9"));
        Assert.Equal(4, Count(player, "cards", "CardId", "62"));
        Assert.Equal(coins + 1000, int.Parse(OnlyAccount(player).User["Coins"].ToString()));

        // The player strengthens a card of its own choosing (Town Archer) with the four spirits: the awarded coins pay.
        player.Call("MainInterface", "OnClickStrength", null);
        Assert.True(player.Shows("StrengthCard_Dialog"));
        player.Call("StrengthenMainInterface", "OnClickCardStrengthen", null);
        // Two selection rounds share one loop: element 5 as the card to strengthen, then elements
        // 0 to 3 as its material.
        foreach (var (method, elements) in new[] { ("OnClickSelectCard", new[] { 5 }), ("OnClickSelectMaterial", new[] { 0, 1, 2, 3 }) })
        {
            player.Call("CardRuneMsg", method, null);
            // The guide scrolls the list to the card it points at; taps wait for the scroll's end.
            Assert.True(player.Shows("Strength_SelectCard1_Dialog"));
            foreach (int n in elements)
            {
                player.Until(() => player.Find("SelectBase/m_SelectList/m_parentGrid").GetComponent<CardLoop>().m_bEnableClick);
                player.Click("SelectBase/m_SelectList/m_parentGrid/CardElement_" + n);
            }
            player.Call("SelectBase", "OnGUIClickOk", null);
        }
        player.Call("CardRuneMsg", "OnButtonStrengthen", null);
        Assert.True(player.Shows("StrengthenResult/m_labelTitle  Strengthened"));
        // The strengthen costs 2160 coins, taken from the starting coins plus the 1000 awarded:
        // coins + 1000 - 2160.
        Assert.Equal(coins + 1000 - 2160, int.Parse(OnlyAccount(player).User["Coins"].ToString()));
    }

    [Fact]
    public void AnAwardStepTheServerAlreadyHasSendsNothing()
    {
        // Guide 2 is seeded at step 10; after nine dialogues one award box shows, yet no EditFresh
        // call is sent and CardId 3 never reaches the account.
        using var player = AtMain(1, new JsonObject { ["1"] = "22", ["2"] = "10" });
        Tap(player, 9);
        Assert.Equal(new[] { "You got a card: Shield Bearer" }, Awards(player, 1));
        Assert.DoesNotContain("user.php/EditFresh", player.Server.Calls);
        Assert.Equal(0, Count(player, "cards", "CardId", "3"));
    }

    /// <summary>
    /// Steps of guides 1 to 4 and 9; shared between tests, so each one deep-clones it.
    /// </summary>
    static readonly JsonObject s_objBeforeMuse = new JsonObject { ["1"] = "22", ["2"] = "17", ["3"] = "17", ["4"] = "13", ["9"] = "9" };

    [Fact]
    public void TheMuseGuideLeadsThroughTheMuseAtLevel21AndEndsAtItsLastStepWithItsCoins()
    {
        // Level 21 is the muse guide's threshold; the level-20 test below uses the same steps and
        // sees no guide.
        using var player = AtMain(21, s_objBeforeMuse.DeepClone().AsObject());
        int coins = int.Parse((string)OnlyAccount(player).User["Coins"]);
        Assert.Equal("Ah, a young hero. Have you heard of the muses?", Tap(player, 3)[0]);
        // The award box shows at once, before any muse is visited.
        Assert.Equal(new[] { "Coins +6000" }, Awards(player, 1));
        Assert.True(player.Until(() => player.Show().Contains("ClickMuse_Dialog")));
        player.Call("MainInterface", "OnClickScroll", null);
        Assert.Equal("Pick a muse. Each one costs coins to visit.", Tap(player, 1)[0]);
        // Two visits to the muse, with four dialogues after the first and one after the second.
        player.Call("muse_main", "OnClickMuse", null);
        Assert.Equal("Let's see what this one brings.", Tap(player, 4)[3]);
        player.Call("muse_main", "OnClickMuse", null);
        Tap(player, 1);
        Assert.True(player.Until(() => player.Show().Contains("ClickMuseHandler_Dialog")));
        player.Call("muse_main", "OnClickHandle", null);
        player.Click("muse_main/m_objShowHandleRusultPrefab(Clone)");
        Assert.Equal("That's all there is to it. Come back when you have coins to spare.", Tap(player, 1)[0]);
        // The guide ends when guide 5's step on the server reaches "16".
        Assert.True(player.Until(() => (string)OnlyAccount(player).User["FreshStep"]["5"] == "16"));
        // The visits make no Npc call, and the whole guide sends exactly one EditFresh call.
        Assert.DoesNotContain("meditation.php/Npc", player.Server.Calls);
        Assert.Equal(new[] { "user.php/EditFresh" }, player.Server.Calls.Where(c => c == "user.php/EditFresh"));
        // The coins the award step showed come with the guide's end.
        Assert.Equal(coins + 6000, int.Parse((string)OnlyAccount(player).User["Coins"]));
    }

    [Fact]
    public void BelowItsLevelAGuideDoesNotStart()
    {
        // One level short of 21, with the same steps as the muse test.
        using var player = AtMain(20, s_objBeforeMuse.DeepClone().AsObject());
        // A second is allowed for a guide to start; none does, and guide 5 stays incomplete.
        player.Wait(1f);
        Assert.False(GuideSystem.Instance.InAnyGuide);
        Assert.DoesNotContain("White_Dialog", player.Show());
        Assert.False(GuideSystem.Instance.IsGuideComplete("5"));
    }

    /// <summary>
    /// Guides 1 to 4, 9 and 10 are done; both the recharge test and the device-done test start from
    /// this map.
    /// </summary>
    static readonly JsonObject s_objGuidesDone = new JsonObject { ["1"] = "22", ["2"] = "17", ["3"] = "17", ["4"] = "13", ["9"] = "9", ["10"] = "4" };

    [Fact]
    public void TheRechargeGuideStartsAtTheRechargeButtonAndEndsAtTheUnpaidRecharge()
    {
        using var player = AtMain(5, s_objGuidesDone.DeepClone().AsObject());
        // Main may open the activity screen; Escape closes it if it shows within 3 seconds, and
        // otherwise the test just goes on.
        if (player.Until(() => player.Show().Contains("ActivityInterface"), 3f))
            player.Key(UnityEngine.KeyCode.Escape);
        player.Call("MainInterface", "OnGUIRecharge", null);
        Assert.Equal("Your first gems come with a bonus. Let me show you.", Tap(player, 1)[0]);
        Assert.True(player.Shows("Dialog_ClickFirstRechargeBtn"));
        player.Call("MainInterface", "OnClickSideBtn", null);
        Assert.True(player.Shows("ShowRecharge_benefit"));
        // The benefit panel shows the recharge card award, which is tapped for its details and
        // then closed.
        Assert.Contains("ShowRecharge(Clone)/m_pobjCardAward/m_labName  Dawn Seraph", player.Show());
        player.Click("ShowRecharge_benefit");
        Assert.True(player.Shows("ClickDetailCard_Dialog"));
        player.Call("MainInterface/m_pobjRechargePanel/ShowRecharge(Clone)/m_pobjCardAward", "OnClickCard", null);
        Assert.True(player.Shows("ClickDetailCard_Dialog2"));
        player.Click("IxleniaCardDetails");
        Assert.True(player.Shows("Dialog_ClickRechargeBtn"));
        player.Call("MainInterface/m_pobjRechargePanel/ShowRecharge(Clone)", "OnRecharge", null);
        // Recharging opens the payment screen at 500 without paying; the guide is then over and
        // the device's UserSettings records it as done.
        Assert.True(player.Shows("\nRecharge/m_CashNum  500"));
        Assert.False(GuideSystem.Instance.InAnyGuide);
        Assert.True(UserSettings.HaveDoRechargeGuide);
    }

    // On the map with a ticket, stage 1-2 won and 1-3 not yet: the guide shows the shop's packs, gives a ticket (the
    // server's too) and ends at a draw.
    [Fact]
    public void TheTicketGuideStartsOnTheMapBeforeStage1_3IsWonAndEndsAtADraw()
    {
        using var player = MapStageTests.AtMap(account =>
        {
            MapStageTests.Won(account, 0, "1", "2");
            // Stages 1 and 2 are seeded won, then the second entry, stage 2, is lowered to one
            // level finished and one ticket is given.
            account.State["stages"][1]["FinishedStage"] = 1;
            account.User["Ticket"] = "1";
        });
        Assert.Equal("The shop has card packs. Let me show you how to open one.", Tap(player, 1)[0]);
        Assert.True(player.Shows("Dialog_ClickButtonShop"));
        player.Call("MainInterface", "OnShop", null);
        // The seventh of seven dialogues offers the ticket, and its award box follows.
        Assert.Equal("Here is a ticket. Try it on a pack!", Tap(player, 7)[6]);
        Assert.Equal(new[] { "Tickets +1" }, Awards(player, 1));
        Assert.True(player.Shows("Dialog_ClickShopTicketBug"));
        // storeElement3 is the fourth store element, zero-based; tapping it makes the draw that
        // ends the guide.
        player.Click("UIStore/m_UIGrid/storeElement3");
        Assert.True(player.Until(() => UserSettings.HaveDoTicketBugGuide));
        // The server's count goes from 1 to 2: the seeded ticket plus the awarded one.
        Assert.Equal("2", (string)OnlyAccount(player).User["Ticket"]);
    }

    [Fact]
    public void AGuideTheDeviceHasDoneIsNotBuilt()
    {
        using var player = AtMain(5, s_objGuidesDone.DeepClone().AsObject());
        // Guide 11 is built at first; once the device flag is set and the client restarts to main,
        // guide 12 is built and guide 11 is not.
        Assert.True(GuideSystem.m_objGuidesData.ContainsKey("11"));
        UserSettings.HaveDoTicketBugGuide = true;
        player.Restart();
        player.ToMain();
        Assert.True(player.Until(() => GuideSystem.m_objGuidesData.ContainsKey("12")));
        Assert.False(GuideSystem.m_objGuidesData.ContainsKey("11"));
    }

    [Fact]
    public void AFinishedGuideKeptOnTheServerIsNotBuiltAtTheNextLogin()
    {
        using var player = AtMain(1, new JsonObject { ["1"] = "22" });
        // With guide 1 finished on the server, one dialogue shows on the map, guide 2 runs, and
        // guide 1 is never built.
        Assert.Equal("The road is clear. Who is that standing by the bridge?", Tap(player, 1)[0]);
        Assert.Contains("MapUI_en/m_strLbName  Green Vale", player.Show());
        Assert.False(GuideSystem.m_objGuidesData.ContainsKey("1"));
        Assert.True(GuideSystem.Instance.InGuide("2"));
    }
}
