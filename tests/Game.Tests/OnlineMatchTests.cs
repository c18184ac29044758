using System;
using System.Linq;
using System.Threading;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Matches against another player through the world server: the online match, the friendly match, and what
/// happens in them (skills, emoticons, a client sent to the background). The other player is played at the
/// packet level by <see cref="PacketPeer"/> (one engine per process).
/// </summary>
public class OnlineMatchTests
{
    /// <summary>The opponent's turn as its client sends it: aim, shot, the replay of the ball (in its own frame,
    /// the client's is turned round) and the turn's end, with or without the ball in its own goal.</summary>
    static void OpponentTurn(GameHarness game, PacketPeer opp, bool goal, Player mine = null, int energy = 0)
    {
        ushort shooter = 1;
        PACKET_BASE aim = Pkt.New(TCP_PACKET.C_SYNC_INDICATOR);
        aim.Encode((byte)SYNC_INDICATOR_TYPE.START);
        aim.Encode(shooter);
        aim.Encode(0f);
        aim.Encode(0f);
        opp.Send(aim);
        PACKET_BASE end = Pkt.New(TCP_PACKET.C_SYNC_INDICATOR);
        end.Encode((byte)SYNC_INDICATOR_TYPE.END);
        end.Encode(shooter);
        end.Encode(0f);
        end.Encode(0f);
        opp.Send(end);
        PACKET_BASE shoot = Pkt.New(TCP_PACKET.C_SYNC_SHOOT);
        shoot.Encode(shooter);
        opp.Send(shoot);
        float y = goal ? -10.3f : 4f;
        opp.Send(Replay(ReplayType.FIRST, 0f, 0f, 0f, 0f, 8f));
        opp.Send(Replay(ReplayType.MIDDLE, 0.5f, 0f, y / 2f, 0f, 4f));
        opp.Send(Replay(ReplayType.LAST, 1f, 0f, y, 0f, 0f, mine, energy));
        if (goal)
        {
            PACKET_BASE check = Pkt.New(TCP_PACKET.C_CHECK_GOAL);
            check.Encode((ushort)1);
            check.Encode(AccountManager.user_idx);
            opp.Send(check);
        }
        opp.Send(ReplayEnd(opp.Idx, goal ? AccountManager.user_idx : 0UL));
    }

    /// <summary>The opponent watches the client's turn: its replay frames up to the LAST one, then the turn's end.</summary>
    static void WatchTurn(GameHarness game, PacketPeer opp)
    {
        while (true)
        {
            byte[] f = opp.Expect(TCP_PACKET.C_SYNC_OBJECT_SYN);
            if (f[8] == (byte)ReplayType.LAST) break;
        }
        opp.Send(ReplayEnd(opp.Idx, 0UL));
    }

    // One replay record: the ball (user 0, id 0) at (x, y) with velocity (0, vy); and, if given, a cookie of
    // the client as the opponent's client saw it at that time (its frame is the client's turned round).
    static PACKET_BASE Replay(ReplayType type, float time, float x, float y, float vx, float vy, Player cookie = null, int energy = 0)
    {
        PACKET_BASE p = Pkt.New(TCP_PACKET.C_SYNC_OBJECT_SYN);
        p.Encode((byte)type);
        p.Encode((ushort)1);
        p.Encode(time);
        p.Encode((byte)0);
        p.Encode((ushort)(cookie == null ? 1 : 2));
        Record(p, 0UL, 0, x, y, vx, vy, 0, 0);
        if (cookie != null)
            Record(p, cookie.UserIdx, cookie.ObjectID, -cookie.Position.x, -cookie.Position.y, 0f, 0f, cookie.Stamina, energy);
        return p;
    }

    static void Record(PACKET_BASE p, ulong user, ushort id, float x, float y, float vx, float vy, int stamina, int energy)
    {
        p.Encode(user);
        p.Encode(id);
        p.Encode(x);
        p.Encode(y);
        p.Encode(vx);
        p.Encode(vy);
        p.Encode(stamina);
        p.Encode(energy);
        p.Encode((ushort)0);
        p.Encode((byte)0);
        p.Encode((byte)0);
    }

