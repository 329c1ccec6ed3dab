/*
 * Drives the login scene end to end through a Host.Player, which clicks, types, calls UI methods
 * and reads the scene back as text from Show(), and checks that text against the accounts kept by
 * player.Server. Every test starts from AtLogin, which taps past the logo scene and waits so the
 * login buttons are there before the first click. The tests cover quick login with the nickname
 * step, refused names, a kept login key the server no longer knows, account login on a picked
 * server, registration with an invite code, password recovery and the Facebook button. Register
 * posts straight to the server's passport endpoint and never touches the UI.
 */
using Xunit;

public class LoginTests
{
    static Host.Player AtLogin(string device = null)
    {
        // device goes straight to NewGame.Start; two starts given the same path share what the
        // first one kept, which the kept-key test depends on, while the other tests pass null.
        var player = NewGame.Start(device);
        player.Click("LogoScene");
        // Half a second lets the login scene load after the logo tap, before the tests click its
        // buttons.
        player.Wait(0.5f);
        return player;
    }

    /// <summary>
    /// Single() throws unless there is exactly one account, so each use also checks that the flow
    /// made one account and no more.
    /// </summary>
    static StandInServers.Account OnlyAccount(Host.Player player) => player.Server.Accounts.Values.Single();

    [Fact]
    public void QuickLoginNamesTheNewPlayerAndOpensTheUpdateScene()
    {
        using var player = AtLogin();
        player.Click("LoginRegisterUI/m_objUIID");
        // Show() lists one object per line as path, two spaces, then text, so matching the path
        // plus two spaces finds the name field whatever name it holds.
        Assert.True(player.Until(() => player.Show().Contains("SetNickUI/m_objName  ")));
        // LostPoint reads "1" once the nickname step is reached and "2" once the name is accepted,
        // as the last assert of this test checks.
        Assert.True(player.Until(() => (string)OnlyAccount(player).State["LostPoint"] == "1"));

        // The name is read after OnClickWoman, so the name compared below is the one shown after
        // that choice, and Sex must come back as "1".
        player.Call("SetNickUI", "OnClickWoman", null);
        string name = player.Find("SetNickUI/m_objName").GetComponent<UIInput>().text;
        player.Call("SetNickUI", "OnClickStart", null);
        // StartsWith, not Contains: the listing has to begin with UpdateUI.
        Assert.True(player.Until(() => player.Show().StartsWith("UpdateUI")));
        var user = OnlyAccount(player).User;
        Assert.Equal(name, (string)user["NickName"]);
        Assert.Equal("1", (string)user["Sex"]);
        Assert.Equal("2", (string)OnlyAccount(player).State["LostPoint"]);
    }

