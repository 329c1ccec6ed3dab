// Stand-in game server, cards, runes and decks: the player's collection (card.php, rune.php). Per account:
// State["cards"] {UserCardId, CardId, Level, Exp, Evolution, WashTime, SkillNew}, State["runes"] {UserRuneId, RuneId,
// Level, Exp}, State["decks"] {GroupId, Type (1 defence), Cards [UserCardId…], Runes [UserRuneId…]}, user DefaultGroupId.
// A new account gets world.json's "newCards", "newRunes" and a default deck of "newDeck".
using System.Text.Json.Nodes;

namespace StandInServers;

/// <summary>
/// Gives each new account its starting cards, runes and a default deck from the world data, then
/// answers card and rune requests from JSON arrays in the account's State. New user ids and deck
/// ids come from NextId, which is one more than the highest numeric id already in the list, or "1"
/// when the list is empty. Decks hold only user ids, and GetCardGroup turns them back into card and
/// rune objects, silently dropping any id the account no longer owns.
/// </summary>
public static class Cards
{
    public static void Register(GameServer server)
    {
        server.AccountCreated += account =>
        {
            account.State["cards"] = new JsonArray();
            account.State["runes"] = new JsonArray();
            account.State["decks"] = new JsonArray();
            foreach (JsonNode id in server.World["newCards"].AsArray()) AddCard(account, (string)id);
            foreach (JsonNode id in server.World["newRunes"].AsArray()) AddRune(account, (string)id);
            JsonObject deck = server.World["newDeck"].AsObject();
            account.User["DefaultGroupId"] = SaveDeck(account, null, 0, Pick(account, "cards", deck["Cards"]), Pick(account, "runes", deck["Runes"]));
        };

        server.Handle("card.php/GetUserCardIds", req => GameServer.Ok(new JsonObject
        {
            ["CardIds"] = new JsonArray(List(req.Account, "cards").Select(c => (string)c["CardId"]).Distinct().Select(id => (JsonNode)id).ToArray()),
        }));

        server.Handle("rune.php/GetUserRuneIds", req => GameServer.Ok(new JsonObject
        {
            ["RuneIds"] = new JsonArray(List(req.Account, "runes").Select(r => (string)r["RuneId"]).Distinct().Select(id => (JsonNode)id).ToArray()),
        }));

        server.Handle("card.php/GetUserCards", req => GameServer.Ok(new JsonObject { ["Cards"] = req.Account.State["cards"].DeepClone() }));

        server.Handle("rune.php/GetUserRunes", req => GameServer.Ok(new JsonObject { ["Runes"] = req.Account.State["runes"].DeepClone() }));

        server.Handle("card.php/GetCardGroup", req =>
        {
            var groups = new JsonArray();
            foreach (JsonNode deck in List(req.Account, "decks"))
            {
                groups.Add(new JsonObject
                {
                    ["GroupId"] = (string)deck["GroupId"],
                    ["Type"] = (int)deck["Type"],
                    ["UserCardInfo"] = new JsonArray(Find(req.Account, "cards", deck["Cards"]).Select(c => c.DeepClone()).ToArray()),
                    ["UserRuneInfo"] = new JsonArray(Find(req.Account, "runes", deck["Runes"]).Select(r => r.DeepClone()).ToArray()),
                });
            }
            return GameServer.Ok(new JsonObject { ["Groups"] = groups });
        });

        server.Handle("card.php/SetDefalutGroup", req =>
        {
            if (Deck(req.Account, req.Field("GroupId")) == null) return GameServer.Error("No such deck.");
            req.Account.User["DefaultGroupId"] = req.Field("GroupId");
            return GameServer.Ok(null);
        });

        // Cards and Runes are "_"-joined ids of the player's own cards and runes; without GroupId a new deck is made.
        server.Handle("card.php/SetCardGroup", req =>
        {
            string[] cards = Split(req.Field("Cards"));
            string[] runes = Split(req.Field("Runes"));
            if (cards.Length != Find(req.Account, "cards", cards).Count() || runes.Length != Find(req.Account, "runes", runes).Count())
                return GameServer.Error("Not your card or rune.");
            string groupId = req.Field("GroupId");
            if (groupId != null && Deck(req.Account, groupId) == null) return GameServer.Error("No such deck.");
            int type = int.TryParse(req.Field("Type"), out int t) ? t : 0;
            return GameServer.Ok(new JsonObject { ["GroupId"] = SaveDeck(req.Account, groupId, type, cards, runes) });
        });
    }

    // Gives the account a new card (or rune) of that id at level 0; returns it.
    public static JsonObject AddCard(Account account, string cardId, int level = 0)
    {
        var card = new JsonObject
        {
            ["UserCardId"] = NextId(List(account, "cards"), "UserCardId"), ["CardId"] = cardId, ["Level"] = level, ["Exp"] = 0,
            ["Evolution"] = 0, ["WashTime"] = 0, ["SkillNew"] = "",
        };
        account.State["cards"].AsArray().Add(card);
        return card;
    }

    public static JsonObject AddRune(Account account, string runeId, int level = 0)
    {
        var rune = new JsonObject { ["UserRuneId"] = NextId(List(account, "runes"), "UserRuneId"), ["RuneId"] = runeId, ["Level"] = level, ["Exp"] = 0 };
        account.State["runes"].AsArray().Add(rune);
        return rune;
    }

    // Stores the deck (a new one when groupId is null); returns its GroupId.
    public static string SaveDeck(Account account, string groupId, int type, string[] cards, string[] runes)
    {
        JsonNode deck = Deck(account, groupId);
        if (deck == null)
        {
            deck = new JsonObject { ["GroupId"] = groupId = NextId(List(account, "decks"), "GroupId") };
            account.State["decks"].AsArray().Add(deck);
        }
        deck["Type"] = type;
        deck["Cards"] = new JsonArray(cards.Select(id => (JsonNode)id).ToArray());
        deck["Runes"] = new JsonArray(runes.Select(id => (JsonNode)id).ToArray());
        return groupId;
    }

    static IEnumerable<JsonNode> List(Account account, string key) => account.State[key].AsArray();

    static JsonNode Deck(Account account, string groupId) => List(account, "decks").FirstOrDefault(d => (string)d["GroupId"] == groupId);

    // The account's cards (or runes) of these user ids, in their order.
    static IEnumerable<JsonNode> Find(Account account, string key, IEnumerable<string> ids)
    {
        string idKey = key == "cards" ? "UserCardId" : "UserRuneId";
        return ids.Select(id => List(account, key).FirstOrDefault(x => (string)x[idKey] == id)).Where(x => x != null);
    }

    static IEnumerable<JsonNode> Find(Account account, string key, JsonNode ids) => Find(account, key, ids.AsArray().Select(id => (string)id));

    // The user ids of the account's first cards (or runes) of the given game ids, one each.
    static string[] Pick(Account account, string key, JsonNode gameIds)
    {
        string idKey = key == "cards" ? "CardId" : "RuneId", userKey = key == "cards" ? "UserCardId" : "UserRuneId";
        var taken = new List<string>();
        foreach (JsonNode id in gameIds.AsArray())
        {
            JsonNode owned = List(account, key).FirstOrDefault(x => (string)x[idKey] == (string)id && !taken.Contains((string)x[userKey]));
            if (owned != null) taken.Add((string)owned[userKey]);
        }
        return taken.ToArray();
    }

    static string[] Split(string ids) => (ids ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries);

    static string NextId(IEnumerable<JsonNode> list, string key) => (list.Select(x => int.Parse((string)x[key])).DefaultIfEmpty(0).Max() + 1).ToString();
}
