using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// Card draws, recharge (never paid), VIP, the coin day and welfare, from the main scene.
public class ShopTests
{
    /// <summary>
    /// Goods rows follow this prefix and are numbered from 1; as these tests use them, 1 is the
    /// coin draw and 2 the Gold Pack's gem draw.
    /// </summary>
    const string Store = "UIStore/m_UIGrid/storeElement";
    /// <summary>
    /// Both name constants end in the two spaces between a path and its text in Show(), so
    /// appending a card name matches that row's text and no other path.
    /// </summary>
    const string Card = "IxleniaCardDetails/m_TipCardMsg/m_labelName  ";
    const string Drawn = "UIStoreContinueBuy/m_UIGrid/m_StoreCard(Clone)/m_labelName  ";

    static Account Me(Host.Player player) => player.Server.Accounts.Values.First();

    static int Served(Host.Player player, string call)
    {
        // The lock on the server object is held while counting, so the count does not run
        // alongside other code holding the same lock.
        lock (player.Server) return player.Server.Calls.Count(c => c == call);
    }

    /// <summary>
    /// Only lines that start with the prefix count, so a prefix ending in Drawn's two spaces counts
    /// name rows and not other children of the same card.
    /// </summary>
    static int Rows(Host.Player player, string start) => player.Show().Split('\n').Count(l => l.StartsWith(start));

    // The lobby's guides done (the shop's come with them), the account seeded, the shop open.
    static Host.Player AtShop(Action<Account> seed = null)
    {
        Host.Player player = NewGame.AtMain(account =>
        {
            // Only the first two guide steps are set here; seed runs afterwards, so a test's own
            // seed can still change FreshStep.
            account.User["FreshStep"] = new JsonObject { ["1"] = "21", ["2"] = "16" };
            seed?.Invoke(account);
        });
        player.Call("MainInterface", "OnShop", null);
        // The third goods row's name appearing is taken as the goods list having arrived.
        player.Until(() => player.Show().Contains(Store + "3/m_labelName"), 3f);
        return player;
    }

    // A month card that runs ten more days.
    static void MonthCard(Account account) => account.User["OnCard"] = DateTime.Now.AddDays(10).ToString("yyyy-MM-dd HH:mm:ss");

    // The Gold Pack's free draw, due: the gesture plays, then its card (Griffin Rider, 4 stars); a tap lists it.
    static void FreeGoldDraw(Host.Player player)
    {
        player.Click(Store + "2");
        // OnOneButton confirms a single draw of the goods that were clicked.
        player.Call("BuyCoinsCardMsgBox", "OnOneButton", null);
        player.Until(() => player.Show().Contains(Card + "Griffin Rider"), 3f);
        // Tapping the card details closes them and moves on to the list of drawn cards.
        player.Click("IxleniaCardDetails");
        player.Until(() => player.Show().Contains(Drawn + "Griffin Rider"), 2f);
    }

    [Fact]
    public void ACoinDrawShowsItsCardThenItsChipAndListsBoth()
    {
        using var player = AtShop();
        Assert.Contains(Store + "1/m_lableNum  1000", player.Show());
        // Bought counts this account's coin draws, so it reads 0 before the first.
        Assert.Contains(Store + "1/m_lableTxt  A card of 1 or 2 stars and a card chip. Bought: 0", player.Show());

        player.Click(Store + "1");
        player.Call("BuyCoinsCardMsgBox", "OnOneButton", null);

        // The coins label already shows 4000 while the first card is shown: the draw costs 1000 of
        // the 5000 coins.
        Assert.True(player.Until(() => player.Show().Contains(Card + "Militia Recruit"), 2f));
        Assert.Contains("UIStore/m_labelCoins  4000", player.Show());
        player.Click("IxleniaCardDetails");
        // A coin draw gives a card and a chip, so the second tap shows the chip's card before the
        // list.
        Assert.True(player.Until(() => player.Show().Contains(Card + "Shield Bearer"), 2f));
        player.Click("IxleniaCardDetails");
        // In the list, a chip's row carries its card's name with Fragments appended.
        Assert.True(player.Until(() => player.Show().Contains(Drawn + "Shield BearerFragments"), 2f));
        Assert.Contains(Drawn + "Militia Recruit", player.Show());
        Assert.Contains(Store + "1/m_lableTxt  A card of 1 or 2 stars and a card chip. Bought: 1", player.Show());
        Assert.Equal("4000", Me(player).User["Coins"].ToString());
        // The drawn card and its chip are both on the server: a card with CardId 1, and one chip
        // under key 3.
        Assert.Contains(Me(player).State["cards"].AsArray(), c => c["CardId"].ToString() == "1");
        Assert.Equal(1, (int)Me(player).State["chips"]["3"]);
    }

