/*
 * Tests the muse screen. AtMuse seeds a level 25 account that is past the muse guide step, opens
 * the screen from MainInterface and waits for the coin label. Tests then drive the muse_main,
 * MuseMsgBox and ExChange handlers. They check the dump together with the account's muse State
 * (NpcList, Board, Chips), its runes and its Coins on the server. Made counts meditation.php/Npc
 * calls, so a make the server refuses still counts 1, while a make the client refuses counts 0.
 */
using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

public class MuseTests
{
    // A level 25 player who has done the muse guide opens the muse from the main interface.
    static Host.Player AtMuse(Action<Account> seed)
    {
        var player = NewGame.AtMain(account =>
        {
            account.User["Level"] = "25";
            account.User["FreshStep"]["5"] = "16";
            // seed runs last, so a test's values override the level and guide step set above.
            seed(account);
        });
        player.Call("MainInterface", "OnClickScroll", null);
        // The dump is passed as the failure message if the coin label does not appear within 3
        // seconds.
        Assert.True(player.Until(() => player.Show().Contains("muse_main/m_labelCoins  "), 3f), player.Show());
        return player;
    }

    /// <summary>
    /// Single throws if the server holds more than one account; these tests create only the
    /// player's.
    /// </summary>
    static JsonObject Muse(Host.Player player) => player.Server.Accounts.Values.Single().State["muse"].AsObject();

    static string Coins(Host.Player player) => (string)player.Server.Accounts.Values.Single().User["Coins"];

    /// <summary>
    /// Counts requests, not successes: a make the server refuses is still logged, as the dark-NPC
    /// and too-few-coins tests show.
    /// </summary>
    static int Made(Host.Player player) => player.Server.Calls.Count(c => c == "meditation.php/Npc");

    /// <summary>
    /// Opens the make box and picks a single make. The request is not awaited here, so callers poll
    /// or wait afterwards.
    /// </summary>
    static void MakeOnce(Host.Player player)
    {
        player.Call("muse_main", "OnClickMuse", null);
        player.Call("MuseMsgBox", "OnOneButton", null);
    }

    [Fact]
    public void TheMuseShowsCoinsTheHighestLitNpcAndTheBoard()
    {
        using var player = AtMuse(account =>
        {
            account.User["Coins"] = "7000";
            // With NpcList 1 and 2, only the highest lit NPC, Npc2, gets the active effect. The
            // three Board entries fill pieces 0 to 2 in order, and no fourth slot shows a name.
            account.State["muse"]["NpcList"] = new JsonArray(1, 2);
            account.State["muse"]["Board"] = JsonNode.Parse("[{\"Type\":1,\"Value\":3},{\"Type\":2,\"Value\":3},{\"Type\":3,\"Value\":2}]");
        });

        string show = player.Show();
        Assert.Contains("muse_main/m_labelCoins  7000", show);
        Assert.Contains("muse_main/Npc2/fx_card_active", show);
        Assert.DoesNotContain("muse_main/Npc1/fx_card_active", show);
        Assert.Contains("muse_main/m_objPieces0/m_strLabelName  Blue chip", show);
        Assert.Contains("muse_main/m_objPieces1/m_strLabelName  Quake", show);
        Assert.Contains("muse_main/m_objPieces2/m_strLabelName  Blank muse", show);
        Assert.DoesNotContain("muse_main/m_objPieces3/m_strLabelName", show);
    }

    [Fact]
    public void APlayerUnderLevel21IsToldWhenTheTempleOpens()
    {
        // Level 20 is below 21, so the message is shown and meditation.php/Info is never
        // requested.
        using var player = NewGame.AtMain(account => account.User["Level"] = "20");
        player.Call("MainInterface", "OnClickScroll", null);

        Assert.Contains("Alpha_MsgBox/m_pobjInfo  The temple opens at level 21.", player.Show());
        Assert.DoesNotContain("muse_main", player.Show());
        Assert.DoesNotContain("meditation.php/Info", player.Server.Calls);
    }

