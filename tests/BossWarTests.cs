using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// The boss is world.json's Dread Dragon (card 28) with 1000 HP, weak to cards 6, 13 and 20.
public class BossWarTests
{
    /// <summary>
    /// Unix seconds, so cooldowns can be seeded relative to the present: bossCoolUntil = Now + 90
    /// leaves 90 seconds, which the timer shows as 00:01:xx.
    /// </summary>
    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    /// <summary>
    /// Takes the first of the server's accounts as the player's. Tests that add rival accounts do
    /// so only after the player's account exists.
    /// </summary>
    static Account Mine(Host.Player player) => player.Server.Accounts.Values.First();

    // The main scene of a level-10 player past the tutorial's guides, its news closed; the boss is up, at 600 HP.
    public static Host.Player AtMain(Action<Account> seed = null)
    {
        // The seed runs after Level and the guides are set, so a test's seed can override either
        // of them.
        var player = NewGame.AtMain(account =>
        {
            account.User["Level"] = "10";
            NewGame.PastTheGuides(account);
            seed?.Invoke(account);
        });
        // The boss's HP lives in the shared world data, not in the account, and is set before the
        // boss screen is opened. Tests then expect 600/1000, or 600 minus the honour a fight
        // earned.
        player.Server.World["boss"]["BossCurrentHp"] = 600;
        // Waits up to five seconds for the news panel and presses Escape only if it appeared. If
        // it never shows, nothing is pressed and the lobby is returned as it is.
        if (player.Until(() => player.Show().Contains("ActivityInterface"), 5f))
            player.Key(UnityEngine.KeyCode.Escape);
        return player;
    }

    static Host.Player AtBoss(Action<Account> seed = null)
    {
        var player = AtMain(seed);
        player.Click("MainInterface/m_objActivityList/boss_button");
        // The label followed by its two-space separator only appears once the boss screen has
        // filled its HP text, so this is the sign that the screen has loaded.
        Assert.True(player.Until(() => player.Show().Contains("BossWar/m_labelHP  ")));
        return player;
    }

    [Fact]
    public void TheBossShowsItsHpMyHonourTheWaitsAndItsCards()
    {
        using var player = AtBoss(account =>
        {
            account.State["bossHonor"] = 120;
            account.State["bossCoolUntil"] = Now + 90;
        });
        string show = player.Show();
        Assert.Contains("BossWar/m_labelHP  600/1000", show);
        Assert.Contains("BossWar/m_labelMyHonor  120", show);
        Assert.Contains("BossWar/m_TimeCount/m_labelTimeTxt  00:01:", show);
        Assert.Contains("BossWar/m_BossOverTime/m_labelTimeTxt  00:59:", show);
        Assert.Contains("BossWar/m_BossFeebleCard/m_labelName  Dread Dragon", show);
        Assert.Contains("BossWar/Feeble0/m_labelName  Griffin Rider", show);
        Assert.Contains("BossWar/Feeble2/m_labelName  Mammoth Chief", show);
    }

    /// <summary>
    /// With BossFleeTime at 0 the boss counts as fled, so its button must not open the war screen.
    /// </summary>
    [Fact]
    public void AFledBossWarIsRefusedAndTheLobbyStays()
    {
        using var player = AtMain();
        player.Server.World["boss"]["BossFleeTime"] = 0;
        player.Click("MainInterface/m_objActivityList/boss_button");
        // Half a second gives a refusal time to show. Afterwards no BossWar line may appear, and
        // the dump must still start with the lobby.
        player.Wait(0.5f);
        Assert.DoesNotContain("BossWar", player.Show());
        Assert.StartsWith("MainInterface", player.Show());
    }

