/*
 * Plays the running game from its main scene through a Host.Player and checks two things: the text
 * dump that Show returns, one line per object with its path, then two spaces and its label text
 * where there is one, and the state the test server keeps for the player's account. Most tests
 * build the player with NewGame.AtMain, whose callback edits the account, then reach the UI by
 * calling a component method on an object path with Call or by tapping with Click, and wait with
 * Until for a dump line. Refusals are shown by counting the server's logged calls, read under a
 * lock on the server.
 */
using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// News, sharing, achievements, the honour roll and the ChopShop event, from the main scene.
public class ActivityTests
{
    /// <summary>
    /// Path prefix of the event panel, an instantiated prefab; every ChopShop assertion and
    /// OpenEvent's wait build on it.
    /// </summary>
    const string Shop = "MainInterface/ChopShop(Clone)";

    /// <summary>
    /// Takes the first account the server enumerates as the player's own; the rank test adds a
    /// rival account after the player exists and still relies on this picking the player.
    /// </summary>
    static Account Me(Host.Player player) => player.Server.Accounts.Values.First();

    /// <summary>
    /// Counts exact matches of call in the server's log, under a lock on the server; a count of 0
    /// after a tap and a short Wait is how the tests show a button sent no request.
    /// </summary>
    static int Served(Host.Player player, string call)
    {
        lock (player.Server) return player.Server.Calls.Count(c => c == call);
    }

    // A player at level 5 (the event's button shows from level 2) with points and, outside any deck, cards it takes.
    static Host.Player AtEvent(int points, params string[] cardIds) => NewGame.AtMain(account =>
    {
        // User fields are strings here, while recordPoint goes into State as a number, which the
        // exchange test later reads back with an int cast.
        account.User["Level"] = "5";
        account.State["chopShop"]["recordPoint"] = points;
        // Creates the card list only for an account that has none, so cards the account already
        // holds are kept and counted.
        account.State["cards"] ??= new JsonArray();
        // Each card gets the id 9000 plus the list's current length: with an empty list three
        // cards get 9000, 9001 and 9002; after two existing cards they would start at 9002. The
        // exchange test relies on all of these starting with 90.
        foreach (string id in cardIds)
            account.State["cards"].AsArray().Add(new JsonObject { ["UserCardId"] = (9000 + account.State["cards"].AsArray().Count).ToString(), ["CardId"] = id });
    });

    /// <summary>
    /// Taps the event's button in the lobby list and waits up to 3 seconds for the points label;
    /// the wait's result is ignored, so a panel that never opens fails at the test's own
    /// assertions.
    /// </summary>
    static void OpenEvent(Host.Player player)
    {
        player.Click("MainInterface/m_objActivityList/chopshop_button");
        player.Until(() => player.Show().Contains(Shop + "/m_strlabelPointCnt"), 3f);
    }

    [Fact]
    public void TheNewsShowTheServersTimeTicking()
    {
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnClickActivity", null);
        // The label must contain today's local date in year/month/day form, which ties the time
        // shown to the test machine's clock.
        Assert.True(player.Until(() => player.Show().Contains("ActivityInterface/m_labelServerTime  " + DateTime.Now.ToString("yyyy/MM/dd")), 3f));

        // The label is read once and must then change within 2 seconds, which shows the time keeps
        // ticking rather than being set once when the news opened.
        string first = player.Find("ActivityInterface/m_labelServerTime").GetComponent<UILabel>().text;
        Assert.True(player.Until(() => player.Find("ActivityInterface/m_labelServerTime").GetComponent<UILabel>().text != first, 2f));
    }

    // The lobby's guides done, the news come up on top of the lobby once it has loaded.
    [Fact]
    public void APlayerPastTheLobbysGuidesFindsTheNewsOnTop()
    {
        using var player = NewGame.AtMain(account => account.User["FreshStep"] = new JsonObject { ["1"] = "21", ["2"] = "16" });

        // Only the leading 2 of the year is matched, so this waits for the news whatever today's
        // date is; no call opens them here.
        Assert.True(player.Until(() => player.Show().Contains("ActivityInterface/m_labelServerTime  2"), 3f));
    }

