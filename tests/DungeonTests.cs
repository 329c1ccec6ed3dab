using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// The tower of world.json's "dungeon": floors 1-10 are the Goblin Scouts' (100 coins, 20 exp and 5 anger a floor; floor
// 10 also gives card 6 Griffin Rider, 4 stars, and 2 chips of card 7 Paladin King), floors 91-100 the Abyss Throne's,
// which two level-15 Town Archers can't beat. Floor 7's condition, "Win within 14 rounds", pays 10 gems and a ticket.
// Buffs 1-3 are offered first (20, 20 and 40 anger), 4-6 after a renewal; renewals cool down 30 minutes, cleared for 5
// gems a started 10. A revive costs 10 gems, 10 more for each one bought today.
public class DungeonTests
{
    // A level-12 player past the guides (the arena's included) who has shared already, with a default deck of two
    // level-15 Town Archers, in the tower from the arena; tower: the player's State["dungeon"] to seed (other accounts
    // made later keep theirs).
    static Host.Player AtTower(Action<JsonNode> tower, Action<Account> seed = null)
    {
        // The callback runs for every account the game makes; only uid 1001 is changed, so the
        // accounts tests add later keep their defaults.
        var player = NewGame.AtMain(account =>
        {
            if (account.Uid != "1001") return;
            account.User["Level"] = "12";
            NewGame.PastTheGuides(account);
            account.State["shared"] = true;
            NewGame.Archers(account);
            // The tower callback runs after the deck is set, and seed runs last, so seed can
            // override any value set above.
            tower(account.State["dungeon"]);
            seed?.Invoke(account);
        });
        // An activity screen may cover main; Until waits up to 5 seconds for it and Escape closes
        // it, and if none shows the walk goes on after the wait.
        if (player.Until(() => player.Show().Contains("ActivityInterface"), 5f))
            player.Key(UnityEngine.KeyCode.Escape);
        // The tower is entered from the arena, so the arena screen must be up before its tower
        // button is called.
        player.Call("MainInterface", "OnClickAtheletics", null);
        player.Until(() => player.Show().Contains("\nArena\n"));
        player.Call("Arena", "OnClickDungeon", null);
        // Matching the path plus two spaces waits for the floor label's text, not just its object,
        // so the screen's data has loaded before the test reads it.
        Assert.True(player.Until(() => player.Show().Contains("DungeonMain/m_labelCurFloor  ")));
        return player;
    }

    // The floors' screen.
    static Host.Player AtFloors(Action<JsonNode> tower, Action<Account> seed = null)
    {
        var player = AtTower(tower, seed);
        player.Call("DungeonMain", "OnClickBattle", null);
        Assert.True(player.Until(() => player.Show().Contains("BattleMain_en/m_strlabelCount  ")));
        return player;
    }

    /// <summary>
    /// Relies on the player's account being the first one the server holds; tests add other
    /// accounts only after this one exists.
    /// </summary>
    static Account Me(Host.Player player) => player.Server.Accounts.Values.First();

    static JsonNode Tower(Host.Player player) => Me(player).State["dungeon"];

    /// <summary>
    /// Rows are named by a zero-based three-digit index within a ten-floor block: floor 7 is row
    /// "006", floor 8 is "007", and floor 100 is "009".
    /// </summary>
    const string Rows = "BattleMain_en/m_Cycle/m_objGrids/";

    // The floor picked is fought at double speed (the auto button ends a manual fight) to its result box.
    static string Fight(Host.Player player, string row)
    {
        // Picking the row first sets the floor that the battle button then starts.
        player.Call(Rows + row, "OnClickFloor", null);
        player.Call("BattleMain_en", "OnClickBattle", null);
        // The defender's name being set marks the battle ground as ready for the speed and auto
        // buttons.
        Assert.True(player.Until(() => player.Show().Contains("BattleGround/m_pobjDefender/m_pobjLabelNickName  ")));
        player.Click("BattleGround/m_pobjAccelerateButton");
        player.Click("BattleGround/m_pobjAutoButton");
        // The result box can take up to 30 seconds; the whole show is returned so callers check
        // the defender's name and the result labels from one snapshot.
        Assert.True(player.Until(() => player.Show().Contains("Battle_Result_MsgBox"), 30f));
        return player.Show();
    }

