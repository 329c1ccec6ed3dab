// Stand-in for the publisher's passport (SPP) service: the calls Renbemex.SPP makes, under "passport/".
// Accounts by name (register, log in) and by device (log in by udid); each carries the PUID its game account has.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StandInServers;

public class PassportUser
{
    public string PUID;
    public string Name;
    public string Password;
}

public static class Passport
{
    public static void Register(GameServer server)
    {
        var byName = new Dictionary<string, PassportUser>(StringComparer.OrdinalIgnoreCase);
        var byUdid = new Dictionary<string, PassportUser>();
        int next = 0;
        PassportUser NewUser(string name, string password) =>
            new PassportUser { PUID = (++next + 50000).ToString(), Name = name, Password = password };

        // The game servers of world.json, all answered by this host; the last one is recommended.
        server.Handle("passport/serverlist", req =>
        {
            var list = new JsonArray();
            foreach (JsonNode s in server.World["servers"].AsArray())
            {
                list.Add(new JsonObject
                {
                    ["ServerId"] = (string)s["id"],
                    ["ServerName"] = (string)s["name"],
                    ["GSHost"] = server.Url,
                    ["ChatUrl"] = "127.0.0.1",
                    ["ChatPort"] = server.ChatPort.ToString(),
                });
            }
            return Answer(new JsonObject { ["serverlist"] = list, ["commend"] = (string)list[^1]["ServerId"] });
        });

        // A device's account is made at its first call.
        server.Handle("passport/loginbyudid", req =>
        {
            string udid = req.Field("udid");
            if (string.IsNullOrEmpty(udid)) return Refuse("no device id");
            if (!byUdid.TryGetValue(udid, out var user)) byUdid[udid] = user = NewUser("", "");
            return UserInfo(server, user);
        });

        server.Handle("passport/login", req =>
        {
            if (!byName.TryGetValue(req.Field("userName") ?? "", out var user) || user.Password != req.Field("userPassword"))
                return Refuse("Wrong account or password.");
            return UserInfo(server, user);
        });

        server.Handle("passport/register", req =>
        {
            string name = req.Field("userName"), password = req.Field("userPassword");
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password)) return Refuse("Account and password are needed.");
            if (byName.ContainsKey(name)) return Refuse("This account is already registered.");
            var user = byName[name] = NewUser(name, password);
            return UserInfo(server, user);
        });

        server.Handle("passport/findpassword", req =>
            byName.ContainsKey(req.Field("userName") ?? "") ? Answer(null) : Refuse("No such account."));

        // The signed-in user (PUID, PSign, PTime as its log-in gave them), or null.
        PassportUser Signed(Request req) => byName.Values.Concat(byUdid.Values).FirstOrDefault(u => u.PUID == req.Field("PUID")
            && req.Field("PSign") == Sign(server, u.PUID, req.Field("PTime") ?? ""));

        server.Handle("passport/changepassword", req =>
        {
            PassportUser user = Signed(req);
            if (user == null) return Refuse("Please log in again.");
            if (user.Password != req.Field("oldPassword")) return Refuse("The old password is wrong.");
            if (string.IsNullOrEmpty(req.Field("newPassword"))) return Refuse("A new password is needed.");
            user.Password = req.Field("newPassword");
            return UserInfo(server, user);
        });

        // A device's account takes a name and a password, and logs in by them from then on.
        server.Handle("passport/bindaccount", req =>
        {
            PassportUser user = Signed(req);
            string name = req.Field("userName"), password = req.Field("userPassword");
            if (user == null) return Refuse("Please log in again.");
            if (!string.IsNullOrEmpty(user.Name)) return Refuse("This account has a name already.");
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password)) return Refuse("Account and password are needed.");
            if (byName.ContainsKey(name)) return Refuse("This account is already registered.");
            user.Name = name;
            user.Password = password;
            byName[name] = user;
            return UserInfo(server, user);
        });
    }

    // The signature the game server checks at SppLogin.
    public static string Sign(GameServer server, string puid, string time) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(server.PassportKey + puid + time))).ToLowerInvariant();

    static JsonNode UserInfo(GameServer server, PassportUser user)
    {
        string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        return Answer(new JsonObject
        {
            ["puinfo"] = new JsonObject
            {
                ["PUID"] = user.PUID,
                ["Puname"] = user.Name,
                ["PSign"] = Sign(server, user.PUID, time),
                ["PTime"] = time,
                ["PWSign"] = Sign(server, user.PUID + user.Password, time),
                ["isBind"] = string.IsNullOrEmpty(user.Name) ? "0" : "1",
            },
        });
    }

    static JsonNode Answer(JsonNode data) => new JsonObject { ["retcode"] = 0, ["data"] = data };

    static JsonNode Refuse(string message) => new JsonObject { ["retcode"] = 1, ["message"] = message };
}
