/*
 * Drives the friends side of the social tab through the client UI against a server run in the same
 * harness, then checks both what the screen shows and the server accounts. Each test builds
 * accounts straight in the server with Other and Request, then walks the panels by clicking and
 * typing. It waits with RunUntil for each server round trip. It reads the lists through Rows,
 * Names and Shows, which turn a scroll view into its nicknames from top to bottom.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The friends half of the social tab: the list, recommended players, search, requests sent and
/// received, deleting a friend and a friend's profile. The other players are accounts made in the server.
/// </summary>
public class FriendTests
{
    /// <summary>
    /// Scroll view paths handed to Rows; the panel or popup must be open for its path to resolve,
    /// otherwise that list reads as empty.
    /// </summary>
    const string FriendList = "FriendsPanel/Scroll";
    const string Found = "popup_addfriends/Scroll";
    const string Received = "MessagePanel/Receive/Scroll";
    const string Sent = "MessagePanel/Request/Scroll";

    /// <summary>A second player, made straight in the server.</summary>
    static Account Other(GameHarness game, string nick, bool online = false)
    {
        // The account is created under "other-" plus the nick, while the nickname the lists show
        // is set just below.
        Account a = game.Server.Accounts.Create("other-" + nick, 0);
        // Fields are written under the accounts' Sync lock, the same lock the tests take when
        // changing a live account, so the server side does not see them half written.
        lock (game.Server.Accounts.Sync)
        {
            a.nick_name = nick;
            a.online = online;
        }
        return a;
    }

    static void Request(GameHarness game, Account from, Account to)
    {
        lock (game.Server.Accounts.Sync)
        {
            // Writes both halves of a pending request, the sender's sent list and the receiver's
            // received list, so the server holds it as if it had been sent through the client.
            from.friend_requests_sent.Add(to.user_idx);
            to.friend_requests_received.Add(from.user_idx);
        }
    }

    /// <summary>The shown rows of a list, top first.</summary>
    static GameObject[] Rows(string scroll)
    {
        // A missing scroll (panel closed or not built yet) gives an empty array rather than an
        // error, so predicates passed to RunUntil just stay false until it appears.
        GameObject s = GameHarness.Find(scroll);
        if (s == null)
            return new GameObject[0];
        // Rows are ordered by local y, highest first, since a higher row has a larger y: rows at y
        // 0, -100 and -200 come out in that order.
        return s.GetComponentsInChildren<FriendItem>().Select(i => i.gameObject)
            .OrderByDescending(g => g.transform.localPosition.y).ToArray();
    }

    static string[] Names(string scroll)
    {
        // Every row needs a child named Name holding a UILabel; a row without one would throw
        // here.
        return Rows(scroll).Select(r => r.transform.Find("Name").GetComponent<UILabel>().text).ToArray();
    }

    static bool Shows(string scroll, params string[] names)
    {
        // Order and count both matter: Shows(FriendList, "Bob", "Carol") fails on Carol then Bob,
        // and with no names given it is true only for an empty list.
        return Names(scroll).SequenceEqual(names);
    }

    /// <summary>Taps the row of that player (its popup buttons open).</summary>
    static void Tap(GameHarness game, string scroll, string nick)
    {
        // Waits up to 10 seconds for the row to be drawn, failing with the harness's Tail text,
        // before picking it.
        Assert.True(game.RunUntil(() => Names(scroll).Contains(nick), 10f), game.Tail());
        // With two rows of the same nickname, the top one is taken.
        GameObject row = Rows(scroll).First(r => r.transform.Find("Name").GetComponent<UILabel>().text == nick);
        // Click must report that the row took the tap; the buttons it opens are then clicked under
        // the panel's popup_buttons path.
        Assert.True(UIEventListener.Click(row));
    }

    static void OpenMessages(GameHarness game)
    {
        // The Social tab has to open first so the Message tab inside SocialPanel exists to be
        // clicked.
        game.Click("LobbyPanel/Tabs/Social");
        game.Click("SocialPanel/Tabs/Message");
    }

    // The friend list with the online state; refresh reads it again; sort goes league point, nickname, level.
    [Fact]
    public void FriendListShowsOnlineStateRefreshesAndSorts()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Alice");
            Account bob = Other(game, "Bob", online: true);
            Account carol = Other(game, "Carol");
            bob.l_point = 50; bob.level = 7;
            carol.l_point = 10; carol.level = 5;
            // Carol is befriended before Bob, so Bob heading the list comes from his online state,
            // not from the order the friendships were made.
            game.MakeFriends(me, carol);
            game.MakeFriends(me, bob);

            game.Click("LobbyPanel/Tabs/Social");
            Assert.True(game.RunUntil(() => Shows(FriendList, "Bob", "Carol"), 10f), game.Tail()); // online first
            // One of the two friends is online, hence 1 / 2.
            Assert.Equal("Online 1 / 2 friends", GameHarness.Text("FriendsPanel/FriendCount"));
            Assert.NotNull(GameHarness.Find("FriendsPanel/Scroll/friends_info/Online"));
            Assert.NotNull(GameHarness.Find("FriendsPanel/Scroll/friends_info/Offline"));

            // The swap is made only on the server; the list shows it after RefreshBtn reads it
            // again, with Carol now online and first, while the count stays 1 / 2.
            lock (game.Server.Accounts.Sync) { bob.online = false; carol.online = true; }
            game.Click("FriendsPanel/RefreshBtn");
            Assert.True(game.RunUntil(() => Shows(FriendList, "Carol", "Bob"), 10f), game.Tail());
            Assert.Equal("Online 1 / 2 friends", GameHarness.Text("FriendsPanel/FriendCount"));

            // Each click moves to the next sort and reorders at once, so no RunUntil is needed:
            // league point gives Carol 10 before Bob 50, nickname gives Bob before Carol, level
            // gives Carol 5 before Bob 7.
            game.Click("FriendsPanel/SortBtn"); // league point, low first
            Assert.Equal(new[] { "Carol", "Bob" }, Names(FriendList));
            game.Click("FriendsPanel/SortBtn"); // nickname
            Assert.Equal(new[] { "Bob", "Carol" }, Names(FriendList));
            game.Click("FriendsPanel/SortBtn"); // level
            Assert.Equal(new[] { "Carol", "Bob" }, Names(FriendList));
        }
    }

    // Add friends: recommended players, then search by nickname and by code.
    [Fact]
    public void AddFriendsRecommendsAndSearchesByNicknameAndCode()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Alice");
            Account bob = Other(game, "Bob");
            Other(game, "Carol");
            Account dave = Other(game, "Dave");
            game.MakeFriends(me, dave); // a friend is not recommended

            game.Click("LobbyPanel/Tabs/Social");
            game.Click("FriendsPanel/AddFriendsBtn");
            // Recommended players are compared after sorting because their order is not fixed;
            // Alice herself and her friend Dave are left out, leaving Bob and Carol.
            Assert.True(game.RunUntil(() => Names(Found).OrderBy(n => n).SequenceEqual(new[] { "Bob", "Carol" }), 10f), game.Tail());
            // The popup shows the player's own identify_code, which others can search by.
            Assert.Equal(me.identify_code, GameHarness.Text("popup_addfriends/MyCode"));

            game.Type("popup_addfriends/NickInput", "Carol");
            game.Click("popup_addfriends/NickSearchBtn");
            Assert.True(game.RunUntil(() => Shows(Found, "Carol"), 10f), game.Tail());

            // Searching by Bob's identify_code replaces the list the nickname search for Carol
            // left.
            game.Type("popup_addfriends/CodeInput", bob.identify_code);
            game.Click("popup_addfriends/CodeSearchBtn");
            Assert.True(game.RunUntil(() => Shows(Found, "Bob"), 10f), game.Tail());
        }
    }

    // The mistakes the search checks: a blank nickname (the client's own check) and a nickname nobody has.
    [Fact]
    public void SearchWithBlankOrUnknownNicknameShowsItsError()
    {
        using (GameHarness game = new GameHarness())
        {
            game.ToLobby("Alice");
            game.Click("LobbyPanel/Tabs/Social");
            game.Click("FriendsPanel/AddFriendsBtn");
            // Only spaces count as blank; the client refuses it without asking the server, so a 5
            // second wait is enough.
            game.Type("popup_addfriends/NickInput", "   ");
            game.Click("popup_addfriends/NickSearchBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice") != null, 5f), game.Tail());
            Assert.Equal("Enter valid characters.", GameHarness.Text("popup_notice/Text"));
            // The notice is closed first so the next wait sees the new notice, not this one still
            // open.
            game.Click("popup_notice/OkBtn");

            game.Type("popup_addfriends/NickInput", "Nobody");
            game.Click("popup_addfriends/NickSearchBtn");
            // An unknown nickname is checked by the server and comes back as a notice, hence the
            // longer wait.
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_notice") != null, 10f), game.Tail());
            Assert.Equal("No player was found.", GameHarness.Text("popup_notice/Text"));
        }
    }

    // A request from a found player's Request button reaches the other account; the found list is read again.
    [Fact]
    public void RequestFromSearchReachesTheOtherPlayer()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Alice");
            Account bob = Other(game, "Bob");
            game.Click("LobbyPanel/Tabs/Social");
            game.Click("FriendsPanel/AddFriendsBtn");
            game.Type("popup_addfriends/NickInput", "Bob");
            game.Click("popup_addfriends/NickSearchBtn");
            // Tap waits for Bob's search result and opens his row's buttons; the green one sends
            // the request.
            Tap(game, Found, "Bob");
            game.Click("popup_addfriends/popup_buttons/BG/btn_green"); // Request

            Assert.True(game.RunUntil(() => Names(Found).Length == 0, 10f), game.Tail()); // Bob is no longer recommended
            // The request is written on both accounts, the same two entries Request sets up
            // directly.
            Assert.Contains(bob.user_idx, me.friend_requests_sent);
            Assert.Contains(me.user_idx, bob.friend_requests_received);
        }
    }

    // Received requests: reject one, accept the other; both accounts change.
    [Fact]
    public void ReceivedRequestsAcceptAndReject()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Alice");
            Account bob = Other(game, "Bob");
            Account carol = Other(game, "Carol");
            // Both requests exist before the tab opens, so the first load already holds two rows.
            Request(game, bob, me);
            Request(game, carol, me);

            OpenMessages(game);
            Assert.True(game.RunUntil(() => Names(Received).Length == 2, 10f), game.Tail());
            // Waiting counts the received requests against the 30 shown beside them, and the New
            // badge on the Message tab shows the same count.
            Assert.Equal("Waiting 2 / 30", GameHarness.Text("MessagePanel/WaitCount"));
            Assert.Equal("2", GameHarness.Text("SocialPanel/Tabs/Message/New"));

            Tap(game, Received, "Carol");
            game.Click("MessagePanel/Receive/popup_buttons/BG/btn_red"); // Reject
            Assert.True(game.RunUntil(() => Shows(Received, "Bob"), 10f), game.Tail());
            // Rejecting drops the request on Carol's side too and adds no friendship.
            Assert.Equal("You rejected Carol's request.", GameHarness.Text("popup_notice/Text"));
            Assert.Empty(carol.friend_requests_sent);
            Assert.DoesNotContain(carol.user_idx, me.friends);
            game.Click("popup_notice/OkBtn");

            Tap(game, Received, "Bob");
            game.Click("MessagePanel/Receive/popup_buttons/BG/btn_green"); // Accept
            // Accepting empties the list and writes the friendship on both accounts.
            Assert.True(game.RunUntil(() => Names(Received).Length == 0, 10f), game.Tail());
            Assert.Equal("Bob is now your friend.", GameHarness.Text("popup_notice/Text"));
            Assert.Contains(bob.user_idx, me.friends);
            Assert.Contains(me.user_idx, bob.friends);
            Assert.Equal("Waiting 0 / 30", GameHarness.Text("MessagePanel/WaitCount"));
        }
    }

    // Reject all, then accept all (after confirming); the list empties and the request badge goes to nothing.
    [Fact]
    public void ReceivedRequestsRejectAllThenAcceptAll()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Alice");
            Account bob = Other(game, "Bob");
            Account carol = Other(game, "Carol");
            Request(game, bob, me);
            Request(game, carol, me);

            OpenMessages(game);
            Assert.True(game.RunUntil(() => Names(Received).Length == 2, 10f), game.Tail());
            // Both all-buttons ask first through popup_notice_yn; nothing changes until its OkBtn
            // is clicked.
            game.Click("MessagePanel/Receive/DeclineAllBtn");
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_notice/Text") == "Every request was rejected.", 10f), game.Tail());
            // Rejecting all clears the received list without adding any friend.
            Assert.Empty(me.friend_requests_received);
            Assert.Empty(me.friends);
            Assert.Empty(Names(Received));
            Assert.Null(GameHarness.Text("SocialPanel/Tabs/Message/New")); // no badge: nothing is waiting
            game.Click("popup_notice/OkBtn");

            // New requests are made straight in the server, and ReceiveBtn reads the received list
            // again to show them.
            Request(game, bob, me);
            Request(game, carol, me);
            game.Click("MessagePanel/ReceiveBtn");
            Assert.True(game.RunUntil(() => Names(Received).Length == 2, 10f), game.Tail());
            game.Click("MessagePanel/Receive/AcceptAllBtn");
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_notice/Text") == "Every request was accepted.", 10f), game.Tail());
            // Friends are compared sorted, since the test does not fix the order of accepting.
            Assert.Equal(new[] { bob.user_idx, carol.user_idx }.OrderBy(i => i), me.friends.OrderBy(i => i));
            // Carol's side is checked to show the friendship is written on the other account as
            // well.
            Assert.Contains(me.user_idx, carol.friends);
            Assert.Empty(Names(Received));
            Assert.Null(GameHarness.Text("SocialPanel/Tabs/Message/New"));
        }
    }

    // Sent requests: cancel one (after confirming), then cancel all; the list counts every sent request.
    [Fact]
    public void SentRequestsCancelOneThenCancelAll()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Alice");
            Account bob = Other(game, "Bob");
            Account carol = Other(game, "Carol");
            Account dave = Other(game, "Dave");
            Request(game, me, bob);
            Request(game, me, carol);
            Request(game, me, dave);

            OpenMessages(game);
            // Sent requests sit under their own sub tab, opened with SendBtn.
            game.Click("MessagePanel/SendBtn");
            Assert.True(game.RunUntil(() => Names(Sent).Length == 3, 10f), game.Tail());
            // WaitCount here counts the three sent requests, in the same / 30 form.
            Assert.Equal("Waiting 3 / 30", GameHarness.Text("MessagePanel/WaitCount"));

            Tap(game, Sent, "Carol");
            game.Click("MessagePanel/Request/popup_buttons/BG/btn_red"); // Cancel request
            // Cancelling a single request also needs confirming.
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => Names(Sent).Length == 2, 10f), game.Tail());
            Assert.DoesNotContain("Carol", Names(Sent));
            // The cancel also removes the request from Carol's received list.
            Assert.Empty(carol.friend_requests_received);
            Assert.Equal("The request was cancelled.", GameHarness.Text("popup_notice/Text"));
            game.Click("popup_notice/OkBtn");

            game.Click("MessagePanel/Request/CancelAllBtn");
            game.Click("popup_notice_yn/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_notice/Text") == "Every request you sent was cancelled.", 10f), game.Tail());
            Assert.Empty(me.friend_requests_sent);
            // Bob's received list is checked to show that cancelling all also reaches each
            // receiver.
            Assert.Empty(bob.friend_requests_received);
            Assert.Empty(Names(Sent));
        }
    }

    // Deleting a friend (after confirming) ends the friendship on both accounts.
    [Fact]
    public void DeleteFriendAfterConfirming()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Alice");
            Account bob = Other(game, "Bob");
            game.MakeFriends(me, bob);

            game.Click("LobbyPanel/Tabs/Social");
            Tap(game, FriendList, "Bob");
            game.Click("FriendsPanel/popup_buttons/BG/btn_red"); // Delete
            // Delete only asks first; the friendship stays until OkBtn is clicked.
            Assert.Equal("Delete this friend?", GameHarness.Text("popup_notice_yn/Text"));
            game.Click("popup_notice_yn/OkBtn");

            // Waiting on the count text covers the server round trip: with Bob gone it reads 0 /
            // 0.
            Assert.True(game.RunUntil(() => GameHarness.Text("FriendsPanel/FriendCount") == "Online 0 / 0 friends", 10f), game.Tail());
            Assert.Empty(Names(FriendList));
            Assert.Empty(me.friends);
            Assert.Empty(bob.friends);
        }
    }

    // A friend's Profile button shows that player's profile.
    [Fact]
    public void FriendProfileShowsThePlayer()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("Alice");
            Account bob = Other(game, "Bob");
            // Level and league point are set before the profile opens, so the popup has to read
            // them from the server.
            bob.level = 4;
            bob.l_point = 120;
            game.MakeFriends(me, bob);

            game.Click("LobbyPanel/Tabs/Social");
            Tap(game, FriendList, "Bob");
            game.Click("FriendsPanel/popup_buttons/BG/btn_yellow"); // Profile
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_profile/NickName") == "Bob", 10f), game.Tail());
            Assert.Equal("4", GameHarness.Text("popup_profile/Level"));
            Assert.Equal("120", GameHarness.Text("popup_profile/Stats/Point"));
            // Contains rather than Equal, since the Code label may hold text around the code
            // itself.
            Assert.Contains(bob.identify_code, GameHarness.Text("popup_profile/Code"));
        }
    }
}
