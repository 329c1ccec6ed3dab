// Stand-in for the playground (PleasureGround) server, the second server the client calls through HttpClient.Request2
// (base GameClient.m_strPleasureGroundURL), here under "playground/" of the same host. Answers are flat {"ret":0, ...},
// refusals {"ret":1, "msg":...}. Per account (State["playground"]): tokens, suid, bets by round, records. The roulette's
// 26 cells are bets 101-126. Rounds follow the clock: round n runs from n*P to (n+1)*P unix seconds, P twice the
// "interval" (world.json "playground") that the client waits at most for a draw; it takes bets until 10 s before its
// end (the client asks for the draw 10 s after the bets close at the soonest) and is drawn at its end, one cell for all
// players. Times left are told in whole seconds rounded down, so the bets the client sends as its countdown ends come
// in time. A bet on the drawn cell wins "odds" times its tokens, and the cell's "bigPrize" on top.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Playground
{
    const int DRAW = 10;

    public static void Register(GameServer server)
    {
        var cells = new Dictionary<long, int>();
        var random = new Random();
        JsonNode Setting(string name) => server.World["playground"][name];
        int Period() => 2 * (int)Setting("interval");
        double Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        long RoundAt(double t) => (long)(t / Period());
        double LockOf(long n) => (n + 1) * Period() - DRAW;
        long DrawOf(long n) => (n + 1) * Period();

        int CellOf(long n)
        {
            if (!cells.TryGetValue(n, out int cell)) cells[n] = cell = 101 + random.Next(26);
            return cell;
        }

        int BigPrize(int cell) => (int?)Setting("bigPrize")[cell.ToString()] ?? -1;

        server.AccountCreated += account => account.State["playground"] = new JsonObject
        {
            ["tokens"] = (int)Setting("tokens"),
            ["suid"] = Guid.NewGuid().ToString("N"),
            ["antes"] = new JsonObject(),
            ["records"] = new JsonArray(),
        };

        // A round's prize for a player: the drawn cell, the player's win in it, the cell's big prize.
        JsonObject Prize(long n, JsonNode antes)
        {
            int cell = CellOf(n);
            int bet = antes?.AsArray().Where(a => (int)a["id"] == cell).Sum(a => (int)a["token"]) ?? 0;
            int win = bet * (int)Setting("odds") + (bet > 0 ? Math.Max(BigPrize(cell), 0) : 0);
            return new JsonObject { ["id"] = cell, ["token"] = win, ["bigPrize"] = BigPrize(cell), ["prizeList"] = cell.ToString() };
        }

        // The player's bets of the rounds drawn by now are paid and kept in the records, the newest first.
        JsonObject Settle(Account account)
        {
            JsonObject pg = account.State["playground"].AsObject();
            JsonObject antes = pg["antes"].AsObject();
            foreach (string id in antes.Select(p => p.Key).OrderBy(long.Parse).ToList())
            {
                long n = long.Parse(id);
                if (DrawOf(n) > Now()) continue;
                JsonObject prize = Prize(n, antes[id]);
                pg["tokens"] = (int)pg["tokens"] + (int)prize["token"];
                pg["records"].AsArray().Insert(0, new JsonObject
                {
                    ["id"] = n, ["antes"] = antes[id].DeepClone(), ["time"] = DrawOf(n), ["prize"] = prize,
                });
                antes.Remove(id);
            }
            return pg;
        }

        JsonObject Ok(JsonObject answer)
        {
            answer["ret"] = 0;
            return answer;
        }

        JsonObject Refuse(string msg) => new JsonObject { ["ret"] = 1, ["msg"] = msg };

        // Each call but the log-in names the player by the suid the log-in gave.
        void Handle(string action, Func<Request, JsonObject, JsonNode> handler) =>
            server.Handle("playground/roulette.php/" + action, req =>
                req.Field("suid") == (string)req.Account.State["playground"]["suid"]
                    ? handler(req, Settle(req.Account)) : Refuse("Please enter the playground again."));

        // The game's session (its cookie) names the player; the form's passport names are not checked. The lobby shows
        // the playground from "level" on.
        server.Handle("playground/login.php/verifyAccount", req =>
        {
            if (int.Parse((string)req.Account.User["Level"]) < (int)Setting("level"))
                return Refuse("The playground opens at level " + (int)Setting("level") + ".");
            JsonObject pg = Settle(req.Account);
            return Ok(new JsonObject
            {
                ["hall"] = new JsonObject { ["exchange"] = (int)Setting("exchange"), ["tokens"] = (int)pg["tokens"], ["suid"] = (string)pg["suid"] },
            });
        });

        Handle("openRoulette", (req, pg) =>
        {
            if (!(bool)Setting("open")) return Ok(new JsonObject { ["stats"] = 0 });
            double t = Now();
            long n = RoundAt(t);
            JsonNode antes = pg["antes"][n.ToString()];
            return Ok(new JsonObject
            {
                ["stats"] = 1,
                ["interval"] = (int)Setting("interval"),
                ["limit"] = (int)Setting("limit"),
                ["id"] = n,
                ["lefttime"] = Math.Max(0, (int)(LockOf(n) - t)),
                ["waittime"] = t < LockOf(n) ? 0 : (int)Math.Ceiling(DrawOf(n) - t),
                ["antes"] = antes == null ? -1 : antes.DeepClone(),
            });
        });

        Handle("setAnte", (req, pg) =>
        {
            long n = long.Parse(req.Field("id") ?? "0");
            if (n != RoundAt(Now()) || Now() >= LockOf(n)) return Refuse("This round is closed.");
            JsonArray bets = JsonNode.Parse(req.Field("antes") ?? "[]").AsArray();
            JsonArray mine = pg["antes"][n.ToString()]?.AsArray() ?? new JsonArray();
            int total = 0;
            foreach (JsonNode bet in bets)
            {
                int id = (int)bet["id"], token = (int)bet["token"];
                if (id < 101 || id > 126 || token <= 0) return Refuse("No such bet.");
                if (mine.Where(a => (int)a["id"] == id).Sum(a => (int)a["token"]) + token > (int)Setting("limit"))
                    return Refuse("A cell takes at most " + (int)Setting("limit") + " tokens.");
                total += token;
            }
            if (total > (int)pg["tokens"]) return Refuse("Not enough tokens.");
            foreach (JsonNode bet in bets) mine.Add(new JsonObject { ["id"] = (int)bet["id"], ["token"] = (int)bet["token"] });
            pg["antes"][n.ToString()] = mine;
            pg["tokens"] = (int)pg["tokens"] - total;
            return Ok(new JsonObject { ["leftToken"] = (int)pg["tokens"] });
        });

        Handle("getPrize", (req, pg) =>
        {
            long n = long.Parse(req.Field("id") ?? "0");
            double t = Now();
            if (DrawOf(n) > t) return Refuse("This round is not drawn yet.");
            JsonNode record = pg["records"].AsArray().FirstOrDefault(r => (long)r["id"] == n);
            long next = RoundAt(t);
            return Ok(new JsonObject
            {
                ["prize"] = record != null ? record["prize"].DeepClone() : Prize(n, null),
                ["nextId"] = next,
                ["nextTime"] = (int)Math.Floor(LockOf(next) - t),
                ["leftToken"] = (int)pg["tokens"],
            });
        });

        // Type 0: the player's rounds; type 1: the rounds drawn by the clock, with the player's bets in them.
        Handle("getRecords", (req, pg) =>
        {
            int count = int.Parse(req.Field("listnum") ?? "5"), skip = (int.Parse(req.Field("page") ?? "1") - 1) * count;
            IEnumerable<JsonNode> records = pg["records"].AsArray();
            if (req.Field("type") == "1")
            {
                long last = RoundAt(Now()) - 1;
                records = Enumerable.Range(0, skip + count).Select(i => last - i).Select(n =>
                    pg["records"].AsArray().FirstOrDefault(r => (long)r["id"] == n)
                    ?? new JsonObject { ["id"] = n, ["antes"] = new JsonArray(), ["time"] = DrawOf(n), ["prize"] = Prize(n, null) });
            }
            return Ok(new JsonObject
            {
                ["leftToken"] = (int)pg["tokens"],
                ["records"] = new JsonArray(records.Skip(skip).Take(count).Select(r => r.DeepClone()).ToArray()),
            });
        });

        // The players of this server with a name, the most tokens first.
        Handle("getRankList", (req, pg) =>
        {
            var ranks = new JsonArray();
            foreach (Account a in server.Accounts.Values.Where(a => !string.IsNullOrEmpty((string)a.User["NickName"]))
                .OrderByDescending(a => (int)Settle(a)["tokens"]).Take(100))
            {
                ranks.Add(new JsonObject
                {
                    ["name"] = (string)a.User["NickName"], ["index"] = ranks.Count + 1, ["tokens"] = (int)a.State["playground"]["tokens"],
                    ["head"] = (string)a.User["Avatar"], ["sex"] = (string)a.User["Sex"],
                });
            }
            return Ok(new JsonObject { ["leftToken"] = (int)pg["tokens"], ["ranks"] = ranks });
        });
    }
}
