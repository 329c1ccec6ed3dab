/*
 * Drives the strengthen building's screens for an account seeded from world.json. Each test
 * reaches the room through AtRoom, fills the pickers through Pick, then checks two things: the
 * lines that Show prints, each a path followed by two spaces and its text, and the Account JSON
 * that the server changed. Until polls a condition and returns whether it came true in time. Coins
 * and Card read the same Account object that the server writes, so asserts on it see what each
 * request did.
 */
using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// The player world.json "strengthenPlayer" seeds: level 30, guides done, 100000 coins; cards 1 Town Archer Lv1 (the
// deck's), 2 Shield Bearer, 3 Elf Scout, 4-5 Moon Huntress Lv10, 6 Battle Priest Lv15 evolved, 7 Battle Priest, 8
// Griffin Rider (4 stars); runes 1 Stone Wall (the deck's), 2 Spring Water, 3 Gale; chips: 20 of Moon Huntress, 5 of
// Silver Unicorn, 3 and 10 universal ones of 3 and 4 stars; magic card fragments of cards 1, 3 and 9.
// The picker lists the newest first: CardElement_0 is the last card the player got.
public class StrengthenTests
{
    const string Room = "StrengthenMainInterface";
    /// <summary>
    /// Path prefix of the picker's list, whose rows are named CardElement_n.
    /// </summary>
    const string Grid = "SelectBase/m_SelectList/m_parentGrid/";
    /// <summary>
    /// Read once per run from the world.json copied beside the test binary. Every use clones from
    /// it, so no test changes the seed another test sees.
    /// </summary>
    static readonly JsonObject s_Seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "world.json")))["strengthenPlayer"].AsObject();

    // The seeded player (changed by change) taps the strengthen building on the main interface.
    static Host.Player AtRoom(out Account me, Action<Account> change = null)
    {
        // Set by the callback below. NewGame.AtMain must run that callback before it returns, or
        // me ends up null.
        Account first = null;
        var player = NewGame.AtMain(account =>
        {
            // Only the first account the callback is given gets seeded, so the seed and change are
            // applied once even if the callback runs again.
            if (first != null) return;
            first = account;
            // User fields are set one by one, so the account keeps any fields the seed lacks.
            // DeepClone is needed because a System.Text.Json node that already has a parent cannot
            // be added to another.
            foreach (var field in s_Seed["user"].AsObject()) account.User[field.Key] = field.Value.DeepClone();
            // Every seed key except "user" replaces the whole State entry of the same name, for
            // example "cards", "runes" and "chips".
            foreach (var part in s_Seed.Where(p => p.Key != "user")) account.State[part.Key] = part.Value.DeepClone();
            // Runs after seeding, so a test can override seed values, as the level 29 case does.
            change?.Invoke(account);
        });
        me = first;
        // With the guides done the news opens over the lobby; the player closes it.
        if (player.Until(() => player.Show().Contains("\nActivityInterface\n"), 3f)) player.Key(UnityEngine.KeyCode.Escape);
        player.Call("MainInterface", "OnClickStrength", null);
        // The room's grid item showing means the room has finished opening.
        Assert.True(player.Until(() => player.Show().Contains(Room + "/m_gridItem")));
        return player;
    }

    /// <summary>
    /// Waits up to 5 s for the text to show.
    /// </summary>
    static bool Shows(Host.Player player, string text) => player.Until(() => player.Show().Contains(text), 5f);

    // Opens the picker with the screen's method, taps the elements, confirms.
    static void Pick(Host.Player player, string screen, string method, params int[] elements)
    {
        player.Call(screen, method, null);
        // Waits for the list's first row so that the clicks below land on rows that exist.
        Assert.True(Shows(player, Grid + "CardElement_0/"));
        // Indexes count from the newest item, so 0 is the last card or rune the player got.
        foreach (int n in elements) player.Click(Grid + "CardElement_" + n);
        player.Call("SelectBase", "OnGUIClickOk", null);
        // The picker closing means the confirm was taken.
        Assert.True(player.Until(() => !player.Show().Contains("SelectBase")));
    }

    // The compose list's row that the player reads the card's name on ("name#n" of the Player's paths).
    static string ChipRow(Host.Player player, string card)
    {
        // Name lines of the compose list, in the order they are shown.
        var names = player.Show().Split('\n').Where(l => l.StartsWith("FragCompose/Panel/Grid/m_FragMaterialCard(Clone)/m_labelName  ")).ToList();
        // The path gets the name's 1-based position after '#': if Moon Huntress is the second
        // name, this gives "#2". A name that is not listed gives "#0".
        return "FragCompose/Panel/Grid/m_FragMaterialCard(Clone)#" + (names.FindIndex(l => l.EndsWith("  " + card)) + 1);
    }

    /// <summary>
    /// Coins are stored as a string, so they are parsed here.
    /// </summary>
    static int Coins(Account me) => int.Parse((string)me.User["Coins"]);

    /// <summary>
    /// Looks a card up by its UserCardId. Null means the account no longer has it, which is how
    /// consumed materials are checked.
    /// </summary>
    static JsonNode Card(Account me, string id) => me.State["cards"].AsArray().FirstOrDefault(c => (string)c["UserCardId"] == id);

    [Fact]
    public void RoomShowsTheSwitchedOnButtons()
    {
        using var player = AtRoom(out _);
        string show = player.Show();
        foreach (string button in new[] { "m_btnCardStrengthen", "m_buttonEvolution", "m_btnScrollStrengthen", "m_btnSell", "m_buttonCompose", "m_buttonDecompose" })
            Assert.Contains(Room + "/" + button + "\n", show);
    }

    [Fact]
    public void ComposeIsLockedBelowLevel30()
    {
        // Level is stored as a string; 29 is one below the level named in the message.
        using var player = AtRoom(out _, me => me.User["Level"] = "29");
        player.Click(Room + "/m_buttonCompose");
        Assert.True(Shows(player, "Alpha_MsgBox/m_pobjInfo  This opens at level 30."));
        Assert.DoesNotContain("FragCompose", player.Show());
    }

    [Fact]
    public void StrengthenACardWithMaterialsTakesItsPrice()
    {
        using var player = AtRoom(out Account me);
        player.Call(Room, "OnClickCardStrengthen", null);
        Assert.True(Shows(player, "CardRuneMsg/m_uilabCoin  100000"));
        player.Call("CardRuneMsg", "OnButtonPreview", null);
        Assert.True(Shows(player, "Alpha_MsgBox/m_pobjInfo  Choose what to strengthen first."));
        player.Click("Alpha_MsgBox");

        // The asserts below show that target element 4 is card 1 and that materials 5 and 6 are
        // cards 2 and 3.
        Pick(player, "CardRuneMsg", "OnClickSelectCard", 4);
        Pick(player, "CardRuneMsg", "OnClickSelectMaterial", 5, 6);
        Assert.Contains("CardRuneMsg/m_uilabPrice  420", player.Show());
        player.Call("CardRuneMsg", "OnButtonPreview", null);
        Assert.True(Shows(player, "StrengthenResult/m_labelTitle  Strengthen preview"));
        Assert.Contains("m_StrengthenCardObj(Clone)/m_labelLevel2  LV2", player.Show());
        // A preview charges nothing.
        Assert.Equal(100000, Coins(me));
        player.Call("StrengthenResult", "OnClickBackButton", null);

        player.Call("CardRuneMsg", "OnButtonStrengthen", null);
        Assert.True(Shows(player, "StrengthenResult/m_labelTitle  Strengthened"));
        // 100000 - 420 = 99580: the shown price is the price charged.
        Assert.Equal(99580, Coins(me));
        Assert.Equal(2, (int)Card(me, "1")["Level"]);
        Assert.Equal(154, (int)Card(me, "1")["Exp"]);
        Assert.Null(Card(me, "2"));
        Assert.Null(Card(me, "3"));
    }

    [Fact]
    public void StrengthenARuneNeedsMaterial()
    {
        using var player = AtRoom(out Account me);
        player.Call(Room, "OnClickRuneStrengthen", null);
        Assert.True(Shows(player, "CardRuneMsg/m_uilabCoin  100000"));
        // Rune element 2 is the oldest of the three runes; it is the one left after the
        // strengthen.
        Pick(player, "CardRuneMsg", "OnClickSelectCard", 2);
        player.Call("CardRuneMsg", "OnButtonStrengthen", null);
        Assert.True(Shows(player, "Alpha_MsgBox/m_pobjInfo  Choose some material first."));
        player.Click("Alpha_MsgBox");

        // Elements 0 and 1 are the two newer runes. They are consumed, which leaves the single
        // rune checked below.
        Pick(player, "CardRuneMsg", "OnClickSelectMaterial", 0, 1);
        Assert.Contains("CardRuneMsg/m_uilabPrice  1440", player.Show());
        player.Call("CardRuneMsg", "OnButtonStrengthen", null);
        Assert.True(Shows(player, "StrengthenResult/m_labelTitle  Strengthened"));
        Assert.Contains("m_StrengthenRuneObj(Clone)/m_labelLevel2  LV1", player.Show());
        // 100000 - 1440 = 98560.
        Assert.Equal(98560, Coins(me));
        Assert.Equal(1, (int)me.State["runes"].AsArray().Single()["Level"]);
    }

    [Fact]
    public void SellingA4StarCardIsConfirmedAndPaysTheirPrice()
    {
        using var player = AtRoom(out Account me);
        player.Call(Room, "OnClickSell", null);
        Assert.True(Shows(player, "SellInterface/m_uilabCoin  100000"));
        // Of the eight cards, element 0 is card 8 (Griffin Rider, 4 stars) and element 5 is card
        // 3. Rune element 0 is also sold.
        Pick(player, "SellInterface", "OnSelectCard", 0, 5);
        Pick(player, "SellInterface", "OnSelectRune", 0);
        Assert.Contains("SellInterface/m_uilabPrice  1200", player.Show());
        Assert.Contains("SellInterface/m_DynamisObj_Card/m_objGrids/000/m_labelName  Griffin Rider", player.Show());

        player.Call("SellInterface", "OnSell", null);
        // A 4-star card in the sale makes the screen ask before selling.
        Assert.True(Shows(player, "Agree_Cancel_MsgBox/m_pobjLabel  You are selling a card of 4 stars"));
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        Assert.True(Shows(player, "SellInterface/m_uilabCoin  101200"));
        // 100000 + 1200 = 101200. The price is credited only after the player agrees.
        Assert.Equal(101200, Coins(me));
        Assert.Null(Card(me, "8"));
        Assert.Null(Card(me, "3"));
        // One of the three runes was sold.
        Assert.Equal(2, me.State["runes"].AsArray().Count);
    }

    [Fact]
    public void EvolveALevel10CardWithOneOfItsKind()
    {
        using var player = AtRoom(out Account me);
        player.Call(Room, "OnClickCardEvolution", null);
        Assert.True(Shows(player, "CardEvolutionWash_en/m_gamecoinLabel  100000"));
        player.Call("CardEvolutionWash_en", "OnButtonPreview", null);
        Assert.True(Shows(player, "Alpha_MsgBox/m_pobjInfo  Choose a card to evolve first."));
        player.Click("Alpha_MsgBox");

        Pick(player, "CardEvolutionWash_en", "OnClickSelectCard", 0);
        Pick(player, "CardEvolutionWash_en", "OnClickSelectMaterial", 0);
        // The asserts show that target element 0 is card 5 and that material element 0 is card 4.
        // Choosing the material sets the cost shown.
        Assert.True(Shows(player, "CardEvolutionWash_en/m_coins  5000"));
        player.Call("CardEvolutionWash_en", "OnButtonPreview", null);
        Assert.True(Shows(player, "StrengthenResult/m_labelTitle  Evolution preview"));
        // The preview stores the skill it rolled in State["evolution"]. The evolution must then
        // give the card that same skill.
        string skill = (string)me.State["evolution"]["SkillNew"];
        player.Call("StrengthenResult", "OnClickBackButton", null);

        player.Call("CardEvolutionWash_en", "OnButtonEvolution", null);
        Assert.True(Shows(player, "StrengthenResult/m_labelTitle  Evolved"));
        // 100000 - 5000.
        Assert.Equal(95000, Coins(me));
        Assert.Equal(1, (int)Card(me, "5")["Evolution"]);
        Assert.Equal(skill, (string)Card(me, "5")["SkillNew"]);
        Assert.Null(Card(me, "4"));
    }

    [Fact]
    public void WashAnEvolvedCardNeedsMaterial()
    {
        using var player = AtRoom(out Account me);
        player.Call(Room, "OnClickCardEvolution", null);
        Assert.True(Shows(player, "CardEvolutionWash_en/m_gamecoinLabel  100000"));
        // The Wash tab reuses the same screen and button methods as evolution.
        player.Click("CardEvolutionWash_en/Tabs/Wash");
        Pick(player, "CardEvolutionWash_en", "OnClickSelectCard", 0);
        // The picked target, card 6, shows at level 15.
        Assert.Contains("CardEvolutionWash_en/m_CardparentLeft/CardElement_6/m_labelLevel  15", player.Show());
        player.Call("CardEvolutionWash_en", "OnButtonEvolution", null);
        Assert.True(Shows(player, "Alpha_MsgBox/m_pobjInfo  Choose one material card first."));
        player.Click("Alpha_MsgBox");

        Pick(player, "CardEvolutionWash_en", "OnClickSelectMaterial", 0);
        Assert.True(Shows(player, "CardEvolutionWash_en/m_coins  2500"));
        player.Call("CardEvolutionWash_en", "OnButtonEvolution", null);
        Assert.True(Shows(player, "StrengthenResult/m_labelTitle  Washed"));
        Assert.Contains("m_EvolutionWashObj(Clone)/m_labelSkilEl  Fireball 2", player.Show());
        // 100000 - 2500 = 97500. The material, card 7, is consumed.
        Assert.Equal(97500, Coins(me));
        Assert.Equal(2, (int)Card(me, "6")["WashTime"]);
        Assert.Null(Card(me, "7"));
    }

    [Fact]
    public void ComposeACardFromItsChips()
    {
        using var player = AtRoom(out Account me);
        player.Call(Room, "OnGUICompose", null);
        // Moon Huntress's 20 chips meet its need of 20, so it can be composed without universal
        // chips.
        Assert.True(Shows(player, "m_FragMaterialCard(Clone)/m_ChipNum  20/20"));
        Assert.Contains("FragCompose/m_objFrag2  10", player.Show());
        // Selects the row by the card name it shows, not by its position.
        player.Click(ChipRow(player, "Moon Huntress"));
        Assert.Contains("FragCompose/m_objNeedCoin  3000", player.Show());

        player.Call("FragCompose", "OnCompose", null);
        Assert.True(Shows(player, "You got a card: Moon Huntress"));
        // 100000 - 3000.
        Assert.True(Shows(player, "FragCompose/m_objMyCoin  97000"));
        Assert.Equal(97000, Coins(me));
        // Chips are keyed by CardId. Moon Huntress is "12", and composing spends all 20.
        Assert.Equal(0, (int)me.State["chips"]["12"]);
        // The new card is added at the end of the cards array.
        Assert.Equal("12", (string)me.State["cards"].AsArray().Last()["CardId"]);
    }

    [Fact]
    public void ComposingWithTooFewChipsIsRefused()
    {
        // Replaces all chips: 5 of card 13 and 10 under key "6002".
        using var player = AtRoom(out Account me, a => a.State["chips"] = new JsonObject { ["13"] = 5, ["6002"] = 10 });
        player.Call(Room, "OnGUICompose", null);
        Assert.True(Shows(player, "m_FragMaterialCard(Clone)/m_ChipNum  5/40"));
        player.Click(ChipRow(player, "Silver Unicorn"));
        player.Call("FragCompose", "OnCompose", null);
        Assert.True(Shows(player, "Agree_Cancel_MsgBox/m_pobjLabel  This uses 10 universal chips. Go on?"));
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        // 5 own chips plus 10 universal ones fall short of 40, so the compose is refused before
        // any request is sent, as the next assert shows.
        Assert.True(Shows(player, "Alpha_MsgBox/m_pobjInfo  You don't have enough chips."));
        Assert.DoesNotContain("cardchip.php/CompositeChip", player.Server.Calls);
        // The count is still the seeded eight cards.
        Assert.Equal(8, me.State["cards"].AsArray().Count);
    }

    [Fact]
    public void DecomposeACardIntoItsChips()
    {
        using var player = AtRoom(out Account me);
        player.Call(Room, "OnGUIDecompose", null);
        Assert.True(Shows(player, "FragDecompose/m_objBtnDecompose"));
        player.Call("FragDecompose", "OnDecompose", null);
        Assert.True(Shows(player, "Alpha_MsgBox/m_pobjInfo  Choose a card to decompose first."));
        player.Click("Alpha_MsgBox");

        // Element 0 is card 8, Griffin Rider; decomposing it gives 8 chips stored under its CardId
        // "6".
        Pick(player, "FragDecompose", "OnClickSelectCard", 0);
        player.Call("FragDecompose", "OnDecompose", null);
        Assert.True(player.Until(() => player.Show().Contains("FragResult/Card2/m_CardFragTxt  [eaba31]Griffin Rider chips[-]X8")));
        Assert.Null(Card(me, "8"));
        Assert.Equal(8, (int)me.State["chips"]["6"]);
    }

    [Fact]
    public void FragmentAlbumTellsOwnedAndMissingCards()
    {
        using var player = AtRoom(out _);
        player.Call(Room, "OnGUIFragment", null);
        // Card9 showing means the album has been built.
        Assert.True(Shows(player, "MagicCardFragment/Card9"));
        player.Click("MagicCardFragment/Card1");
        // The tip depends on whether the player owns the magic card: card 1 is owned and card 5 is
        // not.
        Assert.True(Shows(player, "MagicCardFragment/m_tipText  Magic card 1 (owned): its fragments drop in the campaign's stages."));
        player.Click("MagicCardFragment/Card5");
        Assert.True(Shows(player, "MagicCardFragment/m_tipText  Magic card 5 (not owned): its fragments are found in the mazes."));
    }

    [Fact]
    public void DeckOnlyBoxListsTheDeckCardsAsTargets()
    {
        using var player = AtRoom(out _);
        player.Call(Room, "OnClickCardStrengthen", null);
        player.Call("CardRuneMsg", "OnClickSelectCard", null);
        // Without the box ticked, Town Archer is element 4 and the star and faction filters are
        // open.
        Assert.True(Shows(player, Grid + "CardElement_4/m_labName  Town Archer"));
        Assert.Contains("SelectBase/Star  All stars", player.Show());
        Assert.Contains("SelectBase/RaceProperty  All factions", player.Show());
        player.Click("SelectBase/m_objCheckBox");
        // With the deck-only box ticked, the deck's card is the only target, so no element 1
        // exists.
        Assert.True(Shows(player, Grid + "CardElement_0/m_labName  Town Archer"));
        Assert.DoesNotContain(Grid + "CardElement_1", player.Show());
    }
}
