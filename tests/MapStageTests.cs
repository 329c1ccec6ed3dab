using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

public class MapStageTests
{
    // The campaign map of a level-10 player past the tutorial (guides 1-10 finished: none pauses the map), from the
    // main scene once its news is closed. seed sets the account's stages, deck and user.
    public static Host.Player AtMap(Action<Account> seed = null)
    {
        var player = NewGame.AtMain(account =>
        {
            // The seed runs last, so it can override this level, as the level-9 and level-30 tests
            // do.
            account.User["Level"] = 10;
            NewGame.PastTheGuides(account);
            seed?.Invoke(account);
        });
        return ToMap(player);
    }

    // From the main scene once its news is closed, the campaign map.
    static Host.Player ToMap(Host.Player player)
    {
        // Main may open its news as the activity screen; if it shows within 5 seconds, Escape
        // closes it before the map is opened.
        if (player.Until(() => player.Show().Contains("ActivityInterface"), 5f))
            player.Key(UnityEngine.KeyCode.Escape);
        player.Call("MainInterface", "OnButtonMissson", null);
        // The wait's result is not asserted; a test fails on its own checks if the first stage
        // button never shows.
        player.Until(() => player.Show().Contains("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton"));
        return player;
    }

    // Stages won with all their stars (a CounterAttackTime of 1 has long passed).
    public static void Won(Account account, int counterAttackTime, params string[] stages)
    {
        // Each id becomes one stage entry with three levels finished; ids up to 4 go in map 1 and
        // the others in map 2, e.g. "6" gets MapStageId "2".
        var list = new JsonArray();
        foreach (string id in stages)
            list.Add(new JsonObject
            {
                ["MapStageDetailId"] = id, ["MapStageId"] = int.Parse(id) <= 4 ? "1" : "2", ["FinishedStage"] = 3, ["CounterAttackTime"] = counterAttackTime,
            });
        // Replaces any stages list on the account, so tests edit single entries such as stages[1]
        // only after calling this.
        account.State["stages"] = list;
    }

    // A battle plays out once it has begun, at double speed: the auto button ends the manual rounds.
    static string PlayOut(Host.Player player)
    {
        // The defender's nickname label is the sign that the fight has begun, before the speed and
        // auto buttons are clicked.
        player.Until(() => player.Show().Contains("BattleGround/m_pobjDefender/m_pobjLabelNickName  "));
        player.Click("BattleGround/m_pobjAccelerateButton");
        player.Click("BattleGround/m_pobjAutoButton");
        // Allows up to 40 seconds for the result box; the returned text is the dump at that
        // moment, whether or not the box came.
        player.Until(() => player.Show().Contains("Battle_Result_MsgBox"), 40f);
        return player.Show();
    }

    // From the map: stage 1-1 won (the player's deck able to), back to the main scene.
    public static void WinTheFirstStage(Host.Player player)
    {
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        // The first visit to stage 1-1 shows a story dialogue, which is tapped away before its
        // level grid.
        player.Click("White_Dialog");
        player.Click("StageUI_en/m_pobjGrid/0");
        PlayOut(player);
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        // Waits for the unlock notice before leaving the map.
        player.Until(() => player.Show().Contains("NoticeUI"));
        player.Call("MapUI_en", "Backward", null);
    }

    /// <summary>
    /// Finds a stage entry on the server's first account by its MapStageDetailId.
    /// </summary>
    static JsonNode Stage(Host.Player player, string id) => Battle.Find(player.Server.Accounts.Values.First().State["stages"], "MapStageDetailId", id);

