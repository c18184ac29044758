using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using GameServer;
using Xunit;

public class ClubTests
{
    const string ClubTab = "SocialPanel/Tabs/Club";
    const string MakeClubTab = "SocialPanel/Tabs/MakeClub";

    /// <summary>
    /// The second person of a club job, at the packet level: an account of the server stand-in that speaks
    /// the web API (HTTP) and the club and world servers (TCP) as a client would.
    /// </summary>
    sealed class Peer : IDisposable
    {
        public readonly Account Account;
        readonly GameHarness m_Game;
        readonly List<TcpClient> m_Sockets = new List<TcpClient>();
        readonly List<byte[]> m_Frames = new List<byte[]>();
        NetworkStream m_Club, m_World;

        public Peer(GameHarness game, string nick, ushort cookie = 0, int count = 0)
        {
            m_Game = game;
            AccountStore store = game.Server.Accounts;
            Account = store.Create("peer-" + nick, 0);
            lock (store.Sync)
            {
                Account.nick_name = nick;
                Account.access_token = "token-" + nick;
                if (cookie != 0)
                    Account.AddCookie(cookie, count);
            }
        }

        public JsonNode Web(string path, params string[] fields)
        {
            var form = new Dictionary<string, string> { ["user_idx"] = Account.user_idx.ToString(), ["access_token"] = Account.access_token };
            for (int i = 0; i + 1 < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            using (var http = new HttpClient())
            {
                var reply = http.PostAsync("http://127.0.0.1:" + m_Game.Server.WebPort + "/" + path, new FormUrlEncodedContent(form));
                JsonNode node = JsonNode.Parse(reply.Result.Content.ReadAsStringAsync().Result);
                Assert.Equal(1, (int)node["retcode"]);
                return node;
            }
        }

        NetworkStream Connect(int port, TCP_PACKET hello, TCP_PACKET login, TCP_PACKET ack, Action<PACKET_BASE> fill)
        {
            var tcp = new TcpClient("127.0.0.1", port);
            m_Sockets.Add(tcp);
            NetworkStream stream = tcp.GetStream();
            new Thread(() => Read(stream)) { IsBackground = true }.Start();
            Wait(hello);
            Send(stream, login, fill);
            Wait(ack);
            return stream;
        }

        public void ConnectClub()
        {
            m_Club = Connect(m_Game.Server.ClubPort, TCP_PACKET.S_CLUB_ACCEPT_SERVER, TCP_PACKET.C_CLUB_LOGIN, TCP_PACKET.S_CLUB_LOGIN_ACK, p =>
            {
                p.Encode(Account.user_idx);
                p.EncodeTstring(Account.access_token);
            });
        }

        public void ConnectWorld()
        {
            m_World = Connect(m_Game.Server.WorldPort, TCP_PACKET.S_NOTIFY_LOGIN, TCP_PACKET.C_LOGIN, TCP_PACKET.S_LOGIN_ACK, p =>
            {
                p.Encode(Account.user_idx);
                p.EncodeTstring(Account.access_token);
                p.EncodeTstring(Account.nick_name);
            });
        }

        void Read(NetworkStream stream)
        {
            var head = new byte[8];
            try
            {
                while (true)
                {
                    for (int got = 0; got < 8;)
                    {
                        int n = stream.Read(head, got, 8 - got);
                        if (n <= 0) return;
                        got += n;
                    }
                    var frame = new byte[BitConverter.ToUInt32(head, 0)];
                    Buffer.BlockCopy(head, 0, frame, 0, 8);
                    for (int got = 8; got < frame.Length;)
                    {
                        int n = stream.Read(frame, got, frame.Length - got);
                        if (n <= 0) return;
                        got += n;
                    }
                    lock (m_Frames) m_Frames.Add(frame);
                }
            }
            catch (Exception) { }
        }

        static void Send(NetworkStream stream, TCP_PACKET id, Action<PACKET_BASE> fill)
        {
            var p = new PACKET_BASE(id);
            fill?.Invoke(p);
            p.InsertPacketLen();
            stream.Write(p.GetBuffer(), 0, p.GetPacketLen());
        }

        public void SendClub(TCP_PACKET id, Action<PACKET_BASE> fill) { Send(m_Club, id, fill); }

        public void SendWorld(TCP_PACKET id, Action<PACKET_BASE> fill) { Send(m_World, id, fill); }

        public void Chat(ClubChat type, string content, int cookie = 0)
        {
            SendClub(TCP_PACKET.C_CLUB_CHAT, p =>
            {
                p.Encode((ushort)type);
                p.EncodeTstring(content);
                p.Encode(cookie);
            });
        }

        /// <summary>The first received frame of that id not taken yet, after running the client's frames until it comes.</summary>
        public byte[] Wait(TCP_PACKET id, Func<byte[], bool> match = null)
        {
            byte[] found = null;
            Func<bool> take = () =>
            {
                lock (m_Frames)
                {
                    found = m_Frames.FirstOrDefault(f => Pkt.Id(f) == id && (match == null || match(f)));
                    if (found != null) m_Frames.Remove(found);
                }
                return found != null;
            };
            Assert.True(m_Game.RunUntil(take, 20f), "peer got no " + id + "\n" + m_Game.Tail());
            return found;
        }

        public void Dispose()
        {
            foreach (TcpClient t in m_Sockets) t.Close();
        }
    }

