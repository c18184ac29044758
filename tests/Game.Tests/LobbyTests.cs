using System;
using System.Globalization;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby's tabs, the stadium's ovens, the league-oven inventory, the mailbox, events, daily attendance and the
/// season medal notice, from their buttons to what they show.
/// </summary>
public class LobbyTests
{
    // Taps the open-box popup until every reward is shown and it closes.
    static void TakeBox(GameHarness game)
    {
        Assert.True(game.RunUntil(() => GameHarness.Find("popup_open_box") != null), game.Tail());
        for (int i = 0; i < 40 && GameHarness.Find("popup_open_box") != null; i++)
        {
            game.Run(1.5f);
            game.Device.Execute("click popup_open_box/Touch");
        }
        Assert.Null(GameHarness.Find("popup_open_box"));
    }

    // Free oven: the ready oven opens, popup_open_box shows the goods the server gave, the account holds them and
    // the oven's timer starts.
    [Fact]
    public void FreeOvenOpensBoxWithTheServersGoods()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("FreeOven");
            int gold = me.gold;
            game.Click("StadiumPanel/m_freeOvenBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_open_box") != null), game.Tail());
            Assert.True(me.gold > gold);
            Assert.Equal(me.gold, AccountManager.gold);
            // the first goods shown: the gold the server gave
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_open_box/Goods/Count") == "+ " + (me.gold - gold), 5f), game.Tail());
            Assert.Equal(DataManager.Instance.GetLanguage("gold"), GameHarness.Text("popup_open_box/Goods/Name"));
            TakeBox(game);
            Assert.Null(GameHarness.Find("StadiumPanel/m_freeOvenBtn"));
            Assert.StartsWith("[BC680E]03:59:", GameHarness.Text("StadiumPanel/m_freeOvenTimeLabel"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // League oven: once its count reaches the goal and its timer is done, it opens; the account holds the goods and the
    // oven's count starts again.
    [Fact]
    public void LeagueOvenOpensWhenItsCountIsReached()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("LeagueOven");
            AccountOven oven;
            lock (game.Server.Accounts.Sync)
            {
                oven = me.LeagueOven(game.Server.Tables);
                oven.open_count = 10;
            }
            game.Restart();
            int gold = me.gold;
            game.Click("StadiumPanel/m_LeagueOvenBtn");
            TakeBox(game);
            Assert.True(me.gold > gold);
            Assert.Equal(me.gold, AccountManager.gold);
            Assert.Equal(0, oven.open_count);
            Assert.Null(GameHarness.Find("StadiumPanel/m_LeagueOvenBtn"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // A part of the n-th row (from the top) of a list when it shows, or null.
    static GameObject Part(string rows, int n, string part)
    {
        GameObject row = GameHarness.Find(rows + "#" + n);
        Transform t = row != null ? row.transform.Find(part) : null;
        return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
    }

    static string PartText(string rows, int n, string part)
    {
        GameObject go = Part(rows, n, part);
        return go != null ? go.GetComponent<UILabel>().text : null;
    }

    const string Slots = "popup_giftbox/OvenList/league_oven";
    const string Mails = "popup_giftbox/MailList/Gift_info";

    // The part (Start, Opening, Ready, Lock, Empty...) of the n-th inventory slot when it shows, or null.
    static GameObject Slot(int n, string part)
    {
        return Part(Slots, n, part);
    }

    static string SlotText(int n, string part)
    {
        return PartText(Slots, n, part);
    }

    // Taps a part of a row once it shows (the console finds the row as `ROWS#N`).
    static void ClickPart(GameHarness game, string rows, int n, string part)
    {
        Assert.True(game.RunUntil(() => Part(rows, n, part) != null, 10f), rows + "#" + n + " " + part + "\n" + game.Tail());
        EngineLoop.Frame();
        UIEventListener.Click(Part(rows, n, part));
    }

    static void ClickSlot(GameHarness game, int n, string part)
    {
        ClickPart(game, Slots, n, part);
    }

    // League-oven inventory: a slot's timer starts; opening it now costs jewels after a confirmation and gives its
    // goods; a locked slot is unlocked for jewels.
    [Fact]
    public void InventoryStartsTimerOpensNowForJewelsAndUnlocksSlot()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Inventory");
            game.Click("StadiumPanel/MailBoxBtn");
            ClickSlot(game, 1, "Start");
            Assert.True(game.RunUntil(() => Slot(1, "Opening") != null), game.Tail());
            Assert.NotNull(me.slots[0].opening_until);
            Assert.Matches("^(0h 59m|1h 0m)$", SlotText(1, "Opening/Time"));

            // open now: the price shown is asked in a confirmation
            int jewel = me.jewel, gold = me.gold;
            ClickSlot(game, 1, "Opening");
            string price = SlotText(1, "Opening/Jewel");
            game.Click("popup_buy_formation/OkBtn");
            TakeBox(game);
            Assert.Equal(jewel - int.Parse(price), me.jewel);
            Assert.Equal(me.jewel, AccountManager.jewel);
            Assert.True(me.gold > gold);
            Assert.False(me.slots[0].Filled);
            Assert.NotNull(Slot(1, "Empty"));

            // unlock the fifth slot
            jewel = me.jewel;
            ClickSlot(game, 5, "Lock");
            Assert.Equal("250", SlotText(5, "Lock/Jewel"));
            game.Click("popup_buy_formation/OkBtn");
            Assert.True(game.RunUntil(() => Slot(5, "Empty") != null), game.Tail());
            Assert.Equal(5, me.slots.Count);
            Assert.Equal(jewel - 250, me.jewel);
            Assert.Equal(me.jewel, AccountManager.jewel);
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // League-oven inventory: while the second slot's timer runs the first waits; when it ends, the client asks the
    // server for that slot and the slot and the badges show the oven ready; then it opens for free.
    [Fact]
    public void InventoryTimerEndOpensForFree()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Timer");
            lock (game.Server.Accounts.Sync)
            {
                me.AddInventoryOven(me.slots[0].oven_id, 1);
                me.slots[1].open_time = 3;
            }
            game.Click("StadiumPanel/MailBoxBtn");
            ClickSlot(game, 2, "Start");
            Assert.True(game.RunUntil(() => Slot(1, "Wait") != null && Slot(2, "Opening") != null, 5f), game.Tail());
            Assert.True(game.RunUntil(() => Slot(2, "Ready") != null, 10f), game.Tail());
            // the client's timer runs in game time, the server's in real time (the harness runs the game faster)
            Assert.True(game.RunUntil(() => GameHarness.Text("StadiumPanel/MailBoxBtn/New") == "1", 30f), game.Tail());
            Assert.Equal("1", GameHarness.Text("popup_giftbox/Tabs/League/New"));
            Assert.Null(AccountManager.m_OpeningOvenTime);
            Assert.NotNull(Slot(1, "Start"));
            int jewel = me.jewel;
            ClickSlot(game, 2, "Ready");
            TakeBox(game);
            Assert.Equal(jewel, me.jewel);
            Assert.False(me.slots[1].Filled);
            Assert.Null(GameHarness.Find("StadiumPanel/MailBoxBtn/New"));
            Assert.Null(GameHarness.Find("popup_notice"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // League-oven inventory: unlocking a slot without the jewels it costs shows the server's error; nothing changes.
    [Fact]
    public void UnlockWithoutEnoughJewelsShowsTheError()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Poor");
            lock (game.Server.Accounts.Sync)
                me.jewel = 100;
            game.Click("StadiumPanel/MailBoxBtn");
            ClickSlot(game, 5, "Lock");
            game.Click("popup_buy_formation/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice") != null, 5f), game.Tail());
            Assert.Equal(DataManager.Instance.GetLanguage("STATUS_JEWEL_ERROR"), GameHarness.Text("popup_notice/Text"));
            Assert.Equal(100, me.jewel);
            Assert.Equal(4, me.slots.Count);
            Assert.NotNull(Slot(5, "Lock"));
        }
    }

    // After a match the result asks for the league-oven count: the stadium's count follows the server's.
    [Fact]
    public void LeagueOvenCountFollowsTheServerAfterAMatch()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("OvenCount");
            Assert.Equal("[FFFFFF]0 / 10", GameHarness.Text("StadiumPanel/m_LeagueOvenCountLabel"));
            lock (game.Server.Accounts.Sync)
                me.AddLeagueOvenCount(3, game.Server.Tables);
            Singleton<NetworkManager>.Instance.GetLeagueOvenCount(); // as ResultPanel does after a match
            Assert.True(game.RunUntil(() => GameHarness.Text("StadiumPanel/m_LeagueOvenCountLabel") == "[FFFFFF]3 / 10", 10f), game.Tail());
            Assert.Equal(0.3f, GameHarness.Find("StadiumPanel/m_LeagueOvenSlider").GetComponent<UISlider>().value, 3);
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    static bool On(string path)
    {
        GameObject go = GameHarness.Find(path);
        return go != null && go.GetComponent<UIToggle>().value;
    }

    // The lobby's tabs each show their panel (only that one) with its toggle on; the gold and jewel buttons jump to
    // the shop, scrolled to their rows (gold lies below the jewels).
    [Fact]
    public void TabsShowTheirPanelsAndGoodsButtonsJumpToTheShop()
    {
        using (GameHarness game = new GameHarness())
        {
            game.ToLobby("Tabs");
            string[] tabs = { "Cookie", "Shop", "Social", "Champion", "Stadium" };
            foreach (string tab in tabs)
            {
                game.Click("LobbyPanel/Tabs/" + tab);
                Assert.True(game.RunUntil(() => GameHarness.Find(tab + "Panel") != null, 5f), tab + "\n" + game.Tail());
                Assert.True(On("LobbyPanel/Tabs/" + tab));
                foreach (string other in tabs.Where(t => t != tab))
                {
                    Assert.Null(GameHarness.Find(other + "Panel"));
                    Assert.False(On("LobbyPanel/Tabs/" + other));
                }
                // the top bar (gold, jewels) shows except on the social and champion tabs
                Assert.Equal(tab != "Social" && tab != "Champion", GameHarness.Find("LobbyPanel/TopInfo") != null);
            }

            game.Click("LobbyPanel/TopInfo/Jewel");
            Assert.True(game.RunUntil(() => GameHarness.Find("ShopPanel") != null, 5f), game.Tail());
            Assert.True(On("LobbyPanel/Tabs/Shop"));
            Assert.Null(GameHarness.Find("StadiumPanel"));
            game.Run(2f);
            float jewelRow = GameHarness.Find("ShopPanel/m_ShopScrollView").transform.localPosition.y;
            game.Click("LobbyPanel/Tabs/Stadium");
            game.Click("LobbyPanel/TopInfo/Gold");
            Assert.True(game.RunUntil(() => GameHarness.Find("ShopPanel") != null, 5f), game.Tail());
            game.Run(2f);
            float goldRow = GameHarness.Find("ShopPanel/m_ShopScrollView").transform.localPosition.y;
            Assert.True(jewelRow > 0f && goldRow > jewelRow, jewelRow + " " + goldRow);
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // Mailbox: the list of the account's mails; taking a gift moves its goods into the account and removes it from
    // the list (and from the server).
    [Fact]
    public void MailboxGiftMovesIntoTheAccountAndLeavesTheList()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Mailbox");
            Assert.Equal(2, me.mails.Count);
            game.Click("StadiumPanel/MailBoxBtn");
            game.Click("popup_giftbox/Tabs/Mail");
            Assert.True(game.RunUntil(() => GameHarness.Find(Mails + "#2") != null, 5f), game.Tail());
            Assert.True(On("popup_giftbox/Tabs/Mail"));
            Assert.Equal("mail_welcome", PartText(Mails, 1, "Title"));
            Assert.Equal("mail_gift", PartText(Mails, 2, "Title"));
            Assert.StartsWith("Time left 14d 23h", PartText(Mails, 2, "FinishDate"));

            // the gift of 500 gold and 50 jewels
            int gold = me.gold, jewel = me.jewel;
            ClickPart(game, Mails, 2, "GetBtn");
            TakeBox(game);
            Assert.Equal(gold + 500, me.gold);
            Assert.Equal(jewel + 50, me.jewel);
            Assert.Equal(me.gold, AccountManager.gold);
            Assert.Equal(me.jewel, AccountManager.jewel);
            Assert.Single(me.mails);
            Assert.NotNull(GameHarness.Find(Mails + "#1"));
            Assert.Null(GameHarness.Find(Mails + "#2"));
            Assert.Equal("mail_welcome", PartText(Mails, 1, "Title"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // The new-mail count: a mail that arrives on the server shows on the stadium's mailbox within the 30 s poll.
    [Fact]
    public void NewMailCountShowsAMailThatArrives()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("NewMail");
            Assert.True(game.RunUntil(() => GameHarness.Text("StadiumPanel/MailBoxBtn/New") == "2", 5f), game.Tail());
            lock (game.Server.Accounts.Sync)
                me.mails.Add(new Mail { mail_idx = game.Server.Accounts.NextMailIdx(), recv_type = 1, reward_oven_id = 3 });
            Assert.True(game.RunUntil(() => GameHarness.Text("StadiumPanel/MailBoxBtn/New") == "3", 35f), game.Tail());
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // Events: the popup at start shows the daily, connect and charge tabs with their panel; taking the daily reward
    // sends it to the mailbox (the server's mail) and marks the item done.
    [Fact]
    public void EventTabsAndTakingTheDailyReward()
    {
        using (GameHarness game = new GameHarness())
        {
            game.WaitTitle();
            game.Click("TitlePanel/Buttons/GuestBtn");
            game.Click("popup_notice_yn/OkBtn");
            game.Type("popup_nickname/Input", "Events");
            game.Click("popup_nickname/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null), game.Tail());
            Account me = game.Server.Accounts.FindByNick("Events");
            Assert.Equal("event_daily", GameHarness.Text("popup_Event/Panel/Title"));
            game.Click("popup_Event/Tabs/1");
            Assert.Equal("event_connect", GameHarness.Text("popup_Event/Panel/Title"));
            Assert.True(GameHarness.Find("popup_Event/Lists/1/Event_info_connect") != null, game.Tail(3));
            Assert.Null(GameHarness.Find("popup_Event/Lists/0"));
            game.Click("popup_Event/Tabs/2");
            Assert.Equal("event_charge", GameHarness.Text("popup_Event/Panel/Title"));
            Assert.NotNull(GameHarness.Find("popup_Event/Lists/2/Event_info_charge/BuyBtn"));

            game.Click("popup_Event/Tabs/0");
            int mails = me.mails.Count;
            game.Click("popup_Event/Lists/0/Event_info_daily/RewardBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice_event") != null, 5f), game.Tail());
            Assert.Equal(DataManager.Instance.GetLanguage("get_present"), GameHarness.Text("popup_notice_event/Text"));
            Assert.Equal(2, me.events[1].status);
            Assert.Equal(mails + 1, me.mails.Count);
            Assert.NotNull(GameHarness.Find("popup_Event/Lists/0/Event_info_daily/DoneBtn"));
            Assert.Null(GameHarness.Find("popup_Event/Lists/0/Event_info_daily/RewardBtn"));

            // the notice's mailbox button shows the reward's mail
            game.Click("popup_notice_event/MailBoxBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find(Mails + "#3") != null, 5f), game.Tail());
            Assert.Equal("event_daily", PartText(Mails, 3, "Title"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // A new guest "Daily" starts while the attendance event runs: the daily popup is the first thing shown.
    static void NewGuestWhileAttendanceRuns(GameHarness game)
    {
        game.Server.Accounts.AttendanceEvent = true;
        game.WaitTitle();
        game.Click("TitlePanel/Buttons/GuestBtn");
        game.Click("popup_notice_yn/OkBtn");
        game.Type("popup_nickname/Input", "Daily");
        game.Click("popup_nickname/OkBtn");
        Assert.True(game.RunUntil(() => GameHarness.Find("popup_daily") != null), game.Tail());
    }

    // Daily attendance: with the event running, the popup shows at start with the week's rewards; closing it takes
    // today's reward (100 gold on the first day), then the start goes on to the event popup. Not again that day.
    [Fact]
    public void DailyAttendanceAtStartGivesTodaysReward()
    {
        using (GameHarness game = new GameHarness())
        {
            NewGuestWhileAttendanceRuns(game);
            Account me = game.Server.Accounts.FindByNick("Daily");
            Assert.Null(GameHarness.Find("popup_Event"));
            Assert.Equal("x100", GameHarness.Text("popup_daily/Days/Day1/Value"));
            Assert.Equal("x10", GameHarness.Text("popup_daily/Days/Day2/Value"));
            Assert.Equal("7", GameHarness.Text("popup_daily/Days/Day7/Order"));
            Assert.NotNull(GameHarness.Find("popup_daily/Days/Day1/Check"));
            Assert.Null(GameHarness.Find("popup_daily/Days/Day2/Check"));

            int gold = me.gold;
            game.Click("popup_daily/CloseBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null, 10f), game.Tail());
            Assert.Null(GameHarness.Find("popup_daily"));
            Assert.Equal(gold + 100, me.gold);
            Assert.Equal(1, me.attend_count);
            Assert.Equal(me.gold, AccountManager.gold);
            Assert.True(game.RunUntil(() => GameHarness.Text("LobbyPanel/TopInfo/Gold/Count") == me.gold.ToString("#,##0"), 5f), game.Tail());

            game.StartClient();
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null), game.Tail());
            Assert.Null(GameHarness.Find("popup_daily"));
            Assert.Equal(gold + 100, me.gold);
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // A phone that does not write dates as month/day/year (Korean: 2026. 12. 14.) still shows the attendance
    // term and the ranking reward popup.
    [Fact]
    public void KoreanDatesShowTheAttendanceTermAndRankingRewards()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
        try
        {
            using (GameHarness game = new GameHarness())
            {
                NewGuestWhileAttendanceRuns(game);
                Assert.Matches("^\\d{4}-\\d{1,2}-\\d{1,2} .* ~ \\d{4}-\\d{1,2}-\\d{1,2} ", GameHarness.Text("popup_daily/Term"));
                game.Click("popup_daily/CloseBtn");
                Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null, 10f), game.Tail());
                game.Click("popup_Event/CloseBtn");

                game.Click("StadiumPanel/RankBtn");
                game.Click("popup_ranking/RewardBtn");
                Assert.True(game.RunUntil(() => GameHarness.Text("popup_ranking_reward/Rows/Row1/Range") == "1"), game.Tail());
                Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    // Season medal: after the season's end, the next start shows the medal and rank; its mailbox button leads to the
    // mailbox holding the season's rewards.
    [Fact]
    public void SeasonMedalNoticeLeadsToTheMailbox()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Champion");
            lock (game.Server.Accounts.Sync)
                me.l_point = 500;
            game.Server.EndSeason();
            Assert.Equal(1u, me.season_medal);
            game.StartClient();
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_celebration") != null), game.Tail());
            Assert.Null(GameHarness.Find("popup_Event"));
            Assert.Equal("medal_1", GameHarness.Find("popup_celebration/Medal").GetComponent<UISprite>().spriteName);
            Assert.Equal(string.Format(DataManager.Instance.GetLanguage("ranking_reach"), 1), GameHarness.Text("popup_celebration/Content"));

            game.Click("popup_celebration/MailBoxBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find(Mails + "#" + me.mails.Count) != null, 10f), game.Tail());
            Assert.Null(GameHarness.Find("popup_celebration"));
            Assert.True(On("popup_giftbox/Tabs/Mail"));
            Assert.Contains(Enumerable.Range(1, me.mails.Count), n => PartText(Mails, n, "Title") == "mail_season_reward");

            // closing the mailbox goes on with the start: the event popup; the notice is not shown again
            game.Click("popup_giftbox/CloseBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null, 5f), game.Tail());
            game.StartClient();
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null), game.Tail());
            Assert.Null(GameHarness.Find("popup_celebration"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }
}
