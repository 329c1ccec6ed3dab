using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using StandInServers;
using Xunit;

// The playground from the lobby: the hall, the roulette (bets, confirm, draw, records) and the token rank. A round of
// the stand-in's roulette lasts twice world.json's interval by the clock: bets until 10 s before its end, drawn at it.
public class PlaygroundTests
{
    // A level-10 player (the lobby shows the playground from level 10) enters the hall from main.
    static Host.Player AtHall(Action<Account> seed = null)
    {
        var player = NewGame.AtMain(account =>
        {
            account.User["Level"] = "10";
            seed?.Invoke(account);
        });
        player.Call("MainInterface", "OnClickGame", null);
        // In Show's lines a node's path is followed by two spaces and then its text, so this waits
        // for the tokens label to carry text, not just to exist.
        player.Until(() => player.Show().Contains("PlayGroundInterface/m_pobjTokens  "));
        return player;
    }

    /// <summary>
    /// For example, an interval of 14 gives a 28-second round. The cast throws if the interval is
    /// missing or not a number.
    /// </summary>
    static int Period(Host.Player player) => 2 * (int)player.Server.World["playground"]["interval"];

    static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    // From the hall, once the round on the clock (its id given to atRound) takes bets for `seconds` more.
    static void ToRoulette(Host.Player player, int seconds = 5, Action<long> atRound = null)
    {
        int period = Period(player);
        // Waits until the position inside the round leaves `seconds` of betting. With period 28
        // and seconds 6 the position must be under 12000 ms: at least 16 s remain, 6 of them
        // before bets close 10 s ahead of the draw. The timeout is one whole period, so a
        // qualifying moment comes round once. If period is 10 + seconds or less, no moment
        // qualifies and the wait runs out.
        player.Until(() => Now() % (period * 1000) < (period - 10 - seconds) * 1000, period);
        // The id is taken after the wait, so it names the round the roulette is about to open on.
        // Tests use it as the key into the server's antes.
        atRound?.Invoke(Now() / 1000 / period);
        player.Call("PlayGroundInterface", "OnClickRoulette", null);
        // Waiting for the countdown's text and for the loading overlay to go means the cells exist
        // before any click lands on them.
        player.Until(() => player.Show().Contains("RouletteInterface/m_pobjTimeCounter  ") && !player.Show().Contains("LoadingUI"));
    }

    // A chip (0-3: 10, 50, 100, 500) on the first cell (bet 101), as many times as asked.
    static void BetOnFirstCell(Host.Player player, int chip, int times = 1)
    {
        // The bet mode is set before a chip is picked. Each click on the first cell's path then
        // adds one chip of that value: chip 1 clicked twice is 100.
        player.Call("RouletteInterface/Panel", "OnSingleBet", null);
        player.Click("RouletteInterface/Panel/Token" + chip);
        for (int i = 0; i < times; i++)
            player.Click("RouletteInterface/Roller/m_pobjPanel/Item(Clone)");
    }

    static JsonNode Playground(Host.Player player) => player.Server.Accounts.Values.Single().State["playground"];

    [Fact]
    public void TheLobbysGameButtonLogsInToThePlaygroundAndShowsTheTokens()
    {
        using var player = AtHall(account => account.State["playground"]["tokens"] = 1234);

        Assert.Contains("PlayGroundInterface/m_pobjTokens  1234", player.Show());
        Assert.Equal((string)Playground(player)["suid"], Singleton<PlayGroundData>.Instance.m_strSuid);
        Assert.Equal(10, Singleton<PlayGroundData>.Instance.m_n32Exchange);
    }

    [Fact]
    public void APlayerBelowTheLevelIsRefusedAndTheHallCloses()
    {
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnClickGame", null);
        player.Until(() => player.Server.Calls.Contains("playground/login.php/verifyAccount"));
        player.Wait(1f);

        Assert.DoesNotContain("PlayGroundInterface", player.Show());
        Assert.Contains("MainInterface", player.Show());
    }

