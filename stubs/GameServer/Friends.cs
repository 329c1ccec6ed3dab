// Stand-in game server, friends: friend.php (list, players to add, search, applications, delete) and fenergy.php (energy
// between friends). Per account: State["friends"] = [{Uid, FEnergySurplus (1: that friend's energy waits),
// FEnergySend (1: one may still send)}], State["friendApplys"] = [Uid of each applicant]; User["FriendApplyNum"] counts
// them. world.json "friendPlayers": other players, made as accounts when first needed, each with its tie ("with") to a
// player whose friends are not set yet (in a test, the test sets them).
using System.Text.Json.Nodes;

namespace StandInServers;

static class Friends
{
    public static void Register(GameServer server)
    {
        server.AccountCreated += account =>
        {
            account.User["InviteCode"] = (int.Parse(account.Uid) * 7919).ToString("X");
            account.State["LastLogin"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The applications it meets at its first friend.php call wait from its first log-in.
            account.User["FriendApplyNum"] = (server.World["friendPlayers"]?.AsArray() ?? new JsonArray())
                .Count(p => ((string)p["with"]).Contains("application"));
        };

        // A player whose friends nobody has set yet meets world.json's friend players (made as accounts the first time).
        List<Account> players = null;
        void Meet(Account account)
        {
            if (account.State["friends"] != null) return;
            List(account, "friends");
            JsonArray seeds = server.World["friendPlayers"]?.AsArray() ?? new JsonArray();
            players ??= seeds.Select(seed =>
            {
                Account player = server.NewAccount();
                foreach (var field in seed["user"].AsObject()) player.User[field.Key] = field.Value.DeepClone();
                player.State["LastLogin"] = (string)seed["LastLogin"];
                return player;
            }).ToList();
            for (int i = 0; i < players.Count; i++)
            {
                string with = (string)seeds[i]["with"];
                if (with.Contains("friend")) Befriend(account, players[i], with.Contains("energy"));
                if (with.Contains("application")) Apply(players[i], account);
            }
        }
        void Handle(string key, Func<Request, JsonNode> handler) => server.Handle(key, req =>
        {
            Meet(req.Account);
            return handler(req);
        });

        Handle("friend.php/GetFriends", req =>
        {
            var list = new JsonArray();
            foreach (JsonNode link in List(req.Account, "friends"))
            {
                Account friend = server.Accounts[(string)link["Uid"]];
                JsonObject row = Row(friend);
                row["VipEffect"] = Field(friend, "VipEffect", "0");
                row["VipLevel"] = Field(friend, "VipLevel", "0");
                row["HideVip"] = Field(friend, "HideVip", "0");
                row["LastLogin"] = (string)friend.State["LastLogin"];
                row["LegionName"] = Field(friend, "LegionName", "");
                row["Coins"] = Field(friend, "Coins", "0");
                row["FriendNum"] = List(friend, "friends").Count;
                row["FriendNumMax"] = Field(friend, "FriendNumMax", "0");
                row["FEnergySurplus"] = link["FEnergySurplus"].DeepClone();
                row["FEnergySend"] = link["FEnergySend"].DeepClone();
                list.Add(row);
            }
            return GameServer.Ok(new JsonObject { ["Friends"] = list });
        });

        // Players one may ask: named, neither oneself nor a friend yet.
        Handle("friend.php/GetAddFriends", req => GameServer.Ok(new JsonObject
        {
            ["AddFriends"] = Rows(server.Accounts.Values.Where(a => a != req.Account && Link(req.Account, a.Uid) == null
                && !string.IsNullOrEmpty((string)a.User["NickName"]))),
        }));

        Handle("friend.php/Search", req =>
        {
            string name = req.Field("NickName") ?? "";
            return GameServer.Ok(new JsonObject
            {
                ["Friends"] = Rows(server.Accounts.Values.Where(a => name.Length > 0
                    && Field(a, "NickName", "").Contains(name, StringComparison.OrdinalIgnoreCase))),
            });
        });

        Handle("friend.php/GetFriendApplys", req => GameServer.Ok(new JsonObject
        {
            ["FriendApplys"] = Rows(List(req.Account, "friendApplys").Select(uid => server.Accounts[(string)uid])),
        }));

        Handle("friend.php/Apply", req =>
        {
            if (!server.Accounts.TryGetValue(req.Field("FUid") ?? "", out var other)) return GameServer.Error("No such player.");
            if (other == req.Account) return GameServer.Error("You cannot add yourself.");
            if (Link(req.Account, other.Uid) != null) return GameServer.Error("You are friends already.");
            Apply(req.Account, other);
            server.Chat.Push(113, other.Uid, 100, "friend");
            return GameServer.Ok(null);
        });

        Handle("friend.php/DisposeFriendApply", req =>
        {
            JsonArray applys = List(req.Account, "friendApplys");
            JsonNode apply = applys.FirstOrDefault(uid => (string)uid == req.Field("ApplyUid"));
            if (apply == null) return GameServer.Error("No such application.");
            Account other = server.Accounts[(string)apply];
            if (req.Field("type") == "agree")
            {
                if (List(req.Account, "friends").Count >= int.Parse(Field(req.Account, "FriendNumMax", "0")))
                    return GameServer.Error("Your friend list is full.");
                Befriend(req.Account, other, false);
            }
            applys.Remove(apply);
            req.Account.User["FriendApplyNum"] = applys.Count;
            return GameServer.Ok(null);
        });

        Handle("friend.php/DelFriend", req =>
        {
            JsonNode link = Link(req.Account, req.Field("FUid"));
            if (link == null) return GameServer.Error("This player is not your friend.");
            Account other = server.Accounts[(string)link["Uid"]];
            List(req.Account, "friends").Remove(link);
            List(other, "friends").Remove(Link(other, req.Account.Uid));
            return GameServer.Ok(null);
        });

        // Energy sent to a friend waits on the friend's side until taken; each tie sends once.
        Handle("fenergy.php/SendFEnergy", req =>
        {
            JsonNode link = Link(req.Account, req.Field("Fid"));
            if (link == null || (int)link["FEnergySend"] == 0) return GameServer.Error("No energy to send to this friend.");
            link["FEnergySend"] = 0;
            Link(server.Accounts[req.Field("Fid")], req.Account.Uid)["FEnergySurplus"] = 1;
            return GameServer.Ok(null);
        });

        Handle("fenergy.php/GetFEnergy", req =>
        {
            JsonNode link = Link(req.Account, req.Field("Fid"));
            if (link == null || (int)link["FEnergySurplus"] == 0) return GameServer.Error("No energy from this friend.");
            link["FEnergySurplus"] = 0;
            req.Account.User["Energy"] = int.Parse(Field(req.Account, "Energy", "0")) + 1;
            return GameServer.Ok(null);
        });
    }

    static JsonArray List(Account account, string key) => (account.State[key] ??= new JsonArray()).AsArray();

    static JsonNode Link(Account account, string uid) => List(account, "friends").FirstOrDefault(f => (string)f["Uid"] == uid);

    static string Field(Account account, string key, string none) => account.User[key]?.ToString() ?? none;

    // Both become friends, each able to send the other energy; sentToA: b has sent a energy already.
    static void Befriend(Account a, Account b, bool sentToA)
    {
        List(a, "friends").Add(new JsonObject { ["Uid"] = b.Uid, ["FEnergySurplus"] = sentToA ? 1 : 0, ["FEnergySend"] = 1 });
        List(b, "friends").Add(new JsonObject { ["Uid"] = a.Uid, ["FEnergySurplus"] = 0, ["FEnergySend"] = sentToA ? 0 : 1 });
    }

    static void Apply(Account from, Account to)
    {
        JsonArray applys = List(to, "friendApplys");
        if (!applys.Any(uid => (string)uid == from.Uid)) applys.Add(from.Uid);
        to.User["FriendApplyNum"] = applys.Count;
    }

    static JsonObject Row(Account a) => new JsonObject
    {
        ["Uid"] = a.Uid, ["NickName"] = Field(a, "NickName", ""), ["Level"] = Field(a, "Level", "1"),
        ["Rank"] = Field(a, "Rank", "0"), ["Win"] = Field(a, "Win", "0"), ["Lose"] = Field(a, "Lose", "0"),
        ["Avatar"] = Field(a, "Avatar", "0"), ["Sex"] = Field(a, "Sex", "0"),
    };

    static JsonArray Rows(IEnumerable<Account> accounts) => new JsonArray(accounts.Select(a => (JsonNode)Row(a)).ToArray());
}
