using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

// The shared starts of the tests: each game runs on a device of its own (its own PlayerPrefs folder).
static class NewGame
{
    public static Host.Player Start(string device = null) =>
        new Host.Player(device ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N")));

    // Runs frames until the condition holds (or the time is up); returns whether it holds.
    public static bool Until(this Host.Player player, Func<bool> condition, float seconds = 10f)
    {
        for (float waited = 0f; !condition(); waited += 0.1f)
        {
            if (waited >= seconds) return false;
            player.Wait(0.1f);
        }
        return true;
    }

    // Runs frames until the shown UI holds the text (or the time is up); returns whether it does.
    public static bool Shows(this Host.Player player, string text, float seconds = 5f) =>
        player.Until(() => player.Show().Contains(text), seconds);

    // A new device logs in by quick login; the new player, asked for a name, takes the one offered.
    public static Host.Player AtUpdate()
    {
        var player = Start();
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");
        player.Until(() => player.Show().Contains("SetNickUI/m_objName"));
        player.Call("SetNickUI", "OnClickStart", null);
        player.Until(() => player.Show().StartsWith("UpdateUI"));
        return player;
    }

    // A player who has a name logs in and reaches the main scene, its loading ended. seed sets the new account's data
    // on the stand-in server before its first log-in.
    public static Host.Player AtMain(Action<Account> seed = null)
    {
        var player = Start();
        player.Server.AccountCreated += account =>
        {
            account.User["NickName"] = "Player" + account.Uid;
            seed?.Invoke(account);
        };
        return player.ToMain();
    }

    // A new device logs in by quick login; the new player taps the opening battle's title, takes the skip this channel
    // offers, takes the name offered and reaches the main scene, its loading ended. seed as AtMain's.
    public static Host.Player ThroughOpening(Action<Account> seed = null)
    {
        var player = Start();
        if (seed != null) player.Server.AccountCreated += seed;
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");
        return player.Opening();
    }

    // A new account's opening, from its first title to the main scene, its loading ended.
    public static Host.Player Opening(this Host.Player player)
    {
        player.Until(() => player.Show().Contains("Subtitle(Clone)"));
        player.Wait(1.1f);
        player.Click("Subtitle(Clone)");
        player.Until(() => player.Show().Contains("BattleGround/m_isClick"));
        player.Click("BattleGround/m_isClick");
        player.Call("SetNickUI", "OnClickStart", null);
        player.Until(() => player.Show().StartsWith("MainInterface") && !player.Show().Contains("LoadingUI"), 20f);
        return player;
    }

    // From the logo (a new start, or a restart of a returning player's device): log in by the device, reach main.
    public static Host.Player ToMain(this Host.Player player)
    {
        player.Click("LogoScene");
        player.Wait(0.5f);
        return player.QuickLogin();
    }

    // From the log-in screen: log in by the device, reach main.
    public static Host.Player QuickLogin(this Host.Player player)
    {
        player.Click("LoginRegisterUI/m_objUIID");
        player.Until(() => UserData.Instance.Info != null && player.Show().StartsWith("MainInterface") && !player.Show().Contains("LoadingUI"), 20f);
        return player;
    }

    // From the main scene's menu: log out, back at the log-in screen.
    public static void LogOut(this Host.Player player)
    {
        player.Call("MainInterface", "OnMenu", null);
        Assert.True(player.Until(() => player.Show().Contains("GameMenu_en") && !player.Show().Contains("LoadingUI")));
        player.Call("GameMenu_en", "OnExitGame", null);
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        Assert.True(player.Until(() => player.Show().StartsWith("LoginRegisterUI"), 2f));
        player.Wait(0.5f);
    }

    // Every guide of the main scene done.
    public static void PastTheGuides(Account account) => account.User["FreshStep"] = new JsonObject
    {
        ["1"] = "22", ["2"] = "17", ["3"] = "18", ["4"] = "13", ["5"] = "16", ["6"] = "5", ["7"] = "7", ["8"] = "3", ["9"] = "9", ["10"] = "4",
    };

    // A default deck of two level-15 Town Archers: the first levels fall in a few rounds.
    public static void Archers(Account account)
    {
        account.State["cards"] = new JsonArray(Archer("1"), Archer("2"));
        account.State["decks"] = new JsonArray(new JsonObject { ["GroupId"] = "1", ["Type"] = 0, ["Cards"] = new JsonArray("1", "2"), ["Runes"] = new JsonArray() });
        account.User["DefaultGroupId"] = "1";
    }

    static JsonObject Archer(string id) => new JsonObject
    {
        ["UserCardId"] = id, ["CardId"] = "2", ["Level"] = 15, ["Exp"] = 0, ["Evolution"] = 0, ["WashTime"] = 0, ["SkillNew"] = "",
    };
}