    static Account Login(GameHarness game, string nick = "Tester", Action<Account> before = null)
    {
        // a new process starts without a club; the harness keeps AccountManager's statics between tests
        AccountManager.club = default(AccountManager.AccountClubInfo);
        AccountManager.isConnectClubServer = false;
        Assert.True(game.RunUntil(() => GameHarness.Find("TitlePanel/Buttons/GuestBtn") != null), game.Tail());
        game.Run(1f);
        game.Click("TitlePanel/Buttons/GuestBtn");
        game.Run(0.5f);
        game.Click("popup_notice_yn/OkBtn");
        game.Type("popup_nickname/Input", nick);
        if (before != null)
        {
            // the account exists once the guest login went through; its changes are read by the login reply
            Assert.True(game.RunUntil(() => game.Server.Accounts.All.Any(a => a.pub_id != null && !a.pub_id.StartsWith("peer-"))), game.Tail());
            Account fresh = game.Server.Accounts.All.First(a => a.pub_id != null && !a.pub_id.StartsWith("peer-"));
            lock (game.Server.Accounts.Sync) before(fresh);
        }
        game.Click("popup_nickname/OkBtn");
        Assert.True(game.RunUntil(() => GameHarness.Find("popup_Event") != null), game.Tail());
        game.Click("popup_Event/CloseBtn");
        game.Run(0.5f);
        Account account = game.Server.Accounts.FindByNick(nick);
        Assert.NotNull(account);
        return account;
    }

    /// <summary>A club made on the server with its master (and the other members), as the web API leaves it.</summary>
    static Club MakeClub(GameHarness game, string name, Account master, string region = "US", params Account[] members)
    {
        AccountStore store = game.Server.Accounts;
        Club club = store.CreateClub(master, name);
        lock (store.Sync)
        {
            club.region = region;
            club.mark = 2;
            foreach (Account a in new[] { master }.Concat(members))
            {
                club.members[a.user_idx] = a == master ? 3 : 0;
                a.club_idx = club.club_idx;
                a.club_authority = club.members[a.user_idx];
                a.club_status = 1;
            }
        }
        return club;
    }

    static void OpenSocial(GameHarness game, string tab)
    {
        game.Click("LobbyPanel/Tabs/Social");
        game.Click(tab);
    }

    static bool Shows(string path, string text)
    {
        return GameHarness.Text(path) == text;
    }

