// Stand-in game server, legions (legion.php): the player's legion (State["legion"]), none at first (LegionId "0").
using System.Text.Json.Nodes;

namespace StandInServers;

static class Legion
{
    public static void Register(GameServer server)
    {
        server.AccountCreated += account => account.State["legion"] = new JsonObject { ["LegionId"] = "0" };

        server.Handle("legion.php/GetUserLegion", req => GameServer.Ok(req.Account.State["legion"].DeepClone()));
    }
}