    [Fact]
    public void TheMapShowsItsStagesAndStarsAndAMapButtonLoadsThatMap()
    {
        // Eight stages are won with three levels each, so maps 1 and 2 both count 12/12.
        using var player = AtMap(account => Won(account, 0, "1", "2", "3", "4", "5", "6", "7", "8"));
        string show = player.Show();
        Assert.Contains("MapUI_en/m_strLbName  Green Vale", show);
        Assert.Contains("MapUI_en/m_pobjStarCount  12/12", show);
        Assert.Contains("MapUI_en/ChapterInstance/m_pobjContent/03ChapterButton/m_pobjName_en  Bandit Camp", show);
        // A CounterAttackTime of 0 shows no counter-attack marker.
        Assert.DoesNotContain("/m_pobjCounterAttack", show);

        player.Click("MapUI_en/m_pobjGrid/ButtonMap002");
        show = player.Show();
        Assert.Contains("MapUI_en/m_strLbName  Misty Woods", show);
        Assert.Contains("MapUI_en/m_pobjStarCount  12/12", show);
        Assert.Contains("MapUI_en/ChapterInstance/m_pobjContent/01ChapterButton/m_pobjName_en  Fern Path", show);

        // A map whose maze stage is still locked lists its stages too.
        player.Click("MapUI_en/m_pobjGrid/ButtonMap003");
        Assert.Contains("MapUI_en/ChapterInstance/m_pobjContent/01ChapterButton/m_pobjName_en  Quarry Road", player.Show());
    }

    [Fact]
    public void ALockedMazeStageSaysToBeatTheBossFirst()
    {
        // Only map 1's stages are won, so map 2's boss is unbeaten and its first button, the maze,
        // refuses with a message.
        using var player = AtMap(account => Won(account, 0, "1", "2", "3", "4"));
        player.Click("MapUI_en/m_pobjGrid/ButtonMap002");
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Beat this map's boss stage to enter its maze.", player.Show());
    }

    [Fact]
    public void AStageWonGivesItsStarAndUnlocksTheNext()
    {
        using var player = AtMap(NewGame.Archers);
        // Energy is read before the fight so the stage's cost of 2 can be checked at the end.
        int energy = int.Parse(player.Server.Accounts.Values.First().User["Energy"].ToString());
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        Assert.Contains("White_Dialog/m_objContent  The road to Green Vale is guarded. Be ready.", player.Show());
        player.Click("White_Dialog");
        string show = player.Show();
        Assert.Contains("StageUI_en/m_pobjName  Village Gate", show);
        Assert.Contains("StageUI_en/m_pobjGrid/0/m_pobjOption  Win the battle", show);
        Assert.Contains("StageUI_en/m_pobjGrid/0/m_lbLevel  2", show);

        player.Click("StageUI_en/m_pobjGrid/0");
        show = PlayOut(player);
        // The win pays 190 coins and 15 exp and reports the stage's goal as reached.
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelCoins  190", show);
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelExp  15", show);
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelHint  Goal reached: Win the battle", show);

        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        player.Until(() => player.Show().Contains("NoticeUI"));
        show = player.Show();
        // One of map 1's 12 stars after the first level won.
        Assert.Contains("MapUI_en/m_pobjStarCount  1/12", show);
        Assert.Contains("NoticeUI(Clone)/m_pobjNoticeLabel  Old Bridge is unlocked!", show);
        // The notice leaves by itself within 5 seconds.
        Assert.True(player.Until(() => !player.Show().Contains("NoticeUI"), 5f));
        Assert.Equal(1, Battle.Int(Stage(player, "1")["FinishedStage"]));
        Assert.Equal(energy - 2, Battle.Int(player.Server.Accounts.Values.First().User["Energy"]));
    }

    // A log-out while a stage's notice shows ends that notice with the scene: the next stage won shows its own.
    [Fact]
    public void AfterALogOutDuringANoticeTheNextUnlockShowsItsNotice()
    {
        using var player = AtMap(NewGame.Archers);
        WinTheFirstStage(player);
        player.LogOut();
        ToMap(player.QuickLogin());
        // Button 01 is stage 1-2, open after the first win; winning it must show its own notice,
        // though the last one ended with the scene.
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/01ChapterButton");
        player.Click("StageUI_en/m_pobjGrid/0");
        PlayOut(player);
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        Assert.True(player.Until(() => player.Show().Contains("NoticeUI(Clone)/m_pobjNoticeLabel  Herb Garden is unlocked!")));
    }

