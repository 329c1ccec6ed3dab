using Xunit;

public class OnlineConfigTests
{
    // The release's switches come from the stand-in at the login screen: the channel's GuideBattle style 0 (over the
    // default's 1) takes a new player straight to naming, without the opening battle's scenes behind.
    [Fact]
    public void TheChannelsServedGuideBattleStyleDecidesANewPlayersOpening()
    {
        using var player = NewGame.Start();
        player.Server.World["onlineConfig"]["GuideBattle"]["HXHY_DROID_EN"]["style"] = 0;
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");

        Assert.True(player.Until(() => player.Show().Contains("SetNickUI/m_objName")));
        Assert.DoesNotContain("UpdateUI", player.Show());
    }

    // The config can't be had (status 0): after three more tries the local file is read, and the log-in goes on
    // to the main scene.
    [Fact]
    public void WithoutTheServedConfigTheLogInGoesOn()
    {
        using var player = NewGame.Start();
        player.Server.World.Remove("onlineConfig");
        player.Server.AccountCreated += account => account.User["NickName"] = "Player" + account.Uid;
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");

        Assert.True(player.Until(() => player.Show().StartsWith("MainInterface")));
    }
}
