using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Matches played on this device: the offline match for two, the AI match, the tutorial, and their results.
/// Field to screen (Prefabs/Ground): world (x, y) is screen (360 + 58.18x, 640 + 58.18y).
/// </summary>
public class MatchTests
{
    const float PxPerUnit = 1280f / 22f;

    static Vector2 Screen(Vector3 world)
    {
        return new Vector2(360f + world.x * PxPerUnit, 640f + world.y * PxPerUnit);
    }

    // Guest login with a nickname, up to the lobby with its event popup closed.
    static Account Login(GameHarness game, string nick = "Tester")
    {
        Assert.True(game.RunUntil(() => GameHarness.Find("TitlePanel/Buttons/GuestBtn") != null), game.Tail());
        game.Run(1f);
        game.Click("TitlePanel/Buttons/GuestBtn");
        game.Run(0.5f);
        game.Click("popup_notice_yn/OkBtn");
        game.Type("popup_nickname/Input", nick);
        game.Click("popup_nickname/OkBtn");
        Assert.True(game.RunUntil(() => GameHarness.Find("StadiumPanel/StartBtn") != null), game.Tail());
        Account account = game.Server.Accounts.FindByNick(nick);
        Assert.NotNull(account);
        return account;
    }

    static void CloseEvent(GameHarness game)
    {
        game.Click("popup_Event/CloseBtn");
        game.Run(0.5f);
    }

    static string F(float v)
    {
        return v.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    // Finger 0 on the cookie, dragged away from the target (the shot goes the other way) by `pull` world units.
    static void Shoot(GameHarness game, Player p, Vector3 target, float pull = 1.5f)
    {
        Vector3 from = p.Position;
        Vector3 back = from - (target - from).normalized * pull;
        Vector2 a = Screen(from), b = Screen((from + back) / 2f), c = Screen(back);
        game.Device.Execute("touch down " + F(a.x) + " " + F(a.y));
        game.Run(0.2f);
        game.Device.Execute("touch move " + F(b.x) + " " + F(b.y));
        game.Run(0.2f);
        game.Device.Execute("touch move " + F(c.x) + " " + F(c.y));
        game.Run(0.2f);
        game.Device.Execute("touch up " + F(c.x) + " " + F(c.y));
        game.Run(0.1f);
    }

    static bool Errors(GameHarness game, out string first)
    {
        lock (game.Log)
            first = game.Log.FirstOrDefault(l => l.StartsWith("Exception"));
        return first != null;
    }

    [Fact]
    public void OfflineMatchStarts()
    {
        using (GameHarness game = new GameHarness())
        {
            Login(game);
            CloseEvent(game);
            game.Click("StadiumPanel/SingleBtn");
            game.Click("popup_single/OkBtn");
            Assert.True(game.RunUntil(() => GameManager.EqualState(FlowState.PLAYER_CONTROL), 30f), game.Tail());
            string first;
            Assert.False(Errors(game, out first), first);
            Player p = BaseMode.FindTeam().Values.First();
            Shoot(game, p, BaseMode.m_Ball.Position);
            System.Console.WriteLine("DBG after shoot state=" + SingletonObject<GameManager>.Instance.GetState() + " v=" + p.rigidbody2D.velocity + " ball=" + BaseMode.m_Ball.Position);
            game.Run(1f);
            System.Console.WriteLine("DBG 1s state=" + SingletonObject<GameManager>.Instance.GetState() + " p=" + p.Position + " ball=" + BaseMode.m_Ball.Position + " bv=" + BaseMode.m_Ball.rigidbody2D.velocity);
            game.Run(3f);
            System.Console.WriteLine("DBG 4s state=" + SingletonObject<GameManager>.Instance.GetState() + " p=" + p.Position + " ball=" + BaseMode.m_Ball.Position + " myturn=" + BaseMode.m_MyTurn);
            System.Console.WriteLine(game.Tail(40));
        }
    }
}
