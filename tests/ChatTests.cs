using Xunit;

// Chat: the relay, channels and messages. Bob, the other player, is a plain TCP client of the relay.
public class ChatTests
{
    /// <summary>
    /// Every chat line in the dump starts with this path, followed by /Text for its body or /LinkN
    /// for its links.
    /// </summary>
    const string L = "ChatUI/m_pobjGrid/Message(Clone)";

    // The main scene with the chat open from its hints; legion: the player's legion (world.json's legions), where the
    // player is a chamberlain.
    static Host.Player AtChat(string level = "10", string legion = "0")
    {
        var player = NewGame.Start();
        // The handler is attached before ToMain so it can shape the account the log-in creates.
        player.Server.AccountCreated += account =>
        {
            account.User["NickName"] = "Alice";
            account.User["Level"] = level;
            if (legion != "0") account.State["legion"] = new System.Text.Json.Nodes.JsonObject { ["LegionId"] = legion, ["Duty"] = 3 };
        };
        player.ToMain();
        player.Click("MainInterface/m_pobjChatHints");
        // The result is not checked. The wait just gives the first message, the welcome, up to
        // five seconds to appear.
        player.Until(() => player.Show().Contains(L + "/Text"), 5f);
        return player;
    }

    /// <summary>
    /// Bob's default uid 2002 is what the whisper test later expects in the frame he receives.
    /// </summary>
    static ChatClient Bob(Host.Player player, params string[] channels) => Bob(player, "2002", channels);

    // Bob as the given player (a game server account where the test needs the server to know him).
    static ChatClient Bob(Host.Player player, string uid, string[] channels)
    {
        var bob = new ChatClient(player, uid, "Bob");
        foreach (string channel in channels) bob.Send(107, channel);
        // Waits for one 108 frame per joined channel, plus a frame containing "101 1". The result
        // is not checked, and a failed wait only shows up in the test's own asserts.
        player.Until(() => bob.Got("108 ").Count == channels.Length && bob.Got("").Contains("101 1"), 3f);
        return bob;
    }

    static void Say(Host.Player player, string text)
    {
        player.Type("ChatUI/m_pobjInput", text);
        // Text is typed into the input first, then sent by the submit handler, the way a player
        // would send it.
        player.Call("ChatUI", "OnSubmit", null);
    }

    [Fact]
    public void TheChatWelcomesThePlayer()
    {
        using var player = AtChat();

        Assert.Contains(L + "/Text  [System]Welcome to the chat! Be kind to other players.", player.Show());
    }

    [Fact]
    public void WorldTalkReachesEveryoneOnline()
    {
        using var player = AtChat();
        using var bob = Bob(player);

        Say(player, "hello all");
        // A channel message: type 110, the int 101, then the channel name and the text.
        bob.Send(110, 101, "chat_world", "hi Alice");

        string uid = UserData.Instance.Info.UID;
        // Bob's copy carries the sender's uid and nickname before the channel and text. Count == 1
        // means it arrived exactly once.
        Assert.True(player.Until(() => bob.Got("112 101 " + uid + " Alice chat_world hello all").Count == 1, 3f));
        Assert.True(player.Until(() => player.Show().Contains(L + "/Text  [World]Bob:hi Alice"), 3f));
        Assert.Contains(L + "/Text  [World]Alice:hello all", player.Show());
    }

    [Fact]
    public void EmptyTextSendsNothing()
    {
        using var player = AtChat();
        using var bob = Bob(player);

        Say(player, "");
        // Half a second gives a wrongly sent message time to reach Bob before the check that none
        // did.
        player.Wait(0.5f);

        Assert.Empty(bob.Got("112"));
    }

    [Fact]
    public void BelowLevel6ThePlayerCannotTalk()
    {
        // Level 5 is one below the level-6 limit the notice names.
        using var player = AtChat(level: "5");
        using var bob = Bob(player);

        Say(player, "hello");
        player.Wait(0.5f);

        Assert.Contains("Alpha_MsgBox/m_pobjInfo  You can chat from level 6.", player.Show());
        Assert.Empty(bob.Got("112"));
    }

    [Fact]
    public void TheLegionChannelShowsAndReachesOnlyTheLegion()
    {
        using var player = AtChat(legion: "7");
        using var bob = Bob(player, "Legion_7");
        bob.Send(110, 101, "chat_world", "to the world");
        bob.Send(110, 101, "Legion_7", "to the legion");
        // Both messages have half a second to arrive. Only the legion one may show once the legion
        // channel is chosen.
        player.Wait(0.5f);

        player.Call("ChatUI", "OnChannelLegion", null);
        Say(player, "for the legion");

        string uid = UserData.Instance.Info.UID;
        Assert.True(player.Until(() => bob.Got("112 101 " + uid + " Alice Legion_7 for the legion").Count == 1, 3f));
        string show = player.Show();
        Assert.Contains(L + "/Text  [Legion]Bob:to the legion", show);
        Assert.DoesNotContain("to the world", show);
    }