    [Fact]
    public void AFightIsPolledForThenWatchedAndPaysCoinsExpAndHonour()
    {
        using var player = AtBoss();
        // Coins are read from the server before the fight so the payout can be checked as a
        // difference.
        int coins = Battle.Int(Mine(player).User["Coins"]);
        player.Call("BossWar", "OnFight", null);
        // The fight is not shown straight away: the test allows up to 15 seconds for the battle
        // scene with the dragon as defender, then up to 30 for the result.
        Assert.True(player.Until(() => player.Show().Contains("BattleGround/m_pobjDefender/m_pobjLabelNickName  Dread Dragon"), 15f));
        player.Click("BattleGround/m_pobjAccelerateButton");
        Assert.True(player.Until(() => player.Show().Contains("Battle_Result_MsgBox"), 30f));
        // Honour is read from the server's account state after the battle. It must be positive and
        // equal the HP the boss lost.
        int honor = Battle.Int(Mine(player).State["bossHonor"]);
        Assert.True(honor > 0);
        string show = player.Show();
        // Every won boss fight here pays a fixed 200 coins and 20 experience. Only the honour
        // varies with the battle.
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelCoins  200", show);
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelExp  20", show);
        Assert.Contains("Battle_Result_MsgBox/m_pobjLabelHint  Honor: +" + honor, show);

        player.Call("Battle_Result_MsgBox", "OnSureButton", null);
        Assert.True(player.Until(() => player.Show().Contains("BossWar/m_labelMyHonor  " + honor)));
        show = player.Show();
        // The boss loses exactly the honour gained. For example, 150 honour leaves 450/1000.
        Assert.Contains("BossWar/m_labelHP  " + (600 - honor) + "/1000", show);
        // After a fight the cooldown is restarted, so the timer reads between four and five
        // minutes.
        Assert.Contains("BossWar/m_TimeCount/m_labelTimeTxt  00:04:", show);
        Assert.Contains("MainInterface/m_pobjCoinLabel  " + (coins + 200), show);
        Assert.Equal(coins + 200, Battle.Int(Mine(player).User["Coins"]));
    }

    [Fact]
    public void ASecondFightWhileOneWaitsIsRefusedAndTheLoadingEnds()
    {
        using var player = AtBoss();
        player.Call("BossWar", "OnFight", null);
        // Read between the two calls, so the asserts below show that the refused second call
        // changed neither honour nor boss HP.
        int honor = Battle.Int(Mine(player).State["bossHonor"]);
        player.Call("BossWar", "OnFight", null);
        // A refused fight must also take down the loading screen within two seconds rather than
        // leave it up.
        Assert.True(player.Until(() => !player.Show().Contains("LoadingUI"), 2f));
        Assert.DoesNotContain("BattleGround", player.Show());
        Assert.Equal(honor, Battle.Int(Mine(player).State["bossHonor"]));
        Assert.Equal(600 - honor, Battle.Int(player.Server.World["boss"]["BossCurrentHp"]));
    }

    [Fact]
    public void BuyingFightTimeCostsTenGemsAStartedMinuteAndEndsTheWait()
    {
        // 290 seconds is 4 minutes 50, which is five started minutes, so the price is 5 × 10 = 50
        // gems.
        using var player = AtBoss(account => account.State["bossCoolUntil"] = Now + 290);
        player.Call("BossWar", "OnBuyTime", null);
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Clear the cooldown for 50 gems?", player.Show());

        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        Assert.True(player.Until(() => player.Show().Contains("BossWar/m_TimeCount/m_labelTimeTxt  00:00:00"), 2f));
        // 500 starting gems minus 50 leaves 450, both on the lobby label and on the server.
        Assert.Contains("MainInterface/m_pobjGemLabel  450", player.Show());
        Assert.Equal(450, Battle.Int(Mine(player).User["Cash"]));
        Assert.Equal(0, Battle.Int(Mine(player).State["bossCoolUntil"]));
    }

    [Fact]
    public void BuyingTimeOnceTheBossIsBeatenIsRefusedAndItsButtonGoes()
    {
        using var player = AtBoss(account => account.State["bossCoolUntil"] = Now + 290);
        // HP 0 means the boss is beaten, so the purchase must be refused even after it is agreed.
        player.Server.World["boss"]["BossCurrentHp"] = 0;
        player.Call("BossWar", "OnBuyTime", null);
        player.Call("Agree_Cancel_Buy_MsgBox", "OnAgreeButton", null);
        Assert.True(player.Until(() => !player.Show().Contains("MainInterface/m_objActivityList/boss_button"), 2f));
        // The cooldown is untouched and the 500 gems are not charged.
        Assert.Contains("BossWar/m_TimeCount/m_labelTimeTxt  00:04:", player.Show());
        Assert.Equal(500, Battle.Int(Mine(player).User["Cash"]));
        // The lobby's activity list hidden and shown again: the boss's button stays gone.
        player.Call("MainInterface", "OnCommonActivity", null);
        player.Call("MainInterface", "OnCommonActivity", null);
        Assert.DoesNotContain("MainInterface/m_objActivityList/boss_button", player.Show());
    }

