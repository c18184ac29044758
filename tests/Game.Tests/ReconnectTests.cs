using System.Globalization;
using GameServer;
using Xunit;

/// <summary>
/// The world connection drops during an AI match: the broken-connection popup, its OK opens a new socket that
/// logs in again, and the relogin data brings the gold, jewels and ovens the server changed meanwhile.
/// </summary>
public class ReconnectTests
{
    const string Gold = "LobbyPanel/TopInfo/Gold/Count";
    const string Jewel = "LobbyPanel/TopInfo/Jewel/Count";

    static string Shown(int amount)
    {
        return amount.ToString("#,##0", CultureInfo.InvariantCulture);
    }

    [Fact]
    public void WorldDropInAiMatchPopupThenReloginRefreshesGoldJewelsAndOvens()
    {
        using (GameHarness game = new GameHarness())
        {
            Assert.True(game.RunUntil(() => GameHarness.Find("TitlePanel/Buttons/GuestBtn") != null), game.Tail());
            game.Run(1f);
            game.Click("TitlePanel/Buttons/GuestBtn");
            game.Click("popup_notice_yn/OkBtn");
            game.Type("popup_nickname/Input", "Remy");
            game.Click("popup_nickname/OkBtn");
            game.Click("popup_Event/CloseBtn");
            game.Run(0.5f);
            Account account = game.Server.Accounts.FindByNick("Remy");
            Assert.NotNull(account);

            game.Click("StadiumPanel/StartBtn");
            Assert.True(game.RunUntil(() => GameManager.m_GameMode == eGameMode.AI && GameHarness.Find("ingame/Score") != null, 60f), game.Tail());

            // the server's world listener stops (closing the session) and comes back
            game.Server.World.Stop();
            game.Server.World.Start(game.Server.WorldPort);
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice/OkBtn") != null, 10f), game.Tail());
            Assert.Equal("The connection was lost. Try again?", GameHarness.Text("popup_notice/Text"));

            lock (game.Server.Accounts.Sync)
            {
                account.gold += 1234;
                account.jewel += 56;
                account.LeagueOven(game.Server.Tables).open_count = 3;
            }
            game.Click("popup_notice/OkBtn");
            Assert.True(game.RunUntil(() => game.Server.World.IsOnline(account.user_idx), 15f), game.Tail());
            Assert.True(game.RunUntil(() => GameHarness.Text(Gold) == Shown(account.gold), 15f), game.Tail());
            Assert.Equal(Shown(account.jewel), GameHarness.Text(Jewel));
            Assert.Equal(account.jewel, AccountManager.jewel);
            Assert.Equal(3, AccountManager.m_LeagueOven.open_count);
            Assert.True(Singleton<ClientMGR>.Instance.IsWorldConnected);
        }
    }
}
