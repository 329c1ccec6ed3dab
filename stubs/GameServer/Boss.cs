// Stand-in game server, boss war (boss.php): one boss for all, world.json's "boss" (BossHp, BossCurrentHp: its HP left,
// full when not given; it flees BossFleeTime seconds after the server starts, and the war is over: GetBoss refuses),
// GetUserinfo's Boss 1 while it lives.
// A fight is fought when asked (Fight): the player's default deck against the boss's card at level 10, the boss's HP
// for its hero's; the HP it takes is the player's honour, the boss's Coins and Exp are paid, then the fighter waits
// FightCoolTime seconds. GetStatus says it is done (2) and GetFightData hands it over. Per account: State["bossHonor"],
// State["bossCoolUntil"] (unix seconds), State["bossFight"] (a fight's answer not yet handed over).
using System.Text.Json.Nodes;

namespace StandInServers;

static class Boss
{
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static void Register(GameServer server)
    {
        JsonObject boss = server.World["boss"].AsObject();
        long start = Now;
        long FleeLeft() => Math.Max(0, start + Battle.Int(boss["BossFleeTime"]) - Now);
        int Hp() => boss["BossCurrentHp"] == null ? Battle.Int(boss["BossHp"]) : Battle.Int(boss["BossCurrentHp"]);
        bool Alive() => Hp() > 0 && FleeLeft() > 0;
        // GetUserinfo's Boss of every player follows the boss.
        void Tell()
        {
            foreach (Account account in server.Accounts.Values) account.User["Boss"] = Alive() ? 1 : 0;
        }
        int CoolLeft(Account account) => (int)Math.Max(0, Battle.Int(account.State["bossCoolUntil"]) - Now);

        server.AccountCreated += account => account.User["Boss"] = Alive() ? 1 : 0;

        server.Handle("boss.php/GetBoss", req =>
        {
            Tell();
            if (FleeLeft() == 0) return GameServer.Error("The boss war is over.");
            return GameServer.Ok(new JsonObject
            {
                ["Boss"] = new JsonObject
                {
                    ["BossHp"] = boss["BossHp"].DeepClone(), ["BossCurrentHp"] = Hp(),
                    ["BossCardId"] = boss["BossCardId"].DeepClone(), ["FeebleCardId"] = boss["FeebleCardId"].DeepClone(),
                    ["RankAwards"] = boss["RankAwards"].DeepClone(), ["WinAward"] = boss["WinAward"].DeepClone(),
                    ["HonorAwards"] = boss["HonorAwards"].DeepClone(),
                },
                ["MyHonor"] = Battle.Int(req.Account.State["bossHonor"]),
                ["CanFightTime"] = CoolLeft(req.Account),
                ["BossFleeTime"] = FleeLeft(),
            });
        });

        server.Handle("boss.php/Fight", req =>
        {
            Account account = req.Account;
            if (account.State["bossFight"] != null || CoolLeft(account) > 0) return Refused("You are already in this fight.");
            if (!Alive()) return GameServer.Error("The boss is gone.");
            string cardId = boss["BossCardId"].ToString();
            JsonObject foe = Battle.Npc(server, (string)Battle.Find(server.World["cards"], "CardId", cardId)["CardName"], cardId, 10, cardId + "_10", null);
            int hp = Hp();
            foe["HP"] = hp;
            Fight fight = Battle.Start(server, Battle.Fighter(server, account), foe, false);
            int honor = hp - fight.Def.Hp;
            boss["BossCurrentHp"] = fight.Def.Hp;
            Tell();
            account.State["bossHonor"] = Battle.Int(account.State["bossHonor"]) + honor;
            account.State["bossCoolUntil"] = Now + Battle.Int(boss["FightCoolTime"]);
            Battle.Grant(server, account, "Coins_" + boss["Coins"]);
            Battle.Grant(server, account, "Exp_" + boss["Exp"]);
            JsonObject user = account.User;
            account.State["bossFight"] = Battle.Answer(fight, fight.Rounds, new JsonObject
            {
                ["Award"] = new JsonObject { ["Coins"] = Battle.Int(boss["Coins"]), ["Exp"] = Battle.Int(boss["Exp"]), ["Honor"] = honor },
                ["User"] = new JsonObject
                {
                    ["Exp"] = user["Exp"].DeepClone(), ["PrevExp"] = user["PrevExp"].DeepClone(),
                    ["NextExp"] = user["NextExp"].DeepClone(), ["Level"] = user["Level"].DeepClone(),
                },
            });
            return GameServer.Ok(new JsonObject { ["CanFightTime"] = CoolLeft(account) });
        });

        server.Handle("boss.php/GetStatus", req => GameServer.Ok(new JsonObject { ["Status"] = req.Account.State["bossFight"] != null ? 2 : 0 }));

        server.Handle("boss.php/GetFightData", req =>
        {
            JsonNode answer = req.Account.State["bossFight"];
            if (answer == null) return GameServer.Error("No fight to show.");
            req.Account.State.Remove("bossFight");
            return GameServer.Ok(answer);
        });

        // The players who have fought, by honour; Rank: mine (0 before my first fight).
        server.Handle("boss.php/GetRanks", req =>
        {
            List<Account> ranked = server.Accounts.Values.Where(a => Battle.Int(a.State["bossHonor"]) > 0)
                .OrderByDescending(a => Battle.Int(a.State["bossHonor"])).ToList();
            int start = Math.Max(1, Battle.Int(req.Field("StartRank")));
            var rows = new JsonArray();
            foreach (Account a in ranked.Skip(start - 1).Take(Battle.Int(req.Field("Amount"))))
            {
                rows.Add(new JsonObject
                {
                    ["Uid"] = a.Uid, ["NickName"] = a.User["NickName"]?.DeepClone(), ["Level"] = a.User["Level"]?.DeepClone(),
                    ["Rank"] = ranked.IndexOf(a) + 1, ["Sex"] = a.User["Sex"]?.DeepClone(), ["Avatar"] = a.User["Avatar"]?.DeepClone(),
                    ["Honor"] = Battle.Int(a.State["bossHonor"]),
                });
            }
            return GameServer.Ok(new JsonObject { ["RankUsers"] = rows, ["Rank"] = ranked.IndexOf(req.Account) + 1 });
        });

        // The cooldown's end for 10 gems a started minute.
        server.Handle("boss.php/BuyTime", req =>
        {
            if (!Alive()) return Refused("The boss is gone.");
            int price = (CoolLeft(req.Account) + 59) / 60 * 10;
            if (Battle.Int(req.Field("Cash")) < price) return GameServer.Error("The price has changed.");
            if (Battle.Int(req.Account.User["Cash"]) < price) return GameServer.Error("You don't have enough gems.");
            req.Account.User["Cash"] = Battle.Int(req.Account.User["Cash"]) - price;
            req.Account.State["bossCoolUntil"] = 0;
            return GameServer.Ok(new JsonObject { ["Cash"] = price });
        });
    }

    // A refusal of type 7: a fight waits (or the cooldown runs), or the boss is gone.
    static JsonNode Refused(string message)
    {
        JsonNode answer = GameServer.Error(message);
        answer["type"] = 7;
        return answer;
    }
}
