// Stand-in game server, the ChopShop event (devoteMazeActivity.php: cards handed in for points) and its switch in
// GetUserinfo (DevoteActStatus.maze: while the event runs). world.json "chopShop": its dates, the cards it takes and
// their points ("goods"), its milestones (actPoint, reward {coins | cash | ticket | card [CardId]}), texts ($0: the
// points) and rank rewards. Per account State["chopShop"] {recordPoint, got [index of each milestone paid]}. The cards
// handed in are the account's cards of those ids that no deck holds.
using System.Globalization;
using System.Text.Json.Nodes;

namespace StandInServers;

static class ChopShop
{
    public static void Register(GameServer server)
    {
        JsonObject act = server.World["chopShop"].AsObject();

        server.AccountCreated += account =>
        {
            account.State["chopShop"] = new JsonObject { ["recordPoint"] = 0, ["got"] = new JsonArray() };
            account.User["DevoteActStatus"] = new JsonObject { ["maze"] = Running(act) };
        };

        server.Handle("devoteMazeActivity.php/GetActStatus", req =>
        {
            if (!Running(act)) return GameServer.Error("The event is over.");
            int points = Points(req.Account);
            return GameServer.Ok(new JsonObject
            {
                ["actStatus"] = new JsonObject
                {
                    ["headIcon"] = act["headIcon"].DeepClone(),
                    ["recordPoint"] = points,
                    ["time"] = new JsonObject { ["start_time"] = act["start_time"].DeepClone(), ["end_time"] = act["end_time"].DeepClone() },
                    ["goods"] = new JsonArray(act["goods"].AsArray().Select(g =>
                    {
                        int num = HandIn(req.Account, g["cardId"].ToString()).Count;
                        return (JsonNode)new JsonObject
                        {
                            ["cardId"] = g["cardId"].DeepClone(), ["point"] = (int)g["point"], ["num"] = num, ["totalPoint"] = (int)g["point"] * num,
                        };
                    }).ToArray()),
                    ["exchangeStatus"] = Milestones(act, req.Account),
                    ["actInfo"] = act["actInfo"].DeepClone(),
                    ["dialog"] = new JsonObject { ["goods"] = Text(act, "goods", points), ["point"] = Text(act, "point", points) },
                },
            });
        });

        // Takes the cards, adds their points and pays each milestone reached and not yet paid.
        server.Handle("devoteMazeActivity.php/GetReward", req =>
        {
            if (!Running(act)) return GameServer.Error("The event is over.");
            Account account = req.Account;
            int gained = 0;
            foreach (JsonNode good in act["goods"].AsArray())
            {
                foreach (JsonNode card in HandIn(account, good["cardId"].ToString()))
                {
                    account.State["cards"].AsArray().Remove(card);
                    gained += (int)good["point"];
                }
            }
            int points = Points(account) + gained;
            account.State["chopShop"]["recordPoint"] = points;
            var reward = new JsonObject { ["card"] = new JsonArray(), ["Ticket"] = 0, ["Cash"] = 0, ["Coins"] = 0 };
            JsonArray got = account.State["chopShop"]["got"].AsArray();
            JsonArray milestones = act["milestones"].AsArray();
            int paid = 0;
            for (int i = 0; i < milestones.Count; i++)
            {
                if (got.Any(g => (int)g == i) || points < (int)milestones[i]["actPoint"]) continue;
                got.Add(i);
                paid++;
                JsonNode r = milestones[i]["reward"];
                Pay(account, reward, "Coins", r["coins"]);
                Pay(account, reward, "Cash", r["cash"]);
                Pay(account, reward, "Ticket", r["ticket"]);
                foreach (JsonNode cardId in r["card"]?.AsArray() ?? new JsonArray())
                {
                    Cards.AddCard(account, cardId.ToString());
                    reward["card"].AsArray().Add(new JsonObject { ["CardId"] = cardId.ToString() });
                }
            }
            if (gained == 0 && paid == 0) return GameServer.Error("You have no cards to hand in.");
            return GameServer.Ok(new JsonObject
            {
                ["actStatus"] = new JsonObject
                {
                    ["headIcon"] = act["headIcon"].DeepClone(),
                    ["exchangeStatus"] = Milestones(act, account),
                    ["dialog"] = new JsonObject
                    {
                        ["goods"] = Text(act, "goods", points), ["point"] = Text(act, "point", points),
                        ["reward"] = Text(act, "reward", points), ["finsh"] = Text(act, "finsh", points),
                    },
                    ["reward"] = reward,
                },
            });
        });

        server.HandleRanks("devoteMazeActivity.php", Points);

        server.Handle("devoteMazeActivity.php/GetRankRewardList", req => GameServer.Ok(new JsonObject
        {
            ["rankRewardList"] = act["rankRewards"].DeepClone(),
        }));
    }

    static bool Running(JsonObject act)
    {
        DateTime now = DateTime.Now;
        return now >= Date(act["start_time"]) && now <= Date(act["end_time"]);
    }

    static DateTime Date(JsonNode text) => DateTime.ParseExact(text.ToString(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    static int Points(Account account) => (int)account.State["chopShop"]["recordPoint"];

    static string Text(JsonObject act, string key, int points) => act["dialog"][key].ToString().Replace("$0", points.ToString());

    // The account's cards of that id outside its decks.
    static List<JsonNode> HandIn(Account account, string cardId)
    {
        var inDecks = (account.State["decks"]?.AsArray() ?? new JsonArray()).SelectMany(d => d["Cards"].AsArray()).Select(id => id.ToString()).ToList();
        return (account.State["cards"]?.AsArray() ?? new JsonArray())
            .Where(c => c["CardId"].ToString() == cardId && !inDecks.Contains(c["UserCardId"].ToString())).ToList();
    }

    // Each milestone: 1 paid, 2 reached, 3 not yet.
    static JsonArray Milestones(JsonObject act, Account account)
    {
        JsonArray got = account.State["chopShop"]["got"].AsArray();
        return new JsonArray(act["milestones"].AsArray().Select((m, i) => (JsonNode)new JsonObject
        {
            ["status"] = got.Any(g => (int)g == i) ? 1 : Points(account) >= (int)m["actPoint"] ? 2 : 3,
            ["actPoint"] = (int)m["actPoint"],
            ["reward"] = m["reward"].DeepClone(),
        }).ToArray());
    }

    static void Pay(Account account, JsonObject reward, string key, JsonNode amount)
    {
        if (amount == null) return;
        account.User[key] = (int.Parse(account.User[key].ToString()) + (int)amount).ToString();
        reward[key] = (int)reward[key] + (int)amount;
    }
}