    /// <summary>
    /// A bet of 200 on cell 101 is seeded on the server under the very round id ToRoulette is about
    /// to open, so the roulette must load this round's bets from the server. The regex counts lines
    /// where a cell's path ends the line, one per cell, to get 26.
    /// </summary>
    [Fact]
    public void TheRouletteShowsTheTokensTheCountdownTheCellsAndThisRoundsBets()
    {
        using var player = AtHall(account => account.State["playground"]["tokens"] = 800);
        ToRoulette(player, 3, round => Playground(player)["antes"][round.ToString()] = JsonNode.Parse("[{\"id\":101,\"token\":200}]"));

        string show = player.Show();
        Assert.Contains("RouletteInterface/m_pobjTokens  800", show);
        Assert.Matches("RouletteInterface/m_pobjTimeCounter  Bets close in 00:00:[0-5][0-9]", show);
        Assert.Equal(26, Regex.Matches(show, "RouletteInterface/Roller/m_pobjPanel/Item\\(Clone\\)\n").Count);
        Assert.Contains("RouletteInterface/Roller/m_pobjPanel/Item(Clone)/Bet/Count  200", show);
    }

    /// <summary>
    /// The roulette is closed only after the hall is open, so only the roulette's request sees it.
    /// After the message box, the hall still shows the default 1000 tokens.
    /// </summary>
    [Fact]
    public void AClosedRouletteSaysSoAndGoesBackToTheHall()
    {
        using var player = AtHall();
        player.Server.World["playground"]["open"] = false;
        player.Call("PlayGroundInterface", "OnClickRoulette", null);
        player.Until(() => player.Show().Contains("Alpha_MsgBox"));

        Assert.Contains("The roulette is closed now. Please come back later.", player.Show());
        player.Click("Alpha_MsgBox");
        Assert.DoesNotContain("RouletteInterface", player.Show());
        Assert.Contains("PlayGroundInterface/m_pobjTokens  1000", player.Show());
    }

    /// <summary>
    /// Chip 1 (50) twice puts 100 on the cell and leaves 900 of the 1000 tokens. Reset must remove
    /// the cell's count line and return the tokens.
    /// </summary>
    [Fact]
    public void AChipOnACellTakesItsTokensAndResetGivesThemBack()
    {
        using var player = AtHall();
        ToRoulette(player);

        BetOnFirstCell(player, 1, 2);
        Assert.Contains("RouletteInterface/Roller/m_pobjPanel/Item(Clone)/Bet/Count  100", player.Show());
        Assert.Contains("RouletteInterface/m_pobjTokens  900", player.Show());

        player.Call("RouletteInterface", "Reset", null);
        Assert.DoesNotContain("Bet/Count", player.Show());
        Assert.Contains("RouletteInterface/m_pobjTokens  1000", player.Show());
    }

    /// <summary>
    /// With the limit at 120, two chips of 100 (200) are cut to 120, so the tokens go from 1000 to
    /// 880.
    /// </summary>
    [Fact]
    public void ABetOverTheCellsLimitIsCapped()
    {
        using var player = AtHall();
        player.Server.World["playground"]["limit"] = 120;
        ToRoulette(player);

        BetOnFirstCell(player, 2, 2);

        Assert.Contains("RouletteInterface/Roller/m_pobjPanel/Item(Clone)/Bet/Count  120", player.Show());
        Assert.Contains("RouletteInterface/m_pobjTokens  880", player.Show());
    }

    /// <summary>
    /// Quitting with unplaced bets asks first, and Cancel keeps the roulette open. After Confirm
    /// and Agree the hint appears, and the server has taken 100 tokens and holds one round's antes
    /// with the single bet.
    /// </summary>
    [Fact]
    public void ConfirmedBetsArePlacedOnTheServer()
    {
        using var player = AtHall();
        ToRoulette(player);
        BetOnFirstCell(player, 2);

        player.Call("RouletteInterface", "OnClickQuit", null);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Your bets are not placed yet. Leave anyway?", player.Show());
        player.Click("Agree_Cancel_MsgBox/m_objCancel");

        player.Call("RouletteInterface", "Confirm", null);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Place these bets for this round?", player.Show());
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        player.Until(() => player.Show().Contains("RouletteInterface/m_pobjHint"));

        Assert.Equal(900, (int)Playground(player)["tokens"]);
        Assert.Equal("[{\"id\":101,\"token\":100}]", Playground(player)["antes"].AsObject().Single().Value.ToJsonString());
        Assert.Contains("RouletteInterface/m_pobjTokens  900", player.Show());
    }

