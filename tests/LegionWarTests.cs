using System.Net;
using Http = System.Net.Http.HttpClient;
using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// Legion war: the map from the arena's legion-war button, over world.json's "legionWar": territory 1 Green Vale held by
// Fourth Dawn takes sign-ups (Golden Mane 1500, Ember Circle 900), 2 has its battle set (Storm Crows on Iron Wolves),
// 3 has its room open (Open Hall, legion 13, on Fountain Guard, legion 2), 4 fights, 5-8 have no battle (7 takes
// sign-ups, unheld). The player is legion 13's leader, a member of it, or in no legion.
public class LegionWarTests
{
    /// <summary>
    /// Root of the map screen; every map path below starts with it.
    /// </summary>
    const string W = "LegionsBattle_en";
    /// <summary>
    /// Root of the battle room, which stays open over the map while the player is in a battle.
    /// </summary>
    const string R = "BattleRoomInterface";
    /// <summary>
    /// Show() prints each object's path, then two spaces and its text, so this prefix matches
    /// whatever the message box says.
    /// </summary>
    const string Box = "Alpha_MsgBox/m_pobjInfo  ";

    /// <summary>
    /// Map(3) gives "LegionsBattle_en/m_targetTran/Map3", territory 3's area on the map.
    /// </summary>
    static string Map(int n) => W + "/m_targetTran/Map" + n;

    /// <summary>
    /// Unix seconds, used to set a battle's "At" relative to the test's run.
    /// </summary>
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    // A level-12 player past the tutorial's guides at main, in legion 13 with that duty (or in none).
    static Host.Player AtMain(out Account me, int duty = 0, int hp = 1000)
    {
        // The setup callback can run more than once; only its first account is kept and set up,
        // and later runs return at the next line.
        Account first = null;
        var player = NewGame.AtMain(account =>
        {
            if (first != null) return;
            first = account;
            account.User["Level"] = "12";
            account.User["HP"] = hp.ToString();
            NewGame.PastTheGuides(account);
            // With duty 0 no "legion" state is written, so the player belongs to no legion.
            if (duty > 0) account.State["legion"] = new JsonObject { ["LegionId"] = "13", ["Duty"] = duty };
        });
        me = first;
        // If the activity panel appears within 5 seconds, Escape closes it so main is on top;
        // otherwise no key is pressed.
        if (player.Until(() => player.Show().Contains("ActivityInterface"), 5f))
            player.Key(UnityEngine.KeyCode.Escape);
        return player;
    }

    // From main through the arena to the map.
    static Host.Player OpenMap(Host.Player player)
    {
        player.Call("MainInterface", "OnClickAtheletics", null);
        // The newlines on both sides make this match the whole button line, not a longer path that
        // contains it.
        player.Until(() => player.Show().Contains("\nArena/m_btnLegionBattle\n"));
        player.Call("Arena", "OnClickLegionsBattle", null);
        // The map counts as loaded once its Next label shows text, since Show() prints two spaces
        // only before a text.
        player.Until(() => player.Show().Contains(W + "/Next  "));
        return player;
    }

    static Host.Player AtMap(out Account me, int duty = 0) => OpenMap(AtMain(out me, duty));

    /// <summary>
    /// Territories are numbered from 1 but world.json's array from 0: War(player, 3) reads index 2.
    /// </summary>
    static JsonNode War(Host.Player player, int id) => player.Server.World["legionWar"][id - 1];

    /// <summary>
    /// Polls Show() for up to that many seconds and returns whether the text appeared in that time.
    /// </summary>
    static bool Shows(Host.Player player, string text, float seconds = 3f) => player.Until(() => player.Show().Contains(text), seconds);

    // Another player of that legion, with that HP, fighting on territory 3's side.
    static Account Fighter(Host.Player player, string legion, int hp, string side)
    {
        // The new account and its entry in the side list are added together under the server's
        // lock.
        lock (player.Server)
        {
            Account account = player.Server.NewAccount();
            account.User["HP"] = hp.ToString();
            // Duty 5 makes the fighter a plain member of that legion.
            account.State["legion"] = new JsonObject { ["LegionId"] = legion, ["Duty"] = 5 };
            // side is "Atk" or "Def"; the uid goes into that list of territory 3.
            War(player, 3)[side].AsArray().Add(account.Uid);
            return account;
        }
    }

