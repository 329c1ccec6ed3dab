// Stand-in for the publisher's passport (SPP) service: the calls Renbemex.SPP makes, under "passport/".
using System.Text.Json.Nodes;

namespace StandInServers;

static class Passport
{
    public static void Register(GameServer server)
    {
        // The game servers of world.json, all answered by this host; the last one is recommended.
        server.Handle("passport/serverlist", req =>
        {
            var list = new JsonArray();
            foreach (JsonNode s in server.World["servers"].AsArray())
            {
                list.Add(new JsonObject
                {
                    ["ServerId"] = (string)s["id"],
                    ["ServerName"] = (string)s["name"],
                    ["GSHost"] = server.Url,
                    ["ChatUrl"] = "127.0.0.1",
                    ["ChatPort"] = server.ChatPort.ToString(),
                });
            }
            return Answer(new JsonObject { ["serverlist"] = list, ["commend"] = (string)list[^1]["ServerId"] });
        });
    }

    static JsonNode Answer(JsonNode data) => new JsonObject { ["retcode"] = 0, ["data"] = data };
}
