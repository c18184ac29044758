/*
 * Drives the club screens of the client in GameHarness against the in-process server, with
 * PacketPeer accounts playing the other members. Each test first shapes server state directly
 * (MakeClub, JoinBeforeLogin, static_data values), logs the player into the lobby, then clicks and
 * types by object path, waits with RunUntil and checks the UI text, the server's Account and Club
 * objects and the client's AccountManager. Where Ed is connected to the club or world server, the
 * packets he receives are decoded field by field to check what the client sent. In these tests
 * authority 3 is the master and 0 a plain member; club_status is 1 in a club, 4 once kicked and 0
 * after the kick notice is closed.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;
using GameServer;
using Xunit;

public class ClubTests
{
    const string ClubTab = "SocialPanel/Tabs/Club";
    const string MakeClubTab = "SocialPanel/Tabs/MakeClub";

    /// <summary>
    /// Sends a club chat as the peer: the ushort chat type, the text, then an int cookie id, which
    /// stays 0 except for cookie requests.
    /// </summary>
    static void Chat(PacketPeer peer, ClubChat type, string content, int cookie = 0)
    {
        peer.SendClub(TCP_PACKET.C_CLUB_CHAT, p =>
        {
            p.Encode((ushort)type);
            p.EncodeTstring(content);
            p.Encode(cookie);
        });
    }

    /// <summary>A club made on the server with its master (and the other members), as the web API leaves it.</summary>
    static Club MakeClub(GameHarness game, string name, Account master, string region = "US", params Account[] members)
    {
        AccountStore store = game.Server.Accounts;
        Club club = store.CreateClub(master, name);
        // The club is shaped under store.Sync, the lock the tests also take around other direct
        // changes to server accounts.
        lock (store.Sync)
        {
            club.region = region;
            // Every club made here gets mark 2; the mark tests change it through the UI.
            club.mark = 2;
            // The master comes first: for MakeClub(game, "Eagles", ed) the members map ends as
            // {ed: 3}, and each extra member is added with authority 0. Each account's club_idx,
            // club_authority (copied from the map) and club_status 1 are set to match.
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

    /// <summary>
    /// Opens the lobby's social tab, then the given club tab (ClubTab or MakeClubTab).
    /// </summary>
    static void OpenSocial(GameHarness game, string tab)
    {
        game.Click("LobbyPanel/Tabs/Social");
        game.Click(tab);
    }

    /// <summary>
    /// Used inside RunUntil predicates, so it is polled until the label shows the text.
    /// </summary>
    static bool Shows(string path, string text)
    {
        return GameHarness.Text(path) == text;
    }

    /// <summary>The text of a label under the N-th row of a list (PATH#N, as the console takes it).</summary>
    static string RowText(string row, string label)
    {
        // Gives null while the row or its child is missing, so predicates can poll it before the
        // list is built.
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
            // Set before the player logs in, so the client's gates read level 3 to join and 5 to
            // make a club, which the new account is below, as the intro shows.
            JsonNode config = game.Server.Tables.Root["static_data"];
            config["club_join_level"] = 3;
            config["club_create_level"] = 5;
            game.ToLobby("Tester");
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Shows("club_intro_panel/Title", "Clubs open at level 3")), game.Tail());
            // Below the level neither the list nor the create panel may open.
            Assert.False(Panel("Club_list_Panel"));
            game.Click(MakeClubTab);
            Assert.True(game.RunUntil(() => Shows("club_intro_panel/Title", "You can make a club at level 5")), game.Tail());
            Assert.False(Panel("Club_Create_Panel"));
        }
    }

    // The club list: an empty search is refused, then by name, by #code (and again after a club's info) and by region.
    [Fact]
    public void ListSearchesByNameCodeAndRegion()
    {
        using (GameHarness game = new GameHarness())
        {
            // Eagles is in US and Tigers in KR, so the name, code and region searches each single
            // out one club.
            MakeClub(game, "Eagles", new PacketPeer(game, "Ed").Account, "US");
            Club tigers = MakeClub(game, "Tigers", new PacketPeer(game, "Ty").Account, "KR");
            game.ToLobby("Tester");
            OpenSocial(game, ClubTab);
            // Searching with the box still empty must be refused with a notice, which is closed
            // before the next search.
            game.Click("Club_list_Panel/SearchBtn");
            Assert.True(game.RunUntil(() => Shows("popup_notice/Text", "Enter valid characters.")), game.Tail());
            game.Click("popup_notice/OkBtn");

            // The lowercase fragment must match Eagles alone, so no second row (Club_info#2) may
            // appear.
            game.Type("Club_list_Panel/Search", "eag");
            game.Click("Club_list_Panel/SearchBtn");
            Assert.True(game.RunUntil(() => Shows("Club_list_Panel/Scroll/Club_info/Name", "Eagles")), game.Tail());
            Assert.Null(GameHarness.Find("Club_list_Panel/Scroll/Club_info#2"));

            // A leading # searches by the club's identify_code instead of its name.
            game.Type("Club_list_Panel/Search", "#" + tigers.identify_code);
            game.Click("Club_list_Panel/SearchBtn");
            Assert.True(game.RunUntil(() => Shows("Club_list_Panel/Scroll/Club_info/Name", "Tigers")), game.Tail());

            // Back from a club's info the list is built again: only the new search's rows stay.
            game.Click("Club_list_Panel/Scroll/Club_info");
            Assert.True(game.RunUntil(() => Shows("Club_info_Panel/Name", "Tigers")), game.Tail());
            game.Click("Club_info_Panel/BackBtn");
            game.Type("Club_list_Panel/Search", "eag");
            game.Click("Club_list_Panel/SearchBtn");
            Assert.True(game.RunUntil(() => Shows("Club_list_Panel/Scroll/Club_info/Name", "Eagles")), game.Tail());
            Assert.Null(GameHarness.Find("Club_list_Panel/Scroll/Club_info#2"));
            game.Click("Club_list_Panel/Scroll/Club_info");
            Assert.True(game.RunUntil(() => Shows("Club_info_Panel/Name", "Eagles")), game.Tail());
            game.Click("Club_info_Panel/BackBtn");

            // Choosing US in the region popup lists Eagles and puts the US flag sprite on the
            // region button.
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
            Club club = MakeClub(game, "Eagles", new PacketPeer(game, "Ed").Account);
            Account me = game.ToLobby("Tester");
            OpenSocial(game, ClubTab);
            game.Type("Club_list_Panel/Search", "Eagles");
            game.Click("Club_list_Panel/SearchBtn");
            game.Click("Club_list_Panel/Scroll/Club_info");
            // The count is members over 30; only the master Ed is in the club at first.
            Assert.True(game.RunUntil(() => Shows("Club_info_Panel/Count", "1/30")), game.Tail());
            Assert.Equal("#" + club.identify_code, GameHarness.Text("Club_info_Panel/Code"));
            Assert.Equal("Ed", GameHarness.Text("Club_info_Panel/Scroll/Club_user_info/Name"));

            game.Click("Club_info_Panel/JoinBtn");
            Assert.True(game.RunUntil(() => Shows("Club_Panel/Name", "Eagles")), game.Tail());
            // Joining is checked on both sides: the server account's club_idx and the client's
            // AccountManager.club.
            Assert.Equal(club.club_idx, me.club_idx);
            Assert.Equal(club.club_idx, AccountManager.club.idx);
            // The join also posts a history line in the club lobby.
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_list_sign/Title", "Tester joined the club")), game.Tail());

            game.Click("Club_Panel/InfoBtn");
            game.Run(3f); // join and leave share a 2.5 s guard
            game.Click("Club_info_Panel/LeaveBtn");
            // Once left, the info panel offers Join again and the count goes back to 1/30, since
            // Ed stays; both sides clear the club index to 0.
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
            Account me = game.ToLobby("Tester");
            // Gold is read before creation so the cost, 1000, can be checked on the server
            // account.
            int gold = me.gold;
            OpenSocial(game, MakeClubTab);
            game.Type("Club_Create_Panel/Name", "Eagles");
            game.Type("Club_Create_Panel/Explanation", "We play every day");
            // One step of the join condition to the right gives join_condition 100; in
            // ManageClubAndBreakItUp two steps give 200.
            game.Click("Club_Create_Panel/Condition/RightBtn");
            game.Click("Club_Create_Panel/Mark");
            // The fifth mark item gives mark 5, shown as sprite club_mark_05 once the popup
            // closes.
            game.Click("popup_select_mark/Scroll/Club_mark_item#5");
            game.Click("popup_select_mark/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_select_mark") == null), game.Tail());
            Assert.Equal("club_mark_05", GameHarness.Find("Club_Create_Panel/Mark").GetComponent<UISprite>().spriteName);
            game.Click("Club_Create_Panel/CreateBtn");

            Assert.True(game.RunUntil(() => Shows("Club_Panel/Name", "Eagles")), game.Tail());
            // The server had no clubs before, so Single finds the one just made; the creator gets
            // authority 3.
            Club club = game.Server.Accounts.Clubs.Values.Single();
            Assert.Equal(5, club.mark);
            Assert.Equal(100, club.join_condition);
            Assert.Equal("We play every day", club.explanation);
            Assert.Equal(3, club.members[me.user_idx]);
            Assert.Equal(gold - 1000, me.gold);
            Assert.Equal(me.gold, AccountManager.gold);
            Assert.Equal(3, AccountManager.club.authority);
            // After creation the client must also log in to the club server.
            Assert.True(game.RunUntil(() => Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // The club lobby's chat between the player and a second member on the club server.
    [Fact]
    public void ChatBetweenTwoMembers()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer ed = new PacketPeer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            // The callback puts Tester in the club as a member, so the Club tab opens the club
            // lobby directly.
            game.ToLobby("Tester", a => JoinBeforeLogin(club, a));
            // Ed connects to the club server so he receives what the player sends there.
            ed.ConnectClub();
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Shows("Club_Panel/Name", "Eagles") && Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());

            game.Click("Club_Panel/Bottom/ChatBtn");
            // Typed through the device's keyboard command into the chat box opened by ChatBtn.
            game.Device.Execute("text keyboard Hello Ed");
            // The ACK's fields are read in order to reach the ones checked: two ulongs, the
            // sender's nickname, two ints, the chat type and the text; the skipped values are read
            // only to move past them.
            byte[] f = ed.Expect(TCP_PACKET.S_CLUB_CHAT_ACK);
            PACKET_BASE r = Pkt.Reader(f);
            r.DecodeTulong(f);
            r.DecodeTulong(f);
            Assert.Equal("Tester", r.DecodeTstring(f));
            r.DecodeTint(f);
            r.DecodeTint(f);
            Assert.Equal((ushort)ClubChat.chat, r.DecodeTushort(f));
            Assert.Equal("Hello Ed", r.DecodeTstring(f));
            // The player's own line shows in the Club_chat_p1 row and another member's in
            // Club_chat_p2.
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_chat_p1/Text", "Hello Ed")), game.Tail());

            Chat(ed, ClubChat.chat, "Hi Tester");
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_chat_p2/Text", "Hi Tester")), game.Tail());
            Assert.Equal("Ed", GameHarness.Text("Club_Panel/History/Club_chat_p2/Sender"));
        }
    }

    /// <summary>
    /// Puts an account in the club the way MakeClub does for its members, but without store.Sync
    /// and with authority 0 unless given; other members' entries are left as they are.
    /// </summary>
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
            Club club = MakeClub(game, "Eagles", new PacketPeer(game, "Ed").Account);
            // Five goals are what the test expects to reach the first oven stage.
            club.goal_count = 5;
            Account me = game.ToLobby("Tester", a => JoinBeforeLogin(club, a));
            int gold = me.gold;
            OpenSocial(game, ClubTab);
            game.Click("Club_Panel/OvenBtn");
            Assert.True(game.RunUntil(() => Panel("popup_open_box")), game.Tail());
            // The server must record stage 1 and at least 200 more gold; the exact goods are not
            // checked.
            Assert.Equal(1, me.club_oven_stage);
            Assert.True(me.gold >= gold + 200, me.gold + " gold");
            // The oven then shows closed and its button is gone, which is how the test checks that
            // it opens only once.
            Assert.True(game.RunUntil(() => Panel("Club_Panel/OvenClose") && !Panel("Club_Panel/OvenBtn")), game.Tail());
        }
    }

    // The player asks the club for a cookie; a member sends one: the cookie moves between the accounts and
    // shows at the next start in popup_receive_cookie.
    [Fact]
    public void RequestCookieAndReceiveIt()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer ed = new PacketPeer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            // AddCookie is called with 2 for each cookie id Ed owns, iterating a copied key list,
            // so he has copies to send.
            lock (game.Server.Accounts.Sync)
                foreach (ushort id in ed.Account.cookies.Keys.ToList()) ed.Account.AddCookie(id, 2);
            Account me = game.ToLobby("Tester", a => JoinBeforeLogin(club, a));
            ed.ConnectClub();
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());
            game.Click("Club_Panel/Bottom/RequestBtn");
            // The first cookie of the request popup is chosen; which id that is is read from the
            // ACK below rather than assumed.
            game.Click("popup_request_cookie/Scroll/Cookie_Parent/cookie#1");
            game.Click("popup_notice_yn/OkBtn");

            byte[] f = ed.Expect(TCP_PACKET.S_CLUB_CHAT_ACK);
            PACKET_BASE r = Pkt.Reader(f);
            // The first ulong of the chat ACK is the history entry's id, which Ed's support packet
            // names.
            ulong history = r.DecodeTulong(f);
            r.DecodeTulong(f);
            r.DecodeTstring(f);
            r.DecodeTint(f);
            r.DecodeTint(f);
            Assert.Equal((ushort)ClubChat.request, r.DecodeTushort(f));
            r.DecodeTstring(f);
            ushort cookie = (ushort)r.DecodeTint(f);
            Assert.True(game.RunUntil(() => Panel("Club_Panel/History/Club_Wish_info")), game.Tail());

            // Counts are taken just before Ed supports: the player must gain one of that cookie
            // and Ed lose one.
            int mine = me.cookies[cookie].count, theirs = ed.Account.cookies[cookie].count;
            ed.SendClub(TCP_PACKET.C_CLUB_SUPPORT_COOKIE, p => p.Encode(history));
            Assert.True(game.RunUntil(() => AccountManager.GetUserCookieInfo(cookie).count == mine + 1), game.Tail());
            Assert.Equal(mine + 1, me.cookies[cookie].count);
            Assert.Equal(theirs - 1, ed.Account.cookies[cookie].count);

            // A new start must show who sent cookies, as "Ed x1" per line, and the total received.
            game.StartClient();
            Assert.True(game.RunUntil(() => Panel("popup_receive_cookie")), game.Tail());
            Assert.Equal("Ed x1\n", GameHarness.Text("popup_receive_cookie/Senders"));
            Assert.Equal("x1", GameHarness.Text("popup_receive_cookie/Received"));
            game.Run(2f);
            game.Click("popup_receive_cookie/CloseBtn");
            // Closing the popup clears the account's support_cookies on the server.
            Assert.True(game.RunUntil(() => me.support_cookies.Count == 0), game.Tail());
        }
    }

    // A member asks for a cookie; the player sends one of theirs and gets the gold reward.
    [Fact]
    public void SupportAnotherMembersRequest()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer ed = new PacketPeer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            // The callback also gives Tester cookie 1 so there is one to supply.
            Account me = game.ToLobby("Tester", a => { JoinBeforeLogin(club, a); a.AddCookie(1, 2); });
            ed.ConnectClub();
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());
            // A request chat carries no text and names cookie 1 in its cookie field.
            Chat(ed, ClubChat.request, "", 1);
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_Request_info/Title", "Ed asks for this cookie")), game.Tail());

            int gold = me.gold, mine = me.cookies[1].count, theirs = ed.Account.cookies[1].count;
            game.Click("Club_Panel/History/Club_Request_info/SupplyBtn");
            ed.Expect(TCP_PACKET.S_CLUB_SUPPORT_COOKIE_ACK);
            // Waits until the client shows one less cookie 1 and the same gold as the server
            // account after the reward.
            Assert.True(game.RunUntil(() => AccountManager.GetUserCookieInfo(1).count == mine - 1 && AccountManager.gold == me.gold), game.Tail());
            Assert.Equal(mine - 1, me.cookies[1].count);
            Assert.Equal(theirs + 1, ed.Account.cookies[1].count);
            Assert.True(me.gold > gold);
            Assert.Equal(1, me.supply_count);
            // The request row's progress then reads 1/10.
            Assert.True(game.RunUntil(() => Shows("Club_Panel/History/Club_Request_info/Progress/Count", "1/10")), game.Tail());
        }
    }

    // The master's screen: join condition, private, description (saved on leaving it), the mark, breaking up.
    [Fact]
    public void ManageClubAndBreakItUp()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer ed = new PacketPeer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            // Tester joins as master (3) and Ed, master from MakeClub, is set back to 0, so the
            // club has one master.
            Account me = game.ToLobby("Tester", a => { JoinBeforeLogin(club, a, 3); club.members[ed.Account.user_idx] = 0; ed.Account.club_authority = 0; });
            ed.ConnectClub();
            OpenSocial(game, MakeClubTab);
            // Two steps right must give join_condition 200; the settings are saved when the manage
            // tab is left for ClubTab, hence the wait on the server value.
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
            // The mark change is sent to the other members: Ed's ACK starts with the new mark as a
            // byte.
            byte[] f = ed.Expect(TCP_PACKET.S_CLUB_CHANGE_MARK_ACK);
            Assert.Equal(3, Pkt.Reader(f).DecodeTbyte(f));
            Assert.True(game.RunUntil(() => club.mark == 3), game.Tail());

            // Breaking up removes the club from the server and clears club_idx for every member,
            // and the player is back on the create panel.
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
            // Ed and Fay never connect; only their accounts are used as members.
            Account ed = new PacketPeer(game, "Ed").Account, fay = new PacketPeer(game, "Fay").Account;
            Club club = MakeClub(game, "Eagles", ed);
            // All three are set in the callback: Tester as master, Ed (master from MakeClub) and
            // Fay at 0, so the count reads 3/30.
            Account me = game.ToLobby("Tester", a => { JoinBeforeLogin(club, a, 3); JoinBeforeLogin(club, ed); JoinBeforeLogin(club, fay); });
            OpenSocial(game, ClubTab);
            game.Click("Club_Panel/InfoBtn");
            Assert.True(game.RunUntil(() => Shows("Club_info_Panel/Count", "3/30")), game.Tail());
            // Rows are addressed as #N; Fay is the second.
            Assert.Equal("Fay", RowText("Club_info_Panel/Scroll/Club_user_info#2", "Name"));

            game.Click("Club_info_Panel/Scroll/Club_user_info#2");
            // The red button kicks the chosen member: Fay leaves the map and her club_status
            // becomes 4.
            game.Click("Club_info_Panel/popup_buttons/BG/btn_red");
            Assert.True(game.RunUntil(() => Shows("Club_info_Panel/Count", "2/30")), game.Tail());
            Assert.False(club.members.ContainsKey(fay.user_idx));
            Assert.Equal(4, fay.club_status);

            game.Click("Club_info_Panel/Scroll/Club_user_info#1");
            // On a plain member the second yellow button raises them to authority 2, labelled
            // Group 1.
            game.Click("Club_info_Panel/popup_buttons/BG/btn_yellow#2");
            Assert.True(game.RunUntil(() => club.members[ed.user_idx] == 2), game.Tail());
            Assert.True(game.RunUntil(() => RowText("Club_info_Panel/Scroll/Club_user_info#1", "Authority") == "Group 1"), game.Tail());

            game.Click("Club_info_Panel/Scroll/Club_user_info#1");
            // On a group member the same button hands over the ownership after a confirmation: Ed
            // becomes 3 and Tester drops to 2, on the server and then in AccountManager.
            game.Click("Club_info_Panel/popup_buttons/BG/btn_yellow#2");
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => club.members[ed.user_idx] == 3), game.Tail());
            Assert.Equal(2, club.members[me.user_idx]);
            Assert.True(game.RunUntil(() => AccountManager.club.authority == 2), game.Tail());
        }
    }

    // A master invites the player (club/setInvite, then the world server's refresh packet): the invitation
    // shows on the social screen; rejected (the card's end clip hides it), then accepted on a second invitation.
    [Fact]
    public void InvitationRejectedThenAccepted()
    {
        using (GameHarness game = new GameHarness())
        using (PacketPeer ed = new PacketPeer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            Account me = game.ToLobby("Tester");
            ed.ConnectWorld();
            OpenSocial(game, ClubTab);
            // An invitation is the web call that stores it, followed by the world packet telling
            // the player's client to refresh club invites, in that order.
            Action invite = () =>
            {
                ed.Web("club/setInvite", "club_idx", club.club_idx.ToString(), "other_idx", me.user_idx.ToString(), "other_shard_id", "1", "medal_id", "0");
                ed.SendWorld(TCP_PACKET.PKT_C_REFRESH_REQUEST_SYN, p => { p.Encode(me.user_idx); p.Encode((int)RefreshType.clubInvite); });
            };
            invite();
            Assert.True(game.RunUntil(() => Shows("SocialPanel/ClubInvite/m_ClubName", "Eagles")), game.Tail());
            Assert.Equal("Ed", GameHarness.Text("SocialPanel/ClubInvite/m_InviterName"));
            game.Click("SocialPanel/ClubInvite/m_RejectBtn");
            // Rejecting clears club_invite_idx on the server first; the card leaves only when its
            // end clip has hidden it, so that is awaited separately.
            Assert.True(game.RunUntil(() => me.club_invite_idx == 0), game.Tail());
            Assert.True(game.RunUntil(() => GameHarness.Find("SocialPanel/ClubInvite") == null), game.Tail());

            // A second invitation shows the card again; accepting it joins with authority 0 and
            // opens the club lobby.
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
        using (PacketPeer ed = new PacketPeer(game, "Ed"))
        {
            Club club = MakeClub(game, "Eagles", ed.Account);
            Account me = game.ToLobby("Tester", a => JoinBeforeLogin(club, a));
            ed.ConnectClub();
            OpenSocial(game, ClubTab);
            Assert.True(game.RunUntil(() => Shows("Club_Panel/Name", "Eagles") && Singleton<ClientMGR>.Instance.isClubLoginSuccess), game.Tail());

            // The web kick changes the server, then the kick chat naming Tester tells the
            // connected client.
            ed.Web("Club/kickClub", "club_idx", club.club_idx.ToString(), "other_idx", me.user_idx.ToString(), "other_shard_id", "1");
            Chat(ed, ClubChat.kick, "Tester");
            Assert.True(game.RunUntil(() => Shows("popup_notice/Text", "You were kicked from the club")), game.Tail());
            Assert.True(Panel("Club_list_Panel"));
            // The account stays at status 4 until the player closes the notice, then the server
            // clears it to 0.
            Assert.Equal(4, me.club_status);
            game.Click("popup_notice/OkBtn");
            Assert.True(game.RunUntil(() => me.club_status == 0), game.Tail());
            Assert.Equal(0ul, AccountManager.club.idx);
        }
    }
}
