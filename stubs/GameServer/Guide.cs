// Stand-in game server, the tutorial guide's progress (user.php EditFresh): a guide's last step reached is kept in the
// user's FreshStep {"<guide>": "<step>"}, which GetUserinfo answers. Going past a step of world.json "guideAwards"
// ("<guide>_<step>": bonuses as Battle.Grant takes them; guide 3 skips a step number, so its award step is sent as 6)
// grants them once; the answer names the new cards and runes ("_"-joined UserCardId / UserRuneId).
using System.Text.Json.Nodes;

namespace StandInServers;

static class Guide
{
    public static void Register(GameServer server)
    {
        server.Handle("user.php/EditFresh", req =>
        {
            string[] part = req.Field("FreshStep").Split('_');
            int step = int.Parse(part[1]);
            JsonObject fresh = req.Account.User["FreshStep"].AsObject();
            var answer = new JsonObject();
            int last = Battle.Int(fresh[part[0]]);
            if (last >= step) return GameServer.Ok(answer);
            fresh[part[0]] = step.ToString();

            int cards = req.Account.State["cards"]?.AsArray().Count ?? 0, runes = req.Account.State["runes"]?.AsArray().Count ?? 0;
            foreach (var award in server.World["guideAwards"].AsObject())
            {
                string[] at = award.Key.Split('_');
                if (at[0] != part[0] || int.Parse(at[1]) <= last || int.Parse(at[1]) > step) continue;
                foreach (JsonNode bonus in award.Value.AsArray()) Battle.Grant(server, req.Account, (string)bonus);
            }
            if (New(req.Account, "cards", "UserCardId", cards) is string cardIds) answer["Cards"] = cardIds;
            if (New(req.Account, "runes", "UserRuneId", runes) is string runeIds) answer["Runes"] = runeIds;
            return GameServer.Ok(answer);
        });
    }

    // The ids of the entries added to State[list] past its first count ones, "_"-joined; null when none.
    static string New(Account account, string list, string key, int count)
    {
        var added = account.State[list]?.AsArray().Skip(count).Select(item => item[key].ToString()).ToList();
        return added == null || added.Count == 0 ? null : string.Join("_", added);
    }
}
