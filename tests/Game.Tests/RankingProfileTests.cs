/*
 * Drives the stadium's achievement, ranking, profile and stage screens through their buttons. It
 * checks both what the screens show and what the server's account records hold afterwards. The
 * helpers read a label or sprite at a path, look up language strings so expected texts come from
 * the loaded table, and add extra ranked accounts straight into the server's store under its lock.
 * Each test opens its own harness and enters the lobby with its own nickname. Each ends by
 * requiring that no logged line begins with "Exception".
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The stadium's achievements, ranking, profile and stage information, from their buttons to what they show.
/// </summary>
public class RankingProfileTests
{
    static string Label(GameObject row, string child)
    {
        // The child is looked up below the given row, so the same helper serves rows of any
        // scroll. A missing child or label throws and fails the test.
        return row.transform.Find(child).GetComponent<UILabel>().text;
    }

    static string Lang(string key)
    {
        // Expected texts are taken from the same language table the screens read, not written out
        // literally.
        return Singleton<DataManager>.Instance.GetLanguage(key);
    }

    static string Sprite(string path)
    {
        return GameHarness.Find(path).GetComponent<UISprite>().spriteName;
    }

    /// <summary>Another player in the ranking: a friend of `friendOf` when given.</summary>
    static Account Player(GameHarness game, string nick, int point, Account friendOf = null)
    {
        // Every field is set while the store's lock is held, the same lock the tests take before
        // reading account values.
        lock (game.Server.Accounts.Sync)
        {
            Account a = game.Server.Accounts.Create("test-" + nick, 0);
            a.nick_name = nick;
            a.l_point = a.max_l_point = point;
            // This fixed record makes the profile's ratios checkable: 3 wins in 4 games give
            // 75.00%, and 7 goals over 4 games give 1.75.
            a.win_count = 3;
            a.lose_count = 1;
            a.total_count = 4;
            a.total_goal_count = 7;
            // The friendship is written on both accounts, so each appears in the other's friends
            // list.
            if (friendOf != null)
            {
                a.friends.Add(friendOf.user_idx);
                friendOf.friends.Add(a.user_idx);
            }
            return a;
        }
    }

    // Achievements: the list with progress; taking a finished one's reward gives its jewels and EXP, shows its stars,
    // and here (45 + 10 EXP of 50) the player's level-up popup.
    [Fact]
    public void AchievementRewardGivesJewelsExpAndLevelUp()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Achiever");
            int jewel = me.jewel;
            lock (game.Server.Accounts.Sync)
            {
                // 45 EXP plus the oven mission's 10 passes the 50 needed at level 1, so claiming
                // it must level up. A result of 1 with status 1 marks it finished but not yet
                // claimed.
                me.exp = 45;
                me.missions[6].mission_result = 1;   // mission_oven: open one oven
                me.missions[6].status = 1;
                me.missions[3].mission_result = 4;   // mission_goal: 4 of 10 goals
            }
            // The restart comes after the server-side edits, so the client starts from the changed
            // account.
            game.Restart();

            game.Click("StadiumPanel/AchieveBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_achievement/Scroll/achieve_info#1") != null), game.Tail());
            GameObject top = GameHarness.Find("popup_achievement/Scroll/achieve_info#1");   // finished, not yet rewarded: first
            Assert.Equal(Lang("mission_oven"), Label(top, "Title"));
            Assert.Equal("1 / 1", Label(top, "Point"));
            Assert.Equal("10", Label(top, "RewardInfo/Exp"));
            Assert.Equal("5", Label(top, "RewardInfo/Jewel"));
            Assert.True(top.transform.Find("RewardInfo/RewardBtn").gameObject.activeSelf);
            // Range(2, 5) yields rows 2 to 6. The goal mission is found by title, so the test
            // holds whatever order the unfinished missions take among those rows.
            GameObject goals = Enumerable.Range(2, 5).Select(i => GameHarness.Find("popup_achievement/Scroll/achieve_info#" + i))
                .First(row => Label(row, "Title") == Lang("mission_goal"));
            Assert.Equal("4 / 10", Label(goals, "Point"));
            Assert.False(goals.transform.Find("RewardInfo/RewardBtn").gameObject.activeSelf);

            game.Click("achieve_info/RewardInfo/RewardBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_levelup_player") != null, 20f), game.Tail());
            // Status 2 is the claimed state, checked on the server's record, not only on the
            // screen.
            Assert.Equal(2, me.missions[6].status);
            Assert.Equal(2, me.level);
            // 55 EXP minus the 50 of level 1 leaves 5 within level 2, whose bar then reads 5 /
            // 100.
            Assert.Equal(5, me.exp);                 // exp counts within the level: 55 - 50
            Assert.Equal(jewel + 5 + 10, me.jewel);  // the mission's 5 and the level's 10
            Assert.Equal(2, AccountManager.level);
            Assert.Equal(5, AccountManager.exp);
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_levelup_player/Level") == "2", 5f), game.Tail());
            Assert.Equal("+ 10", GameHarness.Text("popup_levelup_player/AddJewel"));
            Assert.Equal("5 / 100", GameHarness.Text("popup_levelup_player/Exp/Count"));
            // A claimed row moves to the bottom, at the index equal to the number of missions.
            GameObject done = GameHarness.Find("popup_achievement/Scroll/achieve_info#" + me.missions.Count);   // rewarded: last, three stars
            Assert.Equal(Lang("mission_oven"), Label(done, "Title"));
            Assert.True(done.transform.Find("Complete").gameObject.activeSelf);
            Assert.True(done.transform.Find("Stars/Star3").gameObject.activeSelf);

            game.Click("popup_levelup_player/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_levelup_player") == null, 10f), game.Tail());
            Assert.Equal("2", GameHarness.Text("LobbyPanel/TopInfo/Level"));
            // If the level's 10 jewels were added again when the popup closed, the client's count
            // would exceed the server's.
            Assert.Equal(me.jewel, AccountManager.jewel);   // the level's jewels counted once
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // Ranking: the global list by points with one's own row, the season's reward table and time left, the friends'
    // list, a ranker's profile, and last season (before any season's end one's own row shows "-", after it the ranking).
    [Fact]
    public void RankingListsRewardTableFriendsProfileAndLastSeason()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Ranked");
            // Rival at 500 and Third at 200 both rank above the new account, which takes row 3.
            // Only Rival is its friend.
            Player(game, "Rival", 500, me);
            Player(game, "Third", 200);

            game.Click("StadiumPanel/RankBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_ranking/AllScroll/friends_info_rank#3") != null), game.Tail());
            Assert.Equal("Rival", Label(GameHarness.Find("AllScroll/friends_info_rank#1"), "Name"));
            Assert.Equal("500", Label(GameHarness.Find("AllScroll/friends_info_rank#1"), "Point"));
            Assert.Equal("Third", Label(GameHarness.Find("AllScroll/friends_info_rank#2"), "Name"));
            Assert.Equal("Ranked", Label(GameHarness.Find("AllScroll/friends_info_rank#3"), "Name"));
            Assert.Equal("Ranked", GameHarness.Text("popup_ranking/MyRank/Name"));
            Assert.NotNull(GameHarness.Find("popup_ranking/MyRank/Rank/Icon3"));
            // the season ends next Monday: whole days are left, not "0 sec"
            string days = Lang("day");
            // One to seven days: a season ending on the coming Monday leaves at most a week, shown
            // as whole days.
            Assert.Matches("^[1-7]" + days + "$", GameHarness.Text("popup_ranking/PrevSeason/Term"));

            game.Click("popup_ranking/RewardBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_ranking_reward") != null), game.Tail());
            Assert.Equal("1", GameHarness.Text("popup_ranking_reward/Rows/Row1/Range"));
            Assert.Equal("5000", GameHarness.Text("popup_ranking_reward/Rows/Row1/Gold"));
            Assert.Equal("2~3", GameHarness.Text("popup_ranking_reward/Rows/Row2/Range"));
            Assert.Matches("^[1-7]" + days + "$", GameHarness.Text("popup_ranking_reward/Term"));
            game.Click("popup_ranking_reward/OkBtn");

            game.Click("popup_ranking/FriendBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_ranking/FriendScroll/friends_info_rank#2") != null), game.Tail());
            // Third is not a friend, so the friends list holds only Rival and the player.
            Assert.Null(GameHarness.Find("popup_ranking/FriendScroll/friends_info_rank#3"));
            Assert.Equal("Rival", Label(GameHarness.Find("FriendScroll/friends_info_rank#1"), "Name"));
            Assert.Equal("Ranked", Label(GameHarness.Find("FriendScroll/friends_info_rank#2"), "Name"));

            game.Click("FriendScroll/friends_info_rank#1");
            game.Click("popup_ranking/select_ranker/ProfileBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_profile/NickName") == "Rival"), game.Tail());
            Assert.Equal("500", GameHarness.Text("popup_profile/Stats/Point"));
            // These figures come from the Player helper's record: 3 wins in 4 games, and 7 goals
            // over 4 games.
            Assert.Equal("75.00%", GameHarness.Text("popup_profile/Stats/WinRate"));
            Assert.Equal("1.75", GameHarness.Text("popup_profile/Stats/GoalAverage"));
            game.Click("popup_profile/CloseBtn");

            game.Click("popup_ranking/PrevSeason/DetailBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_ranking/Title") == Lang("last_season_record")), game.Tail());
            // No season has ended yet, so there is no last-season rank and the row shows a dash.
            Assert.Equal("-", GameHarness.Text("popup_ranking/MyRank/Rank/Num"));
            Assert.NotNull(GameHarness.Find("popup_ranking/GotoAllBtn"));

            // once the season has ended, last season is its ranking: the top three and the full list with one's own rank
            game.Server.EndSeason();
            game.Click("popup_ranking/CloseBtn");
            game.Click("StadiumPanel/RankBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_ranking/PrevSeason/Name1") == "Rival"), game.Tail());
            Assert.Equal("200", GameHarness.Text("popup_ranking/PrevSeason/Score2"));
            game.Click("popup_ranking/PrevSeason/DetailBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_ranking/PrevScroll/friends_info_rank#3") != null), game.Tail());
            Assert.Equal("Rival", Label(GameHarness.Find("PrevScroll/friends_info_rank#1"), "Name"));
            Assert.Equal("Ranked", Label(GameHarness.Find("PrevScroll/friends_info_rank#3"), "Name"));
            Assert.NotNull(GameHarness.Find("popup_ranking/MyRank/Rank/Icon3"));
            Assert.Null(GameHarness.Find("popup_ranking/MyRank/Rank/Num"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // Profile: one's own, with a new picture cookie and country (the lobby shows both, the server keeps them);
    // on another's profile the picture cannot be changed.
    [Fact]
    public void ProfileChangesPictureAndCountryOnlyOnOwnProfile()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Pictor");
            game.Click("StadiumPanel/PhotoIcon");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_profile/NickName") == "Pictor"), game.Tail());
            Assert.EndsWith(me.identify_code, GameHarness.Text("popup_profile/Code"));

            game.Click("popup_profile/Pic");
            game.Click("popup_profile_pic/Pictures/cookie_picture#2");
            Assert.Equal("img_cha_vanilla", Sprite("popup_profile_pic/Pick"));
            game.Click("popup_profile_pic/Countries/KR");
            game.Click("popup_profile_pic/OkBtn");
            // The country reaches the server once OK is pressed, while the new picture cookie is
            // awaited only after the profile is closed.
            Assert.True(game.RunUntil(() => me.country_code == "KR"), game.Tail());
            Assert.Equal("img_cha_vanilla", Sprite("StadiumPanel/PhotoIcon"));
            Assert.Equal("img_flg_KR", Sprite("popup_profile/Country"));
            game.Click("popup_profile/CloseBtn");
            Assert.True(game.RunUntil(() => me.cookie_id == 2), game.Tail());

            // the harmless mistake: the picture of another player's profile opens no picker
            Account other = Player(game, "Other", 100);
            game.Click("StadiumPanel/RankBtn");
            // With 100 points, Other takes row 1 above the player, who moves to row 2.
            game.Click("AllScroll/friends_info_rank#1");
            game.Click("popup_ranking/select_ranker/ProfileBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_profile/NickName") == "Other"), game.Tail());
            game.Click("popup_profile/Pic");
            game.Run(1f);
            Assert.Null(GameHarness.Find("popup_profile_pic"));
            game.Click("popup_profile/CloseBtn");
            game.Run(1f);
            // The other account still has cookie 1 after the click and the close, so nothing was
            // saved for it.
            Assert.Equal(1, other.cookie_id);

            // a new picture chosen on one's own profile from the ranking shows on one's own row there
            game.Click("AllScroll/friends_info_rank#2");
            game.Click("popup_ranking/select_ranker/ProfileBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_profile/NickName") == "Pictor"), game.Tail());
            game.Click("popup_profile/Pic");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_profile_pic") != null), game.Tail());
            game.Click("popup_profile_pic/Pictures/cookie_picture#3");
            // The picked sprite is read before OK, so the ranking row is compared with whatever
            // picture 3 shows rather than a fixed name.
            string pick = Sprite("popup_profile_pic/Pick");
            game.Click("popup_profile_pic/OkBtn");
            Assert.Equal(pick, Sprite("AllScroll/friends_info_rank/Pic#2"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // Stage information: every league with its points and cookies; cookies of leagues above one's best record are
    // unknown and open nothing, known ones open their info; Done goes back to the stadium.
    [Fact]
    public void StageInfoListsLeaguesWithTheirCookies()
    {
        using (GameHarness game = new GameHarness())
        {
            game.ToLobby("Stager");
            game.Click("StadiumPanel/StageBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("StageinfoPanel/Scroll/list_league05") != null), game.Tail());
            Assert.Null(GameHarness.Find("StadiumPanel"));
            Assert.Equal("300+", GameHarness.Text("list_league02/Trophy/Point"));
            Assert.Equal("img_cha_vanilla", Sprite("list_league01/Cookies/Slot2/Cookie"));
            // img_cha_any marks a cookie not yet known, since league 2 starts at 300 points.
            Assert.Equal("img_cha_any", Sprite("list_league02/Cookies/Slot6/Cookie"));
            Assert.NotNull(GameHarness.Find("list_league04/Cookies/Slot8/Cookie"));
            Assert.Null(GameHarness.Find("list_league01/Cookies/Slot6/Cookie"));   // league 1 has five cookies

            // The unknown cookie gets a second to open something, and nothing opens.
            game.Click("list_league02/Cookies/Slot6/Cookie");
            game.Run(1f);
            Assert.Null(GameHarness.Find("popup_info_cookie"));
            game.Click("list_league01/Cookies/Slot2/Cookie");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_info_cookie") != null), game.Tail());
            game.Click("popup_info_cookie/CloseBtn");

            // Done closes the stage panel and brings back the stadium, which was hidden while the
            // panel was open.
            game.Click("StageinfoPanel/DoneBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("StadiumPanel/StageBtn") != null), game.Tail());
            Assert.Null(GameHarness.Find("StageinfoPanel"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }
}
