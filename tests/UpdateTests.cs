using System.Reflection;
using UnityEngine;
using Xunit;

public class UpdateTests
{
    static readonly string[] s_szTables = { "mapstage.php/GetMapStageALL", "card.php/GetAllCard", "rune.php/GetAllRune", "card.php/GetAllSkill", "legion.php/GetSetting" };

    static string[] Calls(Host.Player player)
    {
        lock (player.Server) return player.Server.Calls.ToArray();
    }

    static string Device => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");

    // The game starts again on the device as a new process would: its tables are made again, from the device's files.
    static void Restart()
    {
        foreach (Type table in new[] { typeof(Singleton<MapDataBase>), typeof(Singleton<CardDataBase>), typeof(Singleton<RuneDataBase>), typeof(Singleton<SkillDataBase>), typeof(Singleton<LegionSetting>) })
            table.GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void FirstStartShowsAHintLoadsTheTablesOntoTheDeviceAndOpensMain()
    {
        using var player = NewGame.Start();
        player.Server.AccountCreated += account => account.User["NickName"] = "Player" + account.Uid;
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");
        string show = "";
        for (int frame = 0; frame < 600 && !show.Contains("UpdateUI/m_pobjHints"); frame++)
        {
            player.Wait(0f);
            show = player.Show();
        }
        Assert.Matches(@"UpdateUI/m_pobjHints  Checking for updates\.\.\. [A-Z][^\n]+\.\n", show);
        Assert.Contains("UpdateUI/m_pobjRate  0\n", show);

        Assert.True(player.Until(() => player.Show().StartsWith("MainInterface")));
        Assert.Equal(s_szTables.Append("login.php/cdnurl").OrderBy(c => c), Calls(player).Where(c => s_szTables.Contains(c) || c == "login.php/cdnurl").OrderBy(c => c));
        foreach (string key in new[] { "GetMapStageALL", "AllCards", "AllRunes", "AllSkills", "LegionSetting" })
            Assert.True(File.Exists(Path.Combine(Device, "Persistent", key + "_HXHY_DROID_EN.txt")), key);
        Assert.Equal(8, MapDataBase.Instance.MapArray.Length);
    }

    [Fact]
    public void ARefusedTableShowsTheNetworkErrorAndATapGoesBackToTheLoginScreen()
    {
        using var player = NewGame.Start();
        player.Server.AccountCreated += account => account.User["NickName"] = "Player" + account.Uid;
        player.Server.Handle("rune.php/GetAllRune", req => StandInServers.GameServer.Error("The rune table is being rebuilt."));
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");
        Assert.True(player.Until(() => player.Show().Contains("Alpha_MsgBox")));
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Network error. Please check your connection and try again.", player.Show());

        player.Click("Alpha_MsgBox");
        Assert.True(player.Until(() => player.Show().StartsWith("LoginRegisterUI")));
        Assert.DoesNotContain("MainInterface", player.Show());
    }

    [Fact]
    public void NextStartReadsTheTablesFromTheDeviceAndSendsOnlyCdnurl()
    {
        string device;
        using (var first = NewGame.AtMain())
            device = Device;
        Restart();

        using var player = NewGame.AtMain(null, device);
        Assert.StartsWith("MainInterface", player.Show());
        Assert.Contains("login.php/cdnurl", Calls(player));
        Assert.Empty(Calls(player).Intersect(s_szTables));
        Assert.True(CardDataBase.Instance.IsLoaded);
        Assert.Equal(8, MapDataBase.Instance.MapArray.Length);
    }

    [Fact]
    public void AnEmptyCachedCardTableCountsAsMissingAndIsFetchedAgain()
    {
        string device;
        using (var first = NewGame.AtMain())
            device = Device;
        File.WriteAllText(Path.Combine(device, "Persistent", "AllCards_HXHY_DROID_EN.txt"), "[]");
        Restart();

        using var player = NewGame.AtMain(null, device);
        Assert.StartsWith("MainInterface", player.Show());
        Assert.Equal(new[] { "card.php/GetAllCard" }, Calls(player).Intersect(s_szTables));
        Assert.NotNull(CardDataBase.Instance.GetCardForID("1"));
    }

    [Fact]
    public void ANewDataVersionOnTheServerFetchesEveryTableAgain()
    {
        string device;
        using (var first = NewGame.AtMain())
            device = Device;
        Restart();

        using var player = NewGame.Start(device);
        StandInServers.GameServer.DataVersion = "2";
        player.Server.AccountCreated += account => account.User["NickName"] = "Player" + account.Uid;
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");
        Assert.True(player.Until(() => player.Show().StartsWith("MainInterface")));
        Assert.Equal(s_szTables.OrderBy(c => c), Calls(player).Intersect(s_szTables).OrderBy(c => c));
        Assert.Equal("2", PlayerPrefs.GetString("HttpVersion"));
    }
}