    // An application agreed during the session: the server's "joinlegion" notice opens the legion's channel.
    [Fact]
    public void JoiningALegionDuringTheSessionOpensItsChannel()
    {
        using var player = AtChat();
        using var bob = Bob(player, "Legion_7");
        string uid = UserData.Instance.Info.UID;
        // The legion is written into the server's account before the notice, so that it is in
        // place when the client reacts to the notice.
        player.Server.Accounts[uid].State["legion"] = new System.Text.Json.Nodes.JsonObject { ["LegionId"] = "7", ["Duty"] = 5 };
        player.Server.Chat.Push(113, uid, 100, "joinlegion");
        Assert.True(player.Until(() => player.Show().Contains("You have joined the legion"), 3f));
        // Half a second lets the client open the legion channel before Bob writes to it.
        player.Wait(0.5f);

        bob.Send(110, 101, "Legion_7", "welcome");
        player.Call("ChatUI", "OnChannelLegion", null);
        Assert.True(player.Until(() => player.Show().Contains(L + "/Text  [Legion]Bob:welcome"), 3f));
    }

    [Fact]
    public void OutOfALegionTheLegionChannelSendsNothing()
    {
        using var player = AtChat();
        // Bob listens on Legion_0, which matches the player's legion "0", so any message leaking
        // out would reach him.
        using var bob = Bob(player, "Legion_0");

        player.Call("ChatUI", "OnChannelLegion", null);
        Say(player, "anyone?");
        player.Wait(0.5f);

        Assert.Empty(bob.Got("112"));
    }

    [Fact]
    public void AWhisperFromAPlayersNameReachesOnlyThem()
    {
        using var player = AtChat();
        using var bob = Bob(player);
        bob.Send(110, 101, "chat_world", "hi");
        player.Until(() => player.Show().Contains(L + "/Link0  Bob"), 3f);

        player.Click(L + "/Link0");
        // The whisper button sets the input prefix to "To Bob:", so the next submit is a whisper.
        player.Call("UserOperationMsgBox", "OnWisperButton", null);
        Assert.Contains("ChatUI/m_pobjPrefix  To Bob:", player.Show());
        Say(player, "psst");
        // Type 111 is a whisper: the int 101, the target's uid, then the text.
        bob.Send(111, 101, UserData.Instance.Info.UID, "what?");

        Assert.True(player.Until(() => bob.Got(" 2002 psst").Count == 1, 3f));
        Assert.True(player.Until(() => player.Show().Contains(L + "/Text  [Whisper]Bob whispers to you: what?"), 3f));
        Assert.Contains(L + "/Text  [Whisper]You whisper to Bob: psst", player.Show());
    }

    [Fact]
    public void AWhisperToAPlayerWhoLeftFails()
    {
        using var player = AtChat();
        // Not a using declaration, because the test disposes of Bob itself to drop his connection
        // before the whisper.
        var bob = Bob(player);
        bob.Send(110, 101, "chat_world", "bye");
        player.Until(() => player.Show().Contains(L + "/Link0  Bob"), 3f);
        player.Click(L + "/Link0");
        player.Call("UserOperationMsgBox", "OnWisperButton", null);
        bob.Dispose();
        player.Wait(0.5f);

        Say(player, "wait");

        Assert.True(player.Until(() => player.Show().Contains(L + "/Text  The player is offline."), 3f));
    }

    [Fact]
    public void OnesOwnNameOpensNothing()
    {
        using var player = AtChat();
        // The award names Alice with her own uid, so Link0 becomes a link to the player herself.
        string award = "{\"RankAwards\":[{\"AwardType\":1,\"AwardValue\":500,\"NickName\":\"Alice\",\"Uid\":\"" +
            UserData.Instance.Info.UID + "\",\"Honor\":90}]}";
        player.Server.Chat.Push(112, "chat_world", 105, award);
        player.Until(() => player.Show().Contains(L + "/Link0  Alice"), 3f);

        player.Click(L + "/Link0");

        Assert.DoesNotContain("UserOperationMsgBox", player.Show());
    }

