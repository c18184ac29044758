using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Matches against another player through the world server: the online match, the friendly match, and what
/// happens in them (skills, emoticons, a client sent to the background). The other player is played at the
/// packet level by <see cref="Opponent"/> (one engine per process).
/// </summary>
public class OnlineMatchTests
{
    /// <summary>A second player on the world server: its own account, a socket, the frames it received.</summary>
    sealed class Opponent : IDisposable
    {
        public readonly Account Account;
        readonly TcpClient m_Tcp;
        readonly NetworkStream m_Stream;
        readonly List<byte[]> m_Frames = new List<byte[]>();
        readonly Thread m_Reader;

        public Opponent(GameHarness game, string nick)
        {
            Account = game.Server.Accounts.Create("opp-" + nick, 1);
            lock (game.Server.Accounts.Sync) Account.nick_name = nick;
            m_Tcp = new TcpClient("127.0.0.1", game.Server.WorldPort);
            m_Stream = m_Tcp.GetStream();
            m_Reader = new Thread(Read) { IsBackground = true };
            m_Reader.Start();
            Assert.True(Wait(TCP_PACKET.S_NOTIFY_LOGIN), "no S_NOTIFY_LOGIN");
            PACKET_BASE login = New(TCP_PACKET.C_LOGIN);
            login.Encode(Account.user_idx);
            login.EncodeTstring(Account.access_token ?? "");
            login.EncodeTstring(nick);
            Send(login);
            Assert.True(Wait(TCP_PACKET.S_LOGIN_ACK), "no S_LOGIN_ACK");
        }

        public ulong Idx { get { return Account.user_idx; } }

        void Read()
        {
            byte[] head = new byte[8];
            try
            {
                while (true)
                {
                    ReadFully(head, 0, 8);
                    int len = BitConverter.ToInt32(head, 0);
                    byte[] frame = new byte[len];
                    Buffer.BlockCopy(head, 0, frame, 0, 8);
                    ReadFully(frame, 8, len - 8);
                    lock (m_Frames) m_Frames.Add(frame);
                }
            }
            catch (Exception) { }
        }

        void ReadFully(byte[] b, int at, int n)
        {
            while (n > 0)
            {
                int r = m_Stream.Read(b, at, n);
                if (r <= 0) throw new System.IO.EndOfStreamException();
                at += r;
                n -= r;
            }
        }

        public static PACKET_BASE New(TCP_PACKET id) { return new PACKET_BASE(id); }

        public void Send(PACKET_BASE p)
        {
            p.InsertPacketLen();
            m_Stream.Write(p.GetPacket(), 0, p.GetPacketLen());
        }

        public void Send(TCP_PACKET id) { Send(New(id)); }

        /// <summary>The first frame of that id not taken yet (taken now), or null.</summary>
        public byte[] Take(TCP_PACKET id)
        {
            lock (m_Frames)
            {
                int i = m_Frames.FindIndex(f => (TCP_PACKET)BitConverter.ToUInt32(f, 4) == id);
                if (i < 0) return null;
                byte[] f = m_Frames[i];
                m_Frames.RemoveAt(i);
                return f;
            }
        }

        public bool Has(TCP_PACKET id)
        {
            lock (m_Frames) return m_Frames.Any(f => (TCP_PACKET)BitConverter.ToUInt32(f, 4) == id);
        }

        /// <summary>Waits in real time (no game frames) for a frame of that id.</summary>
        public bool Wait(TCP_PACKET id)
        {
            for (int i = 0; i < 500 && !Has(id); i++) Thread.Sleep(10);
            return Has(id);
        }

        /// <summary>Runs the game's frames until the opponent has received a frame of that id; takes it.</summary>
        public byte[] Expect(GameHarness game, TCP_PACKET id, float seconds = 30f)
        {
            Assert.True(game.RunUntil(() => Has(id), seconds), "opponent got no " + id + "\n" + game.Tail());
            return Take(id);
        }

        public static PACKET_BASE Reader(byte[] frame)
        {
            PACKET_BASE r = new PACKET_BASE();
            r.MasterDecode(frame);
            return r;
        }

        public void Dispose()
        {
            m_Tcp.Close();
        }
    }

