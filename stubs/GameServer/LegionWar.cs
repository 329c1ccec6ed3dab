// Stand-in game server, legion war (legionattack.php): the territories are maps 1..n of the map data, world.json's
// "legionWar" (kept in the world, in order: territory Id = place + 1) {LegionId (holder, "0" none), Status (1 sign-up,
// 2 battle set, 3 room open, 4 battle on, 5 and 6 no battle), Time (seconds from the server's start to the next step,
// held as At, unix seconds, which a test may set), Bids [{LegionId, Coins}], Attack and Defend {LegionId, Coins}};
// info's next lists the set battles (Status 2, 3) with their clock time. The legions are Legion's (world "legions"); a
// player's legion and duty are its State["legion"]. A sign-up takes the bid from the legion's coins (Resources). In the
// room (Room: who is in it, Atk and Def: who fights, uids), a fighter's joining or leaving (exit Type 2; Type 1 only
// leaves the room) is told to the others by the chat's message 202. At Time a room's battle is fought and the territory
// has no battle (5): fighters take the four lanes in turn, each enters once, two in a lane trade blows (a third of the
// striker's HP and deck HP, on the deck HP first) till one falls, and a lone one draws a lone foe of a later lane into
// its own; the attacker wins if only its fighters stand, and then holds the territory. The first duel's card battle
// (Battle.cs, its replay kept as the campaign's are) is the war's replay.
using System.Text.Json.Nodes;

namespace StandInServers;

static class LegionWar
{
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    static long At(JsonNode war) => long.Parse(war["At"].ToString());

    class Man
    {
        public JsonObject Row;
        public int Hp, CardHp, Power;
        public JsonArray State() => new JsonArray((string)Row["Uid"], Hp, CardHp);
        public void Take(int blow)
        {
            CardHp -= blow;
            if (CardHp >= 0) return;
            Hp = Math.Max(0, Hp + CardHp);
            CardHp = 0;
        }
    }

