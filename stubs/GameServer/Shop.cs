// Stand-in game server, the shop: welfare (shop.php GetWelfare: PayWelfare 1001 is the first recharge, Get 0 while the
// player has not paid, which a stand-in never sees; LevelWelfare the level awards, State["levelWelfare"]) and the
// free card packs (freecard.php CheckStatus: seconds until pack 2's and pack 3's free draw, State["freeCard"]).
using System.Text.Json.Nodes;

namespace StandInServers;

static class Shop
{
    public static void Register(GameServer server)
    {
        server.AccountCreated += account =>
        {
            account.State["levelWelfare"] = new JsonArray();
            account.State["freeCard"] = new JsonObject { ["2"] = 0, ["3"] = 0 };
        };

        server.Handle("shop.php/GetWelfare", req => GameServer.Ok(new JsonObject
        {
            ["PayWelfare"] = new JsonArray(new JsonObject { ["Id"] = 1001, ["Get"] = 0 }),
            ["LevelWelfare"] = req.Account.State["levelWelfare"].DeepClone(),
        }));

        server.Handle("freecard.php/CheckStatus", req => GameServer.Ok(req.Account.State["freeCard"].DeepClone()));
    }
}
