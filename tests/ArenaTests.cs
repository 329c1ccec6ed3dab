/*
 * Exercises the arena's free battles, rank battles and ladder from a level-12 lobby, checking the
 * scene dump and the test server's accounts. The setup helpers stack: AtLobby seeds the account
 * and closes the news if it appears, AtArena opens the arena, and AtFreeBattle or AtRankBattle
 * open a list and wait for its fifth row. Fights run through PlayOut; a test then confirms the
 * result box and reads rewards, cooldown timers and counters both on screen and in the account's
 * User and State fields. Cooldowns are seeded as Unix-second end times built from Now.
 */
using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

public class ArenaTests
{
    // A level-12 player past the tutorial's guides (the arena's, 9, included), with a default deck of two level-15 Town
    // Archers, in the arena from the main scene once its news is closed. world.json's five arena players lead the ladder;
    // the player joins it sixth.
    static Host.Player AtArena(Action<Account> seed = null)
    {
        var player = AtLobby(seed);
        player.Call("MainInterface", "OnClickAtheletics", null);
        // \nArena\n matches a dump line that is exactly Arena, the layer's root object, and not a
        // child path such as Arena/m_btnFreeBattle.
        player.Until(() => player.Show().Contains("\nArena\n"));
        return player;
    }

    static Host.Player AtLobby(Action<Account> seed)
    {
        var player = NewGame.AtMain(account =>
        {
            // Level 12 clears the level-11 gate that the level-10 test runs into.
            account.User["Level"] = "12";
            NewGame.PastTheGuides(account);
            NewGame.Archers(account);
            // The test's seed runs after the defaults, so it can override the level, the guides or
            // the deck.
            seed?.Invoke(account);
        });
        // The news may open on top of the lobby; if it does within 5 seconds, Escape closes it,
        // otherwise setup goes on without it.
        if (player.Until(() => player.Show().Contains("ActivityInterface"), 5f))
            player.Key(UnityEngine.KeyCode.Escape);
        return player;
    }

    /// <summary>
    /// The first account the server enumerates is taken as the player's; the ladder test adds a
    /// hundred accounts later and reads no account through this.
    /// </summary>
    static Account Me(Host.Player player) => player.Server.Accounts.Values.First();

    /// <summary>
    /// True when the server's log holds call at least once; read under the same lock the tests take
    /// to edit accounts.
    /// </summary>
    static bool Called(Host.Player player, string call)
    {
        lock (player.Server) return player.Server.Calls.Contains(call);
    }

    /// <summary>
    /// Unix seconds in UTC, the scale the seeded FreeTime and RankTime end times use, so Now + 300
    /// is a cooldown five minutes long.
    /// </summary>
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    static Host.Player AtFreeBattle(Action<Account> seed = null)
    {
        var player = AtArena(seed);
        player.Call("Arena", "OnClickFreeBattle", null);
        // Waiting on row 004's name, the fifth row, means at least the five world.json players are
        // listed.
        player.Until(() => player.Show().Contains("FreeBattle/Panel/Grid/004/m_labelName"));
        return player;
    }

    static Host.Player AtRankBattle(Action<Account> seed = null)
    {
        var player = AtArena(seed);
        player.Call("Arena", "OnClickRankBattle", null);
        player.Until(() => player.Show().Contains("RankBattle_en/Panel/Grid/004/m_labelName"));
        return player;
    }

    // A fight plays out at double speed (the auto button ends a manual one) to its result box.
    static string PlayOut(Host.Player player)
    {
        // The defender's nickname label marks the battle scene as loaded; the accelerate and auto
        // buttons are tapped only after it.
        player.Until(() => player.Show().Contains("BattleGround/m_pobjDefender/m_pobjLabelNickName  "));
        player.Click("BattleGround/m_pobjAccelerateButton");
        player.Click("BattleGround/m_pobjAutoButton");
        // A fight gets up to 30 seconds to reach the result box, longer than the other waits here.
        player.Until(() => player.Show().Contains("Battle_Result_MsgBox"), 30f);
        return player.Show();
    }