    [Fact]
    public void TenCoinDrawsNeedAMonthCard()
    {
        using var player = AtShop();
        player.Click(Store + "1");

        // Without a month card, asking for ten draws is refused by the client.
        player.Call("BuyCoinsCardMsgBox", "OnTenButton", null);

        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Only month card holders can do this.", player.Show());
        // No Buy reached the server, so the refusal happened before any request.
        Assert.Equal(0, Served(player, "shop.php/Buy"));
    }

    // After a single draw and its chip, ten draws list their ten cards and ten chips (none of the earlier draw's).
    [Fact]
    public void TenCoinDrawsListTheirTenCardsAndTenChips()
    {
        using var player = AtShop(account =>
        {
            MonthCard(account);
            // 12000 coins cover one draw and then ten: 12000 − 1000 − 10 × 1000 = 1000.
            account.User["Coins"] = "12000";
        });
        player.Click(Store + "1");
        player.Call("BuyCoinsCardMsgBox", "OnOneButton", null);
        player.Until(() => player.Show().Contains(Card + "Militia Recruit"), 2f);
        // Skipping goes from the first card straight to the list, without a tap per card.
        player.Call("IxleniaCardDetails", "OnGUIClickSkip", null);
        player.Until(() => player.Show().Contains("UIStoreContinueBuy"), 2f);
        // Going back to the store means the ten draws start from the store, as a first draw would.
        player.Call("UIStoreContinueBuy", "OnGUIRetrun", null);

        player.Click(Store + "1");
        player.Call("BuyCoinsCardMsgBox", "OnTenButton", null);

        // 20 rows means ten cards plus ten chips; any rows left from the earlier single draw would
        // raise the count above 20.
        Assert.True(player.Until(() => Rows(player, Drawn) == 20, 3f));
        Assert.Equal(10, Rows(player, "UIStoreContinueBuy/m_UIGrid/m_StoreCard(Clone)/m_objFrag"));
        Assert.Contains(Drawn + "GhoulFragments", player.Show());
        Assert.Contains("UIStore/m_labelCoins  1000", player.Show());
        Assert.Equal("1000", Me(player).User["Coins"].ToString());
        // 11 chips on the server: one from the single draw and ten from the ten draws.
        Assert.Equal(11, Me(player).State["chips"].AsObject().Sum(c => (int)c.Value));
    }

    // The due free draw of gems costs none; its timer starts again (two days).
    [Fact]
    public void AFreeGemDrawPlaysTheGestureAndCostsNothing()
    {
        using var player = AtShop();
        Assert.Contains(Store + "2/m_labelFreetimeStatus  Free draw", player.Show());
        player.Click(Store + "2");

        player.Call("BuyCoinsCardMsgBox", "OnOneButton", null);

        // The gesture is checked straight after the call, before any frame runs, while it still
        // plays.
        Assert.Contains("UIStore/Gesture(Clone)", player.Show());
        Assert.True(player.Until(() => player.Show().Contains(Card + "Griffin Rider"), 3f));
        Assert.DoesNotContain("Gesture(Clone)", player.Show());
        // The timer starts again at two days, 48:00:00, and this prefix matches it once it has
        // counted down into 47:59:5x.
        Assert.True(player.Until(() => player.Show().Contains(Store + "2/m_labelFreetime  47:59:5"), 2f));
        Assert.Contains(Store + "2/m_labelFreetimeStatus  Free in", player.Show());
        // The account's gems stay at 500, so the free draw took none.
        Assert.Equal("500", Me(player).User["Cash"].ToString());
        Assert.Contains(Me(player).State["cards"].AsArray(), c => c["CardId"].ToString() == "6");
    }

