// Stand-in game server, the shop: card draws (shop.php GetGoods, Buy; mshop.php Buy, several draws of goods 2), the
// free draws' timers (freecard.php CheckStatus), welfare (shop.php GetWelfare, RecieveAward), VIP (vip.php) and the
// coin day (activityCoins.php). Nothing is ever paid here: the channel's pay list (alipay/paylist, world.json "payList")
// is served, a payment is not; VIP cash (user VipCashUp, what the player recharged) only grows by a test's own seed.
// world.json "shop": goods {GoodsId, Name, Content, Coins | Cash | Ticket (price), Add (more per draw bought), FreeEvery
// (seconds between free draws), Cards (drawn in turn), Chips (a chip of these cards with each draw)}; "vip": the cash of
// each level; "welfare": pay rows (reached at Cash recharged; 1001 is the first recharge) and level rows (at Level);
// "coinDay": its price in Cash and the reward of each day. Per account State["shop"] {count {GoodsId: draws},
// free {GoodsId: when the next free draw is due (Unix seconds)}}, State["welfare"] [Id of each row taken],
// State["coinDay"] {count (days taken), last (the day of the last)}; the cards drawn go to State["cards"], the chips to
// State["chips"] {CardId: number}.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Shop
{
    public static void Register(GameServer server)
    {
        JsonArray goodsList = server.World["shop"].AsArray();
        JsonNode Goods(string id) => goodsList.FirstOrDefault(g => (string)g["GoodsId"] == id);

        server.AccountCreated += account =>
        {
            var free = new JsonObject();
            foreach (JsonNode goods in goodsList.Where(g => g["FreeEvery"] != null)) free[(string)goods["GoodsId"]] = 0;
            account.State["shop"] = new JsonObject { ["count"] = new JsonObject(), ["free"] = free };
            account.State["welfare"] = new JsonArray();
            account.State["coinDay"] = new JsonObject { ["count"] = 0, ["last"] = "" };
        };

        server.Handle("shop.php/GetGoods", req => GameServer.Ok(new JsonArray(goodsList.Select(goods =>
        {
            var row = new JsonObject
            {
                ["GoodsId"] = (string)goods["GoodsId"], ["Name"] = (string)goods["Name"], ["Content"] = (string)goods["Content"],
                ["Coins"] = (int)goods["Coins"], ["Cash"] = (int)goods["Cash"], ["Ticket"] = (int)goods["Ticket"],
                ["Count"] = Count(req.Account, goods), ["Add"] = (int)goods["Add"],
            };
            if (goods["FreeEvery"] != null) row["Freetime"] = FreeIn(req.Account, goods);
            return (JsonNode)row;
        }).ToArray())));

        // One draw; a free one when it is due (its timer starts again).
        server.Handle("shop.php/Buy", req =>
        {
            JsonNode goods = Goods(req.Field("GoodsId"));
            if (goods == null) return GameServer.Error("There are no such goods.");
            bool free = req.Field("isFree") == "true";
            if (free && (goods["FreeEvery"] == null || FreeIn(req.Account, goods) > 0)) return GameServer.Error("This draw is not free yet.");
            if (!free && !Pay(req.Account, goods, 1)) return GameServer.Error("You have not enough to pay for it.");
            if (free) req.Account.State["shop"]["free"][(string)goods["GoodsId"]] = Now() + (int)goods["FreeEvery"];
            return Draw(req.Account, goods, 1);
        });

        // BuyType draws of goods 2 at once.
        server.Handle("mshop.php/Buy", req =>
        {
            JsonNode goods = Goods(req.Field("GoodsId"));
            int times = int.TryParse(req.Field("BuyType"), out int n) ? n : 0;
            if (goods == null || times < 1) return GameServer.Error("There are no such goods.");
            if (!Pay(req.Account, goods, times)) return GameServer.Error("You have not enough to pay for it.");
            return Draw(req.Account, goods, times);
        });

        server.Handle("freecard.php/CheckStatus", req =>
        {
            var status = new JsonObject();
            foreach (JsonNode goods in goodsList.Where(g => g["FreeEvery"] != null)) status[(string)goods["GoodsId"]] = FreeIn(req.Account, goods);
            return GameServer.Ok(status);
        });

        // A pay row is due (Get 1) once the player recharged its Cash, taken: 2; a level row has Get once taken.
        server.Handle("shop.php/GetWelfare", req =>
        {
            JsonArray taken = req.Account.State["welfare"].AsArray();
            bool Taken(JsonNode row) => taken.Any(id => (int)id == (int)row["Id"]);
            int recharged = int.Parse((string)req.Account.User["VipCashUp"]);
            return GameServer.Ok(new JsonObject
            {
                ["PayWelfare"] = new JsonArray(server.World["welfare"]["pay"].AsArray().Select(row =>
                {
                    JsonObject answer = Row(row);
                    answer["Get"] = Taken(row) ? 2 : recharged >= (int)row["Cash"] ? 1 : 0;
                    return (JsonNode)answer;
                }).ToArray()),
                ["LevelWelfare"] = new JsonArray(server.World["welfare"]["level"].AsArray().Select(row =>
                {
                    JsonObject answer = Row(row);
                    answer["Level"] = (int)row["Level"];
                    if (Taken(row)) answer["Get"] = 1;
                    return (JsonNode)answer;
                }).ToArray()),
            });
        });

        server.Handle("shop.php/RecieveAward", req =>
        {
            Account account = req.Account;
            string list = req.Field("type") == "1" ? "pay" : req.Field("type") == "2" ? "level" : null;
            JsonNode row = list == null ? null : server.World["welfare"][list].AsArray().FirstOrDefault(r => ((int)r["Id"]).ToString() == req.Field("id"));
            if (row == null) return GameServer.Error("There is no such award.");
            if (account.State["welfare"].AsArray().Any(id => (int)id == (int)row["Id"])) return GameServer.Error("You have received this award.");
            bool reached = list == "pay" ? int.Parse((string)account.User["VipCashUp"]) >= (int)row["Cash"]
                : int.Parse((string)account.User["Level"]) >= (int)row["Level"];
            if (!reached) return GameServer.Error("You have not reached this award yet.");
            string value = (string)row["WelfareId"];
            switch ((int)row["WelfareType"])
            {
                case 1: Cards.AddCard(account, value); break;
                case 2: Cards.AddRune(account, value); break;
                case 3: Add(account, "Ticket", int.Parse(value)); break;
                case 4: Add(account, "Coins", int.Parse(value)); break;
                case 5: Add(account, "Cash", int.Parse(value)); break;
            }
            account.State["welfare"].AsArray().Add((int)row["Id"]);
            return GameServer.Ok(null);
        });

        // The VIP level the player's recharged cash reaches, and each level's cash.
        server.Handle("vip.php", req => GameServer.Ok(new JsonObject
        {
            ["user"] = new JsonObject { ["VipCashUp"] = (string)req.Account.User["VipCashUp"] },
            ["cfg"] = server.World["vip"].DeepClone(),
        }));

        // The coin day runs while the player's actStatus.activityCoins is on: one reward a day, for its Cash.
        server.Handle("activityCoins.php/GetCurStatus", req => CoinDayOn(req.Account)
            ? GameServer.Ok(new JsonObject { ["status"] = 1 }) : GameServer.Error("The coin day is over."));

        server.Handle("activityCoins.php/GetActInfo", req => GameServer.Ok(new JsonObject { ["rewardCnt"] = (int)req.Account.State["coinDay"]["count"] }));

        server.Handle("activityCoins.php/GetActReward", req =>
        {
            Account account = req.Account;
            JsonNode coinDay = server.World["coinDay"];
            JsonNode state = account.State["coinDay"];
            JsonArray rewards = coinDay["rewards"].AsArray();
            if (!CoinDayOn(account) || (int)state["count"] >= rewards.Count) return GameServer.Error("The coin day is over.");
            if ((string)state["last"] == DateTime.Now.ToString("yyyy-MM-dd")) return GameServer.Error("Come back tomorrow for the next reward.");
            if (!Take(account, "Cash", (int)coinDay["cash"])) return GameServer.Error("You have not enough gems.");
            JsonNode reward = rewards[(int)state["count"]];
            Add(account, "Coins", (int)reward["Coins"]);
            Add(account, "Exp", (int)reward["Exp"]);
            Add(account, "Cash", (int)reward["Cash"]);
            Add(account, "Ticket", (int)reward["Ticket"]);
            state["count"] = (int)state["count"] + 1;
            state["last"] = DateTime.Now.ToString("yyyy-MM-dd");
            return GameServer.Ok(new JsonObject { ["actCoinsReward"] = reward.DeepClone() });
        });

        // The channel's web pay list (asked without the game's session). Its pay page is the channel's, not served here.
        server.Handle("alipay/paylist", req => new JsonObject
        {
            ["code"] = "0", ["msg"] = "", ["obj"] = new JsonObject { ["plist"] = server.World["payList"].DeepClone() },
        });
    }

    // The player's VIP level: the highest whose cash the recharged cash reaches.
    public static string VipLevel(GameServer server, Account account)
    {
        int recharged = int.Parse((string)account.User["VipCashUp"]);
        return server.World["vip"].AsObject().Count(level => recharged >= (int)level.Value["cash"]).ToString();
    }

    static JsonObject Row(JsonNode row) => new JsonObject
    {
        ["Id"] = (int)row["Id"], ["WelfareId"] = (string)row["WelfareId"], ["WelfareType"] = (int)row["WelfareType"],
        ["Name"] = (string)row["Name"], ["Content"] = (string)row["Content"],
    };

    static bool CoinDayOn(Account account) => account.User["actStatus"]?["activityCoins"]?.GetValue<bool>() == true;

    static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    static int Count(Account account, JsonNode goods) => (int?)account.State["shop"]["count"][(string)goods["GoodsId"]] ?? 0;

    // Seconds to the free draw as the client's timer takes them: it counts whole seconds down from this, dropping the
    // fraction, and asks again as it shows 0, so it is sent one more than the whole seconds left; in its last second
    // the draw is due (0).
    static int FreeIn(Account account, JsonNode goods)
    {
        double left = long.Parse(account.State["shop"]["free"][(string)goods["GoodsId"]].ToString()) - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        return left < 1 ? 0 : (int)left + 1;
    }

    static string Currency(JsonNode goods) => (int)goods["Coins"] > 0 ? "Coins" : (int)goods["Cash"] > 0 ? "Cash" : "Ticket";

    // Each draw costs the price and Add for each draw bought before.
    static bool Pay(Account account, JsonNode goods, int times)
    {
        string currency = Currency(goods);
        int count = Count(account, goods);
        int price = Enumerable.Range(count, times).Sum(n => (int)goods[currency] + (int)goods["Add"] * n);
        return Take(account, currency, price);
    }

    // The next cards of the goods (and chips), the count going up; the answer's data is the cards' ids.
    static JsonNode Draw(Account account, JsonNode goods, int times)
    {
        JsonArray cards = goods["Cards"].AsArray();
        JsonArray chipCards = goods["Chips"]?.AsArray();
        var drawn = new List<string>();
        var chips = new List<string>();
        for (int i = 0; i < times; i++)
        {
            int count = Count(account, goods);
            drawn.Add((string)cards[count % cards.Count]);
            Cards.AddCard(account, drawn[^1]);
            if (chipCards != null)
            {
                chips.Add((string)chipCards[count % chipCards.Count]);
                JsonObject owned = (account.State["chips"] ??= new JsonObject()).AsObject();
                owned[chips[^1]] = ((int?)owned[chips[^1]] ?? 0) + 1;
            }
            account.State["shop"]["count"][(string)goods["GoodsId"]] = count + 1;
        }
        JsonNode answer = GameServer.Ok(string.Join("_", drawn));
        if (chips.Count > 0) answer["chips"] = string.Join("_", chips);
        return answer;
    }

    static void Add(Account account, string field, int n) =>
        account.User[field] = (int.Parse(account.User[field].ToString()) + n).ToString();

    static bool Take(Account account, string field, int n)
    {
        if (int.Parse(account.User[field].ToString()) < n) return false;
        Add(account, field, -n);
        return true;
    }
}