    [Fact]
    public void OnlyTheNextLevelOfAStageTakesATap()
    {
        using var player = AtMap(account => Won(account, 0, "1"));
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        // Tapping the third level opens no battle; the grid shows that level's goal instead.
        player.Click("StageUI_en/m_pobjGrid/2");
        Assert.DoesNotContain("BattleGround", player.Show());
        Assert.Contains("StageUI_en/m_pobjGrid/2/m_pobjOption  Win with your hero above half HP", player.Show());
    }

    [Fact]
    public void BeatingTheBossOpensTheNextMapAndItsClearAwardFillsTheEnergy()
    {
        using var player = AtMap(account =>
        {
            // Stages 1 to 3 are won, so button 03, the boss, is the next to fight.
            Won(account, 0, "1", "2", "3");
            NewGame.Archers(account);
        });
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/03ChapterButton");
        player.Click("StageUI_en/m_pobjGrid/0");
        PlayOut(player);
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        // The win moves the map on to map 2 and shows its first stage's unlock notice, with the
        // card award box.
        player.Until(() => player.Show().Contains("Fern Path is unlocked!"));
        string show = player.Show();
        Assert.Contains("MapUI_en/m_strLbName  Misty Woods", show);
        Assert.Contains("Slider_MsgBox/m_pobjMessageBox/MessageBoxContent(Clone)/m_pobjLabelTitle  You got a card: Wolf Pup", show);
        Assert.Equal(1, Battle.Int(Stage(player, "4")["FinishedStage"]));

        // The award box is tapped once its collider is enabled, then the boss's closing dialogue
        // is tapped away.
        player.Until(() => player.Find("Slider_MsgBox").GetComponent<UnityEngine.Collider>().enabled);
        player.Click("Slider_MsgBox");
        Assert.True(player.Until(() => player.Show().Contains("White_Dialog/m_objContent  Bandit Chief falls. The way on is open.")));
        player.Click("White_Dialog");
        Account account = player.Server.Accounts.Values.First();
        // awardClear appears on the account once the clear award is taken; energy is then 50 and
        // CardId 16 is owned.
        Assert.True(player.Until(() => account.State["awardClear"] != null));
        Assert.Equal(50, Battle.Int(account.User["Energy"]));
        Assert.Contains(account.State["cards"].AsArray(), card => (string)card["CardId"] == "16");
    }

    [Fact]
    public void AManualRoundSendsTheCardPutInAndATappedCardShowsItsDetails()
    {
        using var player = AtMap(NewGame.Archers);
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        player.Click("White_Dialog");
        player.Click("StageUI_en/m_pobjGrid/0");
        const string card = "BattleGround/m_pobjAttacker/m_pobjWaitingCards/Cards/atk_1";
        // The first waiting card's wait reaching 0 means it can be put in; 20 seconds are allowed.
        Assert.True(player.Until(() => player.Show().Contains(card + "/m_pobjLabelWait  0"), 20f));
        // A second more before tapping a defender card to open its details.
        player.Wait(1f);
        player.Click("BattleGround/m_pobjDefender/m_pobjWaitingCards/Cards/def_1");
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  Imp", player.Show());
        player.Click("IxleniaCardDetails");
        Assert.DoesNotContain("IxleniaCardDetails", player.Show());

        // atk_1 is put in, then one manual round runs; the defender's HP falling to 63 and the
        // card's name on the field show that the round used that card.
        player.Call(card, "WaitingToBattle", null);
        player.Click("BattleGround/m_pobjManualButton");
        Assert.True(player.Until(() => player.Show().Contains("BattleGround/m_pobjDefender/m_pobjLabelHP  63"), 20f));
        Assert.Contains("BattleGround/m_pobjAttacker/m_pobjBattleCardsLocator/atk_1/m_pobjLabelName  Town Archer", player.Show());
    }

