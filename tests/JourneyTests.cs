using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// The journey: bosses found and fought for points, point targets, ranks and friends' contributions, from the lobby.
public class JourneyTests
{
    /// <summary>
    /// J and S are the root paths of the journey list and of one boss's screen, so asserts are
    /// written as J or S plus a child path.
    /// </summary>
    const string J = "JourneyInterface_en";
    const string S = "JourneyShow_en";

    // A level-10 player past the lobby's guides, at main with the news closed: two Town Archers in the default deck, 90
    // points, the Goblin Warlord found (100 HP left, hit three times), the Frost Witch caught by the player and its
    // points not yet collected, and a friend, Ann, with 700 points who owes the player 70.
    static Host.Player AtMain(out Account me, Action<Account> seed = null)
    {
        // The setup callback can run more than once; only the first account it sees is seeded and
        // returned through me, and later calls return at once.
        Account first = null;
        var player = NewGame.AtMain(account =>
        {
            if (first != null) return;
            first = account;
            account.User["Level"] = 10;
            NewGame.PastTheGuides(account);
            account.State["shared"] = true;
            NewGame.Archers(account);
            JsonNode journey = account.State["journey"];
            journey["points"] = 90;
            JsonNode goblin = journey["bosses"][0], witch = journey["bosses"][1];
            goblin["HPCurrent"] = 100;
            goblin["attackers"] = new JsonArray(new JsonObject { ["Uid"] = account.Uid, ["HP"] = 2900, ["Round"] = 3, ["Card"] = 0 });
            witch["HPCurrent"] = 0;
            // Status 2 with enableAward 1 is the state the server also gives the Goblin once it is
            // beaten, and it is what gives a boss its get button in the list.
            witch["Status"] = 2;
            witch["enableAward"] = 1;
            witch["LastAttacker"] = account.Uid;
            witch["attackers"] = new JsonArray(new JsonObject { ["Uid"] = account.Uid, ["HP"] = 6000, ["Round"] = 5, ["Card"] = 10 });
            // seed runs last, so a test's changes override the defaults set above.
            seed?.Invoke(account);
        });
        me = first;
        // If the activity screen shows within 5 seconds it is closed with Escape, so tests start
        // at main with nothing over it; if it never shows, no key is sent.
        if (player.Until(() => player.Show().Contains("ActivityInterface"), 5f))
            player.Key(UnityEngine.KeyCode.Escape);

        // Ann is made on the server after the game is at main;
        // ABossShowsItsHPCountdownsAndAttackers seeds an attacker with Uid 1002 before she exists
        // and then sees it named Ann.
        Account ann = player.Server.NewAccount();
        ann.User["NickName"] = "Ann";
        ann.User["Level"] = "20";
        ann.State["journey"]["points"] = 700;
        // Each side lists the other as a friend, and the 70 Ann owes is what
        // AFriendsContributionMovesToThePlayersPoints moves into the player's 90.
        me.State["friends"] = new JsonArray(new JsonObject { ["Uid"] = ann.Uid, ["FEnergySurplus"] = 0, ["FEnergySend"] = 1 });
        ann.State["friends"] = new JsonArray(new JsonObject { ["Uid"] = me.Uid, ["FEnergySurplus"] = 0, ["FEnergySend"] = 1 });
        me.State["journey"]["contributions"][ann.Uid] = 70;
        return player;
    }

    /// <summary>
    /// Waits up to 3 seconds for the current-points label; the two spaces in the wait string make
    /// it match only once a value follows the path.
    /// </summary>
    static void Open(Host.Player player)
    {
        player.Click("MainInterface/m_objActivityList/load_button");
        player.Until(() => player.Show().Contains(J + "/m_labelCurPoint  "), 3f);
    }

    // Taps each reward box away as it slides in; the titles shown, in order.
    static List<string> Bonuses(Host.Player player)
    {
        var titles = new List<string>();
        // At most 60 boxes are read, and each turn waits up to a second for one to show, so the
        // loop ends about a second after the last box goes.
        for (int i = 0; i < 60 && player.Shows("\nSlider_MsgBox", 1f); i++)
        {
            // The title's line is path, two spaces, text, so the second part of the split is the
            // title itself.
            string title = player.Show().Split('\n').First(l => l.StartsWith("Slider_MsgBox/") && l.Contains("m_pobjLabelTitle  ")).Split("  ")[1];
            // A box still on screen after the 0.2-second pause is read again; skipping a title
            // equal to the last one keeps it from being listed twice, but two equal boxes in a row
            // also collapse to one.
            if (titles.LastOrDefault() != title) titles.Add(title);
            player.Click("Slider_MsgBox");
            player.Wait(0.2f);
        }
        return titles;
    }