    // An award slides in; once in, a tap takes it out.
    static void Take(Host.Player player, string title)
    {
        // The screen is passed as the failure message, so a missing award prints what was showing
        // instead.
        Assert.True(player.Until(() => player.Show().Contains("m_pobjLabelTitle  " + title), 3f), player.Show());
        // The one-second wait lets the slide finish before the tap.
        player.Wait(1f);
        player.Click("Slider_MsgBox");
    }

    [Fact]
    public void TheTowerOpensAtTheNextFloorAndExplainsItself()
    {
        // CurrentLayer holds the last floor cleared and the screen shows the next: 99 gives floor
        // 100, the top.
        using var player = AtTower(tower => tower["CurrentLayer"] = 99);
        string show = player.Show();
        Assert.Contains("DungeonMain/m_labelCurFloor  100", show);
        Assert.Contains("DungeonMain/m_strlabel1  Floor 100", show);
        Assert.Contains("DungeonMain/m_objBtnBattle\n", show);
        Assert.DoesNotContain("DungeonMain/m_objBtnSweep", show);
        Assert.DoesNotContain("DungeonMain/Next", show);

        // The help box's text must begin with the tower's floor count.
        player.Call("DungeonMain", "OnClickHelp", null);
        Assert.Contains("DungeonMain/HelpInfoUI(Clone)/m_pobjContent  The tower has 100 floors.", player.Show());
    }

    [Fact]
    public void TheSweepClimbsToYesterdaysFloorAndListsItsAwards()
    {
        // RaidsLayer is the floor the sweep climbs to, and RaidsStatus "0" leaves the sweep open
        // for use.
        using var player = AtTower(tower =>
        {
            tower["RaidsLayer"] = 12;
            tower["RaidsStatus"] = "0";
        });
        Assert.Contains("DungeonMain/m_objBtnSweep\n", player.Show());
        Assert.Contains("DungeonMain/Next/Label  Next: floor 2", player.Show());
        player.Call("DungeonMain", "OnClickSweep", null);
        Assert.Contains("DungeonMain/F/AniFloor(Clone)", player.Show());
        // The floor animation plays first; the sweep is done once the eighth line, 7_0, is listed,
        // allowed 14 seconds.
        Assert.True(player.Until(() => player.Show().Contains("m_objShowSweepRusultPrefab(Clone)/m_objGrid/7_0"), 14f));
        string show = player.Show();
        // The awards are floors 1-10's plus more for 11-12: exp 250 is 10 × 20 plus 50, anger 60
        // is 10 × 5 plus 10, and floor 10's Griffin Rider card and two Paladin King chips show as
        // the card and fragment lines.
        foreach (string line in new[] { "0_0  [ff0000]You got:[-]", "1_0  [000000]Coins * 1240[-]", "2_0  [000000]Exp * 250[-]",
            "3_0  [000000]Anger * 60[-]", "4_0  [ff0000]A-rank [000000]Griffin Rider Card X 1", "7_0  [ff0000]S-rank [000000]Paladin King Fragments X 2" })
            Assert.Contains("DungeonMain/m_objShowSweepRusultPrefab(Clone)/m_objGrid/" + line, show);
        // The sweep leaves CurrentLayer at 12, so the screen already offers floor 13 to fight.
        Assert.Contains("DungeonMain/m_labelCurFloor  13", show);
        Assert.Contains("DungeonMain/m_objBtnBattle\n", show);

        player.Click("DungeonMain/m_objShowSweepRusultPrefab(Clone)");
        Assert.DoesNotContain("m_objShowSweepRusultPrefab(Clone)", player.Show());
        Assert.Equal(250, UserData.Instance.Info.Exp);
        // The stored value stays one below the floor shown, as at floor 100 above.
        Assert.Equal(12, Battle.Int(Tower(player)["CurrentLayer"]));
        // RaidsStatus turns from "0" to "1" once the sweep has run.
        Assert.Equal("1", (string)Tower(player)["RaidsStatus"]);
        // The account starts with 5000 coins (the 5100 after one floor's 100 elsewhere shows it),
        // plus the sweep's 1240.
        Assert.Equal(6240, Battle.Int(Me(player).User["Coins"]));
        Assert.Contains(Me(player).State["cards"].AsArray(), card => (string)card["CardId"] == "6");
        Assert.Equal(2, Battle.Int(Me(player).State["chips"]["7"]));
    }

