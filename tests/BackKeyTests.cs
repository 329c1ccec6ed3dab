/*
 * Checks the Escape key at the login screen, reached by tapping the logo scene: on the root layer
 * it asks to quit, and the answer decides player.Quit; over an opened layer it closes only that
 * layer; over a message box it cancels the box with answer 0 instead of asking to quit. Each key
 * press or tap is followed by a short Wait so the UI reacts before the dump is read.
 */
using UnityEngine;
using Xunit;

public class BackKeyTests
{
    /// <summary>
    /// A tap on the logo and half a second lead to the login screen, which the layer test sees as
    /// LoginRegisterUI.
    /// </summary>
    static Host.Player AtLogin()
    {
        var player = NewGame.Start();
        player.Click("LogoScene");
        player.Wait(0.5f);
        return player;
    }

    [Fact]
    public void BackKeyOnTheRootLayerAsksToQuitAndCancelGoesOn()
    {
        using var player = AtLogin();
        player.Key(KeyCode.Escape);
        player.Wait(0.2f);
        Assert.Contains("Agree_Cancel_MsgBox/m_pobjLabel  Are you sure you want to quit the game?", player.Show());

        player.Click("Agree_Cancel_MsgBox/m_objCancel");
        player.Wait(0.2f);
        Assert.DoesNotContain("Agree_Cancel_MsgBox", player.Show());
        Assert.False(player.Quit);
    }

    [Fact]
    public void AgreeInTheQuitBoxQuits()
    {
        using var player = AtLogin();
        player.Key(KeyCode.Escape);
        player.Wait(0.2f);
        player.Click("Agree_Cancel_MsgBox/m_objAgree");
        player.Wait(0.2f);
        Assert.True(player.Quit);
    }

    [Fact]
    public void BackKeyOverAnOpenedLayerGoesBackOneLayer()
    {
        using var player = AtLogin();
        // The help layer is opened straight through the UI system, with no callback, on top of the
        // login screen.
        UISystem.Instance.CreateLayer("CommonWindows/HelpInfoUI", null);
        player.Wait(0.2f);
        Assert.Contains("HelpInfoUI", player.Show());

        player.Key(KeyCode.Escape);
        player.Wait(0.5f);
        string show = player.Show();
        Assert.DoesNotContain("HelpInfoUI", show);
        Assert.DoesNotContain("Agree_Cancel_MsgBox", show);
        Assert.Contains("LoginRegisterUI", show);
    }

    [Fact]
    public void BackKeyOverAMessageBoxCancelsItInsteadOfAskingToQuit()
    {
        using var player = AtLogin();
        // Starts at -1 so an untouched value is told apart from the 0 the box must report when
        // Escape cancels it.
        int answer = -1;
        UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
        {
            Agree_Cancel_MsgBox box = layer.GetComponent<Agree_Cancel_MsgBox>();
            box.Init("app_back");
            box.SetCallback(ret => answer = ret);
        });
        player.Wait(0.2f);

        player.Key(KeyCode.Escape);
        player.Wait(0.2f);
        // The callback got 0, the box is gone and the game did not quit, so Escape answered the
        // box rather than asking to quit.
        Assert.Equal(0, answer);
        Assert.DoesNotContain("Agree_Cancel_MsgBox", player.Show());
        Assert.False(player.Quit);
    }
}
