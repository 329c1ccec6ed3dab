// Stand-in game server, the main interface's own calls: energy (user.php EditEnergy), the salary box (GetUserSalary,
// AwardSalary), the lobby's background (GetBackGround), online rewards (onlineReward.php), the seven-day sign-in
// (signin.php), the monthly log-in awards (activity.php SigninAwardinfo) and the update notes (record.php).
// Per account: State["salary"] rows {Type, AwardType (1 coins, 2 gems, 3 tickets, 4 a card, 6 energy), AwardValue,
// AwardAmount, Time}, user SalaryCount their number; State["onlineSince"] (unix seconds the time online counts from),
// State["onlineTaken"] (reward ids taken); State["signinSince"] (the sign-in's first day), State["signinTaken"] (days).
// world.json: "salary" (a new account's rows, timed at its making), "onlineRewards" [{id, time (seconds online),
// reward {coins|cash|ticket: n, card: [CardId]}}], "signinAwards" [{AwardDay, AwardValue (CardId)}], "loginAwards"
// [{LoginTimes, AwardType, AwardValue}], "updateRecords" [{Title, Content}].
using System.Text.Json.Nodes;

namespace StandInServers;

static class Lobby
{
    // The gems 20 energy cost, by the number of purchases made before (the last price from then on).
    static readonly int[] s_n32Prices = { 100, 100, 200, 300, 400 };

    public static void Register(GameServer server)
    {
        server.AccountCreated += account =>
        {
            JsonArray salary = server.World["salary"].DeepClone().AsArray();
            foreach (JsonNode row in salary) row["Time"] = DateTimeOffset.Now.ToUnixTimeSeconds();
            account.State["salary"] = salary;
            account.User["SalaryCount"] = salary.Count.ToString();
            account.State["onlineSince"] = DateTimeOffset.Now.ToUnixTimeSeconds();
            account.State["onlineTaken"] = new JsonArray();
            account.State["signinSince"] = DateTime.Today.ToString("yyyy-MM-dd");
            account.State["signinTaken"] = new JsonArray();
        };

        server.Handle("user.php/EditEnergy", req =>
        {
            JsonObject user = req.Account.User;
            int count = Int(user["EnergyBuyCount"]);
            int price = s_n32Prices[Math.Min(count, s_n32Prices.Length - 1)];
            if (Int(user["Cash"]) < price) return GameServer.Error("You don't have enough gems.");
            Add(user, "Cash", -price);
            Add(user, "Energy", 20);
            Add(user, "EnergyBuyCount", 1);
            return GameServer.Ok(new JsonObject { ["Cash"] = price, ["EnergyBuyCount"] = count + 1 });
        });

        server.Handle("user.php/GetUserSalary", req => GameServer.Ok(new JsonObject { ["SalaryInfos"] = req.Account.State["salary"].DeepClone() }));

        server.Handle("user.php/AwardSalary", req =>
        {
            JsonArray rows = req.Account.State["salary"].AsArray();
            if (rows.Count == 0) return GameServer.Error("There is nothing to receive.");
            foreach (JsonNode row in rows)
            {
                string type = row["AwardType"].ToString();
                if (type == "4") Cards.AddCard(req.Account, row["AwardValue"].ToString());
                else Add(req.Account.User, type == "1" ? "Coins" : type == "2" ? "Cash" : type == "3" ? "Ticket" : "Energy", Int(row["AwardValue"]));
            }
            req.Account.State["salary"] = new JsonArray();
            req.Account.User["SalaryCount"] = "0";
            return GameServer.Ok(null);
        });

        // Nothing but the default background.
        server.Handle("user.php/GetBackGround", req => GameServer.Ok(new JsonObject()));

        server.Handle("onlineReward.php/GetCurStatus", req =>
        {
            JsonNode[] rows = OnlineRewards(server, req.Account).ToArray();
            long online = Online(req.Account);
            JsonNode[] waiting = rows.Where(r => (int)r["status"] == 2).ToArray();
            var status = rows.Any(r => (int)r["status"] == 1) ? new JsonObject { ["status"] = 1, ["time"] = 0 }
                : waiting.Length > 0 ? new JsonObject { ["status"] = 2, ["time"] = waiting.Min(r => (int)r["time"]) - online }
                : new JsonObject { ["status"] = 0, ["time"] = 0 };
            return GameServer.Ok(new JsonObject { ["actStatus"] = status });
        });

        server.Handle("onlineReward.php/GetActInfo", req => GameServer.Ok(new JsonObject { ["actInfo"] = new JsonArray(OnlineRewards(server, req.Account).ToArray()) }));

        server.Handle("onlineReward.php/GetActReward", req =>
        {
            JsonNode row = OnlineRewards(server, req.Account).FirstOrDefault(r => r["id"].ToString() == req.Field("Id"));
            if (row == null || (int)row["status"] != 1) return GameServer.Error("This reward can't be received now.");
            JsonObject reward = row["reward"].AsObject();
            foreach (var (key, field) in new[] { ("coins", "Coins"), ("cash", "Cash"), ("ticket", "Ticket") })
                if (reward[key] != null) Add(req.Account.User, field, Int(reward[key]));
            foreach (JsonNode card in reward["card"]?.AsArray() ?? new JsonArray()) Cards.AddCard(req.Account, card.ToString());
            req.Account.State["onlineTaken"].AsArray().Add(row["id"].ToString());
            return GameServer.Ok(new JsonObject { ["reward"] = reward.DeepClone() });
        });

        server.Handle("signin.php/GetInfo", req => GameServer.Ok(new JsonObject
        {
            ["TodayInfo"] = new JsonObject { ["dayCount"] = SigninDay(req.Account) },
            ["Award"] = new JsonArray(SigninAwards(server, req.Account).ToArray()),
        }));

        // The due day's card; when all are taken, the sign-in is finished.
        server.Handle("signin.php/GetReward", req =>
        {
            JsonNode[] rows = SigninAwards(server, req.Account).ToArray();
            JsonNode row = rows.FirstOrDefault(r => r["AwardDay"].ToString() == req.Field("sday"));
            if (row == null || (int)row["Get"] != 1) return GameServer.Error("This day's award can't be received now.");
            JsonObject card = Cards.AddCard(req.Account, row["AwardValue"].ToString());
            req.Account.State["signinTaken"].AsArray().Add(row["AwardDay"].ToString());
            if (rows.Count(r => (int)r["Get"] == 2) + 1 == rows.Length) req.Account.User["SignInStatus"]["isFinish"] = 1;
            return GameServer.Ok(card.DeepClone());
        });

        server.Handle("activity.php/SigninAwardinfo", req => GameServer.Ok(server.World["loginAwards"].DeepClone()));

        server.Handle("record.php/GetUpdateRecords", req => GameServer.Ok(new JsonObject { ["UpdateRecords"] = server.World["updateRecords"].DeepClone() }));
    }

