using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The account jobs of the title and the settings: Facebook and WeChat on the title, the nickname of a new
/// account, the forced update, Facebook bind / log out / switch, Quit and the world reconnect.
/// The guest login and its automatic relogin with the kept id are BootTests' path.
/// </summary>
public class AccountTests
{
    internal const string Gold = "LobbyPanel/TopInfo/Gold/Count";
    internal const string Jewel = "LobbyPanel/TopInfo/Jewel/Count";

    internal static void OpenSettings(GameHarness game)
    {
        game.Click("StadiumPanel/SettingBtn");
        Assert.True(game.RunUntil(() => GameHarness.Find("popup_setting/CloseBtn") != null), game.Tail());
        game.Run(0.2f);
    }

    static bool FacebookTicked()
    {
        return GameHarness.Find("popup_setting/FacebookBtn").GetComponent<UIToggle>().value;
    }

    // Facebook from the title makes the account of the SDK's Facebook user; the next start logs in again as Facebook.
    [Fact]
    public void FacebookLoginFromTitleThenAutomaticFacebookRelogin()
    {
        using (GameHarness game = new GameHarness())
        {
            game.WaitTitle();
            game.Click("TitlePanel/Buttons/FacebookBtn");
            Account account = game.NicknameToLobby("Fiona");
            Assert.Equal(LoginType.facebook, AlvaraManager.Instance.m_LoginType);
            Assert.Equal(account.pub_id, AlvaraManager.Instance.m_AlvaraUserId);
            Assert.Equal((int)LoginType.facebook, PlayerPrefs.GetInt("LoginType"));

            int accounts = game.Server.Accounts.All.Count();
            game.StartClient();
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null), game.Tail());
            Assert.Equal(account.user_idx, AccountManager.user_idx);
            Assert.Equal(LoginType.facebook, AlvaraManager.Instance.m_LoginType);
            Assert.Equal(accounts, game.Server.Accounts.All.Count());
            Assert.Contains(game.Log, l => l.Contains("facebook id {\"id\":"));   // the SDK's Graph call of the automatic login
            Assert.False(string.IsNullOrEmpty(account.facebook_idx));               // Friend/update_facebook_id
        }
    }

    // WeChat is not supported here: the press only logs so, and no login starts.
    [Fact]
    public void WeChatButtonOnlyLogsNotSupported()
    {
        using (GameHarness game = new GameHarness())
        {
            game.WaitTitle();
            game.Click("TitlePanel/Buttons/WeChatBtn");
            game.Run(1f);
            Assert.Contains(game.Log, l => l.Contains("Not supported platform IsWeChatInstalled"));
            Assert.NotNull(GameHarness.Find("TitlePanel/Buttons/GuestBtn"));
            Assert.Null(AlvaraManager.Instance.m_AlvaraUserId);
            Assert.Empty(game.Server.Accounts.All);
        }
    }

    // A taken name and names too short or too long each show their popup and leave the nickname popup for another try.
    [Fact]
    public void NicknameRejectsTakenShortAndLongNamesThenAcceptsAFreeOne()
    {
        using (GameHarness game = new GameHarness())
        {
            Account other = game.Server.Accounts.Create("someone-else", 0);
            other.nick_name = "Taken";
            game.WaitTitle();
            game.Click("TitlePanel/Buttons/GuestBtn");
            game.Click("popup_notice_yn/OkBtn");

            foreach (var bad in new[] { ("Taken", "That nickname is already taken."), ("A", "The nickname is too short."), ("ABCDEFGHIJKLMNO", "The text is too long.") })
            {
                game.Type("popup_nickname/Input", bad.Item1);
                game.Click("popup_nickname/OkBtn");
                Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice/Text") != null), game.Tail());
                Assert.Equal(bad.Item2, GameHarness.Text("popup_notice/Text"));
                game.Click("popup_notice/OkBtn");
                Assert.NotNull(GameHarness.Find("popup_nickname/Input"));
            }

            Account account = game.NicknameToLobby("Freddy");
            Assert.Equal("Freddy", GameHarness.Text("StadiumPanel/NickName"));
            Assert.Equal("Taken", other.nick_name);
            Assert.NotEqual(other.user_idx, account.user_idx);
        }
    }

    // A version below the server's minimum: the version popup, then the store URL is opened and the game quits.
    [Fact]
    public void OldVersionOpensStoreUrlAndQuits()
    {
        using (GameHarness game = new GameHarness())
        {
            game.Server.Accounts.MinVersion = "99.0.0";
            game.WaitTitle();
            game.Click("TitlePanel/Buttons/GuestBtn");
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice/Text") != null), game.Tail());
            Assert.Equal("A new version is out. Please update the game from the store.", GameHarness.Text("popup_notice/Text"));
            Assert.False(EngineLoop.QuitRequested);

            game.Click("popup_notice/OkBtn");
            Assert.True(game.RunUntil(() => EngineLoop.QuitRequested, 10f), game.Tail());
            Assert.Contains(game.Log, l => l.EndsWith("OpenURL http://" + game.Server.Accounts.StoreUrl));
            Assert.Empty(game.Server.Accounts.All);
        }
    }

    // A guest binds Facebook from the settings: the same account, now a Facebook login kept for the next start.
    [Fact]
    public void GuestBindsFacebookAndKeepsItsAccount()
    {
        using (GameHarness game = new GameHarness())
        {
            Account account = game.ToLobby("Gina");
            OpenSettings(game);
            Assert.False(FacebookTicked());

            game.Click("popup_setting/FacebookBtn");
            Assert.True(game.RunUntil(() => account.facebook_idx.Length > 0), game.Tail());
            game.Run(1f);
            Assert.True(FacebookTicked());
            Assert.Equal(LoginType.facebook, AlvaraManager.Instance.m_LoginType);
            Assert.Equal(account.user_idx, AccountManager.user_idx);
            Assert.Single(game.Server.Accounts.All);
            Assert.Null(GameHarness.Find("popup_nickname"));

            game.StartClient();
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null), game.Tail());
            Assert.Equal(account.user_idx, AccountManager.user_idx);
        }
    }

    // Unticking Facebook logs out to the title; binding a Facebook user that has its own account offers the
    // switch, and OK reloads scene 0 into that account.
    [Fact]
    public void LogoutThenBindConflictSwitchesToTheFacebookAccount()
    {
        using (GameHarness game = new GameHarness())
        {
            game.WaitTitle();
            game.Click("TitlePanel/Buttons/FacebookBtn");
            Account facebook = game.NicknameToLobby("Fiona");
            OpenSettings(game);
            Assert.True(FacebookTicked());

            game.Click("popup_setting/FacebookBtn");   // untick: log out
            Assert.True(game.RunUntil(() => GameHarness.Find("TitlePanel/Buttons/GuestBtn") != null), game.Tail());
            Assert.False(PlayerPrefs.HasKey("guest_id"));
            Assert.False(PlayerPrefs.HasKey("LoginType"));
            Assert.Null(GameHarness.Find("LobbyPanel"));

            Account guest = game.ToLobby("Gus");
            OpenSettings(game);
            game.Click("popup_setting/FacebookBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice_yn/Text") != null), game.Tail());
            Assert.Contains("level 1, Fiona", GameHarness.Text("popup_notice_yn/Text"));

            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null && AccountManager.user_idx == facebook.user_idx), game.Tail());
            Assert.Equal("Fiona", GameHarness.Text("StadiumPanel/NickName"));
            Assert.Equal(facebook.pub_id, PlayerPrefs.GetString("guest_id"));
            Assert.Equal("", guest.facebook_idx);
            Assert.Equal(2, game.Server.Accounts.All.Count());
        }
    }

    // Escape with nothing stacked asks to quit; Cancel keeps playing, OK quits.
    [Fact]
    public void EscapeOpensQuitPopupAndOkQuits()
    {
        using (GameHarness game = new GameHarness())
        {
            game.ToLobby("Quinn");
            Input.SetKeyDown(KeyCode.Escape);
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_quit/OkBtn") != null, 5f), game.Tail());
            game.Click("popup_quit/CancelBtn");
            game.Run(0.5f);
            Assert.Null(GameHarness.Find("popup_quit"));
            Assert.False(EngineLoop.QuitRequested);

            OpenSettings(game);
            Input.SetKeyDown(KeyCode.Escape);        // a stacked popup closes first
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_setting") == null, 5f), game.Tail());
            Assert.Null(GameHarness.Find("popup_quit"));

            Input.SetKeyDown(KeyCode.Escape);
            game.Click("popup_quit/OkBtn", 5f);
            Assert.True(EngineLoop.QuitRequested);
        }
    }

    // The world connection drops; Start opens a new socket, and the relogin data brings what changed meanwhile.
    [Fact]
    public void WorldDropThenNewSocketRefreshesGoldJewelsAndOvens()
    {
        using (GameHarness game = new GameHarness())
        {
            Account account = game.ToLobby("Rhea");
            game.Server.World.Stop();
            Assert.True(game.RunUntil(() => !Singleton<ClientMGR>.Instance.IsWorldConnected, 10f), game.Tail());

            lock (game.Server.Accounts.Sync)
            {
                account.gold += 1234;
                account.jewel += 56;
                account.LeagueOven(game.Server.Tables).open_count = 3;
            }
            game.Server.World.Start(game.Server.WorldPort);

            game.Click("StadiumPanel/StartBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text(Gold) == GameHarness.Shown(account.gold), 15f), game.Tail());
            Assert.Equal(GameHarness.Shown(account.jewel), GameHarness.Text(Jewel));
            Assert.Equal(account.gold, AccountManager.gold);
            Assert.Equal(3, AccountManager.m_LeagueOven.open_count);
            Assert.True(Singleton<ClientMGR>.Instance.IsWorldConnected);
            Assert.True(game.Server.World.IsOnline(account.user_idx));
        }
    }
}