    // The player joins territory 3's battle from the map, due in that many seconds.
    static void Join(Host.Player player, long seconds)
    {
        // The start time is set before the click so that the room's countdown reflects it.
        lock (player.Server) War(player, 3)["At"] = Now + seconds;
        player.Call(Map(3), "OnClickArea", null);
        player.Call(W + "/JoinOrWatchInterface(Clone)", "OnClickJoin", null);
        // Join returns only once the room is up, so callers can read it at once.
        player.Until(() => player.Show().Contains(R + "/m_labelLeftLegionName  Open Hall"));
    }

    [Fact]
    public void TheMapShowsTheHoldersTheBattlesAndTheNextOnes()
    {
        using var player = AtMap(out _);
        string show = player.Show();
        // Territory 1 has a holder, so its flag frame shows, and it has no battle sprite.
        Assert.Contains(Map(1) + "/Flag/Frame\n", show);
        Assert.DoesNotContain(Map(1) + "/m_uiSpriteBattle", show);
        Assert.DoesNotContain(Map(6) + "/m_uiSpriteBattle", show);
        // Territory 7 takes sign-ups but has no holder, so it shows no flag at all.
        Assert.DoesNotContain(Map(7) + "/Flag", show);
        // Replay buttons appear only in the battle view (see the zoom test), never on the plain
        // map.
        Assert.DoesNotContain("/m_playButton", show);
        // Territories 3 and 4 are in battle: the sprite replaces the flag.
        foreach (int n in new[] { 3, 4 })
        {
            Assert.Contains(Map(n) + "/m_uiSpriteBattle\n", show);
            Assert.DoesNotContain(Map(n) + "/Flag", show);
        }
        // Turns a territory's Unix "At" into local HH:mm, the way the Next label shows times.
        string At(int id) => DateTimeOffset.FromUnixTimeSeconds(long.Parse(War(player, id)["At"].ToString())).ToLocalTime().ToString("HH:mm");
        // Only territories 2 and 3 are listed as next; the label's line breaks appear in the dump
        // as a backslash and n, while the real newline ends the dump line.
        Assert.Contains(W + "/Next  Territory 2 - Misty Woods  " + At(2) + "\\nTerritory 3 - Stone Hills  " + At(3) + "\\n\n", show);
    }

    [Fact]
    public void ATerritoryTellsItsBattleAndItsHolder()
    {
        using var player = AtMap(out _);
        player.Call(Map(2), "OnClickArea", null);
        // The countdown before " seconds" changes as time passes, so only the tail with both
        // legions and their bids is matched.
        Assert.Contains(" seconds. Attacker: Storm Crows (1200 coins). Defender: Iron Wolves (500 coins).", player.Show());
        // Clicking the box closes it before the next territory is tried.
        player.Click("Alpha_MsgBox");
        player.Call(Map(4), "OnClickArea", null);
        Assert.Contains(Box + "The battle for this territory is on.", player.Show());
        player.Click("Alpha_MsgBox");
        player.Call(Map(6), "OnClickArea", null);
        Assert.Contains(Box + "No battle is planned for this territory now.", player.Show());
        player.Click("Alpha_MsgBox");
        // The legion icon, not the area, is what tells territory 1's holder.
        player.Call(Map(1), "OnClickLegionIcon", null);
        Assert.Contains(Box + "Held by: Fourth Dawn\n", player.Show());
    }

    [Fact]
    public void ATerritoryNotOpenedSaysSo()
    {
        // AtMain rather than AtMap, so the world can be changed before the map loads it.
        using var player = AtMain(out _);
        // A server with seven territories: the map's eighth is not opened.
        lock (player.Server) player.Server.World["legionWar"].AsArray().RemoveAt(7);
        OpenMap(player);
        player.Call(Map(8), "OnClickArea", null);
        Assert.Contains(Box + "This territory is not open yet.", player.Show());
    }

