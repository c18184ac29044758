using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The cookie tab: the cookie list, a cookie's info, the deck (put in, move, switch, kept on the server),
/// formations (choose, buy) and the cookie upgrade, from their buttons to what they show.
/// </summary>
public class CookieDeckTests
{
    // Taps the owned cookie's item in the list (the items share one name, so it is found by its cookie).
    static void TapCookie(GameHarness game, ushort id)
    {
        UserCookieItem item = null;
        Assert.True(game.RunUntil(() => (item = Object.FindObjectsOfType<UserCookieItem>().FirstOrDefault(i => i.gameObject.activeInHierarchy
            && i.transform.parent.name == "Cookie_Parent" && i.UserCookieInfo != null && i.UserCookieInfo.id == id)) != null, 5f), game.Tail());
        game.Run(0.1f); // a finger lands no sooner than the frame after it shows
        UIEventListener.Click(item.gameObject);
        game.Run(0.2f);
    }

    static string Sprite(string path)
    {
        GameObject go = GameHarness.Find(path);
        return go != null ? go.GetComponent<UISprite>().spriteName : null;
    }

    // The cookie the deck view shows in that slot (0-based; the deck items are laid out by cookie, not by slot).
    static int InSlot(int slot)
    {
        UserCookieItem item = Object.FindObjectsOfType<UserCookieItem>().FirstOrDefault(i => i.gameObject.activeInHierarchy
            && i.transform.parent.name == "Deck" && i.DeckIdx == slot);
        return item != null && item.UserCookieInfo != null ? item.UserCookieInfo.id : -1;
    }

    static string Deck(Account me, int num)
    {
        return me.decks.First(d => d.deck_num == num).CIds;
    }

    // Cookie list and info: the owned cookies are counted and shown, a tap opens the cookie's card and its
    // info button the popup with the cookie's stats and upgrade cost.
    [Fact]
    public void CookieListAndInfoShowTheOwnedCookie()
    {
        using (GameHarness game = new GameHarness())
        {
            game.ToLobby("CkList");
            game.Click("LobbyPanel/Tabs/Cookie");
            Assert.True(game.RunUntil(() => GameHarness.Text("CookiePanel/m_CookieCount") == "5 / 8", 5f), game.Tail());
            Assert.Equal("img_cha_choco", Sprite("CookiePanel/Deck/1/m_CookieSprite"));
            TapCookie(game, 5);
            Assert.Equal("img_cha_berry", Sprite("cookie_select/m_CookieSprite"));
            game.Click("cookie_select/m_InfoBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_info_cookie") != null, 5f), game.Tail());
            Assert.Equal("level 1 berry", GameHarness.Text("popup_info_cookie/m_CookieNameLabel"));
            Assert.Equal("230", GameHarness.Text("popup_info_cookie/m_HPLabel"));
            Assert.Equal("1 / 2", GameHarness.Text("popup_info_cookie/m_ExpLabel"));
            Assert.Equal("200", GameHarness.Text("popup_info_cookie/UpgradeBtn/Gold"));

