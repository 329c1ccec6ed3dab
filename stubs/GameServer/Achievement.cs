// Stand-in game server, achievements (achievement.php): world.json "achievements" by id, without the ids whose slots
// the client skips (32-35, 72, 77); a player's progress is State["achievements"] [{AchievementId, Num}].
using System.Text.Json.Nodes;

namespace StandInServers;

static class Achievement
{
    static readonly int[] s_skipped = { 32, 33, 34, 35, 72, 77 };

    public static void Register(GameServer server)
    {
        server.AccountCreated += account => account.State["achievements"] = new JsonArray();

        server.Handle("achievement.php/GetAchievement", req => GameServer.Ok(new JsonObject
        {
            ["Achievement"] = new JsonArray(server.World["achievements"].AsArray()
                .Where(a => !s_skipped.Contains(int.Parse(a["AchievementId"].ToString()))).Select(a => a.DeepClone()).ToArray()),
        }));

        server.Handle("achievement.php/GetUserAchievement", req => GameServer.Ok(new JsonObject
        {
            ["Achievement"] = req.Account.State["achievements"].DeepClone(),
        }));
    }
}