    // A player who never recharged: level 10 opens double speed, a recharge quadruple.
    [Fact]
    public void TheSpeedButtonDoublesTheSpeedTillQuadrupleWantsARecharge()
    {
        using var player = AtMap(NewGame.Archers);
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        player.Click("White_Dialog");
        player.Click("StageUI_en/m_pobjGrid/0");
        // At level 10 with no recharge, taps go 1x, then 2x, then a message about recharging that
        // drops back to 1x; the box leaves within 4 seconds.
        Assert.Contains("BattleGround/m_pobjAccelerateButton/Label  1x", player.Show());
        player.Click("BattleGround/m_pobjAccelerateButton");
        Assert.Contains("BattleGround/m_pobjAccelerateButton/Label  2x", player.Show());
        player.Click("BattleGround/m_pobjAccelerateButton");
        Assert.Contains("Scalable_MsgBox", player.Show());
        Assert.Contains("  Quadruple speed opens with your first recharge.", player.Show());
        Assert.Contains("BattleGround/m_pobjAccelerateButton/Label  1x", player.Show());
        Assert.True(player.Until(() => !player.Show().Contains("Scalable_MsgBox"), 4f));
    }

    [Fact]
    public void BelowLevelTenTheSpeedStaysAtOnce()
    {
        using var player = AtMap(account =>
        {
            NewGame.Archers(account);
            // Level 9 overrides AtMap's 10, so the first tap already refuses.
            account.User["Level"] = 9;
        });
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        player.Click("White_Dialog");
        player.Click("StageUI_en/m_pobjGrid/0");
        player.Click("BattleGround/m_pobjAccelerateButton");
        Assert.Contains("  Double speed opens at level 10 or with your first recharge.", player.Show());
        Assert.Contains("BattleGround/m_pobjAccelerateButton/Label  1x", player.Show());
    }

    // Stage 1's counter-attack has come; stage 2's comes when its last level is won, after world.json's delay (here 0).
    [Fact]
    public void ClearingCounterAttacksPaysTheirCoinsAndExp()
    {
        using var player = AtMap(account =>
        {
            // Stage 1 is won with CounterAttackTime 1; stage 2's entry gets two levels done and no
            // counter-attack yet.
            Won(account, 1, "1", "2");
            account.State["stages"][1]["FinishedStage"] = 2;
            account.State["stages"][1]["CounterAttackTime"] = 0;
            NewGame.Archers(account);
            account.User["Level"] = 30;
            // A month card ten days out, written as a date-time text in the server's format.
            account.User["OnCard"] = DateTime.Now.AddDays(10).ToString("yyyy-MM-dd HH:mm:ss");
        });
        // The delay is set under a lock on the server object, so it does not change mid-request
        // for any code that takes the same lock.
        lock (player.Server) player.Server.World["counterAttackDelay"] = 0;
        Assert.DoesNotContain("01ChapterButton/m_pobjCounter", player.Show());
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/01ChapterButton");
        // The third level is stage 2's last; winning it brings the stars to 6/12: stage 1's three
        // plus stage 2's three.
        player.Click("StageUI_en/m_pobjGrid/2");
        PlayOut(player);
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        Assert.True(player.Until(() => player.Show().Contains("MapUI_en/m_pobjStarCount  6/12")));
        // The counter marker is checked after leaving and reopening the map.
        player.Call("MapUI_en", "Backward", null);
        player.Call("MainInterface", "OnButtonMissson", null);
        Assert.True(player.Until(() => player.Show().Contains("MapUI_en/ChapterInstance/m_pobjContent/01ChapterButton/m_pobjCounter")));

        player.Click("MapUI_en/m_pobjButtonClearCounter");
        player.Until(() => player.Show().Contains("Slider_MsgBox"));
        // Clearing pays coins and exp in one box, and stage 2's CounterAttackTime goes back to 0.
        Assert.Contains("m_pobjLabelTitle  Coins +160  Exp +50", player.Show());
        Assert.Equal(0, Battle.Int(Stage(player, "2")["CounterAttackTime"]));
        Assert.DoesNotContain("01ChapterButton/m_pobjCounter", player.Show());
    }