            // without the copies for the next level, upgrading asks nothing and takes no gold
            int gold = AccountManager.gold;
            game.Click("popup_info_cookie/UpgradeBtn");
            game.Run(1f);
            Assert.Equal(gold, AccountManager.gold);
        }
    }

    // Putting a cookie into the deck: the card's use button, then a deck slot; leaving the tab saves the deck
    // on the server, and a new start shows it again.
    [Fact]
    public void CookiePutIntoDeckIsSavedAndShownAfterRestart()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("CkDeck");
            game.Click("LobbyPanel/Tabs/Cookie");
            TapCookie(game, 5);
            game.Click("cookie_select/m_useBtn");
            game.Click("CookiePanel/Deck/2");
            game.Run(1f);
            game.Click("LobbyPanel/Tabs/Stadium");
            Assert.True(game.RunUntil(() => Deck(me, 1) == "1,5,3,4", 5f), Deck(me, 1) + "\n" + game.Tail());

            game.Restart("Cookie");
            Assert.True(game.RunUntil(() => InSlot(1) == 5, 5f), game.Tail());
            Assert.Equal("img_cha_berry", Sprite("CookiePanel/Deck/4/m_CookieSprite"));
            Assert.Equal("img_cha_vanilla", Sprite("Cookie_Parent/cookie/m_CookieSprite"));
        }
    }

    // Moving a cookie within the deck (its card's position button, then another slot) and switching decks: the
    // edited deck is sent before the switch, and the other deck shows.
    [Fact]
    public void CookieMovedInDeckThenDeckSwitched()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("CkMove");
            game.Click("LobbyPanel/Tabs/Cookie");
            game.Click("CookiePanel/Deck/1");
            game.Click("cookie_select/m_positionBtn");
            game.Click("CookiePanel/Deck/3");
            game.Run(1f);
            game.Click("CookiePanel/DeckTabs/2");
            Assert.True(game.RunUntil(() => me.current_deck == 2, 5f), game.Tail());
            Assert.Equal("3,2,1,4", Deck(me, 1));
            Assert.Equal("1,2,3,4", Deck(me, 2));
            game.Run(0.5f);
            Assert.True(GameHarness.Find("CookiePanel/DeckTabs/2").GetComponent<UIToggle>().value);
            Assert.Equal(1, AccountManager.current_deck);
            Assert.Equal("img_cha_choco", Sprite("CookiePanel/Deck/1/m_CookieSprite"));
        }
    }

    // Formation: choosing an open one is saved when the panel closes; a locked one is bought for its price
    // (jewels) and shows as open.
    [Fact]
    public void FormationChosenAndLockedOneBought()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("CkForm");
            game.Click("LobbyPanel/Tabs/Cookie");
            game.Click("CookiePanel/m_FormationBtn");
            game.Click("FormationPanel/m_FormationScrollView/setFormationItem/SelectBtn");
            game.Click("FormationPanel/DoneBtn");
            Assert.True(game.RunUntil(() => me.decks[0].formation_num == 2, 5f), game.Tail());

            int jewel = me.jewel;
            game.Click("CookiePanel/m_FormationBtn");
            Assert.Equal("3/6", GameHarness.Text("FormationPanel/m_FormationCount"));
            game.Click("FormationPanel/m_FormationScrollView/setFormationItem/BuyBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_buy_formation") != null, 5f), game.Tail());
            Assert.Equal("200", GameHarness.Text("popup_buy_formation/m_BuyPrice"));
            game.Click("popup_buy_formation/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("FormationPanel/m_FormationCount") == "4/6", 5f), game.Tail());
            Assert.Contains(3, me.formations);
            Assert.Equal(jewel - 200, me.jewel);
            Assert.Equal(me.jewel, AccountManager.jewel);
        }
    }

    // Upgrade: the cost is taken, the level raised, popup_levelup_cookie shows the new stats, and the
    // upgrade's experience raises the player a level: the player level-up popup follows.
    [Fact]
    public void CookieUpgradeTakesGoldRaisesLevelAndShowsPopups()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("CkUp");
            me.cookies[1].count = 2;
            me.exp = 45;
            game.Restart("Cookie");
            game.Click("CookiePanel/Deck/1");
            game.Click("cookie_select/m_UpgradeBtn");
            game.Click("popup_info_cookie/UpgradeBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_levelup_cookie") != null, 5f), game.Tail());
            Assert.Equal(AccountStore.StartGold - 100, me.gold);
            Assert.Equal(2, me.cookies[1].level);
            Assert.Equal(2, me.level);
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_levelup_cookie/m_StaminaUPLabel") == "+ 20", 5f), game.Tail());
            Assert.Equal("200", GameHarness.Text("popup_levelup_cookie/m_StaminaLabel"));
            Assert.Equal("choco", GameHarness.Text("popup_levelup_cookie/m_CookieNameLabel"));
            Assert.Equal(2, AccountManager.GetUserCookieInfo(1).level);

            game.Run(4f);
            game.Click("popup_levelup_cookie/CloseBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_levelup_player") != null, 10f), game.Tail());
            Assert.Equal("+ 10", GameHarness.Text("popup_levelup_player/AddJewel"));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // The upgrade without the gold for it: refused with the notice, and its OK jumps to the shop's gold section.
    [Fact]
    public void CookieUpgradeWithoutGoldShowsNoticeAndGoesToShop()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("CkPoor");
            me.cookies[1].count = 2;
            me.gold = 50;
            game.Restart("Cookie");
            game.Click("CookiePanel/Deck/1");
            game.Click("cookie_select/m_UpgradeBtn");
            game.Click("popup_info_cookie/UpgradeBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_notice/Text") == "Not enough gold.", 5f), game.Tail());
            game.Click("popup_notice/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("ShopPanel") != null, 5f), game.Tail());
            Assert.Equal(50, me.gold);
            Assert.Equal(1, me.cookies[1].level);
        }
    }
}