    [Fact]
    public void TheFloorsShowTheirConditionsTheRevivesAndTheBuff()
    {
        using var player = AtFloors(tower =>
        {
            // CurrentLayer 7 puts the floors screen on floor 8; FinishedBoss lists,
            // comma-separated, the floors whose conditions were met, so row "006" for floor 7
            // shows its finished mark.
            tower["CurrentLayer"] = 7;
            tower["FinishedBoss"] = "3,7";
            tower["Resurrection"] = 2;
            // Buff 2 is held, and the buff button then shows its text.
            tower["BuffId"] = "2";
        });
        string show = player.Show();
        Assert.Contains("BattleMain_en/m_labelCurFloor  8", show);
        Assert.Contains(Rows + "006/m_IDlabelFloor  Floor 7", show);
        Assert.Contains(Rows + "006/m_labelCondition  Win within 14 rounds", show);
        // A cleared floor is not selectable; the select sprite moves to row "007", the next floor.
        Assert.Contains(Rows + "006/m_labelFinish", show);
        Assert.DoesNotContain(Rows + "006/m_spriteSelect", show);
        Assert.Contains(Rows + "007/m_IDlabelFloor  Floor 8", show);
        Assert.Contains(Rows + "007/m_spriteSelect", show);
        Assert.Contains("BattleMain_en/m_strlabelCount  Revives left: 2", show);
        Assert.Contains("BattleMain_en/B/T", show);

        player.Call("BattleMain_en", "OnClickBuff", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Your cards have 10% more HP.", player.Show());
    }

    [Fact]
    public void AFloorWonWithinItsRoundsPaysItsAwardsAndOpensTheNext()
    {
        // CurrentLayer 6 makes floor 7 the next, row "006", whose condition is winning within 14
        // rounds.
        using var player = AtFloors(tower => tower["CurrentLayer"] = 6);
        string show = Fight(player, "006");
        Assert.Contains("BattleGround/m_pobjDefender/m_pobjLabelNickName  Goblin Scouts", show);
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelCoin3  100", show);
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelExp3  20", show);
        Assert.Contains("Battle_Result_MsgBox/m_pobjAnger  5", show);

        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        // The two-archer deck wins inside the rounds, so floor 7's condition pays 10 gems and a
        // ticket, each sliding in one after the other in this order.
        Take(player, "Gems +10");
        Take(player, "Tickets +1");
        Assert.True(player.Until(() => player.Show().Contains("BattleMain_en/m_labelCurFloor  8")));
        show = player.Show();
        Assert.Contains(Rows + "006/m_labelFinish", show);
        Assert.Contains(Rows + "007/m_spriteSelect", show);
        // Gems go from the starting 500 to 510 and coins from 5000 to 5100.
        Assert.Contains("MainInterface/m_pobjGemLabel  510", show);
        Assert.Contains("MainInterface/m_pobjCoinLabel  5100", show);
        Assert.Equal(7, Battle.Int(Tower(player)["CurrentLayer"]));
        // FinishedBoss was empty, so floor 7 becomes its only entry.
        Assert.Equal("7", (string)Tower(player)["FinishedBoss"]);
        Assert.Equal(5, Battle.Int(Tower(player)["Anger"]));
        Assert.Equal("1", (string)Me(player).User["Ticket"]);
    }

    [Fact]
    public void AFourStarCardWonStillLetsTheFloorsReload()
    {
        // Floor 10 is seeded as already finished so that only its card and chips slide in, with no
        // condition awards before them.
        using var player = AtFloors(tower =>
        {
            tower["CurrentLayer"] = 9;
            tower["FinishedBoss"] = "10";
        });
        Fight(player, "009");
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        Take(player, "You got a card: Griffin Rider");
        Take(player, "You got Paladin King fragments x2");
        // After a four-star card the floors screen still reloads, now offering floor 11.
        Assert.True(player.Until(() => player.Show().Contains("BattleMain_en/m_labelCurFloor  11")));
        // The player has shared already (AtTower sets it), so no share box may appear.
        Assert.DoesNotContain("SoftBlogMsgBox", player.Show());
        Assert.Contains(Me(player).State["cards"].AsArray(), card => (string)card["CardId"] == "6");
        Assert.Equal(2, Battle.Int(Me(player).State["chips"]["7"]));
    }

    [Fact]
    public void ALostFightCostsARevive()
    {
        using var player = AtFloors(tower =>
        {
            // Floor 100's defender can't be beaten by the archers, and Resurrection 0 means one
            // last revive is left.
            tower["CurrentLayer"] = 99;
            tower["Resurrection"] = 0;
        });
        Assert.Contains(Rows + "009/m_IDlabelFloor  Floor 100", player.Show());
        string show = Fight(player, "009");
        Assert.Contains("BattleGround/m_pobjDefender/m_pobjLabelNickName  Abyss Throne", show);
        Assert.Contains("Battle_Result_MsgBox/m_pobjAnger  0", show);

        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        Assert.True(player.Until(() => player.Show().Contains("BattleMain_en/m_strlabelCount  No revives left")));
        // A loss takes a revive: 0 becomes -1, which shows as none left, and CurrentLayer stays at
        // 99.
        Assert.Equal(-1, Battle.Int(Tower(player)["Resurrection"]));
        Assert.Equal(99, Battle.Int(Tower(player)["CurrentLayer"]));
    }

    [Fact]
    public void WithNoReviveLeftNoFightStarts()
    {
        using var player = AtFloors(tower =>
        {
            tower["CurrentLayer"] = 6;
            tower["Resurrection"] = -1;
        });
        // With Resurrection at -1 the client still calls the server's Fight, but no battle ground
        // opens.
        player.Call("BattleMain_en", "OnClickBattle", null);
        Assert.True(player.Until(() => !player.Show().Contains("BattleGround")));
        // Calls is read under the server's lock, the same one tests hold while changing accounts.
        lock (player.Server) Assert.Contains("dungeon.php/Fight", player.Server.Calls);
        Assert.Equal(6, Battle.Int(Tower(player)["CurrentLayer"]));
        Assert.Contains("BattleMain_en/m_strlabelCount  No revives left", player.Show());
    }

    [Fact]
    public void ARevivePaidForInGemsIsAddedAndTheNextCostsMore()
    {
        // The first revive of the day costs 10 gems; buying one moves -1 to 0, the count the
        // floors screen shows.
        using var player = AtFloors(tower => tower["Resurrection"] = -1);
        player.Call("BattleMain_en", "OnClickAdd", null);
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Buy a revive for 10 gems?", player.Show());

        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        Assert.True(player.Until(() => player.Show().Contains("BattleMain_en/m_strlabelCount  Revives left: 0")));
        Assert.Contains("MainInterface/m_pobjGemLabel  490", player.Show());
        Assert.Equal("490", (string)Me(player).User["Cash"]);
        Assert.Equal(0, Battle.Int(Tower(player)["Resurrection"]));

        player.Call("BattleMain_en", "OnClickAdd", null);
        // Each revive bought today adds 10, so the second costs 20.
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Buy a revive for 20 gems?", player.Show());
    }

    [Fact]
    public void ABuffIsBoughtWithAngerAndAngerWithGems()
    {
        using var player = AtFloors(tower =>
        {
            // 30 anger covers buff 1's 20 but not buff 3's 40; DisableBuff greys buff 2's button.
            tower["Anger"] = 30;
            tower["DisableBuff"] = new JsonArray("2");
        });
        player.Call("BattleMain_en", "OnClickAnger", null);
        Assert.True(player.Until(() => player.Show().Contains("AngerMain/m_labelContent3  Your cards attack 20% harder.")));
        string show = player.Show();
        Assert.Contains("AngerMain/m_labelAnger  30", show);
        Assert.Contains("AngerMain/m_labelContent1  Your cards attack 10% harder.", show);
        Assert.Contains("AngerMain/m_labelCount3  40", show);
        Assert.Equal("button_0_gray", player.Find("AngerMain/m_spriteBtn2").GetComponent<UISprite>().spriteName);
        Assert.Equal("button_0", player.Find("AngerMain/m_spriteBtn1").GetComponent<UISprite>().spriteName);

        // Buying buff 1 takes its 20 anger, 30 to 10, greys its button and stores it as BuffId.
        player.Call("AngerMain", "OnClickExchange1", null);
        Assert.True(player.Until(() => player.Show().Contains("AngerMain/m_labelAnger  10")));
        Assert.Equal("button_0_gray", player.Find("AngerMain/m_spriteBtn1").GetComponent<UISprite>().spriteName);
        Assert.Equal("1", (string)Tower(player)["BuffId"]);

        // Anger is bought 20 at a time for 10 gems: 10 anger becomes 30 and gems 500 become 490.
        player.Call("AngerMain", "OnClickAdd", null);
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Buy 20 anger for 10 gems?", player.Show());
        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        Assert.True(player.Until(() => player.Show().Contains("AngerMain/m_labelAnger  30")));
        Assert.Equal("490", (string)Me(player).User["Cash"]);

        player.Call("AngerMain", "OnClickBack", null);
        Assert.True(player.Until(() => player.Show().Contains("BattleMain_en/B/T")));
        player.Call("BattleMain_en", "OnClickBuff", null);
        // The buff button now shows buff 1, the one just bought.
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Your cards attack 10% harder.", player.Show());
    }

    [Fact]
    public void NewOffersReplaceTheBuffsAndCoolDown()
    {
        // DisableBuff greys buff 1 among the first three offers.
        using var player = AtFloors(tower => tower["DisableBuff"] = new JsonArray("1"));
        player.Call("BattleMain_en", "OnClickAnger", null);
        // A timer of 00:00:00 means no cooldown, so the renewal below is free.
        Assert.True(player.Until(() => player.Show().Contains("AngerMain/m_labelTime  00:00:00")));
        player.Call("AngerMain", "OnClickRefresh", null);
        // The renewal replaces buffs 1-3 with 4-6, clears the greyed button and starts the
        // 30-minute cooldown, shown as 29:5x.
        Assert.True(player.Until(() => player.Show().Contains("AngerMain/m_labelContent1  Your cards have 20% more HP.")));
        Assert.Contains("AngerMain/m_labelContent3  Your cards have 30% more HP.", player.Show());
        Assert.Contains("AngerMain/m_labelTime  29:5", player.Show());
        Assert.Equal("button_0", player.Find("AngerMain/m_spriteBtn1").GetComponent<UISprite>().spriteName);
        // Offers counts the renewals made.
        Assert.Equal(1, Battle.Int(Tower(player)["Offers"]));
    }

    [Fact]
    public void NewOffersInTheCooldownAreBoughtByClearingItFirst()
    {
        // CdUntil is a Unix time in seconds; 1000 seconds ahead is 16 minutes 40, two started
        // 10-minute blocks, so clearing costs 2 × 5 = 10 gems.
        using var player = AtFloors(tower => tower["CdUntil"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1000);
        player.Call("BattleMain_en", "OnClickAnger", null);
        Assert.True(player.Until(() => player.Show().Contains("AngerMain/m_labelTime  16:")));
        player.Call("AngerMain", "OnClickRefresh", null);
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Get new offers now for 10 gems?", player.Show());
        // The offers stay as they were until the purchase is agreed.
        Assert.Contains("AngerMain/m_labelContent1  Your cards attack 10% harder.", player.Show());

        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        Assert.True(player.Until(() => player.Show().Contains("AngerMain/m_labelContent1  Your cards have 20% more HP.")));
        Assert.Contains("AngerMain/m_labelTime  29:5", player.Show());
        Assert.Equal("490", (string)Me(player).User["Cash"]);
        // Clearing the cooldown is sent to the server before the renewal, in that order.
        lock (player.Server) Assert.Equal(new[] { "dungeon.php/ClearBufferCd", "dungeon.php/RefreshBuffer" }, player.Server.Calls.TakeLast(2));
    }

    [Fact]
    public void AFloorsReplaysArePlayedBack()
    {
        using var player = AtFloors(tower => tower["CurrentLayer"] = 6);
        // The lock keeps the server from serving the client while the other account and its fight
        // are built.
        lock (player.Server)
        {
            Account other = player.Server.NewAccount();
            other.User["NickName"] = "Rowena";
            other.User["Level"] = "14";
            Fight fight = Battle.Start(player.Server, Battle.Fighter(player.Server, other), Battle.Npc(player.Server, "Goblin Scouts", "15", 5, "15_0,22_0", ""), false);
            // The win is recorded at Layer 7, floor 7, the floor of row "006" picked below, and
            // its replay is stored under the fight's id.
            other.State["dungeonWins"] = new JsonArray(new JsonObject { ["Layer"] = 7, ["BattleId"] = fight.Id });
            other.State["replays"] = new JsonObject { [fight.Id] = Battle.Answer(fight, fight.Rounds, null) };
        }
        player.Call(Rows + "006", "OnClickFloor", null);
        player.Call("BattleMain_en", "OnClickHistory", null);
        // The record row shows the other account's name and level.
        Assert.True(player.Until(() => player.Show().Contains("Records/m_pobjGrid/RecordItem(Clone)/m_pobjName  Rowena")));
        Assert.Contains("Records/m_pobjGrid/RecordItem(Clone)/m_pobjLevel  LV.14", player.Show());

        player.Click("Records/m_pobjGrid/RecordItem(Clone)");
        // The replay plays the stored fight, with the recorded account as the attacker.
        Assert.True(player.Until(() => player.Show().Contains("BattleGround/m_pobjDefender/m_pobjLabelNickName  Goblin Scouts")));
        Assert.Contains("BattleGround/m_pobjAttacker/m_pobjLabelNickName  Rowena", player.Show());
    }

    [Fact]
    public void TheRanksShowTodaysClimbersTheAwardsAndYesterdays()
    {
        // Yesterday's date is formatted as yyyy-MM-dd, matching the Old record's Day.
        string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
        using var player = AtTower(tower =>
        {
            tower["CurrentLayer"] = 6;
            tower["FinishedTime"] = "09:30:00";
            // Old holds yesterday's climb, 30 floors, shown only in the history list.
            tower["Old"] = new JsonObject { ["Day"] = yesterday, ["Layer"] = 30, ["FinishedTime"] = "21:00:00" };
        });
        lock (player.Server)
        {
            Account other = player.Server.NewAccount();
            other.User["NickName"] = "Gareth";
            other.User["Level"] = "15";
            // The other account climbs 20 floors today, so it ranks above the player's 6.
            other.State["dungeon"]["CurrentLayer"] = 20;
            other.State["dungeon"]["FinishedTime"] = "10:00:00";
        }
        player.Call("DungeonMain", "OnClickRank", null);
        Assert.True(player.Until(() => player.Show().Contains("TodayRank/m_Cycle/m_objGrids/001/m_labelName")));
        string show = player.Show();
        foreach (string line in new[] { "000/m_labelName  Gareth", "000/m_labelFloors  20 floors", "000/m_labelTime  10:00:00", "000/m_labelRank  1",
            "001/m_labelName  Player1001", "001/m_labelLevel  Level.12", "001/m_labelFloors  6 floors", "001/m_labelRank  2" })
            Assert.Contains("TodayRank/m_Cycle/m_objGrids/" + line, show);

        player.Call("TodayRank", "OnClickRank", null);
        // Rank awards come in bands; row "004" covers ranks 11-50, and the first band pays 10
        // Paladin King items.
        Assert.True(player.Until(() => player.Show().Contains("RankAward/m_Cycle/m_objGrids/004/m_labelRank  11-50")));
        Assert.Contains("RankAward/m_labelCurFoor  6", player.Show());
        Assert.Contains("RankAward/m_Cycle/m_objGrids/000/m_labelRes  Paladin King", player.Show());
        Assert.Contains("RankAward/m_Cycle/m_objGrids/000/m_labelNum  X 10", player.Show());
        player.Call("RankAward", "OnClickBack", null);

        player.Call("TodayRank", "OnClickHistory", null);
        Assert.True(player.Until(() => player.Show().Contains("HistoryRank/m_Cycle/m_objGrids/000/m_labelFloors  30")));
        Assert.Contains("HistoryRank/m_Cycle/m_objGrids/000/m_labelName  Player1001", player.Show());
        // Only the player has a record for yesterday, so the history has a single row.
        Assert.DoesNotContain("HistoryRank/m_Cycle/m_objGrids/001/m_labelName", player.Show());
    }
}
