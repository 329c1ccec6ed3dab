using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

public class TournamentTests
{
    // A level-20 player past the tutorial's guides, at the tournament from the arena once the lobby's news is closed.
    // rules changes world.json "melee" before the tournament first opens (its tracks open at the first call).
    static Host.Player AtTournament(Action<Account> seed = null, Action<JsonObject> rules = null)
    {
        // The seed runs inside the account setup, after Level and the guides are set, so a seed
        // can override them, as the level-14 Fact does.
        var player = NewGame.AtMain(account =>
        {
            account.User["Level"] = "20";
            NewGame.PastTheGuides(account);
            seed?.Invoke(account);
        });
        // The news screen may not appear, so Until's result is checked and Escape is pressed only
        // when it did, within five seconds.
        if (player.Until(() => player.Show().Contains("ActivityInterface"), 5f))
            player.Key(UnityEngine.KeyCode.Escape);
        // The lock keeps this edit from interleaving with other code that locks the same server
        // object while it reads World.
        lock (player.Server) rules?.Invoke(player.Server.World["melee"].AsObject());
        player.Call("MainInterface", "OnClickAtheletics", null);
        player.Until(() => player.Show().Contains("\nArena\n"));
        player.Call("Arena", "OnClickMelleBattle", null);
        // Every path onto the tournament screen waits for this coins label before anything is read
        // from it.
        player.Until(() => player.Show().Contains("TournamentMainInterface/m_labelCoins  "));
        return player;
    }

    // The coin track's sign-up and the reveal of the 15 cards, to the list of them.
    static void SignUp(Host.Player player)
    {
        // The coin button opens the sign-up box here only because the player has not signed up
        // yet; after sign-up the same button opens the deck editor or the results.
        player.Call("TournamentMainInterface", "OnClickCheckInCoin", null);
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        player.Until(() => player.Show().Contains("\nIxleniaCardDetails"));
        Reveal(player);
    }

    // Taps through the revealed cards (a tap as the last one fades in shows the next at once).
    static void Reveal(Host.Player player)
    {
        // The loop ends once the card view is gone; the cap of 200 taps stops it if the view never
        // closes.
        for (int i = 0; i < 200 && player.Show().Contains("\nIxleniaCardDetails\n"); i++)
            player.Click("IxleniaCardDetails");
    }

    // The tracks' sign-up and three days pass; the player comes back to the tournament.
    static void Finish(Host.Player player)
    {
        // All four edits are made under one lock, so no reader of World sees one track changed and
        // the other not.
        lock (player.Server)
            foreach (string track in new[] { "1", "2" })
            {
                player.Server.World["melee"][track]["SignUp"] = 0;
                player.Server.World["melee"][track]["Day"] = 0;
            }
        // Leaving and entering again reopens the screen, so it shows the edited track state; the
        // wait is the same ready check AtTournament uses.
        player.Call("TournamentMainInterface", "OnBackButton", null);
        player.Call("Arena", "OnClickMelleBattle", null);
        player.Until(() => player.Show().Contains("TournamentMainInterface/m_labelCoins  "));
    }

    static void Results(Host.Player player)
    {
        player.Call("TournamentMainInterface", "OnClickCheckInCoin", null);
        // Show() is passed as the failure message, so a failed wait prints the screen as it was.
        Assert.True(player.Until(() => player.Show().Contains("TournamentInfoInterface/m_labelName  ")), player.Show());
    }

    /// <summary>
    /// The first account in the server's account collection is taken as the player's own.
    /// </summary>
    static Account Me(Host.Player player) => player.Server.Accounts.Values.First();

    /// <summary>
    /// Track "1" is read because the coin sign-up Facts store and check their entry there; passing
    /// another account reads that account's entry.
    /// </summary>
    static JsonNode Entry(Host.Player player, Account account = null) => (account ?? Me(player)).State["melee"]["1"];

    /// <summary>
    /// First throws if no account has that nickname, so a misspelled name fails at once.
    /// </summary>
    static Account Named(Host.Player player, string name) =>
        player.Server.Accounts.Values.First(a => (string)a.User["NickName"] == name);