    [Fact]
    public void ALitNpcPickedTakesTheEffectAndTheNextMake()
    {
        using var player = AtMuse(account => account.State["muse"]["NpcList"] = new JsonArray(1, 2));
        // Clicking the lit Npc1 moves the effect to it. A make then adds one Board entry and takes
        // coins from the default 5000 down to 4000.
        player.Call("muse_main", "OnClickNpc1", null);
        Assert.Contains("muse_main/Npc1/fx_card_active", player.Show());
        Assert.DoesNotContain("muse_main/Npc2/fx_card_active", player.Show());

        MakeOnce(player);
        Assert.True(player.Until(() => Muse(player)["Board"].AsArray().Count == 1, 2f));
        Assert.Equal("4000", Coins(player));
    }

    [Fact]
    public void ADarkNpcKeepsTheEffectAndItsMakeIsRefused()
    {
        using var player = AtMuse(account => account.State["muse"]["NpcList"] = new JsonArray(1, 2));
        // Npc3 is not in NpcList, so the effect stays on Npc2. The make is still sent, since Made
        // is 1, but coins stay 5000 and the board stays empty. The 0.3 second wait gives the
        // request time to finish.
        player.Call("muse_main", "OnClickNpc3", null);
        Assert.Contains("muse_main/Npc2/fx_card_active", player.Show());
        Assert.DoesNotContain("muse_main/Npc3/fx_card_active", player.Show());

        MakeOnce(player);
        player.Wait(0.3f);
        Assert.Equal(1, Made(player));
        Assert.Equal("5000", Coins(player));
        Assert.Empty(Muse(player)["Board"].AsArray());
    }

    [Fact]
    public void AMakeTakesTheNpcsPriceAndPutsTheItemInTheNextSlot()
    {
        // With one item already on the board, the new item goes to slot 1 and coins drop from 5000
        // to 4000.
        using var player = AtMuse(account => account.State["muse"]["Board"] = JsonNode.Parse("[{\"Type\":3,\"Value\":1}]"));
        player.Call("muse_main", "OnClickMuse", null);
        Assert.Contains("MuseMsgBox", player.Show());

        player.Call("MuseMsgBox", "OnOneButton", null);
        Assert.True(player.Until(() => player.Show().Contains("muse_main/m_labelCoins  4000"), 2f));
        Assert.Matches(@"muse_main/m_objPieces1/m_strLabelName  \w", player.Show());
        Assert.DoesNotContain("muse_main/m_objPieces2/m_strLabelName", player.Show());
        Assert.Equal(2, Muse(player)["Board"].AsArray().Count);
        Assert.Equal("4000", Coins(player));
    }

    [Fact]
    public void AMakeWithTooFewCoinsIsRefused()
    {
        // 500 coins is below the 1000 a make costs in the tests above. The request is still sent
        // once, and coins and board stay unchanged.
        using var player = AtMuse(account => account.User["Coins"] = "500");
        MakeOnce(player);
        player.Wait(0.3f);

        Assert.Equal(1, Made(player));
        Assert.Contains("muse_main/m_labelCoins  500", player.Show());
        Assert.DoesNotContain("muse_main/m_objPieces0/m_strLabelName", player.Show());
        Assert.Empty(Muse(player)["Board"].AsArray());
    }

    [Fact]
    public void TenMakesFillTheBoard()
    {
        using var player = AtMuse(account =>
        {
            // Enough coins for ten makes and a month card valid for 30 more days. Ten Npc requests
            // reach the server and fill pieces 0 to 9.
            account.User["Coins"] = "200000";
            account.User["OnCard"] = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss");
        });
        player.Call("muse_main", "OnClickMuse", null);
        player.Call("MuseMsgBox", "OnTenButton", null);

        Assert.True(player.Until(() => player.Show().Contains("muse_main/m_objPieces9/m_strLabelName  "), 5f));
        Assert.Equal(10, Made(player));
        Assert.Equal(10, Muse(player)["Board"].AsArray().Count);
    }

