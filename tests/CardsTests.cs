/*
 * Checks the card collection, the rune list, card details, the deck screen and the deck editor by
 * calling client handlers and reading the Show() dump. AtMenu reaches the game menu. AtDeckScreen
 * reaches the deck screen through the boss war, and AtEditor goes on into the card or rune editor.
 * Regex counts over the dump check how many entries and ownership marks are shown. Saved decks are
 * read back from the first account's "decks" state on the server.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using StandInServers;
using Xunit;

// A new account holds cards 1 Militia Recruit, 8 Forest Sprite, 15 Goblin Runner, 22 Imp, 2 Town Archer (user ids 1-5),
// runes 1 Stone Wall, 4 Spring Water (user ids 1-2) and deck 1 of Militia Recruit and Forest Sprite.
public class CardsTests
{
    /// <summary>
    /// With Multiline, ^ and $ match at each line of the dump. So "^Menu_Cards/m_objGrids/\d{7}$"
    /// counts only grid entries' own lines and none of their child paths.
    /// </summary>
    static int Count(string show, string pattern) => Regex.Matches(show, pattern, RegexOptions.Multiline).Count;

    static Host.Player AtMenu(Action<Account> seed = null)
    {
        var player = NewGame.AtMain(seed);
        player.Call("MainInterface", "OnMenu", null);
        Assert.True(player.Until(() => player.Show().Contains("GameMenu_en")));
        return player;
    }

    // The deck screen, the way the boss war opens it.
    static Host.Player AtDeckScreen(Action<Account> seed = null)
    {
        var player = NewGame.AtMain(seed);
        // Opening the boss war first, as its deck button does, is the route these tests take to
        // the deck screen. The honour label marks the boss screen as loaded.
        player.Call("MainInterface", "OnClickBossWar", null);
        Assert.True(player.Until(() => player.Show().Contains("BossWar/m_labelMyHonor")));
        player.Call("BossWar", "OnCardGroup", null);
        // Group 1 is the new account's default deck, so this waits until the screen has filled
        // with it.
        Assert.True(player.Until(() => player.Show().Contains("CardGroup/m_UICardUserInfo/m_uilabGroupID  1")));
        return player;
    }

    /// <summary>
    /// The open argument names the CardGroup handler: OnGUIShowGroupSet for cards,
    /// OnGUIShowRunesSet for runes. The wait requires at least two entries in the editor's loop.
    /// </summary>
    static Host.Player AtEditor(string open, Action<Account> seed = null)
    {
        var player = AtDeckScreen(seed);
        player.Call("CardGroup", open, null);
        Assert.True(player.Until(() => player.Show().Contains("CardsRunesSet/m_parentCardLoop/CardElement_1/m_labName")));
        return player;
    }

    // The player's account is the first one made.
    static JsonNode Deck(Host.Player player, string groupId = "1") =>
        player.Server.Accounts.Values.First().State["decks"].AsArray().Single(d => (string)d["GroupId"] == groupId);

    [Fact]
    public void CollectionMarksOwnedCardsAndHidesARace()
    {
        using var player = AtMenu();
        player.Call("GameMenu_en", "OnClickMenuCards", null);
        Assert.True(player.Until(() => player.Show().Contains("Menu_Cards/m_objGrids/0000000/")));
        string show = player.Show();
        // All 28 catalogue cards are listed, and 5 carry the owned mark, one for each card of a
        // new account.
        Assert.Equal(28, Count(show, @"^Menu_Cards/m_objGrids/\d{7}$"));
        Assert.Equal(5, Count(show, @"^Menu_Cards/m_objGrids/\d{7}/m_sprAccomplish$"));
        Assert.Contains("Menu_Cards/m_objGrids/0000000/m_sprAccomplish", show);

        // Hiding one race drops 7 entries, 28 to 21, and 2 of the owned ones, 5 to 3.
        player.Call("Menu_Cards", "OnClickLianjun", null);
        show = player.Show();
        Assert.Equal(21, Count(show, @"^Menu_Cards/m_objGrids/\d{7}$"));
        Assert.Equal(3, Count(show, @"^Menu_Cards/m_objGrids/\d{7}/m_sprAccomplish$"));
    }

    [Fact]
    public void RuneListMarksOwnedRunesAndTogglesAnElement()
    {
        using var player = AtMenu();
        player.Call("GameMenu_en", "OnClickMenuRune", null);
        // Each rune entry's ten-digit tail matches a rune number, so ..0001 and ..0004 are the
        // owned Stone Wall and Spring Water.
        Assert.True(player.Until(() => player.Show().Contains("Menu_Runes/m_objGrids/1_2_0000000001/m_sprAccomplish")));
        string show = player.Show();
        // Every rune in the world data gets an entry, owned or not.
        Assert.Equal(player.Server.World["runes"].AsArray().Count, Count(show, @"^Menu_Runes/m_objGrids/\d_\d_\d{10}$"));
        Assert.Contains("Menu_Runes/m_objGrids/2_2_0000000004/m_sprAccomplish", show);
        Assert.DoesNotContain("Menu_Runes/m_objGrids/3_2_0000000007/m_sprAccomplish", show);

        // The first call leaves 7 entries without Spring Water, and the second call brings it
        // back, so the same handler toggles the filter.
        player.Call("Menu_Runes", "OnClickWater", null);
        Assert.Equal(7, Count(player.Show(), @"^Menu_Runes/m_objGrids/\d_\d_\d{10}$"));
        Assert.DoesNotContain("Menu_Runes/m_objGrids/2_2_0000000004", player.Show());
        player.Call("Menu_Runes", "OnClickWater", null);
        Assert.Contains("Menu_Runes/m_objGrids/2_2_0000000004", player.Show());
    }

    [Fact]
    public void CardDetailsShowStatsSkillsAndDescriptionAndATapClosesThem()
    {
        using var player = AtMenu();
        player.Call("GameMenu_en", "OnClickMenuCards", null);
        Assert.True(player.Until(() => player.Show().Contains("Menu_Cards/m_objGrids/0000000/")));
        player.Call("Menu_Cards/m_objGrids/0000000", "OnClickCard", null);
        string show = player.Show();
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  Militia Recruit", show);
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelAttack  100", show);
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelHP  250", show);
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelCost  4", show);
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_OutCardRace  Kingdom", show);
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_CharacterInfo  A farmhand with a spear, first to answer the kingdom's call.", show);
        // Three skill lines whose name starts with a non-space character: empty skill names would
        // not count.
        Assert.Equal(3, Count(show, @"^IxleniaCardDetails/m_TipCardMsg/m_SkillTxts/[^/]+/m_SkillName  \S"));

        player.Click("IxleniaCardDetails");
        Assert.DoesNotContain("IxleniaCardDetails", player.Show());
    }

    [Fact]
    public void DeckScreenShowsTheDefaultDeckAndASlotLeadsToTheEditor()
    {
        using var player = AtDeckScreen();
        string show = player.Show();
        Assert.Contains("CardGroup/m_UICardMain/Card0/m_objCardUnLock/CardElement(Clone)/m_labName  Militia Recruit", show);
        Assert.Contains("CardGroup/m_UICardMain/Card1/m_objCardUnLock/CardElement(Clone)/m_labName  Forest Sprite", show);
        Assert.Contains("CardGroup/m_UICardMain/Card2/m_sprEmptyBk", show);
        // Slot 3 is locked until level 3, and rune slot 0 until level 6.
        Assert.Contains("CardGroup/m_UICardMain/Card3/m_objCardLock/m_labelLevel  Lv.3", show);
        Assert.Contains("CardGroup/m_UIRuneMain/Rune0/m_labelNextLevel  Lv.6", show);

        // Tapping a deck slot opens that card's details. From there OnGUIClickBtnUp leads into the
        // card editor.
        player.Click("CardGroup/m_UICardMain/Card0");
        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  Militia Recruit", player.Show());
        player.Call("IxleniaCardDetails", "OnGUIClickBtnUp", null);
        // CardElement_4 is the fifth entry, so the wait lasts until all five owned cards are in
        // the loop.
        Assert.True(player.Until(() => player.Show().Contains("CardsRunesSet/m_parentCardLoop/CardElement_4/m_labName")));
        show = player.Show();
        Assert.Contains("CardsRunesSet/m_parentCardLoop/CardElement_0/m_labName  Town Archer", show);
        // The two deck cards cost 4 + 4 = 8 of the 10 this level allows.
        Assert.Contains("CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost  8", show);
        Assert.Contains("CardsRunesSet/m_UICardPlaceMain/m_uilabAllCost  10", show);
    }

    [Fact]
    public void SwitchingDecksSetsTheDefaultOneAndRefillsTheSlots()
    {
        using var player = AtDeckScreen(account =>
        {
            account.User["Level"] = "15";
            // Adds card 3 and saves a second deck holding only that new card. Level 15 is set
            // beforehand.
            Cards.SaveDeck(account, null, 0, new[] { (string)Cards.AddCard(account, "3")["UserCardId"] }, new string[0]);
        });
        player.Call("CardGroup", "OnGUIShowCardGroupChg", null);
        string show = player.Show();
        Assert.Contains("SelectGroup/m_ParentGrid/m_objElement(Clone)  Defence deck", show);
        Assert.Contains("SelectGroup/m_ParentGrid/m_objElement(Clone)  Deck 2", show);

        // Picking "2" switches to the new deck. The choice is also stored server-side as the
        // default group.
        player.Call("SelectGroup", "OnSelectGroupClickElement", "2");
        Assert.True(player.Until(() => player.Show().Contains("CardGroup/m_UICardUserInfo/m_uilabGroupID  2")));
        show = player.Show();
        Assert.Contains("CardGroup/m_UICardMain/Card0/m_objCardUnLock/CardElement(Clone)/m_labName  Shield Bearer", show);
        Assert.Contains("CardGroup/m_UICardMain/Card1/m_sprEmptyBk", show);
        Assert.Equal("2", (string)player.Server.Accounts.Values.First().User["DefaultGroupId"]);
    }

    [Fact]
    public void TheDefenceRowWithoutADefenceDeckSaysSoAndEmptiesTheSlots()
    {
        using var player = AtDeckScreen(account => account.User["Level"] = "11");
        player.Call("CardGroup", "OnGUIShowCardGroupChg", null);
        // "-1" selects the defence row. With no defence deck the slots are emptied, and the stored
        // default stays "1".
        player.Call("SelectGroup", "OnSelectGroupClickElement", "-1");
        string show = player.Show();
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  You have no defence deck yet.", show);
        Assert.Contains("CardGroup/m_UICardMain/Card0/m_sprEmptyBk", show);
        Assert.Equal("1", (string)player.Server.Accounts.Values.First().User["DefaultGroupId"]);
    }

    [Fact]
    public void EditingCardsMovesThemInAndOutAndSavesTheDeck()
    {
        using var player = AtEditor("OnGUIShowGroupSet");
        // Forest Sprite out, Imp and Goblin Runner in: a tap on a card of the loop.
        player.Click("CardsRunesSet/m_parentCardLoop/CardElement_3");
        player.Click("CardsRunesSet/m_parentCardLoop/CardElement_1");
        player.Click("CardsRunesSet/m_parentCardLoop/CardElement_2");
        Assert.Contains("CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost  12", player.Show());
        // Goblin Runner out again from its slot, through its details.
        player.Call("CardsRunesSet/m_UICardPlaceMain/Card2", "OnRelease", null);
        player.Call("IxleniaCardDetails", "OnGUIClickBtnUp", null);
        Assert.Contains("CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost  8", player.Show());
        // Only the two-star cards: Town Archer.
        player.Call("CardsRunesSet", "OnGUIClickStar", null);
        // The star filter reuses the SelectGroup list: "2" here picks two-star cards, which leaves
        // Town Archer alone.
        player.Call("SelectGroup", "OnSelectGroupClickElement", "2");
        Assert.True(player.Until(() => !player.Show().Contains("CardsRunesSet/m_parentCardLoop/CardElement_1")));
        Assert.Contains("CardsRunesSet/m_parentCardLoop/CardElement_0/m_labName  Town Archer", player.Show());

        // Saving closes the editor. The deck stored on the server then holds user ids 1 and 4,
        // Militia Recruit and Imp.
        player.Call("CardsRunesSet", "NetSSetCardGroup", null);
        Assert.True(player.Until(() => !player.Show().Contains("CardsRunesSet")));
        Assert.Equal(new[] { "1", "4" }, Deck(player)["Cards"].AsArray().Select(id => (string)id));
        // Back on the deck screen, slot 1 now shows Imp.
        Assert.True(player.Until(() => player.Show().Contains("CardGroup/m_UICardMain/Card1/m_objCardUnLock/CardElement(Clone)/m_labName  Imp")));
    }

    [Fact]
    public void AFiveStarCardStaysOutBelowLevelTenWhenNeverPaid()
    {
        // Card 7 is added at the new account's level, below 10, and with no recharge on record. It
        // comes first in the loop.
        using var player = AtEditor("OnGUIShowGroupSet", account => Cards.AddCard(account, "7"));
        Assert.Contains("CardsRunesSet/m_parentCardLoop/CardElement_0/m_labName  Paladin King", player.Show());
        player.Click("CardsRunesSet/m_parentCardLoop/CardElement_0");
        string show = player.Show();
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Five-star cards can join a deck from level 10, or after your first recharge.", show);
        // The card is refused: it gets no selection mark, and the cost stays at 8.
        Assert.DoesNotContain("CardsRunesSet/m_parentCardLoop/CardElement_0/m_uisprIsSelect", show);
        Assert.Contains("CardsRunesSet/m_UICardPlaceMain/m_uilabNowCost  8", show);
    }

    [Fact]
    public void EditingRunesPutsARuneInItsSlotAndSavesTheDeck()
    {
        // Level 6 is the level rune slot 0 opens at, so Spring Water can be placed.
        using var player = AtEditor("OnGUIShowRunesSet", account => account.User["Level"] = "6");
        Assert.Contains("CardsRunesSet/m_parentCardLoop/CardElement_0/m_labName  Spring Water", player.Show());
        player.Click("CardsRunesSet/m_parentCardLoop/CardElement_0");
        Assert.Contains("CardsRunesSet/m_UIRunePlaceMain/Rune0/m_uitexRuneTex", player.Show());

        player.Call("CardsRunesSet", "NetSSetCardGroup", null);
        Assert.True(player.Until(() => !player.Show().Contains("CardsRunesSet")));
        // The saved rune list holds user rune 2, Spring Water.
        Assert.Equal(new[] { "2" }, Deck(player)["Runes"].AsArray().Select(id => (string)id));
        Assert.True(player.Until(() => player.Show().Contains("CardGroup/m_UIRuneMain/Rune0/m_uitexRuneTex")));
    }

    [Fact]
    public void ASecondRuneOfAKindInTheDeckIsRefused()
    {
        using var player = AtEditor("OnGUIShowRunesSet", account =>
        {
            account.User["Level"] = "20";
            // A second Stone Wall is added while deck 1 already holds user rune 1, a Stone Wall.
            Cards.AddRune(account, "1");
            account.State["decks"][0]["Runes"] = new JsonArray("1");
        });
        player.Click("CardsRunesSet/m_parentCardLoop/CardElement_0");
        string show = player.Show();
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  A deck cannot hold two runes of the same kind.", show);
        // The refused rune does not fill the next slot.
        Assert.DoesNotContain("CardsRunesSet/m_UIRunePlaceMain/Rune1/m_uitexRuneTex", show);
    }
}