    public static void Register(GameServer server)
    {
        JsonArray wars = server.World["legionWar"].AsArray();
        foreach (JsonNode war in wars)
        {
            war["At"] = Now + Battle.Int(war["Time"]);
            foreach (string list in new[] { "Bids", "Room", "Atk", "Def", "Videos" }) war[list] ??= new JsonArray();
        }

        JsonObject Legion(JsonNode id) =>
            server.World["legions"].AsArray().FirstOrDefault(l => (string)l["LegionId"] == id?.ToString())?.AsObject();
        string Name(JsonNode id) => (string)Legion(id)?["Name"] ?? "";
        JsonObject Mine(Account account) => account.State["legion"]?.AsObject() ?? new JsonObject { ["LegionId"] = "0", ["Duty"] = 0 };
        // The player's legion id, "0" when it is in none (or its legion is gone).
        string LegionOf(Account account) => Legion(Mine(account)["LegionId"]) == null ? "0" : Mine(account)["LegionId"].ToString();
        JsonNode War(Request req) => Battle.Int(req.Field("Id")) is int id && id >= 1 && id <= wars.Count ? wars[id - 1] : null;
        JsonObject Side(JsonNode side) => new JsonObject
        {
            ["LegionId"] = Legion(side?["LegionId"]) == null ? "0" : side["LegionId"].ToString(), ["Name"] = Name(side?["LegionId"]),
            ["Emblem"] = (string)Legion(side?["LegionId"])?["Emblem"] ?? "0", ["EmblemLevel"] = (string)Legion(side?["LegionId"])?["EmblemLevel"] ?? "0",
            ["Coins"] = Battle.Int(side?["Coins"]),
        };
        // A fighter's row: its user's HP and its default deck's HP.
        JsonObject Row(string uid)
        {
            Account account = server.Accounts[uid];
            JsonObject user = account.User;
            return new JsonObject
            {
                ["Uid"] = uid, ["NickName"] = (string)user["NickName"] ?? "", ["HideVip"] = user["HideVip"]?.ToString() ?? "0",
                ["VipLevel"] = user["VipLevel"]?.ToString() ?? "0", ["Avatar"] = user["Avatar"]?.ToString() ?? "0",
                ["HP"] = Battle.Int(user["HP"]), ["CARDHP"] = Battle.Fighter(server, account)["Cards"].AsArray().Sum(c => Battle.Int(c["HP"])),
            };
        }
        JsonArray Rows(JsonNode uids) => new JsonArray(uids.AsArray().Select(u => (JsonNode)Row(u.ToString())).ToArray());
        bool Has(JsonNode list, string uid) => list.AsArray().Any(u => u.ToString() == uid);
        void Remove(JsonNode list, string uid) => list.AsArray().Remove(list.AsArray().FirstOrDefault(u => u.ToString() == uid));
        // Message 202 to the others in the room: Type "1" in, "2" out.
        void Tell(JsonNode war, Account account, string type, string slide)
        {
            JsonObject row = Row(account.Uid);
            string text = new JsonObject
            {
                ["Type"] = type, ["slide"] = slide, ["UserId"] = account.Uid, ["NickName"] = row["NickName"].DeepClone(),
                ["HideVip"] = row["HideVip"].DeepClone(), ["VipLevel"] = row["VipLevel"].DeepClone(), ["Avatar"] = row["Avatar"].DeepClone(),
            }.ToJsonString();
            foreach (JsonNode uid in war["Room"].AsArray().Where(u => u.ToString() != account.Uid).ToList())
                server.Chat.Push(113, uid.ToString(), 202, text);
        }

        void Fight(JsonNode war)
        {
            Man Enter(JsonNode uid)
            {
                JsonObject row = Row(uid.ToString());
                int hp = Battle.Int(row["HP"]), cardHp = Battle.Int(row["CARDHP"]);
                return new Man { Row = row, Hp = hp, CardHp = cardHp, Power = Math.Max(1, (hp + cardHp) / 3) };
            }
            var atk = new Queue<Man>(war["Atk"].AsArray().Select(Enter));
            var def = new Queue<Man>(war["Def"].AsArray().Select(Enter));
            var lanes = new Man[4, 2];
            var fell = new bool[4];
            var battles = new JsonArray[] { new JsonArray(), new JsonArray(), new JsonArray(), new JsonArray() };
            JsonArray None() => new JsonArray("0", 0, 0);
            JsonObject Op(int opp, JsonArray a, JsonArray d) => new JsonObject { ["Opp"] = opp, ["atk"] = a, ["def"] = d };
            Man first = null, second = null;
            for (bool busy = true; busy;)
            {
                busy = false;
                var ops = new JsonObject[4];
                for (int l = 0; l < 4; l++)
                {
                    Man a = lanes[l, 0], d = lanes[l, 1];
                    if (fell[l])
                    {
                        ops[l] = Op(3, a.Hp == 0 ? a.State() : None(), d.Hp == 0 ? d.State() : None());
                        if (a.Hp == 0) lanes[l, 0] = null;
                        if (d.Hp == 0) lanes[l, 1] = null;
                        fell[l] = false;
                    }
                    else if ((a == null && atk.Count > 0) || (d == null && def.Count > 0))
                    {
                        Man ea = a == null && atk.Count > 0 ? atk.Dequeue() : null, ed = d == null && def.Count > 0 ? def.Dequeue() : null;
                        if (ea != null) lanes[l, 0] = ea;
                        if (ed != null) lanes[l, 1] = ed;
                        ops[l] = Op(1, ea?.State() ?? None(), ed?.State() ?? None());
                    }
                    else if (a != null && d != null)
                    {
                        if (first == null) (first, second) = (a, d);
                        a.Take(d.Power);
                        d.Take(a.Power);
                        fell[l] = a.Hp == 0 || d.Hp == 0;
                        ops[l] = Op(2, a.State(), d.State());
                    }
                    else if (a != null || d != null)
                    {
                        // A lone fighter draws the lone foe of a later lane into this one.
                        int side = a != null ? 1 : 0;
                        for (int m = l + 1; m < 4 && ops[l] == null; m++)
                        {
                            if (fell[m] || lanes[m, side] == null || lanes[m, 1 - side] != null) continue;
                            lanes[l, side] = lanes[m, side];
                            lanes[m, side] = null;
                            ops[l] = Op(5, side == 0 ? lanes[l, 0].State() : None(), side == 1 ? lanes[l, 1].State() : None());
                        }
                    }
                }
                for (int l = 0; l < 4; l++)
                {
                    busy |= ops[l] != null;
                }
                for (int l = 0; busy && l < 4; l++)
                {
                    battles[l].Add(ops[l] ?? Op(0, None(), None()));
                }
            }
            bool Stands(int side) => Enumerable.Range(0, 4).Any(l => lanes[l, side] != null);
            int win = Stands(0) && !Stands(1) ? 1 : 2;
            war["Result"] = new JsonObject
            {
                ["AttackLegion"] = new JsonObject { ["Name"] = Name(war["Attack"]?["LegionId"]), ["FightUserList"] = Rows(war["Atk"]) },
                ["DefendLegion"] = new JsonObject { ["Name"] = Name(war["Defend"]?["LegionId"]), ["FightUserList"] = Rows(war["Def"]) },
                ["Win"] = win, ["Battle1"] = battles[0], ["Battle2"] = battles[1], ["Battle3"] = battles[2], ["Battle4"] = battles[3],
            };
            if (first != null)
            {
                Account attacker = server.Accounts[(string)first.Row["Uid"]];
                Fight duel = Battle.Start(server, Battle.Fighter(server, attacker),
                    Battle.Fighter(server, server.Accounts[(string)second.Row["Uid"]], "def"), false);
                ((attacker.State["replays"] ??= new JsonObject()).AsObject())[duel.Id] = Battle.Answer(duel, duel.Rounds, null);
                war["Videos"].AsArray().Add(new JsonObject
                {
                    ["AttackLegion"] = Name(war["Attack"]?["LegionId"]), ["DefendLegion"] = Name(war["Defend"]?["LegionId"]),
                    ["Time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm"), ["Url"] = server.Url + "mapstage.php?do=GetReplay&BattleId=" + duel.Id,
                });
            }
            if (win == 1) war["LegionId"] = war["Attack"]["LegionId"].DeepClone();
            war["Status"] = 5;
        }

        // Each call first fights the rooms whose time has come.
        void Handle(string action, Func<Request, JsonNode> handler) => server.Handle("legionattack.php/" + action, req =>
        {
            foreach (JsonNode war in wars.Where(w => Battle.Int(w["Status"]) == 3 && At(w) <= Now)) Fight(war);
            return handler(req);
        });

        Handle("info", req =>
        {
            var info = new JsonArray();
            var next = new JsonArray();
            for (int i = 0; i < wars.Count; i++)
            {
                JsonNode war = wars[i];
                string holder = Legion(war["LegionId"]) == null ? "0" : war["LegionId"].ToString();
                info.Add(new JsonObject
                {
                    ["Id"] = (i + 1).ToString(), ["LegionId"] = holder, ["LegionName"] = Name(holder),
                    ["Emblem"] = (string)Legion(holder)?["Emblem"] ?? "0", ["EmblemLevel"] = (string)Legion(holder)?["EmblemLevel"] ?? "0",
                    ["Status"] = Battle.Int(war["Status"]), ["Time"] = Math.Max(0, At(war) - Now),
                    ["AttackLegion"] = Side(war["Attack"]), ["DefendLegion"] = Side(war["Defend"]),
                });
                if (Battle.Int(war["Status"]) is 2 or 3)
                    next.Add(new JsonObject { ["Id"] = (i + 1).ToString(), ["Time"] = DateTimeOffset.FromUnixTimeSeconds(At(war)).ToLocalTime().ToString("HH:mm") });
            }
            string legion = LegionOf(req.Account);
            int signed = wars.ToList().FindIndex(w => Battle.Int(w["Status"]) == 1 && w["Bids"].AsArray().Any(b => b["LegionId"].ToString() == legion));
            return GameServer.Ok(new JsonObject
            {
                ["info"] = info, ["next"] = next,
                ["uinfo"] = new JsonObject
                {
                    ["LegionId"] = legion, ["IsBaoming"] = signed >= 0, ["MapId"] = (signed + 1).ToString(),
                    ["Duty"] = legion == "0" ? "0" : Mine(req.Account)["Duty"].ToString(),
                },
            });
        });

        Handle("bmlist", req =>
        {
            JsonNode war = War(req);
            if (war == null || Battle.Int(war["Status"]) != 1) return GameServer.Error("This territory takes no sign-up now.");
            return GameServer.Ok(new JsonArray(war["Bids"].AsArray().OrderByDescending(b => Battle.Int(b["Coins"]))
                .Select(b => (JsonNode)new JsonObject { ["LegionName"] = Name(b["LegionId"]), ["Coins"] = Battle.Int(b["Coins"]) }).ToArray()));
        });

        Handle("baoming", req =>
        {
            JsonNode war = War(req);
            string legion = LegionOf(req.Account);
            int coins = Battle.Int(req.Field("Coins"));
            if (war == null || Battle.Int(war["Status"]) != 1) return GameServer.Error("This territory takes no sign-up now.");
            if (legion == "0" || Battle.Int(Mine(req.Account)["Duty"]) is not (1 or 2)) return GameServer.Error("Only a legion's leader or deputy signs it up.");
            if (wars.Any(w => w["LegionId"].ToString() == legion)) return GameServer.Error("Your legion holds a territory already.");
            if (wars.Any(w => w["Bids"].AsArray().Any(b => b["LegionId"].ToString() == legion))) return GameServer.Error("Your legion has signed up already.");
            if (coins <= 0 || coins > Battle.Int(Legion(legion)["Resources"])) return GameServer.Error("Your legion does not have that many coins.");
            Legion(legion)["Resources"] = (Battle.Int(Legion(legion)["Resources"]) - coins).ToString();
            war["Bids"].AsArray().Add(new JsonObject { ["LegionId"] = legion, ["Coins"] = coins });
            return GameServer.Ok(null);
        });

        // Type 1 joins the player's side (its legion attacks or defends), 2 watches.
        Handle("join", req =>
        {
            JsonNode war = War(req);
            string legion = LegionOf(req.Account), uid = req.Account.Uid;
            if (war == null || Battle.Int(war["Status"]) != 3) return GameServer.Error("This territory's room is closed.");
            if (req.Field("Type") == "1")
            {
                string slide = legion == war["Attack"]["LegionId"].ToString() ? "atk" : legion == war["Defend"]["LegionId"].ToString() ? "def" : null;
                if (legion == "0" || slide == null) return GameServer.Error("Your legion does not fight here.");
                JsonNode fighters = war[slide == "atk" ? "Atk" : "Def"];
                if (!Has(fighters, uid))
                {
                    fighters.AsArray().Add(uid);
                    Tell(war, req.Account, "1", slide);
                }
            }
            if (!Has(war["Room"], uid)) war["Room"].AsArray().Add(uid);
            return GameServer.Ok(new JsonObject
            {
                ["AttackLegion"] = new JsonObject { ["Name"] = Name(war["Attack"]["LegionId"]), ["FightUserList"] = Rows(war["Atk"]) },
                ["DefendLegion"] = new JsonObject { ["Name"] = Name(war["Defend"]["LegionId"]), ["FightUserList"] = Rows(war["Def"]) },
            });
        });

        // Type 2 leaves the fight, 1 only the room.
        Handle("exit", req =>
        {
            JsonNode war = War(req);
            string uid = req.Account.Uid;
            if (war == null) return GameServer.Error("No such territory.");
            if (req.Field("Type") == "2" && Battle.Int(war["Status"]) == 3)
            {
                foreach (string slide in new[] { "atk", "def" })
                {
                    JsonNode fighters = war[slide == "atk" ? "Atk" : "Def"];
                    if (!Has(fighters, uid)) continue;
                    Remove(fighters, uid);
                    Tell(war, req.Account, "2", slide);
                }
            }
            Remove(war["Room"], uid);
            return GameServer.Ok(null);
        });

        Handle("Fight", req =>
        {
            JsonNode war = War(req);
            if (war?["Result"] == null) return GameServer.Error("The battle has not begun.");
            return GameServer.Ok(war["Result"].DeepClone());
        });

        Handle("videolist", req =>
        {
            JsonNode war = War(req);
            return war == null ? GameServer.Error("No such territory.") : GameServer.Ok(war["Videos"].DeepClone());
        });
    }
}
