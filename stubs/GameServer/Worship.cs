// Stand-in game server, honour roll (worship.php): world.json "worship" {cooldown (seconds), Coins, JB, champions} (the
// champions in the order of their types 1-3: win rate, level, value). A worship pays Coins to the player, counts for the
// champion (its Count, kept by the server) and starts this player's cooldown for that champion: State["worship"]
// {type: when it ends (Unix seconds)}.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Worship
{
    public static void Register(GameServer server)
    {
        server.AccountCreated += account => account.State["worship"] = new JsonObject();

        server.Handle("worship.php/Get", req =>
        {
            JsonArray champions = server.World["worship"]["champions"].AsArray();
            return GameServer.Ok(new JsonObject
            {
                ["WorshipUsers"] = new JsonArray(champions.Select((c, i) =>
                {
                    JsonNode user = c.DeepClone();
                    user["CdTime"] = CdTime(req.Account, (i + 1).ToString());
                    return user;
                }).ToArray()),
            });
        });

        server.Handle("worship.php/Worship", req =>
        {
            JsonNode worship = server.World["worship"];
            string type = req.Field("Type") ?? "";
            JsonNode champion = int.TryParse(type, out int n) && n >= 1 && n <= worship["champions"].AsArray().Count
                ? worship["champions"][n - 1] : null;
            if (champion == null) return GameServer.Error("There is no such champion.");
            if (CdTime(req.Account, type) > 0) return GameServer.Error("You can worship this champion again later.");
            champion["Count"] = (int)champion["Count"] + 1;
            req.Account.State["worship"][type] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (int)worship["cooldown"];
            req.Account.User["Coins"] = (int.Parse(req.Account.User["Coins"].ToString()) + (int)worship["Coins"]).ToString();
            return GameServer.Ok(new JsonObject { ["Coins"] = (int)worship["Coins"], ["JB"] = (int)worship["JB"] });
        });
    }

    // Seconds left of this player's cooldown for the champion of that type.
    static long CdTime(Account account, string type)
    {
        JsonNode end = account.State["worship"][type];
        return end == null ? 0 : Math.Max(0, (long)end - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
    }
}
