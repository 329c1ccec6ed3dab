// Stand-in game server, the muse (meditation.php): a make at one of four NPCs costs coins and puts an item on a board
// of ten: Type 1 a chip (Value its colour: 3 blue, 4 purple, 5 gold), 2 a rune (Value its RuneId), 3 waste (Value 1-5).
// Deal sells the waste and keeps the chips and runes; Exchange trades chips for a 3-5 star rune. Per account
// State["muse"]: {NpcList [unlocked 1-based ids], Board [{Type, Value}], Chips {"3", "4", "5"}}; coins are the user's,
// runes go to State["runes"]. world.json "muse": Npcs [{Price, Next (% chance to unlock the next NPC), Draws [{Type,
// Value, Weight}]}], WastePrice by waste kind.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Muse
{
    public static void Register(GameServer server)
    {
        JsonObject world = server.World["muse"].AsObject();
        JsonArray npcs = world["Npcs"].AsArray();

        server.AccountCreated += account => account.State["muse"] = new JsonObject
        {
            ["NpcList"] = new JsonArray(1), ["Board"] = new JsonArray(), ["Chips"] = new JsonObject { ["3"] = 0, ["4"] = 0, ["5"] = 0 },
        };

        server.Handle("meditation.php/Info", req =>
        {
            JsonObject answer = State(req, out JsonObject muse);
            answer["AwardList"] = muse["Board"].DeepClone();
            return GameServer.Ok(answer);
        });

        server.Handle("meditation.php/Npc", req =>
        {
            JsonObject muse = req.Account.State["muse"].AsObject();
            int npcId = int.TryParse(req.Field("NpcId"), out int n) ? n : 0;
            if (!muse["NpcList"].AsArray().Any(id => (int)id == npcId)) return GameServer.Error("This muse is not open yet.");
            JsonObject npc = npcs[npcId - 1].AsObject();
            if (Coins(req.Account) < (int)npc["Price"]) return GameServer.Error("Not enough coins.");
            if (muse["Board"].AsArray().Count >= 10) return GameServer.Error("The board is full: deal with it first.");

            req.Account.User["Coins"] = (Coins(req.Account) - (int)npc["Price"]).ToString();
            JsonArray draws = npc["Draws"].AsArray();
            int roll = Random.Shared.Next(draws.Sum(d => (int)d["Weight"]));
            JsonNode draw = draws.First(d => (roll -= (int)d["Weight"]) < 0);
            var item = new JsonObject { ["Type"] = (int)draw["Type"], ["Value"] = (int)draw["Value"] };
            muse["Board"].AsArray().Add(item);
            if (npcId < npcs.Count && Random.Shared.Next(100) < (int)npc["Next"] && !muse["NpcList"].AsArray().Any(id => (int)id == npcId + 1))
                muse["NpcList"].AsArray().Add(npcId + 1);

            JsonObject answer = State(req, out _);
            answer["AwardItem"] = item.DeepClone();
            return GameServer.Ok(answer);
        });

        // Waste is sold at its price; chips and runes are kept; the board empties.
        server.Handle("meditation.php/Deal", req =>
        {
            JsonObject muse = req.Account.State["muse"].AsObject();
            var sells = new JsonArray();
            var rewards = new JsonArray();
            foreach (var kind in muse["Board"].AsArray().GroupBy(i => ((int)i["Type"], (int)i["Value"])))
            {
                (int type, int value) = kind.Key;
                var row = new JsonObject { ["Type"] = type, ["Value"] = value, ["Num"] = kind.Count() };
                if (type == 3)
                {
                    req.Account.User["Coins"] = (Coins(req.Account) + (int)world["WastePrice"][value.ToString()] * kind.Count()).ToString();
                    sells.Add(row);
                    continue;
                }
                if (type == 1) muse["Chips"][value.ToString()] = (int)muse["Chips"][value.ToString()] + kind.Count();
                if (type == 2) foreach (JsonNode rune in kind) Cards.AddRune(req.Account, value.ToString());
                rewards.Add(row);
            }
            muse["Board"] = new JsonArray();
            return GameServer.Ok(new JsonObject { ["Coins"] = Coins(req.Account), ["Sells"] = sells, ["Rewards"] = rewards });
        });

        server.Handle("meditation.php/ExchangeList", req => GameServer.Ok(Chips(req.Account)));

        // A 3-5 star rune for its Fragment chips of its star's colour.
        server.Handle("meditation.php/Exchange", req =>
        {
            JsonNode rune = server.World["runes"].AsArray().FirstOrDefault(r => (string)r["RuneId"] == req.Field("RuneId"));
            int star = rune == null ? 0 : (int)rune["Color"];
            if (star < 3 || star > 5) return GameServer.Error("This rune is not exchanged.");
            JsonObject chips = req.Account.State["muse"]["Chips"].AsObject();
            if ((int)chips[star.ToString()] < (int)rune["Fragment"]) return GameServer.Error("Not enough chips.");
            chips[star.ToString()] = (int)chips[star.ToString()] - (int)rune["Fragment"];
            Cards.AddRune(req.Account, (string)rune["RuneId"]);
            return GameServer.Ok(Chips(req.Account));
        });
    }

    static int Coins(Account account) => int.Parse((string)account.User["Coins"]);

    static JsonObject State(Request req, out JsonObject muse)
    {
        muse = req.Account.State["muse"].AsObject();
        return new JsonObject { ["Coins"] = Coins(req.Account), ["NpcList"] = muse["NpcList"].DeepClone() };
    }

    static JsonObject Chips(Account account)
    {
        JsonNode chips = account.State["muse"]["Chips"];
        return new JsonObject { ["Fragment_3"] = (int)chips["3"], ["Fragment_4"] = (int)chips["4"], ["Fragment_5"] = (int)chips["5"] };
    }

}
