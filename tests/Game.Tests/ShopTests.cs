using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop tab: cookies, ovens and gold packs for gold or jewels, the cookie row's refresh, jewel packs for
/// money (the SDK stand-in answers unpaid unless the test itself sets it paid) and rewarded ads.
/// </summary>
public class ShopTests
{
    // Taps the shown shop entry that sells this shop item (the entries share one name per kind).
    static T Tap<T>(GameHarness game, int id) where T : Component
    {
        T item = null;
        Assert.True(game.RunUntil(() => (item = Object.FindObjectsOfType<T>().FirstOrDefault(i => i.gameObject.activeInHierarchy && Id(i) == id)) != null, 5f), game.Tail());
        game.Run(0.1f); // a finger lands no sooner than the frame after it shows
        UIEventListener.Click(item.gameObject);
        game.Run(0.2f);
        return item;
    }

    static int Id(Component item)
    {
        if (item is ShopCharItem c) return c.GetInfo == null ? 0 : c.GetInfo.id;
        if (item is ShopGoodsItem g) return g.GetInfo == null ? 0 : g.GetInfo.id;
        if (item is ShopOvenItem o) return o.GetInfo == null ? 0 : o.GetInfo.id;
        return 0;
    }

    static string Price(Component item)
    {
        return item.transform.Find("m_PriceLabel").GetComponent<UILabel>().text;
    }

