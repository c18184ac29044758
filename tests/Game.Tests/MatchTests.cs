using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Matches played on this device: the offline match for two, the AI match, the tutorial, and their results.
/// </summary>
public class MatchTests
{
    static bool Errors(GameHarness game, out string first)
    {
        lock (game.Log)
            first = game.Log.FirstOrDefault(l => l.StartsWith("Exception"));
        return first != null;
    }

    // The league rules' match length, shortened on the server so a match ends within the test.
    static void SetGameTime(GameHarness game, int seconds)
    {
        foreach (System.Text.Json.Nodes.JsonNode rule in game.Server.Tables.Root["multiplayer_rule"].AsArray())
            rule["gm_multiplayer_game_time"] = seconds;
    }

    static FlowState State()
    {
        return SingletonObject<GameManager>.Instance.GetState();
    }

    // The moving side's back-row cookie nearest the centre line, shot so that it meets the ball from straight
    // behind and sends it into the other side's goal.
    static void ShootAtGoal(GameHarness game)
    {
        float towards = BaseMode.m_MyTurn ? 1f : -1f;
        Player p = BaseMode.FindTeam().Values.OrderByDescending(c => Mathf.Abs(c.Position.y)).ThenBy(c => c.Position.x).First();
        game.Shoot(p, BaseMode.m_Ball.Position - new Vector3(0f, 0.8f * towards, 0f));
    }