    static int Int(JsonNode node) => Battle.Int(node);

    static int Served(Host.Player player, string call)
    {
        // Counts how often the server answered this call, holding a lock on the server object
        // while counting.
        lock (player.Server) return player.Server.Calls.Count(c => c == call);
    }

    [Fact]
    public void TheLobbyButtonShowsTheBossesPointsRankNextAwardAndTheRules()
    {
        using var player = AtMain(out _);
        Open(player);
        string show = player.Show();
        Assert.Contains(J + "/m_Thieveparent/Thieve_0/m_strIDThieveType  Goblin Warlord", show);
        // 100 of 3000 comes from the seed: the attacker's 2900 plus the 100 HP left.
        Assert.Contains(J + "/m_Thieveparent/Thieve_0/m_labelAttack  100[-]/3000", show);
        Assert.Contains(J + "/m_Thieveparent/Thieve_0/m_labelDiscoverer  Player1001", show);
        // The runaway countdown ticks, so only its hour-and-minute prefix is awaited.
        Assert.True(player.Shows(J + "/m_Thieveparent/Thieve_0/m_labelRunawayTime/m_labelTimeTxt  23:59:"));
        // Rank 2 because Ann's 700 points are above the player's 90; the next target is 100.
        Assert.Contains(J + "/m_labelCurRank  2", show);
        Assert.Contains(J + "/m_labelCurPoint  90", show);
        Assert.Contains(J + "/m_labelNextPoint  100", show);
        Assert.Contains(J + "/m_Value  X5000", show);
        // The rules box opens together with the list and lists the act cards; closing it through
        // its own handler removes it.
        Assert.Contains(J + "/JourneyRule(Clone)/m_ItemGrid/002/m_strlabelHint  Celestial Archon", show);

        player.Call(J + "/JourneyRule(Clone)", "OnClickClose", null);
        Assert.DoesNotContain("JourneyRule", player.Show());
    }

    [Fact]
    public void AClosedJourneyHasNoLobbyButton()
    {
        // isOpen is turned off in the seed before the game reads it, so main gets no journey
        // button and Open is never called.
        using var player = AtMain(out _, account => account.User["JourneyActStatus"]["isOpen"] = false);
        Assert.DoesNotContain("m_objActivityList/load_button", player.Show());
    }

