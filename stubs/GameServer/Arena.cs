// Stand-in game server, the arena (arena.php): the thieves the player has met (State["thieves"], none at first, found in
// won stage fights by world.json "thiefFind"), rows
// {UserThievesId, Type (1 mystic), TypeId, HP, HPMax, Round, NickName (the finder), LastAttackerName, Avatar, Sex,
// Status (2 caught), FleeAt (unix seconds)}. A thief fights with world.json's "thieves" entry of its Type and TypeId
// (Name, CardList, RuneList), its HP for its hero's; each fight pays the entry's Coins and Exp and starts the player's
// cooldown (State["thievesCoolUntil"]); a won fight catches it and gives the entry's AwardCards and AwardChips
// (State["chips"] {CardId: number}).
// Free battles, rank battles and the ladder, by world.json "arena": per account State["arena"] {Rank (its place on the
// ladder: it joins at the bottom at its first arena call, after world.json's arena players, made as accounts then),
// FreeTime, RankTime (when the two cooldowns end, unix seconds), Chip (it carries a chip), Chips (chips won)}; Win,
// Lose and RankTimes (rank tries left) are the user's. A free fight off the cooldown (and not NoChip) starts it and wins
// the foe's chip; a rank fight takes a try, starts the cooldown below VipLevel 5 and, won, swaps the two places.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Arena
{
    class Play
    {
        public Account Player, Foe;
        public bool Chip;
    }

    // The wait after a fight with a thief.
    const int ThievesCoolTime = 20 * 60;

    public static void Register(GameServer server)
    {
        server.AccountCreated += account => account.State["thieves"] = new JsonArray();

        server.Handle("arena.php/GetThieves", req =>
        {
            var thieves = new JsonArray();
            foreach (JsonNode row in req.Account.State["thieves"].AsArray())
            {
                JsonObject thief = row.DeepClone().AsObject();
                thief.Remove("FleeAt");
                thief["FleeTime"] = Battle.Int(row["FleeAt"]) - Now;
                thieves.Add(thief);
            }
            return GameServer.Ok(new JsonObject { ["Thieves"] = thieves, ["Countdown"] = ThievesCoolLeft(req.Account) });
        });

        server.Handle("arena.php/ThievesFight", req =>
        {
            Account account = req.Account;
            JsonNode thief = Battle.Find(account.State["thieves"], "UserThievesId", req.Field("UserThievesId"));
            if (thief == null) return GameServer.Error("No such thief.");
            if (Battle.Int(thief["Status"]) == 2 || Battle.Int(thief["FleeAt"]) <= Now) return GameServer.Error("This thief is gone.");
            if (ThievesCoolLeft(account) > 0) return GameServer.Error("You need a rest before the next fight.");
            JsonNode kind = server.World["thieves"].AsArray().First(t => Battle.Int(t["Type"]) == Battle.Int(thief["Type"])
                && t["TypeId"].ToString() == thief["TypeId"].ToString());
            JsonObject foe = Battle.Npc(server, (string)kind["Name"], thief["Avatar"].ToString(), Battle.Int(thief["TypeId"]),
                kind["CardList"]?.ToString(), kind["RuneList"]?.ToString());
            foe["HP"] = Battle.Int(thief["HP"]);
            Fight fight = Battle.Start(server, Battle.Fighter(server, account), foe, false);
            thief["HP"] = fight.Win == 1 ? 0 : fight.Def.Hp;
            thief["Round"] = Battle.Int(thief["Round"]) + 1;
            thief["LastAttackerName"] = account.User["NickName"]?.DeepClone();
            account.State["thievesCoolUntil"] = Now + ThievesCoolTime;
            Battle.Grant(server, account, "Coins_" + kind["Coins"]);
            Battle.Grant(server, account, "Exp_" + kind["Exp"]);
            JsonObject user = account.User;
            var ext = new JsonObject
            {
                ["Award"] = new JsonObject { ["Coins"] = Battle.Int(kind["Coins"]), ["Exp"] = Battle.Int(kind["Exp"]) },
                ["User"] = new JsonObject
                {
                    ["Exp"] = user["Exp"].DeepClone(), ["PrevExp"] = user["PrevExp"].DeepClone(),
                    ["NextExp"] = user["NextExp"].DeepClone(), ["Level"] = user["Level"].DeepClone(),
                },
            };
            JsonObject answer = Battle.Answer(fight, fight.Rounds, ext);
            if (fight.Win == 1)
            {
                thief["Status"] = 2;
                foreach (JsonNode card in kind["AwardCards"].AsArray()) Battle.Grant(server, account, "Card_" + card);
                JsonObject chips = (account.State["chips"] ??= new JsonObject()).AsObject();
                foreach (JsonNode chip in kind["AwardChips"].AsArray())
                    chips[chip["ChipId"].ToString()] = Battle.Int(chips[chip["ChipId"].ToString()]) + Battle.Int(chip["Num"]);
                answer["AwardCards"] = kind["AwardCards"].DeepClone();
                answer["ExtData"]["AwardChips"] = kind["AwardChips"].DeepClone();
            }
            return GameServer.Ok(answer);
        });

        // The cooldown's end for 5 gems a started 10 minutes.
        server.Handle("arena.php/BuyThievesTime", req =>
        {
            int price = (ThievesCoolLeft(req.Account) + 599) / 600 * 5;
            if (Battle.Int(req.Field("Cash")) < price) return GameServer.Error("The price has changed.");
            return Buy(req.Account, price, () => req.Account.State["thievesCoolUntil"] = 0);
        });

        JsonNode rules = server.World["arena"];
        int cooldown = Battle.Int(rules["Cooldown"]);
        var plays = new Dictionary<string, Play>();
        bool seeded = false;
        void Handle(string key, Func<Request, JsonNode> handler) => server.Handle("arena.php/" + key, req =>
        {
            if (!seeded)
            {
                seeded = true;
                foreach (JsonNode seed in rules["players"].AsArray()) Seed(server, seed);
            }
            Rank(server, req.Account);
            return handler(req);
        });

        Handle("GetCompetitors", req => GameServer.Ok(new JsonObject
        {
            ["Competitors"] = Rows(server, server.Accounts.Values.Where(a => a != req.Account && !string.IsNullOrEmpty((string)a.User["NickName"]))
                .OrderBy(a => Rank(server, a)).Take(10), true),
            ["Countdown"] = Left(req.Account, "FreeTime"),
        }));

        // A free fight's end: both records, and off the cooldown a chip from a foe carrying one and the cooldown.
        JsonNode FreeEnd(Fight fight, Play play)
        {
            if (fight.Win == 0) return null;
            Record(play.Player, play.Foe, 1, fight);
            var ext = new JsonObject();
            JsonNode arena = play.Player.State["arena"];
            if (!play.Chip) return ext;
            arena["FreeTime"] = Now + cooldown;
            if (fight.Win == 1 && Chip(play.Foe))
            {
                arena["Chips"] = Battle.Int(arena["Chips"]) + Battle.Int(rules["Chip"]);
                ext["Award"] = new JsonObject { ["Chip"] = Battle.Int(rules["Chip"]) };
            }
            return ext;
        }

        Handle("FreeFight", req =>
        {
            if (!server.Accounts.TryGetValue(req.Field("Competitor") ?? "", out Account foe) || foe == req.Account)
                return GameServer.Error("No such player.");
            Rank(server, foe);
            var play = new Play { Player = req.Account, Foe = foe, Chip = req.Field("NoChip") != "1" && Left(req.Account, "FreeTime") == 0 };
            Fight fight = Battle.Start(server, Battle.Fighter(server, req.Account), Defender(server, foe), req.Field("isManual") == "1");
            if (fight.Win == 0) plays[fight.Id] = play;
            return GameServer.Ok(Battle.Answer(fight, fight.Rounds, FreeEnd(fight, play)));
        });

        Handle("FreeFightManual", req =>
        {
            Fight fight = Battle.Get(req.Field("battleid"));
            if (fight == null || !plays.TryGetValue(fight.Id, out Play play) || play.Player != req.Account)
                return GameServer.Error("No such battle.");
            JsonArray rounds = Battle.Go(fight, req.Field("stage"), req.Field("manual") == "1");
            if (fight.Win != 0) plays.Remove(fight.Id);
            return GameServer.Ok(Battle.Answer(fight, rounds, FreeEnd(fight, play)));
        });

        Handle("GetRankCompetitors", req =>
        {
            int rank = Rank(server, req.Account);
            return GameServer.Ok(new JsonObject
            {
                ["Competitors"] = Rows(server, Ladder(server).Where(a => Rank(server, a) < rank).TakeLast(10), false),
                ["Countdown"] = Left(req.Account, "RankTime"), ["Cash"] = Battle.Int(rules["TryCash"]), ["Rank"] = rank,
            });
        });

        // The whole fight at once; won against a place above, the two swap places.
        Handle("RankFight", req =>
        {
            JsonObject user = req.Account.User;
            if (Battle.Int(user["RankTimes"]) <= 0) return GameServer.Error("You have no rank battles left today.");
            if (Left(req.Account, "RankTime") > 0) return GameServer.Error("Rank battles are cooling down.");
            int rank = Rank(server, req.Account);
            Account foe = Ladder(server).FirstOrDefault(a => Rank(server, a).ToString() == req.Field("CompetitorRank"));
            if (foe == null || foe == req.Account) return GameServer.Error("No such player.");
            Fight fight = Battle.Start(server, Battle.Fighter(server, req.Account), Defender(server, foe), false);
            bool win = fight.Win == 1;
            Record(req.Account, foe, 2, fight);
            if (win && Rank(server, foe) < rank)
            {
                req.Account.State["arena"]["Rank"] = Rank(server, foe);
                foe.State["arena"]["Rank"] = rank;
            }
            user["RankTimes"] = (Battle.Int(user["RankTimes"]) - 1).ToString();
            if (Battle.Int(user["VipLevel"]) < 5) req.Account.State["arena"]["RankTime"] = Now + cooldown;
            var award = new JsonObject { ["Coins"] = 0, ["Exp"] = 0 };
            foreach (JsonNode bonus in rules[win ? "RankWin" : "RankLose"].AsArray())
            {
                Battle.Grant(server, req.Account, bonus.ToString());
                string[] part = bonus.ToString().Split('_');
                award[part[0]] = Battle.Int(award[part[0]]) + int.Parse(part[1]);
            }
            var ext = new JsonObject
            {
                ["Award"] = award,
                ["User"] = new JsonObject
                {
                    ["Level"] = user["Level"].DeepClone(), ["Exp"] = user["Exp"].DeepClone(),
                    ["PrevExp"] = user["PrevExp"].DeepClone(), ["NextExp"] = user["NextExp"].DeepClone(),
                },
            };
            return GameServer.Ok(Battle.Answer(fight, fight.Rounds, ext));
        });

        Handle("BuyFreeTime", req => Buy(req.Account, (Left(req.Account, "FreeTime") + 59) / 60 * 5, () => req.Account.State["arena"]["FreeTime"] = 0));

        Handle("BuyTime", req => Buy(req.Account, (Left(req.Account, "RankTime") + 59) / 60, () => req.Account.State["arena"]["RankTime"] = 0));

        Handle("BuyRankTime", req => Buy(req.Account, Battle.Int(rules["TryCash"]),
            () => req.Account.User["RankTimes"] = (Battle.Int(req.Account.User["RankTimes"]) + 1).ToString()));

        // Amount places around the player's own.
        Handle("GetRank", req =>
        {
            int amount = Battle.Int(req.Field("Amount"));
            int start = Math.Max(1, Rank(server, req.Account) - amount / 2);
            return GameServer.Ok(new JsonObject { ["Competitors"] = Rows(server, Ladder(server).Skip(start - 1).Take(amount), false) });
        });

        Handle("GetRankUsers", req => GameServer.Ok(new JsonObject
        {
            ["Competitors"] = Rows(server, Ladder(server).Skip(Math.Max(1, Battle.Int(req.Field("StartRank"))) - 1).Take(Battle.Int(req.Field("Amount"))), false),
        }));
    }

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    // world.json's arena player: an account with its level, record, chip and a default deck of "id_level" cards.
    static void Seed(GameServer server, JsonNode seed)
    {
        Account player = server.NewAccount();
        foreach (string field in new[] { "NickName", "Level", "Avatar", "Sex", "Win", "Lose" })
            player.User[field] = seed[field].ToString();
        player.User["HP"] = Battle.HeroHP(server, Battle.Int(seed["Level"]));
        var cards = new JsonArray();
        foreach (string card in seed["Cards"].ToString().Split(','))
            cards.Add(new JsonObject
            {
                ["UserCardId"] = (cards.Count + 1).ToString(), ["CardId"] = card.Split('_')[0], ["Level"] = int.Parse(card.Split('_')[1]),
                ["Exp"] = 0, ["Evolution"] = 0, ["WashTime"] = 0, ["SkillNew"] = "",
            });
        player.State["cards"] = cards;
        player.State["runes"] = new JsonArray();
        player.State["decks"] = new JsonArray(new JsonObject
        {
            ["GroupId"] = "1", ["Type"] = 0, ["Cards"] = new JsonArray(cards.Select(c => (JsonNode)c["UserCardId"].ToString()).ToArray()), ["Runes"] = new JsonArray(),
        });
        player.User["DefaultGroupId"] = "1";
        Rank(server, player);
        player.State["arena"]["Chip"] = seed["Chip"].GetValue<bool>();
    }

    // An account's place on the ladder; one new to the arena joins at the bottom.
    static int Rank(GameServer server, Account account)
    {
        JsonNode arena = account.State["arena"] ??= new JsonObject();
        if (arena["Rank"] == null) arena["Rank"] = server.Accounts.Values.Count(a => a.State["arena"]?["Rank"] != null) + 1;
        return Battle.Int(arena["Rank"]);
    }

    static IEnumerable<Account> Ladder(GameServer server) =>
        server.Accounts.Values.Where(a => a.State["arena"]?["Rank"] != null).OrderBy(a => Rank(server, a)).ToList();

    // Each world.json "thiefFind" Every-th won stage fight finds its thief (Type, TypeId: its level and hero's HP, fleeing
    // FleeTime seconds later) when the account has none alive, listed first; NickName, Avatar and Sex are the finder's.
    // The chat tells the player.
    public static void FindThief(GameServer server, Account account)
    {
        JsonNode find = server.World["thiefFind"];
        JsonArray thieves = account.State["thieves"].AsArray();
        if (account.State["stageWins"].AsArray().Count % Battle.Int(find["Every"]) != 0
            || thieves.Any(t => Battle.Int(t["Status"]) != 2 && Battle.Int(t["FleeAt"]) > Now)) return;
        int hp = Battle.HeroHP(server, Battle.Int(find["TypeId"]));
        thieves.Insert(0, new JsonObject
        {
            ["UserThievesId"] = (thieves.Count + 1).ToString(), ["Type"] = Battle.Int(find["Type"]), ["TypeId"] = find["TypeId"].ToString(),
            ["HP"] = hp, ["HPMax"] = hp, ["Round"] = 0, ["NickName"] = account.User["NickName"].DeepClone(), ["LastAttackerName"] = "",
            ["Avatar"] = account.User["Avatar"].DeepClone(), ["Sex"] = account.User["Sex"].DeepClone(), ["Status"] = 0,
            ["FleeAt"] = Now + Battle.Int(find["FleeTime"]),
        });
        server.Chat.Push(113, account.Uid, 100, "thieve");
    }

    // Seconds left of a cooldown.
    static int Left(Account account, string cooldown) => (int)Math.Max(0, Battle.Int(account.State["arena"][cooldown]) - Now);

    // The foe's side: its defence deck, else its default one.
    static JsonObject Defender(GameServer server, Account foe) => Battle.Fighter(server, foe, "def",
        foe.State["decks"]?.AsArray().FirstOrDefault(d => Battle.Int(d["Type"]) == 1));

    // A fight ended counts in both sides' Win or Lose and is kept for both (State "arenaFights" {Uid: the foe, Type: 1
    // free, 2 rank, Time, IsWin, BattleId}), its replay among the player's State "replays" (mapstage.php GetReplay).
    static void Record(Account player, Account foe, int type, Fight fight)
    {
        ((player.State["replays"] ??= new JsonObject()).AsObject())[fight.Id] = Battle.Answer(fight, fight.Rounds, null);
        foreach (var (account, other, win) in new[] { (player, foe, fight.Win == 1), (foe, player, fight.Win != 1) })
        {
            account.User[win ? "Win" : "Lose"] = (Battle.Int(account.User[win ? "Win" : "Lose"]) + 1).ToString();
            ((account.State["arenaFights"] ??= new JsonArray()).AsArray()).Add(new JsonObject
            {
                ["Uid"] = other.Uid, ["Type"] = type, ["Time"] = Now, ["IsWin"] = win, ["BattleId"] = fight.Id,
            });
        }
    }

    static JsonNode Buy(Account account, int cash, Action bought)
    {
        if (Battle.Int(account.User["Cash"]) < cash) return GameServer.Error("You don't have enough gems.");
        account.User["Cash"] = (Battle.Int(account.User["Cash"]) - cash).ToString();
        bought();
        return GameServer.Ok(new JsonObject { ["Cash"] = cash });
    }

    static int ThievesCoolLeft(Account account) => (int)Math.Max(0, Battle.Int(account.State["thievesCoolUntil"]) - Now);

    static bool Chip(Account account) => account.State["arena"]["Chip"]?.GetValue<bool>() == true;

    static JsonArray Rows(GameServer server, IEnumerable<Account> accounts, bool chip)
    {
        var rows = new JsonArray();
        foreach (Account a in accounts)
        {
            var row = new JsonObject { ["Uid"] = a.Uid, ["Rank"] = Rank(server, a) };
            foreach (string field in new[] { "NickName", "Level", "Win", "Lose", "Avatar", "Sex" })
                row[field] = a.User[field]?.ToString() ?? "0";
            if (chip) row["Chip"] = Chip(a);
            rows.Add(row);
        }
        return rows;
    }
}
