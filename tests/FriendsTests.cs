using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

public class FriendsTests
{
    const string F = "FriendListInterface";
    /// <summary>
    /// The list's first row; later rows are named 00001, 00002 and so on.
    /// </summary>
    const string Row = F + "/Panel/Grid/00000";
    const string SF = "SearchFriendInterface";
    const string Apply = "FriendApplyInterface";

    // The player reaches main with no friends yet; the test makes the others and their ties, then opens the list.
    static Host.Player AtMain(out Account me, Action<Account> seed = null)
    {
        // The callback runs for each account the game makes, so first stays the player's own, the
        // first made.
        Account first = null;
        var player = NewGame.AtMain(account =>
        {
            if (first != null) return;
            first = account;
            // Emptied so the world's default friends don't appear in these tests.
            account.State["friends"] = new JsonArray();
            seed?.Invoke(account);
        });
        // An out parameter can't be assigned inside a lambda, so it is set from the captured local
        // after AtMain returns.
        me = first;
        return player;
    }

    static void OpenFriendList(Host.Player player)
    {
        player.Call("MainInterface", "OnClickSociety", null);
        player.Shows("SocietyMainInterface");
        player.Call("SocietyMainInterface", "OnClickFriendButton", null);
        // The count label having text marks the list as loaded.
        player.Shows(F + "/m_objLabelFriendCnt  ");
    }

    /// <summary>
    /// Win, lose and rank are stored as strings; the win rate shown is wins over all games, so 3
    /// wins and 1 loss show 75%.
    /// </summary>
    static Account Other(Host.Player player, string name, string level = "10", string win = "0", string lose = "0", string rank = "0")
    {
        Account other = player.Server.NewAccount();
        other.User["NickName"] = name;
        other.User["Level"] = level;
        other.User["Win"] = win;
        other.User["Lose"] = lose;
        other.User["Rank"] = rank;
        return other;
    }

    // a and b become friends, each able to send once; sent: b has sent a energy, aSent: a has sent b energy.
    static void Befriend(Account a, Account b, bool sent = false, bool aSent = false)
    {
        // Befriend(me, ann, sent: true) gives me's tie FEnergySurplus 1 (energy waiting to take)
        // and FEnergySend 1 (still able to send), and ann's tie 0 and 1.
        Ties(a).Add(new JsonObject { ["Uid"] = b.Uid, ["FEnergySurplus"] = sent ? 1 : 0, ["FEnergySend"] = aSent ? 0 : 1 });
        Ties(b).Add(new JsonObject { ["Uid"] = a.Uid, ["FEnergySurplus"] = aSent ? 1 : 0, ["FEnergySend"] = sent ? 0 : 1 });
    }

    static void Applies(Account from, Account to)
    {
        // The applications list is created on first use, and FriendApplyNum is kept equal to its
        // length.
        JsonArray applys = (to.State["friendApplys"] ??= new JsonArray()).AsArray();
        applys.Add(from.Uid);
        to.User["FriendApplyNum"] = applys.Count;
    }

    /// <summary>
    /// Missing energy reads as 0.
    /// </summary>
    static int Energy(Account a) => int.Parse(a.User["Energy"]?.ToString() ?? "0");

    static JsonArray Ties(Account a) => (a.State["friends"] ??= new JsonArray()).AsArray();

    static JsonNode Tie(Account a, Account b) => Ties(a).FirstOrDefault(t => (string)t["Uid"] == b.Uid);

    // A new player's first list: world.json's friend players Alice (level 20, 30 wins and 10 losses, rank 12) and Bob
    // (unranked), and Cindy's application waiting.
    [Fact]
    public void TheListShowsEachFriendTheCountAndABadgeWhileApplicationsWait()
    {
        // This test keeps the world's own friends: Alice's 30 wins and 10 losses show 75%, and an
        // unranked friend shows "-".
        using var player = NewGame.AtMain();
        OpenFriendList(player);
        string show = player.Show();
        Assert.Contains(Row + "/m_objName  Alice", show);
        Assert.Contains(Row + "/m_objLevel  Lv 20", show);
        Assert.Contains(Row + "/m_objWinRate  75%", show);
        Assert.Contains(Row + "/m_objRank  12", show);
        Assert.Contains(F + "/Panel/Grid/00001/m_objName  Bob", show);
        Assert.Contains(F + "/Panel/Grid/00001/m_objRank  -", show);
        // Two friends out of the list's maximum of 10.
        Assert.Contains(F + "/m_objLabelFriendCnt  2/10", show);
        // Cindy's waiting application shows the new badge on the notice button.
        Assert.Contains(F + "/m_objNoticeButton/m_objLabel_newPrefab(Clone)", show);
        Assert.DoesNotContain(F + "/m_objFriendPanel", show);
        Assert.DoesNotContain("m_scriptFriendRecord", show);
    }