    [Fact]
    public void TenMakesNeedAMonthCard()
    {
        // No month card, so the client refuses before sending any make.
        using var player = AtMuse(account => { });
        player.Call("muse_main", "OnClickMuse", null);
        player.Call("MuseMsgBox", "OnTenButton", null);

        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Only month card holders can do this.", player.Show());
        Assert.Equal(0, Made(player));
    }

    [Fact]
    public void TenMakesNeedAnEmptyBoard()
    {
        using var player = AtMuse(account =>
        {
            account.User["OnCard"] = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss");
            // A month card is held but the board is not empty, so the client refuses.
            account.State["muse"]["Board"] = JsonNode.Parse("[{\"Type\":3,\"Value\":1}]");
        });
        player.Call("muse_main", "OnClickMuse", null);
        player.Call("MuseMsgBox", "OnTenButton", null);

        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Deal with the items on the board first.", player.Show());
        Assert.Equal(0, Made(player));
    }

    [Fact]
    public void DealSellsTheWasteKeepsChipsAndRunesAndEmptiesTheBoard()
    {
        using var player = AtMuse(account =>
        {
            account.User["Coins"] = "1000";
            // The board holds two Type 1 Value 3 items, one Type 3 Value 2 and one Type 2 Value 3.
            // After the deal, Chips key 3 holds the two Type 1 items, rune 3 is added and 300
            // coins are gained, taking the label from 1000 to 1300.
            account.State["muse"]["Board"] = JsonNode.Parse("[{\"Type\":1,\"Value\":3},{\"Type\":3,\"Value\":2},{\"Type\":2,\"Value\":3},{\"Type\":1,\"Value\":3}]");
        });
        player.Call("muse_main", "OnClickHandle", null);
        string result = "muse_main/m_objShowHandleRusultPrefab(Clone)";
        // Grid row 3_0 holds the coin summary and is polled as the sign that the result panel is
        // filled.
        Assert.True(player.Until(() => player.Show().Contains(result + "/m_objGrid/3_0"), 2f));

        string show = player.Show();
        Assert.Contains(result + "/m_objGrid/0_1  [0000ff]Blue chip[-] [ff0000]* 2[-]", show);
        Assert.Contains(result + "/m_objGrid/0_2  [eb6100]Quake[-] [ff0000]* 1[-]", show);
        Assert.Contains(result + "/m_objGrid/1_1  [000000]Blank muse[-] [ff0000]* 1[-]", show);
        Assert.Contains(result + "/m_objGrid/3_0  [ff0000]Coins gained:  300[-]", show);
        Assert.True(player.Until(() => player.Show().Contains("muse_main/m_labelCoins  1300"), 2f));
        Assert.DoesNotContain("muse_main/m_objPieces0/m_strLabelName  ", player.Show());
        Assert.Equal(2, (int)Muse(player)["Chips"]["3"]);
        Assert.Contains(player.Server.Accounts.Values.Single().State["runes"].AsArray(), r => (string)r["RuneId"] == "3");

        player.Click(result);
        Assert.DoesNotContain(result, player.Show());
    }

    [Fact]
    public void DealWithAnEmptyBoardSendsNothing()
    {
        using var player = AtMuse(account => { });
        // An empty board makes the client skip the Deal request and show no result panel.
        player.Call("muse_main", "OnClickHandle", null);

        Assert.DoesNotContain("meditation.php/Deal", player.Server.Calls);
        Assert.DoesNotContain("m_objShowHandleRusultPrefab(Clone)", player.Show());
    }

