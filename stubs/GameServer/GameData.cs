// Stand-in game server, game data: the tables the update scene loads (GetMapStageALL, GetAllCard, GetAllRune,
// GetAllSkill, legion GetSetting), the same for every account, from world.json "maps", "cards", "runes", "skills" and
// "legionSetting". In a map's level, CardList is "CardId_level,…" and RuneList "RuneId_level,…" (the foe's deck);
// BonusWin, BonusLose, AddedBonus, FirstBonusWin and BonusExplore are "Coins_n,Exp_n,Card_id" lists.
using System.Text.Json.Nodes;

namespace StandInServers;

static class GameData
{
    public static void Register(GameServer server)
    {
        // The first stageNum maps, in their order.
        server.Handle("mapstage.php/GetMapStageALL", req =>
        {
            int count = int.Parse(req.Field("stageNum"));
            return GameServer.Ok(new JsonArray(server.World["maps"].AsArray().Take(count).Select(map => map.DeepClone()).ToArray()));
        });

        server.Handle("card.php/GetAllCard", req => GameServer.Ok(new JsonObject { ["Cards"] = server.World["cards"].DeepClone() }));

        server.Handle("rune.php/GetAllRune", req => GameServer.Ok(new JsonObject { ["Runes"] = server.World["runes"].DeepClone() }));

        server.Handle("card.php/GetAllSkill", req => GameServer.Ok(new JsonObject { ["Skills"] = server.World["skills"].DeepClone() }));

        server.Handle("legion.php/GetSetting", req => GameServer.Ok(server.World["legionSetting"].DeepClone()));
    }
}
