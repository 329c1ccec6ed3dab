// Stand-in game server, the dungeon tower (dungeon.php): 100 floors by world.json "dungeon" (its "floors": one entry a
// ten floors, their foe and each floor's Coins, Exp and Anger; a ten's top floor also gives its Card and Chips), its
// "conditions" (a floor won within Rounds rounds pays Cash and Ticket once a day), "buffs" (bought with anger: their
// Attack and HP percents strengthen the player's cards in the next fights), "rankAwards" and prices.
// Per account State["dungeon"] (a new one is world.json's "start"): {Day, CurrentLayer (the floor reached), RaidsLayer
// (the floor the sweep reaches), RaidsStatus ("1" swept), FinishedBoss (the conditions met, "5,10"), Resurrection
// (revives left: a lost fight takes one, below 0 no fight), Bought (revives bought), Anger, BuffId, DisableBuff (bought
// since the last new offers), Offers (how often the offers were renewed), CdUntil (their cooldown's end, unix seconds),
// FinishedTime, Old (the last day's {Day, Layer, FinishedTime})}. A new day starts the climb over: the sweep reaches
// the highest floor yet. Wins are kept (State "dungeonWins" [{Layer, BattleId}], their replays among State "replays").
using System.Text.Json.Nodes;

namespace StandInServers;

static class Dungeon
{
    class Play
    {
        public string Uid;
        public int Layer;
    }

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    static string Today => DateTime.Now.ToString("yyyy-MM-dd");