    static long Online(Account account) => DateTimeOffset.Now.ToUnixTimeSeconds() - (long)account.State["onlineSince"];

    // world.json's online rewards with their status for the account: 0 taken, 1 due, 2 not yet.
    static IEnumerable<JsonNode> OnlineRewards(GameServer server, Account account)
    {
        long online = Online(account);
        foreach (JsonNode reward in server.World["onlineRewards"].AsArray())
        {
            JsonNode row = reward.DeepClone();
            row["status"] = Taken(account, "onlineTaken", reward["id"]) ? 0 : online >= (int)reward["time"] ? 1 : 2;
            yield return row;
        }
    }

    // The day of the seven-day sign-in: 1 on its first day.
    static int SigninDay(Account account) => (DateTime.Today - DateTime.Parse((string)account.State["signinSince"])).Days + 1;

    // world.json's sign-in awards with Get for the account: 0 not yet, 1 due, 2 taken.
    static IEnumerable<JsonNode> SigninAwards(GameServer server, Account account)
    {
        int day = SigninDay(account);
        foreach (JsonNode award in server.World["signinAwards"].AsArray())
        {
            JsonNode row = award.DeepClone();
            row["Get"] = Taken(account, "signinTaken", award["AwardDay"]) ? 2 : (int)award["AwardDay"] <= day ? 1 : 0;
            yield return row;
        }
    }

    static bool Taken(Account account, string key, JsonNode id) => account.State[key].AsArray().Any(t => t.ToString() == id.ToString());

    static int Int(JsonNode value) => int.Parse(value.ToString());

    static void Add(JsonObject user, string field, int amount) => user[field] = (Int(user[field]) + amount).ToString();

}
