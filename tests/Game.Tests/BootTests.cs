/*
 * Runs the whole client start against the in-process server through GameHarness: a guest login
 * with a new nickname, then checks that the lobby labels, AccountManager and DataManager match the
 * server's account and tables. It then starts the client again on the same data and checks that it
 * reaches the lobby with the same account and adds no new one.
 */
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Paths of the lobby's count labels, read with GameHarness.Text and compared with
    /// GameHarness.Shown of the server account's values.
    /// </summary>
    const string Gold = "LobbyPanel/TopInfo/Gold/Count";
    const string Jewel = "LobbyPanel/TopInfo/Jewel/Count";

    // Guest login, nickname of the new account, lobby with its gold and jewels; a second start logs straight in.
    [Fact]
    public void GuestLoginAsksNicknameShowsLobbyAndLogsStraightInNextTime()
    {
        using (GameHarness game = new GameHarness())
        {
            game.WaitTitle();
            game.Click("TitlePanel/Buttons/GuestBtn");
            game.Click("popup_notice_yn/OkBtn");
            game.Type("popup_nickname/Input", "Tester");
            game.Click("popup_nickname/OkBtn");

            // The message argument is evaluated after RunUntil returns, so a failure shows the log
            // tail from the end of the wait.
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null), game.Tail()); // the last step of the start
            Account account = game.Server.Accounts.FindByNick("Tester");
            Assert.Equal(GameHarness.Shown(account.gold), GameHarness.Text(Gold));
            Assert.Equal(GameHarness.Shown(account.jewel), GameHarness.Text(Jewel));
            Assert.Null(GameHarness.Find("TitlePanel"));

            // AccountManager holds what the login reply gave
            Assert.Equal(account.user_idx, AccountManager.user_idx);
            Assert.Equal("Tester", AccountManager.nick_name);
            Assert.Equal(account.gold, AccountManager.gold);
            Assert.Equal(account.jewel, AccountManager.jewel);
            Assert.Equal(account.level, AccountManager.level);
            Assert.Equal(account.exp, AccountManager.exp);
            Assert.True(AccountManager.isTutorial);
            // Keys are sorted on both sides because the two dictionaries need not list them in the
            // same order.
            Assert.Equal(account.cookies.Keys.OrderBy(k => k), AccountManager.CookieDictionary.Keys.OrderBy(k => k));
            Assert.Equal(account.DeckCookies(), AccountManager.GetCurrentDeck.CookieIDList);

            // DataManager holds the rows of the static data
            DataManager data = Singleton<DataManager>.Instance;
            JsonArray levels = game.Server.Tables.Root["player_levelupinfo"].AsArray();
            Assert.Equal(levels.Count, data.PlayerLeveLUPInfo.Count);
            foreach (JsonNode row in levels)
                Assert.Equal((int)row["p_level_exp"], data.PlayerLeveLUPInfo[(int)row["p_level"]].exp);
            JsonArray ovens = game.Server.Tables.Root["oveninfo"].AsArray();
            Assert.Equal(ovens.Count, data.OvenInfo.Count);
            Assert.All(ovens, row => Assert.True(data.OvenInfo.ContainsKey((int)row["oven_id"])));

            // a second start with the same data folder: no title buttons, no nickname, the same account
            int accounts = game.Server.Accounts.All.Count();
            game.StartClient();
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null), game.Tail());
            Assert.Equal(GameHarness.Shown(account.gold), GameHarness.Text(Gold));
            Assert.Equal(account.user_idx, AccountManager.user_idx);
            Assert.Equal(accounts, game.Server.Accounts.All.Count());
            Assert.Null(GameHarness.Find("popup_nickname"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }
}