    /// <summary>The opponent's turn as its client sends it: aim, shot, the replay of the ball (in its own frame,
    /// the client's is turned round) and the turn's end, with or without the ball in its own goal.</summary>
    static void OpponentTurn(GameHarness game, Opponent opp, bool goal, Player mine = null, int energy = 0)
    {
        ushort shooter = 1;
        PACKET_BASE aim = Opponent.New(TCP_PACKET.C_SYNC_INDICATOR);
        aim.Encode((byte)SYNC_INDICATOR_TYPE.START);
        aim.Encode(shooter);
        aim.Encode(0f);
        aim.Encode(0f);
        opp.Send(aim);
        PACKET_BASE end = Opponent.New(TCP_PACKET.C_SYNC_INDICATOR);
        end.Encode((byte)SYNC_INDICATOR_TYPE.END);
        end.Encode(shooter);
        end.Encode(0f);
        end.Encode(0f);
        opp.Send(end);
        PACKET_BASE shoot = Opponent.New(TCP_PACKET.C_SYNC_SHOOT);
        shoot.Encode(shooter);
        opp.Send(shoot);
        float y = goal ? -10.3f : 4f;
        opp.Send(Replay(ReplayType.FIRST, 0f, 0f, 0f, 0f, 8f));
        opp.Send(Replay(ReplayType.MIDDLE, 0.5f, 0f, y / 2f, 0f, 4f));
        opp.Send(Replay(ReplayType.LAST, 1f, 0f, y, 0f, 0f, mine, energy));
        if (goal)
        {
            PACKET_BASE check = Opponent.New(TCP_PACKET.C_CHECK_GOAL);
            check.Encode((ushort)1);
            check.Encode(AccountManager.user_idx);
            opp.Send(check);
        }
        opp.Send(ReplayEnd(opp.Idx, goal ? AccountManager.user_idx : 0UL));
    }

    /// <summary>The opponent watches the client's turn: its replay frames up to the LAST one, then the turn's end.</summary>
    static void WatchTurn(GameHarness game, Opponent opp)
    {
        while (true)
        {
            byte[] f = opp.Expect(game, TCP_PACKET.C_SYNC_OBJECT_SYN);
            if (f[8] == (byte)ReplayType.LAST) break;
        }
        opp.Send(ReplayEnd(opp.Idx, 0UL));
    }

    // One replay record: the ball (user 0, id 0) at (x, y) with velocity (0, vy); and, if given, a cookie of
    // the client as the opponent's client saw it at that time (its frame is the client's turned round).
    static PACKET_BASE Replay(ReplayType type, float time, float x, float y, float vx, float vy, Player cookie = null, int energy = 0)
    {
        PACKET_BASE p = Opponent.New(TCP_PACKET.C_SYNC_OBJECT_SYN);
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
        PACKET_BASE p = Opponent.New(TCP_PACKET.C_REPLAY_END);
        p.Encode(idx);
        p.EncodeTstring("");
        p.Encode((byte)(scorer != 0 ? 1 : 0));
        p.Encode(scorer);
        p.Encode(0f);
        p.Encode(0f);
        p.Encode((ushort)0);
        return p;
    }