    [Fact]
    public void TakingAFriendsEnergyAndSendingOneGreysBothButtons()
    {
        using var player = AtMain(out Account me);
        Account ann = Other(player, "Ann");
        Befriend(me, ann, sent: true);
        OpenFriendList(player);

        int energy = Energy(me);
        // Ann has sent energy, so her take button works once and adds 1.
        player.Click(Row + "/Surplus");
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  You took 1 energy from Ann. You can take energy 12 times a day."));
        Assert.Equal(energy + 1, Energy(me));
        player.Click("Alpha_MsgBox");
        player.Click(Row + "/Send");
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  You sent 1 energy to Ann. You can send energy 20 times a day."));
        // Sending sets Ann's tie to me as having energy waiting.
        Assert.Equal(1, (int)Tie(ann, me)["FEnergySurplus"]);
        player.Click("Alpha_MsgBox");

        // Both buttons are now grey: taps open no box, energy stays +1 and my send flag stays 0.
        player.Click(Row + "/Surplus");
        player.Click(Row + "/Send");
        Assert.DoesNotContain("Alpha_MsgBox", player.Show());
        Assert.Equal(energy + 1, Energy(me));
        Assert.Equal(0, (int)Tie(me, ann)["FEnergySend"]);
    }

    [Fact]
    public void AFriendWhoSentNoEnergyHasAGreyButtonThatTakesNothing()
    {
        using var player = AtMain(out Account me);
        Befriend(me, Other(player, "Ann"));
        OpenFriendList(player);
        int energy = Energy(me);

        // Ann sent nothing, so her grey button neither opens a box nor adds energy.
        player.Click(Row + "/Surplus");
        Assert.DoesNotContain("Alpha_MsgBox", player.Show());
        Assert.Equal(energy, Energy(me));
    }

