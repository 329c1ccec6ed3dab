// Stand-in game server, campaign: mapstage.php (the player's stages, stage battles, counter-attacks, map awards, other
// players' kept wins and their replays) and weixinshare.php. Per account: State "stages" [{MapStageDetailId,
// MapStageId, FinishedStage (stars), CounterAttackTime}], "stageWins" [{MapStageDetailId, BattleId}], "replays"
// {BattleId: answer}, "awardClear" [MapStageId], "shared"; stages and levels from world.json "maps". A stage whose last
// level is won is counter-attacked world.json "counterAttackDelay" seconds later.
using System.Text.Json.Nodes;

namespace StandInServers;

static class MapStage
{
    class Play
    {
        public string Uid, StageId;
        public int Level;
        public bool Counter;
    }

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static void Register(GameServer server)
    {
        var plays = new Dictionary<string, Play>();

        server.Handle("mapstage.php/GetUserMapStages", req => GameServer.Ok(Stages(req.Account).DeepClone()));

        server.Handle("mapstage.php/EditUserMapStages", req =>
        {
            string id = req.Field("MapStageDetailId");
            JsonNode stage = Stage(server, id);
            if (stage == null) return GameServer.Error("No such stage.");
            JsonNode mine = Battle.Find(Stages(req.Account), "MapStageDetailId", id);
            var play = new Play { Uid = req.Account.Uid, StageId = id, Level = Battle.Int(mine?["FinishedStage"]) };
            int counterTime = Battle.Int(mine?["CounterAttackTime"]);
            JsonArray levels = stage["Levels"].AsArray();
            if (counterTime > 0 && counterTime <= Now)
            {
                play.Counter = true;
                play.Level = levels.Count - 1;
            }
            else if (play.Level >= levels.Count)
            {
                return GameServer.Error("This stage is finished.");
            }
            JsonNode level = levels[play.Level];
            if (!play.Counter)
            {
                int energy = Battle.Int(req.Account.User["Energy"]) - Battle.Int(level["EnergyExpend"]);
                if (energy < 0) return GameServer.Error("Not enough energy.");
                req.Account.User["Energy"] = energy;
            }
            JsonObject foe = Battle.Npc(server, (string)stage["FightName"], stage["FightImg"].ToString(),
                Battle.Int(level["HeroLevel"]), level["CardList"]?.ToString(), level["RuneList"]?.ToString());
            Fight fight = Battle.Start(server, Battle.Fighter(server, req.Account), foe, req.Field("isManual") == "1");
            if (fight.Win == 0) plays[fight.Id] = play;
            return GameServer.Ok(Battle.Answer(fight, fight.Rounds, End(server, req.Account, fight, play, level)));
        });

        server.Handle("mapstage.php/Battle", req =>
        {
            Fight fight = Battle.Get(req.Field("battleid"));
            if (fight == null || !plays.TryGetValue(fight.Id, out Play play) || play.Uid != req.Account.Uid)
                return GameServer.Error("No such battle.");
            JsonArray rounds = Battle.Go(fight, req.Field("stage"), req.Field("isManual") == "1");
            JsonNode level = Stage(server, play.StageId)["Levels"][play.Level];
            if (fight.Win != 0) plays.Remove(fight.Id);
            return GameServer.Ok(Battle.Answer(fight, rounds, End(server, req.Account, fight, play, level)));
        });

        // Clears every passed counter-attack; pays the last level's coins and exp of each.
        server.Handle("mapstage.php/ClearMonster", req =>
        {
            int coins = 0, exp = 0;
            foreach (JsonNode mine in Stages(req.Account))
            {
                int time = Battle.Int(mine["CounterAttackTime"]);
                if (time <= 0 || time > Now) continue;
                mine["CounterAttackTime"] = 0;
                JsonArray levels = Stage(server, mine["MapStageDetailId"].ToString())["Levels"].AsArray();
                foreach (string bonus in List(levels[levels.Count - 1]["BonusWin"]))
                {
                    coins += bonus.StartsWith("Coins_") ? int.Parse(bonus.Split('_')[1]) : 0;
                    exp += bonus.StartsWith("Exp_") ? int.Parse(bonus.Split('_')[1]) : 0;
                }
            }
            Battle.Grant(server, req.Account, "Coins_" + coins);
            Battle.Grant(server, req.Account, "Exp_" + exp);
            return GameServer.Ok(new JsonObject { ["Coins"] = coins, ["Exp"] = exp });
        });

        // A map whose boss stage is won fills the energy up, once.
        server.Handle("mapstage.php/AwardClear", req =>
        {
            string id = req.Field("MapStageId");
            JsonNode map = Battle.Find(server.World["maps"], "MapStageId", id);
            JsonNode boss = map?["MapStageDetails"].AsArray().FirstOrDefault(s => Battle.Int(s["Type"]) == 2);
            JsonArray awarded = (req.Account.State["awardClear"] ??= new JsonArray()).AsArray();
            if (boss == null || Battle.Int(Battle.Find(Stages(req.Account), "MapStageDetailId", boss["MapStageDetailId"].ToString())?["FinishedStage"]) == 0
                || awarded.Any(a => a.ToString() == id))
                return GameServer.Error("No award for this map.");
            awarded.Add(id);
            req.Account.User["Energy"] = Battle.Int(req.Account.User["EnergyMax"]);
            return GameServer.Ok(null);
        });

        // Other players' kept wins on a stage, each with the address of its replay.
        server.Handle("mapstage.php/GetStrategy", req =>
        {
            var rows = new JsonArray();
            foreach (Account other in server.Accounts.Values.Where(a => a != req.Account))
                foreach (JsonNode win in (other.State["stageWins"]?.AsArray() ?? new JsonArray())
                    .Where(w => w["MapStageDetailId"].ToString() == req.Field("MapStageDetailId")))
                    rows.Add(new JsonObject
                    {
                        ["NickName"] = other.User["NickName"]?.DeepClone(), ["Level"] = other.User["Level"]?.DeepClone(),
                        ["Url"] = server.Url + "mapstage.php?do=GetReplay&BattleId=" + win["BattleId"],
                    });
            return GameServer.Ok(rows);
        });

        server.Handle("mapstage.php/GetReplay", req =>
        {
            JsonNode replay = server.Accounts.Values.Select(a => a.State["replays"]?[req.Field("BattleId") ?? ""]).FirstOrDefault(r => r != null);
            return replay == null ? GameServer.Error("No such replay.") : GameServer.Ok(replay.DeepClone());
        });

        server.Handle("weixinshare.php", req => GameServer.Ok(req.Account.State["shared"] != null));

        server.Handle("weixinshare.php/SetShare", req =>
        {
            req.Account.State["shared"] = true;
            return GameServer.Ok(true);
        });
    }

