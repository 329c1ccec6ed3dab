using System.Text.Json.Nodes;
using StandInServers;
using Xunit;

public class GuideTests
{
    static Account OnlyAccount(Host.Player player) => player.Server.Accounts.Values.Single();

    [Fact]
    public void ANewPlayerPlaysTheOpeningBattleThenTakesANameAndReachesMain()
    {
        using var player = NewGame.Start();
        // This channel's entry offers the skip (style 2); style 1 plays the opening without one.
        player.Server.World["onlineConfig"]["GuideBattle"]["HXHY_DROID_EN"]["style"] = 1;
        player.Click("LogoScene");
        player.Wait(0.5f);
        player.Click("LoginRegisterUI/m_objUIID");
        Assert.True(player.Until(() => player.Show().Contains("Subtitle(Clone)/m_uiLabel  Long ago, the Dread Host")));
        Assert.Contains("Background_1(Clone)", player.Show());
        player.Wait(1.1f);
        player.Click("Subtitle(Clone)");
        Assert.True(player.Until(() => player.Show().Contains("White_Dialog/m_objContent")));
        Assert.DoesNotContain("BattleGround/m_isClick", player.Show());

        string[] speakers = { "Masked Sage", "Aren the Bold", "Masked Sage", "Dark Lord", "Dark Lord", "Aren the Bold", "Queen Isolde" };
        for (int i = 0; i < speakers.Length; i++)
        {
            Assert.True(player.Until(() => player.Show().Contains("White_Dialog/m_objContent")), "dialogue " + (i + 1));
            Assert.Contains("Name  " + speakers[i] + "\n", player.Show());
            if (i == 6) Assert.Contains("White_Dialog/m_objContent  The Dark Lord falls...", player.Show());
            player.Click("White_Dialog");
        }

        Assert.True(player.Until(() => player.Show().Contains("Subtitle(Clone)/m_uiLabel  Years have passed.")));
        Assert.Contains("Background_2(Clone)", player.Show());
        player.Wait(1.1f);
        player.Click("Subtitle(Clone)");
        Assert.True(player.Until(() => !player.Show().Contains("BattleGround")));
        Assert.Contains("SetNickUI/m_objName", player.Show());

        player.Type("SetNickUI/m_objName", " ");
        player.Call("SetNickUI", "OnClickStart", null);
        Assert.Contains("Alpha_MsgBox/m_pobjInfo  This name cannot be used. Please choose another one.", player.Show());
        player.Click("Alpha_MsgBox");
        player.Type("SetNickUI/m_objName", "Rowan");
        player.Call("SetNickUI", "OnClickStart", null);
        Assert.True(player.Until(() => player.Show().StartsWith("MainInterface"), 20f));
        Assert.Contains("MainInterface/m_pobjNameLabel  Rowan", player.Show());
        Assert.Equal("Rowan", (string)OnlyAccount(player).User["NickName"]);
        Assert.Equal("2", (string)OnlyAccount(player).State["LostPoint"]);
        Assert.DoesNotContain("battle", string.Join(",", player.Server.Calls));
    }
}
