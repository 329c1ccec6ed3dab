/*
 * Tests the thief list reached from the main interface. AtList puts thieves built by Thief into
 * the account state before the game opens, then opens the list. Each test checks both the shown
 * text and the server's Account, which Mine reads. Times are set relative to BossWarTests.Now, and
 * a "thievesCoolUntil" time still ahead puts the list in its wait.
 */
using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// Thieves of world.json: a level-1 mystic thief (type 1) gives card 6 Griffin Rider and 5 chips of card 7 Paladin King
// when caught; a level-1 elite one (type 2). Each fight pays 300 and 200 coins.
public class ThievesTests
{
    /// <summary>
    /// Takes the first account on the server. In these tests the player's own account is the only
    /// one.
    /// </summary>
    static Account Mine(Host.Player player) => player.Server.Accounts.Values.First();

    /// <summary>
    /// fleeIn is in seconds from BossWarTests.Now; a negative value puts FleeAt in the past. Status
    /// 0 is the default; the list test gives one thief status 2. The other fields are fixed so
    /// tests can match the HP, round and name labels.
    /// </summary>
    static JsonObject Thief(string id, int type, int hp, int status = 0, int fleeIn = 3600) => new JsonObject
    {
        ["UserThievesId"] = id, ["Type"] = type, ["TypeId"] = "1", ["HP"] = hp, ["HPMax"] = 1000, ["Round"] = 2,
        ["NickName"] = "Alice", ["LastAttackerName"] = "Bob", ["Avatar"] = "0", ["Sex"] = "1", ["Status"] = status,
        ["FleeAt"] = BossWarTests.Now + fleeIn,
    };

    static Host.Player AtList(params JsonObject[] thieves)
    {
        // Replaces the account's thieves before the main screen loads. Each call to Thief builds a
        // new object, so every node is added to this array only once.
        var player = BossWarTests.AtMain(account => account.State["thieves"] = new JsonArray(thieves));
        player.Click("MainInterface/m_objActivityList/thief_button");
        // The wait label showing means the list has loaded.
        Assert.True(player.Until(() => player.Show().Contains("ThieveList/m_labelCDTime/m_labelTimeTxt  ")));
        return player;
    }

    [Fact]
    public void TheListShowsEachThiefAndTheWait()
    {
        // Three thieves are set up: one alive, one with 0 HP and status 2, and one that fled 60 s
        // ago.
        using var player = AtList(Thief("1", 1, 600), Thief("2", 2, 0, 2), Thief("3", 2, 900, 0, -60));
        string show = player.Show();
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_strIDThieveType  Mystic thief", show);

        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelLevel  LEVEL.1", show);
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelAttack  600/1000", show);
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelAttackNum  2", show);
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelDiscoverer  Alice", show);
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelLastAttack  Bob", show);
        // FleeAt is 3600 s ahead, so once a second has passed the countdown reads 00:59:xx.
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelRunawayTime/m_labelTimeTxt  00:59:", show);
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_1/m_strIDThieveType  Elite thief", show);
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_1/m_strIDRunaway_2", show);
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_2/m_strIDRunaway_3", show);
        // A thief that has fled shows no countdown.
        Assert.DoesNotContain("Thieve_2/m_labelRunawayTime", show);
        // No cooldown is set, so the wait reads zero.
        Assert.Contains("ThieveList/m_labelCDTime/m_labelTimeTxt  00:00:00", show);
    }

    // world.json "thiefFind" (here each won stage fight): a level-1 mystic thief, named after its finder, flees in an hour.
    [Fact]
    public void AWonStageFightFindsAThief()
    {
        using var player = MapStageTests.AtMap(NewGame.Archers);
        // Locked because the server reads World while the game runs. With Every set to 1, each won
        // stage fight finds a thief.
        lock (player.Server) player.Server.World["thiefFind"]["Every"] = 1;
        MapStageTests.WinTheFirstStage(player);
        Assert.True(player.Until(() => player.Show().Contains("MainInterface/m_objActivityList/thief_button")));
        player.Click("MainInterface/m_objActivityList/thief_button");
        Assert.True(player.Until(() => player.Show().Contains("ThieveList/m_labelCDTime/m_labelTimeTxt  ")));
        string show = player.Show();
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_strIDThieveType  Mystic thief", show);
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelAttack  1000/1000", show);
        // The thief is named after the account that found it and starts at full HP.
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelDiscoverer  Player1001", show);
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelRunawayTime/m_labelTimeTxt  00:59:", show);
    }