    [Fact]
    public void ALeaderSignsTheLegionUpWithABid()
    {
        // Duty 1 is the legion leader, who may sign up.
        using var player = AtMap(out _, duty: 1);
        const string S = W + "/SignUpBattleInterface(Clone)";
        player.Call(Map(1), "OnClickArea", null);
        Assert.True(Shows(player, S + "/m_pobjMapName  Green Vale"));
        string show = player.Show();
        // Only the hours and minutes of the sign-up countdown are fixed; the seconds run on.
        Assert.Contains(S + "/m_pobjTime  01:59:", show);
        Assert.Contains(S + "/m_pobjOccupant  Fourth Dawn", show);
        Assert.Contains(S + "/m_pobjSignUpList  Golden Mane  1500\\nEmber Circle  900\\n", show);

        // Types an 800-coin bid into the coins field before signing up.
        player.Type(S + "/m_pobjCoins", "800");
        player.Call(S, "OnClickSignUp", null);
        // The sign-up panel closes on success.
        Assert.True(player.Until(() => !player.Show().Contains(S)));
        // Legion 13 sits at index 12 of "legions"; its resources read 7200 after the 800-coin bid.
        Assert.Equal("7200", (string)player.Server.World["legions"][12]["Resources"]);
        Assert.Contains(War(player, 1)["Bids"].AsArray(), b => (string)b["LegionId"] == "13" && (int)b["Coins"] == 800);
        // The map's info has been requested twice by this point.
        Assert.Equal(2, player.Server.Calls.Count(c => c == "legionattack.php/info"));

        // One territory a legion: the map knows the sign-up.
        player.Call(Map(7), "OnClickArea", null);
        // Territory 7 takes sign-ups, yet the map turns the player away because the legion already
        // bid on territory 1.
        Assert.Contains(Box + "Your legion has signed up for Territory 1 (Green Vale) already.", player.Show());
    }

    [Fact]
    public void AMemberCannotSignTheLegionUp()
    {
        // Duty 5 is a plain member.
        using var player = AtMap(out _, duty: 5);
        player.Call(Map(1), "OnClickArea", null);
        Assert.Contains(Box + "Only your legion's leader or deputy can sign it up.", player.Show());
        // The refusal happens in the client: no request for the bid list ever reaches the server.
        Assert.DoesNotContain("legionattack.php/bmlist", player.Server.Calls);
    }

    [Fact]
    public void AMemberJoinsItsLegionsSideInTheRoom()
    {
        using var player = AtMap(out Account me, duty: 5);
        // A member of legion 2 on territory 3's defending side, so the room has one player on each
        // side.
        Account foe = Fighter(player, "2", 1000, "Def");
        // 600 seconds ahead, so the room is open but the fight has not begun.
        lock (player.Server) War(player, 3)["At"] = Now + 600;
        player.Call(Map(3), "OnClickArea", null);
        const string J = W + "/JoinOrWatchInterface(Clone)";
        string show = player.Show();
        Assert.Contains(J + "/m_labelLeftLegionName  Open Hall", show);
        Assert.Contains(J + "/m_labelRightLegionName  Fountain Guard", show);
        // A member of one of the two legions is offered only Join, with no Watch button.
        Assert.Contains(J + "/m_ButtonJoin\n", show);
        Assert.DoesNotContain(J + "/m_ButtonWatch0", show);

        player.Call(J, "OnClickJoin", null);
        // "09:5" matches 600 seconds less the few that pass before the label is read.
        Assert.True(Shows(player, R + "/m_strStartTime  The battle begins in 09:5"));
        show = player.Show();
        Assert.Contains(R + "/m_labelLeftLegionName  Open Hall", show);
        Assert.Contains(R + "/Left/P0/m_labelPlayerName  " + me.User["NickName"], show);
        Assert.Contains(R + "/Right/P0/m_labelPlayerName  " + foe.User["NickName"], show);
        // One attacker only: the left side has no second slot.
        Assert.DoesNotContain(R + "/Left/P1", show);
        Assert.DoesNotContain(R + "/m_strLabelResult", show);
        Assert.Contains(R + "/m_strPersonCountLeft  1", show);
        Assert.Contains(R + "/m_strPersonCountRight  1", show);
        // Joining writes the player's uid into the server's attackers of territory 3.
        Assert.Contains(me.Uid, War(player, 3)["Atk"].AsArray().Select(u => (string)u));
    }

