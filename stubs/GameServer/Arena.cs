// Stand-in game server, the arena (arena.php): the thieves the player has met (State["thieves"]), none at first.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Arena
{
    public static void Register(GameServer server)
    {
        server.AccountCreated += account => account.State["thieves"] = new JsonArray();

        server.Handle("arena.php/GetThieves", req => GameServer.Ok(new JsonObject { ["Thieves"] = req.Account.State["thieves"].DeepClone() }));
    }
}
