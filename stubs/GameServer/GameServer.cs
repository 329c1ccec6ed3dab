// Stand-in for the game's servers: the PHP game server and the passport (SPP) service, over HTTP on 127.0.0.1.
// Not the real servers: per-account state in memory, seeded from world.json, answering the fields the client reads.
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;

namespace StandInServers;

// A player of the game server. State holds the player's data by area; State["user"] is what GetUserinfo answers.
public class Account
{
    public string Uid;
    public JsonObject State = new JsonObject();
    public JsonObject User => State["user"].AsObject();
}

public class Request
{
    public string Path;
    public string Action;
    public Dictionary<string, string> Form = new Dictionary<string, string>();
    public Account Account;
    public string Field(string name) => Form.TryGetValue(name, out var v) ? v : null;
}

public class GameServer : IDisposable
{
    readonly HttpListener m_listener = new HttpListener();
    readonly Dictionary<string, Func<Request, JsonNode>> m_handlers = new Dictionary<string, Func<Request, JsonNode>>();
    readonly Dictionary<string, Account> m_sessions = new Dictionary<string, Account>();
    public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
    public readonly JsonObject World;
    public string Url { get; private set; }
    // The passport signs its log-ins with this key; the game server checks them with it.
    public readonly string PassportKey = Guid.NewGuid().ToString("N");
    public int ChatPort { get; set; }
    public readonly ChatServer Chat = new ChatServer();
    // The calls served, in order ("file.php/Action"): what the game sent.
    public readonly List<string> Calls = new List<string>();

    // Runs for each new account, after its user is made from world.json's "newUser": areas add their data, tests seed.
    public event Action<Account> AccountCreated;

    public GameServer(string worldPath = null)
    {
        worldPath ??= Path.Combine(AppContext.BaseDirectory, "world.json");
        World = JsonNode.Parse(File.ReadAllText(worldPath)).AsObject();
        DataVersion = (string)World["version"];
        // Each area of the server is a static class with "static void Register(GameServer)".
        foreach (Type area in typeof(GameServer).Assembly.GetTypes())
            area.GetMethod("Register", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(GameServer) })
                ?.Invoke(null, new object[] { this });
    }

    public Account NewAccount()
    {
        var account = new Account { Uid = (Accounts.Count + 1001).ToString() };
        account.State["user"] = World["newUser"].DeepClone();
        account.User["Uid"] = account.Uid;
        Accounts[account.Uid] = account;
        AccountCreated?.Invoke(account);
        return account;
    }

    // Registers the answer to "<file>.php?do=<Action>" (key "file.php/Action") or to a plain path ("passport/login").
    public void Handle(string key, Func<Request, JsonNode> handler) => m_handlers[key] = handler;

    public void Start()
    {
        for (int attempt = 0; ; attempt++)
        {
            int port = FreePort();
            Url = $"http://127.0.0.1:{port}/";
            m_listener.Prefixes.Clear();
            m_listener.Prefixes.Add(Url);
            try { m_listener.Start(); break; }
            catch (HttpListenerException) when (attempt < 5) { }
        }
        Task.Run(Loop);
        ChatPort = Chat.Start();
    }

    static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    async Task Loop()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await m_listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Serve(ctx); }
            catch (Exception e) { Write(ctx, 500, Error(e.Message)); }
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        var req = new Request { Path = ctx.Request.Url.AbsolutePath.Trim('/') };
        foreach (string key in ctx.Request.QueryString.AllKeys)
            if (key != null) req.Form[key] = ctx.Request.QueryString[key];
        if (ctx.Request.HasEntityBody)
        {
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? pair : pair[..eq]);
                req.Form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair[(eq + 1)..]);
            }
        }
        req.Action = req.Field("do");
        string route = req.Action != null ? req.Path + "/" + req.Action : req.Path;
        string sid = ctx.Request.Cookies["PHPSESSID"]?.Value;
        lock (this)
        {
            Calls.Add(route);
            if (sid != null) m_sessions.TryGetValue(sid, out req.Account);
            if (!m_handlers.TryGetValue(route, out var handler))
            {
                Write(ctx, 404, Error("unknown call " + route));
                return;
            }
            // Only the passport, the log-in calls and the channel's files (sdk/, alipay/) are answered without a session.
            JsonNode answer = req.Account == null && !req.Path.StartsWith("passport") && req.Path != "login.php"
                && !req.Path.StartsWith("sdk/") && !req.Path.StartsWith("alipay/")
                ? Error("not logged in") : handler(req);
            if (req.Account != null && (sid == null || !m_sessions.ContainsKey(sid)))
            {
                sid = Guid.NewGuid().ToString("N");
                m_sessions[sid] = req.Account;
                ctx.Response.AppendHeader("Set-Cookie", "PHPSESSID=" + sid + "; path=/");
            }
            Write(ctx, 200, answer);
        }
    }

    static void Write(HttpListenerContext ctx, int code, JsonNode answer)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
        ctx.Response.StatusCode = code;
        ctx.Response.ContentType = "application/json";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes);
        ctx.Response.Close();
    }

    // The game data's version (world.json), sent with each answer: the client refreshes its tables when it changes.
    public static string DataVersion;

    public static JsonNode Ok(JsonNode data) => new JsonObject
    {
        ["status"] = 1, ["data"] = data, ["version"] = DataVersion, ["servertime"] = DateTime.Now.ToString("yyyy-M-d-H-m-s"),
    };

    public static JsonNode Error(string message) => new JsonObject { ["status"] = 0, ["message"] = message };

    // The accounts with points, most first.
    public List<Account> Ranked(Func<Account, int> points) => Accounts.Values.Where(a => points(a) > 0).OrderByDescending(points).ToList();

    // An event's rank lists ("<php>/GetRandList" from StartRank, "<php>/GetMyRandList" around the asker's own rank,
    // from the top when it has no points), Amount ranks each (100 when not given).
    public void HandleRanks(string php, Func<Account, int> points)
    {
        JsonNode RankList(int start, int amount) => Ok(new JsonObject
        {
            ["rankList"] = new JsonArray(Ranked(points).Skip(start - 1).Take(amount).Select((a, i) => (JsonNode)new JsonObject
            {
                ["uid"] = a.Uid, ["nickName"] = a.User["NickName"].DeepClone(), ["level"] = a.User["Level"].DeepClone(),
                ["point"] = points(a), ["rank"] = start + i, ["avatar"] = a.User["Avatar"].DeepClone(), ["sex"] = a.User["Sex"].DeepClone(),
            }).ToArray()),
        });
        int Amount(Request req) => int.TryParse(req.Field("Amount"), out int n) ? n : 100;
        Handle(php + "/GetRandList", req => RankList(Math.Max(1, int.TryParse(req.Field("StartRank"), out int s) ? s : 1), Amount(req)));
        Handle(php + "/GetMyRandList", req => RankList(Math.Max(1, Ranked(points).IndexOf(req.Account) + 1 - Amount(req) / 2), Amount(req)));
    }

    public void Dispose()
    {
        if (m_listener.IsListening) m_listener.Stop();
        m_listener.Close();
        Chat.Dispose();
    }
}
