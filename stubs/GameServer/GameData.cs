// Stand-in game server, game data: the tables the update scene loads (GetMapStageALL, GetAllCard, GetAllRune,
// GetAllSkill, legion GetSetting), the same for every account, from world.json "maps", "cards", "runes", "skills" and
// "legionSetting". In a map's level, CardList is "CardId_level,…" and RuneList "RuneId_level,…" (the foe's deck);
// BonusWin, BonusLose, AddedBonus, FirstBonusWin and BonusExplore are "Coins_n,Exp_n,Card_id" lists.
// Skills: Type 1 card, 2 rune. LanchType 1 on entering, 2 each round, 3 when attacked, 4 on dying, 5 a rune's condition:
// LanchCondition 0 each round, 1 own hero's HP below value %, 2 round ≥ value, 3 own dead cards ≥ value, 4 own cards on
// the field ≥ value, 5 foe cards on the field ≥ value. AffectType 1 damage to AffectValue2 foe cards, 2 damage to every
// foe card (AffectValue2 % freeze), 3 heal the most hurt own card, 4 heal every own card, 5 own cards' attack up, 6 damage
// to the foe hero, 7 heal the own hero, 8 damage back to the attacker, 9 less damage taken, 10 poison for AffectValue2
// rounds, 11 wait up on AffectValue2 foe waiting cards, 12 AffectValue % to come back to the waiting cards.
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
