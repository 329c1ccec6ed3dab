// Stand-in game server, legion: legion.php's calls (GetSetting is in GameData.cs). The legions are world.json's
// "legions", kept in this server's world, and those players make. Each holds its players from world.json ("Members": rows of
// GetMember), its applications ("Applys": world.json's rows, or {Uid} of an account) and its techs ("Techs", made at
// the first need). Per account: State["legion"] {LegionId ("0" none), Duty (1 leader … 5), Honor, Contribute, JoinTime,
// BuyUntil (the shop's cooldown, unix seconds)}; a test seeds it. Legion 13 of world.json has no leader: a test's
// player may lead it. A legion has 10 + 5 × LegionLevel places. Tech 1 is the legion's level; techs 2-9 rise up to it,
// by 100 × (level + 1) points a level, a donation giving its contribution in points; StrengExpAdd is tech 4's level.
// Out and an agreed application tell that player through the chat relay (system messages "outlegion", "joinlegion").
using System.Text.Json.Nodes;

namespace StandInServers;

static class Legion
{
    public static void Register(GameServer server)
    {
        JsonArray legions = server.World["legions"].AsArray();
        JsonObject setting = server.World["legionSetting"].AsObject();
        int Setting(string key) => N(setting[key]);

        JsonObject Find(string id) => legions.FirstOrDefault(l => (string)l["LegionId"] == id)?.AsObject();
        // The account's legion, or null.
        JsonObject Of(Account account) => Find((string)Mine(account)["LegionId"]);
        IEnumerable<Account> Players(JsonObject legion) =>
            server.Accounts.Values.Where(a => a.State["legion"] != null && Of(a) == legion);
        // Where a member's Duty, Contribute and Honor are kept: the account's State["legion"] or world.json's row.
        JsonObject Place(JsonObject legion, string uid) =>
            server.Accounts.TryGetValue(uid ?? "", out var a) && Of(a) == legion ? Mine(a)
            : legion["Members"].AsArray().FirstOrDefault(m => (string)m["Uid"] == uid)?.AsObject();
        List<JsonObject> Members(JsonObject legion) =>
            legion["Members"].AsArray().Select(m => Row(server, m.AsObject()))
                .Concat(Players(legion).Select(a => Row(server, new JsonObject { ["Uid"] = a.Uid })))
                .OrderBy(m => N(m["Duty"])).ThenByDescending(m => N(m["Contribute"])).ToList();
        int Places(JsonObject legion) => 10 + 5 * N(legion["LegionLevel"]);

        JsonObject Info(JsonObject legion)
        {
            List<JsonObject> members = Members(legion);
            JsonObject head = members.FirstOrDefault(m => N(m["Duty"]) == 1);
            return new JsonObject
            {
                ["LegionId"] = (string)legion["LegionId"], ["Name"] = (string)legion["Name"], ["Emblem"] = (string)legion["Emblem"],
                ["EmblemLevel"] = (string)legion["EmblemLevel"], ["LegionLevel"] = (string)legion["LegionLevel"],
                ["MemberCount"] = members.Count + "/" + Places(legion), ["HeadName"] = (string)head?["NickName"] ?? "",
                ["HeadLevel"] = (string)head?["Level"] ?? "", ["Slogan"] = (string)legion["Slogan"],
            };
        }
        JsonArray Infos(IEnumerable<JsonNode> list) => new JsonArray(list.Select(l => (JsonNode)Info(l.AsObject())).ToArray());

        // Techs "1".."9": Level and Points (tech 1's level is the legion's).
        JsonObject Tech(JsonObject legion, int id)
        {
            JsonObject techs = (legion["Techs"] ??= new JsonObject()).AsObject();
            JsonObject tech = (techs[id.ToString()] ??= new JsonObject { ["Level"] = 0, ["Points"] = 0 }).AsObject();
            if (id == 1) tech["Level"] = N(legion["LegionLevel"]);
            return tech;
        }
        int Need(JsonObject tech) => 100 * (N(tech["Level"]) + 1);
        bool Top(JsonObject legion, int id) => id != 1 && N(Tech(legion, id)["Level"]) >= N(legion["LegionLevel"])
            && N(Tech(legion, id)["Points"]) >= Need(Tech(legion, id));

        // Leaving keeps the honor.
        void Leave(Account account) => account.State["legion"] = new JsonObject
        {
            ["LegionId"] = "0", ["Duty"] = 0, ["Honor"] = N(Mine(account)["Honor"]), ["Contribute"] = 0,
        };
        void Join(Account account, JsonObject legion, int duty)
        {
            Leave(account);
            Mine(account)["LegionId"] = (string)legion["LegionId"];
            Mine(account)["Duty"] = duty;
            Mine(account)["JoinTime"] = DateTime.Now.ToString("yyyy-MM-dd");
        }

        // A handler for a member of a legion (with at most the given duty number); others are refused.
        void Member(string action, int duty, Func<Request, JsonObject, JsonObject, JsonNode> handler) =>
            server.Handle("legion.php/" + action, req =>
            {
                JsonObject legion = Of(req.Account), mine = Mine(req.Account);
                if (legion == null) return GameServer.Error("You are not in a legion.");
                if (N(mine["Duty"]) > duty) return GameServer.Error("Your duty does not allow this.");
                return handler(req, legion, mine);
            });

        server.Handle("legion.php/GetUserLegion", req =>
        {
            JsonObject legion = Of(req.Account);
            return GameServer.Ok(new JsonObject
            {
                ["LegionId"] = legion == null ? "0" : (string)legion["LegionId"], ["LegionName"] = (string)legion?["Name"] ?? "",
                ["StrengExpAdd"] = legion == null ? 0 : N(Tech(legion, 4)["Level"]), ["Duty"] = legion == null ? 0 : N(Mine(req.Account)["Duty"]),
            });
        });

        server.Handle("legion.php/GetLegions", req =>
        {
            JsonObject legion = Of(req.Account), mine = Mine(req.Account);
            JsonObject my = legion == null ? new JsonObject() : Info(legion);
            if (legion != null)
            {
                my["Contribute1"] = N(legion["Contribute1"]);
                my["Resources"] = N(legion["Resources"]);
            }
            return GameServer.Ok(new JsonObject
            {
                ["Count"] = legions.Count,
                ["LegionInfos"] = Infos(legions.Skip(N(req.Field("Start"))).Take(N(req.Field("Amount")))),
                ["MyLegion"] = my,
                ["MyInfo"] = legion == null ? new JsonObject()
                    : new JsonObject { ["Duty"] = N(mine["Duty"]), ["Honor"] = N(mine["Honor"]), ["Contribute"] = N(mine["Contribute"]) },
            });
        });

        server.Handle("legion.php/Search", req =>
        {
            string word = req.Field("KeyWord") ?? "";
            List<JsonNode> found = legions.Where(l => word.Length > 0 && ((string)l["Name"]).Contains(word, StringComparison.OrdinalIgnoreCase)).ToList();
            return GameServer.Ok(new JsonObject { ["Count"] = found.Count, ["LegionInfos"] = Infos(found) });
        });

        server.Handle("legion.php/Apply", req =>
        {
            JsonObject legion = Find(req.Field("LegionId"));
            if (legion == null) return GameServer.Error("No such legion.");
            if (Of(req.Account) != null) return GameServer.Error("You are in a legion already.");
            if (N(req.Account.User["Level"]) < Setting("join_legion_level")) return GameServer.Error("Your level is too low.");
            JsonArray applys = legion["Applys"].AsArray();
            if (applys.Any(a => (string)a["Uid"] == req.Account.Uid)) return GameServer.Error("You have applied already.");
            applys.Add(new JsonObject { ["Uid"] = req.Account.Uid });
            return GameServer.Ok(null);
        });

        server.Handle("legion.php/Create", req =>
        {
            string name = (req.Field("Name") ?? "").Trim();
            if (Of(req.Account) != null) return GameServer.Error("You are in a legion already.");
            if (N(req.Account.User["Level"]) < Setting("create_level_limit")) return GameServer.Error("Your level is too low.");
            if (N(req.Account.User["Cash"]) < Setting("create_legion_cash")) return GameServer.Error("Not enough gems.");
            if (name.Length == 0 || legions.Any(l => (string)l["Name"] == name)) return GameServer.Error("This name is taken.");
            var legion = new JsonObject
            {
                ["LegionId"] = (legions.Max(l => N(l["LegionId"])) + 1).ToString(), ["Name"] = name, ["Emblem"] = "1",
                ["EmblemLevel"] = "1", ["LegionLevel"] = "1", ["Slogan"] = "", ["Contribute1"] = "0", ["Resources"] = "0",
                ["Members"] = new JsonArray(), ["Applys"] = new JsonArray(),
            };
            legions.Add(legion);
            Join(req.Account, legion, 1);
            Pay(req.Account, "Cash", Setting("create_legion_cash"));
            return GameServer.Ok(null);
        });

        // One step up; the leader's place is only given by Transfer.
        Member("ApplyDuty", 5, (req, legion, mine) =>
        {
            if (N(mine["Duty"]) <= 2) return GameServer.Error("There is no higher duty for you.");
            mine["Duty"] = N(mine["Duty"]) - 1;
            return GameServer.Ok(null);
        });

        Member("Resign", 4, (req, legion, mine) =>
        {
            if (N(mine["Duty"]) == 1) return GameServer.Error("The leader hands the legion over first.");
            mine["Duty"] = 5;
            return GameServer.Ok(null);
        });

        // The last member's leaving ends the legion; a leader with members hands it over first.
        Member("Exit", 5, (req, legion, mine) =>
        {
            int count = Members(legion).Count;
            if (N(mine["Duty"]) == 1 && count > 1) return GameServer.Error("The leader hands the legion over first.");
            Leave(req.Account);
            if (count == 1) legions.Remove(legion);
            return GameServer.Ok(null);
        });

        Member("Slogan", 2, (req, legion, mine) =>
        {
            legion["Slogan"] = req.Field("Slogan") ?? "";
            return GameServer.Ok(null);
        });

        Member("Emblem", 1, (req, legion, mine) =>
        {
            int emblem = N(req.Field("Emblem"));
            if (emblem < 1 || emblem > 50) return GameServer.Error("No such emblem.");
            legion["Emblem"] = emblem.ToString();
            return GameServer.Ok(null);
        });

        // The emblem's next level: GetSetting's Emblem[level] asks members, the legion's contribution, its members'
        // honor, and the leader's gems.
        Member("UpEmblem", 1, (req, legion, mine) =>
        {
            JsonNode need = setting["Emblem"][(string)legion["EmblemLevel"]];
            if (need == null) return GameServer.Error("The emblem is at its top.");
            List<JsonObject> members = Members(legion);
            if (members.Count < N(need["Member"]) || N(legion["Contribute1"]) < N(need["Contribute"])
                || members.Sum(m => N(Place(legion, (string)m["Uid"])["Honor"])) < N(need["Honor"]))
                return GameServer.Error("The legion does not meet the emblem's needs yet.");
            if (N(req.Account.User["Cash"]) < N(need["Cash"])) return GameServer.Error("Not enough gems.");
            Pay(req.Account, "Cash", N(need["Cash"]));
            legion["EmblemLevel"] = (N(legion["EmblemLevel"]) + 1).ToString();
            return GameServer.Ok(new JsonObject { ["Cash"] = N(need["Cash"]) });
        });

        Member("GetMember", 5, (req, legion, mine) =>
            GameServer.Ok(new JsonObject { ["Members"] = new JsonArray(Members(legion).ToArray()) }));

        // The leader's place goes to the member; the leader takes the member's.
        Member("Transfer", 1, (req, legion, mine) =>
        {
            JsonObject place = Place(legion, req.Field("TransferUid"));
            if (place == null || place == mine) return GameServer.Error("No such member.");
            mine["Duty"] = N(place["Duty"]);
            place["Duty"] = 1;
            return GameServer.Ok(null);
        });

        Member("Out", 2, (req, legion, mine) =>
        {
            string uid = req.Field("OutUid");
            JsonObject place = Place(legion, uid);
            if (place == null || N(place["Duty"]) <= N(mine["Duty"])) return GameServer.Error("You cannot put this member out.");
            if (server.Accounts.TryGetValue(uid, out var account)) Leave(account);
            else legion["Members"].AsArray().Remove(place);
            server.Chat.Push(113, uid, 100, "outlegion");
            return GameServer.Ok(null);
        });

        Member("ApplyList", 5, (req, legion, mine) => GameServer.Ok(new JsonObject
        {
            ["Applys"] = new JsonArray(legion["Applys"].AsArray().Select(a => (JsonNode)Row(server, a.AsObject())).ToArray()),
        }));

        // Type 1 agrees (the player joins at duty 5), 2 refuses.
        Member("Handle", 3, (req, legion, mine) =>
        {
            JsonArray applys = legion["Applys"].AsArray();
            JsonNode apply = applys.FirstOrDefault(a => (string)a["Uid"] == req.Field("ApplyUid"));
            if (apply == null) return GameServer.Error("No such application.");
            if (req.Field("Type") == "1")
            {
                server.Accounts.TryGetValue((string)apply["Uid"], out var account);
                if (account != null && Of(account) != null) return GameServer.Error("The player is in a legion already.");
                if (Members(legion).Count >= Places(legion)) return GameServer.Error("The legion is full.");
                applys.Remove(apply);
                if (account != null) Join(account, legion, 5);
                else
                {
                    apply["Duty"] = "5";
                    apply["JoinTime"] = DateTime.Now.ToString("yyyy-MM-dd");
                    legion["Members"].AsArray().Add(apply);
                }
                server.Chat.Push(113, (string)apply["Uid"], 100, "joinlegion");
            }
            else applys.Remove(apply);
            return GameServer.Ok(null);
        });

        Member("GetTech", 5, (req, legion, mine) =>
        {
            JsonArray texts = server.World["legionTechs"].AsArray();
            var techs = new JsonObject { ["0"] = new JsonObject { ["Description"] = (string)texts[0] } };
            for (int id = 1; id < texts.Count; id++)
            {
                JsonObject tech = Tech(legion, id);
                techs[id.ToString()] = new JsonObject
                {
                    ["Description"] = (string)texts[id], ["Level"] = N(tech["Level"]), ["Progress"] = N(tech["Points"]) + "/" + Need(tech),
                };
            }
            return GameServer.Ok(new JsonObject { ["Techs"] = techs });
        });

        // Coins to the legion's warehouse.
        Member("Resources", 5, (req, legion, mine) =>
        {
            int coins = N(req.Field("Coins"));
            if (coins <= 0 || coins > Setting("conis_contribute_limit") || coins > N(req.Account.User["Coins"]))
                return GameServer.Error("You cannot give this many coins.");
            Pay(req.Account, "Coins", coins);
            legion["Resources"] = (N(legion["Resources"]) + coins).ToString();
            return GameServer.Ok(null);
        });

        // Type 1: 100 gems, 2: 20 gems, 3: Coins; contribution and honor by GetSetting's scales.
        Member("Donate", 5, (req, legion, mine) =>
        {
            int id = N(req.Field("TechType")), type = N(req.Field("Type"));
            int gems = type == 1 ? 100 : type == 2 ? 20 : 0, coins = type == 3 ? N(req.Field("Coins")) : 0;
            if (id < 1 || id > 9 || type < 1 || type > 3) return GameServer.Error("No such donation.");
            if (Top(legion, id)) return GameServer.Error("This technology is at the legion's level.");
            if (gems > N(req.Account.User["Cash"])) return GameServer.Error("Not enough gems.");
            if (type == 3 && (coins <= 0 || coins > Setting("conis_contribute_limit") || coins > N(req.Account.User["Coins"])))
                return GameServer.Error("You cannot give this many coins.");
            Pay(req.Account, "Cash", gems);
            Pay(req.Account, "Coins", coins);
            int contribute = gems * Setting("contribute_scale_cash") + coins / Setting("contribute_scale_coins");
            mine["Contribute"] = N(mine["Contribute"]) + contribute;
            mine["Honor"] = N(mine["Honor"]) + gems * Setting("honor_scale_cash") + coins / Setting("honor_scale_coins");
            legion["Contribute1"] = (N(legion["Contribute1"]) + contribute).ToString();
            JsonObject tech = Tech(legion, id);
            tech["Points"] = N(tech["Points"]) + contribute;
            while (N(tech["Points"]) >= Need(tech) && !(id != 1 && N(tech["Level"]) >= N(legion["LegionLevel"])))
            {
                tech["Points"] = N(tech["Points"]) - Need(tech);
                tech["Level"] = N(tech["Level"]) + 1;
                if (id == 1) legion["LegionLevel"] = tech["Level"].ToString();
            }
            if (id != 1) tech["Points"] = Math.Min(N(tech["Points"]), Need(tech));
            return GameServer.Ok(null);
        });

        // The shop's cards: world.json's race cards (RacePacket, not the roulette's prizes) of up to ShopLevel + 1 stars
        // (ShopLevel: tech 9's level); it refreshes
        // each hour. A card costs its Glory in honor and starts a cooldown of shop_clear_user_cd_time seconds.
        int ShopLevel(JsonObject legion) => N(Tech(legion, 9)["Level"]);
        IEnumerable<string> ShopCards(JsonObject legion) => server.World["cards"].AsArray()
            .Where(c => N(c["RacePacket"]) > 0 && N(c["Color"]) <= ShopLevel(legion) + 1).Select(c => (string)c["CardId"]);
        long Now() => DateTimeOffset.Now.ToUnixTimeSeconds();
        int Cooldown(JsonObject mine) => (int)Math.Max(0, N(mine["BuyUntil"]) - Now());

        Member("Shop", 5, (req, legion, mine) => GameServer.Ok(new JsonObject
        {
            ["CardIds"] = new JsonArray(ShopCards(legion).Select(id => (JsonNode)id).ToArray()),
            ["ShopLevel"] = ShopLevel(legion), ["BuyTime"] = Cooldown(mine), ["RefreshTime"] = 3600 - (int)(Now() % 3600),
        }));

        Member("Buy", 5, (req, legion, mine) =>
        {
            string cardId = req.Field("CardId");
            JsonNode card = server.World["cards"].AsArray().FirstOrDefault(c => (string)c["CardId"] == cardId);
            if (card == null || !ShopCards(legion).Contains(cardId)) return GameServer.Error("The shop has no such card.");
            if (Cooldown(mine) > 0) return GameServer.Error("Wait for the cooldown.");
            if (N(mine["Honor"]) < N(card["Glory"])) return GameServer.Error("Not enough honor.");
            mine["Honor"] = N(mine["Honor"]) - N(card["Glory"]);
            mine["BuyUntil"] = Now() + Setting("shop_clear_user_cd_time");
            JsonArray cards = (req.Account.State["cards"] ??= new JsonArray()).AsArray();
            cards.Add(new JsonObject
            {
                ["UserCardId"] = (cards.Select(c => N(c["UserCardId"])).DefaultIfEmpty(0).Max() + 1).ToString(), ["CardId"] = cardId,
                ["Level"] = 0, ["Exp"] = 0, ["Evolution"] = 0, ["WashTime"] = 0, ["SkillNew"] = "",
            });
            return GameServer.Ok(new JsonObject { ["BuyTime"] = Cooldown(mine), ["Honor"] = N(mine["Honor"]) });
        });

        // shop_clear_user_cd_cash gems for each shop_clear_user_cd_time minutes begun, as the box shows.
        Member("ClearBuyTime", 5, (req, legion, mine) =>
        {
            int minutes = (Cooldown(mine) + 59) / 60, per = Setting("shop_clear_user_cd_time");
            int cash = (minutes + per - 1) / per * Setting("shop_clear_user_cd_cash");
            if (minutes == 0) return GameServer.Error("There is no cooldown.");
            if (N(req.Account.User["Cash"]) < cash) return GameServer.Error("Not enough gems.");
            Pay(req.Account, "Cash", cash);
            mine["BuyUntil"] = 0;
            return GameServer.Ok(new JsonObject { ["Cash"] = cash });
        });
    }