    [Fact]
    public void TheThiefPickedIsFoughtAndCaughtForItsCardAndChips()
    {
        using var player = AtList(Thief("1", 2, 900), Thief("2", 1, 50));
        int coins = Battle.Int(Mine(player).User["Coins"]);
        // Row 1 is the second thief passed in, the mystic one with 50 HP.
        player.Click("ThieveList/m_Thieveparent/Thieve_1");
        player.Call("ThieveList", "OnFight", null);
        Assert.True(player.Until(() => player.Show().Contains("BattleGround/m_pobjDefender/m_pobjLabelNickName  Mystic Thief")));
        player.Click("BattleGround/m_pobjAccelerateButton");
        // Accelerating lets the battle finish within the 30 s wait.
        Assert.True(player.Until(() => player.Show().Contains("Battle_Result_MsgBox"), 30f));
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelCoins  300", player.Show());

        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        // Each award slides in for a second before a tap takes it out.
        Assert.True(player.Until(() => player.Show().Contains("Slider_MsgBox")));
        Assert.Contains("Slider_MsgBox/m_pobjMessageBox/MessageBoxContent(Clone)/m_pobjLabelTitle  You got a card: Griffin Rider", player.Show());
        player.Wait(1f);
        player.Click("Slider_MsgBox");
        Assert.True(player.Until(() => player.Show().Contains("m_pobjLabelTitle  You got Paladin King fragments x5")));
        player.Wait(1f);
        player.Click("Slider_MsgBox");
        Assert.True(player.Until(() => player.Show().Contains("ThieveList/m_Thieveparent/Thieve_1/m_strIDRunaway_2")));
        // Only the thief that was fought gets the player as its last attacker; row 0 keeps Bob.
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_1/m_labelLastAttack  Player1001", player.Show());
        Assert.Contains("ThieveList/m_Thieveparent/Thieve_0/m_labelLastAttack  Bob", player.Show());
        // The fight's 300 coins also show on the main interface.
        Assert.Contains("MainInterface/m_pobjCoinLabel  " + (coins + 300), player.Show());
        Assert.Contains(Mine(player).State["cards"].AsArray(), card => (string)card["CardId"] == "6");
        // Chips are keyed by the CardId of the card they belong to.
        Assert.Equal(5, Battle.Int(Mine(player).State["chips"]["7"]));
    }

    [Fact]
    public void FightWithNoThiefDoesNothing()
    {
        using var player = BossWarTests.AtMain();
        player.Call("MainInterface", "OnMenu", null);
        Assert.True(player.Until(() => player.Show().Contains("GameMenu_en")));
        player.Call("GameMenu_en", "OnClickThieveList", null);
        Assert.True(player.Until(() => player.Show().Contains("ThieveList/m_labelCDTime/m_labelTimeTxt  ")));
        // No thief is listed, so there is none to fight.
        player.Call("ThieveList", "OnFight", null);
        player.Wait(0.5f);
        Assert.DoesNotContain("BattleGround", player.Show());
        // No battle opens and no fight request reaches the server. Calls is read under the
        // server's lock.
        lock (player.Server) Assert.DoesNotContain("arena.php/ThievesFight", player.Server.Calls);
    }

    [Fact]
    public void AFightInTheWaitIsRefusedAndTheThiefKeepsItsHp()
    {
        using var player = AtList(Thief("1", 1, 600));
        // The cooldown is set on the server account after the list has loaded, so the screen does
        // not show it yet.
        Mine(player).State["thievesCoolUntil"] = BossWarTests.Now + 600;
        player.Call("ThieveList", "OnFight", null);
        Assert.True(player.Until(() => !player.Show().Contains("BattleGround") && player.Show().Contains("ThieveList/m_Thieveparent/Thieve_0"), 3f));
        Assert.Equal(600, Battle.Int(Mine(player).State["thieves"][0]["HP"]));
        // HP and Round are unchanged, so the refused fight did nothing to the thief.
        Assert.Equal(2, Battle.Int(Mine(player).State["thieves"][0]["Round"]));
    }

    [Fact]
    public void BuyingTheWaitCostsFiveGemsAStartedTenMinutesAndHelpExplains()
    {
        using var player = AtList(Thief("1", 1, 600));
        // 1190 s is 19 min 50 s, two started ten-minute blocks.
        Mine(player).State["thievesCoolUntil"] = BossWarTests.Now + 1190;
        // Reloading the list picks up the cooldown set above, so the wait shows 00:19:xx.
        player.Call("ThieveList", "OnRefresh", null);
        Assert.True(player.Until(() => player.Show().Contains("ThieveList/m_labelCDTime/m_labelTimeTxt  00:19:")));
        player.Call("ThieveList", "OnBuyTime", null);
        // Two started blocks at 5 gems each make the 10 gems asked for.
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Clear the cooldown for 10 gems?", player.Show());

        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        Assert.True(player.Until(() => player.Show().Contains("ThieveList/m_labelCDTime/m_labelTimeTxt  00:00:00"), 2f));
        Assert.Contains("MainInterface/m_pobjGemLabel  490", player.Show());
        // The gem label and the server's Cash both read 490 once the 10 gems are taken.
        Assert.Equal(490, Battle.Int(Mine(player).User["Cash"]));

        player.Call("ThieveList", "OnClickHelp", null);
        Assert.Contains("ThieveList/HelpInfoUI(Clone)/m_pobjContent  Thieves turn up while you fight in the campaign.", player.Show());
    }
}
