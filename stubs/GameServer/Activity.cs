// Stand-in game server, events (activity.php ActivityInfo): the events running, world.json "activities" [{Pic, Url}].
using System.Text.Json.Nodes;

namespace StandInServers;

static class Activity
{
    public static void Register(GameServer server)
    {
        server.Handle("activity.php/ActivityInfo", req => GameServer.Ok(server.World["activities"].DeepClone()));
    }
}
