using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// One game client against the server stand-in, both in this process: the servers on free loopback ports,
/// a fresh data folder, scene 0 built as the host does, frames run until a condition holds, and the
/// console device's clicks and typing.
/// </summary>
public sealed class GameHarness : IDisposable
{
    /// <summary>Game seconds per real second at most (the client's socket and retry timers count game time).</summary>
    public static float Speed = 4f;

    public readonly GameServer.Server Server;
    public readonly string DataDir;
    public readonly ConsoleDevice Device = new ConsoleDevice();
    public readonly List<string> Log = new List<string>();
    readonly Action<string, LogType> m_Sink = EngineLoop.Sink;

    public GameHarness()
    {
        Server = GameServer.Server.Start(0);
        DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + Server.WebPort);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        EngineLoop.Sink = (line, type) => { lock (Log) Log.Add(type + ": " + line); };
        StartClient();
    }

    /// <summary>Starts the client again as a new process would (same data folder): sockets closed, the
    /// game's plain singletons dropped, the engine reset and scene 0 built.</summary>
    public void StartClient()
    {
        Singleton<ClientMGR>.Instance.Destroy_ClientMGR(eSHUTDOWN_TYPE.QUIT);
        Singleton<ClientMGR>.Clear();
        Singleton<NetworkManager>.Clear();
        Singleton<DataManager>.Clear();
        DataManager.m_IndexingBundleDic.Clear(); // a new process indexes the bundles it loads again
        PopupDaily.m_isFirst = true;              // the statics SystemManager.Reload resets, as a new process has them
        AccountManager.m_LeagueOvenCount = null;
        AccountManager.m_IsWarningInventory = false;
        Singleton<ReplayController>.Clear();
        Singleton<StringCommandManager>.Clear();
        GameManager.m_GameMode = eGameMode.LOGIN; // a new process is in no match (the lobby opens only in this mode)
        if (GameManager.m_ModeObject != null)
            GameManager.m_ModeObject.DestroyPoolObjects(); // nor the objects of a match left unfinished
        EngineLoop.Reset();
        Scene0.Register();
        Scene0.Build();
    }

    /// <summary>Runs frames until done() holds or `seconds` of game time pass; true if it held.</summary>
    public bool RunUntil(Func<bool> done, float seconds = 30f)
    {
        Stopwatch clock = Stopwatch.StartNew();
        float game = 0f;
        while (!done())
        {
            if (game >= seconds)
                return false;
            EngineLoop.Frame();
            game += EngineLoop.FixedStep;
            int ahead = (int)(game * 1000f / Speed - clock.ElapsedMilliseconds);
            if (ahead > 0)
                Thread.Sleep(ahead);
        }
        return true;
    }

    public void Run(float seconds)
    {
        RunUntil(() => false, seconds);
    }

    /// <summary>Waits for the title's guest button; the title ignores presses during its first second.</summary>
    public void WaitTitle()
    {
        Assert.True(RunUntil(() => Find("TitlePanel/Buttons/GuestBtn") != null), Tail());
        Run(1f);
    }

    /// <summary>Guest login of a new account with that nickname, up to the lobby with its event popup closed;
    /// the server's account. `before` changes the new account before the login reply reads it; `world` waits
    /// for the world server's login too.</summary>
    public Account ToLobby(string nick, Action<Account> before = null, bool world = false)
    {
        // a new process starts without a club; AccountManager's statics stay between tests
        AccountManager.club = default(AccountManager.AccountClubInfo);
        AccountManager.isConnectClubServer = false;
        WaitTitle();
        Click("TitlePanel/Buttons/GuestBtn");
        Click("popup_notice_yn/OkBtn");
        return NicknameToLobby(nick, before, world);
    }

    /// <summary>From the nickname popup of a new account up to the lobby, as <see cref="ToLobby"/>.</summary>
    public Account NicknameToLobby(string nick, Action<Account> before = null, bool world = false)
    {
        Type("popup_nickname/Input", nick);
        if (before != null)
        {
            // the account exists once the guest login went through; its changes are read by the login reply
            Func<Account> fresh = () => Server.Accounts.All.FirstOrDefault(a => a.pub_id != null && !a.pub_id.StartsWith("peer-"));
            Assert.True(RunUntil(() => fresh() != null), Tail());
            lock (Server.Accounts.Sync) before(fresh());
        }
        Click("popup_nickname/OkBtn");
        Click("popup_Event/CloseBtn");
        Run(0.5f);
        if (world)
            Assert.True(RunUntil(() => Singleton<ClientMGR>.Instance.isWorldLoginSuccess), Tail());
        Account account = Server.Accounts.FindByNick(nick);
        Assert.NotNull(account);
        Assert.Equal(account.user_idx, AccountManager.user_idx);
        return account;
    }

    /// <summary>The client started again (a new process) after the test changed the account on the server, its
    /// event popup closed, then the lobby's tab if given.</summary>
    public void Restart(string tab = null)
    {
        StartClient();
        Click("popup_Event/CloseBtn");
        if (tab != null)
            Click("LobbyPanel/Tabs/" + tab);
    }

    public void MakeFriends(Account a, Account b)
    {
        lock (Server.Accounts.Sync)
        {
            a.friends.Add(b.user_idx);
            b.friends.Add(a.user_idx);
        }
    }

    /// <summary>Gold and jewels as the lobby shows them.</summary>
    public static string Shown(int amount)
    {
        return amount.ToString("#,##0", CultureInfo.InvariantCulture);
    }

    static string F(float v)
    {
        return v.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Finger 0 on the cookie, dragged away from the target (the shot goes the other way) by `pull`
    /// world units; world (x, y) is screen (360 + 58.18x, 640 + 58.18y) (Prefabs/Ground).</summary>
    public void Shoot(Player p, Vector3 target, float pull = 1.5f)
    {
        Func<Vector3, string> at = w => F(360f + w.x * 1280f / 22f) + " " + F(640f + w.y * 1280f / 22f);
        Vector3 from = p.Position;
        Vector3 back = from - (target - from).normalized * pull;
        Device.Execute("touch down " + at(from));
        Run(0.2f);
        Device.Execute("touch move " + at((from + back) / 2f));
        Run(0.2f);
        Device.Execute("touch move " + at(back));
        Run(0.2f);
        Device.Execute("touch up " + at(back));
        Run(0.1f);
    }

    /// <summary>The active object at a path (full, or its end as the console takes it), or null.</summary>
    public static GameObject Find(string path)
    {
        return ConsoleDevice.Find(path);
    }

    public static string Text(string path)
    {
        GameObject go = Find(path);
        UILabel label = go != null ? go.GetComponent<UILabel>() : null;
        return label != null ? label.text : null;
    }

    /// <summary>Waits for the object to show (and one frame more, as a finger lands no sooner), then clicks
    /// it as the console's `click` does.</summary>
    public void Click(string path, float seconds = 30f)
    {
        WaitShown(path, seconds);
        Device.Execute("click " + path);
    }

    /// <summary>Waits for the input to show, then types into it as the console's `text` does.</summary>
    public void Type(string path, string value, float seconds = 30f)
    {
        WaitShown(path, seconds);
        Device.Execute("text " + path + " " + value);
    }

    void WaitShown(string path, float seconds)
    {
        Assert.True(RunUntil(() => Find(path) != null, seconds), "not shown: " + path + "\n" + Tail());
        EngineLoop.Frame();
    }

    /// <summary>The last log lines and the screen, for failure messages.</summary>
    public string Tail(int lines = 30)
    {
        lock (Log)
            return string.Join("\n", Log.GetRange(Math.Max(0, Log.Count - lines), Math.Min(lines, Log.Count))) + "\n" + ConsoleDevice.Screen();
    }

    public void Dispose()
    {
        Singleton<ClientMGR>.Instance.Destroy_ClientMGR(eSHUTDOWN_TYPE.QUIT);
        EngineLoop.Reset();
        EngineLoop.Sink = m_Sink;
        Server.Stop();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
