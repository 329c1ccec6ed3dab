/*
 * Runs the game from launch: checks the logo's version label, taps through to the login screen,
 * then checks its version, account and id fields and the server the client selected.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void LogoShowsTheVersionAndATapOpensTheLoginScreen()
    {
        using var player = NewGame.Start();
        Assert.Contains("LogoScene/m_pobjVersion  ver: 1.0.0", player.Show());

        player.Click("LogoScene");
        player.Wait(0.5f);

        string show = player.Show();
        Assert.DoesNotContain("LogoScene", show);
        Assert.Contains("LoginRegisterUI/m_pobjVersion  ver: 1.0.0\\nsupport@example.com", show);
        Assert.Contains("LoginRegisterUI/m_objAccount", show);
        Assert.Contains("LoginRegisterUI/m_objUIID", show);
        // The selected server's name and game host must match the Url of the server this test
        // started.
        Assert.Equal("Server 2", Renbemex.SPP.ServerName);
        Assert.Equal(player.Server.Url, Renbemex.SPP.GSHost);
    }
}
