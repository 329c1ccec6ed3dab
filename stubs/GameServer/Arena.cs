// Stand-in game server, the arena (arena.php): the thieves the player has met (State["thieves"], none at first), rows
// {UserThievesId, Type (1 mystic), TypeId, HP, HPMax, Round, NickName (the finder), LastAttackerName, Avatar, Sex,
// Status (2 caught), FleeAt (unix seconds)}. A thief fights with world.json's "thieves" entry of its Type and TypeId
// (Name, CardList, RuneList), its HP for its hero's; each fight pays the entry's Coins and Exp and starts the player's
// cooldown (State["thievesCoolUntil"]); a won fight catches it and gives the entry's AwardCards and AwardChips
// (State["chips"] {CardId: number}).
using System.Text.Json.Nodes;

namespace StandInServers;

static class Arena
{
    // The wait after a fight with a thief.
    const int ThievesCoolTime = 20 * 60;

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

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
            if (Battle.Int(req.Account.User["Cash"]) < price) return GameServer.Error("You don't have enough gems.");
            req.Account.User["Cash"] = Battle.Int(req.Account.User["Cash"]) - price;
            req.Account.State["thievesCoolUntil"] = 0;
            return GameServer.Ok(new JsonObject { ["Cash"] = price });
        });
    }

    static int ThievesCoolLeft(Account account) => (int)Math.Max(0, Battle.Int(account.State["thievesCoolUntil"]) - Now);
}
