// Stand-in game server, log-in and player: login.php (SppLogin, cdnurl) and the player's own user.php calls.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Login
{
    public static void Register(GameServer server)
    {
        var byPuid = new Dictionary<string, Account>();

        // A passport user signed by the passport gets its game account (made at its first log-in) and a session.
        server.Handle("login.php/SppLogin", req =>
        {
            string puid = req.Field("PUID") ?? "";
            if (req.Field("PSign") != Passport.Sign(server, puid, req.Field("PTime") ?? ""))
                return Refused("Your log-in has expired, please log in again.");
            if (!byPuid.TryGetValue(puid, out var account)) byPuid[puid] = account = server.NewAccount();
            req.Account = account;
            return GameServer.Ok(new JsonObject
            {
                ["Uid"] = account.Uid,
                ["isSetNick"] = string.IsNullOrEmpty((string)account.User["NickName"]) ? 1 : 0,
            });
        });

        // Nothing is downloaded: the host itself is the CDN.
        server.Handle("login.php/cdnurl", req => GameServer.Ok(new JsonObject { ["cdnurl"] = server.Url }));

        server.Handle("user.php/GetUserinfo", req =>
        {
            req.Account.User["VipLevel"] = Shop.VipLevel(server, req.Account);
            return GameServer.Ok(req.Account.User.DeepClone());
        });

        server.Handle("user.php/EditLostPoint", req =>
        {
            req.Account.State["LostPoint"] = req.Field("LostPoint");
            return GameServer.Ok(null);
        });

        server.Handle("user.php/EditNickName", req =>
        {
            string name = req.Field("NickName");
            if (string.IsNullOrWhiteSpace(name)) return GameServer.Error("A name is needed.");
            if (server.Accounts.Values.Any(a => a != req.Account && (string)a.User["NickName"] == name))
                return GameServer.Error("This name is taken.");
            req.Account.User["NickName"] = name;
            req.Account.User["Sex"] = req.Field("Sex") ?? "0";
            if (!string.IsNullOrEmpty(req.Field("InviteCode"))) req.Account.State["InviteCode"] = req.Field("InviteCode");
            return GameServer.Ok(null);
        });
    }

    // A refusal of type 2: the client forgets its kept log-in key.
    static JsonNode Refused(string message)
    {
        JsonNode answer = GameServer.Error(message);
        answer["type"] = 2;
        return answer;
    }
}