    [Fact]
    public void SharingFromTheNewsClosesItsEnglishBoxAtOnce()
    {
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnClickActivity", null);
        player.Until(() => player.Show().Contains("ActivityInterface/m_labelServerTime  2"), 3f);

        // Sharing must replace the news layer, not stack on it: the blog screen comes up and no
        // ActivityInterface line remains.
        player.Call("ActivityInterface", "OnClickSoftBlog", null);
        Assert.True(player.Until(() => player.Show().Contains("SoftBlogInterface/m_uiSpriteBlogLogo"), 3f));
        Assert.DoesNotContain("ActivityInterface", player.Show());
        player.Call("SoftBlogInterface", "OnClickPopSoftBlog", null);

        // The leading newline anchors the match to the start of a dump line, so this checks only
        // for a top-level SoftBlogMsgBox, while the blog screen itself must still be open.
        Assert.DoesNotContain("\nSoftBlogMsgBox", player.Show());
        Assert.Contains("SoftBlogInterface/m_uiSpriteBlogLogo", player.Show());
    }

    // A level-10 player with two cards wins stage 1-1: achievement 1 (one win) is reached, 2 is at 2 of 10 cards, 6 at
    // level 10 of 50; the reached one is renamed to come first.
    [Fact]
    public void AchievementsShowTheirProgressAndTheCountReached()
    {
        using var player = MapStageTests.AtMap(NewGame.Archers);
        MapStageTests.WinTheFirstStage(player);
        player.Call("MainInterface", "OnMenu", null);
        player.Until(() => player.Show().Contains("GameMenu_en/m_btnAchievement"), 3f);
        player.Call("GameMenu_en", "OnClickAchievement", null);
        // 1/7 counts one reached out of seven, matching the single First Victory row marked
        // Reached below.
        Assert.True(player.Until(() => player.Show().Contains("Menu_Achievement/m_labelCnt  1/7"), 3f));

        string show = player.Show();
        Assert.Contains("Menu_Achievement/m_objListGrids/00001/m_objRecordName  First Victory", show);
        Assert.Contains("Menu_Achievement/m_objListGrids/00001/m_objStatus  Reached", show);
        Assert.Contains("Menu_Achievement/m_objListGrids/00000002/m_objRecordName  1 Star-Collector", show);
        Assert.Contains("Menu_Achievement/m_objListGrids/00000002/m_objAmount  2/10", show);
        Assert.Contains("Menu_Achievement/m_objListGrids/00000002/m_objStatus  Not reached", show);
        Assert.Contains("Menu_Achievement/m_objListGrids/00000006/m_objAmount  10/50", show);
        Assert.Contains("Menu_Achievement/m_objListGrids/00000007/m_objRecordName  6 Stars-Legend", show);
        // The help layer opens inside the achievement screen, as a child of Menu_Achievement, and
        // is checked right after the call without waiting.
        player.Call("Menu_Achievement", "OnClickHelp", null);
        Assert.Contains("Menu_Achievement/HelpInfoUI(Clone)/m_pobjContent  Achievements are goals", player.Show());
    }