    // A cookie of the row bought for gold, twice: the price rises with each purchase (x1.5 of the base per
    // purchase), the server takes it and the cookie count grows; one sold for jewels takes jewels.
    [Fact]
    public void ShopCookieBoughtForGoldAndJewelsPriceRises()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("ShCookie");
            me.shop_cookie_list = new List<int> { 101, 105, 103 };
            me.shop_cookie_buy_count = new List<int> { 0, 0, 0 };
            game.Restart("Shop");
            ShopCharItem choco = Tap<ShopCharItem>(game, 101);
            Assert.Equal("100", GameHarness.Text("popup_buy_cookie/m_PriceLabel"));
            game.Click("popup_buy_cookie/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_buy_cookie/m_PriceLabel") == "250", 5f), game.Tail());
            Assert.Equal(AccountStore.StartGold - 100, me.gold);
            Assert.Equal(2, me.cookies[1].count);
            Assert.Equal("2 / 2", GameHarness.Text("popup_buy_cookie/m_CountLabel"));
            game.Click("popup_buy_cookie/OkBtn");
            Assert.True(game.RunUntil(() => me.gold == AccountStore.StartGold - 350, 5f), game.Tail());
            Assert.True(game.RunUntil(() => Price(choco) == "400", 5f), game.Tail());
            Assert.Equal(3, me.cookies[1].count);
            Assert.Equal(3, AccountManager.GetUserCookieInfo(1).count);
            game.Click("popup_buy_cookie/CloseBtn");

            Tap<ShopCharItem>(game, 105);
            Assert.Equal("30", GameHarness.Text("popup_buy_cookie/m_PriceLabel"));
            game.Click("popup_buy_cookie/OkBtn");
            Assert.True(game.RunUntil(() => me.jewel == AccountStore.StartJewel - 30, 5f), game.Tail());
            Assert.Equal(2, me.cookies[5].count);
        }
    }

    // An oven of the current league: bought for jewels, its box opens at once with the goods the server gave.
    [Fact]
    public void ShopOvenBoughtOpensItsBox()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("ShOven");
            game.Click("LobbyPanel/Tabs/Shop");
            Tap<ShopOvenItem>(game, 201);
            Assert.Equal("80", GameHarness.Text("popup_buy_oven/m_PriceLabel"));
            game.Click("popup_buy_oven/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Find("popup_open_box") != null, 5f), game.Tail());
            Assert.Equal(AccountStore.StartJewel - 80, me.jewel);
            Assert.True(me.gold > AccountStore.StartGold);
            Assert.Equal(me.gold, AccountManager.gold);
            Assert.Equal(me.cookies.Values.Sum(c => c.count), AccountManager.CookieDictionary.Values.Sum(c => c.count));
            Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
        }
    }

    // A gold pack for jewels: the jewels are taken, the gold added, and the lobby's gold shows the new total.
    [Fact]
    public void ShopGoldPackBoughtForJewels()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("ShGold");
            game.Click("LobbyPanel/Tabs/Shop");
            Tap<ShopGoodsItem>(game, 412);
            game.Click("popup_reward_ad/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("LobbyPanel/TopInfo/Gold/Count") == "6,000", 10f), game.Tail());
            Assert.Equal(AccountStore.StartGold + 1000, me.gold);
            Assert.Equal(AccountStore.StartJewel - 50, me.jewel);
            Assert.Equal("250", GameHarness.Text("LobbyPanel/TopInfo/Jewel/Count"));
        }
    }

    // The cookie row refreshed for jewels: a new row, the price taken, one refresh fewer left.
    [Fact]
    public void ShopCookieRowRefreshedForJewels()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("ShRefr");
            game.Click("LobbyPanel/Tabs/Shop");
            Assert.Equal("5/5", GameHarness.Text("ShopPanel/m_refreshJewelCountLabel"));
            game.Click("ShopPanel/m_refreshJewelBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("ShopPanel/m_refreshJewelCountLabel") == "4/5", 5f), game.Tail());
            Assert.Equal(1, me.refresh_jewel_count);
            Assert.Equal(AccountStore.StartJewel - 20, me.jewel);
            Assert.Equal(me.jewel, AccountManager.jewel);
            Assert.Equal(me.shop_cookie_list.OrderBy(i => i), AccountManager.shop_cookie_list.Select(c => c.id).OrderBy(i => i));
        }
    }

    // Not enough jewels for a pack: the notice, and its OK scrolls the shop to the jewel section.
    [Fact]
    public void ShopWithoutJewelsShowsNoticeAndGoesToJewels()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("ShPoor");
            me.jewel = 10;
            game.Restart("Shop");
            Tap<ShopGoodsItem>(game, 412);
            game.Click("popup_reward_ad/OkBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_notice/Text") == "Not enough jewels.", 5f), game.Tail());
            game.Click("popup_notice/OkBtn");
            GameObject view = null;
            Assert.True(game.RunUntil(() => (view = GameHarness.Find("ShopPanel/m_ShopScrollView")) != null && view.GetComponent<SpringPanel>() != null, 5f), game.Tail());
            Assert.True(view.GetComponent<SpringPanel>().target.y > 0f);
            Assert.Equal(10, me.jewel);
            Assert.Equal(AccountStore.StartGold, me.gold);
        }
    }

    // A jewel pack for money goes to the SDK stand-in, which answers unpaid: nothing is credited and the touch
    // block is lifted. Set paid by the test itself, the order is verified by the server and the jewels credited.
    [Fact]
    public void ShopJewelPackUnpaidThenPaidByTheTest()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("ShCash");
            game.Click("LobbyPanel/Tabs/Shop");
            Tap<ShopGoodsItem>(game, 302);
            Assert.True(game.RunUntil(() => game.Log.Any(l => l.Contains("PayFailed")), 5f), game.Tail());
            game.Run(0.2f);
            Assert.False(SingletonObject<UIManager>.Instance.isBlockTouchEvent());
            Assert.Equal(AccountStore.StartJewel, me.jewel);
            Assert.Equal(AccountStore.StartJewel, AccountManager.jewel);

            PublisherSdk.PayResult = "paid-jewel_pack_100";
            Tap<ShopGoodsItem>(game, 302);
            Assert.True(game.RunUntil(() => AccountManager.jewel == AccountStore.StartJewel + 100, 5f), game.Tail());
            Assert.Equal(AccountStore.StartJewel + 100, me.jewel);
            Assert.True(game.RunUntil(() => GameHarness.Text("popup_dialog/Text") == "You got 100 jewels.", 5f), game.Tail());
            Assert.False(SingletonObject<UIManager>.Instance.isBlockTouchEvent());
        }
    }

    // Rewarded ads: a watched ad for gold gives its gold once, and the server's cooldown keeps the next one
    // back; an ad for the cookie row refreshes it.
    [Fact]
    public void ShopRewardedAdsGiveTheirRewardOnceWatched()
    {
        using (GameHarness game = new GameHarness())
        {
            Account me = game.ToLobby("ShAds");
            game.Click("LobbyPanel/Tabs/Shop");
            Tap<ShopGoodsItem>(game, 411);
            game.Run(0.5f);
            game.Click("popup_watch_ad/OkBtn");
            Assert.True(game.RunUntil(() => me.gold == AccountStore.StartGold + 100, 5f), game.Tail());
            Assert.Equal(1, me.gold_ads_count);
            Assert.True(game.RunUntil(() => AccountManager.gold_ads_time > 0, 5f), game.Tail());

            Tap<ShopGoodsItem>(game, 411);
            game.Run(0.5f);
            Assert.Matches("^00:0[01]:[0-9][0-9]$", GameHarness.Text("popup_watch_ad/m_TimeCountLabel"));
            Assert.NotEqual("00:00:00", GameHarness.Text("popup_watch_ad/m_TimeCountLabel"));
            game.Click("popup_watch_ad/OkBtn");
            game.Run(2f);
            Assert.Equal(AccountStore.StartGold + 100, me.gold);
            Assert.Equal(1, me.gold_ads_count);
            game.Click("popup_watch_ad/CloseBtn");

            game.Click("ShopPanel/m_refreshADBtn");
            Assert.True(game.RunUntil(() => GameHarness.Text("ShopPanel/m_refreshADCountLabel") == "2/3", 5f), game.Tail());
            Assert.Equal(1, me.refresh_ads_count);
        }
    }
}