    static PACKET_BASE ReplayEnd(ulong idx, ulong scorer)
    {
        PACKET_BASE p = Pkt.New(TCP_PACKET.C_REPLAY_END);
        p.Encode(idx);
        p.EncodeTstring("");
        p.Encode((byte)(scorer != 0 ? 1 : 0));
        p.Encode(scorer);
        p.Encode(0f);
        p.Encode(0f);
        p.Encode((ushort)0);
        return p;
    }

    /// <summary>The opponent's side of a room: join, load, ready, start, as its client would after the move ack.</summary>
    static void OpponentJoins(GameHarness game, PacketPeer opp)
    {
        byte[] move = opp.Expect(TCP_PACKET.S_NOTIFY_SERVER_MOVE_AND_JOIN_ROOM_ACK);
        PACKET_BASE r = Pkt.Reader(move);
        r.DecodeTstring(move);
        r.DecodeTuint(move);
        string room = r.DecodeTstring(move);
        PACKET_BASE join = Pkt.New(TCP_PACKET.C_JOIN_ROOM);
        join.EncodeTstring("");
        join.EncodeTstring(room);
        join.Encode(false);
        opp.Send(join);
        opp.Expect(TCP_PACKET.S_GAME_LOAD_ACK);
        PACKET_BASE loaded = Pkt.New(TCP_PACKET.C_LOADING_END);
        loaded.Encode(opp.Idx);
        loaded.EncodeTstring("");
        opp.Send(loaded);
        opp.Expect(TCP_PACKET.S_NOTIFY_READY_GAME);
        opp.Send(TCP_PACKET.C_READY_GAME);
        opp.Expect(TCP_PACKET.S_READY_GAME_ACK);
        opp.Send(TCP_PACKET.C_START_GAME);
        opp.Expect(TCP_PACKET.S_START_GAME_ACK);
    }

    /// <summary>The client's turn: finger on its first cookie, shot at the ball; the opponent watches it.</summary>
    static void MyTurn(GameHarness game, PacketPeer opp)
    {
        Assert.True(game.RunUntil(() => GameManager.EqualState(FlowState.PLAYER_CONTROL) && BaseMode.m_MyTurn), game.Tail());
        Player mine = BaseMode.FindTeam().Values.First(p => !p.isDead);
        game.Shoot(mine, BaseMode.m_Ball.Position);
        WatchTurn(game, opp);
    }

    /// <summary>The opponent waits first (it is the host), the client presses Start; both are in the match.</summary>
    static void StartOnlineMatch(GameHarness game, PacketPeer opp)
    {
        opp.Send(TCP_PACKET.C_REQUEST_MATCH);
        game.Click("StadiumPanel/StartBtn");
        OpponentJoins(game, opp);
        Assert.True(game.RunUntil(() => GameManager.m_GameMode == eGameMode.MULTI && GameManager.EqualState(FlowState.PLAYER_CONTROL)), game.Tail());
    }

    static PACKET_BASE Emoticon(int id)
    {
        PACKET_BASE p = Pkt.New(TCP_PACKET.C_EMOTICON);
        p.Encode(id);
        return p;
    }