    // A gem draw after a coin draw and its chip: the gem draw gives no chip, none is shown.
    [Fact]
    public void AGemDrawShowsNoChipOfAnEarlierCoinDraw()
    {
        using var player = AtShop();
        player.Click(Store + "1");
        player.Call("BuyCoinsCardMsgBox", "OnOneButton", null);
        player.Until(() => player.Show().Contains(Card + "Militia Recruit"), 2f);
        player.Click("IxleniaCardDetails");
        player.Until(() => player.Show().Contains(Card + "Shield Bearer"), 2f);
        player.Click("IxleniaCardDetails");
        player.Until(() => player.Show().Contains("UIStoreContinueBuy"), 2f);
        player.Call("UIStoreContinueBuy", "OnGUIRetrun", null);

        FreeGoldDraw(player);

        Assert.Equal(1, Rows(player, Drawn));
    }

    // The timer of a free draw due in two to three seconds counts down, then the goods are asked for once.
    [Fact]
    public void AFreeDrawsTimerCountsDownAndRefreshesTheGoodsOnce()
    {
        using var player = NewGame.AtMain(account => account.User["FreshStep"] = new JsonObject { ["1"] = "21", ["2"] = "16" });
        // The server's free time for goods 2 is moved three seconds ahead after log-in and before
        // the shop opens, so the shop first shows a countdown.
        Me(player).State["shop"]["free"]["2"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3;
        player.Call("MainInterface", "OnShop", null);
        player.Until(() => player.Show().Contains(Store + "3/m_labelName"), 3f);
        Assert.Contains(Store + "2/m_labelFreetimeStatus  Free in", player.Show());

        Assert.True(player.Until(() => player.Show().Contains(Store + "2/m_labelFreetime  00:01"), 3f));
        Assert.True(player.Until(() => player.Show().Contains(Store + "2/m_labelFreetimeStatus  Free draw"), 2f));
        // The short wait gives any second refresh time to reach the server before the count.
        player.Wait(0.3f);

        // Two GetGoods calls: one when the shop opened and one when the timer ran out.
        Assert.Equal(2, Served(player, "shop.php/GetGoods"));
    }

    // From the drawn cards, the same goods again: paid this time.
    [Fact]
    public void KeepDrawingBuysTheSameGoodsAgain()
    {
        using var player = AtShop();
        FreeGoldDraw(player);

        // Continue buy repeats the goods just drawn, this time for gems.
        player.Call("UIStoreContinueBuy", "OnGUIContinueBuy", null);

        Assert.True(player.Until(() => player.Show().Contains(Card + "Royal Knight"), 2f));
        player.Click("IxleniaCardDetails");
        Assert.True(player.Until(() => player.Show().Contains(Drawn + "Royal Knight"), 2f));
        Assert.DoesNotContain(Drawn + "Griffin Rider", player.Show());
        // 500 gems less 100 for the paid draw leaves 400, shown on the list screen and stored on
        // the server.
        Assert.Contains("UIStoreContinueBuy/m_labelCash  400", player.Show());
        Assert.Equal("400", Me(player).User["Cash"].ToString());
        // The count for goods 2 is now 2: the free draw and the paid one.
        Assert.Equal(2, (int)Me(player).State["shop"]["count"]["2"]);
    }

    [Fact]
    public void KeepDrawingWithTooFewGemsOffersARecharge()
    {
        // 50 gems is less than the 100 a paid gem draw costs.
        using var player = AtShop(account => account.User["Cash"] = "50");
        FreeGoldDraw(player);

        player.Call("UIStoreContinueBuy", "OnGUIContinueBuy", null);

        Assert.Contains("Cancel_Buy_MsgBox/m_pobjLabel  You don't have enough gems.", player.Show());
        // Only the free draw's Buy reached the server; the refused draw sent none.
        Assert.Equal(1, Served(player, "shop.php/Buy"));
    }

    // A player who did the recharge guide on this device: the channel's web goods, then its pay page in the
    // browser; the card form goes to the pay host outside, which does not answer. Nothing is paid.
    [Fact]
    public void RechargeListsTheWebGoodsAndOpensThePayPageOutside()
    {
        using var player = NewGame.AtMain();
        // The key is the nickname AtMain gave at account creation, so it can only be built after
        // log-in; setting it skips the recharge guide on this device.
        UnityEngine.PlayerPrefs.SetInt("HaveDoRechargeGuide" + Me(player).User["NickName"], 1);

        player.Call("MainInterface", "OnGUIRecharge", null);

        const string Goods = "Recharge/m_ExUIMenuGroups/m_GridGoods/";
        Assert.True(player.Until(() => player.Show().Contains(Goods + "3_Goods/m_labelName"), 2f));
        string show = player.Show();
        Assert.Contains(Goods + "0_Goods/m_labelName  Month Card", show);
        Assert.Contains(Goods + "2_Goods/m_labelName  Gems x330", show);
        Assert.Contains(Goods + "2_Goods/m_labelDescribe  30 USD for 330 gems", show);
        Assert.Contains("Recharge/Tabs/11YEEPAY", show);
        player.Click(Goods + "2_Goods");
        // OpenURL is seen only through the message it writes to standard error, so that stream is
        // captured around OnBuy.
        var log = new StringWriter();
        TextWriter stderr = Console.Error;
        Console.SetError(log);
        try
        {
            player.Call("Recharge", "OnBuy", null);
        }
        finally
        {
            // The real stream is restored in finally, so later output is not lost if OnBuy throws.
            Console.SetError(stderr);
        }
        Assert.Contains("Application.OpenURL: " + player.Server.Url + "alipay/dopay?", log.ToString());
        Assert.Contains("price_id=gem330", log.ToString());

        player.Click("Recharge/Tabs/11YEEPAY");
        Assert.True(player.Until(() => player.Show().Contains(Goods + "12_Goods/m_labelName  China Mobile card"), 2f));
        player.Click(Goods + "12_Goods");
        player.Call("Recharge", "OnBuy", null);
        Assert.Contains("Recharge/m_labelTitle  China Mobile card", player.Show());
        // The card number and password are typed into the form's two inputs before it is sent.
        player.Type("Recharge/m_InputAcc", "12345678901234567");
        player.Type("Recharge/m_InputPwd", "123456789012345678");
        player.Call("Recharge", "OnYiBaoPayOk", null);
        // Half a second gives the form's request time to leave; no answer comes back.
        player.Wait(0.5f);

        // The loading screen stays up because the pay host never answers.
        Assert.Contains("LoadingUI", player.Show());
        // Neither the gems nor the recharged total changed, so nothing was credited.
        Assert.Equal("500", Me(player).User["Cash"].ToString());
        Assert.Equal("0", Me(player).User["VipCashUp"].ToString());
    }

    [Fact]
    public void BuyingWithNoGoodsPickedAsksForOne()
    {
        using var player = NewGame.AtMain();
        UnityEngine.PlayerPrefs.SetInt("HaveDoRechargeGuide" + Me(player).User["NickName"], 1);
        player.Call("MainInterface", "OnGUIRecharge", null);
        player.Until(() => player.Show().Contains("Recharge/m_ExUIMenuGroups/m_GridGoods/3_Goods"), 2f);

        player.Call("Recharge", "OnBuy", null);

        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Please choose what to buy.", player.Show());
    }

    // 1500 gems recharged (seeded): VIP 3 by the server's table; the pages show each level's cash.
    [Fact]
    public void VipShowsTheLevelTheRechargedGemsReachAndPagesTheLevels()
    {
        // 1500 recharged gems fall between VIP 3's 1000 and VIP 4's 2000, so the level is 3.
        using var player = NewGame.AtMain(account => account.User["VipCashUp"] = "1500");
        Assert.Contains("MainInterface/m_pobjVipLabel  3", player.Show());

        player.Call("MainInterface", "OnVipBtn", null);

        Assert.True(player.Until(() => player.Show().Contains("VipInterface_en/m_pobjExpLabel  1500"), 2f));
        string show = player.Show();
        Assert.Contains("VipInterface_en/m_pobjLvLabel  3", show);
        // The pages start at VIP 1, not at the player's own level.
        Assert.Contains("VipInterface_en/m_strLabelExp  VIP 1: recharge 100 gems in all.", show);
        Assert.Contains("VipInterface_en/m_strLabelItem1  You are VIP 3 and have recharged 1500 gems. Recharge more to reach VIP 4.", show);
        // Three pages to the right move from VIP 1 to VIP 4.
        player.Call("VipInterface_en", "OnPageRight", null);
        player.Call("VipInterface_en", "OnPageRight", null);
        player.Call("VipInterface_en", "OnPageRight", null);
        Assert.Contains("VipInterface_en/m_strLabelExp  VIP 4: recharge 2000 gems in all.", player.Show());
        Assert.Contains("VipInterface_en/m_strLabelItem2  A bronze frame round your picture in battles and in your legion.", player.Show());
        player.Call("VipInterface_en", "OnPageLeft", null);
        Assert.Contains("VipInterface_en/m_strLabelExp  VIP 3: recharge 1000 gems in all.", player.Show());
    }

    [Fact]
    public void VipPagesStopAtTen()
    {
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnVipBtn", null);
        player.Until(() => player.Show().Contains("VipInterface_en/m_pobjExpLabel  0"), 2f);

        // Ten pages to the right from VIP 1 would pass VIP 10; the pages stop there.
        for (int i = 0; i < 10; i++) player.Call("VipInterface_en", "OnPageRight", null);

        Assert.Contains("VipInterface_en/m_strLabelExp  VIP 10: recharge 200000 gems in all.", player.Show());
    }

    // Today's reward of the coin day costs 20 gems.
    [Fact]
    public void TheCoinDayGivesTodaysRewardForTwentyGems()
    {
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnClickCoinBtn", null);
        // feng1 appearing is taken as the coin-day panel having loaded; gift0 is checked as shown
        // alongside it.
        Assert.True(player.Until(() => player.Show().Contains("MainInterface/Coinday_en(Clone)/feng1"), 2f));
        Assert.Contains("MainInterface/Coinday_en(Clone)/gift0", player.Show());

        player.Call("MainInterface/Coinday_en(Clone)", "OnClickItem0", null);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Pay 20 gems to open today's reward?", player.Show());
        // The agree button pays the 20 gems.
        player.Click("Agree_Cancel_MsgBox/m_objAgree");

        Assert.True(player.Until(() => player.Show().Contains("m_pobjLabelTitle  Coins +2000"), 2f));
        Assert.True(player.Until(() => player.Show().Contains("MainInterface/Coinday_en(Clone)/gift1"), 2f));
        // 500 − 20 = 480 gems and 5000 + 2000 = 7000 coins, and the coin-day count becomes 1.
        Assert.Equal("480", Me(player).User["Cash"].ToString());
        Assert.Equal("7000", Me(player).User["Coins"].ToString());
        Assert.Equal(1, (int)Me(player).State["coinDay"]["count"]);
    }

    [Fact]
    public void AnEarlierCoinDayIsTakenAlready()
    {
        // A count of 2 marks the rewards for the first two days as taken.
        using var player = NewGame.AtMain(account => account.State["coinDay"]["count"] = 2);
        player.Call("MainInterface", "OnClickCoinBtn", null);
        player.Until(() => player.Show().Contains("MainInterface/Coinday_en(Clone)/gift2"), 2f);

        player.Call("MainInterface/Coinday_en(Clone)", "OnClickItem1", null);

        Assert.Contains("Alpha_MsgBox/m_pobjInfo  You have already received this day's reward.", player.Show());
        // The client refuses the earlier day itself, with no request to the server.
        Assert.Equal(0, Served(player, "activityCoins.php/GetActReward"));
    }

    // A won stage fight takes the player to level 5: the level 5 award is due; the recharge awards are not reached
    // (nothing was paid).
    [Fact]
    public void WelfareGivesAReachedLevelsAward()
    {
        const string Level = "WelfareInterface/m_LevelGrid/";
        // With level 4 and 990 experience, one won stage brings the player to level 5.
        using var player = MapStageTests.AtMap(account =>
        {
            NewGame.Archers(account);
            account.User["Level"] = "4";
            account.User["Exp"] = "990";
        });
        MapStageTests.WinTheFirstStage(player);
        Assert.Equal("5", Me(player).User["Level"].ToString());
        // Coins are read after the fight, so the check below measures the award alone.
        int coins = int.Parse(Me(player).User["Coins"].ToString());
        player.Call("MainInterface", "OnClickActivity", null);
        // Welfare is opened only after the activity page shows its server time.
        player.Until(() => player.Show().Contains("ActivityInterface/m_labelServerTime  2"), 3f);
        player.Call("ActivityInterface", "OnClickWelfare", null);
        Assert.True(player.Until(() => player.Show().Contains(Level + "001/m_LabelTitle"), 2f));
        string show = player.Show();
        Assert.Contains("WelfareInterface/m_payGrid/000/m_LabelTitle  First Recharge", show);
        Assert.Contains("WelfareInterface/m_payGrid/000/Back/Button/Label  Not reached", show);
        Assert.Contains(Level + "000/m_LabelDiscript  Reach level 5 to receive 2000 coins.", show);
        Assert.Contains(Level + "000/Back/Button/Label  Receive", show);

        player.Call(Level + "000", "OnClickReceive", null);

        // Once taken, the award's row shows Received under this row path.
        Assert.True(player.Until(() => player.Show().Contains(Level + "100/Back/Button/Label  Received"), 2f));
        Assert.Contains("m_pobjLabelTitle  Coins +2000", player.Show());
        Assert.Equal((coins + 2000).ToString(), Me(player).User["Coins"].ToString());
        // The server records the award taken as 2001, the first entry of the welfare list.
        Assert.Equal(2001, (int)Me(player).State["welfare"][0]);
    }

    [Fact]
    public void AnAwardNotReachedTakesNoTap()
    {
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnClickActivity", null);
        player.Until(() => player.Show().Contains("ActivityInterface/m_labelServerTime  2"), 3f);
        player.Call("ActivityInterface", "OnClickWelfare", null);
        player.Until(() => player.Show().Contains("WelfareInterface/m_LevelGrid/000/Back/Button/Label  Not reached"), 2f);

        // The button is clicked while it reads Not reached; the check below finds no request and
        // no bonus.
        player.Click("WelfareInterface/m_LevelGrid/000/Back/Button");

        Assert.Equal(0, Served(player, "shop.php/RecieveAward"));
        Assert.DoesNotContain("BonusShow", player.Show());
    }

    // The server refuses an award taken meanwhile on another device: no bonus is shown for it.
    [Fact]
    public void AnAwardTheServerRefusesShowsNoBonus()
    {
        using var player = NewGame.AtMain(account =>
        {
            account.User["Level"] = "5";
            // With every guide done, no guide stands in the way of the activity and welfare
            // screens.
            NewGame.PastTheGuides(account);
        });
        player.Call("MainInterface", "OnClickActivity", null);
        player.Until(() => player.Show().Contains("ActivityInterface/m_labelServerTime  2"), 3f);
        player.Call("ActivityInterface", "OnClickWelfare", null);
        Assert.True(player.Until(() => player.Show().Contains("WelfareInterface/m_LevelGrid/000/Back/Button/Label  Receive"), 2f));
        // The award is marked taken on the server only after the client shows it as receivable, as
        // if another device had taken it meanwhile.
        Me(player).State["welfare"].AsArray().Add(2001);

        player.Call("WelfareInterface/m_LevelGrid/000", "OnClickReceive", null);

        // The client does ask once; the server refuses, since the award is already in the list.
        Assert.True(player.Until(() => Served(player, "shop.php/RecieveAward") == 1, 2f));
        // Half a second lets a bonus appear if the client were to show one.
        player.Wait(0.5f);
        Assert.DoesNotContain("Coins +2000", player.Show());
    }
}