    public static void Register(GameServer server)
    {
        JsonNode rules = server.World["dungeon"];
        var plays = new Dictionary<string, Play>();

        server.AccountCreated += account =>
        {
            account.State["dungeon"] = rules["start"].DeepClone();
            account.State["dungeon"]["Day"] = Today;
        };

        // The account's tower, its day begun.
        JsonNode Mine(Account account)
        {
            JsonNode d = account.State["dungeon"];
            if ((string)d["Day"] == Today) return d;
            d["Old"] = new JsonObject { ["Day"] = d["Day"].DeepClone(), ["Layer"] = Battle.Int(d["CurrentLayer"]), ["FinishedTime"] = d["FinishedTime"]?.DeepClone() };
            d["RaidsLayer"] = Math.Max(Battle.Int(d["RaidsLayer"]), Battle.Int(d["CurrentLayer"]));
            d["RaidsStatus"] = Battle.Int(d["RaidsLayer"]) > 0 ? "0" : "1";
            d["CurrentLayer"] = 0;
            d["FinishedBoss"] = "";
            d["Resurrection"] = Battle.Int(rules["Revives"]);
            d["Bought"] = 0;
            d["BuffId"] = "0";
            d["DisableBuff"] = new JsonArray();
            d["Day"] = Today;
            return d;
        }

        JsonNode Floor(int layer) => rules["floors"][(Math.Clamp(layer, 1, 100) - 1) / 10];
        JsonNode Buff(string id) => Battle.Find(rules["buffs"], "BuffId", id);
        int ReviveCash(JsonNode d) => Battle.Int(rules["ReviveCash"]) * (Battle.Int(d["Bought"]) + 1);
        int CdLeft(JsonNode d) => (int)Math.Max(0, Battle.Int(d["CdUntil"]) - Now);

        server.Handle("dungeon.php/GetUserDungeon", req =>
        {
            JsonNode d = Mine(req.Account);
            var conditions = new JsonArray();
            foreach (JsonNode c in rules["conditions"].AsArray())
                conditions.Add(new JsonObject { ["Layer"] = c["Layer"].DeepClone(), ["Content"] = c["Content"].DeepClone() });
            var user = new JsonObject();
            foreach (string field in new[] { "CurrentLayer", "RaidsLayer", "RaidsStatus", "FinishedBoss", "Resurrection", "Anger" })
                user[field] = d[field].DeepClone();
            return GameServer.Ok(new JsonObject
            {
                ["UserDungeon"] = user, ["DungeonConditions"] = conditions, ["RCash"] = ReviveCash(d),
                ["BuffId"] = d["BuffId"].DeepClone(), ["Content"] = Buff((string)d["BuffId"])?["Content"].DeepClone() ?? "",
            });
        });

        // The floors between the one reached and the sweep's, as if won: their coins, exp, anger, cards and chips.
        server.Handle("dungeon.php/Sweep", req =>
        {
            JsonNode d = Mine(req.Account);
            int from = Battle.Int(d["CurrentLayer"]), to = Battle.Int(d["RaidsLayer"]);
            if ((string)d["RaidsStatus"] != "0" || to <= from) return GameServer.Error("There is nothing to sweep today.");
            var award = new JsonObject { ["Coins"] = 0, ["Exp"] = 0, ["Anger"] = 0, ["Cards"] = new JsonArray(), ["Chips"] = new JsonArray() };
            for (int layer = from + 1; layer <= to; layer++)
            {
                JsonNode floor = Floor(layer);
                foreach (string key in new[] { "Coins", "Exp", "Anger" }) award[key] = Battle.Int(award[key]) + Battle.Int(floor[key]);
                if (layer % 10 == 0)
                {
                    award["Cards"].AsArray().Add(new JsonObject { ["CardId"] = floor["Card"].DeepClone(), ["Num"] = 1 });
                    foreach (JsonNode chip in floor["Chips"].AsArray()) award["Chips"].AsArray().Add(chip.DeepClone());
                }
            }
            Grant(server, req.Account, award, award["Cards"].AsArray().Select(c => c["CardId"]), award["Chips"]);
            d["CurrentLayer"] = to;
            d["RaidsStatus"] = "1";
            d["FinishedTime"] = DateTime.Now.ToString("HH:mm:ss");
            return GameServer.Ok(new JsonObject { ["Award"] = award, ["UserLevelInfo"] = Level(req.Account) });
        });

        // A fight's end: a win pays the floor, raises the floor reached when it is the next one (a ten's top floor then
        // gives its card and chips), meets the floor's condition within its rounds and is kept; a loss takes a revive.
        JsonNode End(Account account, Fight fight, Play play, JsonObject answer)
        {
            if (fight.Win == 0) return answer;
            plays.Remove(fight.Id);
            JsonNode d = Mine(account);
            JsonNode floor = Floor(play.Layer);
            var award = new JsonObject { ["Coins"] = 0, ["Exp"] = 0, ["Anger"] = 0, ["Cash"] = 0, ["Ticket"] = 0 };
            var cards = new JsonArray();
            var chips = new JsonArray();
            if (fight.Win != 1)
            {
                d["Resurrection"] = Battle.Int(d["Resurrection"]) - 1;
            }
            else
            {
                foreach (string key in new[] { "Coins", "Exp", "Anger" }) award[key] = Battle.Int(floor[key]);
                if (play.Layer == Battle.Int(d["CurrentLayer"]) + 1)
                {
                    d["CurrentLayer"] = play.Layer;
                    d["FinishedTime"] = DateTime.Now.ToString("HH:mm:ss");
                    if (play.Layer % 10 == 0)
                    {
                        cards.Add(floor["Card"].DeepClone());
                        foreach (JsonNode chip in floor["Chips"].AsArray()) chips.Add(chip.DeepClone());
                    }
                }
                List<string> met = ((string)d["FinishedBoss"]).Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
                JsonNode condition = Battle.Find(rules["conditions"], "Layer", play.Layer.ToString());
                if (condition != null && !met.Contains(play.Layer.ToString()) && fight.Round <= Battle.Int(condition["Rounds"]))
                {
                    met.Add(play.Layer.ToString());
                    d["FinishedBoss"] = string.Join(",", met);
                    award["Cash"] = Battle.Int(condition["Cash"]);
                    award["Ticket"] = Battle.Int(condition["Ticket"]);
                }
                Grant(server, account, award, cards, chips);
                ((account.State["dungeonWins"] ??= new JsonArray()).AsArray()).Add(new JsonObject { ["Layer"] = play.Layer, ["BattleId"] = fight.Id });
                ((account.State["replays"] ??= new JsonObject()).AsObject())[fight.Id] = Battle.Answer(fight, fight.Rounds, null);
            }
            answer["ExtData"] = new JsonObject { ["Award"] = award, ["User"] = Level(account), ["AwardChips"] = chips };
            answer["AwardCards"] = cards;
            return answer;
        }

        server.Handle("dungeon.php/Fight", req =>
        {
            JsonNode d = Mine(req.Account);
            int layer = Battle.Int(req.Field("Layer"));
            if (layer < 1 || layer > Math.Min(Battle.Int(d["CurrentLayer"]) + 1, 100)) return GameServer.Error("This floor is not open yet.");
            if (Battle.Int(d["Resurrection"]) < 0) return GameServer.Error("You have no revives left.");
            JsonNode floor = Floor(layer);
            JsonObject me = Battle.Fighter(server, req.Account);
            JsonNode buff = Buff((string)d["BuffId"]);
            foreach (JsonNode card in me["Cards"].AsArray())
            {
                card["Attack"] = Battle.Int(card["Attack"]) * (100 + Battle.Int(buff?["Attack"])) / 100;
                card["HP"] = Battle.Int(card["HP"]) * (100 + Battle.Int(buff?["HP"])) / 100;
            }
            JsonObject foe = Battle.Npc(server, (string)floor["Name"], floor["Avatar"].ToString(), Battle.Int(floor["HeroLevel"]),
                floor["CardList"]?.ToString(), floor["RuneList"]?.ToString());
            Fight fight = Battle.Start(server, me, foe, req.Field("isManual") == "1");
            var play = new Play { Uid = req.Account.Uid, Layer = layer };
            plays[fight.Id] = play;
            return GameServer.Ok(End(req.Account, fight, play, Battle.Answer(fight, fight.Rounds, null)));
        });

        server.Handle("dungeon.php/FightManual", req =>
        {
            Fight fight = Battle.Get(req.Field("battleid"));
            if (fight == null || !plays.TryGetValue(fight.Id, out Play play) || play.Uid != req.Account.Uid)
                return GameServer.Error("No such battle.");
            JsonArray rounds = Battle.Go(fight, req.Field("stage"), req.Field("manual") == "1");
            return GameServer.Ok(End(req.Account, fight, play, Battle.Answer(fight, rounds, null)));
        });

        // A revive for gems, dearer with each one bought today.
        server.Handle("dungeon.php/BuyResurrection", req =>
        {
            JsonNode d = Mine(req.Account);
            int cash = ReviveCash(d);
            if (!Pay(req.Account, cash)) return GameServer.Error("You don't have enough gems.");
            d["Bought"] = Battle.Int(d["Bought"]) + 1;
            d["Resurrection"] = Battle.Int(d["Resurrection"]) + 1;
            return GameServer.Ok(new JsonObject { ["Cash"] = cash, ["NextCash"] = ReviveCash(d) });
        });

        server.Handle("dungeon.php/BuyAnger", req =>
        {
            JsonNode d = Mine(req.Account);
            if (!Pay(req.Account, Battle.Int(rules["AngerCash"]))) return GameServer.Error("You don't have enough gems.");
            d["Anger"] = Battle.Int(d["Anger"]) + Battle.Int(rules["AngerBuy"]);
            return GameServer.Ok(new JsonObject { ["Cash"] = Battle.Int(rules["AngerCash"]), ["Anger"] = d["Anger"].DeepClone() });
        });

        // The three buffs offered: the world's buffs in turn, three more at each renewal.
        JsonNode Buffers(JsonNode d)
        {
            JsonArray buffs = rules["buffs"].AsArray();
            var offers = new JsonArray();
            for (int i = 0; i < 3; i++)
            {
                JsonNode buff = buffs[(Battle.Int(d["Offers"]) * 3 + i) % buffs.Count];
                offers.Add(new JsonObject { ["BuffId"] = buff["BuffId"].DeepClone(), ["Content"] = buff["Content"].DeepClone(), ["Anger"] = buff["Anger"].DeepClone() });
            }
            return GameServer.Ok(new JsonObject
            {
                ["Buffers"] = offers, ["BufferCd"] = CdLeft(d), ["DisableBuff"] = d["DisableBuff"].DeepClone(),
                ["CdTime"] = rules["CdTime"].DeepClone(), ["CdCash"] = rules["CdCash"].DeepClone(),
            });
        }

        server.Handle("dungeon.php/Buffer", req => Buffers(Mine(req.Account)));

        server.Handle("dungeon.php/RefreshBuffer", req =>
        {
            JsonNode d = Mine(req.Account);
            if (CdLeft(d) > 0) return GameServer.Error("New offers are not ready yet.");
            d["Offers"] = Battle.Int(d["Offers"]) + 1;
            d["DisableBuff"] = new JsonArray();
            d["CdUntil"] = Now + Battle.Int(rules["RefreshCd"]);
            return Buffers(d);
        });

        // The offers' cooldown ends for CdCash gems a started CdTime seconds.
        server.Handle("dungeon.php/ClearBufferCd", req =>
        {
            JsonNode d = Mine(req.Account);
            int cdTime = Battle.Int(rules["CdTime"]);
            int cash = (CdLeft(d) + cdTime - 1) / cdTime * Battle.Int(rules["CdCash"]);
            if (!Pay(req.Account, cash)) return GameServer.Error("You don't have enough gems.");
            d["CdUntil"] = 0;
            return GameServer.Ok(new JsonObject { ["Cash"] = cash });
        });

        server.Handle("dungeon.php/BuyBuffer", req =>
        {
            JsonNode d = Mine(req.Account);
            string id = req.Field("BuffId");
            JsonNode buff = Buff(id);
            JsonArray bought = d["DisableBuff"].AsArray();
            if (buff == null || bought.Any(b => (string)b == id)) return GameServer.Error("This buff is not offered.");
            if (Battle.Int(d["Anger"]) < Battle.Int(buff["Anger"])) return GameServer.Error("You don't have enough anger.");
            d["Anger"] = Battle.Int(d["Anger"]) - Battle.Int(buff["Anger"]);
            d["BuffId"] = id;
            bought.Add(id);
            return GameServer.Ok(new JsonObject { ["DisableBuff"] = bought.DeepClone() });
        });

        // The players' kept wins on a floor, each with the address of its replay.
        server.Handle("dungeon.php/GetStrategy", req =>
        {
            var rows = new JsonArray();
            foreach (Account a in server.Accounts.Values)
                foreach (JsonNode win in (a.State["dungeonWins"]?.AsArray() ?? new JsonArray()).Where(w => w["Layer"].ToString() == req.Field("Layer")))
                    rows.Add(new JsonObject
                    {
                        ["NickName"] = a.User["NickName"]?.DeepClone(), ["Level"] = a.User["Level"]?.DeepClone(),
                        ["Url"] = server.Url + "mapstage.php?do=GetReplay&BattleId=" + win["BattleId"],
                    });
            return GameServer.Ok(rows);
        });

        // Today's climbers: the highest floor first, the earlier at a floor first.
        server.Handle("dungeon.php/GetRankUsers", req =>
        {
            var climbs = server.Accounts.Values.Where(a => a.State["dungeon"] != null).Select(a => (a, Mine(a)));
            return GameServer.Ok(new JsonObject { ["Ranks"] = Ranks(climbs, Battle.Int(req.Field("StartRank")), Battle.Int(req.Field("Amount"))) });
        });

        // Yesterday's: the last day of those who climbed yesterday.
        server.Handle("dungeon.php/GetOldRank", req =>
        {
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            var climbs = server.Accounts.Values.Where(a => a.State["dungeon"] != null && (string)Mine(a)["Old"]?["Day"] == yesterday)
                .Select(a => (a, a.State["dungeon"]["Old"]));
            return GameServer.Ok(new JsonObject { ["Ranks"] = Ranks(climbs, 1, 50) });
        });

        server.Handle("dungeon.php/Award", req => GameServer.Ok(new JsonObject { ["Awards"] = rules["rankAwards"].DeepClone() }));
    }

