using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// Single throws unless there is exactly one account; these tests make only the player's.
    /// </summary>
    static Account OnlyAccount(Host.Player player) => player.Server.Accounts.Values.Single();

    static string Calls(Host.Player player)
    {
        // The call list is read under the server's lock and joined with spaces, so Contains can
        // look for any call name.
        lock (player.Server) return string.Join(" ", player.Server.Calls);
    }

    /// <summary>
    /// Unix seconds are the same for local and UTC time, so DateTimeOffset.Now gives the same value
    /// here as UtcNow.
    /// </summary>
    static long Now => DateTimeOffset.Now.ToUnixTimeSeconds();

    [Fact]
    public void TheLobbyShowsThePlayerTheLoadsNoticesAndTheNewsOnTop()
    {
        using var player = NewGame.AtMain(account =>
        {
            account.User["Level"] = "12";
            // The tutorial's guides are done: nothing holds the news back.
            NewGame.PastTheGuides(account);
        });
        // Every line below must be in the dump at once; a failure prints the whole dump.
        string[] lines = { "MainInterface/m_pobjLvLabel  Lv:12", "MainInterface/m_pobjNameLabel  Player1001", "MainInterface/m_pobjGemLabel  500",
            "MainInterface/m_pobjCoinLabel  5000", "MainInterface/Energy/Value  50/50", "MainInterface/m_objAwardParent/AwardHint(Clone)",
            "MainInterface/m_objActivityList/Sign_button", "MainInterface/m_objCDAwardRegion/CDAwardNotice(Clone)/m_strTimeTxt  0",
            "MainInterface/m_pobjShopButton/m_LabelFree(Clone)", "MainInterface/m_pobjRechargePanel", "\nActivityInterface\n" };
        // The online rewards' and free packs' answers may come after the loading's end.
        Assert.True(player.Until(() => lines.All(player.Show().Contains), 2f), player.Show());
        // Requests the loading must have made; each is a "file/call" name in the server's log.
        foreach (string call in new[] { "arena.php/GetThieves", "legion.php/GetUserLegion", "card.php/GetCardGroup", "card.php/GetUserCards", "rune.php/GetUserRunes",
            "activity.php/ActivityInfo", "shop.php/GetWelfare", "user.php/GetBackGround", "onlineReward.php/GetCurStatus", "freecard.php/CheckStatus" })
            Assert.Contains(call, Calls(player));

        // Escape closes the activity panel that loads on top, leaving main first in the dump.
        player.Key(UnityEngine.KeyCode.Escape);
        Assert.DoesNotContain("ActivityInterface", player.Show());
        Assert.StartsWith("MainInterface", player.Show());
    }

    [Fact]
    public void BuyingEnergyChargesThePriceOfThatPurchaseAndAddsTwenty()
    {
        // With two purchases already counted, this one is offered at 200 gems.
        using var player = NewGame.AtMain(account => account.User["EnergyBuyCount"] = "2");
        player.Click("MainInterface/Energy/Buy");
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Buy 20 energy for 200 gems?", player.Show());

        player.Click("Agree_Cancel_Buy_MsgBox/m_objAgree");
        // 50 energy plus 20 gives 70, so a purchase can go past the 50 cap.
        Assert.True(player.Until(() => player.Show().Contains("MainInterface/Energy/Value  70/50"), 2f));
        // 500 gems less the 200 price leaves 300, on the label and on the server.
        Assert.Contains("MainInterface/m_pobjGemLabel  300", player.Show());
        Assert.Equal("300", (string)OnlyAccount(player).User["Cash"]);
        // The purchase count goes from 2 to 3.
        Assert.Equal("3", (string)OnlyAccount(player).User["EnergyBuyCount"]);
    }

    [Fact]
    public void EnergyIsNotSoldToAPlayerShortOfGems()
    {
        // 99 gems are too few for the price, so the purchase is refused.
        using var player = NewGame.AtMain(account => account.User["Cash"] = "99");
        player.Click("MainInterface/Energy/Buy");
        player.Click("Agree_Cancel_Buy_MsgBox/m_objAgree");
        // A short wait lets any late answer arrive before checking that nothing changed.
        player.Wait(0.5f);
        Assert.Contains("MainInterface/Energy/Value  50/50", player.Show());
        Assert.Contains("MainInterface/m_pobjGemLabel  99", player.Show());
        Assert.Equal("50", (string)OnlyAccount(player).User["Energy"]);
        Assert.Equal("0", (string)OnlyAccount(player).User["EnergyBuyCount"]);
    }

    [Fact]
    public void TheSalaryBoxListsTheAwardsAndReceivingAddsThem()
    {
        // A new account's salary: world.json's 300 coins and 20 gems.
        using var player = NewGame.AtMain();
        // The award hint appears once the salary is known.
        Assert.True(player.Until(() => player.Show().Contains("m_objAwardParent/AwardHint(Clone)"), 1f));
        player.Click("MainInterface/m_objAwardParent/AwardHint(Clone)");
        // "2/50": two awards in the box, the coins and the gems.
        Assert.True(player.Until(() => player.Show().Contains("AwardInterface/m_labelCount  2/50"), 2f));
        Assert.Contains("AwardInterface/m_objGrids/00000/m_LabelValue  300Coins", player.Show());
        Assert.Contains("AwardInterface/m_objGrids/00001/m_LabelValue  20Gems", player.Show());
        // The day's award name has the month and day without zero padding.
        Assert.Contains("AwardInterface/m_objGrids/00000/m_LabelName  " + DateTime.Now.Month + "/" + DateTime.Now.Day + " log-in award  Daily salary", player.Show());

        player.Call("AwardInterface", "OnClickReceive", null);
        Assert.True(player.Until(() => player.Show().Contains("Alpha_MsgBox/m_pobjInfo  Award received!"), 2f));
        // 5000 coins plus 300 gives 5300.
        Assert.Equal("5300", (string)OnlyAccount(player).User["Coins"]);
        // 500 gems plus 20 gives 520.
        Assert.Equal("520", (string)OnlyAccount(player).User["Cash"]);
        Assert.Equal("0", (string)OnlyAccount(player).User["SalaryCount"]);

        player.Click("Alpha_MsgBox");
        // Adding a newline in front makes the first dump line count too, so no line may start with
        // AwardInterface.
        Assert.DoesNotContain("\nAwardInterface", "\n" + player.Show());
        Assert.Contains("MainInterface/m_pobjCoinLabel  5300", player.Show());
        Assert.DoesNotContain("AwardHint(Clone)", player.Show());
    }

    [Fact]
    public void AnOnlineRewardDueIsReceived()
    {
        // Online for 300 seconds, exactly the 5 minutes the first reward needs.
        using var player = NewGame.AtMain(account => account.State["onlineSince"] = Now - 300);
        Assert.True(player.Until(() => player.Show().Contains("CDAwardNotice(Clone)"), 1f));
        player.Call("MainInterface/m_objCDAwardRegion/CDAwardNotice(Clone)", "OnClickCDAward", null);
        Assert.True(player.Until(() => player.Show().Contains("CDAwardPrefabInterface/m_objGrids/0000/m_labelReceiveState  Receive"), 2f));
        Assert.Contains("CDAwardPrefabInterface/m_objGrids/0000/m_LabelAwardCondition  Online for 5 min to get", player.Show());
        Assert.Contains("CDAwardPrefabInterface/m_objGrids/0000/m_LabelAwardValue  Coins*100", player.Show());

        // The handler is called directly on the first row.
        player.Call("CDAwardPrefabInterface/m_objGrids/0000", "OnClickReceive", null);
        Assert.True(player.Until(() => player.Show().Contains("m_pobjLabelTitle  Coins +100"), 2f));
        // After receiving, the same reward row appears under the name 2000, marked received.
        Assert.Contains("CDAwardPrefabInterface/m_objGrids/2000/m_labelReceiveState  Received", player.Show());
        // 5000 coins plus 100 gives 5100.
        Assert.Equal("5100", (string)OnlyAccount(player).User["Coins"]);
    }

    [Fact]
    public void AnOnlineRewardNotYetDueIsOffAndRefused()
    {
        using var player = NewGame.AtMain(account => account.State["onlineSince"] = Now - 300);
        Assert.True(player.Until(() => player.Show().Contains("CDAwardNotice(Clone)"), 1f));
        player.Call("MainInterface/m_objCDAwardRegion/CDAwardNotice(Clone)", "OnClickCDAward", null);
        Assert.True(player.Until(() => player.Show().Contains("CDAwardPrefabInterface/m_objGrids/1001/m_labelReceiveState  Not reached"), 2f));
        Assert.Contains("CDAwardPrefabInterface/m_objGrids/1001/m_LabelAwardValue  Tickets*1", player.Show());
        // The row's collider is off, so taps cannot reach it.
        Assert.False(player.Find("CDAwardPrefabInterface/m_objGrids/1001").GetComponent<CDAwardPrefab>().m_boxCollider.enabled);

        // The handler is still called directly, to check that the refusal holds without the
        // collider.
        player.Call("CDAwardPrefabInterface/m_objGrids/1001", "OnClickReceive", null);
        player.Wait(0.3f);
        Assert.Contains("CDAwardPrefabInterface/m_objGrids/1001/m_labelReceiveState  Not reached", player.Show());
        Assert.Equal("0", (string)OnlyAccount(player).User["Ticket"]);
        // No online reward is recorded as taken.
        Assert.Empty(OnlyAccount(player).State["onlineTaken"].AsArray());
    }

    [Fact]
    public void TheSignInGivesTheDaysCard()
    {
        using var player = NewGame.AtMain(account => account.User["Level"] = "2");
        player.Click("MainInterface/m_objActivityList/Sign_button");
        // A new sign-in starts on day 1.
        Assert.True(player.Until(() => player.Show().Contains("SignAwardPrefabInterface/m_labelDay  1"), 2f));
        Assert.Contains("SignAwardPrefabInterface/m_objGrids/0000/m_LabelAwardValue  Town Archer*1", player.Show());
        Assert.Contains("SignAwardPrefabInterface/m_objGrids/0000/m_labelReceiveState  Receive", player.Show());

        player.Call("SignAwardPrefabInterface/m_objGrids/0000", "OnClickReceive", null);
        Assert.True(player.Until(() => player.Show().Contains("m_pobjLabelTitle  You got a card: Town Archer"), 2f));
        Assert.Contains("SignAwardPrefabInterface/m_objGrids/2000/m_labelReceiveState  Received", player.Show());
        // The received card is stored on the server with CardId "2".
        Assert.Contains(OnlyAccount(player).State["cards"].AsArray(), card => (string)card["CardId"] == "2");
    }

    [Fact]
    public void ADayOfTheSignInNotYetReachedIsOffAndRefused()
    {
        using var player = NewGame.AtMain(account => account.User["Level"] = "2");
        player.Click("MainInterface/m_objActivityList/Sign_button");
        Assert.True(player.Until(() => player.Show().Contains("SignAwardPrefabInterface/m_objGrids/2001/m_labelReceiveState  Not reached"), 2f));
        Assert.Contains("SignAwardPrefabInterface/m_objGrids/2001/m_LabelAwardValue  Elf Scout*1", player.Show());
        // "cards" may be missing on a new account; then the count is 0.
        int cards = OnlyAccount(player).State["cards"]?.AsArray().Count ?? 0;

        player.Call("SignAwardPrefabInterface/m_objGrids/2001", "OnClickReceive", null);
        player.Wait(0.3f);
        Assert.Contains("SignAwardPrefabInterface/m_objGrids/2001/m_labelReceiveState  Not reached", player.Show());
        Assert.Equal(cards, OnlyAccount(player).State["cards"]?.AsArray().Count ?? 0);
    }

    [Fact]
    public void TheLastDaysCardEndsTheSignInAndItsButton()
    {
        using var player = NewGame.AtMain(account =>
        {
            account.User["Level"] = "2";
            // The sign-in began six days ago, and days 1 to 6 are taken, so today is day 7, the
            // last.
            account.State["signinSince"] = DateTime.Today.AddDays(-6).ToString("yyyy-MM-dd");
            account.State["signinTaken"] = new JsonArray("1", "2", "3", "4", "5", "6");
        });
        player.Click("MainInterface/m_objActivityList/Sign_button");
        Assert.True(player.Until(() => player.Show().Contains("SignAwardPrefabInterface/m_objGrids/0006/m_labelReceiveState  Receive"), 2f));
        player.Call("SignAwardPrefabInterface/m_objGrids/0006", "OnClickReceive", null);
        Assert.True(player.Until(() => player.Show().Contains("You got a card: Griffin Rider"), 2f));
        // The account's sign-in is marked finished.
        Assert.Equal(1, (int)OnlyAccount(player).User["SignInStatus"]["isFinish"]);

        // Restarting and going back to main makes the client load the finished sign-in afresh.
        player.Restart();
        player.ToMain();
        Assert.DoesNotContain("Sign_button", player.Show());
    }

    [Fact]
    public void ANewDaysLogInShowsTheMonthsLogInAwardsAndATapClosesThem()
    {
        using var player = NewGame.AtMain();
        // Set after the first loading, so only the restart's log-in sees it.
        OnlyAccount(player).User["LoginContinueTimesXX"] = "2";
        player.Restart();
        player.ToMain();
        Assert.True(player.Until(() => player.Show().Contains("UserSignAwardInterface/m_objMonth  " + DateTime.Now.Month), 2f));
        // Counts lines equal to the award prefab's path: there are 20 awards.
        Assert.Equal(20, player.Show().Split('\n').Count(line => line == "UserSignAwardInterface/m_objGrid/m_objCommonAwardPrefab(Clone)"));

        // A tap on the panel itself closes it.
        player.Click("UserSignAwardInterface");
        Assert.DoesNotContain("\nUserSignAwardInterface", "\n" + player.Show());
        Assert.StartsWith("MainInterface", player.Show());
    }

    [Fact]
    public void TheMenuShowsTheUpdateNotesAndLogsOut()
    {
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnMenu", null);
        Assert.True(player.Until(() => player.Show().Contains("GameMenu_en")));
        player.Call("GameMenu_en", "OnClickUpdateRecord", null);
        // The list is filled once the second record's name shows.
        Assert.True(player.Until(() => player.Show().Contains("Menu_UpdateRecord/m_objListGrids/001/m_objRecordName  Version 0.9.0"), 2f));
        // Opening the first record shows its title and notes.
        player.Call("Menu_UpdateRecord/m_objListGrids/000", "OnClickRecord", null);
        Assert.Contains("Menu_UpdateRecord/m_objTitle  Version 1.0.0", player.Show());
        Assert.Contains("Menu_UpdateRecord/m_objDetailContent  The first release: campaign, arena, legions and events.", player.Show());

        // Back is called twice to leave the update notes.
        player.Call("Menu_UpdateRecord", "OnClickBack", null);
        player.Call("Menu_UpdateRecord", "OnClickBack", null);
        player.Call("GameMenu_en", "OnExitGame", null);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Log out and go back to the log-in screen?", player.Show());
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        // Agreeing logs out; the log-in screen comes first in the dump.
        Assert.True(player.Until(() => player.Show().StartsWith("LoginRegisterUI"), 2f));
    }

    [Fact]
    public void GiftCodesWaitForLevelTen()
    {
        // Level 9 is one short of the level gift codes need.
        using var player = NewGame.AtMain(account => account.User["Level"] = "9");
        player.Call("MainInterface", "OnMenu", null);
        Assert.True(player.Until(() => player.Show().Contains("GameMenu_en")));
        player.Call("GameMenu_en", "OnClickGiftCode", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Gift codes can be used from level 10.", player.Show());
        Assert.DoesNotContain("Menu_Gift", player.Show());
    }

    [Fact]
    public void TheSocietyBuildingOpensAfterTheCameraMoves()
    {
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnClickSociety", null);
        // The society screen does not open at once, only once the camera has moved.
        Assert.DoesNotContain("SocietyMainInterface", player.Show());
        Assert.True(player.Until(() => player.Show().Contains("SocietyMainInterface/m_btnLegion"), 2f));
    }

    [Fact]
    public void BuildingsAboveThePlayersLevelStayShut()
    {
        using var player = NewGame.AtMain();
        // All three are refused, so the new account's level is under 7, the lowest of them.
        foreach (var (click, text) in new[] { ("OnClickAtheletics", "The arena opens at level 11."), ("OnClickScroll", "The temple opens at level 21."),
            ("OnClickStrength", "Strengthening opens at level 7.") })
        {
            player.Call("MainInterface", click, null);
            Assert.Contains("Alpha_MsgBox/m_pobjInfo  " + text, player.Show());
            player.Click("Alpha_MsgBox");
        }
        // A wait allows any screen opening late to show before checking that none did.
        player.Wait(0.5f);
        Assert.DoesNotContain("Arena", player.Show());
        Assert.DoesNotContain("muse_main", player.Show());
        Assert.DoesNotContain("StrengthenMainInterface", player.Show());
    }

    [Fact]
    public void TheRechargeOfferShowsItsCardAndGoesToPaying()
    {
        using var player = NewGame.AtMain();
        // The side button shows the recharge offer with its card award.
        player.Call("MainInterface", "OnClickSideBtn", null);
        Assert.Contains("MainInterface/m_pobjRechargePanel/ShowRecharge(Clone)/m_pobjCardAward", player.Show());

        // Going to paying closes the offer; main stays on top.
        player.Call("MainInterface/m_pobjRechargePanel/ShowRecharge(Clone)", "OnRecharge", null);
        Assert.DoesNotContain("ShowRecharge(Clone)", player.Show());
        Assert.StartsWith("MainInterface", player.Show());
    }
}