    [Fact]
    public void ChipsAreExchangedForThePickedRune()
    {
        // Chips key 3 shows as blue chips. 25 covers row 000's cost of 20, leaving 5 after the
        // exchange, and that rune is stored as RuneId 2.
        using var player = AtMuse(account => account.State["muse"]["Chips"]["3"] = 25);
        player.Call("muse_main", "OnClickExchange", null);
        Assert.True(player.Until(() => player.Show().Contains("ExChange/m_strLabel1  Blue chips: 25"), 2f));
        string show = player.Show();
        Assert.Contains("ExChange/Panel/Grid/000/m_LabelRuneName  Iron Will", show);
        Assert.Contains("ExChange/Panel/Grid/000/m_strLabelCondition  Costs 20 blue chips", show);
        Assert.Contains("ExChange/Panel/Grid/003/m_strLabelCondition  Costs 80 gold chips", show);
        Assert.DoesNotContain("/m_objSelectIcon", show);

        player.Call("ExChange/Panel/Grid/000", "OnClickRune", null);
        Assert.Contains("ExChange/Panel/Grid/000/m_objSelectIcon", player.Show());
        player.Call("ExChange", "OnClickExchange", null);
        Assert.True(player.Until(() => player.Show().Contains("ExChange/m_strLabel1  Blue chips: 5"), 2f));
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Exchanged: the rune is yours.", player.Show());
        Assert.Contains(player.Server.Accounts.Values.Single().State["runes"].AsArray(), r => (string)r["RuneId"] == "2");
    }

    [Fact]
    public void AnExchangeNeedsAPickedRuneAndItsChips()
    {
        using var player = AtMuse(account => account.State["muse"]["Chips"]["3"] = 25);
        player.Call("muse_main", "OnClickExchange", null);
        player.Until(() => player.Show().Contains("ExChange/m_strLabel1  Blue chips: 25"), 2f);

        // Clicking the same rune twice clears the selection, so the Exchange below sends nothing.
        player.Call("ExChange/Panel/Grid/000", "OnClickRune", null);
        player.Call("ExChange/Panel/Grid/000", "OnClickRune", null);
        Assert.DoesNotContain("ExChange/Panel/Grid/000/m_objSelectIcon", player.Show());
        player.Call("ExChange", "OnClickExchange", null);
        Assert.DoesNotContain("meditation.php/Exchange", player.Server.Calls);

        // Row 003 costs gold chips, and Chips key 5 is 0. The request is sent, but no message box
        // appears, key 5 stays 0 and rune 6 is not added.
        player.Call("ExChange/Panel/Grid/003", "OnClickRune", null);
        player.Call("ExChange", "OnClickExchange", null);
        player.Wait(0.3f);
        Assert.Contains("meditation.php/Exchange", player.Server.Calls);
        Assert.DoesNotContain("Alpha_MsgBox", player.Show());
        Assert.Equal(0, (int)Muse(player)["Chips"]["5"]);
        // The account may have no runes array, so a missing one is treated as empty.
        Assert.DoesNotContain(player.Server.Accounts.Values.Single().State["runes"]?.AsArray() ?? new JsonArray(), r => (string)r["RuneId"] == "6");
    }

    [Fact]
    public void HelpRuneDetailsAndBackToTheMainInterface()
    {
        using var player = AtMuse(account => { });
        player.Call("muse_main", "OnClickHelp", null);
        Assert.Contains("muse_main/HelpInfoUI(Clone)/m_pobjContent  Pay coins to a muse", player.Show());
        player.Click("muse_main/HelpInfoUI(Clone)");

        // Opens the rune detail from the exchange grid, then closes the detail and the exchange
        // panel before leaving the muse.
        player.Call("muse_main", "OnClickExchange", null);
        player.Until(() => player.Show().Contains("ExChange/Panel/Grid/000"), 2f);
        player.Call("ExChange/Panel/Grid/000", "OnClickRuneInfo", null);
        Assert.Contains("IxleniaCardDetails/m_TipRuneMsg/m_labName  Iron Will", player.Show());
        player.Click("IxleniaCardDetails");
        player.Call("ExChange", "OnClickBack", null);

        player.Call("muse_main", "OnClickBack", null);
        // The 0.5 second wait lets the muse screen close, after which the dump starts with
        // MainInterface.
        player.Wait(0.5f);
        Assert.DoesNotContain("muse_main", player.Show());
        Assert.StartsWith("MainInterface", player.Show());
    }
}