    // Players by the floor of their day ({Layer or CurrentLayer, FinishedTime}), from place start on.
    static JsonArray Ranks(IEnumerable<(Account, JsonNode)> climbs, int start, int amount)
    {
        var rows = new JsonArray();
        int rank = 0;
        foreach (var (a, layer, time) in climbs.Select(c => (c.Item1, Battle.Int(c.Item2["Layer"] ?? c.Item2["CurrentLayer"]), (string)c.Item2["FinishedTime"]))
            .Where(c => c.Item2 > 0).OrderByDescending(c => c.Item2).ThenBy(c => c.Item3, StringComparer.Ordinal))
        {
            if (++rank < start || rows.Count >= amount) continue;
            rows.Add(new JsonObject
            {
                ["Rank"] = rank, ["NickName"] = a.User["NickName"]?.DeepClone(), ["Level"] = a.User["Level"]?.DeepClone(), ["Layer"] = layer,
                ["FinishedTime"] = time, ["Avatar"] = a.User["Avatar"]?.DeepClone(), ["Sex"] = a.User["Sex"]?.DeepClone(),
            });
        }
        return rows;
    }

    // Coins, exp, anger, gems and tickets of an award, its cards and its chips ({ChipId, Num}) to the account.
    static void Grant(GameServer server, Account account, JsonNode award, IEnumerable<JsonNode> cards, JsonNode chips)
    {
        JsonObject user = account.User;
        Battle.Grant(server, account, "Coins_" + Battle.Int(award["Coins"]));
        Battle.Grant(server, account, "Exp_" + Battle.Int(award["Exp"]));
        account.State["dungeon"]["Anger"] = Battle.Int(account.State["dungeon"]["Anger"]) + Battle.Int(award["Anger"]);
        user["Cash"] = (Battle.Int(user["Cash"]) + Battle.Int(award["Cash"])).ToString();
        user["Ticket"] = (Battle.Int(user["Ticket"]) + Battle.Int(award["Ticket"])).ToString();
        foreach (JsonNode card in cards) Cards.AddCard(account, card.ToString());
        JsonObject owned = (account.State["chips"] ??= new JsonObject()).AsObject();
        foreach (JsonNode chip in chips.AsArray())
            owned[chip["ChipId"].ToString()] = Battle.Int(owned[chip["ChipId"].ToString()]) + Battle.Int(chip["Num"]);
    }

    static JsonObject Level(Account account) => new JsonObject
    {
        ["Level"] = account.User["Level"]?.DeepClone(), ["Exp"] = account.User["Exp"]?.DeepClone(),
        ["PrevExp"] = account.User["PrevExp"]?.DeepClone(), ["NextExp"] = account.User["NextExp"]?.DeepClone(),
    };

    static bool Pay(Account account, int cash)
    {
        if (Battle.Int(account.User["Cash"]) < cash) return false;
        account.User["Cash"] = (Battle.Int(account.User["Cash"]) - cash).ToString();
        return true;
    }
}
