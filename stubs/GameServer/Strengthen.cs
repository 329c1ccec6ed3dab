// Stand-in game server, the strengthen room: streng.php (strengthen a card or a rune, and their previews), card.php
// SaleCardRunes, evolution.php (evolve and wash), cardchip.php (compose and decompose by card chips), chip.php (magic
// card fragments).
// Per account, beside the cards area's State["cards"] and State["runes"]: State["chips"] {CardId: number of chips of
// that card; 6001-6003 the universal chips of 3, 4 and 5 stars}, State["fragments"] [number of each magic card's
// fragments, 9 of them], State["evolution"] {UserCardId, SkillNew} (the skill a preview drew, kept for the next one).
// world.json "strengthen": Color (the most stars a card evolves at), EvolveCoins and WashCoins by star, SkillLevel (at
// which the new skill opens), MagicCardTypes (where each magic card's fragments are found).
using System.Text.Json.Nodes;

namespace StandInServers;

static class Strengthen
{
    static readonly float[] s_CardBaseExp = { 0.6f, 0.7f, 0.8f, 0.9f, 1.0f };
    static readonly int[] s_CardBaseChg = { 2, 3, 5, 8, 10 };
    static readonly int[] s_RuneBaseChg = { 10, 12, 20, 30, 40 };

    public static void Register(GameServer server)
    {
        JsonObject rules = server.World["strengthen"].AsObject();
        JsonNode CardDef(string id) => server.World["cards"].AsArray().FirstOrDefault(c => (string)c["CardId"] == id);
        JsonNode RuneDef(string id) => server.World["runes"].AsArray().FirstOrDefault(r => (string)r["RuneId"] == id);

        // The target gains the materials' experience (as CardRuneMsg counts it), up to level 10 (15 evolved).
        JsonNode StrengthenCard(Request req, bool preview)
        {
            JsonNode target = Find(req.Account, "cards", req.Field("UserCardId1"));
            List<JsonNode> materials = Split(req.Field("UserCardId2")).Select(id => Find(req.Account, "cards", id)).ToList();
            if (target == null || materials.Count == 0 || materials.Any(m => m == null || m == target))
                return GameServer.Error("No such card.");
            int exp = 0;
            foreach (JsonNode m in materials)
            {
                JsonNode def = CardDef((string)m["CardId"]);
                exp += (int)(((int)def["BaseExp"] + (int)m["Exp"]) * s_CardBaseExp[(int)def["Color"] - 1]);
            }
            JsonNode targetDef = CardDef((string)target["CardId"]);
            int coins = exp * s_CardBaseChg[(int)targetDef["Color"] - 1] / 10 * 10;
            int maxLevel = (int)target["Evolution"] == 1 ? 15 : 10;
            return Apply(req.Account, target, "Level", "CardLevel", targetDef["ExpArray"], maxLevel, exp, coins, materials, "cards", preview);
        }
        server.Handle("streng.php/CardPreview", req => StrengthenCard(req, true));
        server.Handle("streng.php/Card", req => StrengthenCard(req, false));

        JsonNode StrengthenRune(Request req, bool preview)
        {
            JsonNode target = Find(req.Account, "runes", req.Field("UserRuneId1"));
            List<JsonNode> materials = Split(req.Field("UserRuneId2")).Select(id => Find(req.Account, "runes", id)).ToList();
            if (target == null || materials.Count == 0 || materials.Any(m => m == null || m == target))
                return GameServer.Error("No such rune.");
            int exp = materials.Sum(m => (int)m["Exp"] + (int)RuneDef((string)m["RuneId"])["BaseExp"]);
            JsonNode targetDef = RuneDef((string)target["RuneId"]);
            int coins = exp * s_RuneBaseChg[(int)targetDef["Color"] - 1] / 10 * 10;
            return Apply(req.Account, target, "Level", "RuneLevel", targetDef["ExpArray"], 4, exp, coins, materials, "runes", preview);
        }
        server.Handle("streng.php/RunePreview", req => StrengthenRune(req, true));
        server.Handle("streng.php/Rune", req => StrengthenRune(req, false));

        // Cards and Runes are "_"-joined user ids; each sells at its Price.
        server.Handle("card.php/SaleCardRunes", req =>
        {
            List<JsonNode> cards = Split(req.Field("Cards")).Select(id => Find(req.Account, "cards", id)).ToList();
            List<JsonNode> runes = Split(req.Field("Runes")).Select(id => Find(req.Account, "runes", id)).ToList();
            if (cards.Contains(null) || runes.Contains(null)) return GameServer.Error("Not your card or rune.");
            int coins = cards.Sum(c => (int)CardDef((string)c["CardId"])["Price"]) + runes.Sum(r => (int)RuneDef((string)r["RuneId"])["Price"]);
            Remove(req.Account, "cards", cards);
            Remove(req.Account, "runes", runes);
            AddCoins(req.Account, coins);
            return GameServer.Ok(new JsonObject { ["Coins"] = coins });
        });

        server.Handle("evolution.php/getcolor", req => GameServer.Ok(new JsonObject { ["Color"] = rules["Color"].DeepClone() }));

        // Type 1 evolves a level-10 card, 2 washes an evolved one; the material is a card of the same CardId or the
        // universal card of its stars. The skill a preview draws is kept for the evolution or wash that follows.
        JsonNode Evolve(Request req, int type, bool preview)
        {
            JsonNode target = Find(req.Account, "cards", req.Field("UserCardId1"));
            JsonNode material = Find(req.Account, "cards", req.Field("UserCardId2"));
            if (target == null || material == null || material == target) return GameServer.Error("No such card.");
            JsonNode def = CardDef((string)target["CardId"]);
            if (type == 1 ? (int)target["Evolution"] == 1 || (int)target["Level"] != 10 : (int)target["Evolution"] != 1)
                return GameServer.Error("This card can't be evolved or washed.");
            if ((string)material["CardId"] != (string)def["CardId"] && (string)material["CardId"] != Universal((int)def["Color"]))
                return GameServer.Error("Wrong material.");
            int coins = (int)rules[type == 1 ? "EvolveCoins" : "WashCoins"][(int)def["Color"] - 1];
            JsonNode kept = req.Account.State["evolution"];
            string skill = kept != null && (string)kept["UserCardId"] == (string)target["UserCardId"] ? (string)kept["SkillNew"] : null;
            if (skill == null)
            {
                string[] skills = server.World["skills"].AsArray().Where(s => (int)s["Type"] == 1 && (string)s["SkillId"] != (string)target["SkillNew"])
                    .Select(s => (string)s["SkillId"]).ToArray();
                skill = skills[Random.Shared.Next(skills.Length)];
            }
            var answer = new JsonObject { ["SkillNew"] = skill, ["Coins"] = coins, ["SkillLevel"] = rules["SkillLevel"].DeepClone() };
            if (preview)
            {
                req.Account.State["evolution"] = new JsonObject { ["UserCardId"] = (string)target["UserCardId"], ["SkillNew"] = skill };
                return GameServer.Ok(answer);
            }
            if (!TakeCoins(req.Account, coins)) return GameServer.Error("Not enough coins.");
            Remove(req.Account, "cards", new[] { material });
            req.Account.State.Remove("evolution");
            target["Evolution"] = 1;
            target["SkillNew"] = skill;
            target["WashTime"] = (int)target["WashTime"] + 1;
            return GameServer.Ok(answer);
        }
        server.Handle("evolution.php/Preview", req => Evolve(req, int.Parse(req.Field("Type") ?? "1"), true));
        server.Handle("evolution.php", req => Evolve(req, 1, false));
        server.Handle("evolution.php/Wash", req => Evolve(req, 2, false));

        // A row for each card the player has chips of, the universal chips always among them.
        server.Handle("cardchip.php/GetCardChip", req =>
        {
            JsonObject chips = Chips(req.Account);
            var rows = new JsonArray();
            foreach (var chip in chips)
            {
                JsonNode def = CardDef(chip.Key);
                rows.Add(new JsonObject
                {
                    ["CardId"] = chip.Key, ["ChipNum"] = (int)chip.Value, ["ChipAmount"] = (int)def["Fragment"],
                    ["Coins"] = (int)def["ComposePrice"], ["Star"] = (int)def["Color"],
                });
            }
            return GameServer.Ok(new JsonObject { ["CardChips"] = rows });
        });

        // The card's own chips go first, then the universal ones of its stars (IsSuper 1: the universal ones first).
        server.Handle("cardchip.php/CompositeChip", req =>
        {
            string id = req.Field("ChipId");
            JsonNode def = CardDef(id);
            JsonObject chips = Chips(req.Account);
            if (def == null || !chips.ContainsKey(id)) return GameServer.Error("No such chip.");
            string universal = Universal((int)def["Color"]);
            if (universal == id) universal = null;
            int need = (int)def["Fragment"], own = (int)chips[id], all = universal == null ? 0 : (int)chips[universal];
            if (own + all < need) return GameServer.Error("Not enough chips.");
            if (!TakeCoins(req.Account, (int)def["ComposePrice"])) return GameServer.Error("Not enough coins.");
            int fromAll = req.Field("IsSuper") == "1" ? Math.Min(all, need) : Math.Max(0, need - own);
            chips[id] = own - (need - fromAll);
            if (universal != null) chips[universal] = all - fromAll;
            return GameServer.Ok(Cards.AddCard(req.Account, id).DeepClone());
        });

        // A card that can be decomposed, not in a deck, gives its DecomposeGet chips of itself.
        server.Handle("cardchip.php/Decompose", req =>
        {
            JsonNode card = Find(req.Account, "cards", req.Field("UserCardId"));
            JsonNode def = card == null ? null : CardDef((string)card["CardId"]);
            if (def == null || (int)def["CanDecompose"] != 1) return GameServer.Error("This card can't be decomposed.");
            if (req.Account.State["decks"].AsArray().Any(d => d["Cards"].AsArray().Any(c => (string)c == (string)card["UserCardId"])))
                return GameServer.Error("The card is in a deck.");
            Remove(req.Account, "cards", new[] { card });
            string id = (string)card["CardId"];
            JsonObject chips = Chips(req.Account);
            chips[id] = (chips.ContainsKey(id) ? (int)chips[id] : 0) + (int)def["DecomposeGet"];
            return GameServer.Ok(new JsonArray(new JsonObject { ["ChipId"] = id, ["ChipNum"] = (int)def["DecomposeGet"] }));
        });

        server.Handle("chip.php/GetUserChip", req =>
        {
            JsonArray types = rules["MagicCardTypes"].AsArray();
            JsonArray fragments = req.Account.State["fragments"]?.AsArray() ?? new JsonArray();
            var answer = new JsonObject();
            for (int i = 0; i < types.Count; i++)
                answer[(i + 1).ToString()] = new JsonObject { ["type"] = (int)types[i], ["num"] = i < fragments.Count ? (int)fragments[i] : 0 };
            return GameServer.Ok(answer);
        });
    }

