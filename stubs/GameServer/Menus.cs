// Stand-in game server, the game menu's own screens: the settings' avatar and nickname (card.php GetAvatarCardids,
// user.php EditAvatar, GetChangeNickCash, ChangeNick, vip.php HideAvatar), gift codes (activityCode.php), the mailbox
// of support tickets (ticket.php) and the fight records (record.php GetFightRecord).
// Per account: State["tickets"] rows {TicketPostId, AddDate "Y-m-d H:i:s", Title, Content, Status "0" unread / "1"},
// seeded from world.json "tickets", the user's NewEmail their unread number; State["giftCodes"] (codes used);
// State["hideAvatar"] (isHide). world.json: "giftCodes" {CODE: {Coins, Cash, Ticket, Cards [{CardId, Amount}]}},
// "changeNickCash" (the gems a new name costs). Fight records: the arena's fights (State["arenaFights"], Arena.cs).
using System.Text.Json.Nodes;

namespace StandInServers;

static class Menus
{
    public static void Register(GameServer server)
    {
        server.AccountCreated += account =>
        {
            var tickets = new JsonArray();
            foreach (JsonNode seed in server.World["tickets"].AsArray())
            {
                JsonObject ticket = seed.DeepClone().AsObject();
                ticket["TicketPostId"] = (tickets.Count + 1).ToString();
                ticket["AddDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                tickets.Add(ticket);
            }
            account.State["tickets"] = tickets;
            account.State["giftCodes"] = new JsonArray();
            Unread(account);
        };

        // The cards owned that the card table has.
        server.Handle("card.php/GetAvatarCardids", req => GameServer.Ok(new JsonObject
        {
            ["CardIds"] = new JsonArray(req.Account.State["cards"].AsArray().Select(c => c["CardId"].ToString()).Distinct()
                .Where(id => Battle.Find(server.World["cards"], "CardId", id) != null).Select(id => (JsonNode)id).ToArray()),
        }));

        server.Handle("user.php/EditAvatar", req =>
        {
            req.Account.User["Avatar"] = req.Field("Avatar") ?? "0";
            return GameServer.Ok(null);
        });

        server.Handle("vip.php/HideAvatar", req =>
        {
            req.Account.State["hideAvatar"] = req.Field("isHide");
            return GameServer.Ok(null);
        });

        server.Handle("user.php/GetChangeNickCash", req => GameServer.Ok(new JsonObject { ["Cash"] = Battle.Int(server.World["changeNickCash"]) }));

        server.Handle("user.php/ChangeNick", req =>
        {
            string name = req.Field("NickName");
            int price = Battle.Int(server.World["changeNickCash"]);
            if (string.IsNullOrWhiteSpace(name)) return GameServer.Error("A name is needed.");
            if (server.Accounts.Values.Any(a => a != req.Account && (string)a.User["NickName"] == name))
                return GameServer.Error("This name is taken.");
            if (Battle.Int(req.Account.User["Cash"]) < price) return GameServer.Error("You don't have enough gems.");
            req.Account.User["Cash"] = (Battle.Int(req.Account.User["Cash"]) - price).ToString();
            req.Account.User["NickName"] = name;
            return GameServer.Ok(null);
        });

        // errorcode "1": no such code, "2": this account has used it.
        server.Handle("activityCode.php/GetActiveCodeReward", req =>
        {
            string code = req.Field("Gscode") ?? "";
            JsonNode gift = server.World["giftCodes"][code];
            JsonArray used = req.Account.State["giftCodes"].AsArray();
            if (gift == null) return GameServer.Ok(new JsonObject { ["errorcode"] = "1" });
            if (used.Any(c => c.ToString() == code)) return GameServer.Ok(new JsonObject { ["errorcode"] = "2" });
            used.Add(code);
            JsonObject user = req.Account.User;
            foreach (string field in new[] { "Coins", "Cash", "Ticket" })
                user[field] = (Battle.Int(user[field]) + Battle.Int(gift[field])).ToString();
            foreach (JsonNode card in gift["Cards"]?.AsArray() ?? new JsonArray())
                for (int i = 0; i < Battle.Int(card["Amount"]); i++)
                    Cards.AddCard(req.Account, card["CardId"].ToString());
            JsonObject answer = gift.DeepClone().AsObject();
            answer["errorcode"] = "0";
            return GameServer.Ok(answer);
        });

        server.Handle("ticket.php/GetTicket", req => GameServer.Ok(Tickets(req.Account).DeepClone()));

        server.Handle("ticket.php/ReadTicket", req =>
        {
            JsonNode ticket = Battle.Find(Tickets(req.Account), "TicketPostId", req.Field("TicketPostId"));
            if (ticket == null) return GameServer.Error("No such mail.");
            ticket["Status"] = "1";
            Unread(req.Account);
            return GameServer.Ok(null);
        });

        server.Handle("ticket.php/DelTicket", req =>
        {
            JsonNode ticket = Battle.Find(Tickets(req.Account), "TicketPostId", req.Field("TicketPostId"));
            if (ticket == null) return GameServer.Error("No such mail.");
            Tickets(req.Account).Remove(ticket);
            Unread(req.Account);
            return GameServer.Ok(null);
        });

        server.Handle("ticket.php/DelTicketAll", req =>
        {
            Tickets(req.Account).Clear();
            Unread(req.Account);
            return GameServer.Ok(null);
        });

        // The player's own ticket, read.
        server.Handle("ticket.php/SetTicket", req =>
        {
            if (string.IsNullOrWhiteSpace(req.Field("Title")) || string.IsNullOrWhiteSpace(req.Field("Content")))
                return GameServer.Error("A title and a text are needed.");
            JsonArray tickets = Tickets(req.Account);
            tickets.Add(new JsonObject
            {
                ["TicketPostId"] = (tickets.Select(t => Battle.Int(t["TicketPostId"])).DefaultIfEmpty(0).Max() + 1).ToString(),
                ["AddDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["Title"] = req.Field("Title"),
                ["Content"] = req.Field("Content"), ["Status"] = "1",
            });
            return GameServer.Ok(null);
        });

        // The player first, then each arena fight, the latest first, with the foe and the address of its replay.
        server.Handle("record.php/GetFightRecord", req =>
        {
            var rows = new JsonArray(Player(req.Account));
            foreach (JsonNode fight in (req.Account.State["arenaFights"]?.AsArray() ?? new JsonArray()).Reverse())
            {
                JsonObject row = Player(server.Accounts[fight["Uid"].ToString()]);
                row["Uid"] = fight["Uid"].ToString();
                row["Type"] = Battle.Int(fight["Type"]);
                row["Time"] = fight["Time"].ToString();
                row["IsWin"] = fight["IsWin"].GetValue<bool>();
                row["Url"] = server.Url + "mapstage.php?do=GetReplay&BattleId=" + fight["BattleId"];
                rows.Add(row);
            }
            return GameServer.Ok(new JsonObject { ["FightRecords"] = rows });
        });
    }

    static JsonArray Tickets(Account account) => account.State["tickets"].AsArray();

    static void Unread(Account account) => account.User["NewEmail"] = Tickets(account).Count(t => t["Status"].ToString() == "0").ToString();

    static JsonObject Player(Account account)
    {
        JsonObject user = account.User;
        return new JsonObject
        {
            ["NickName"] = user["NickName"]?.ToString(), ["Level"] = user["Level"]?.ToString(), ["Win"] = Battle.Int(user["Win"]),
            ["Total"] = Battle.Int(user["Win"]) + Battle.Int(user["Lose"]), ["Avatar"] = user["Avatar"]?.ToString(),
            ["Sex"] = user["Sex"]?.ToString(),
        };
    }
}
