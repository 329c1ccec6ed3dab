// Stand-in game server, the mazes (maze.php): a map's maze stage (world.json "maps": its MazeCount floors) and the
// mystic maze ("100"), each floor an 8x4 board made once per account: walls round a random spanning tree of the cells
// (every cell reachable, the corner braziers and both stairs on its ends), chests, monsters, down- and up-stairs.
// Winning a fight takes the cell's item (the up-stairs: the floor is finished); the top floor finished clears the maze.
// world.json "maze": BoxNum, MonsterNum, Energy (a fight's), Foes {item: its side and award}, Clear (the clear award),
// Mystic {MazeCount, OpenTime, AddTime (s), BuyTimes, Cash}. The mystic maze opens for OpenTime once maps 2-8's mazes
// are all cleared; when that time is out, those mazes and the mystic one start again. Per account State["maze"]
// {map id: {layer: {IsFinish, WallRows, WallCols, Items}}}, State["mystic"] {openUntil, restTime}.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Maze
{
    const string Mystic = "100";
    static readonly string[] s_subMazes = { "2", "3", "4", "5", "6", "7", "8" };

    class Play
    {
        public string Uid, MapId;
        public int Layer, Index;
    }

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static void Register(GameServer server)
    {
        JsonObject world = server.World["maze"].AsObject();
        var plays = new Dictionary<string, Play>();

        server.Handle("maze.php/Info", req => Info(server, req.Account, req.Field("MapStageId"), Battle.Int(req.Field("Layer"))));

        server.Handle("maze.php/MysticMazeInfo", req => Open(req.Account, world) <= 0
            ? GameServer.Error("The mystic maze is closed.") : Info(server, req.Account, Mystic, Battle.Int(req.Field("Layer"))));

        server.Handle("maze.php/Battle", req =>
        {
            string mapId = req.Field("MapStageId");
            int layer = Battle.Int(req.Field("Layer")), index = Battle.Int(req.Field("ItemIndex"));
            JsonNode floor = Floors(req.Account, mapId)[layer.ToString()];
            int item = floor == null || index < 0 || index >= 32 ? 0 : Battle.Int(floor["Items"][index]);
            if (item != 2 && item != 3 && !(item == 5 && !(bool)floor["IsFinish"]))
                return GameServer.Error("Nothing to fight there.");
            int energy = Battle.Int(req.Account.User["Energy"]) - Battle.Int(world["Energy"]);
            if (energy < 0) return GameServer.Error("Not enough energy.");
            req.Account.User["Energy"] = energy;
            JsonNode foe = world["Foes"][item.ToString()];
            Fight fight = Battle.Start(server, Battle.Fighter(server, req.Account), Battle.Npc(server, (string)foe["FightName"],
                foe["FightImg"].ToString(), Battle.Int(foe["HeroLevel"]), (string)foe["CardList"], (string)foe["RuneList"]), req.Field("manual") == "1");
            var play = new Play { Uid = req.Account.Uid, MapId = mapId, Layer = layer, Index = index };
            if (fight.Win == 0) plays[fight.Id] = play;
            return GameServer.Ok(Battle.Answer(fight, fight.Rounds, End(server, world, req.Account, fight, play)));
        });

        server.Handle("maze.php/ManualBattle", req =>
        {
            Fight fight = Battle.Get(req.Field("battleid"));
            if (fight == null || !plays.TryGetValue(fight.Id, out Play play) || play.Uid != req.Account.Uid)
                return GameServer.Error("No such battle.");
            JsonArray rounds = Battle.Go(fight, req.Field("stage"), req.Field("manual") == "1");
            if (fight.Win != 0) plays.Remove(fight.Id);
            return GameServer.Ok(Battle.Answer(fight, rounds, End(server, world, req.Account, fight, play)));
        });

        server.Handle("maze.php/ShowMysticMaze", req =>
        {
            JsonObject mystic = MysticState(req.Account, world);
            var sub = new JsonObject();
            foreach (string id in s_subMazes) sub[id] = Cleared(server, req.Account, id) ? 1 : 0;
            long open = Open(req.Account, world);
            JsonObject floors = Floors(req.Account, Mystic);
            int total = Battle.Int(world["Mystic"]["MazeCount"]);
            int layer = Math.Min(total, 1 + floors.Count(f => (bool)f.Value["IsFinish"]));
            return GameServer.Ok(new JsonObject
            {
                ["subMazeInfo"] = sub, ["expire"] = Math.Max(0, open), ["restTime"] = mystic["restTime"]?.DeepClone(),
                ["cash"] = Battle.Int(world["Mystic"]["Cash"]), ["layer"] = layer, ["addTime"] = Battle.Int(world["Mystic"]["AddTime"]),
            });
        });

        // One more stretch of the mystic maze's time for its price in gems.
        server.Handle("maze.php/BuyTime", req =>
        {
            JsonObject mystic = MysticState(req.Account, world);
            int cash = Battle.Int(world["Mystic"]["Cash"]);
            if (Open(req.Account, world) <= 0) return GameServer.Error("The mystic maze is closed.");
            if (Battle.Int(mystic["restTime"]) <= 0) return GameServer.Error("No more time to buy.");
            if (Battle.Int(req.Account.User["Cash"]) < cash) return GameServer.Error("Not enough gems.");
            req.Account.User["Cash"] = Battle.Int(req.Account.User["Cash"]) - cash;
            mystic["restTime"] = Battle.Int(mystic["restTime"]) - 1;
            mystic["openUntil"] = Battle.Int(mystic["openUntil"]) + Battle.Int(world["Mystic"]["AddTime"]);
            return GameServer.Ok(new JsonObject
            {
                ["restTime"] = mystic["restTime"].DeepClone(), ["cash"] = cash, ["addTime"] = Battle.Int(world["Mystic"]["AddTime"]),
            });
        });
    }

    static JsonObject Floors(Account account, string mapId)
    {
        JsonObject mazes = (account.State["maze"] ??= new JsonObject()).AsObject();
        return (mazes[mapId ?? ""] ??= new JsonObject()).AsObject();
    }

    static int TotalLayer(GameServer server, string mapId) => mapId == Mystic
        ? Battle.Int(server.World["maze"]["Mystic"]["MazeCount"])
        : Battle.Int(Battle.Find(server.World["maps"], "MapStageId", mapId)?["MazeCount"]);

    static bool Cleared(GameServer server, Account account, string mapId) =>
        Floors(account, mapId)[TotalLayer(server, mapId).ToString()]?["IsFinish"]?.GetValue<bool>() == true;

    // The floor as the client reads it, made the first time it is asked for.
    static JsonNode Info(GameServer server, Account account, string mapId, int layer)
    {
        JsonObject world = server.World["maze"].AsObject();
        int total = TotalLayer(server, mapId);
        if (layer < 1 || layer > total) return GameServer.Error("No such floor.");
        JsonObject floors = Floors(account, mapId);
        JsonNode floor = floors[layer.ToString()] ??= NewFloor(world, new Random(int.Parse(account.Uid) * 1000 + int.Parse(mapId) * 10 + layer));
        JsonArray items = floor["Items"].AsArray();
        return GameServer.Ok(new JsonObject
        {
            ["TotalLayer"] = total,
            ["BoxNum"] = Battle.Int(world["BoxNum"]), ["RemainBoxNum"] = items.Count(i => Battle.Int(i) == 2),
            ["MonsterNum"] = Battle.Int(world["MonsterNum"]), ["RemainMonsterNum"] = items.Count(i => Battle.Int(i) == 3),
            ["Map"] = floor.DeepClone(),
        });
    }

    // WallRows[x+7y]: the wall between (x,y) and (x+1,y); WallCols[y+3x]: between (x,y) and (x,y+1); Items[x+8y].
    static JsonObject NewFloor(JsonObject world, Random dice)
    {
        int[] rows, cols;
        List<int> ends;
        do
        {
            rows = Enumerable.Repeat(1, 28).ToArray();
            cols = Enumerable.Repeat(1, 24).ToArray();
            var degree = new int[32];
            var seen = new bool[32];
            seen[0] = seen[31] = true;
            var stack = new Stack<int>();
            stack.Push(1);
            seen[1] = true;
            while (stack.Count > 0)
            {
                int cell = stack.Peek();
                var next = Neighbours(cell).Where(n => !seen[n]).ToList();
                if (next.Count == 0)
                {
                    stack.Pop();
                    continue;
                }
                int to = next[dice.Next(next.Count)];
                Pass(rows, cols, cell, to, degree);
                seen[to] = true;
                stack.Push(to);
            }
            Pass(rows, cols, 0, dice.Next(2) == 0 ? 1 : 8, degree);
            Pass(rows, cols, 31, dice.Next(2) == 0 ? 30 : 23, degree);
            ends = Enumerable.Range(1, 30).Where(c => degree[c] == 1).ToList();
        }
        while (ends.Count < 2);

        var items = Enumerable.Repeat(1, 32).ToArray();
        int down = ends[dice.Next(ends.Count)];
        ends.Remove(down);
        items[down] = 4;
        items[ends[dice.Next(ends.Count)]] = 5;
        var free = Enumerable.Range(1, 30).Where(c => items[c] == 1).OrderBy(c => dice.Next()).ToList();
        for (int i = 0; i < Battle.Int(world["BoxNum"]) + Battle.Int(world["MonsterNum"]); i++)
            items[free[i]] = i < Battle.Int(world["BoxNum"]) ? 2 : 3;
        return new JsonObject
        {
            ["IsFinish"] = false,
            ["WallRows"] = new JsonArray(rows.Select(w => (JsonNode)w).ToArray()),
            ["WallCols"] = new JsonArray(cols.Select(w => (JsonNode)w).ToArray()),
            ["Items"] = new JsonArray(items.Select(i => (JsonNode)i).ToArray()),
        };
    }

    static IEnumerable<int> Neighbours(int cell)
    {
        int x = cell % 8, y = cell / 8;
        if (x > 0) yield return cell - 1;
        if (x < 7) yield return cell + 1;
        if (y > 0) yield return cell - 8;
        if (y < 3) yield return cell + 8;
    }

    // Takes down the wall between two neighbouring cells.
    static void Pass(int[] rows, int[] cols, int a, int b, int[] degree)
    {
        int lo = Math.Min(a, b);
        if (Math.Abs(a - b) == 1) rows[lo % 8 + 7 * (lo / 8)] = 0;
        else cols[lo / 8 + 3 * (lo % 8)] = 0;
        degree[a]++;
        degree[b]++;
    }

    static JsonObject MysticState(Account account, JsonObject world) => (account.State["mystic"] ??= new JsonObject
    {
        ["openUntil"] = 0, ["restTime"] = Battle.Int(world["Mystic"]["BuyTimes"]),
    }).AsObject();

    // Seconds the mystic maze stays open (0: closed). It opens once every sub-maze is cleared; when its time is out,
    // the sub-mazes and the mystic maze start again.
    static long Open(Account account, JsonObject world)
    {
        JsonObject mystic = MysticState(account, world);
        long until = Battle.Int(mystic["openUntil"]);
        if (until > 0 && until <= Now)
        {
            foreach (string id in s_subMazes.Append(Mystic)) Floors(account, id).Clear();
            mystic["openUntil"] = 0;
            mystic["restTime"] = Battle.Int(world["Mystic"]["BuyTimes"]);
            return 0;
        }
        return until > 0 ? until - Now : 0;
    }

    // A finished fight's ExtData: a win takes the cell's item and pays its award, the top floor's stairs the clear.
    static JsonNode End(GameServer server, JsonObject world, Account account, Fight fight, Play play)
    {
        if (fight.Win == 0) return null;
        JsonNode floor = Floors(account, play.MapId)[play.Layer.ToString()];
        int item = Battle.Int(floor["Items"][play.Index]);
        var award = new JsonObject { ["Coins"] = 0, ["Exp"] = 0, ["CardId"] = 0, ["SecondDropCard"] = new JsonArray() };
        var clear = new JsonObject { ["IsClear"] = 0, ["Coins"] = 0, ["CardId"] = 0 };
        var chips = new JsonArray();
        if (fight.Win == 1)
        {
            JsonNode foe = world["Foes"][item.ToString()];
            award["Coins"] = Battle.Int(foe["Coins"]);
            award["Exp"] = Battle.Int(foe["Exp"]);
            award["CardId"] = Battle.Int(foe["CardId"]);
            JsonObject owned = (account.State["chips"] ??= new JsonObject()).AsObject();
            foreach (JsonNode chip in foe["CardChip"].AsArray())
            {
                owned[chip["ChipId"].ToString()] = Battle.Int(owned[chip["ChipId"].ToString()]) + Battle.Int(chip["Num"]);
                chips.Add(chip.DeepClone());
            }
            if (item == 5) floor["IsFinish"] = true;
            else floor["Items"][play.Index] = 1;
            if (item == 5 && play.Layer == TotalLayer(server, play.MapId))
            {
                clear["IsClear"] = 1;
                clear["Coins"] = Battle.Int(world["Clear"]["Coins"]);
                clear["CardId"] = Battle.Int(world["Clear"]["CardId"]);
                if (play.MapId != Mystic && s_subMazes.All(id => Cleared(server, account, id)))
                    MysticState(account, world)["openUntil"] = Now + Battle.Int(world["Mystic"]["OpenTime"]);
            }
            Battle.Grant(server, account, "Coins_" + (Battle.Int(award["Coins"]) + Battle.Int(clear["Coins"])));
            Battle.Grant(server, account, "Exp_" + award["Exp"]);
            foreach (JsonNode card in new[] { award["CardId"], clear["CardId"] }.Where(c => Battle.Int(c) != 0))
                Battle.Grant(server, account, "Card_" + card);
        }
        JsonObject user = account.User;
        return new JsonObject
        {
            ["Award"] = award, ["CardChip"] = chips, ["Clear"] = clear,
            ["User"] = new JsonObject
            {
                ["Level"] = user["Level"]?.DeepClone(), ["Exp"] = user["Exp"]?.DeepClone(),
                ["PrevExp"] = user["PrevExp"]?.DeepClone(), ["NextExp"] = user["NextExp"]?.DeepClone(),
            },
        };
    }
}
