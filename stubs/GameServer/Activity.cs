// Stand-in game server, news: activity.php ActivityInfo answers world.json's "activities" (with the server's time, as
// every answer carries it).
using System.Text.Json.Nodes;

namespace StandInServers;

static class Activity
{
    public static void Register(GameServer server)
    {
        server.Handle("activity.php/ActivityInfo", req => GameServer.Ok(server.World["activities"].DeepClone()));
    }
}