    static JsonArray Stages(Account account) => (account.State["stages"] ??= new JsonArray()).AsArray();

    static JsonNode Stage(GameServer server, string id) => server.World["maps"].AsArray()
        .SelectMany(m => m["MapStageDetails"].AsArray()).FirstOrDefault(s => s["MapStageDetailId"].ToString() == id);

    static IEnumerable<string> List(JsonNode bonus) =>
        (bonus?.ToString() ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    // A finished fight's ExtData: a win adds the level's star (a counter-attack's clears it), the level's bonuses are
    // granted and the win is kept with its replay.
    static JsonNode End(GameServer server, Account account, Fight fight, Play play, JsonNode level)
    {
        if (fight.Win == 0) return null;
        bool win = fight.Win == 1;
        var ext = new JsonObject { ["StarUp"] = win && !play.Counter ? 1 : 0 };
        var bonus = new JsonArray();
        var first = new JsonArray();
        var added = new JsonArray();
        foreach (string b in List(level[win ? "BonusWin" : "BonusLose"])) bonus.Add(b);
        if (win)
        {
            JsonNode mine = Battle.Find(Stages(account), "MapStageDetailId", play.StageId);
            if (mine == null)
            {
                Stages(account).Add(mine = new JsonObject
                {
                    ["MapStageDetailId"] = play.StageId, ["MapStageId"] = Stage(server, play.StageId)["MapStageId"].ToString(),
                    ["FinishedStage"] = 0, ["CounterAttackTime"] = 0,
                });
            }
            if (play.Counter)
            {
                mine["CounterAttackTime"] = 0;
            }
            else
            {
                mine["FinishedStage"] = play.Level + 1;
                if (play.Level + 1 == Stage(server, play.StageId)["Levels"].AsArray().Count)
                    mine["CounterAttackTime"] = Now + Battle.Int(server.World["counterAttackDelay"]);
                foreach (string b in List(level["FirstBonusWin"])) first.Add(b);
                foreach (string b in List(level["AddedBonus"])) added.Add(b);
            }
            ((account.State["stageWins"] ??= new JsonArray()).AsArray()).Add(new JsonObject
            {
                ["MapStageDetailId"] = play.StageId, ["BattleId"] = fight.Id,
            });
            Arena.FindThief(server, account);
            var replay = Battle.Answer(fight, fight.Rounds, null);
            ((account.State["replays"] ??= new JsonObject()).AsObject())[fight.Id] = replay;
        }
        foreach (JsonNode b in bonus.Concat(first).Concat(added)) Battle.Grant(server, account, b.ToString());
        ext["Exp"] = account.User["Exp"]?.DeepClone();
        ext["PrevExp"] = account.User["PrevExp"]?.DeepClone();
        ext["NextExp"] = account.User["NextExp"]?.DeepClone();
        ext["UserLevel"] = account.User["Level"]?.DeepClone();
        ext["Bonus"] = bonus;
        ext["FirstBonusWin"] = first;
        ext["addBonus"] = added;
        return ext;
    }
}