    [Fact]
    public void ClearingCounterAttacksNeedsAMonthCard()
    {
        using var player = AtMap(account =>
        {
            Won(account, 1, "1");
            account.User["Level"] = 30;
        });
        // Level 30 but no month card: clearing is refused and stage 1 keeps its counter-attack.
        player.Click("MapUI_en/m_pobjButtonClearCounter");
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Only month card holders can do this.", player.Show());
        Assert.Equal(1, Battle.Int(Stage(player, "1")["CounterAttackTime"]));
    }

    [Fact]
    public void ACounterAttackedStageIsFoughtAtOnceForNoEnergy()
    {
        using var player = AtMap(account =>
        {
            Won(account, 1, "1");
            NewGame.Archers(account);
        });
        int energy = Battle.Int(player.Server.Accounts.Values.First().User["Energy"]);
        // Under counter-attack, the stage's button starts the fight directly with no level grid,
        // and energy stays unchanged.
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/00ChapterButton");
        PlayOut(player);
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        Assert.True(player.Until(() => !player.Show().Contains("00ChapterButton/m_pobjCounter")));
        Assert.Equal(0, Battle.Int(Stage(player, "1")["CounterAttackTime"]));
        Assert.Equal(energy, Battle.Int(player.Server.Accounts.Values.First().User["Energy"]));
    }

    [Fact]
    public void AFinishedMapReplaysItsStoryAndALockedStageOthersWins()
    {
        using var player = AtMap(account => Won(account, 0, "1", "2", "3", "4"));
        Account rival = player.Server.NewAccount();
        rival.User["NickName"] = "Rival";
        rival.User["Level"] = 9;
        NewGame.Archers(rival);
        // A level-9 rival with the archer deck fights an NPC; the fight and its replay answer go
        // on the rival's state as a win of stage 6.
        Fight fight = Battle.Start(player.Server, Battle.Fighter(player.Server, rival), Battle.Npc(player.Server, "Guard", "8", 7, "9_0", ""), false);
        rival.State["stageWins"] = new JsonArray(new JsonObject { ["MapStageDetailId"] = "6", ["BattleId"] = fight.Id });
        rival.State["replays"] = new JsonObject { [fight.Id] = Battle.Answer(fight, fight.Rounds, null) };

        // The story button of the finished map 1 replays its opening dialogue.
        player.Click("MapUI_en/m_pobjButtonStory");
        Assert.Contains("White_Dialog/m_objContent  The road to Green Vale is guarded. Be ready.", player.Show());
        player.Click("White_Dialog");

        player.Click("MapUI_en/m_pobjGrid/ButtonMap002");
        // Map 2's third button, locked for this player, lists the rival's recorded win instead of
        // a level grid.
        player.Click("MapUI_en/ChapterInstance/m_pobjContent/02ChapterButton");
        player.Until(() => player.Show().Contains("StageRecord/m_pobjGrid/000"));
        Assert.Contains("StageRecord/m_pobjGrid/000/m_pobjName  Rival", player.Show());
        Assert.Contains("StageRecord/m_pobjGrid/000/m_pobjLevel  LV.9", player.Show());

        // Tapping the record plays the rival's fight back; after closing it, the record list shows
        // again and no battle remains.
        player.Click("StageRecord/m_pobjGrid/000");
        PlayOut(player);
        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        Assert.DoesNotContain("BattleGround", player.Show());
        Assert.Contains("StageRecord/m_pobjGrid/000/m_pobjName  Rival", player.Show());
    }
}
