using Xunit;

/// <summary>
/// The release switches served at the login screen, and the fallback when they are not served.
/// </summary>
public class OnlineConfigTests
{
    // The release's switches come from the stand-in at the login screen: the channel's GiftCode style 1 (over the
    // default's 0) hides the game menu's gift-code button.
    [Fact]
    public void TheChannelsServedGiftCodeStyleHidesTheMenusGiftCodeButton()
    {
        using var player = NewGame.AtMain();
        player.Call("MainInterface", "OnMenu", null);

        Assert.True(player.Until(() => player.Show().Contains("GameMenu_en/m_btnHelp")));
        Assert.DoesNotContain("GameMenu_en/m_btnGiftCode", player.Show());
    }

    // The config can't be had (status 0): after three more tries the local file is read, none of its switches
    // applies, and the game goes on with the defaults: the game menu keeps its gift-code button.
    [Fact]
    public void WithoutTheServedConfigTheGameGoesOnWithTheDefaults()
    {
        using var player = NewGame.Start();
        player.Server.World.Remove("onlineConfig");
        // AtMain logs in at once, so its steps are written out here to remove the config before
        // the logo is clicked.
        player.Server.AccountCreated += account => account.User["NickName"] = "Player" + account.Uid;
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");
        player.Until(() => player.Show().StartsWith("MainInterface") && !player.Show().Contains("LoadingUI"), 20f);
        player.Call("MainInterface", "OnMenu", null);

        Assert.True(player.Until(() => player.Show().Contains("GameMenu_en/m_btnGiftCode")));
    }
}
