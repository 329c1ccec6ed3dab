using System.Net;
using Http = System.Net.Http.HttpClient;
using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// Legion: the legion tab from the main scene's society menu, over world.json's 13 legions (legion 7 "Night Owls" led by
// Ira; legion 13 "Open Hall" with 14 members, 2 applicants and no leader, whom a test's player may be).
public class LegionTests
{
    /// <summary>
    /// Paths of the tab's prefabs; Row, Member and Apply are row prefixes that a test completes
    /// with the row's index.
    /// </summary>
    const string L = "LegionTab/m_objPrefab_LegionList(Clone)";
    const string Row = L + "/m_objListAnchor/LegionListPanel(Clone)/Panel/Grid/LegionPanel";
    const string M = "LegionTab/MyLegionInterface_en(Clone)";
    const string Members = "LegionTab/m_objPrefab_LegionMember(Clone)";
    const string Member = Members + "/m_objGrids/0000";
    const string Applys = "LegionTab/m_objPrefab_LegionApply(Clone)";
    const string Apply = Applys + "/m_objGrids/LegionApply";
    const string T = "LegionTab/m_objPrefab_LegionTech(Clone)";
    const string Shop = T + "/m_objLegionShopPrefab(Clone)";
    /// <summary>
    /// Box ends with the two spaces that part a path from its text in Show, so Box plus a message
    /// matches that message.
    /// </summary>
    const string Box = "Alpha_MsgBox/m_pobjInfo  ";

    // The player at main (of that level; in that legion with that duty and honor, or in none), then in the legion tab.
    static Host.Player AtLegion(out Account me, string level = "10", string legion = null, int duty = 5, int honor = 0)
    {
        Account first = null;
        var player = NewGame.AtMain(account =>
        {
            // The setup callback can run more than once; only the first account is seeded and
            // handed back through me.
            if (first != null) return;
            first = account;
            account.User["Level"] = level;
            // Without a legion no legion state is written; with one, LegionId, Duty and Honor are
            // set, and Honor is 0 unless given.
            if (legion != null) account.State["legion"] = new JsonObject { ["LegionId"] = legion, ["Duty"] = duty, ["Honor"] = honor };
        });
        me = first;
        OpenLegionTab(player);
        // Waits for the first list row when the player has no legion and for the own-legion page
        // otherwise; if neither comes, the setup itself fails the test.
        Assert.True(player.Shows(legion == null ? Row + "0/m_objLegionName  " : M + "/m_objLegionName  "));
        return player;
    }

    static void OpenLegionTab(Host.Player player)
    {
        // The society menu gets 2 seconds to show its legion button before that button's handler
        // is called.
        player.Call("MainInterface", "OnClickSociety", null);
        player.Until(() => player.Show().Contains("SocietyMainInterface/m_btnLegion"), 2f);
        player.Call("SocietyMainInterface", "OnClickLegionButton", null);
    }

    /// <summary>
    /// Counts the server's answered calls of one kind, so a test can show a request was or was not
    /// sent.
    /// </summary>
    static int Calls(Host.Player player, string call) => player.Server.Calls.Count(c => c == call);

    /// <summary>
    /// Values come back as strings, so Duty 1 reads "1" and LegionId 0 reads "0".
    /// </summary>
    static string Mine(Account account, string key) => account.State["legion"][key].ToString();

    static void Agree(Host.Player player, string box = "Agree_Cancel_MsgBox") => player.Call(box, "OnAgreeButton", null);

    // Another player on the game server: it logs in as a passport user of its own (its account is made then).
    static Http LogIn(Host.Player player, string puid, out Account account)
    {
        // A handler of its own with a fresh cookie container keeps this login's session apart from
        // the game client's.
        var http = new Http(new HttpClientHandler { CookieContainer = new CookieContainer() });
        // The login is signed with Passport.Sign over the puid and a time of "0", and the account
        // is then looked up by the Uid the reply returns.
        JsonNode login = Post(http, player, "login.php?do=SppLogin", "PUID", puid, "PTime", "0", "PSign", Passport.Sign(player.Server, puid, "0"));
        account = player.Server.Accounts[(string)login["data"]["Uid"]];
        return http;
    }