    static int N(JsonNode value) => value == null ? 0 : (int)double.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);

    static JsonObject Mine(Account account) =>
        (account.State["legion"] ??= new JsonObject { ["LegionId"] = "0", ["Duty"] = 0, ["Honor"] = 0, ["Contribute"] = 0 }).AsObject();

    static void Pay(Account account, string field, int amount) =>
        account.User[field] = (N(account.User[field]) - amount).ToString();

    // A player's row of GetMember and ApplyList: an account's from its user and State["legion"], else world.json's.
    static JsonObject Row(GameServer server, JsonObject row)
    {
        string uid = (string)row["Uid"];
        server.Accounts.TryGetValue(uid, out var account);
        JsonNode Get(string key) => account == null ? row[key] : key is "Duty" or "Contribute" or "JoinTime" ? Mine(account)[key]
            : key == "LastLoginDate" ? account.State["LastLogin"] : account.User[key];
        string Text(string key, string empty) => Get(key)?.ToString() ?? empty;
        return new JsonObject
        {
            ["Uid"] = uid, ["NickName"] = Text("NickName", ""), ["Avatar"] = Text("Avatar", "0"), ["Sex"] = Text("Sex", "0"),
            ["HideVip"] = Text("HideVip", "0"), ["VipLevel"] = Text("VipLevel", "0"), ["VipEffect"] = Text("VipEffect", "0"),
            ["Level"] = Text("Level", "1"), ["LastLoginDate"] = Text("LastLoginDate", ""), ["Contribute"] = Text("Contribute", "0"),
            ["Duty"] = Text("Duty", "5"), ["JoinTime"] = Text("JoinTime", ""), ["Rank"] = Text("Rank", "0"),
        };
    }
}
