using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The settings popup (StadiumPanel's setting button): switches, language, coupon, credits, terms and
/// achievements. The country from the profile picture popup is RankingProfileTests' path; Facebook bind and
/// log out are in AccountTests.
/// </summary>
public class SettingsTests
{
    static float Switch(string name)
    {
        return GameHarness.Find("popup_setting/" + name).GetComponent<UISlider>().value;
    }

    // Music, sound effects and vibration switched off stay off after a restart; so do the push switches.
    [Fact]
    public void SwitchesAreKeptAcrossARestart()
    {
        using (GameHarness game = new GameHarness())
        {
            game.ToLobby("Sam");
            AccountTests.OpenSettings(game);
            foreach (string s in new[] { "Bgm", "Sfx", "Vibration", "PushAlert", "NightAlert" })
                Assert.Equal(1f, Switch(s));

            game.Click("popup_setting/Bgm");
            game.Click("popup_setting/Sfx");
            game.Click("popup_setting/Vibration");
            game.Click("popup_setting/NightAlert");
            game.Click("popup_setting/CloseBtn");
            game.Run(0.5f);
            Assert.Equal(0, SystemManager.Instance.BgmFlag);
            Assert.Equal(0, PlayerPrefs.GetInt("bgm"));

            game.Restart();
            AccountTests.OpenSettings(game);
            Assert.Equal(0f, Switch("Bgm"));
            Assert.Equal(0f, Switch("Sfx"));
            Assert.Equal(0f, Switch("Vibration"));
            Assert.Equal(1f, Switch("PushAlert"));
            Assert.Equal(0f, Switch("NightAlert"));
            Assert.Equal(0, SystemManager.Instance.SfxFlag);
            Assert.Equal(0, SystemManager.Instance.VibrationFlag);
        }
    }

    // Going to the background schedules the oven's local push as the switches allow: push off turns night alerts
    // off too (and they stay off while push is off); without night alerts a push due at night is dropped.
    [Fact]
    public void PushAndNightAlertSwitchesDecideTheOvenPush()
    {
        using (GameHarness game = new GameHarness())
        {
            Account account = game.ToLobby("Nia");
            System.DateTime tomorrow = System.DateTime.Now.Date.AddDays(1);
            AccountOven free = account.FreeOven(game.Server.Tables);
            free.ready_at = tomorrow.AddHours(3).ToUniversalTime();   // the free oven's timer ends at night
            game.Restart();
            EngineLoop.Pause(false);                                   // back in the app: no push is pending

            EngineLoop.Pause(true);
            Assert.Single(PublisherSdk.LocalPushes);
            Assert.Equal("Your oven is ready to open!", PublisherSdk.LocalPushes[0][1]);
            EngineLoop.Pause(false);
            Assert.Empty(PublisherSdk.LocalPushes);

            AccountTests.OpenSettings(game);
            game.Click("popup_setting/PushAlert");
            Assert.Equal(0f, Switch("NightAlert"));
            game.Click("popup_setting/NightAlert");
            Assert.Equal(0f, Switch("NightAlert"));
            Assert.Equal(0, PlayerPrefs.GetInt("PushAlert"));
            Assert.Equal(0, PlayerPrefs.GetInt("Alert"));
            EngineLoop.Pause(true);
            Assert.Empty(PublisherSdk.LocalPushes);
            EngineLoop.Pause(false);

            game.Click("popup_setting/PushAlert");
            Assert.Equal(1f, Switch("PushAlert"));
            EngineLoop.Pause(true);
            Assert.Empty(PublisherSdk.LocalPushes);
            EngineLoop.Pause(false);

            free.ready_at = tomorrow.AddHours(12).ToUniversalTime();  // by day the push goes out
            game.Restart();
            EngineLoop.Pause(false);
            EngineLoop.Pause(true);
            Assert.Single(PublisherSdk.LocalPushes);
            EngineLoop.Pause(false);
        }
    }

    // A new language is sent to the server (Setting/set) and the open screens are shown in it.
    [Fact]
    public void LanguageChangeRelabelsTheScreens()
    {
        using (GameHarness game = new GameHarness())
        {
            Account account = game.ToLobby("Lena");
            AccountTests.OpenSettings(game);
            Assert.Equal("Settings", GameHarness.Text("popup_setting/Title"));
            game.Click("popup_setting/LanguageBtn");
            game.Click("popup_language/Buttons/btn_lang_ko");

            Assert.True(game.RunUntil(() => account.language_code == "KR"), game.Tail());
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_language") == null, 5f), game.Tail());
            Assert.Equal("설정", GameHarness.Text("popup_setting/Title"));
            Assert.Equal("언어", GameHarness.Text("popup_setting/LanguageBtn/Label"));
            Assert.Equal("KR", PlayerPrefs.GetString("Language"));
        }
    }

    // A known coupon puts its reward in the mailbox; an unknown one and an empty field show their notices.
    [Fact]
    public void CouponRewardGoesToMailboxAndBadCodesShowErrors()
    {
        using (GameHarness game = new GameHarness())
        {
            Account account = game.ToLobby("Cole");
            int mails = account.mails.Count;
            AccountTests.OpenSettings(game);
            game.Click("popup_setting/CouponBtn");

            game.Click("popup_coupon/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice/Text") != null, 5f), game.Tail());
            Assert.Equal("Please enter a coupon code.", GameHarness.Text("popup_notice/Text"));
            game.Click("popup_notice/OkBtn");

            game.Type("popup_coupon/Input", "NOSUCHCODE");
            game.Click("popup_coupon/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice/Text") != null, 5f), game.Tail());
            Assert.Equal("That coupon code is not valid.", GameHarness.Text("popup_notice/Text"));
            game.Click("popup_notice/OkBtn");
            Assert.Equal(mails, account.mails.Count);

            string code = WebApi.Coupons.Keys.First();
            game.Type("popup_coupon/Input", code);
            game.Click("popup_coupon/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice_event/Text") != null, 5f), game.Tail());
            Assert.Equal("Your reward has been sent to the mailbox.", GameHarness.Text("popup_notice_event/Text"));
            Assert.Null(GameHarness.Find("popup_coupon"));
            Assert.Equal(mails + 1, account.mails.Count);
            Assert.Equal(WebApi.Coupons[code], account.mails.Last().goods.Single().amount);
        }
    }

    // Credits shows the build's version; the terms page is opened by URL; the achievements button, with
    // Google Play not signed in, shows nothing.
    [Fact]
    public void CreditsTermsAndAchievementsButtons()
    {
        using (GameHarness game = new GameHarness())
        {
            game.ToLobby("Cruz");
            AccountTests.OpenSettings(game);
            game.Click("popup_setting/CreditBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_credits/Version") != null, 5f), game.Tail());
            Assert.Equal("ver " + Application.version, GameHarness.Text("popup_credits/Version"));
            game.Click("popup_credits/CloseBtn");
            game.Run(0.3f);
            Assert.Null(GameHarness.Find("popup_credits"));

            game.Click("popup_setting/TermsBtn");
            Assert.Contains(game.Log, l => l.EndsWith("OpenURL http://publisher.example/en/wap/conditions.html"));

            Assert.Equal("Google Play", GameHarness.Text("popup_setting/GameCenterBtn/Label"));
            game.Click("popup_setting/GameCenterBtn");
            game.Run(0.5f);
            Assert.Contains(game.Log, l => l.EndsWith("ShowAchievementsUI"));
            Assert.NotNull(GameHarness.Find("popup_setting/CloseBtn"));
            Assert.False(Social.localUser.authenticated);
        }
    }
}
