// Stand-in for the channel's online config file (sdk/online_config.txt): the release switches the client fetches at
// its login screen, served from world.json "onlineConfig"; without it the file can't be had (status 0).
using System.Text.Json.Nodes;

namespace StandInServers;

static class OnlineConfig
{
    public static void Register(GameServer server)
    {
        server.Handle("sdk/online_config.txt", req => server.World["onlineConfig"] is JsonNode config
            ? GameServer.Ok(config.DeepClone()) : GameServer.Error("No online config for this release."));
    }
}