    /// <summary>
    /// The server's tokens drop to 50 after the client has shown 1000, so the client accepts a 100
    /// bet that the server refuses. Half a second is left for the answer. The client clears the bet
    /// and shows no hint, and the server's antes and tokens are untouched.
    /// </summary>
    [Fact]
    public void BetsTheServerRefusesAreCleared()
    {
        using var player = AtHall();
        ToRoulette(player);
        Playground(player)["tokens"] = 50;
        BetOnFirstCell(player, 2);

        player.Call("RouletteInterface", "Confirm", null);
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        player.Wait(0.5f);

        Assert.DoesNotContain("Bet/Count", player.Show());
        Assert.DoesNotContain("RouletteInterface/m_pobjHint", player.Show());
        Assert.Empty(Playground(player)["antes"].AsObject());
        Assert.Equal(50, (int)Playground(player)["tokens"]);
    }

    /// <summary>
    /// An interval of 14 makes 28-second rounds. ToRoulette(player, 6) leaves at least 6 s to bet,
    /// and the 50 is never confirmed. The 40-second wait covers the rest of the round and the draw.
    /// The tokens must be 1000 − 50 + win. The trailing newline keeps a win of 5 from matching a
    /// shown 50.
    /// </summary>
    [Fact]
    public void UnconfirmedBetsGoInWhenTheBetsCloseAndTheDrawShowsTheWin()
    {
        using var player = AtHall();
        player.Server.World["playground"]["interval"] = 14;
        ToRoulette(player, 6);
        BetOnFirstCell(player, 1);

        Assert.True(player.Until(() => player.Show().Contains("RoulettePrize"), 40));
        JsonNode record = Playground(player)["records"][0];
        Assert.Equal("[{\"id\":101,\"token\":50}]", record["antes"].ToJsonString());
        int win = (int)record["prize"]["token"];
        Assert.Equal(950 + win, (int)Playground(player)["tokens"]);
        Assert.True(player.Until(() => player.Show().Contains("RoulettePrize/m_pobjContent/m_pobjNumber  " + win + "\n"), 5));
        Assert.Contains(win > 0 ? "You won!" : "No luck this round.", player.Show());

        // The next round closes the box; its bets can repeat the last round's.
        Assert.True(player.Until(() => !player.Show().Contains("RoulettePrize"), 10));
        // Repeat puts back the last round's 50 on the first cell without a new chip pick.
        player.Call("RouletteInterface", "Repeat", null);
        Assert.Contains("RouletteInterface/Roller/m_pobjPanel/Item(Clone)/Bet/Count  50", player.Show());
    }

    [Fact]
    public void MyRecordsShowEachRoundsBetsAndWin()
    {
        // Two records, newest first: id 2 has bigPrize −1 and shows no left label, while id 1 has
        // a jackpot of 2000, which the left label shows on page 2. Each page shows its own bet
        // count (100, then 50).
        using var player = AtHall(account => account.State["playground"]["records"] = JsonNode.Parse(
            "[{\"id\":2,\"antes\":[{\"id\":101,\"token\":100}],\"time\":1700000120,\"prize\":{\"id\":101,\"token\":2400,\"bigPrize\":-1,\"prizeList\":\"101\"}}," +
            "{\"id\":1,\"antes\":[{\"id\":113,\"token\":50}],\"time\":1700000060,\"prize\":{\"id\":113,\"token\":3200,\"bigPrize\":2000,\"prizeList\":\"113\"}}]"));
        ToRoulette(player);

        player.Call("RouletteInterface", "OnMyRecords", null);
        player.Until(() => player.Show().Contains("RouletteMyRecords/m_strlabelHint  1/2"));
        string show = player.Show();
        Assert.Contains("RouletteMyRecords/m_strLabelRight  Won: 2400", show);
        Assert.DoesNotContain("RouletteMyRecords/m_strLabelLeft", show);
        Assert.Contains("RouletteMyRecords/Roller/m_pobjPanel/Item(Clone)/Bet/Count  100", show);

        // Right moves from page 1/2 to page 2/2, and Left moves back.
        player.Call("RouletteMyRecords", "OnClickRight", null);
        show = player.Show();
        Assert.Contains("RouletteMyRecords/m_strlabelHint  2/2", show);
        Assert.Contains("RouletteMyRecords/m_strLabelRight  Won: 3200", show);
        Assert.Contains("RouletteMyRecords/m_strLabelLeft  Jackpot: 2000", show);
        Assert.Contains("RouletteMyRecords/Roller/m_pobjPanel/Item(Clone)/Bet/Count  50", show);

        player.Call("RouletteMyRecords", "OnClickLeft", null);
        Assert.Contains("RouletteMyRecords/m_strlabelHint  1/2", player.Show());
    }