    // Adds exp to the target up to the level its ExpArray gives (at most maxLevel); unless a preview, takes the coins
    // and the materials. Answers the new total Exp, the level (under levelName) and the coins.
    static JsonNode Apply(Account account, JsonNode target, string levelKey, string levelName, JsonNode expArray, int maxLevel,
        int exp, int coins, List<JsonNode> materials, string key, bool preview)
    {
        int total = Math.Min((int)target["Exp"] + exp, (int)expArray[maxLevel]);
        int level = Enumerable.Range(0, maxLevel + 1).Last(l => (int)expArray[l] <= total);
        if (!preview)
        {
            if (!TakeCoins(account, coins)) return GameServer.Error("Not enough coins.");
            Remove(account, key, materials);
            target["Exp"] = total;
            target[levelKey] = level;
        }
        return GameServer.Ok(new JsonObject { ["Exp"] = total, [levelName] = level, ["Coins"] = coins });
    }

    static string Universal(int stars) => stars >= 3 ? (6001 + stars - 3).ToString() : null;

    static JsonObject Chips(Account account)
    {
        JsonObject chips = (account.State["chips"] ??= new JsonObject()).AsObject();
        foreach (string id in new[] { "6001", "6002", "6003" })
            if (!chips.ContainsKey(id)) chips[id] = 0;
        return chips;
    }

    static JsonNode Find(Account account, string key, string id)
    {
        string idKey = key == "cards" ? "UserCardId" : "UserRuneId";
        return account.State[key].AsArray().FirstOrDefault(x => (string)x[idKey] == id);
    }

    static void Remove(Account account, string key, IEnumerable<JsonNode> items)
    {
        foreach (JsonNode item in items) account.State[key].AsArray().Remove(item);
    }

    static void AddCoins(Account account, int coins) => account.User["Coins"] = (int.Parse((string)account.User["Coins"]) + coins).ToString();

    static bool TakeCoins(Account account, int coins)
    {
        if (int.Parse((string)account.User["Coins"]) < coins) return false;
        AddCoins(account, -coins);
        return true;
    }

    static string[] Split(string ids) => (ids ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries);
}