    // Offline match for two: coin flip, the first turn runs out, the other side scores by touch, the clock ends
    // the match, the result shows the winner, OK goes back to the lobby.
    [Fact]
    public void OfflineMatchTurnsGoalAndResult()
    {
        using (GameHarness game = new GameHarness())
        {
            SetGameTime(game, 45);
            game.ToLobby("Tester");
            game.Click("StadiumPanel/SingleBtn");
            game.Click("popup_single/OkBtn");
            Assert.True(game.RunUntil(() => GameManager.m_GameMode == eGameMode.LOCAL && GameHarness.Find("ingame/Score") != null && State() == FlowState.PLAYER_CONTROL, 30f), game.Tail());
            Assert.Equal("3", GameHarness.Text("ingame/Score/TargetGoal"));
            bool first = BaseMode.m_MyTurn;
            Assert.NotNull(GameHarness.Find(first ? "ingame/P1/TurnTimer/spot" : "ingame/P2/TurnTimer/spot"));

            // nobody shoots: the turn timer hands the turn to the other side
            Assert.True(game.RunUntil(() => BaseMode.m_MyTurn != first && State() == FlowState.PLAYER_CONTROL, 20f), game.Tail());
            Assert.NotNull(GameHarness.Find(first ? "ingame/P2/TurnTimer/spot" : "ingame/P1/TurnTimer/spot"));

            ShootAtGoal(game);
            Assert.True(game.RunUntil(() => BaseMode.m_PlayerGoals + BaseMode.m_OpponentGoals > 0, 10f), "ball " + BaseMode.m_Ball.Position + "\n" + game.Tail());
            string scorer = first ? "ingame/Score/Goal2P" : "ingame/Score/Goal1P";
            Assert.True(game.RunUntil(() => GameHarness.Text(scorer) == "1", 10f), game.Tail());

            Assert.True(game.RunUntil(() => GameHarness.Find("RewardPanel/OkBtn") != null, 60f), game.Tail());
            Assert.True(game.RunUntil(() => GameHarness.Text("RewardPanel/P1/Name") == "Blue" && GameHarness.Text("RewardPanel/P2/Name") == "Red", 5f), game.Tail());
            // the side that let its turn run out lost 0-1
            Assert.Equal(first ? SpriteName.lose : SpriteName.win, GameHarness.Find("RewardPanel/P1/Result").GetComponent<UISprite>().spriteName);
            // the winning side's cookies celebrate, the losing side's hang their heads
            Player[] cookies = SingletonObject<GameManager>.Instance.m_CookieObjectList.Where(c => c.gameObject.activeSelf).ToArray();
            Assert.True(game.RunUntil(() => cookies.All(c => c.SpineAnimator.AnimationName == ((c.m_MyColor == Team_Color.blue) == first ? "fail1" : "success")), 5f),
                string.Join(", ", cookies.Select(c => c.m_MyColor + ":" + c.SpineAnimator.AnimationName)));
            Assert.Null(GameHarness.Find("popup_notice"));
            game.Click("RewardPanel/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("StadiumPanel/SingleBtn") != null, 20f), game.Tail());
            Assert.Null(GameHarness.Find("popup_notice"));
            string err;
            Assert.False(Errors(game, out err), err);
        }
    }

    // AI match: no other player waits, the server offers a bot after ~5 s; the bot plays its turns, the client
    // decides the result and sends it, the result screen shows the league points and gold the server gave.
    [Fact]
    public void AiMatchBotPlaysAndResultIsRewarded()
    {
        using (GameHarness game = new GameHarness())
        {
            SetGameTime(game, 50);
            Account account = game.ToLobby("Tester");
            int gold = account.gold;
            game.Click("StadiumPanel/StartBtn");
            Assert.True(game.RunUntil(() => GameManager.m_GameMode == eGameMode.AI && GameHarness.Find("ingame/Score") != null, 60f), game.Tail());
            Assert.StartsWith("Bot", GameHarness.Text("ingame/P2/Name"));
            Assert.Equal(4, BaseMode.m_OtherUserInfo.GetCurrentDeck.CookieIDList.Count);

            bool botShot = false;
            while (GameHarness.Find("RewardPanel/OkBtn") == null)
            {
                Assert.True(game.RunUntil(() => State() == FlowState.PLAYER_CONTROL || State() == FlowState.SHOOT || GameHarness.Find("RewardPanel/OkBtn") != null, 60f), game.Tail());
                if (State() == FlowState.SHOOT && !BaseMode.m_MyTurn)
                    botShot = true;
                if (State() == FlowState.PLAYER_CONTROL && BaseMode.m_MyTurn && BaseMode.canShoot)
                    ShootAtGoal(game);
                else
                    game.Run(0.2f);
            }
            Assert.True(botShot, "the bot never shot");
            byte mine = BaseMode.m_PlayerGoals, bots = BaseMode.m_OpponentGoals;
            int result = mine == bots ? 0 : mine > bots ? 1 : 2;
            Assert.True(game.RunUntil(() => GameHarness.Text("RewardPanel/P2/Name") != null && GameHarness.Text("RewardPanel/P2/Name").StartsWith("Bot"), 10f), game.Tail());
            Assert.Equal(result == 1 ? SpriteName.win : result == 2 ? SpriteName.lose : SpriteName.draw, GameHarness.Find("RewardPanel/P1/Result").GetComponent<UISprite>().spriteName);
            Assert.Equal(result == 1 ? 1 : 0, account.win_count);
            Assert.Equal(result == 1 ? WorldServer.WinPoint : 0, account.l_point);
            int won = result == 1 ? WorldServer.WinGold : result == 0 ? WorldServer.DrawGold : 0;
            Assert.Equal(gold + won, account.gold);
            Assert.True(game.RunUntil(() => GameHarness.Text("RewardPanel/Reward/Trophy") == (result == 1 ? "+" + WorldServer.WinPoint : "0"), 5f), game.Tail());
            if (won > 0)
                Assert.Equal(won.ToString(), GameHarness.Text("RewardPanel/Reward/Gold/Count"));

            game.Click("RewardPanel/OkBtn");
            string ovens = "[FFFFFF]" + account.LeagueOven(game.Server.Tables).open_count + " / ";
            Assert.True(game.RunUntil(() => GameHarness.Find("StadiumPanel/StartBtn") != null && (GameHarness.Text("StadiumPanel/m_LeagueOvenCountLabel") ?? "").StartsWith(ovens), 20f), ovens + "\n" + game.Tail());
            Assert.Equal(result == 1 ? 1 : 0, account.LeagueOven(game.Server.Tables).open_count);
            string err;
            Assert.False(Errors(game, out err), err);
        }
    }

    // The in-game back button of the offline match: ignored while the ready screen shows, asks before quitting;
    // Cancel keeps playing, OK goes back to the lobby.
    [Fact]
    public void OfflineBackButtonAsksBeforeQuitting()
    {
        using (GameHarness game = new GameHarness())
        {
            game.ToLobby("Tester");
            game.Click("StadiumPanel/SingleBtn");
            game.Click("popup_single/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("ReadyPanel") != null, 30f), game.Tail());
            game.Click("ingame/MsgBtn");
            game.Run(0.5f);
            Assert.Null(GameHarness.Find("popup_notice_yn"));

            Assert.True(game.RunUntil(() => GameManager.m_GameMode == eGameMode.LOCAL && State() == FlowState.PLAYER_CONTROL && GameHarness.Find("ReadyPanel") == null, 30f), game.Tail());
            game.Click("ingame/MsgBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_notice_yn/Text") == "Quit this match?", 5f), game.Tail());
            game.Click("popup_notice_yn/CancelBtn");
            game.Run(1f);
            Assert.Null(GameHarness.Find("popup_notice_yn"));
            Assert.False(PopupChat.isIngameChat);
            Assert.Equal(eGameMode.LOCAL, GameManager.m_GameMode);

            game.Click("ingame/MsgBtn");
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("StadiumPanel/SingleBtn") != null && GameHarness.Find("ingame") == null, 20f), game.Tail());
            string err;
            Assert.False(Errors(game, out err), err);
        }
    }

    // The tutorial's step screen: START (a step's explanation) or NEXT (its success) on the same button.
    static void StepButton(GameHarness game, string label)
    {
        Assert.True(game.RunUntil(() => GameHarness.Text("TutorialPanel/Info/StartBtn/Label") == label, 40f), label + "\n" + game.Tail());
        game.Click("TutorialPanel/Info/StartBtn");
        game.Run(0.5f);
    }

    // Shoots the tutorial's cookie at a point; its step succeeds (NEXT shows).
    static void TutorialShot(GameHarness game, System.Func<Vector3> target)
    {
        Assert.True(game.RunUntil(() => State() == FlowState.TUTORIAL_PLAYER_CONTROL && BaseMode.canShoot, 30f), game.Tail());
        game.Run(0.5f);
        Player me = BaseMode.m_PlayerCookieDic[AccountManager.user_idx].Values.First();
        game.Shoot(me, target());
        StepButton(game, "NEXT");
    }

    // A new account plays the tutorial at its first login: the coach's message, then each step's explanation
    // (no skip the first time) and play: a goal, a goal with the ball far up, hitting the other cookie,
    // knocking it out; Login/success_tutorial gives the box and gold, the stadium's buttons work afterwards.
    [Fact]
    public void TutorialAtFirstLoginGivesRewardsAndOpensTheStadium()
    {
        AccountStore.StartTutorialDone = false;
        try
        {
            using (GameHarness game = new GameHarness())
            {
                Assert.True(game.RunUntil(() => GameHarness.Find("TitlePanel/Buttons/GuestBtn") != null), game.Tail());
                game.Run(1f);
                game.Click("TitlePanel/Buttons/GuestBtn");
                game.Run(0.5f);
                game.Click("popup_notice_yn/OkBtn");
                game.Type("popup_nickname/Input", "Rookie");
                game.Click("popup_nickname/OkBtn");
                Assert.True(game.RunUntil(() => GameHarness.Text("TutorialPanel/Message/Label") == "Welcome, coach! Let's learn how to play.", 40f), game.Tail());
                Account account = game.Server.Accounts.FindByNick("Rookie");
                int gold = account.gold;
                Assert.False(AccountManager.isTutorial);
                game.Click("TutorialPanel/Message/NextBtn");

                Assert.True(game.RunUntil(() => GameHarness.Text("TutorialPanel/Info/Label") == "Pull a cookie back and let go to shoot the ball into the goal.", 20f), game.Tail());
                Assert.Null(GameHarness.Find("TutorialPanel/SkipBtn"));
                StepButton(game, "START");
                TutorialShot(game, () => BaseMode.m_Ball.Position - new Vector3(0f, 0.8f, 0f));   // goal
                StepButton(game, "START");
                TutorialShot(game, () => BaseMode.m_Ball.Position - new Vector3(0f, 0.8f, 0f));   // goal from the side
                StepButton(game, "START");
                TutorialShot(game, () => TutorialMode.m_OtherPlayer.Position);                    // hit the other cookie
                StepButton(game, "START");
                TutorialShot(game, () => TutorialMode.m_OtherPlayer.Position);                    // knock it out
                Assert.True(TutorialMode.m_OtherPlayer.isDead);

                // Login/success_tutorial: the box opens, its goods and 300 gold are the account's
                StepButton(game, "START");
                Assert.True(game.RunUntil(() => GameHarness.Find("popup_open_box/Touch") != null, 30f), game.Tail());
                Assert.True(account.tutorial_done);
                Assert.True(AccountManager.isTutorial);
                Assert.True(account.gold >= gold + 300);
                for (int i = 0; i < 20 && GameHarness.Find("popup_open_box") != null; i++)
                {
                    game.Click("popup_open_box/Touch");
                    game.Run(1f);
                }
                StepButton(game, "NEXT");
                Assert.True(game.RunUntil(() => GameHarness.Find("StadiumPanel/StartBtn") != null && GameHarness.Find("ingame") == null, 30f), game.Tail());
                Assert.Equal(account.gold, AccountManager.gold);

                // the stadium's buttons are live: the single-match popup opens
                game.Click("StadiumPanel/SingleBtn");
                Assert.True(game.RunUntil(() => GameHarness.Find("popup_single") != null, 5f), game.Tail());
                string err;
                Assert.False(Errors(game, out err), err);
            }
        }
        finally
        {
            AccountStore.StartTutorialDone = true;
        }
    }

    // The tutorial again from the league information: a finished account may skip it, and is back in the lobby
    // without a second reward.
    [Fact]
    public void TutorialFromLeagueInfoCanBeSkipped()
    {
        using (GameHarness game = new GameHarness())
        {
            Account account = game.ToLobby("Tester");
            int gold = account.gold;
            game.Click("StadiumPanel/StageBtn");
            game.Click("list_league00/TutorialBtn");
            game.Click("TutorialPanel/Message/NextBtn", 40f);
            Assert.True(game.RunUntil(() => GameHarness.Text("TutorialPanel/Info/StartBtn/Label") == "START", 20f), game.Tail());
            game.Click("TutorialPanel/SkipBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_notice_yn/Text") == "Skip the tutorial?", 5f), game.Tail());
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("StadiumPanel/StartBtn") != null && GameHarness.Find("TutorialPanel") == null, 20f), game.Tail());
            Assert.Equal(gold, account.gold);
            Assert.True(AccountManager.isTutorial);
            string err;
            Assert.False(Errors(game, out err), err);
        }
    }
}