    // The arena champion is unbeaten: 100%. A worship pays, counts and starts the cooldown.
    [Fact]
    public void WorshippingAChampionPaysAndStartsItsCooldown()
    {
        // Dump path of the first champion's row in the first list; its worship button, count and
        // timer are all checked through it.
        const string Item = "HonorRollInterface/m_pobjItems0/HonorRollPrefab0";
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnClickHonorRoll", null);
        Assert.True(player.Until(() => player.Show().Contains("HonorRollPrefab2/m_lbContent"), 3f));
        string show = player.Show();
        // Labels carry their colour markup, so the expected text includes the [FFC865] opening tag
        // and the [-] closing tag.
        Assert.Contains(Item + "/m_lbContent  [FFC865]Win rate: [-]100%", show);
        Assert.Contains("HonorRollPrefab1/m_lbContent  [FFC865]Level: [-]62", show);
        Assert.Contains("HonorRollPrefab2/m_lbName  Corvin", show);

        player.Click(Item + "/m_btnWorship");

        // Worshipping pays 1000 coins, shown in a reward box, and raises the champion's count from
        // 12, the value the cooldown test sees untouched, to 13.
        Assert.True(player.Until(() => player.Show().Contains("m_pobjLabelTitle  Coins +1000"), 3f));
        Assert.True(player.Until(() => player.Show().Contains(Item + "/m_lbCount  13"), 3f));
        // The cooldown shown is about eight hours: the prefix 07:59:5 matches 07:59:50 to
        // 07:59:59, allowing up to ten seconds between the worship and this read.
        Assert.Contains(Item + "/m_lbTime  07:59:5", player.Show());
        // The account's coins go from 5000 to 6000; 5000 is also where the arena's rank test
        // starts, showing 5050 after a 50-coin win.
        Assert.Equal("6000", Me(player).User["Coins"].ToString());
    }