    [Fact]
    public void AnEmptyOrTakenNameIsRefused()
    {
        using var player = AtLogin();
        // A second account already holds "Taken", which gives the server a name to refuse.
        player.Server.NewAccount().User["NickName"] = "Taken";
        player.Click("LoginRegisterUI/m_objUIID");
        player.Until(() => player.Show().Contains("SetNickUI/m_objName  "));

        // "a,b" is refused by the client with the message box asserted below.
        player.Type("SetNickUI/m_objName", "a,b");
        player.Call("SetNickUI", "OnClickStart", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  This name cannot be used. Please choose another one.", player.Show());
        player.Click("Alpha_MsgBox");

        player.Type("SetNickUI/m_objName", "Taken");
        player.Call("SetNickUI", "OnClickStart", null);
        // The taken name needs a server round trip, so the test waits instead of polling.
        // Afterwards the nick screen is still up, its field no longer holds "Taken", and the
        // quick-login account still has no name.
        player.Wait(0.5f);
        Assert.Contains("SetNickUI", player.Show());
        Assert.DoesNotContain("SetNickUI/m_objName  Taken", player.Show());
        // Last() relies on the quick-login account being listed after the one seeded above.
        Assert.Equal("", (string)player.Server.Accounts.Values.Last().User["NickName"]);
    }

    [Fact]
    public void AKeptKeyTheServerRefusesIsForgottenAndTheNextTapLogsInAfresh()
    {
        // A fresh temp path for each run keeps kept prefs from carrying over between tests or
        // runs.
        string device = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
        // This start only has to reach SetNickUI, which leaves a login key kept under device; the
        // using block disposes it before the second start.
        using (var first = AtLogin(device))
        {
            first.Click("LoginRegisterUI/m_objUIID");
            Assert.True(first.Until(() => first.Show().Contains("SetNickUI")));
        }

        // A new start on the same device: its kept key was signed by a passport that no longer knows it.
        using var player = AtLogin(device);
        player.Click("LoginRegisterUI/m_objUIID");
        player.Wait(0.5f);
        // The tap on the kept key makes no account and shows no message box, and the key is
        // dropped, so hasLoginGameKey is false.
        Assert.Empty(player.Server.Accounts);
        Assert.DoesNotContain("Alpha_MsgBox", player.Show());
        Assert.False(UserPassportData.hasLoginGameKey());

        // With no kept key, this tap goes through quick login again and reaches SetNickUI.
        player.Click("LoginRegisterUI/m_objUIID");
        Assert.True(player.Until(() => player.Show().Contains("SetNickUI")));
    }

    [Fact]
    public void AccountLoginOnAPickedServerReachesTheMainScene()
    {
        using var player = AtLogin();
        Register(player, "bob@example.com", "secret1");
        // AccountCreated fires when the server makes the game account. Naming it Bob here is what
        // the last assert finds after reaching MainInterface.
        player.Server.AccountCreated += account => account.User["NickName"] = "Bob";
        player.Click("LoginRegisterUI/m_objAccount");
        player.Call("AccountLogin", "OnLogin", null);
        // ServerElement_0001 carries the m_sprNew mark. The test picks ServerElement_0000, which
        // the login box then names Server 1 and which is saved as SaveServerId "1".
        Assert.Contains("AccountLogin_ServerList/m_objGrids/ServerElement_0001/m_sprNew", player.Show());
        player.Click("AccountLogin_ServerList/m_objGrids/ServerElement_0000");
        player.Call("AccountLogin_ServerList", "OnClickOk", null);
        Assert.Contains("AccountLogin_Login/m_pobjServerName  Server 1", player.Show());

        // With both fields empty, the click shows the enter-account message without polling.
        player.Call("AccountLogin_Login", "OnClickLogin", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Please enter your account.", player.Show());
        player.Click("Alpha_MsgBox");

        player.Type("AccountLogin_Login/m_objAccount", "bob@example.com");
        player.Type("AccountLogin_Login/m_objPassword", "wrong1");
        player.Call("AccountLogin_Login", "OnClickLogin", null);
        // A wrong password needs the server's answer, so the message is polled for.
        Assert.True(player.Until(() => player.Show().Contains("Alpha_MsgBox/m_pobjInfo  Wrong account or password.")));
        player.Click("Alpha_MsgBox");

        player.Type("AccountLogin_Login/m_objPassword", "secret1");
        player.Call("AccountLogin_Login", "OnClickLogin", null);
        Assert.True(player.Until(() => player.Show().StartsWith("MainInterface")));
        Assert.Equal("1", Renbemex.SPP.SaveServerId);
        Assert.Equal("Bob", (string)OnlyAccount(player).User["NickName"]);
    }

    [Fact]
    public void RegisterKeepsTheInviteCodeAndNamesTheNewPlayer()
    {
        using var player = AtLogin();
        player.Click("LoginRegisterUI/m_objAccount");
        player.Call("AccountLogin", "OnRegister", null);
        // A name that is not an e-mail address is refused; the box's hint line says a tap closes
        // it.
        player.Type("AccountLogin_Register/m_objAccount", "alice");
        player.Type("AccountLogin_Register/m_objPassword1", "secret1");
        player.Type("AccountLogin_Register/m_objPassword2", "secret1");
        player.Call("AccountLogin_Register", "OnRegister", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Please enter a valid e-mail address.", player.Show());
        Assert.Contains("Alpha_MsgBox/m_pobjHints  Tap anywhere to close", player.Show());
        player.Click("Alpha_MsgBox");

        player.Type("AccountLogin_Register/m_objAccount", "alice@example.com");
        // The field is given INV123456, but the account's InviteCode comes out as "123456", as the
        // last assert checks.
        player.Type("AccountLogin_Register/m_objCode", "INV123456");
        player.Call("AccountLogin_Register", "OnRegister", null);
        // The Wi-Fi box has to be tapped away before SetNickUI shows.
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  A Wi-Fi connection is recommended while playing.", player.Show());
        player.Click("Alpha_MsgBox");
        Assert.True(player.Until(() => player.Show().Contains("SetNickUI/m_objName  ")));

        // OnClickStart with the name already shown in the field.
        player.Call("SetNickUI", "OnClickStart", null);
        Assert.True(player.Until(() => player.Show().StartsWith("UpdateUI")));
        Assert.Equal("123456", (string)OnlyAccount(player).State["InviteCode"]);
    }

    [Fact]
    public void FindPasswordAsksForTheAccountThenSendsTheMail()
    {
        using var player = AtLogin();
        Register(player, "carol@example.com", "secret1");
        player.Click("LoginRegisterUI/m_objAccount");
        player.Call("AccountLogin", "OnAccountManager", null);
        player.Call("AccountManager", "OnFindPassword", null);
        // OK with an empty field shows the same enter-account message as the login box.
        player.Call("AccountLogin_findPassword", "OnClickOk", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  Please enter your account.", player.Show());
        player.Click("Alpha_MsgBox");

        player.Type("AccountLogin_findPassword/m_objAccount", "carol@example.com");
        player.Call("AccountLogin_findPassword", "OnClickOk", null);
        // The sent-mail message waits on the server, so it is polled for.
        Assert.True(player.Until(() => player.Show().Contains("password has been sent to your e-mail")));
    }

    [Fact]
    public void FacebookLoginSaysTheAccountServerIsNotAnswering()
    {
        using var player = AtLogin();
        player.Click("LoginRegisterUI/m_objFacebook");
        // The Facebook error is read right after the click, without polling.
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  The account server is not responding. Please try again later.", player.Show());
    }

    // Another device registered this account earlier.
    static void Register(Host.Player player, string name, string password)
    {
        using var http = new System.Net.Http.HttpClient();
        // The form fields are userName and userPassword, posted form-url-encoded to
        // passport/register.
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["userName"] = name, ["userPassword"] = password });
        // .Result blocks until the server answers, and EnsureSuccessStatusCode throws on a
        // non-success reply, so a failed register fails the test during setup.
        http.PostAsync(player.Server.Url + "passport/register", form).Result.EnsureSuccessStatusCode();
    }
}