    [Fact]
    public void TheHonourRanksShowTheTopTenAndMyOwnRank()
    {
        using var player = AtBoss(account => account.State["bossHonor"] = 50);
        // The rivals are added under a lock on the server object, holding off any other code that
        // locks on it while the accounts are created.
        lock (player.Server)
            for (int i = 1; i <= 11; i++)
            {
                Account other = player.Server.NewAccount();
                other.User["NickName"] = "Rival" + i;
                // Rivals get 999 down to 989 honour, all above the player's 50. This puts Rival1
                // first and the player twelfth.
                other.State["bossHonor"] = 1000 - i;
            }
        player.Call("BossWar", "OnRanking", null);
        // Rank_9 is the tenth row, so waiting for it waits for a full top ten.
        Assert.True(player.Until(() => player.Show().Contains("BossWarRanks/m_Rankparent/Rank_9/m_labelName")));
        string show = player.Show();
        Assert.Contains("BossWarRanks/m_Rankparent/Rank_0/m_labelName  Rival1", show);
        Assert.Contains("BossWarRanks/m_Rankparent/Rank_0/m_labelHonor  999", show);
        Assert.Contains("BossWarRanks/m_Rankparent/Rank_0/m_labelLevel  LEVEL.10", show);
        Assert.Contains("BossWarRanks/m_Rankparent/Rank_9/m_labelRankNum  10", show);
        // Eleven rivals exist, but the list stops at ten rows.
        Assert.DoesNotContain("Rank_10", show);

        player.Call("BossWarRanks", "OnMyRanks", null);
        Assert.True(player.Until(() => player.Show().Contains("BossWarRanks/m_Rankparent/Rank_0/m_labelName  Player1001")));
        // The player's own view shows a single row with rank 12: the eleven rivals plus one.
        Assert.Contains("BossWarRanks/m_Rankparent/Rank_0/m_labelRankNum  12", player.Show());
        Assert.DoesNotContain("Rank_1/", player.Show());

        // Switching back must refill the rows with the top list.
        player.Call("BossWarRanks", "OnTopRanks", null);
        Assert.True(player.Until(() => player.Show().Contains("BossWarRanks/m_Rankparent/Rank_0/m_labelName  Rival1")));
    }

    [Fact]
    public void TheAwardTableListsRankWinAndHonourAwards()
    {
        using var player = AtBoss(account => account.State["bossHonor"] = 70);
        // The award table is reached through the ranking screen, which is opened first.
        player.Call("BossWar", "OnRanking", null);
        player.Call("BossWarRanks", "OnAwards", null);
        string show = player.Show();
        Assert.Contains("BossHonorAwards/m_labelMyHonor  70", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_0/m_labelRankNum  1", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_0/m_labelAwardNum  Dread Dragon", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_2/m_lbRankType  Rank award", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_2/m_labelRankNum  2-10", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_2/m_lbAwardType  Gems", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_4/m_lbRankType  Boss slayer award", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_4/m_labelAwardNum  10000", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_6/m_labelRankNum  0-1000", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_7/m_lbRankType  Honor award", show);
        Assert.Contains("BossHonorAwards/Panel/Grid/Award_7/m_labelRankNum  1001-more", show);
    }

    [Fact]
    public void ABossCardShowsItsDetailsAndTheDeckScreenOpens()
    {
        using var player = AtBoss();
        player.Click("BossWar/Feeble1");
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  Silver Unicorn", player.Show());
        // A click on the details panel closes it again.
        player.Click("IxleniaCardDetails");
        player.Click("BossWar/m_BossFeebleCard");
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  Dread Dragon", player.Show());
        player.Click("IxleniaCardDetails");

        // The deck screen opens on the default deck, whose first slot holds Militia Recruit.
        player.Call("BossWar", "OnCardGroup", null);
        Assert.True(player.Until(() => player.Show().Contains("CardGroup/m_UICardMain/Card0/m_objCardUnLock/CardElement(Clone)/m_labName  Militia Recruit")));
    }
}