    /// <summary>
    /// Looks the id up in world.json's card list; First throws when the id is missing.
    /// </summary>
    static string CardName(Host.Player player, string id) =>
        (string)player.Server.World["cards"].AsArray().First(c => (string)c["CardId"] == id)["CardName"];

    /// <summary>
    /// Keeps only the screen lines that start with the prefix and returns what follows it; with the
    /// prefix "X/m_labelName  " the line "X/m_labelName  Aldric" gives "Aldric".
    /// </summary>
    static string[] Lines(string show, string prefix) =>
        show.Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).ToArray();

    static bool Called(Host.Player player, string call) => Count(player, call) > 0;

    static int Count(Host.Player player, string call)
    {
        // Counts exact matches in the server's call log, so "melee.php/Apply" does not count
        // "melee.php/ApplyAll".
        lock (player.Server) return player.Server.Calls.Count(c => c == call);
    }

    [Fact]
    public void TheTournamentShowsBothTracksOpenForSignUpAndItsRules()
    {
        using var player = AtTournament();
        string show = player.Show();
        foreach (string line in new[] { "m_labelCoins  1000", "m_labelCash  50", "m_labelWinnerCoin  20000", "m_labelWinnerCash  500", "m_uiBtnCoinM", "m_uiBtnCashM" })
            Assert.Contains("TournamentMainInterface/" + line + "\n", show);
        // Two patterns are accepted because a few seconds may pass between opening the screen and
        // reading it, so 48:00:00 can already read 47:59:5x.
        Assert.Matches("TournamentMainInterface/m_labelCountDownCoin  (48:00:00|47:59:5.)", show);
        Assert.DoesNotContain("TournamentMainInterface/m_uiBtnCoinL", show);

        player.Call("TournamentMainInterface", "OnClickDetailCoin", null);
        Assert.Contains("EventDetailInterface(Clone)/m_labelContent    Pay the entry fee to draw 15 cards at level 10", player.Show());
        player.Click("TournamentMainInterface/EventDetailInterface(Clone)");
        Assert.DoesNotContain("EventDetailInterface", player.Show());
    }

    [Fact]
    public void ATrackWithTooFewEntrantsIsCalledOff()
    {
        using var player = AtTournament(rules: melee =>
        {
            // Only the first two players are kept, too few for the track, and closing sign-up then
            // shows the Disable status instead of a sign-up button.
            melee["players"] = new JsonArray(melee["players"][0].DeepClone(), melee["players"][1].DeepClone());
            melee["1"]["SignUp"] = 0;
        });
        Assert.Contains("TournamentMainInterface/m_lbStatusCoinDisable\n", player.Show());
        player.Call("TournamentMainInterface", "OnClickCheckInCoin", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Too few players signed up, so this tournament is called off.", player.Show());
        // The absence of a GetRecord call shows that the called-off track never asks the server
        // for results.
        Assert.False(Called(player, "melee.php/GetRecord"));
    }

    [Fact]
    public void SigningUpTakesTheFeeAndShowsTheFifteenCardsOneByOne()
    {
        using var player = AtTournament();
        player.Call("TournamentMainInterface", "OnClickCheckInCoin", null);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Sign up for the coin tournament? The entry fee is paid in coins.", player.Show());
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        Assert.True(player.Until(() => player.Show().Contains("\nIxleniaCardDetails\n")));
        // CardAll holds the drawn card ids joined by '_', in the order they were drawn.
        string[] cards = Entry(player)["CardAll"].ToString().Split('_');
        Assert.Equal(15, cards.Length);
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  " + CardName(player, cards[0]) + "\n", player.Show());
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelLevel  10\n", player.Show());
        player.Click("IxleniaCardDetails");
        // The second card must appear within two seconds of the tap.
        Assert.True(player.Until(() => player.Show().Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  " + CardName(player, cards[1]) + "\n"), 2f));

        Reveal(player);
        string show = player.Show();
        // Both lists are sorted before comparing, so the grid's order does not matter, only that
        // the same 15 names appear.
        Assert.Equal(cards.Select(id => CardName(player, id)).OrderBy(n => n), Lines(show, "ChangeCardsInterface/m_UIGrid/m_StoreCard(Clone)/m_labelName  ").OrderBy(n => n));
        Assert.Contains("ChangeCardsInterface/m_labelCoins  4000\n", show);
        Assert.Equal("4000", (string)Me(player).User["Coins"]);
        // Three redraws remain after sign-up, the same count the redraw box shows as "Redraws
        // left: 3".
        Assert.Equal(3, Battle.Int(Entry(player)["ResetTime"]));
    }

    [Fact]
    public void APlayerBelowLevelFifteenCannotSignUp()
    {
        using var player = AtTournament(account => account.User["Level"] = "14");
        player.Call("TournamentMainInterface", "OnClickCheckInCoin", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  The tournament opens at level 15.", player.Show());
        Assert.DoesNotContain("Agree_Cancel_MsgBox", player.Show());
        Assert.False(Called(player, "melee.php/Apply"));
    }

    [Fact]
    public void ARedrawTakesATryAndItsPriceUntilTheCoinsRunShort()
    {
        // With 1600 coins, sign-up leaves 600 (the fee is 1000, as 5000 becoming 4000 elsewhere
        // shows); one 500-coin redraw leaves 100, which is too little for a second one.
        using var player = AtTournament(account => account.User["Coins"] = "1600");
        SignUp(player);
        string first = Entry(player)["CardAll"].ToString();
        player.Call("ChangeCardsInterface", "OnClickChangeCards", null);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Redraws left: 3. Redraw all 15 cards for 500 coins?", player.Show());
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        Assert.True(player.Until(() => player.Show().Contains("\nIxleniaCardDetails\n")));
        Reveal(player);
        string[] cards = Entry(player)["CardAll"].ToString().Split('_');
        // The redrawn list must differ from the first draw, so a redraw that kept the old cards
        // fails here.
        Assert.NotEqual(first, string.Join("_", cards));
        Assert.Equal(cards.Select(id => CardName(player, id)).OrderBy(n => n),
            Lines(player.Show(), "ChangeCardsInterface/m_UIGrid/m_StoreCard(Clone)/m_labelName  ").OrderBy(n => n));
        Assert.Contains("ChangeCardsInterface/m_labelCoins  100\n", player.Show());
        Assert.Equal(2, Battle.Int(Entry(player)["ResetTime"]));
        Assert.Equal("100", (string)Me(player).User["Coins"]);

        player.Call("ChangeCardsInterface", "OnClickChangeCards", null);
        Assert.Contains("Redraws left: 2. Redraw all 15 cards for 500 coins?", player.Show());
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  You don't have enough coins.", player.Show());
        // The refused redraw does not use a try, so ResetTime stays at 2.
        Assert.Equal(2, Battle.Int(Entry(player)["ResetTime"]));
    }

    [Fact]
    public void TheDeckTakesSevenCardsAndAPrizeCard()
    {
        using var player = AtTournament();
        SignUp(player);
        player.Call("ChangeCardsInterface", "OnGUIRetrun", null);
        Assert.True(player.Until(() => player.Show().Contains("SetCardInterface/m_parentCardLoop/CardElement_6/m_labName")));
        // The newest card comes first.
        string[] cards = Entry(player)["CardAll"].ToString().Split('_');
        // With the newest card first, CardElement_i shows cards[14 - i], so the seven clicks below
        // pick cards[14] down to cards[8].
        Assert.Contains("SetCardInterface/m_parentCardLoop/CardElement_0/m_labName  " + CardName(player, cards[14]) + "\n", player.Show());
        for (int i = 0; i < 7; i++)
            player.Click("SetCardInterface/m_parentCardLoop/CardElement_" + i);
        // Seven selected slots must each show a card head.
        Assert.Equal(7, Lines(player.Show(), "SetCardInterface/m_objSelectCards/Card").Count(l => l.EndsWith("/m_objCardHeadMsg")));
        player.Call("SetCardInterface", "OnClickJoin", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  First choose your prize card among the 7 cards of your deck.", player.Show());
        // Join without a prize must not reach the server, so no SetCardGroup call is logged.
        Assert.False(Called(player, "melee.php/SetCardGroup"));
        player.Click("Alpha_MsgBox");

        player.Call("SetCardInterface", "OnClickSetPrize", null);
        // Selection slots follow click order, so Card3 holds the fourth pick, cards[11], which
        // becomes the prize.
        player.Click("SetCardInterface/m_objSelectCards/Card3");
        player.Call("SetCardInterface", "OnClickJoin", null);
        Assert.True(player.Until(() => player.Show().Contains("Alpha_MsgBox/m_pobjInfo  You have signed up. Good luck in the tournament!")));
        string show = player.Show();
        Assert.DoesNotContain("\nSetCardInterface", show);
        // The deck view lists the prize card first, as Card0.
        Assert.Contains("TournamentCardGroupInterface/m_objCardGroup/Card0/m_labelName  " + CardName(player, cards[11]) + "\n", show);
        Assert.Equal(7, Lines(show, "TournamentCardGroupInterface/m_objCardGroup/Card").Count(l => l.Contains("/m_labelName  ")));
        Assert.Equal(cards[11], Entry(player)["PrizeCardId"].ToString());
        // The other six are the remaining picks; both sides are sorted because the stored order is
        // not checked.
        Assert.Equal(new[] { cards[14], cards[13], cards[12], cards[10], cards[9], cards[8] }.OrderBy(id => id), Entry(player)["OtherCardId"].ToString().Split('_').OrderBy(id => id));
    }

    [Fact]
    public void TheOwnDeckShowsItsCardsAndSumsAndIsEditedAgain()
    {
        // ResetTime 0 leaves no redraws, so the deck view's redraw button later only shows a
        // message.
        using var player = AtTournament(rules: melee => melee["1"]["ResetTime"] = 0);
        SignUp(player);
        player.Call("ChangeCardsInterface", "OnGUIRetrun", null);
        player.Until(() => player.Show().Contains("\nSetCardInterface"));
        player.Call("SetCardInterface", "OnGUICancel", null);
        // Signed up without a deck: the track's button opens the editor.
        player.Call("TournamentMainInterface", "OnClickCheckInCoin", null);
        Assert.True(player.Until(() => player.Show().Contains("SetCardInterface/m_parentCardLoop/CardElement_6/m_labName")));
        player.Call("SetCardInterface", "OnClickRank", null);
        // Join succeeds after OnClickRank without any card clicked or prize chosen.
        player.Call("SetCardInterface", "OnClickJoin", null);
        Assert.True(player.Until(() => player.Show().Contains("Alpha_MsgBox/m_pobjInfo  You have signed up.")));
        player.Click("Alpha_MsgBox");

        // The list is the six other cards followed by the prize, so deck[6] is the prize.
        string[] deck = Entry(player)["OtherCardId"].ToString().Split('_').Append(Entry(player)["PrizeCardId"].ToString()).ToArray();
        JsonArray all = player.Server.World["cards"].AsArray();
        // The expected attack sum takes entry 10 of each deck card's AttackArray from world.json's
        // card list.
        int attack = deck.Sum(id => Battle.Int(all.First(c => (string)c["CardId"] == id)["AttackArray"][10]));
        string show = player.Show();
        Assert.Contains("TournamentCardGroupInterface/m_labelCardsATK  " + attack + "\n", show);
        Assert.Contains("TournamentCardGroupInterface/m_labelName  Player" + Me(player).Uid + "\n", show);
        Assert.Contains("TournamentCardGroupInterface/m_labelLevel  20\n", show);
        player.Click("TournamentCardGroupInterface/m_objCardGroup/Card0");
        // The deck view's Card0 opens the prize card, deck[6].
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  " + CardName(player, deck[6]) + "\n", player.Show());
        player.Click("IxleniaCardDetails");

        player.Call("TournamentCardGroupInterface", "OnClickChangeCards", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  You have no redraws left.", player.Show());
        player.Click("Alpha_MsgBox");
        // With no redraws left, no ResetCardGroupAll call is sent.
        Assert.False(Called(player, "melee.php/ResetCardGroupAll"));

        // The editor opens with the deck; the first slot's card becomes the prize, and the deck view is loaded again.
        player.Call("TournamentCardGroupInterface", "OnClickSetCards", null);
        Assert.True(player.Until(() => player.Show().Contains("SetCardInterface/m_objSelectCards/Card6/m_objCardHeadMsg")));
        player.Call("SetCardInterface", "OnClickSetPrize", null);
        player.Click("SetCardInterface/m_objSelectCards/Card0");
        player.Call("SetCardInterface", "OnClickJoin", null);
        // Waits for the third GetCardGroup call and for the editor to close, so the following
        // reads see the saved deck.
        Assert.True(player.Until(() => Count(player, "melee.php/GetCardGroup") == 3 && !player.Show().Contains("\nSetCardInterface")));
        Assert.Equal(deck[0], Entry(player)["PrizeCardId"].ToString());
        // Choosing Card0 moves deck[0] to the prize, and the others become deck[1] through deck[6]
        // in order, including the old prize.
        Assert.Equal(deck.Skip(1), Entry(player)["OtherCardId"].ToString().Split('_'));
        Assert.True(player.Until(() => player.Show().Contains("TournamentCardGroupInterface/m_objCardGroup/Card0/m_labelName  " + CardName(player, deck[0]) + "\n"), 2f));
    }

    [Fact]
    public void TheResultsShowEachDayTheOwnGroupAndTheChampion()
    {
        using var player = AtTournament();
        SignUp(player);
        player.Call("ChangeCardsInterface", "OnGUIRetrun", null);
        player.Until(() => player.Show().Contains("\nSetCardInterface"));
        // The player leaves the editor without a deck and stays signed up, so Finish can end the
        // tracks with this entry in place.
        player.Call("SetCardInterface", "OnGUICancel", null);
        Finish(player);
        Assert.Contains("TournamentMainInterface/m_lbStatusCoinOver\n", player.Show());
        Results(player);
        string show = player.Show();
        Assert.Contains("TournamentInfoInterface/m_labelName  Player" + Me(player).Uid + "\n", show);
        Assert.Contains("TournamentInfoInterface/m_strLabelWinPerson  4\n", show);
        Assert.Contains("TournamentInfoInterface/m_strLabelLostPerson  4\n", show);
        Assert.Matches("TournamentInfoInterface/m_strLabelStatus  (Winners'|Losers') group\n", show);

        // Only accounts with a track "1" entry count as entrants; the null-conditional read skips
        // accounts without any melee state.
        var entrants = player.Server.Accounts.Values.Where(a => a.State["melee"]?["1"] != null).ToList();
        player.Call("TournamentInfoInterface", "OnClickDay2", null);
        string[] four = new[] { "Left1", "Left2", "Right1", "Right2" }
            .Select(side => Lines(player.Show(), "TournamentInfoInterface/m_labelName" + side + "  ").Single()).ToArray();
        Assert.Equal(4, four.Distinct().Count());
        Assert.All(four, name => Assert.Contains(entrants, a => (string)a.User["NickName"] == name));

        player.Call("TournamentInfoInterface", "OnClickDay3", null);
        show = player.Show();
        // Single requires exactly one entrant with a bonus of at least 20000, the winner's coin
        // prize shown on the main screen.
        Account champion = entrants.Single(a => Battle.Int(Entry(player, a)["Bonus"]) >= 20000);
        Assert.Contains("TournamentInfoInterface/m_uilabelChampionName  " + champion.User["NickName"] + "\n", show);
        Assert.Contains("TournamentInfoInterface/m_uilabelChampionBonus  " + Entry(player, champion)["Bonus"] + "\n", show);
        Assert.Contains("TournamentInfoInterface/m_uilabelChampionTitle  Coin tournament champion\n", show);
        Assert.Contains("TournamentInfoInterface/m_labelBonus  " + Entry(player)["Bonus"] + "\n", show);
        Assert.Contains("TournamentInfoInterface/m_strLabelStatus  " + (Entry(player)["Group"].ToString() == "1" ? "Winners'" : "Losers'") + " group\n", show);
        // The 4000 left after sign-up plus the bonus must be the player's coins, so the bonus is
        // paid to the account exactly once.
        Assert.Equal(5000 - 1000 + Battle.Int(Entry(player)["Bonus"]), Battle.Int(Me(player).User["Coins"]));

        player.Call("TournamentInfoInterface", "OnClickChampionCardGroup", null);
        Assert.True(player.Until(() => player.Show().Contains("TournamentCardGroupInterface/m_labelName  " + champion.User["NickName"] + "\n")));
        Assert.Equal(7, Lines(player.Show(), "TournamentCardGroupInterface/m_objCardGroup/Card").Count(l => l.Contains("/m_labelName  ")));
        // The champion's deck view has no redraw button, unlike the player's own.
        Assert.DoesNotContain("TournamentCardGroupInterface/m_objButtonChangeCards", player.Show());
    }

    [Fact]
    public void NoResultsAreShownBeforeTheFirstDayEnds()
    {
        // Only SignUp is closed; Day is left as it was, so the first day has not ended and the
        // status reads Being.
        using var player = AtTournament(rules: melee => melee["1"]["SignUp"] = 0);
        Assert.Contains("TournamentMainInterface/m_lbStatusCoinBeing\n", player.Show());
        player.Call("TournamentMainInterface", "OnClickCheckInCoin", null);
        Assert.True(player.Until(() => player.Show().Contains("Alpha_MsgBox/m_pobjInfo  No fights have been played yet."), 2f));
        Assert.DoesNotContain("TournamentInfoInterface", player.Show());
    }

    [Fact]
    public void TheMatchesOfTheDayAreTheOwnTheFriendsAndOnDayThreeTheLastFours()
    {
        using var player = AtTournament();
        SignUp(player);
        player.Call("ChangeCardsInterface", "OnGUIRetrun", null);
        player.Until(() => player.Show().Contains("\nSetCardInterface"));
        player.Call("SetCardInterface", "OnGUICancel", null);
        // Aldric is made the player's only friend, so the friends' list below has one row.
        lock (player.Server) Me(player).State["friends"] = new JsonArray(new JsonObject { ["Uid"] = Named(player, "Aldric").Uid });
        Finish(player);
        Results(player);

        player.Call("TournamentInfoInterface", "OnClickMyGames", null);
        Assert.True(player.Until(() => player.Show().Contains("DetailGamesInterface/Panel/Grid/000/m_labelLeftName  ")));
        string show = player.Show();
        string me = "Player" + Me(player).Uid;
        Assert.Contains(me, Lines(show, "DetailGamesInterface/Panel/Grid/000/m_labelLeftName  ").Concat(Lines(show, "DetailGamesInterface/Panel/Grid/000/m_labelRightName  ")));
        // Only one match is listed for the player's day, with no second row.
        Assert.DoesNotContain("DetailGamesInterface/Panel/Grid/001", show);
        Assert.DoesNotContain("/m_objTarget", show);
        // Day 1's matches are not replayed.
        Assert.DoesNotContain("DetailGamesInterface/Panel/Grid/000/m_objPlayButton", show);

        player.Call("DetailGamesInterface", "OnClickGames", null);
        Assert.True(player.Until(() => player.Show().Contains("FriendGamesInterface/Panel/Grid/000/m_labelName  Aldric\n")));
        Assert.DoesNotContain("FriendGamesInterface/Panel/Grid/001", player.Show());
        player.Call("FriendGamesInterface/Panel/Grid/000", "OnClickDetail", null);
        Assert.True(player.Until(() => player.Show().Contains("FriendDetailGamesInterface/Panel/Grid/000/m_labelLeftName  ")));
        show = player.Show();
        Assert.Contains("Aldric", Lines(show, "FriendDetailGamesInterface/Panel/Grid/000/m_labelLeftName  ").Concat(Lines(show, "FriendDetailGamesInterface/Panel/Grid/000/m_labelRightName  ")));

        // Escape closes the friend's match detail before the two back buttons return to the
        // results.
        player.Key(UnityEngine.KeyCode.Escape);
        player.Call("FriendGamesInterface", "OnBackButton", null);
        player.Call("DetailGamesInterface", "OnBackButton", null);
        player.Call("TournamentInfoInterface", "OnClickDay3", null);
        player.Call("TournamentInfoInterface", "OnClickMyGames", null);
        // On day 3 the list shows exactly four entries, rows 000 to 003, and no switch button.
        Assert.True(player.Until(() => player.Show().Contains("FriendGamesInterface/Panel/Grid/003/m_labelName  ")));
        show = player.Show();
        Assert.DoesNotContain("FriendGamesInterface/Panel/Grid/004", show);
        Assert.DoesNotContain("FriendGamesInterface/m_Button", show);
        // Exactly one of the four rows is marked as the winners' group.
        Assert.Single(Lines(show, "FriendGamesInterface/Panel/Grid/"), l => l.EndsWith("m_strLabelStatus  Winners' group"));
    }

    [Fact]
    public void APlayerWhoDidNotSignUpIsToldSoAtItsMatches()
    {
        using var player = AtTournament(rules: melee =>
        {
            // Both SignUp and Day are closed before the tournament opens, so the player never
            // signed up and the results are already out.
            melee["1"]["SignUp"] = 0;
            melee["1"]["Day"] = 0;
        });
        Results(player);
        Assert.Contains("TournamentInfoInterface/m_strLabelStatus  You did not take part.\n", player.Show());
        player.Call("TournamentInfoInterface", "OnClickMyGames", null);
        Assert.True(player.Until(() => player.Show().Contains("\nDetailGamesInterface")));
        Assert.Contains("DetailGamesInterface/m_strLabelStatus  You did not take part in this day's fights.\n", player.Show());
        Assert.DoesNotContain("DetailGamesInterface/Panel/Grid/000", player.Show());
    }

    [Fact]
    public void AMatchOfTheLastDayIsReplayed()
    {
        using var player = AtTournament(rules: melee =>
        {
            melee["1"]["SignUp"] = 0;
            melee["1"]["Day"] = 0;
        });
        Results(player);
        player.Call("TournamentInfoInterface", "OnClickDay3", null);
        player.Call("TournamentInfoInterface", "OnClickMyGames", null);
        Assert.True(player.Until(() => player.Show().Contains("FriendGamesInterface/Panel/Grid/000/m_labelName  ")));
        player.Call("FriendGamesInterface/Panel/Grid/000", "OnClickDetail", null);
        // The wait is for the play button on the first row of the friend detail view.
        Assert.True(player.Until(() => player.Show().Contains("FriendDetailGamesInterface/Panel/Grid/000/m_objPlayButton\n")));
        string show = player.Show();
        string[] sides = Lines(show, "FriendDetailGamesInterface/Panel/Grid/000/m_labelLeftName  ").Concat(Lines(show, "FriendDetailGamesInterface/Panel/Grid/000/m_labelRightName  ")).ToArray();

        player.Call("FriendDetailGamesInterface/Panel/Grid/000", "OnClickPlay", null);
        Assert.True(player.Until(() => player.Show().Contains("BattleGround/m_pobjDefender/m_pobjLabelNickName  ")));
        show = player.Show();
        // The battle's attacker and defender names must be the match's two sides, compared sorted
        // because which side attacks is not checked.
        Assert.Equal(sides.OrderBy(n => n), Lines(show, "BattleGround/m_pobjAttacker/m_pobjLabelNickName  ")
            .Concat(Lines(show, "BattleGround/m_pobjDefender/m_pobjLabelNickName  ")).OrderBy(n => n));
        Assert.True(Called(player, "mapstage.php/GetReplay"));
    }
}