    /// <summary>The text of a label under the N-th row of a list (PATH#N, as the console takes it).</summary>
    static string RowText(string row, string label)
    {
        UnityEngine.GameObject go = GameHarness.Find(row);
        UnityEngine.Transform t = go != null ? go.transform.Find(label) : null;
        return t != null ? t.GetComponent<UILabel>().text : null;
    }

    static bool Panel(string key)
    {
        return GameHarness.Find(key) != null;
    }

    // Below the levels of static_data the club tabs open the intro with the level to reach.
    [Fact]
    public void LevelGateShowsTheClubIntro()
    {
        using (GameHarness game = new GameHarness())
        {
            JsonNode config = game.Server.Tables.Root["static_data"];
            config["club_join_level"] = 3;
            config["club_create_level"] = 5;
            Login(game);
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Shows("club_intro_panel/Title", "Clubs open at level 3")), game.Tail());
            Assert.False(Panel("Club_list_Panel"));
            game.Click(MakeClubTab);
            Assert.True(game.RunUntil(() => Shows("club_intro_panel/Title", "You can make a club at level 5")), game.Tail());
            Assert.False(Panel("Club_Create_Panel"));
        }
    }

    // The club list: an empty search is refused, then by name, by #code and by region.
    [Fact]
    public void ListSearchesByNameCodeAndRegion()
    {
        using (GameHarness game = new GameHarness())
        {
            MakeClub(game, "Eagles", new Peer(game, "Ed").Account, "US");
            Club tigers = MakeClub(game, "Tigers", new Peer(game, "Ty").Account, "KR");
            Login(game);
            OpenSocial(game, ClubTab);
            game.Click("Club_list_Panel/SearchBtn");
            Assert.True(game.RunUntil(() => Shows("popup_notice/Text", "Enter valid characters.")), game.Tail());
            game.Click("popup_notice/OkBtn");

            game.Type("Club_list_Panel/Search", "eag");
            game.Click("Club_list_Panel/SearchBtn");
            Assert.True(game.RunUntil(() => Shows("Club_list_Panel/Scroll/Club_info/Name", "Eagles")), game.Tail());
            Assert.Null(GameHarness.Find("Club_list_Panel/Scroll/Club_info#2"));

            game.Type("Club_list_Panel/Search", "#" + tigers.identify_code);
            game.Click("Club_list_Panel/SearchBtn");
            Assert.True(game.RunUntil(() => Shows("Club_list_Panel/Scroll/Club_info/Name", "Tigers")), game.Tail());

            game.Click("Club_list_Panel/RegionBtn");
            game.Click("popup_region/Scroll/US");
            Assert.True(game.RunUntil(() => Shows("Club_list_Panel/Scroll/Club_info/Name", "Eagles")), game.Tail());
            Assert.Equal("img_flg_US", GameHarness.Find("Club_list_Panel/RegionBtn").GetComponent<UISprite>().spriteName);
        }
    }

    // A club's information from the list, joining it (the club lobby opens) and leaving it.
    [Fact]
    public void ClubInfoJoinAndLeave()
    {
        using (GameHarness game = new GameHarness())
        {
            Club club = MakeClub(game, "Eagles", new Peer(game, "Ed").Account);
            Account me = Login(game);
            OpenSocial(game, ClubTab);
            game.Type("Club_list_Panel/Search", "Eagles");
            game.Click("Club_list_Panel/SearchBtn");
            game.Click("Club_list_Panel/Scroll/Club_info");
            Assert.True(game.RunUntil(() => Shows("Club_info_Panel/Count", "1/30")), game.Tail());
            Assert.Equal("#" + club.identify_code, GameHarness.Text("Club_info_Panel/Code"));
            Assert.Equal("Ed", GameHarness.Text("Club_info_Panel/Scroll/Club_user_info/Name"));

            game.Click("Club_info_Panel/JoinBtn");
            Assert.True(game.RunUntil(() => Shows("Club_Panel/Name", "Eagles")), game.Tail());
            Assert.Equal(club.club_idx, me.club_idx);
            Assert.Equal(club.club_idx, AccountManager.club.idx);
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_list_sign/Title", "Tester joined the club")), game.Tail());

            game.Click("Club_Panel/InfoBtn");
            game.Run(3f); // join and leave share a 2.5 s guard
            game.Click("Club_info_Panel/LeaveBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("Club_info_Panel/JoinBtn") != null), game.Tail());
            Assert.Equal("1/30", GameHarness.Text("Club_info_Panel/Count"));
            Assert.Equal(0ul, me.club_idx);
            Assert.False(club.members.ContainsKey(me.user_idx));
            Assert.Equal(0ul, AccountManager.club.idx);
        }
    }

    // The create screen: name, description, a mark from popup_select_mark; the club is paid in gold and its lobby opens.
    [Fact]
    public void CreateClubWithItsMark()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = Login(game);
            int gold = me.gold;
            OpenSocial(game, MakeClubTab);
            game.Type("Club_Create_Panel/Name", "Eagles");
            game.Type("Club_Create_Panel/Explanation", "We play every day");
            game.Click("Club_Create_Panel/Condition/RightBtn");
            game.Click("Club_Create_Panel/Mark");
            game.Click("popup_select_mark/Scroll/Club_mark_item#5");
            game.Click("popup_select_mark/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_select_mark") == null), game.Tail());
            Assert.Equal("club_mark_05", GameHarness.Find("Club_Create_Panel/Mark").GetComponent<UISprite>().spriteName);
            game.Click("Club_Create_Panel/CreateBtn");

            Assert.True(game.RunUntil(() => Shows("Club_Panel/Name", "Eagles")), game.Tail());
            Club club = game.Server.Accounts.Clubs.Values.Single();
            Assert.Equal(5, club.mark);
            Assert.Equal(100, club.join_condition);
            Assert.Equal("We play every day", club.explanation);
            Assert.Equal(3, club.members[me.user_idx]);
            Assert.Equal(gold - 1000, me.gold);
            Assert.Equal(me.gold, AccountManager.gold);
            Assert.Equal(3, AccountManager.club.authority);
            Assert.True(game.RunUntil(() => Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // The club lobby's chat between the player and a second member on the club server.
    [Fact]
    public void ChatBetweenTwoMembers()
    {
        using (GameHarness game = new GameHarness())
        using (Peer ed = new Peer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            Login(game, "Tester", a => { club.members[a.user_idx] = 0; a.club_idx = club.club_idx; a.club_status = 1; });
            ed.ConnectClub();
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Shows("Club_Panel/Name", "Eagles") && Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());

            game.Click("Club_Panel/Bottom/ChatBtn");
            game.Device.Execute("text keyboard Hello Ed");
            byte[] f = ed.Wait(TCP_PACKET.S_CLUB_CHAT_ACK);
            PACKET_BASE r = Pkt.Reader(f);
            r.DecodeTulong(f);
            r.DecodeTulong(f);
            Assert.Equal("Tester", r.DecodeTstring(f));
            r.DecodeTint(f);
            r.DecodeTint(f);
            Assert.Equal((ushort)ClubChat.chat, r.DecodeTushort(f));
            Assert.Equal("Hello Ed", r.DecodeTstring(f));
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_chat_p1/Text", "Hello Ed")), game.Tail());

            ed.Chat(ClubChat.chat, "Hi Tester");
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_chat_p2/Text", "Hi Tester")), game.Tail());
            Assert.Equal("Ed", GameHarness.Text("Club_Panel/History/Club_chat_p2/Sender"));
        }
    }

    static void JoinBeforeLogin(Club club, Account a, int authority = 0)
    {
        club.members[a.user_idx] = authority;
        a.club_idx = club.club_idx;
        a.club_authority = authority;
        a.club_status = 1;
    }

    // The club oven opens once the club's goals reach its first stage: its goods go to the account, once.
    [Fact]
    public void ClubOvenGivesItsGoodsOnce()
    {
        using (GameHarness game = new GameHarness())
        {
            Club club = MakeClub(game, "Eagles", new Peer(game, "Ed").Account);
            club.goal_count = 5;
            Account me = Login(game, "Tester", a => JoinBeforeLogin(club, a));
            int gold = me.gold;
            OpenSocial(game, ClubTab);
            game.Click("Club_Panel/OvenBtn");
            Assert.True(game.RunUntil(() => Panel("popup_open_box")), game.Tail());
            Assert.Equal(1, me.club_oven_stage);
            Assert.True(me.gold >= gold + 200, me.gold + " gold");
            Assert.True(game.RunUntil(() => Panel("Club_Panel/OvenClose") && !Panel("Club_Panel/OvenBtn")), game.Tail());
        }
    }

    // The player asks the club for a cookie; a member sends one: the cookie moves between the accounts and
    // shows at the next start in popup_receive_cookie.
    [Fact]
    public void RequestCookieAndReceiveIt()
    {
        using (GameHarness game = new GameHarness())
        using (Peer ed = new Peer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            lock (game.Server.Accounts.Sync)
                foreach (ushort id in ed.Account.cookies.Keys.ToList()) ed.Account.AddCookie(id, 2);
            Account me = Login(game, "Tester", a => JoinBeforeLogin(club, a));
            ed.ConnectClub();
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());
            game.Click("Club_Panel/Bottom/RequestBtn");
            game.Click("popup_request_cookie/Scroll/Cookie_Parent/cookie#1");
            game.Click("popup_notice_yn/OkBtn");

            byte[] f = ed.Wait(TCP_PACKET.S_CLUB_CHAT_ACK);
            PACKET_BASE r = Pkt.Reader(f);
            ulong history = r.DecodeTulong(f);
            r.DecodeTulong(f);
            r.DecodeTstring(f);
            r.DecodeTint(f);
            r.DecodeTint(f);
            Assert.Equal((ushort)ClubChat.request, r.DecodeTushort(f));
            r.DecodeTstring(f);
            ushort cookie = (ushort)r.DecodeTint(f);
            Assert.True(game.RunUntil(() => Panel("Club_Panel/History/Club_Wish_info")), game.Tail());

            int mine = me.cookies[cookie].count, theirs = ed.Account.cookies[cookie].count;
            ed.SendClub(TCP_PACKET.C_CLUB_SUPPORT_COOKIE, p => p.Encode(history));
            Assert.True(game.RunUntil(() => AccountManager.GetUserCookieInfo(cookie).count == mine + 1), game.Tail());
            Assert.Equal(mine + 1, me.cookies[cookie].count);
            Assert.Equal(theirs - 1, ed.Account.cookies[cookie].count);

            game.StartClient();
            Assert.True(game.RunUntil(() => Panel("popup_receive_cookie")), game.Tail());
            Assert.Equal("Ed x1\n", GameHarness.Text("popup_receive_cookie/Senders"));
            Assert.Equal("x1", GameHarness.Text("popup_receive_cookie/Received"));
            game.Run(2f);
            game.Click("popup_receive_cookie/CloseBtn");
            Assert.True(game.RunUntil(() => me.support_cookies.Count == 0), game.Tail());
        }
    }

    // A member asks for a cookie; the player sends one of theirs and gets the gold reward.
    [Fact]
    public void SupportAnotherMembersRequest()
    {
        using (GameHarness game = new GameHarness())
        using (Peer ed = new Peer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            Account me = Login(game, "Tester", a => { JoinBeforeLogin(club, a); a.AddCookie(1, 2); });
            ed.ConnectClub();
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());
            ed.Chat(ClubChat.request, "", 1);
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_Request_info/Title", "Ed asks for this cookie")), game.Tail());

            int gold = me.gold, mine = me.cookies[1].count, theirs = ed.Account.cookies[1].count;
            game.Click("Club_Panel/History/Club_Request_info/SupplyBtn");
            ed.Wait(TCP_PACKET.S_CLUB_SUPPORT_COOKIE_ACK);
            Assert.True(game.RunUntil(() => AccountManager.GetUserCookieInfo(1).count == mine - 1 && AccountManager.gold == me.gold), game.Tail());
            Assert.Equal(mine - 1, me.cookies[1].count);
            Assert.Equal(theirs + 1, ed.Account.cookies[1].count);
            Assert.True(me.gold > gold);
            Assert.Equal(1, me.supply_count);
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_Request_info/Progress/Count", "1/10")), game.Tail());
        }
    }

    // The master's screen: join condition, private, description (saved on leaving it), the mark, breaking up.
    [Fact]
    public void ManageClubAndBreakItUp()
    {
        using (GameHarness game = new GameHarness())
        using (Peer ed = new Peer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            Account me = Login(game, "Tester", a => { JoinBeforeLogin(club, a, 3); club.members[ed.Account.user_idx] = 0; ed.Account.club_authority = 0; });
            ed.ConnectClub();
            OpenSocial(game, MakeClubTab);
            game.Click("Club_Manage_Panel/Condition/RightBtn");
            game.Click("Club_Manage_Panel/Condition/RightBtn");
            game.Click("Club_Manage_Panel/Private");
            game.Type("Club_Manage_Panel/Explanation", "Invited players only");
            game.Click(ClubTab);
            Assert.True(game.RunUntil(() => club.join_condition == 200), game.Tail());
            Assert.Equal(1, club.secret);
            Assert.Equal("Invited players only", club.explanation);

            game.Click(MakeClubTab);
            game.Click("Club_Manage_Panel/Mark");
            game.Click("popup_select_mark/Scroll/Club_mark_item#3");
            game.Click("popup_select_mark/OkBtn");
            byte[] f = ed.Wait(TCP_PACKET.S_CLUB_CHANGE_MARK_ACK);
            Assert.Equal(3, Pkt.Reader(f).DecodeTbyte(f));
            Assert.True(game.RunUntil(() => club.mark == 3), game.Tail());

            game.Click("Club_Manage_Panel/BreakupBtn");
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => Panel("Club_Create_Panel")), game.Tail());
            Assert.False(game.Server.Accounts.Clubs.ContainsKey(club.club_idx));
            Assert.Equal(0ul, me.club_idx);
            Assert.Equal(0ul, ed.Account.club_idx);
            Assert.Equal(0ul, AccountManager.club.idx);
        }
    }

    // Members seen by the master: kick one, make another group 1, then hand the ownership to them.
    [Fact]
    public void MembersKickAuthorityAndOwnership()
    {
        using (GameHarness game = new GameHarness())
        {
            Account ed = new Peer(game, "Ed").Account, fay = new Peer(game, "Fay").Account;
            Club club = MakeClub(game, "Eagles", ed);
            Account me = Login(game, "Tester", a => { JoinBeforeLogin(club, a, 3); JoinBeforeLogin(club, ed); JoinBeforeLogin(club, fay); });
            OpenSocial(game, ClubTab);
            game.Click("Club_Panel/InfoBtn");
            Assert.True(game.RunUntil(() => Shows("Club_info_Panel/Count", "3/30")), game.Tail());
            Assert.Equal("Fay", RowText("Club_info_Panel/Scroll/Club_user_info#2", "Name"));

            game.Click("Club_info_Panel/Scroll/Club_user_info#2");
            game.Click("Club_info_Panel/popup_buttons/BG/btn_red");
            Assert.True(game.RunUntil(() => Shows("Club_info_Panel/Count", "2/30")), game.Tail());
            Assert.False(club.members.ContainsKey(fay.user_idx));
            Assert.Equal(4, fay.club_status);

            game.Click("Club_info_Panel/Scroll/Club_user_info#1");
            game.Click("Club_info_Panel/popup_buttons/BG/btn_yellow#2");
            Assert.True(game.RunUntil(() => club.members[ed.user_idx] == 2), game.Tail());
            Assert.True(game.RunUntil(() => RowText("Club_info_Panel/Scroll/Club_user_info#1", "Authority") == "Group 1"), game.Tail());

            game.Click("Club_info_Panel/Scroll/Club_user_info#1");
            game.Click("Club_info_Panel/popup_buttons/BG/btn_yellow#2");
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => club.members[ed.user_idx] == 3), game.Tail());
            Assert.Equal(2, club.members[me.user_idx]);
            Assert.True(game.RunUntil(() => AccountManager.club.authority == 2), game.Tail());
        }
    }

    // A master invites the player (club/setInvite, then the world server's refresh packet): the invitation
    // shows on the social screen; rejected, then accepted on a second invitation.
    [Fact]
    public void InvitationRejectedThenAccepted()
    {
        using (GameHarness game = new GameHarness())
        using (Peer ed = new Peer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            Account me = Login(game);
            ed.ConnectWorld();
            OpenSocial(game, ClubTab);
            Action invite = () =>
            {
                ed.Web("club/setInvite", "club_idx", club.club_idx.ToString(), "other_idx", me.user_idx.ToString(), "other_shard_id", "1", "medal_id", "0");
                ed.SendWorld(TCP_PACKET.PKT_C_REFRESH_REQUEST_SYN, p => { p.Encode(me.user_idx); p.Encode((int)RefreshType.clubInvite); });
            };
            invite();
            Assert.True(game.RunUntil(() => Shows("SocialPanel/ClubInvite/m_ClubName", "Eagles")), game.Tail());
            Assert.Equal("Ed", GameHarness.Text("SocialPanel/ClubInvite/m_InviterName"));
            game.Click("SocialPanel/ClubInvite/m_RejectBtn");
            Assert.True(game.RunUntil(() => me.club_invite_idx == 0), game.Tail());

            invite();
            Assert.True(game.RunUntil(() => Shows("SocialPanel/ClubInvite/m_ClubName", "Eagles")), game.Tail());
            game.Click("SocialPanel/ClubInvite/m_JoinClubBtn");
            Assert.True(game.RunUntil(() => Shows("Club_Panel/Name", "Eagles")), game.Tail());
            Assert.Equal(club.club_idx, me.club_idx);
            Assert.Equal(0, club.members[me.user_idx]);
        }
    }

    // A member kicked by the master (web Club/kickClub, then the kick notice on the club server) is told at
    // once, goes back to the club list and, once told, has no club status left on the server.
    [Fact]
    public void KickedMemberIsToldAtOnce()
    {
        using (GameHarness game = new GameHarness())
        using (Peer ed = new Peer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            Account me = Login(game, "Tester", a => JoinBeforeLogin(club, a));
            ed.ConnectClub();
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Shows("Club_Panel/Name", "Eagles") && Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());

            ed.Web("Club/kickClub", "club_idx", club.club_idx.ToString(), "other_idx", me.user_idx.ToString(), "other_shard_id", "1");
            ed.Chat(ClubChat.kick, "Tester");
            Assert.True(game.RunUntil(() => Shows("popup_notice/Text", "You were kicked from the club")), game.Tail());
            Assert.True(Panel("Club_list_Panel"));
            Assert.Equal(4, me.club_status);
            game.Click("popup_notice/OkBtn");
            Assert.True(game.RunUntil(() => me.club_status == 0), game.Tail());
            Assert.Equal(0ul, AccountManager.club.idx);
        }
    }
}
