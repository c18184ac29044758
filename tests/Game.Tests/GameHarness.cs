using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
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