    [Fact]
    public void APlayerWithoutRecordsIsToldSo()
    {
        // With no seeded records, the client shows a message box instead of opening the records
        // window.
        using var player = AtHall();
        ToRoulette(player);

        player.Call("RouletteInterface", "OnMyRecords", null);
        player.Until(() => player.Show().Contains("Alpha_MsgBox"));

        Assert.Contains("No records yet.", player.Show());
        Assert.DoesNotContain("RouletteMyRecords", player.Show());
    }

    [Fact]
    public void AllResultsListTheDrawnRoundsNewestFirst()
    {
        using var player = AtHall();
        ToRoulette(player);
        // Rounding down to a multiple of the period gives the start of the current round, which is
        // the previous round's draw. For example, with a period of 60 and 125 s on the clock, the
        // result is 120.
        long lastDraw = Now() / 1000 / Period(player) * Period(player);

        player.Call("RouletteInterface", "OnClickRecords", null);
        // Row 009 having a time means ten rows are built.
        player.Until(() => player.Show().Contains("RouletteRecords/Panel/Grid/009/m_labelTime"));

        string show = player.Show();
        // The expected time is formatted in the local zone, as the client shows it.
        string time = DateTimeOffset.FromUnixTimeSeconds(lastDraw).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss");
        Assert.Contains("RouletteRecords/Panel/Grid/000/m_labelTime  " + time, show);
        string name = Regex.Match(show, "RouletteRecords/Panel/Grid/000/m_strlabelName  (.*)").Groups[1].Value;
        // The first row's name must be one of the world's card names.
        Assert.Contains(name, player.Server.World["cards"].AsArray().Select(c => (string)c["CardName"]));
    }

    [Fact]
    public void TheTokenRankListsThePlayersByTokens()
    {
        using var player = AtHall();
        Account rich = player.Server.NewAccount();
        rich.User["NickName"] = "Rich";
        rich.State["playground"]["tokens"] = 5000;

        player.Call("PlayGroundInterface", "OnClickTokenRank", null);
        player.Until(() => player.Show().Contains("TokenRankInterface/Panel/Grid/001/m_labelTokens"));

        string show = player.Show();
        Assert.Contains("TokenRankInterface/Panel/Grid/000/m_strlabelName  Rich", show);
        Assert.Contains("TokenRankInterface/Panel/Grid/000/m_labelTokens  5000", show);
        Assert.Contains("TokenRankInterface/Panel/Grid/001/m_strlabelName  Player1001", show);
        Assert.Contains("TokenRankInterface/Panel/Grid/001/m_labelRank  2", show);
        Assert.Contains("TokenRankInterface/Panel/Grid/001/m_labelTokens  1000", show);
    }

    [Fact]
    public void ACellOrAResultShowsItsCard()
    {
        using var player = AtHall();
        ToRoulette(player);

        // Tapping a cell opens its card's details. Escape closes them before the results open.
        player.Click("RouletteInterface/Roller/m_pobjPanel/Item(Clone)");
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  Sunblade Templar", player.Show());
        player.Key(UnityEngine.KeyCode.Escape);

        player.Call("RouletteInterface", "OnClickRecords", null);
        player.Until(() => player.Show().Contains("RouletteRecords/Panel/Grid/000/m_labelTime"));
        string name = Regex.Match(player.Show(), "RouletteRecords/Panel/Grid/000/m_strlabelName  (.*)").Groups[1].Value;
        player.Call("RouletteRecords/Panel/Grid/000", "OnClickTex", null);
        // A result opens its card's details exactly when its name does not end in "Jackpot".
        Assert.Equal(!name.EndsWith("Jackpot"), player.Show().Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  " + name));
    }
}
