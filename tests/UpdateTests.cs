using UnityEngine;
using Xunit;

public class UpdateTests
{
    /// <summary>
    /// The five table requests checked across these Facts; each Fact compares the call log with
    /// this list.
    /// </summary>
    static readonly string[] s_szTables = { "mapstage.php/GetMapStageALL", "card.php/GetAllCard", "rune.php/GetAllRune", "card.php/GetAllSkill", "legion.php/GetSetting" };

    static string[] Calls(Host.Player player)
    {
        lock (player.Server) return player.Server.Calls.ToArray();
    }

    /// <summary>
    /// Directory named by the UNITY_PLAYERPREFS environment variable; the cached tables are stored
    /// under its Persistent folder.
    /// </summary>
    static string Device => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");


    [Fact]
    public void FirstStartShowsAHintLoadsTheTablesOntoTheDeviceAndOpensMain()
    {
        using var player = NewGame.Start();
        // Every new account gets a nickname built from its Uid.
        player.Server.AccountCreated += account => account.User["NickName"] = "Player" + account.Uid;
        player.Click("LogoScene");
        player.Wait(0.5f);
        // The tap alone, without the command's settling frames: the screen is looked at frame by frame.
        UICamera.Tap(player.Find("LoginRegisterUI/m_objUIID"));
        string show = "";
        // Up to 600 single frames are waited, so the hint is seen while the update screen is still
        // showing.
        for (int frame = 0; frame < 600 && !show.Contains("UpdateUI/m_pobjHints"); frame++)
        {
            player.Wait(0f);
            show = player.Show();
        }
        // The hint line must start with the checking text and then carry a sentence that begins
        // with a capital and ends with a period.
        Assert.Matches(@"UpdateUI/m_pobjHints  Checking for updates\.\.\. [A-Z][^\n]+\.\n", show);
        Assert.Contains("UpdateUI/m_pobjRate  0\n", show);

        Assert.True(player.Until(() => player.Show().StartsWith("MainInterface")));
        // The sorted lists must match exactly, so each table and cdnurl is called once; a repeat
        // call would lengthen the logged list.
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
        // Only the rune table request answers with an error; the other requests are still served.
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
        using var player = NewGame.AtMain();
        // Clearing the log leaves only the restart's calls to check.
        lock (player.Server) player.Server.Calls.Clear();
        player.Restart();
        player.ToMain();
        Assert.StartsWith("MainInterface", player.Show());
        Assert.Contains("login.php/cdnurl", Calls(player));
        Assert.Empty(Calls(player).Intersect(s_szTables));
        Assert.True(CardDataBase.Instance.IsLoaded);
        Assert.Equal(8, MapDataBase.Instance.MapArray.Length);
    }

    [Fact]
    public void AnEmptyCachedCardTableCountsAsMissingAndIsFetchedAgain()
    {
        using var player = NewGame.AtMain();
        lock (player.Server) player.Server.Calls.Clear();
        // A cached card file holding an empty array is written over the stored table.
        File.WriteAllText(Path.Combine(Device, "Persistent", "AllCards_HXHY_DROID_EN.txt"), "[]");
        player.Restart();
        player.ToMain();
        Assert.StartsWith("MainInterface", player.Show());
        // Only the card table is fetched again; the other cached tables are still read from the
        // device.
        Assert.Equal(new[] { "card.php/GetAllCard" }, Calls(player).Intersect(s_szTables));
        Assert.NotNull(CardDataBase.Instance.GetCardForID("1"));
    }

    [Fact]
    public void ANewDataVersionOnTheServerFetchesEveryTableAgain()
    {
        using var player = NewGame.AtMain();
        lock (player.Server) player.Server.Calls.Clear();
        // DataVersion is set on the server class itself rather than on this player's server.
        StandInServers.GameServer.DataVersion = "2";
        player.Restart();
        player.ToMain();
        Assert.StartsWith("MainInterface", player.Show());
        Assert.Equal(s_szTables.OrderBy(c => c), Calls(player).Intersect(s_szTables).OrderBy(c => c));
        // The client keeps the new version in the HttpVersion preference.
        Assert.Equal("2", PlayerPrefs.GetString("HttpVersion"));
    }
}