    [Fact]
    public void WithinTheCooldownTheWorshipButtonTakesNoTap()
    {
        // The worship entry keyed 1 holds the Unix time its cooldown ends, here 600 seconds ahead,
        // so the first row's timer opens at 09:5x.
        using var player = NewGame.AtMain(account =>
            account.State["worship"]["1"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 600);
        player.Call("MainInterface", "OnClickHonorRoll", null);
        player.Until(() => player.Show().Contains("HonorRollPrefab0/m_lbTime  09:5"), 3f);

        player.Click("HonorRollInterface/m_pobjItems0/HonorRollPrefab0/m_btnWorship");
        // The pause gives the client time to send a request if the tap were taken; none may reach
        // the server and the count stays at 12.
        player.Wait(0.3f);

        Assert.Equal(0, Served(player, "worship.php/Worship"));
        Assert.Contains("HonorRollPrefab0/m_lbCount  12", player.Show());
    }

    // Three cards of 2 points: 10 → 16 points, the 15-point milestone is paid with the 5-point one reached before.
    [Fact]
    public void HandingInCardsAddsPointsAndPaysTheMilestonesReached()
    {
        using var player = AtEvent(10, "1", "1", "1");
        OpenEvent(player);
        string show = player.Show();
        Assert.Contains(Shop + "/m_strlabelPointCnt  10 points", show);
        // Each hint pairs a card with its points; the count on the same row is the three seeded
        // cards of that kind.
        Assert.Contains(Shop + "/m_GoodGrid/000/m_strlabelHint  1Militia Recruit=2points", show);
        Assert.Contains(Shop + "/m_GoodGrid/000/m_labelCount  3", show);
        Assert.Contains(Shop + "/m_ItemGrid/001/m_strlabelStatus  Not reached", show);
        Assert.Contains(Shop + "/m_htmlDialog/Text  The dwarves are forging!", show);

        player.Click(Shop + "/m_buttonExchange");

        // Points go 10 + 3 × 2 = 16; waiting on this label makes sure the exchange's answer is
        // shown before the rest is read.
        Assert.True(player.Until(() => player.Show().Contains(Shop + "/m_strlabelPointCnt  16 points"), 3f));
        show = player.Show();
        // All three cards are handed in, so the row's count drops to 0.
        Assert.Contains(Shop + "/m_GoodGrid/000/m_labelCount  0", show);
        Assert.Contains(Shop + "/m_ItemGrid/000/m_strlabelStatus  Received", show);
        Assert.Contains(Shop + "/m_ItemGrid/001/m_strlabelStatus  Received", show);
        Assert.Contains(Shop + "/m_ItemGrid/002/m_strlabelStatus  Not reached", show);
        Assert.Contains("m_pobjLabelTitle  Gems +20", show);
        // The server's side matches the screen: the record is 16 and none of the cards seeded with
        // ids from 9000 is left in the account.
        Assert.Equal(16, (int)Me(player).State["chopShop"]["recordPoint"]);
        Assert.DoesNotContain(Me(player).State["cards"].AsArray(), c => c["UserCardId"].ToString().StartsWith("90"));
        // The two milestones together pay 20 gems and 2000 coins: the default 500 gems, seen in
        // the arena tests as 490 and 480 after spending, become 520, and 5000 coins become 7000.
        Assert.Equal("520", Me(player).User["Cash"].ToString());
        Assert.Equal("7000", Me(player).User["Coins"].ToString());
    }

    [Fact]
    public void WithNoCardsWorthPointsExchangeTakesNoTap()
    {
        // No cards are seeded, so no card row is worth points.
        using var player = AtEvent(10);
        OpenEvent(player);

        player.Click(Shop + "/m_buttonExchange");
        player.Wait(0.3f);

        // GetReward is the exchange's request; its count stays 0, so the client turned the tap
        // down without asking the server.
        Assert.Equal(0, Served(player, "devoteMazeActivity.php/GetReward"));
        Assert.Contains(Shop + "/m_strlabelPointCnt  10 points", player.Show());
    }

    // The event ended while the lobby was open: the server refuses, the panel is gone.
    [Fact]
    public void AnEndedEventLeavesNoPanel()
    {
        using var player = AtEvent(10);
        // Only the server's world changes, after the account is set up, so the client still shows
        // the button and learns of the end from the server.
        player.Server.World["chopShop"]["end_time"] = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");

        player.Click("MainInterface/m_objActivityList/chopshop_button");
        // The status request is waited for, then 0.3 seconds more so the client can act on the
        // refusal before the dump is checked.
        player.Until(() => Served(player, "devoteMazeActivity.php/GetActStatus") == 1, 3f);
        player.Wait(0.3f);

        Assert.DoesNotContain("ChopShop(Clone)", player.Show());
    }

    // Another player with 30 points ranks first; the rank rewards list their ranges.
    [Fact]
    public void TheEventsRanksListThePlayersByPointsAndTheirRewards()
    {
        using var player = AtEvent(10);
        // The rival is a new server account made after the player's, so Me still finds the player;
        // its 30 points put it above the player's 10.
        Account rival = player.Server.NewAccount();
        rival.State["chopShop"]["recordPoint"] = 30;
        OpenEvent(player);

        player.Call(Shop, "OnClickRank", null);
        // Waiting for the second row's rank means both rows are filled; row 000 is the rival and
        // 001 the player.
        Assert.True(player.Until(() => player.Show().Contains("ChopShopRankInterface/Panel/Grid/001/m_labelRank  2"), 3f));
        string show = player.Show();
        Assert.Contains("ChopShopRankInterface/Panel/Grid/000/m_labelName  " + rival.User["NickName"], show);
        Assert.Contains("ChopShopRankInterface/Panel/Grid/000/m_labelPoints  30", show);
        Assert.Contains("ChopShopRankInterface/Panel/Grid/001/m_labelName  " + Me(player).User["NickName"], show);
        // My-rank asks the server with its own request, GetMyRandList, served exactly once, and
        // the player's row then shows its 10 points.
        player.Call("ChopShopRankInterface", "OnClickMyRank", null);
        Assert.True(player.Until(() => Served(player, "devoteMazeActivity.php/GetMyRandList") == 1, 3f));
        Assert.Contains("ChopShopRankInterface/Panel/Grid/001/m_labelPoints  10", player.Show());

        // The award list is waited on by its third row, 11-100; the second row covers 2-10 and
        // gives fragments, the first names Paladin King.
        player.Call("ChopShopRankInterface", "OnClickAwards", null);
        Assert.True(player.Until(() => player.Show().Contains("ChopShopRankAwardInterface/Panel/Grid/002/m_labelRankNum  11-100"), 3f));
        show = player.Show();
        Assert.Contains("ChopShopRankAwardInterface/Panel/Grid/000/m_lblAwardDetailName  Paladin King", show);
        Assert.Contains("ChopShopRankAwardInterface/Panel/Grid/001/m_labelRankNum  2-10", show);
        Assert.Contains("ChopShopRankAwardInterface/Panel/Grid/001/m_strlabelType  Fragments", show);
    }
}