    [Fact]
    public void TheFightPlaysInTheLanesAndNamesTheWinner()
    {
        using var player = AtMap(out _, duty: 5);
        // Lane 0: a weak attacker falls to a strong defender; lane 1: the player fells a weak one, then, alone on its
        // side, enters the strong one's lane and fells it.
        Account weak = Fighter(player, "13", 100, "Atk");
        Account strong = Fighter(player, "2", 5000, "Def");
        Fighter(player, "2", 100, "Def");
        // The first account is taken to be the player's; at 8000 HP it outlasts the 5000-HP
        // defender.
        lock (player.Server) player.Server.Accounts.Values.First().User["HP"] = "8000";
        // The battle is due in 2 seconds, so the lanes start soon after joining.
        Join(player, 2);
        // 10 seconds allow for the countdown and the first pairing in lane 0.
        Assert.True(Shows(player, R + "/Lane0/m_labelNameLeft  " + weak.User["NickName"], 10f));
        Assert.True(Shows(player, "AttackResultPrefab(Clone)/m_pobjLabel  " + strong.User["NickName"] + " defeated " + weak.User["NickName"]));
        // The result names Open Hall inside color tags; 15 seconds cover the whole fight.
        Assert.True(Shows(player, R + "/m_strLabelResult  [00ff00]Open Hall[-]   Legion", 15f));
        // Every defender has fallen.
        Assert.Contains(R + "/m_strPersonCountRight  0", player.Show());
        // After the win, territory 3 is held by legion 13 on the server.
        Assert.Equal("13", War(player, 3)["LegionId"].ToString());

        player.Call(R, "OnClickResult", null);
        Assert.DoesNotContain(R + "/m_strLabelResult", player.Show());
    }

    [Fact]
    public void PlayersComingAndGoingAreShownInTheRoom()
    {
        using var player = AtMap(out _, duty: 5);
        // Joined well ahead of the start, so players can still come and go in the room.
        Join(player, 600);
        // A second player logs in over HTTP, outside the client.
        var http = LogIn(player, out Account other);
        // Placed in legion 2 so that it lands on the right, defending side.
        lock (player.Server) other.State["legion"] = new JsonObject { ["LegionId"] = "2", ["Duty"] = 5 };
        // Type 1 is sent with the join call.
        Post(http, player, "legionattack.php?do=join", "Id", "3", "Type", "1");
        // The room shows the newcomer with no action from the client.
        Assert.True(Shows(player, R + "/Right/P0/m_labelPlayerName  " + other.User["NickName"]));
        Assert.Contains(R + "/m_strPersonCountRight  1", player.Show());

        // Type 2 is sent with the exit call; the room then drops that slot.
        Post(http, player, "legionattack.php?do=exit", "Id", "3", "Type", "2");
        Assert.True(Shows(player, R + "/m_strPersonCountRight  0"));
        Assert.DoesNotContain(R + "/Right/P0", player.Show());
    }

    [Fact]
    public void LeavingTheRoomGoesBackToTheMap()
    {
        using var player = AtMap(out Account me, duty: 5);
        Join(player, 600);
        // OnClickOut only leaves the room: the uid goes from "Room" but stays among the attackers.
        player.Call(R, "OnClickOut", null);
        Assert.True(player.Until(() => !player.Show().Contains(R)));
        Assert.DoesNotContain(me.Uid, War(player, 3)["Room"].AsArray().Select(u => (string)u));
        Assert.Contains(me.Uid, War(player, 3)["Atk"].AsArray().Select(u => (string)u));

        Join(player, 600);
        // OnClickLeave also withdraws from the battle: the uid leaves "Atk".
        player.Call(R, "OnClickLeave", null);
        Assert.True(player.Until(() => !player.Show().Contains(R)));
        Assert.DoesNotContain(me.Uid, War(player, 3)["Atk"].AsArray().Select(u => (string)u));

        // A watcher only goes back.
        player.Call(Map(3), "OnClickArea", null);
        player.Call(W + "/JoinOrWatchInterface(Clone)", "OnClickWatch", null);
        Assert.True(Shows(player, R + "/m_strStartTime  "));
        player.Call(R, "OnClickLeave", null);
        Assert.True(player.Until(() => !player.Show().Contains(R)));
        // Three departures happen above, but the server sees the exit call only twice.
        Assert.Equal(2, player.Server.Calls.Count(c => c == "legionattack.php/exit"));
    }

