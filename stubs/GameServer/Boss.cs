// Stand-in game server, boss war (boss.php): the boss of world.json's "boss" as GetBoss shows it, with the player's
// honour (State["bossHonor"]). Only what the boss screen needs to open; its fights are the boss war's.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Boss
{
    public static void Register(GameServer server)
    {
        server.Handle("boss.php/GetBoss", req =>
        {
            JsonObject boss = server.World["boss"].AsObject();
            return GameServer.Ok(new JsonObject
            {
                ["Boss"] = new JsonObject
                {
                    ["BossHp"] = boss["BossHp"].DeepClone(), ["BossCurrentHp"] = boss["BossHp"].DeepClone(),
                    ["BossCardId"] = boss["BossCardId"].DeepClone(), ["FeebleCardId"] = boss["FeebleCardId"].DeepClone(),
                    ["RankAwards"] = boss["RankAwards"].DeepClone(), ["WinAward"] = boss["WinAward"].DeepClone(),
                    ["HonorAwards"] = boss["HonorAwards"].DeepClone(),
                },
                ["MyHonor"] = (int?)req.Account.State["bossHonor"] ?? 0,
                ["CanFightTime"] = 0,
                ["BossFleeTime"] = boss["BossFleeTime"].DeepClone(),
            });
        });
    }
}