    [Fact]
    public void TheServersNoticesShowAndCount()
    {
        using var player = AtChat();
        string uid = UserData.Instance.Info.UID;

        // A personal notice to the player's uid, followed by world notices with subtypes 102, 103,
        // 100 and 105. The last one is awaited before the checks.
        player.Server.Chat.Push(113, uid, 100, "friend");
        player.Server.Chat.Push(112, "chat_world", 102, "");
        player.Server.Chat.Push(112, "chat_world", 103, "5_1");
        player.Server.Chat.Push(112, "chat_world", 100, "Maintenance at noon.");
        player.Server.Chat.Push(112, "chat_world", 105, "{\"RankAwards\":[{\"AwardType\":2,\"AwardValue\":50," +
            "\"NickName\":\"Bob\",\"Uid\":\"2002\",\"Honor\":90}]}");

        Assert.True(player.Until(() => player.Show().Contains("Bob (honor 90) gets 50 gems"), 3f));
        string show = player.Show();
        Assert.Contains(L + "/Text  [System]Maintenance at noon.", show);
        Assert.Contains(L + "/Text  The world boss", show);
        // world.json's application waiting from the log-in, and the pushed one.
        Assert.Equal(2, UserData.Instance.Info.FriendApplyNum);
        // The pushed notices also update the client's stored flags, not only the chat text.
        Assert.True(UserData.Instance.Info.Boss);
    }

    [Fact]
    public void LoggedInElsewhereThePlayerIsSentToTheLoginScreen()
    {
        using var player = AtChat();
        // A second connection with the player's uid and name is what triggers the logged-elsewhere
        // notice.
        using var elsewhere = new ChatClient(player, UserData.Instance.Info.UID, "Alice");

        Assert.True(player.Until(() => player.Show().Contains("Alpha_MsgBox/m_pobjInfo  Your account has logged in on another device."), 3f));
        player.Click("Alpha_MsgBox");

        Assert.True(player.Until(() => player.Show().StartsWith("LoginRegisterUI"), 3f));
    }

    [Fact]
    public void AMutedPlayerSendsNothing()
    {
        using var player = AtChat();
        using var bob = Bob(player);
        // After this push to the player's uid, half a second passes, and then anything she says
        // must not reach Bob.
        player.Server.Chat.Push(117, UserData.Instance.Info.UID, 0, "600");
        player.Wait(0.5f);

        Say(player, "let me talk");
        player.Wait(0.5f);

        Assert.Empty(bob.Got("112"));
    }

    [Fact]
    public void NamesOfCardsAndRunesBecomeLinksToThem()
    {
        using var player = AtChat();
        using var bob = Bob(player);

        // Bracketed names of a known card or rune become links, and unknown ones such as [nothing]
        // stay plain text.
        Say(player, "look at [Town Archer] and [Quake] or [nothing]");
        Assert.True(player.Until(() => player.Show().Contains(L + "/Link1  Quake"), 3f));
        player.Click(L + "/Link0");

        Assert.Contains("IxleniaCardDetails/m_TipCardMsg/m_labelName  Town Archer", player.Show());
        // Bob receives the links as event:card_2 for Town Archer and event:rune_3 for Quake, while
        // [nothing] is unchanged.
        Assert.Single(bob.Got("[<a href=\"event:card_2\"><u>Town Archer</u></a>] and [<a href=\"event:rune_3\"><u>Quake</u></a>] or [nothing]"));
    }

    [Fact]
    public void ARuneAwardLinksToTheRune()
    {
        using var player = AtChat();
        // Award type 5 with value 3 names rune 3, which shows as a [Quake] link.
        player.Server.Chat.Push(112, "chat_world", 105, "{\"RankAwards\":[{\"AwardType\":5,\"AwardValue\":3," +
            "\"NickName\":\"Bob\",\"Uid\":\"2002\",\"Honor\":90}]}");
        Assert.True(player.Until(() => player.Show().Contains(L + "/Link1  [Quake]"), 3f));

        player.Click(L + "/Link1");

        Assert.Contains("IxleniaCardDetails/m_TipRuneMsg/m_labeOutRuneName  Quake", player.Show());
    }

    [Fact]
    public void AFriendRequestAndAFightFromAPlayersName()
    {
        using var player = AtChat();
        // Bob uses the uid of a real server account, so the friend request and the fight name an
        // account the server knows.
        using var bob = Bob(player, player.Server.NewAccount().Uid, new string[0]);
        bob.Send(110, 101, "chat_world", "hi");
        player.Until(() => player.Show().Contains(L + "/Link0  Bob"), 3f);

        // The fight's answer is the arena's: here only its call is seen.
        player.Click(L + "/Link0");
        player.Call("UserOperationMsgBox", "OnInviteButton", null);
        // Shows waits up to three seconds for the confirmation. The message box is then clicked
        // away before the name is clicked again.
        Assert.True(player.Shows("Alpha_MsgBox/m_pobjInfo  Your friend request has been sent.", 3f));
        player.Click("Alpha_MsgBox");
        player.Click(L + "/Link0");
        player.Call("UserOperationMsgBox", "OnFightButton", null);
        // The fight is checked only by the arena call the server records.
        Assert.True(player.Until(() => player.Server.Calls.Contains("arena.php/FreeFight"), 3f));
    }
}
