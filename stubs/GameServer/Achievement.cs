// Stand-in game server, achievements (achievement.php): world.json "achievements" by id, without the ids whose slots
// the client skips (32-35, 72, 77). A player's progress (Num, up to the Amount) is what each achievement Counts of the
// account: Wins (the user's Win and its won stage fights), Cards (owned) or Level. A one-step achievement is listed once
// reached (the client takes a listed one as reached).
using System.Text.Json.Nodes;

namespace StandInServers;

static class Achievement
{
    static readonly int[] s_skipped = { 32, 33, 34, 35, 72, 77 };

    public static void Register(GameServer server)
    {
        server.Handle("achievement.php/GetAchievement", req => GameServer.Ok(new JsonObject
        {
            ["Achievement"] = new JsonArray(server.World["achievements"].AsArray()
                .Where(a => !s_skipped.Contains(int.Parse(a["AchievementId"].ToString()))).Select(a => a.DeepClone()).ToArray()),
        }));

        server.Handle("achievement.php/GetUserAchievement", req => GameServer.Ok(new JsonObject
        {
            ["Achievement"] = new JsonArray(server.World["achievements"].AsArray()
                .Select(a => (Id: a["AchievementId"].ToString(), Amount: Battle.Int(a["Amount"]), Num: Num(req.Account, (string)a["Counts"])))
                .Where(a => a.Num > 0 || a.Amount > 1)
                .Select(a => (JsonNode)new JsonObject { ["AchievementId"] = a.Id, ["Num"] = Math.Min(a.Num, a.Amount) }).ToArray()),
        }));
    }

    static int Num(Account account, string counts) => counts switch
    {
        "Wins" => Battle.Int(account.User["Win"]) + (account.State["stageWins"]?.AsArray().Count ?? 0),
        "Cards" => account.State["cards"].AsArray().Count,
        _ => Battle.Int(account.User["Level"]),
    };
}