    [Fact]
    public void TheMapZoomsShowsItsReplaysAndHelp()
    {
        using var player = AtMain(out Account me, duty: 5);
        // Territory 3's battle was due a moment ago: the player against one of Fountain Guard.
        Fighter(player, "2", 1000, "Def");
        lock (player.Server)
        {
            // The player is put on the attacking side directly, with no join through the room.
            War(player, 3)["Atk"].AsArray().Add(me.Uid);
            // One second ago, so the battle counts as due and has a replay.
            War(player, 3)["At"] = Now - 1;
        }
        OpenMap(player);
        // The magnify button toggles the map's scale: 1 to 2, then back to 1.
        player.Call(W, "OnMagnifyButton", null);
        Assert.Equal(2f, player.Find(W + "/m_targetTran").transform.localScale.x);
        player.Call(W, "OnMagnifyButton", null);
        Assert.Equal(1f, player.Find(W + "/m_targetTran").transform.localScale.x);

        // In the battle view a play button shows only on a territory with a replay: 3 has one, 4
        // does not.
        player.Call(W, "OnClickBattle", null);
        string show = player.Show();
        Assert.Contains(Map(3) + "/m_playButton\n", show);
        Assert.DoesNotContain(Map(4) + "/m_playButton", show);
        Assert.DoesNotContain(W + "/m_buttonPlayback", show);
        player.Call(Map(3), "OnClickBattlePlay", null);
        // The list's first row names both legions and today's date in local time.
        Assert.True(Shows(player, "VideoListInterface/m_pobjGrid/000  Open Hall VS Fountain Guard  " + DateTime.Now.ToString("yyyy-MM-dd")));
        player.Click("VideoListInterface/m_pobjGrid/000");
        // The replay shows the player as the attacker; 5 seconds allow it to load.
        Assert.True(Shows(player, "BattleGround/m_pobjAttacker/m_pobjLabelNickName  " + me.User["NickName"], 5f));

        // Back out of the replay and the list before opening the help.
        player.Call("BattleGround", "OnBackButton", null);
        player.Call("VideoListInterface", "OnReturn", null);
        player.Call(W, "OnClickHelp", null);
        Assert.Contains("Legions fight over the territories of the map.", player.Show());
    }

    // Another player on the game server: it logs in as a passport user of its own (its account is made then).
    static Http LogIn(Host.Player player, out Account account)
    {
        // The cookie container keeps cookies the server sets at login and sends them with this
        // client's later posts.
        var http = new Http(new HttpClientHandler { CookieContainer = new CookieContainer() });
        // Signs PUID "war" with PTime "0" through Passport.Sign so that the server accepts the
        // log-in.
        JsonNode login = Post(http, player, "login.php?do=SppLogin", "PUID", "war", "PTime", "0", "PSign", Passport.Sign(player.Server, "war", "0"));
        // The answer's data.Uid picks the account the server made for this log-in.
        account = player.Server.Accounts[(string)login["data"]["Uid"]];
        return http;
    }

    static JsonNode Post(Http http, Host.Player player, string call, params string[] form)
    {
        // form holds name, value pairs; an odd count throws at form[i + 1], and a repeated name
        // keeps its last value.
        var fields = new Dictionary<string, string>();
        for (int i = 0; i < form.Length; i += 2) fields[form[i]] = form[i + 1];
        // Blocks on .Result, so the post finishes before the test goes on.
        HttpResponseMessage answer = http.PostAsync(player.Server.Url + call, new FormUrlEncodedContent(fields)).Result;
        // The body is parsed as JSON; a non-JSON answer throws here.
        return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result);
    }
}