    // Two clients paired by Start: the opponent (waiting first) is the host and plays first; it puts the ball
    // into its own goal three times while the client shoots in between; 3-0 for the client on both screens and
    // accounts.
    [Fact]
    public void OnlineMatchPairsPlaysTurnsAndGivesTheResultToBoth()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer opp = new PacketPeer(game, "Rival").ConnectWorld())
        {
            Account me = game.ToLobby("Tester", world: true);
            int gold = me.gold, exp = me.exp, point = me.l_point;
            StartOnlineMatch(game, opp);
            Assert.False(BaseMode.m_MyTurn);
            Assert.Equal("Rival", GameHarness.Text("ingame/P2/Name"));

            for (int turn = 1; turn <= 3; turn++)
            {
                OpponentTurn(game, opp, true);
                if (turn == 3) break;
                opp.Expect(TCP_PACKET.S_NOTIFY_NEXT_TURN);
                Assert.True(game.RunUntil(() => GameHarness.Text("ingame/Score/Goal1P") == turn.ToString()), game.Tail());
                MyTurn(game, opp);
                opp.Expect(TCP_PACKET.S_NOTIFY_NEXT_TURN);
            }
            byte[] result = opp.Expect(TCP_PACKET.S_NOTIFY_GAME_RESULT);
            Assert.Equal(2, result[8]);   // the opponent lost
            Assert.True(game.RunUntil(() => GameHarness.Find("RewardPanel") != null), game.Tail());
            Assert.Equal("3", GameHarness.Text("ingame/Score/Goal1P"));
            Assert.Equal("0", GameHarness.Text("ingame/Score/Goal2P"));
            Assert.Equal("+" + WorldServer.WinPoint, GameHarness.Text("RewardPanel/Reward/Trophy"));
            Assert.Equal(WorldServer.WinGold.ToString(), GameHarness.Text("RewardPanel/Reward/Gold/Count"));
            lock (game.Server.Accounts.Sync)
            {
                Assert.Equal(1, me.win_count);
                Assert.Equal(point + WorldServer.WinPoint, me.l_point);
                Assert.Equal(gold + WorldServer.WinGold, me.gold);
                Assert.Equal(1, opp.Account.lose_count);
            }
            Assert.Equal(me.l_point, AccountManager.point);
        }
    }

    // Start, then Cancel: a press within the first second is ignored (still searching); the next one leaves the
    // queue, the stadium goes back to the lobby and no match is offered later.
    [Fact]
    public void CancellingASearchLeavesTheQueue()
    {
        using (GameHarness game = new GameHarness())
        {
            game.ToLobby("Tester", world: true);
            game.Click("StadiumPanel/StartBtn");
            game.Run(0.6f);
            game.Click("StadiumPanel/m_CancleBtn");
            game.Run(0.3f);
            Assert.True(GameHarness.Find("LobbyPanel") == null, "a cancel in the first second counts");
            game.Run(0.5f);
            game.Click("StadiumPanel/m_CancleBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("LobbyPanel") != null, 5f), game.Tail());
            StadiumPanel stadium = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
            Assert.True(game.RunUntil(() => stadium.animator.GetCurrentAnimatorStateInfo(0).IsName("stadium_idle"), 2f));
            game.Run((float)WorldServer.AiWaitSeconds + 2f);
            Assert.Equal(eGameMode.DEFAULT, GameManager.m_GameMode);
        }
    }

    /// <summary>Social tab, the friend's row, its match button (the friend is online).</summary>
    static void RequestFriendMatch(GameHarness game, string nick)
    {
        game.Click("LobbyPanel/Tabs/Social");
        Assert.True(game.RunUntil(() => FriendRow(nick) != null, 10f), game.Tail());
        game.Run(0.2f);
        Assert.True(UIEventListener.Click(FriendRow(nick)));
        game.Click("FriendsPanel/popup_buttons/BG/btn_green");
    }

    static GameObject FriendRow(string nick)
    {
        GameObject scroll = GameHarness.Find("FriendsPanel/Scroll");
        if (scroll == null) return null;
        FriendItem item = scroll.GetComponentsInChildren<FriendItem>().FirstOrDefault(i => i.transform.Find("Name").GetComponent<UILabel>().text == nick);
        return item != null ? item.gameObject : null;
    }

    static void OpponentAnswers(GameHarness game, PacketPeer opp, bool accept)
    {
        byte[] ask = opp.Expect(TCP_PACKET.S_NOTIFY_FRIEND_MATCH);
        PACKET_BASE r = Pkt.Reader(ask);
        Assert.Equal(AccountManager.user_idx, r.DecodeTulong(ask));
        Assert.Contains("nickName:Tester", r.DecodeTstring(ask));
        PACKET_BASE answer = Pkt.New(TCP_PACKET.C_RESPONSE_FRIEND_MATCH);
        answer.Encode(AccountManager.user_idx);
        answer.Encode(accept ? 1 : -56);
        answer.Encode(accept);
        opp.Send(answer);
    }

    // The client asks an online friend for a match from the friend list; the friend accepts; the client (the
    // requester, host) plays the first turn, the friend puts the ball in its own goal and then leaves: the client
    // wins on both accounts.
    [Fact]
    public void FriendlyMatchRequestedAcceptedAndPlayed()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer opp = new PacketPeer(game, "Buddy").ConnectWorld())
        {
            Account me = game.ToLobby("Tester", world: true);
            game.MakeFriends(me, opp.Account);
            RequestFriendMatch(game, "Buddy");
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/FriendshipMatch/RequestView/CancelBtn") != null, 5f), game.Tail());
            Assert.Equal("Buddy", GameHarness.Text("SocialPanel/FriendshipMatch/Name"));
            OpponentAnswers(game, opp, true);
            OpponentJoins(game, opp);
            Assert.True(game.RunUntil(() => GameManager.m_GameMode == eGameMode.MULTI && GameManager.EqualState(FlowState.PLAYER_CONTROL) && BaseMode.m_MyTurn), game.Tail());
            Assert.Equal("Buddy", GameHarness.Text("ingame/P2/Name"));

            MyTurn(game, opp);
            opp.Expect(TCP_PACKET.S_NOTIFY_NEXT_TURN);
            OpponentTurn(game, opp, true);
            opp.Expect(TCP_PACKET.S_NOTIFY_NEXT_TURN);
            Assert.True(game.RunUntil(() => GameHarness.Text("ingame/Score/Goal1P") == "1"), game.Tail());
            opp.Send(TCP_PACKET.C_GAME_END);
            Assert.True(game.RunUntil(() => GameHarness.Find("RewardPanel") != null), game.Tail());
            lock (game.Server.Accounts.Sync)
            {
                Assert.Equal(1, me.win_count);
                Assert.Equal(1, opp.Account.lose_count);
            }
        }
    }

    static void OpponentAsks(PacketPeer opp, ulong friend)
    {
        PACKET_BASE ask = Pkt.New(TCP_PACKET.C_REQUEST_FRIEND_MATCH);
        ask.Encode(friend);
        ask.EncodeTstring("{type:1,mark:0,profile:2,nickName:Buddy,clubName:,medal_id:0}");
        opp.Send(ask);
    }

    // A friend asks the client for a match: the client's FriendshipMatch card shows the friend with accept and
    // decline; Decline answers no (the friend gets STATUS_MATCH_REJECT); asked again, Accept answers yes and the
    // friend's game loads on the client.
    [Fact]
    public void FriendlyMatchReceivedDeclinedThenAccepted()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer opp = new PacketPeer(game, "Buddy").ConnectWorld())
        {
            Account me = game.ToLobby("Tester", world: true);
            game.MakeFriends(me, opp.Account);
            game.Click("LobbyPanel/Tabs/Social");
            Assert.True(game.RunUntil(() => FriendRow("Buddy") != null, 10f), game.Tail());

            OpponentAsks(opp, me.user_idx);
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_dialog/Text") == "Buddy asks you for a friendly match.", 5f), game.Tail());
            game.Click("SocialPanel/FriendshipMatch/AcceptView/DeclineBtn", 5f);
            Assert.Equal("Buddy", GameHarness.Text("SocialPanel/FriendshipMatch/Name"));
            byte[] no = opp.Expect(TCP_PACKET.S_NOTIFY_FRIEND_MATCH_ACK);
            PACKET_BASE r = Pkt.Reader(no);
            Assert.Equal(me.user_idx, r.DecodeTulong(no));
            Assert.Equal((int)Didaccino.ErrorType.STATUS_MATCH_REJECT, r.DecodeTint(no));
            Assert.False(r.DecodeTbool(no));
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/FriendshipMatch") == null, 3f), game.Tail());

            OpponentAsks(opp, me.user_idx);
            game.Click("SocialPanel/FriendshipMatch/AcceptView/AcceptBtn", 5f);
            byte[] yes = opp.Expect(TCP_PACKET.S_NOTIFY_FRIEND_MATCH_ACK);
            Assert.True(yes[yes.Length - 1] == 1);
            PACKET_BASE create = Pkt.New(TCP_PACKET.C_CREATE_FRIEND_MATCH_GAME);
            create.Encode(me.user_idx);
            opp.Send(create);
            OpponentJoins(game, opp);
            Assert.True(game.RunUntil(() => GameManager.m_GameMode == eGameMode.MULTI && GameManager.EqualState(FlowState.PLAYER_CONTROL)), game.Tail());
            Assert.False(BaseMode.m_MyTurn);   // the friend who asked is the host
            Assert.Equal("Buddy", GameHarness.Text("ingame/P2/Name"));
        }
    }

    // Cancelling a request: the client's Cancel reaches the friend (S_CANCEL_FRIEND_MATCH_ACK) and closes the card;
    // the friend cancelling its own request closes the client's card with a notice.
    [Fact]
    public void FriendlyMatchRequestCancelledEitherWay()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer opp = new PacketPeer(game, "Buddy").ConnectWorld())
        {
            Account me = game.ToLobby("Tester", world: true);
            game.MakeFriends(me, opp.Account);
            RequestFriendMatch(game, "Buddy");
            opp.Expect(TCP_PACKET.S_NOTIFY_FRIEND_MATCH);
            game.Click("SocialPanel/FriendshipMatch/RequestView/CancelBtn", 5f);
            opp.Expect(TCP_PACKET.S_CANCEL_FRIEND_MATCH_ACK);
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/FriendshipMatch") == null, 3f), game.Tail());
            Assert.Equal(SocialPanel.State.None, SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel).GetMatchState());

            OpponentAsks(opp, me.user_idx);
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/FriendshipMatch/AcceptView/AcceptBtn") != null, 5f), game.Tail());
            PACKET_BASE cancel = Pkt.New(TCP_PACKET.C_CANCEL_FRIEND_MATCH);
            cancel.Encode(me.user_idx);
            opp.Send(cancel);
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_dialog/Text") == "Buddy cancelled the friendly match.", 5f), game.Tail());
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/FriendshipMatch") == null, 3f), game.Tail());
        }
    }

    // The mistake the request checks: a friend already looking for a match answers busy; the client shows the
    // notice and stays in the lobby.
    [Fact]
    public void FriendlyMatchWithABusyFriendShowsTheNotice()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer opp = new PacketPeer(game, "Buddy").ConnectWorld())
        {
            Account me = game.ToLobby("Tester", world: true);
            game.MakeFriends(me, opp.Account);
            opp.Send(TCP_PACKET.C_REQUEST_MATCH);
            RequestFriendMatch(game, "Buddy");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice") != null, 15f), game.Tail());
            Assert.Equal("Buddy is playing or busy right now.", GameHarness.Text("popup_notice/Text"));
            Assert.False(opp.Has(TCP_PACKET.S_NOTIFY_FRIEND_MATCH));
            Assert.Equal(eGameMode.DEFAULT, GameManager.m_GameMode);
        }
    }

    // In the match, the chat button's phrase goes to the other side (C_EMOTICON with its index) and shows in the
    // client's own bubble; the other side's emoticon and phrase show in the opponent's bubble.
    [Fact]
    public void PhrasesAndEmoticonsReachTheOtherSide()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer opp = new PacketPeer(game, "Rival").ConnectWorld())
        {
            game.ToLobby("Tester", world: true);
            StartOnlineMatch(game, opp);
            game.Click("ingame/MsgBtn");
            game.Click("popup_chatlist/ChatMenu/Chat5");
            Assert.Equal("Nice shot!", GameHarness.Text("popup_chatlist/P1/Text"));
            byte[] sent = opp.Expect(TCP_PACKET.C_EMOTICON);
            Assert.Equal(5, Pkt.Reader(sent).DecodeTint(sent));
            Assert.Null(GameHarness.Find("popup_chatlist/ChatMenu"));

            opp.Send(Emoticon(1));
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_chatlist/P2/Pic") != null, 5f), game.Tail());
            Assert.Equal("img_emo_crying", GameHarness.Find("popup_chatlist/P2/Pic").GetComponent<UISprite>().spriteName);
            opp.Send(Emoticon(6));
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_chatlist/P2/Text") == "Hurry up!", 5f), game.Tail());
            Assert.Null(GameHarness.Find("popup_chatlist/P2/Pic"));
        }
    }

    static PACKET_BASE SyncRoom(string json)
    {
        PACKET_BASE p = Pkt.New(TCP_PACKET.C_SYNC_ROOM);
        p.EncodeTstring(json);
        return p;
    }

    // The client goes to the background during the opponent's turn: it tells the server (C_APP_PAUSE), the
    // opponent is told (S_CHANGE_ROOM_STATE_ACK, APP_PAUSE); back in front, it reconnects, joins the room again
    // and receives the room from the opponent (S_START_SYNC_ROOM_ACK 1 to the opponent, C_SYNC_ROOM relayed);
    // play goes on with the opponent's turn, its goal and then the client's turn.
    [Fact]
    public void BackgroundAndBackResyncsTheRoom()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer opp = new PacketPeer(game, "Rival").ConnectWorld())
        {
            game.ToLobby("Tester", world: true);
            StartOnlineMatch(game, opp);

            EngineLoop.Pause(true);
            Assert.True(opp.Wait(TCP_PACKET.S_CHANGE_ROOM_STATE_ACK), "the opponent was not told of the pause");
            byte[] state = opp.Take(TCP_PACKET.S_CHANGE_ROOM_STATE_ACK);
            Assert.Equal(3, Pkt.Reader(state).DecodeTint(state));   // APP_PAUSE
            Thread.Sleep(300);
            EngineLoop.Pause(false);

            byte[] sync = opp.Expect(TCP_PACKET.S_START_SYNC_ROOM_ACK);
            Assert.Equal(1, Pkt.Reader(sync).DecodeTint(sync));   // the opponent sends the room
            opp.Send(SyncRoom("{\"type\":\"Ball\",\"ball\":[]}"));
            opp.Send(SyncRoom("{\"type\":\"MyCookie\",\"cookie\":[]}"));
            opp.Send(SyncRoom("{\"type\":\"OtherCookie\",\"cookie\":[]}"));
            opp.Send(SyncRoom("{\"type\":\"Master\",\"master\":\"1,150,0,0,0,0\"}"));
            opp.Send(SyncRoom("{\"type\":\"UiUpper\"}"));
            opp.Send(TCP_PACKET.C_SYNC_END_ROOM);
            byte[] next = opp.Expect(TCP_PACKET.S_NOTIFY_NEXT_TURN);
            Assert.Equal(opp.Idx, BitConverter.ToUInt64(next, next.Length - 8));   // the one who stayed plays
            Assert.True(game.RunUntil(() => GameManager.EqualState(FlowState.PLAYER_CONTROL) && !BaseMode.m_MyTurn), game.Tail());
            Assert.Equal(eSyncState.NONE, GameManager.SyncState);

            OpponentTurn(game, opp, true);
            opp.Expect(TCP_PACKET.S_NOTIFY_NEXT_TURN);
            Assert.True(game.RunUntil(() => GameHarness.Text("ingame/Score/Goal1P") == "1"), game.Tail());
            MyTurn(game, opp);
            opp.Expect(TCP_PACKET.S_NOTIFY_NEXT_TURN);
        }
    }

    // Skills: the opponent's turn leaves a cookie of the client with a full gauge (its replay carries the
    // cookie's energy); at the client's turn the cookie's skill is armed, aiming it tells the other side it is a
    // skill shot (START_SKILL), and the shot spends the gauge.
    [Fact]
    public void FullGaugeFiresTheCookiesSkill()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer opp = new PacketPeer(game, "Rival").ConnectWorld())
        {
            game.ToLobby("Tester", world: true);
            StartOnlineMatch(game, opp);
            Player cookie = BaseMode.FindCookie(1, true);
            OpponentTurn(game, opp, false, cookie, cookie.Max_SkillEnergy);
            // the opponent's shot replayed here, turned round: its ball at (0, 4) is at (0, -4) on this side
            Assert.True(game.RunUntil(() => Vector3.Distance(BaseMode.m_Ball.Position, new Vector3(0f, -4f, 0f)) < 0.1f, 5f), "ball at " + BaseMode.m_Ball.Position);
            opp.Expect(TCP_PACKET.S_NOTIFY_NEXT_TURN);
            Assert.True(game.RunUntil(() => GameManager.EqualState(FlowState.PLAYER_CONTROL) && BaseMode.m_MyTurn), game.Tail());
            Assert.True(cookie.isMaxSkillEnergy(), "gauge " + cookie.SkillEnergy + "/" + cookie.Max_SkillEnergy + " active " + cookie.isActiveSkill);

            game.Shoot(cookie, BaseMode.m_Ball.Position);
            byte[] aim = opp.Expect(TCP_PACKET.C_SYNC_INDICATOR);
            Assert.Equal((byte)SYNC_INDICATOR_TYPE.START_SKILL, aim[8]);
            WatchTurn(game, opp);
            opp.Expect(TCP_PACKET.S_NOTIFY_NEXT_TURN);
            Assert.Equal(0, cookie.SkillEnergy);
            Assert.False(cookie.isActiveSkill);
        }
    }
}