    static string F(float v)
    {
        return v.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    // Finger 0 on the cookie, dragged away from the target (the shot goes the other way); world (x, y) is
    // screen (360 + 58.18x, 640 + 58.18y) (Prefabs/Ground).
    static void Shoot(GameHarness game, Player p, Vector3 target, float pull = 1.5f)
    {
        Func<Vector3, string> at = w => F(360f + w.x * 1280f / 22f) + " " + F(640f + w.y * 1280f / 22f);
        Vector3 from = p.Position;
        Vector3 back = from - (target - from).normalized * pull;
        game.Device.Execute("touch down " + at(from));
        game.Run(0.2f);
        game.Device.Execute("touch move " + at((from + back) / 2f));
        game.Run(0.2f);
        game.Device.Execute("touch move " + at(back));
        game.Run(0.2f);
        game.Device.Execute("touch up " + at(back));
        game.Run(0.1f);
    }

    // Guest login with a nickname, up to the lobby with its event popup closed.
    static Account Login(GameHarness game, string nick)
    {
        Assert.True(game.RunUntil(() => GameHarness.Find("TitlePanel/Buttons/GuestBtn") != null), game.Tail());
        game.Run(1f);
        game.Click("TitlePanel/Buttons/GuestBtn");
        game.Run(0.5f);
        game.Click("popup_notice_yn/OkBtn");
        game.Type("popup_nickname/Input", nick);
        game.Click("popup_nickname/OkBtn");
        Assert.True(game.RunUntil(() => GameHarness.Find("StadiumPanel/StartBtn") != null), game.Tail());
        game.Click("popup_Event/CloseBtn");
        game.Run(0.5f);
        Assert.True(game.RunUntil(() => Singleton<ClientMGR>.Instance.isWorldLoginSuccess), game.Tail());
        return game.Server.Accounts.FindByNick(nick);
    }

    /// <summary>The opponent's side of a room: join, load, ready, start, as its client would after the move ack.</summary>
    static void OpponentJoins(GameHarness game, Opponent opp)
    {
        byte[] move = opp.Expect(game, TCP_PACKET.S_NOTIFY_SERVER_MOVE_AND_JOIN_ROOM_ACK);
        PACKET_BASE r = Opponent.Reader(move);
        r.DecodeTstring(move);
        r.DecodeTuint(move);
        string room = r.DecodeTstring(move);
        PACKET_BASE join = Opponent.New(TCP_PACKET.C_JOIN_ROOM);
        join.EncodeTstring("");
        join.EncodeTstring(room);
        join.Encode(false);
        opp.Send(join);
        opp.Expect(game, TCP_PACKET.S_GAME_LOAD_ACK);
        PACKET_BASE loaded = Opponent.New(TCP_PACKET.C_LOADING_END);
        loaded.Encode(opp.Idx);
        loaded.EncodeTstring("");
        opp.Send(loaded);
        opp.Expect(game, TCP_PACKET.S_NOTIFY_READY_GAME);
        opp.Send(TCP_PACKET.C_READY_GAME);
        opp.Expect(game, TCP_PACKET.S_READY_GAME_ACK);
        opp.Send(TCP_PACKET.C_START_GAME);
        opp.Expect(game, TCP_PACKET.S_START_GAME_ACK);
    }

    /// <summary>The client's turn: finger on its first cookie, shot at the ball; the opponent watches it.</summary>
    static void MyTurn(GameHarness game, Opponent opp)
    {
        Assert.True(game.RunUntil(() => GameManager.EqualState(FlowState.PLAYER_CONTROL) && BaseMode.m_MyTurn), game.Tail());
        Player mine = BaseMode.FindTeam().Values.First(p => !p.isDead);
        Shoot(game, mine, BaseMode.m_Ball.Position);
        WatchTurn(game, opp);
    }

    /// <summary>The opponent waits first (it is the host), the client presses Start; both are in the match.</summary>
    static void StartOnlineMatch(GameHarness game, Opponent opp)
    {
        opp.Send(TCP_PACKET.C_REQUEST_MATCH);
        game.Click("StadiumPanel/StartBtn");
        OpponentJoins(game, opp);
        Assert.True(game.RunUntil(() => GameManager.m_GameMode == eGameMode.MULTI && GameManager.EqualState(FlowState.PLAYER_CONTROL)), game.Tail());
    }

    static PACKET_BASE Emoticon(int id)
    {
        PACKET_BASE p = Opponent.New(TCP_PACKET.C_EMOTICON);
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
        using (Opponent opp = new Opponent(game, "Rival"))
        {
            Account me = Login(game, "Tester");
            int gold = me.gold, exp = me.exp, point = me.l_point;
            StartOnlineMatch(game, opp);
            Assert.False(BaseMode.m_MyTurn);
            Assert.Equal("Rival", GameHarness.Text("ingame/P2/Name"));

            for (int turn = 1; turn <= 3; turn++)
            {
                OpponentTurn(game, opp, true);
                if (turn == 3) break;
                opp.Expect(game, TCP_PACKET.S_NOTIFY_NEXT_TURN);
                Assert.True(game.RunUntil(() => GameHarness.Text("ingame/Score/Goal1P") == turn.ToString()), game.Tail());
                MyTurn(game, opp);
                opp.Expect(game, TCP_PACKET.S_NOTIFY_NEXT_TURN);
            }
            byte[] result = opp.Expect(game, TCP_PACKET.S_NOTIFY_GAME_RESULT);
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
            Login(game, "Tester");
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

    static void MakeFriends(GameHarness game, Account a, Account b)
    {
        lock (game.Server.Accounts.Sync)
        {
            a.friends.Add(b.user_idx);
            b.friends.Add(a.user_idx);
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

    static void OpponentAnswers(GameHarness game, Opponent opp, bool accept)
    {
        byte[] ask = opp.Expect(game, TCP_PACKET.S_NOTIFY_FRIEND_MATCH);
        PACKET_BASE r = Opponent.Reader(ask);
        Assert.Equal(AccountManager.user_idx, r.DecodeTulong(ask));
        Assert.Contains("nickName:Tester", r.DecodeTstring(ask));
        PACKET_BASE answer = Opponent.New(TCP_PACKET.C_RESPONSE_FRIEND_MATCH);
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
        using (Opponent opp = new Opponent(game, "Buddy"))
        {
            Account me = Login(game, "Tester");
            MakeFriends(game, me, opp.Account);
            RequestFriendMatch(game, "Buddy");
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/FriendshipMatch/RequestView/CancelBtn") != null, 5f), game.Tail());
            Assert.Equal("Buddy", GameHarness.Text("SocialPanel/FriendshipMatch/Name"));
            OpponentAnswers(game, opp, true);
            OpponentJoins(game, opp);
            Assert.True(game.RunUntil(() => GameManager.m_GameMode == eGameMode.MULTI && GameManager.EqualState(FlowState.PLAYER_CONTROL) && BaseMode.m_MyTurn), game.Tail());
            Assert.Equal("Buddy", GameHarness.Text("ingame/P2/Name"));

            MyTurn(game, opp);
            opp.Expect(game, TCP_PACKET.S_NOTIFY_NEXT_TURN);
            OpponentTurn(game, opp, true);
            opp.Expect(game, TCP_PACKET.S_NOTIFY_NEXT_TURN);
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

    static void OpponentAsks(Opponent opp, ulong friend)
    {
        PACKET_BASE ask = Opponent.New(TCP_PACKET.C_REQUEST_FRIEND_MATCH);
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
        using (Opponent opp = new Opponent(game, "Buddy"))
        {
            Account me = Login(game, "Tester");
            MakeFriends(game, me, opp.Account);
            game.Click("LobbyPanel/Tabs/Social");
            Assert.True(game.RunUntil(() => FriendRow("Buddy") != null, 10f), game.Tail());

            OpponentAsks(opp, me.user_idx);
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_dialog/Text") == "Buddy asks you for a friendly match.", 5f), game.Tail());
            game.Click("SocialPanel/FriendshipMatch/AcceptView/DeclineBtn", 5f);
            Assert.Equal("Buddy", GameHarness.Text("SocialPanel/FriendshipMatch/Name"));
            byte[] no = opp.Expect(game, TCP_PACKET.S_NOTIFY_FRIEND_MATCH_ACK);
            PACKET_BASE r = Opponent.Reader(no);
            Assert.Equal(me.user_idx, r.DecodeTulong(no));
            Assert.Equal((int)Didaccino.ErrorType.STATUS_MATCH_REJECT, r.DecodeTint(no));
            Assert.False(r.DecodeTbool(no));
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/FriendshipMatch") == null, 3f), game.Tail());

            OpponentAsks(opp, me.user_idx);
            game.Click("SocialPanel/FriendshipMatch/AcceptView/AcceptBtn", 5f);
            byte[] yes = opp.Expect(game, TCP_PACKET.S_NOTIFY_FRIEND_MATCH_ACK);
            Assert.True(yes[yes.Length - 1] == 1);
            PACKET_BASE create = Opponent.New(TCP_PACKET.C_CREATE_FRIEND_MATCH_GAME);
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
        using (Opponent opp = new Opponent(game, "Buddy"))
        {
            Account me = Login(game, "Tester");
            MakeFriends(game, me, opp.Account);
            RequestFriendMatch(game, "Buddy");
            opp.Expect(game, TCP_PACKET.S_NOTIFY_FRIEND_MATCH);
            game.Click("SocialPanel/FriendshipMatch/RequestView/CancelBtn", 5f);
            opp.Expect(game, TCP_PACKET.S_CANCEL_FRIEND_MATCH_ACK);
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/FriendshipMatch") == null, 3f), game.Tail());
            Assert.Equal(SocialPanel.State.None, SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel).GetMatchState());

            OpponentAsks(opp, me.user_idx);
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/FriendshipMatch/AcceptView/AcceptBtn") != null, 5f), game.Tail());
            PACKET_BASE cancel = Opponent.New(TCP_PACKET.C_CANCEL_FRIEND_MATCH);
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
        using (Opponent opp = new Opponent(game, "Buddy"))
        {
            Account me = Login(game, "Tester");
            MakeFriends(game, me, opp.Account);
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
        using (Opponent opp = new Opponent(game, "Rival"))
        {
            Login(game, "Tester");
            StartOnlineMatch(game, opp);
            game.Click("ingame/MsgBtn");
            game.Click("popup_chatlist/ChatMenu/Chat5");
            Assert.Equal("Nice shot!", GameHarness.Text("popup_chatlist/P1/Text"));
            byte[] sent = opp.Expect(game, TCP_PACKET.C_EMOTICON);
            Assert.Equal(5, Opponent.Reader(sent).DecodeTint(sent));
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
        PACKET_BASE p = Opponent.New(TCP_PACKET.C_SYNC_ROOM);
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
        using (Opponent opp = new Opponent(game, "Rival"))
        {
            Login(game, "Tester");
            StartOnlineMatch(game, opp);

            EngineLoop.Pause(true);
            Assert.True(opp.Wait(TCP_PACKET.S_CHANGE_ROOM_STATE_ACK), "the opponent was not told of the pause");
            byte[] state = opp.Take(TCP_PACKET.S_CHANGE_ROOM_STATE_ACK);
            Assert.Equal(3, Opponent.Reader(state).DecodeTint(state));   // APP_PAUSE
            Thread.Sleep(300);
            EngineLoop.Pause(false);

            byte[] sync = opp.Expect(game, TCP_PACKET.S_START_SYNC_ROOM_ACK);
            Assert.Equal(1, Opponent.Reader(sync).DecodeTint(sync));   // the opponent sends the room
            opp.Send(SyncRoom("{\"type\":\"Ball\",\"ball\":[]}"));
            opp.Send(SyncRoom("{\"type\":\"MyCookie\",\"cookie\":[]}"));
            opp.Send(SyncRoom("{\"type\":\"OtherCookie\",\"cookie\":[]}"));
            opp.Send(SyncRoom("{\"type\":\"Master\",\"master\":\"1,150,0,0,0,0\"}"));
            opp.Send(SyncRoom("{\"type\":\"UiUpper\"}"));
            opp.Send(TCP_PACKET.C_SYNC_END_ROOM);
            byte[] next = opp.Expect(game, TCP_PACKET.S_NOTIFY_NEXT_TURN);
            Assert.Equal(opp.Idx, BitConverter.ToUInt64(next, next.Length - 8));   // the one who stayed plays
            Assert.True(game.RunUntil(() => GameManager.EqualState(FlowState.PLAYER_CONTROL) && !BaseMode.m_MyTurn), game.Tail());
            Assert.Equal(eSyncState.NONE, GameManager.SyncState);

            OpponentTurn(game, opp, true);
            opp.Expect(game, TCP_PACKET.S_NOTIFY_NEXT_TURN);
            Assert.True(game.RunUntil(() => GameHarness.Text("ingame/Score/Goal1P") == "1"), game.Tail());
            MyTurn(game, opp);
            opp.Expect(game, TCP_PACKET.S_NOTIFY_NEXT_TURN);
        }
    }

    // Skills: the opponent's turn leaves a cookie of the client with a full gauge (its replay carries the
    // cookie's energy); at the client's turn the cookie's skill is armed, aiming it tells the other side it is a
    // skill shot (START_SKILL), and the shot spends the gauge.
    [Fact]
    public void FullGaugeFiresTheCookiesSkill()
    {
        using (GameHarness game = new GameHarness())
        using (Opponent opp = new Opponent(game, "Rival"))
        {
            Login(game, "Tester");
            StartOnlineMatch(game, opp);
            Player cookie = BaseMode.FindCookie(1, true);
            OpponentTurn(game, opp, false, cookie, cookie.Max_SkillEnergy);
            // the opponent's shot replayed here, turned round: its ball at (0, 4) is at (0, -4) on this side
            Assert.True(game.RunUntil(() => Vector3.Distance(BaseMode.m_Ball.Position, new Vector3(0f, -4f, 0f)) < 0.1f, 5f), "ball at " + BaseMode.m_Ball.Position);
            opp.Expect(game, TCP_PACKET.S_NOTIFY_NEXT_TURN);
            Assert.True(game.RunUntil(() => GameManager.EqualState(FlowState.PLAYER_CONTROL) && BaseMode.m_MyTurn), game.Tail());
            Assert.True(cookie.isMaxSkillEnergy(), "gauge " + cookie.SkillEnergy + "/" + cookie.Max_SkillEnergy + " active " + cookie.isActiveSkill);

            Shoot(game, cookie, BaseMode.m_Ball.Position);
            byte[] aim = opp.Expect(game, TCP_PACKET.C_SYNC_INDICATOR);
            Assert.Equal((byte)SYNC_INDICATOR_TYPE.START_SKILL, aim[8]);
            WatchTurn(game, opp);
            opp.Expect(game, TCP_PACKET.S_NOTIFY_NEXT_TURN);
            Assert.Equal(0, cookie.SkillEnergy);
            Assert.False(cookie.isActiveSkill);
        }
    }
}