    [Fact]
    public void TheArenaOpensFromTheLobbyWithoutTheButtonsSwitchedOffAndBackGoesToTheLobby()
    {
        using var player = AtLobby(null);
        // A release whose function_en switches the tournament off.
        FunctionCtlSystem.m_objLanguageTable["cards_battle"] = 0;
        player.Call("MainInterface", "OnClickAtheletics", null);
        // Show is passed as the failure message, so a failing run prints the whole dump.
        Assert.True(player.Until(() => player.Show().Contains("\nArena/m_btnFreeBattle\n")), player.Show());
        string show = player.Show();
        // Each button is matched as a full dump line, bounded by newlines on both sides.
        foreach (string button in new[] { "m_btnRangeRattle", "m_btnLegionBattle", "m_btnRenLoad" })
            Assert.Contains("\nArena/" + button + "\n", show);
        Assert.DoesNotContain("Arena/m_btnCardsBattle", show);

        // Back must remove the whole arena layer and leave MainInterface as the dump's first line.
        player.Call("Arena", "OnBackButton", null);
        Assert.DoesNotContain("\nArena", player.Show());
        Assert.StartsWith("MainInterface", player.Show());
    }

    [Fact]
    public void APlayerBelowLevelElevenIsToldWhenTheArenaOpens()
    {
        using var player = NewGame.AtMain(account => account.User["Level"] = "10");
        // No wait follows the call: the message box must be in the dump as soon as the handler
        // returns, and the arena must not open.
        player.Call("MainInterface", "OnClickAtheletics", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  The arena opens at level 11.", player.Show());
        Assert.DoesNotContain("\nArena", player.Show());
    }

    [Fact]
    public void TheFreeBattleListShowsTheOtherPlayersAndRefreshes()
    {
        using var player = AtFreeBattle();
        string show = player.Show();
        // Row 000 is Gareth at level 15 with a 75% rate, count 16 and rank 1, carrying a chip; row
        // 003, Ysolde, has count 0, so her rate reads -- and she carries no chip.
        foreach (string line in new[] { "000/m_labelName  Gareth", "000/m_labelLevel  Lv.15", "000/m_labelRate  75%", "000/m_labelCnt  16",
            "000/m_labelRank  1", "000/m_objChip", "003/m_labelName  Ysolde", "003/m_labelRate  --", "003/m_labelCnt  0" })
            Assert.Contains("FreeBattle/Panel/Grid/" + line, show);
        Assert.DoesNotContain("FreeBattle/Panel/Grid/003/m_objChip", show);
        // With no FreeTime seeded the cooldown timer reads zero.
        Assert.Contains("FreeBattle/m_labelCDTime/m_labelTimeTxt  00:00:00", show);

        // Ysolde's Win is changed on the server under its lock; after Refresh her rate must read
        // 100%, so the list is fetched again rather than redrawn from the first answer.
        lock (player.Server) player.Server.Accounts.Values.Single(a => (string)a.User["NickName"] == "Ysolde").User["Win"] = "1";
        player.Call("FreeBattle", "OnClickRefresh", null);
        Assert.True(player.Until(() => player.Show().Contains("FreeBattle/Panel/Grid/003/m_labelRate  100%"), 2f));

        player.Call("FreeBattle", "OnClickHelp", null);
        Assert.Contains("Beat one who carries a chip while your cooldown is over to win chips", player.Show());
    }

    [Fact]
    public void AFreeBattleWonAgainstAChipCarrierWinsChipsAndStartsTheCooldown()
    {
        using var player = AtFreeBattle();
        // Row 002 is chosen by calling its own OnClickRecord, then the fight starts from the list;
        // the dump PlayOut returns must show the large win sprite.
        player.Call("FreeBattle/Panel/Grid/002", "OnClickRecord", null);
        player.Call("FreeBattle", "OnClickFight", null);
        Assert.Contains("Battle_Result_MsgBox/m_pobjSpriteWinLarge", PlayOut(player));

        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        // Confirming the result pays 3 chips, starts a cooldown of about ten minutes, 00:09:5x,
        // and shows 5 in the chosen row's count.
        Assert.True(player.Until(() => player.Show().Contains("m_pobjLabelTitle  Chips +3"), 2f));
        Assert.Contains("FreeBattle/m_labelCDTime/m_labelTimeTxt  00:09:5", player.Show());
        Assert.Contains("FreeBattle/Panel/Grid/002/m_labelCnt  5", player.Show());
        // The manual free-fight request is the one logged, and the server records the chips in
        // State and the win in User.
        Assert.True(Called(player, "arena.php/FreeFightManual"));
        Assert.Equal(3, Battle.Int(Me(player).State["arena"]["Chips"]));
        Assert.Equal("1", (string)Me(player).User["Win"]);
    }

    [Fact]
    public void AFreeBattleDuringTheCooldownWinsNoChip()
    {
        // FreeTime five minutes ahead means the cooldown still runs when the fight is won.
        using var player = AtFreeBattle(account => account.State["arena"] = new JsonObject { ["FreeTime"] = Now + 300 });
        player.Call("FreeBattle/Panel/Grid/002", "OnClickRecord", null);
        player.Call("FreeBattle", "OnClickFight", null);
        PlayOut(player);
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        // Row 002's count reaching 5, as after the rewarded fight, shows the result was handled
        // before checking that no chips came.
        player.Until(() => player.Show().Contains("FreeBattle/Panel/Grid/002/m_labelCnt  5"), 2f);
        Assert.DoesNotContain("Chips +", player.Show());
        Assert.Equal(0, Battle.Int(Me(player).State["arena"]["Chips"]));
    }

    [Fact]
    public void BuyingOffTheFreeCooldownChargesFiveGemsAMinute()
    {
        // With 100 seconds left the price is 10 gems: at five gems a minute, the started second
        // minute is charged in full, 2 × 5.
        using var player = AtFreeBattle(account => account.State["arena"] = new JsonObject { ["FreeTime"] = Now + 100 });
        player.Call("FreeBattle", "OnBuyTime", null);
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Clear the cooldown for 10 gems?", player.Show());

        // Agreeing clears the timer and takes the gems, 500 → 490, on the gem label and in Cash.
        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        Assert.True(player.Until(() => player.Show().Contains("FreeBattle/m_labelCDTime/m_labelTimeTxt  00:00:00"), 2f));
        Assert.Contains("MainInterface/m_pobjGemLabel  490", player.Show());
        Assert.Equal("490", (string)Me(player).User["Cash"]);
    }

    [Fact]
    public void ACooldownIsNotClearedForAPlayerShortOfGems()
    {
        // A rank cooldown of 100 seconds with only 1 gem, while clearing it costs 2.
        using var player = AtRankBattle(account =>
        {
            account.User["Cash"] = "1";
            account.State["arena"] = new JsonObject { ["RankTime"] = Now + 100 };
        });
        player.Call("RankBattle_en", "OnBuyTime", null);
        // The same 100 seconds cost 2 gems on the rank cooldown, against 10 on the free one.
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Clear the cooldown for 2 gems?", player.Show());
        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        // After half a second the timer still shows one minute and some seconds, so nothing was
        // cleared, and Cash stays 1.
        player.Wait(0.5f);
        Assert.Contains("RankBattle_en/m_labelCDTime/m_labelTimeTxt  00:01:", player.Show());
        Assert.Equal("1", (string)Me(player).User["Cash"]);
    }

    [Fact]
    public void TheRankListShowsThePlayersAboveTheOwnPlaceAndTries()
    {
        using var player = AtRankBattle();
        string show = player.Show();
        // The player is sixth, after the five world.json players, with 10 tries; only the five
        // rows above are listed, so no row 005 exists.
        Assert.Contains("RankBattle_en/m_objMyRank  6", show);
        Assert.Contains("RankBattle_en/m_objBattleCnt  10", show);
        Assert.Contains("RankBattle_en/Panel/Grid/000/m_labelName  Gareth", show);
        Assert.Contains("RankBattle_en/Panel/Grid/004/m_labelRank  5", show);
        Assert.DoesNotContain("RankBattle_en/Panel/Grid/005", show);

        player.Call("RankBattle_en", "OnClickHelp", null);
        Assert.Contains("Rank battles: challenge a player ranked above you", player.Show());
    }

    [Fact]
    public void ARankBattleWonTakesTheFoesPlaceAndATry()
    {
        using var player = AtRankBattle();
        // Row 004 holds rank 5, the place right above the player's.
        player.Call("RankBattle_en/Panel/Grid/004", "OnClickRecord", null);
        player.Call("RankBattle_en", "OnClickFight", null);
        string show = PlayOut(player);
        // The result box shows the win's 50 coins and 20 experience before it is confirmed.
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelCoins  50", show);
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelExp  20", show);

        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        // Winning swaps places: the player takes rank 5 and Bram moves to 6 in the server's data,
        // one try is used (10 → 9), a cooldown of about ten minutes starts and coins go 5000 →
        // 5050.
        Assert.True(player.Until(() => player.Show().Contains("RankBattle_en/m_objMyRank  5"), 2f));
        show = player.Show();
        Assert.Contains("RankBattle_en/m_objBattleCnt  9", show);
        Assert.Contains("RankBattle_en/m_labelCDTime/m_labelTimeTxt  00:09:5", show);
        Assert.Contains("MainInterface/m_pobjCoinLabel  5050", show);
        Assert.Equal("9", (string)Me(player).User["RankTimes"]);
        Assert.Equal(6, Battle.Int(player.Server.Accounts.Values.Single(a => (string)a.User["NickName"] == "Bram").State["arena"]["Rank"]));
    }

    [Fact]
    public void ARankBattleIsRefusedWhileCoolingDown()
    {
        using var player = AtRankBattle(account => account.State["arena"] = new JsonObject { ["RankTime"] = Now + 300 });
        player.Call("RankBattle_en", "OnClickFight", null);
        // Requiring the RankFight call shows the client asked and the server refused, and no
        // battle scene opened; tries and rank stay as they were.
        Assert.True(player.Until(() => Called(player, "arena.php/RankFight") && !player.Show().Contains("BattleGround"), 2f));
        Assert.Contains("RankBattle_en/m_objBattleCnt  10", player.Show());
        Assert.Equal("10", (string)Me(player).User["RankTimes"]);
        Assert.Equal(6, Battle.Int(Me(player).State["arena"]["Rank"]));
    }

    [Fact]
    public void ARankBattleIsRefusedWithNoTryLeft()
    {
        // With no tries left the client still sends RankFight, as the wait requires, and the
        // server's refusal leaves 0.
        using var player = AtRankBattle(account => account.User["RankTimes"] = "0");
        player.Call("RankBattle_en", "OnClickFight", null);
        Assert.True(player.Until(() => Called(player, "arena.php/RankFight") && !player.Show().Contains("BattleGround"), 2f));
        Assert.Contains("RankBattle_en/m_objBattleCnt  0", player.Show());
        Assert.Equal("0", (string)Me(player).User["RankTimes"]);
    }

    [Fact]
    public void BuyingATryAddsOneForItsPrice()
    {
        using var player = AtRankBattle();
        player.Call("RankBattle_en", "OnClickAddCnt", null);
        // A try costs 20 gems: tries go 10 → 11 and gems 500 → 480.
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Buy one more challenge for 20 gems?", player.Show());

        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        Assert.True(player.Until(() => player.Show().Contains("RankBattle_en/m_objBattleCnt  11"), 2f));
        Assert.Contains("MainInterface/m_pobjGemLabel  480", player.Show());
        Assert.Equal("11", (string)Me(player).User["RankTimes"]);
        Assert.Equal("480", (string)Me(player).User["Cash"]);
    }

    [Fact]
    public void TheLadderShowsThePlacesAroundTheOwnAndFromTheTop()
    {
        using var player = AtArena();
        // A hundred players already on the ladder: the arena's own and the player join below them.
        lock (player.Server)
            for (int i = 1; i <= 100; i++)
                player.Server.NewAccount().State["arena"] = new JsonObject { ["Rank"] = i };
        player.Call("Arena", "OnClickRankBattle", null);
        player.Until(() => player.Show().Contains("RankBattle_en/m_objMyRank  106"));
        player.Call("RankBattle_en", "OnClickRank", null);
        // The ladder's first page here is ten rows, ranks 31 to 40, waited on by its last row.
        Assert.True(player.Until(() => player.Show().Contains("RankInterface/Panel/Grid/009/m_labelRank"), 2f));
        Assert.Contains("RankInterface/Panel/Grid/000/m_labelRank  31", player.Show());
        Assert.Contains("RankInterface/Panel/Grid/009/m_labelRank  40", player.Show());

        player.Call("RankInterface", "OnClickTop", null);
        // The trailing newline keeps rank 1 from matching 10 on the same row.
        Assert.True(player.Until(() => player.Show().Contains("RankInterface/Panel/Grid/000/m_labelRank  1\n"), 2f));
        Assert.Contains("RankInterface/Panel/Grid/009/m_labelRank  10", player.Show());

        // My-rank brings the page back to start at 31.
        player.Call("RankInterface", "OnClickMyRank", null);
        Assert.True(player.Until(() => player.Show().Contains("RankInterface/Panel/Grid/000/m_labelRank  31"), 2f));
    }
}