    [Fact]
    public void ABossShowsItsHPCountdownsAndAttackers()
    {
        using var player = AtMain(out Account me, account => account.State["journey"]["bosses"][1]["attackers"].AsArray()
            .Add(new JsonObject { ["Uid"] = "1002", ["HP"] = 1000, ["Round"] = 2, ["Card"] = 0 }));
        // cdUntil is set on the account 450 seconds ahead, which shows as 7 minutes 30 seconds, so
        // only the 00:07: prefix is matched.
        me.State["journey"]["cdUntil"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 450;
        Open(player);
        // Clicking the second boss selects it, so OnClickDetail opens the Frost Witch rather than
        // the first boss.
        player.Click(J + "/m_Thieveparent/Thieve_1");
        player.Call(J, "OnClickDetail", null);
        Assert.True(player.Shows(S + "/m_labelBossName  Frost Witch"));
        string show = player.Show();
        Assert.Contains(S + "/m_labelAttack  [ff0000]0[-]/6000", show);
        Assert.Contains(S + "/m_strIDRunaway_2", show);
        Assert.Contains(S + "/m_labelCDTime/m_labelTimeTxt  00:07:", show);
        // The page starts on the top attacker, the player with 6000 damage, as MVP; OnClickRight
        // steps to the next, whose ATKCount is the added Round of 2.
        Assert.Contains(S + "/m_strlabelPlayerPos  MVP", show);
        Assert.Contains(S + "/m_labelPlayerName  Player1001", show);
        Assert.Contains(S + "/m_labelAtk  6000", show);

        player.Call(S, "OnClickRight", null);
        show = player.Show();
        Assert.Contains(S + "/m_strlabelPlayerPos  No. 2: ", show);
        Assert.Contains(S + "/m_labelPlayerName  Ann", show);
        Assert.Contains(S + "/m_labelATKCount  2", show);
    }

    // The Goblin Warlord's last 100 HP fall: its catch pays gems, a ticket, chips and a 4-star card, and the fight's 10
    // points reach the first target; the English share box closes at once and the list shows it caught.
    [Fact]
    public void BeatingABossCatchesItPaysItsAwardsAndGoesBack()
    {
        using var player = AtMain(out Account me);
        Open(player);
        // With no boss clicked, the detail opens the first boss, the Goblin.
        player.Call(J, "OnClickDetail", null);
        player.Shows(S + "/m_labelBossName  Goblin Warlord");
        player.Call(S, "OnFight", null);
        // The fight plays out in the game, so up to 40 seconds are allowed for the result, which
        // shows 10 points and a 10-minute countdown.
        Assert.True(player.Shows("Battle_Result_MsgBox/m_labelPoints  10", 40f));
        Assert.Contains("Battle_Result_MsgBox/m_labelTimeTxt  00:10:00", player.Show());

        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        // 90 plus the fight's 10 makes 100, the first target, so its box comes among the catch's
        // items.
        Assert.Equal(new[] { "Gems +10", "Tickets +1", "Journey point reward 1 reached", "You got Battle Priest fragments x2", "You got a card: Griffin Rider" },
            Bonuses(player));
        Assert.True(player.Shows(J + "/m_Thieveparent/Thieve_0/m_btnGet"));
        Assert.DoesNotContain(S, player.Show());
        Assert.Contains(J + "/m_labelCurPoint  100", player.Show());
        JsonNode goblin = me.State["journey"]["bosses"][0];
        Assert.Equal(2, Int(goblin["Status"]));
        Assert.Equal(1, Int(goblin["enableAward"]));
        // Gems +10 raises the same starting cash from which the cooldown test's 10-gem purchase
        // leaves 490, so 510 and 490 rest on one start.
        Assert.Equal(510, Int(me.User["Cash"]));
        Assert.Contains(me.State["cards"].AsArray(), c => c["CardId"].ToString() == "6");
    }

    [Fact]
    public void ClearingTheCooldownCostsGemsAndTheRulesShowTheEventsCards()
    {
        using var player = AtMain(out Account me, account => account.State["journey"]["cdUntil"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 450);
        Open(player);
        player.Call(J, "OnClickDetail", null);
        player.Shows(S + "/m_labelCDTime/m_labelTimeTxt  00:07:");
        // The confirm box names the 10-gem price, and the purchase follows OnAgreeButton.
        player.Call(S, "OnBuyTime", null);
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Buy one more challenge for 10 gems?", player.Show());
        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        Assert.True(player.Shows(S + "/m_labelCDTime/m_labelTimeTxt  00:00:00"));
        Assert.Equal(490, Int(me.User["Cash"]));
        // Agreeing zeroes the countdown on screen and cdUntil on the server, and takes the 10
        // gems.
        Assert.Equal(0, Int(me.State["journey"]["cdUntil"]));

        player.Call(S, "OnClickRules", null);
        // The boss screen opens its own rules box, whose first act card is Merida; OnClickTex on
        // that row opens the card's details.
        Assert.True(player.Shows(S + "/JourneyRule(Clone)/m_ItemGrid/000/m_strlabelHint  Merida"));
        player.Call(S + "/JourneyRule(Clone)/m_ItemGrid/000", "OnClickTex", null);
        Assert.True(player.Shows("IxleniaCardDetails/m_TipCardMsg/m_labelName  Merida"));

        // Closing the rules reloads the boss.
        int loads = Served(player, "Journey.php/GetUserJourneyInfo");
        player.Call(S + "/JourneyRule(Clone)", "OnClickClose", null);
        Assert.True(player.Until(() => Served(player, "Journey.php/GetUserJourneyInfo") == loads + 1, 2f));
    }

    [Fact]
    public void TooFewGemsLeaveTheCooldownOn()
    {
        using var player = AtMain(out Account me, account =>
        {
            account.State["journey"]["cdUntil"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 450;
            // Cash is the string 9, one gem under the 10-gem price; Int still reads it as 9 in the
            // assert.
            account.User["Cash"] = "9";
        });
        Open(player);
        player.Call(J, "OnClickDetail", null);
        player.Shows(S + "/m_labelCDTime/m_labelTimeTxt  00:07:");
        player.Call(S, "OnBuyTime", null);
        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        // Half a second is allowed for any reply before checking that the countdown, gems and
        // cdUntil are unchanged.
        player.Wait(0.5f);
        Assert.Contains(S + "/m_labelCDTime/m_labelTimeTxt  00:07:", player.Show());
        Assert.Equal(9, Int(me.User["Cash"]));
        Assert.True(Int(me.State["journey"]["cdUntil"]) > 0);
    }

    [Fact]
    public void AnEventCardTheGameDoesNotKnowIsHidden()
    {
        using var player = AtMain(out _);
        // The world's second act card is changed after start but before the list opens, so the
        // rules box is built from the changed list.
        player.Server.World["journey"]["actCards"][1] = "9999";
        Open(player);
        string show = player.Show();
        Assert.Contains(J + "/JourneyRule(Clone)/m_ItemGrid/000/m_strlabelHint  Merida", show);
        // Rows keep their index names: the unknown card's 001 is left out while Celestial Archon
        // stays 002.
        Assert.DoesNotContain(J + "/JourneyRule(Clone)/m_ItemGrid/001", show);
        Assert.Contains(J + "/JourneyRule(Clone)/m_ItemGrid/002/m_strlabelHint  Celestial Archon", show);
    }

    // Only the caught Frost Witch has a get button: its points are its catch's, its finder's, its MVP's, its last
    // blow's and the act cards'.
    [Fact]
    public void CollectingACaughtBossPointsPaysTheTargetsReached()
    {
        using var player = AtMain(out Account me);
        Open(player);
        // The Witch was seeded caught with its award open; the Goblin is still alive, so only
        // Thieve_1 has a get button.
        Assert.Contains(J + "/m_Thieveparent/Thieve_1/m_btnGet", player.Show());
        Assert.DoesNotContain("Thieve_0/m_btnGet", player.Show());
        player.Call(J + "/m_Thieveparent/Thieve_1", "OnClickGet", null);
        // The popup's labels are parts of the 250 total; three of them are checked.
        Assert.True(player.Shows(J + "/JourneykillPoint(Clone)/m_labelTotal  250"));
        string show = player.Show();
        Assert.Contains(J + "/JourneykillPoint(Clone)/m_labelTitle  Frost Witch", show);
        Assert.Contains(J + "/JourneykillPoint(Clone)/m_label0  100", show);
        Assert.Contains(J + "/JourneykillPoint(Clone)/m_label2  60", show);
        Assert.Contains(J + "/JourneykillPoint(Clone)/m_label4  10", show);

        player.Call(J + "/JourneykillPoint(Clone)", "OnClickClose", null);
        // Closing the popup adds 250 to 90 for 340, passing the 100 and 300 targets, so two target
        // boxes follow and the next target shown is 600.
        Assert.Equal(new[] { "Journey point reward 1 reached", "Journey point reward 2 reached" }, Bonuses(player));
        Assert.True(player.Shows(J + "/m_labelCurPoint  340"));
        Assert.Contains(J + "/m_labelNextPoint  600", player.Show());
        Assert.DoesNotContain("Thieve_1/m_btnGet", player.Show());
        Assert.Equal(340, Int(me.State["journey"]["points"]));
        Assert.Equal(530, Int(me.User["Cash"]));
    }

    [Fact]
    public void PointAwardsShowWhichTargetsAreReceived()
    {
        using var player = AtMain(out _, account =>
        {
            // 150 points with target 1 in reached: row 000 reads Received, and the 300-point row
            // 001 reads Not reached.
            account.State["journey"]["points"] = 150;
            account.State["journey"]["reached"] = new JsonArray(1);
        });
        Open(player);
        player.Call(J, "OnClickPointAward", null);
        const string Grid = J + "/JourneyPointAward(Clone)/m_ItemGrid/";
        // Waiting for row 003 makes sure all four awards are drawn before the screen is read once.
        Assert.True(player.Shows(Grid + "003"));
        string show = player.Show();
        Assert.Contains(Grid + "000/m_strlabelName  5000 coins", show);
        Assert.Contains(Grid + "000/m_strlabelStatus  Received", show);
        Assert.Contains(Grid + "001/m_strlabelPoint  300 points", show);
        Assert.Contains(Grid + "001/m_strlabelStatus  Not reached", show);
        Assert.Contains(Grid + "002/m_strlabelCardInfo  Fragments Griffin Rider X5", show);
        Assert.Contains(Grid + "003/m_strlabelCardInfo  Card Ember Phoenix", show);
    }

    [Fact]
    public void TheRankingListsPlayersByPointsFromTheTopOrAroundOnesOwn()
    {
        using var player = AtMain(out _);
        Open(player);
        player.Call(J, "OnClickRank", null);
        const string Grid = "JourneyRankInterface/Panel/Grid/";
        // Ann, at 700, heads the list and the player, at 90, is second; no third row appears.
        Assert.True(player.Shows(Grid + "001/m_labelName  Player1001"));
        string show = player.Show();
        Assert.Contains(Grid + "000/m_labelName  Ann", show);
        Assert.Contains(Grid + "000/m_labelPoints  700", show);
        Assert.Contains(Grid + "001/m_labelRank  2", show);
        Assert.DoesNotContain(Grid + "002", show);

        player.Call("JourneyRankInterface", "OnClickMyRank", null);
        player.Call("JourneyRankInterface", "OnClickTop", null);
        Assert.True(player.Shows(Grid + "001/m_labelPoints  90"));
        // Opening the list and OnClickTop each ask GetRandList, and OnClickMyRank asks
        // GetMyRandList once.
        Assert.Equal(2, Served(player, "Journey.php/GetRandList"));
        Assert.Equal(1, Served(player, "Journey.php/GetMyRandList"));
    }

    [Fact]
    public void RankAwardsListTheRangesAndACardsDetails()
    {
        using var player = AtMain(out _);
        Open(player);
        player.Call(J, "OnClickRank", null);
        // The awards button is called only after the ranking list has drawn its first row.
        player.Shows("JourneyRankInterface/Panel/Grid/000");
        player.Call("JourneyRankInterface", "OnClickAwards", null);
        const string Grid = "JourneyRankAwardInterface/Panel/Grid/";
        Assert.True(player.Shows(Grid + "003"));
        string show = player.Show();
        Assert.Contains("JourneyRankAwardInterface/m_labelPoints  90", show);
        Assert.Contains(Grid + "000/m_labelRankNum  1", show);
        Assert.Contains(Grid + "000/m_lblAwardDetailName  Celestial Archon", show);
        Assert.Contains(Grid + "001/m_labelRankNum  2-3", show);
        Assert.Contains(Grid + "001/m_lblAwardCount  x 200", show);

        // A row's card picture opens the same card-detail box as the rules box does.
        player.Call(Grid + "000", "OnClickTex", null);
        Assert.True(player.Shows("IxleniaCardDetails/m_TipCardMsg/m_labelName  Celestial Archon"));
    }

    [Fact]
    public void AFriendsContributionMovesToThePlayersPoints()
    {
        using var player = AtMain(out Account me);
        Open(player);
        player.Call(J, "OnClickFriendContribution", null);
        const string Row = "FriendContribution/Panel/Grid/00000";
        Assert.True(player.Shows(Row + "/m_labelName  Ann"));
        string show = player.Show();
        Assert.Contains("FriendContribution/m_objLabelFriendCnt  1", show);
        Assert.Contains(Row + "/m_labelCurPoint  70", show);
        // m_labelCurPoint is what Ann still owes the player, 70; m_labelContributePoitn is Ann's
        // own 700.
        Assert.Contains(Row + "/m_labelContributePoitn  700", show);

        player.Call(Row, "OnClickPoint", null);
        // Taking the 70 gives 90 + 70 = 160, past the 100 target, so a points box and target 1's
        // box follow, and the row drops to 0.
        Assert.Equal(new[] { "Journey points +70", "Journey point reward 1 reached" }, Bonuses(player));
        Assert.True(player.Shows(Row + "/m_labelCurPoint  0"));
        Assert.Equal(160, Int(me.State["journey"]["points"]));
    }
}