    static JsonNode Post(Http http, Host.Player player, string call, params string[] form)
    {
        var fields = new Dictionary<string, string>();
        // form holds names and values in turn; a repeated name keeps its last value, and an odd
        // count makes form[i + 1] run past the end.
        for (int i = 0; i < form.Length; i += 2) fields[form[i]] = form[i + 1];
        // Blocking on .Result makes the post finish before the test goes on to wait for the
        // client's reaction.
        HttpResponseMessage answer = http.PostAsync(player.Server.Url + call, new FormUrlEncodedContent(fields)).Result;
        return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void ThePlayerBrowsesThePagesKeepsThePageAndSearches()
    {
        using var player = AtLegion(out _);
        // 13 legions at 10 a page give 1/2: page one ends at row 9, and page two has rows 0 to 2.
        Assert.Contains(L + "/m_objPageLabel  1/2", player.Show());
        Assert.Contains(Row + "9/m_objLegionName  Ember Circle", player.Show());
        // No label may still show an unfilled $0.
        Assert.DoesNotContain("$0", player.Show());

        player.Call(L, "OnClickRight", null);
        Assert.True(player.Shows(L + "/m_objPageLabel  2/2"));
        Assert.Contains(Row + "0/m_objLegionName  Sea Serpents", player.Show());
        Assert.Contains(Row + "2/m_objCapitalName", player.Show());
        // The search bar (shown) goes first, then the tab.
        player.Call(L, "OnClickBack", null);
        player.Call(L, "OnClickBack", null);
        // After two backs the tab is closed; reopening it lands on page 2 again, so the page
        // survives closing.
        Assert.DoesNotContain("LegionTab", player.Show());
        OpenLegionTab(player);
        Assert.True(player.Shows(L + "/m_objPageLabel  2/2"));

        player.Call(L, "OnClickShowSearchUI", null);
        player.Type(L + "/m_objInputLabel", "Fou");
        player.Call(L, "OnClickSearch", null);
        // Fou matches two names, listed Fourth Dawn then Fountain Guard, and there is no third
        // row.
        Assert.True(player.Shows(Row + "1/m_objLegionName  Fountain Guard"));
        Assert.Contains(Row + "0/m_objLegionName  Fourth Dawn", player.Show());
        Assert.DoesNotContain(Row + "2", player.Show());
    }

    [Fact]
    public void LeftOnTheFirstPageSaysSo()
    {
        using var player = AtLegion(out _);

        player.Call(L, "OnClickLeft", null);

        // The client refuses with a message, so only the tab's opening load reaches GetLegions.
        Assert.Contains(Box + "This is the first page.", player.Show());
        Assert.Equal(1, Calls(player, "legion.php/GetLegions"));
    }

    [Fact]
    public void ThePlayerAppliesToALegion()
    {
        using var player = AtLegion(out _);

        // Clicking a row selects that legion for OnClickApply.
        player.Click(Row + "1");
        player.Call(L, "OnClickApply", null);

        Assert.True(player.Shows(Box + "Your application has been sent."));
        Assert.Equal(1, Calls(player, "legion.php/Apply"));
    }

    [Fact]
    public void BelowTheJoiningLevelNoApplicationIsSent()
    {
        // Level 4 is one below the joining level of 5, so the client refuses and no Apply call is
        // counted.
        using var player = AtLegion(out _, level: "4");

        player.Click(Row + "1");
        player.Call(L, "OnClickApply", null);

        Assert.Contains(Box + "You can join a legion from level 5.", player.Show());
        Assert.Equal(0, Calls(player, "legion.php/Apply"));
    }

    [Fact]
    public void ThePlayerCreatesALegionAndLeadsIt()
    {
        // Level 12 meets the level-10 limit; the 100 gems come out of 500, leaving 400.
        using var player = AtLegion(out Account me, level: "12");

        player.Call(L, "OnClickCreateLegion", null);
        Assert.Contains(L + "/CreateLegion(Clone)/m_objLimit  Creating a legion needs level 10 and 100 gems.", player.Show());
        player.Type(L + "/CreateLegion(Clone)/m_InputLegionName", "Ironmen");
        player.Call(L + "/CreateLegion(Clone)", "OnClickCreate", null);

        Assert.True(player.Shows(M + "/m_objLegionName  Ironmen"));
        Assert.Contains(M + "/m_objDuty  Leader", player.Show());
        // The new legion has only its creator, out of 15 places, and the creator leads it with
        // Duty 1.
        Assert.Contains(M + "/m_objMembers  1/15", player.Show());
        Assert.Equal("1", Mine(me, "Duty"));
        Assert.Equal("400", me.User["Cash"].ToString());
    }

    [Fact]
    public void ACommaInTheNameCreatesNothing()
    {
        using var player = AtLegion(out Account me, level: "12");

        player.Call(L, "OnClickCreateLegion", null);
        player.Type(L + "/CreateLegion(Clone)/m_InputLegionName", "Iron,men");
        player.Call(L + "/CreateLegion(Clone)", "OnClickCreate", null);

        // The comma is refused before any Create call, and the gems stay at 500.
        Assert.Contains(Box + "This name cannot be used. Please choose another one.", player.Show());
        Assert.Equal(0, Calls(player, "legion.php/Create"));
        Assert.Equal("500", me.User["Cash"].ToString());
    }

    [Fact]
    public void AMemberRisesResignsAndLeaves()
    {
        // Duty 3 in legion 7: rising makes it 2 (Deputy Leader), resigning shows Centurion, and
        // leaving sets LegionId to 0 and returns to the list.
        using var player = AtLegion(out Account me, legion: "7", duty: 3);
        Assert.Contains(M + "/m_objLegionCapitalName  Ira", player.Show());

        player.Call(M, "OnClickRevalue", null);
        Assert.True(player.Shows(Box + "Your duty has risen."));
        Assert.Contains(M + "/m_objDuty  Deputy Leader", player.Show());
        Assert.Equal("2", Mine(me, "Duty"));
        // Each message box is clicked away before the next handler, so the box checked next holds
        // the new text.
        player.Click("Alpha_MsgBox");
        player.Call(M, "OnClickResign", null);
        Agree(player);
        Assert.True(player.Shows(Box + "You have resigned from your duty."));
        Assert.Contains(M + "/m_objDuty  Centurion", player.Show());
        player.Click("Alpha_MsgBox");
        player.Call(M, "OnClickExitLegion", null);
        Agree(player);

        Assert.True(player.Shows(Box + "You have left the legion."));
        Assert.Contains(Row + "0/m_objLegionName  Fourth Dawn", player.Show());
        Assert.Equal("0", Mine(me, "LegionId"));
    }

    [Fact]
    public void TheLeaderCannotRise()
    {
        // Duty 1 already leads, so OnClickRevalue sends no ApplyDuty and the duty stays Leader.
        using var player = AtLegion(out _, legion: "13", duty: 1);

        player.Call(M, "OnClickRevalue", null);

        Assert.Equal(0, Calls(player, "legion.php/ApplyDuty"));
        Assert.Contains(M + "/m_objDuty  Leader", player.Show());
    }

    [Fact]
    public void TheLeaderChangesTheSloganAndTheEmblemAndUpgradesIt()
    {
        using var player = AtLegion(out Account me, legion: "13", duty: 1);
        const string S = "LegionTab/ChangeSloganInterface(Clone)";
        const string B = "LegionTab/ChangeBadgeInterface(Clone)";
        const string U = "LegionTab/UpgradeBadgeInterface(Clone)";
        Assert.DoesNotContain("$0", player.Show());

        player.Call(M, "OnClickChangeSlogan", null);
        player.Type(S + "/m_objSlogan", "Onward");
        player.Call(S, "OnClickSure", null);
        Assert.True(player.Shows(Box + "The legion's slogan has changed."));
        player.Click("Alpha_MsgBox");
        player.Call(M, "OnClickChangeBadge", null);
        // The grid lists badges up to badge0050, while its template object m_objBadgePrefab is not
        // among the shown objects.
        Assert.Contains(B + "/m_objGrids/badge0050", player.Show());
        Assert.DoesNotContain(B + "/m_objBadgePrefab", player.Show());
        // Saving badge0005 gives the page's badge the sprite badge5.jpg once the test is back on
        // it.
        player.Click(B + "/m_objGrids/badge0005");
        player.Call(B, "OnClickSave", null);
        Assert.True(player.Shows(Box + "The legion's emblem has changed."));
        player.Click("Alpha_MsgBox");
        player.Call(B, "OnClickBack", null);
        player.Call(M, "OnClickUpgradeBadge", null);
        // The line shows the price before upgrading; afterwards the emblem reads level 2 and the
        // page's frame is legion_frame02.
        Assert.Contains(U + "/m_objLine2  Costs 100 gems; needs 15 members, 5000 legion contribution and 1000 honor.", player.Show());
        player.Call(U, "OnClickUpgrade", null);
        Assert.True(player.Shows(Box + "The legion's emblem has been upgraded."));
        Assert.Contains(U + "/m_objLine1  Emblem level 2 to the next level", player.Show());
        player.Click("Alpha_MsgBox");
        player.Call(U, "OnClickBack", null);

        // My legion as the server now has it.
        Assert.Contains(M + "/m_objSlogan  Onward", player.Show());
        Assert.Equal("badge5.jpg", player.Find(M + "/m_objBadge").GetComponent<UISprite>().spriteName);
        Assert.Equal("legion_frame02", player.Find(M + "/m_objBadgeFrame").GetComponent<UISprite>().spriteName);
        // 500 less the upgrade's 100 is 400, so the slogan and emblem changes took no gems.
        Assert.Equal("400", me.User["Cash"].ToString());
    }

    [Fact]
    public void AWordNotAllowedKeepsTheSlogan()
    {
        using var player = AtLegion(out _, legion: "13", duty: 1);
        const string S = "LegionTab/ChangeSloganInterface(Clone)";

        player.Call(M, "OnClickChangeSlogan", null);
        player.Type(S + "/m_objSlogan", "shit happens");
        player.Call(S, "OnClickSure", null);

        // The client refuses the slogan's word, so no Slogan call reaches the server.
        Assert.Contains(Box + "The text contains words that are not allowed.", player.Show());
        Assert.Equal(0, Calls(player, "legion.php/Slogan"));
    }

    [Fact]
    public void TheLeaderAsksAMemberAsFriendPutsThemOutAndHandsTheLegionOver()
    {
        using var player = AtLegion(out Account me, legion: "13", duty: 1);
        Account eve = player.Server.NewAccount();
        eve.User["NickName"] = "Eve";
        // Eve is put into legion 13 on the server as duty 3 with 2000 contribution, and her
        // ChatClient receives the notice sent when she is put out.
        eve.State["legion"] = new JsonObject { ["LegionId"] = "13", ["Duty"] = 3, ["Contribute"] = 2000 };
        using var eveChat = new ChatClient(player, eve.Uid, "Eve");
        player.Call("LegionTab", "OnMember", null);
        Assert.True(player.Shows(Member + "2/m_objName  Eve"));

        player.Click(Member + "2");
        player.Call(Members, "OnClickAddFriend", null);
        Assert.True(player.Shows(Box + "Your friend request has been sent."));
        // The request lands in Eve's friendApplys as the player's uid.
        Assert.Contains(me.Uid, eve.State["friendApplys"].AsArray().Select(uid => (string)uid));
        player.Click("Alpha_MsgBox");
        player.Call(Members, "OnClickReject", null);
        Agree(player);
        Assert.True(player.Shows(Box + "The member has been put out of the legion."));
        Assert.Equal("0", Mine(eve, "LegionId"));
        // The outlegion notice must reach Eve's chat exactly once within 3 seconds.
        Assert.True(player.Until(() => eveChat.Got("outlegion").Count == 1, 3f));
        player.Click("Alpha_MsgBox");
        player.Click(Member + "1");
        // With row 1 picked, handing over makes Oto the leader, listed first, and sets the
        // player's Duty to 2.
        player.Call(Members, "OnClickChangeCapital", null);
        Agree(player);

        Assert.True(player.Shows(Box + "The legion has a new leader."));
        Assert.True(player.Shows(Member + "0/m_objName  Oto"));
        Assert.Equal("2", Mine(me, "Duty"));
    }

    [Fact]
    public void WithNoMemberPickedNoFriendRequestIsSent()
    {
        using var player = AtLegion(out _, legion: "13", duty: 1);
        player.Call("LegionTab", "OnMember", null);
        player.Shows(Member + "0/m_objName");

        // No row was clicked, so the client refuses and friend.php/Apply is never counted.
        player.Call(Members, "OnClickAddFriend", null);

        Assert.Contains(Box + "Choose a player first.", player.Show());
        Assert.Equal(0, Calls(player, "friend.php/Apply"));
    }

    [Fact]
    public void TheLeaderTakesInOneApplicantAndRefusesTheOther()
    {
        using var player = AtLegion(out _, legion: "13", duty: 1);
        // A ChatClient under uid 2151 catches the joinlegion notice sent when the applicant Cal is
        // taken in.
        using var calChat = new ChatClient(player, "2151", "Cal");
        player.Call("LegionTab", "OnApply", null);
        Assert.True(player.Shows(Apply + "0/m_objName  Cal"));
        Assert.Contains(Apply + "1/m_objName  Dot", player.Show());

        player.Click(Apply + "0");
        player.Call(Applys, "OnClickAgree", null);
        // Rows keep their names as others leave: after Cal's row 0 goes, Dot is still row 1.
        Assert.True(player.Until(() => !player.Show().Contains(Apply + "0")));
        Assert.True(player.Until(() => calChat.Got("joinlegion").Count == 1, 3f));
        player.Click(Apply + "1");
        player.Call(Applys, "OnClickReject", null);

        Assert.True(player.Until(() => !player.Show().Contains(Apply + "1")));
        // One Handle call for the agree and one for the reject.
        Assert.Equal(2, Calls(player, "legion.php/Handle"));
    }

    [Fact]
    public void WithNoApplicationPickedNothingIsHandled()
    {
        using var player = AtLegion(out _, legion: "13", duty: 1);
        player.Call("LegionTab", "OnApply", null);
        player.Shows(Apply + "0/m_objName");

        // Row 0 exists but was not clicked, so nothing is handled and Cal stays listed.
        player.Call(Applys, "OnClickAgree", null);

        Assert.Equal(0, Calls(player, "legion.php/Handle"));
        Assert.Contains(Apply + "0/m_objName  Cal", player.Show());
    }

    [Fact]
    public void AMemberGivesCoinsToTheWarehouseAndGemsToATechnology()
    {
        using var player = AtLegion(out Account me, legion: "7", duty: 3);
        const string Coins = T + "/m_objDonateResourceWindowPrefab(Clone)";
        player.Call("LegionTab", "OnTech", null);
        Assert.True(player.Shows(T + "/m_objSelectTechHints  The legion's warehouse: coins given to the legion."));
        string show = player.Show();
        // The four templates the screen copies from must not be shown themselves.
        foreach (string template in new[] { "m_objTechIconPrefab", "m_objDonateResourceWindowPrefab", "m_objDateTypeWindowPrefabe", "m_objLegionShopPrefab" })
            Assert.DoesNotContain(T + "/" + template, show);

        player.Call(T, "OnClickDonate", null);
        player.Call(Coins, "OnClickAdd", null);
        player.Call(Coins, "OnClickAdd", null);
        // Two adds set the amount given; afterwards the warehouse reads 8000 and the player keeps
        // 3000 coins.
        player.Call(Coins, "OnSureButton", null);
        Assert.True(player.Shows(Box + "Your coins are in the legion's warehouse."));
        Assert.Contains(T + "/m_objLegionResource  8000", player.Show());
        Assert.Equal("3000", me.User["Coins"].ToString());
        player.Click("Alpha_MsgBox");
        player.Call(Coins, "OnCancelButton", null);
        // With technology row 000003 picked, the donate button opens a type choice instead; type 2
        // is picked and then confirmed.
        player.Click(T + "/m_objGrids/000003");
        player.Call(T, "OnClickDonate", null);
        player.Call(T + "/m_objDateTypeWindowPrefabe(Clone)", "OnClickType2", null);
        Agree(player);

        Assert.True(player.Shows(Box + "Thank you for your donation!"));
        Assert.True(player.Shows(T + "/m_objSelectTechPro  20/100"));
        // The gift shows as 20 of 100 on the technology and takes 20 gems, from 500 to 480, adding
        // 20 to both Honor and Contribute.
        Assert.Equal("480", me.User["Cash"].ToString());
        Assert.Equal("20", Mine(me, "Honor"));
        Assert.Equal("20", Mine(me, "Contribute"));
    }

    [Fact]
    public void MoreCoinsThanOwnAreNotGiven()
    {
        using var player = AtLegion(out _, legion: "7", duty: 3);
        const string Coins = T + "/m_objDonateResourceWindowPrefab(Clone)";
        player.Call("LegionTab", "OnTech", null);
        player.Shows(T + "/m_objSelectTechHints  ");
        player.Call(T, "OnClickDonate", null);
        // Six adds ask for more coins than the player has, so the client refuses and sends no
        // Resources call.
        for (int i = 0; i < 6; i++) player.Call(Coins, "OnClickAdd", null);

        player.Call(Coins, "OnSureButton", null);

        Assert.Contains(Box + "You do not have that many coins.", player.Show());
        Assert.Equal(0, Calls(player, "legion.php/Resources"));
    }

    [Fact]
    public void AMemberBuysACardWithHonorAndClearsTheCooldown()
    {
        // The first shop row, Militia Recruit, costs 10 of the seeded 100 honor, adds card id 1 to
        // the cards and starts a cooldown that no longer reads 00:00:00.
        using var player = AtLegion(out Account me, legion: "7", duty: 3, honor: 100);
        player.Call("LegionTab", "OnTech", null);
        player.Shows(T + "/m_objSelectTechHints  ");
        player.Call(T, "OnClickLegionShop", null);
        Assert.True(player.Shows(Shop + "/m_objGrids/000000/m_labName  Militia Recruit"));
        Assert.Contains(Shop + "/m_objHonour  100", player.Show());

        player.Call(Shop + "/m_objGrids/000000", "OnClickExChange", null);
        Agree(player, "Agree_Cancel_Buy_MsgBox");
        Assert.True(player.Shows(Shop + "/m_objHonour  90"));
        Assert.DoesNotContain(Shop + "/m_objCountDown  00:00:00", player.Show());
        Assert.Contains("1", me.State["cards"].AsArray().Select(card => (string)card["CardId"]));
        player.Call(Shop, "OnClickCountDown", null);
        // Clearing the cooldown asks 2 gems first; after agreeing the countdown reads 00:00:00 and
        // the gems fall from 500 to 498.
        Assert.Contains("Agree_Cancel_Buy_MsgBox/m_pobjLabel  Clear the cooldown for 2 gems?", player.Show());
        Agree(player, "Agree_Cancel_Buy_MsgBox");

        Assert.True(player.Shows(Shop + "/m_objCountDown  00:00:00"));
        Assert.Equal("498", me.User["Cash"].ToString());
    }

    [Fact]
    public void WithoutACooldownThereIsNothingToClear()
    {
        using var player = AtLegion(out _, legion: "7", duty: 3);
        player.Call("LegionTab", "OnTech", null);
        player.Shows(T + "/m_objSelectTechHints  ");
        player.Call(T, "OnClickLegionShop", null);
        player.Shows(Shop + "/m_objCountDown  00:00:00");

        // The countdown is already zero, so no confirm box opens and ClearBuyTime is never sent.
        player.Call(Shop, "OnClickCountDown", null);

        Assert.DoesNotContain("Agree_Cancel_Buy_MsgBox", player.Show());
        Assert.Equal(0, Calls(player, "legion.php/ClearBuyTime"));
    }

    [Fact]
    public void TheChatTellsThePlayerOfBeingTakenInAndPutOut()
    {
        using var player = AtLegion(out Account me);
        using Http leader = LogIn(player, "leader", out Account head);
        head.State["legion"] = new JsonObject { ["LegionId"] = "13", ["Duty"] = 1 };
        player.Call(L, "OnClickRight", null);
        // Open Hall, legion 13, is row 2 on page 2.
        player.Shows(Row + "2/m_objLegionName  Open Hall");
        player.Click(Row + "2");
        player.Call(L, "OnClickApply", null);
        player.Shows(Box + "Your application has been sent.");
        player.Click("Alpha_MsgBox");

        // The leader's Handle with Type 1 takes the player in; the player's client learns of it
        // without acting, then shows the joined message and its legion page.
        Post(leader, player, "legion.php?do=Handle", "ApplyUid", me.Uid, "Type", "1");
        Assert.True(player.Shows(Box + "You have joined the legion Open Hall."));
        Assert.True(player.Shows(M + "/m_objLegionName  Open Hall"));
        player.Click("Alpha_MsgBox");
        // Out with the player's uid puts the player out; the client shows the message and goes
        // back to the list, and the server holds LegionId 0.
        Post(leader, player, "legion.php?do=Out", "OutUid", me.Uid);

        Assert.True(player.Shows(Box + "You are no longer in a legion."));
        Assert.Contains(Row + "0/m_objLegionName", player.Show());
        Assert.DoesNotContain(M + "/m_objLegionName", player.Show());
        Assert.Equal("0", Mine(me, "LegionId"));
    }
}