    [Fact]
    public void OneTapTakesAndSendsEnergyForEveryFriendDue()
    {
        // OnCard set 20 days ahead gives the player a month card, needed for the one-tap buttons.
        using var player = AtMain(out Account me, a => a.User["OnCard"] = DateTime.Now.AddDays(20).ToString("yyyy-MM-dd HH:mm:ss"));
        Account ann = Other(player, "Ann"), bob = Other(player, "Bob"), cid = Other(player, "Cid");
        Befriend(me, ann, sent: true);
        Befriend(me, bob, sent: true, aSent: true);
        Befriend(me, cid);
        OpenFriendList(player);
        int energy = Energy(me);

        player.Call(F, "OnClickGetButton", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  You took the energy your friends sent you. You can take energy 12 times a day."));
        // Ann and Bob both sent energy, so taking all adds 2; Cid sent none.
        Assert.Equal(energy + 2, Energy(me));
        player.Click("Alpha_MsgBox");
        player.Call(F, "OnClickSendButton", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  You sent energy to your friends. You can send energy 20 times a day."));
        // Bob already had my energy, so sending all reaches Ann and Cid.
        Assert.Equal(1, (int)Tie(ann, me)["FEnergySurplus"]);
        Assert.Equal(1, (int)Tie(cid, me)["FEnergySurplus"]);
        Assert.True(Ties(me).All(t => (int)t["FEnergySurplus"] == 0 && (int)t["FEnergySend"] == 0));
    }

    [Fact]
    public void OneTapEnergyNeedsAMonthCard()
    {
        using var player = AtMain(out Account me);
        Befriend(me, Other(player, "Ann"), sent: true);
        OpenFriendList(player);

        player.Call(F, "OnClickGetButton", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  Only month card holders can do this."));
        // The wait gives any request time to reach the server before checking that the energy is
        // still waiting.
        player.Wait(0.5f);
        Assert.Equal(1, (int)Ties(me)[0]["FEnergySurplus"]);
    }

    [Fact]
    public void OneTapWithNothingDueSaysSo()
    {
        using var player = AtMain(out Account me, a => a.User["OnCard"] = DateTime.Now.AddDays(20).ToString("yyyy-MM-dd HH:mm:ss"));
        // Ann sent nothing and has had my energy already, so both one-tap buttons find nothing
        // due.
        Befriend(me, Other(player, "Ann"), aSent: true);
        OpenFriendList(player);

        player.Call(F, "OnClickGetButton", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  No friend has sent you energy to take."));
        player.Click("Alpha_MsgBox");
        player.Call(F, "OnClickSendButton", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  You have sent energy to all your friends today."));
    }

    [Fact]
    public void APlayerFoundByNameGetsTheApplication()
    {
        using var player = AtMain(out Account me);
        Other(player, "Ann", "12");
        Account zed = Other(player, "Zed", "30");
        OpenFriendList(player);

        player.Call(F, "OnClickSearchButton", null);
        // The search screen first lists other players; Ann heads it before any search.
        player.Shows(SF + "/Panel/Grid/friendPanel_black_1");
        Assert.Contains(SF + "/Panel/Grid/friendPanel_black_0/m_objName  Ann", player.Show());
        player.Type(SF + "/m_bojSearchLabel", "ze");
        player.Call(SF, "OnSearchButton", null);
        // Searching "ze" leaves Zed only, shown at level 30.
        Assert.True(player.Until(() => !player.Show().Contains("/m_objName  Ann")));
        Assert.Contains(SF + "/Panel/Grid/friendPanel_black_0/m_objLevel  Lv 30", player.Show());
        player.Call(SF + "/Panel/Grid/friendPanel_black_0", "OnClick", null);
        player.Call(SF, "OnClickApplyButton", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  Your friend request has been sent."));
        // The application is stored on Zed's account under the player's uid, and its count becomes
        // 1.
        Assert.Equal(me.Uid, (string)zed.State["friendApplys"][0]);
        Assert.Equal("1", zed.User["FriendApplyNum"].ToString());
    }

    [Fact]
    public void ApplyingToNobodyOrOneselfIsRefused()
    {
        using var player = AtMain(out Account me);
        OpenFriendList(player);
        player.Call(F, "OnClickSearchButton", null);
        // The count is 0/10 because AtMain emptied the list.
        player.Shows(SF + "/m_objLabelFriendCnt  0/10");

        player.Call(SF, "OnClickApplyButton", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  Choose a player first."));
        player.Click("Alpha_MsgBox");
        player.Type(SF + "/m_bojSearchLabel", (string)me.User["NickName"]);
        player.Call(SF, "OnSearchButton", null);
        player.Shows(SF + "/Panel/Grid/friendPanel_black_0");
        player.Call(SF + "/Panel/Grid/friendPanel_black_0", "OnClick", null);
        player.Call(SF, "OnClickApplyButton", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  You cannot add yourself as a friend."));
        // Neither refusal writes an application, so the player's list was never created.
        Assert.Null(me.State["friendApplys"]);
    }

    [Fact]
    public void AnAgreedApplicantBecomesAFriendAndARejectedOneGoes()
    {
        using var player = AtMain(out Account me);
        Befriend(me, Other(player, "Ann"));
        Befriend(me, Other(player, "Bob"));
        Account cid = Other(player, "Cid"), dan = Other(player, "Dan");
        Applies(cid, me);
        Applies(dan, me);
        OpenFriendList(player);

        player.Call(F, "OnClickNoticeButton", null);
        player.Shows(Apply + "/Panel/Grid/friendPanel_black_1/m_objName  Dan");
        // Rows follow application order: Cid first, Dan second.
        player.Call(Apply + "/Panel/Grid/friendPanel_black_0", "OnClick", null);
        player.Call(Apply, "OnAgree", null);
        Assert.True(player.Until(() => !player.Show().Contains("/m_objName  Cid")));
        // Agreeing adds Cid as the third friend and gives Cid a tie back to the player.
        Assert.Contains(Apply + "/m_objLabelFriendCnt  3/10", player.Show());
        Assert.NotNull(Tie(cid, me));
        player.Call(Apply + "/Panel/Grid/friendPanel_black_0", "OnClick", null);
        player.Call(Apply, "OnDelete", null);
        // Rejecting Dan empties the applications, and the screen says none are waiting.
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  No one has sent you a friend request."));
        Assert.Null(Tie(dan, me));
        Assert.Empty(me.State["friendApplys"].AsArray());

        player.Click("Alpha_MsgBox");
        // Closing the box returns to the list, where Cid now fills row 00002.
        Assert.True(player.Shows(F + "/Panel/Grid/00002/m_objName  Cid"));
        Assert.DoesNotContain(Apply, player.Show());
    }

    [Fact]
    public void AgreeingWithAFullListIsRefused()
    {
        // FriendNumMax "1" with Ann already a friend leaves no room.
        using var player = AtMain(out Account me, a => a.User["FriendNumMax"] = "1");
        Befriend(me, Other(player, "Ann"));
        Account cid = Other(player, "Cid");
        Applies(cid, me);
        OpenFriendList(player);

        player.Call(F, "OnClickNoticeButton", null);
        player.Shows(Apply + "/Panel/Grid/friendPanel_black_0");
        player.Call(Apply + "/Panel/Grid/friendPanel_black_0", "OnClick", null);
        player.Call(Apply, "OnAgree", null);
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  Your friends list is full."));
        Assert.Null(Tie(cid, me));
        // The refused application stays waiting.
        Assert.Single(me.State["friendApplys"].AsArray());
    }

    [Fact]
    public void AFriendsDetailsShowAndDeletingThemEndsTheFriendship()
    {
        using var player = AtMain(out Account me);
        Account ann = Other(player, "Ann", "20", "3", "1", "7");
        ann.User["Coins"] = "5000";
        Befriend(me, ann);
        Befriend(me, Other(player, "Bob"));
        OpenFriendList(player);

        player.Call(Row, "OnClickFriend", null);
        string show = player.Show();
        Assert.Contains("FriendDetailInterface/m_objNameLabel  Ann", show);
        Assert.Contains("FriendDetailInterface/m_objLevelLabel  Lv 20", show);
        Assert.Contains("FriendDetailInterface/m_objRankLabel  7", show);
        Assert.Contains("FriendDetailInterface/m_objWinRageLabel  75%", show);
        Assert.Contains("FriendDetailInterface/m_objLegionName  Legion: none", show);
        Assert.Contains("FriendDetailInterface/m_objCoins  Coins: 5000", show);
        Assert.Contains("FriendDetailInterface/m_objFriends  Friends: 1/10", show);
        // The last login shown is the one in Ann's State.
        Assert.Contains("FriendDetailInterface/m_objLastLoginLabel  Last login: " + ann.State["LastLogin"], show);

        player.Call("FriendDetailInterface", "OnDeleteFriend", null);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Remove this player from your friends?", player.Show());
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        // Removing Ann drops the count to 1, moves Bob to the first row and removes Ann's tie back
        // to the player.
        Assert.True(player.Shows(F + "/m_objLabelFriendCnt  1/10"));
        Assert.DoesNotContain("FriendDetailInterface", player.Show());
        Assert.Contains(Row + "/m_objName  Bob", player.Show());
        Assert.Null(Tie(ann, me));
    }

    // The battle's answer is the arena's: here the call is seen.
    [Fact]
    public void FightingAFriendStartsAFreeBattleAgainstThem()
    {
        using var player = AtMain(out Account me);
        Befriend(me, Other(player, "Ann"));
        OpenFriendList(player);

        player.Call(Row, "OnClickFriend", null);
        player.Call("FriendDetailInterface", "OnPVPButton", null);
        // Up to 3 seconds is allowed for the client's request to reach the server.
        Assert.True(player.Until(() => player.Server.Calls.Contains("arena.php/FreeFight"), 3f));
    }

    [Fact]
    public void TheInviteScreenShowsTheCodeTheInvitedAndTheRewardCard()
    {
        // InviteNum 3 is the count of players invited, shown on the invite screen.
        using var player = AtMain(out Account me, a => a.User["InviteNum"] = 3);
        OpenFriendList(player);

        player.Call(F, "OnClickInviteButton", null);
        player.Shows("InviteFriendInterface");
        string show = player.Show();
        Assert.Contains("InviteFriendInterface/m_objInviteCodeLabel  " + me.User["InviteCode"], show);
        Assert.Contains("InviteFriendInterface/m_objInviteNumLabel  3", show);
        Assert.Contains("InviteFriendInterface/m_objCard/m_labName  Merida", show);
        Assert.Contains("Invite friends to win Merida!", show);
        player.Call("InviteFriendInterface", "OnShare", null);
        Assert.DoesNotContain("SoftBlogMsgBox", player.Show());
    }
}
