using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part. It builds scene 0, runs the frame loop in real time until
    /// Application.Quit, and reads the console device's commands from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lines.Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();

            Scene0.Register();
            Scene0.Build();
            ConsoleDevice device = new ConsoleDevice();
            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            float waitUntil = 0f;
            while (!EngineLoop.QuitRequested)
            {
                if (Time.realtimeSinceStartup >= waitUntil && lines.TryDequeue(out string command))
                {
                    string answer = null;
                    try
                    {
                        answer = device.Execute(command);
                    }
                    catch (Exception e)
                    {
                        // A handler that throws on a touch is logged and the game goes on, as on the phone.
                        UnityEngine.Debug.LogException(e);
                    }
                    if (answer != null)
                        Console.WriteLine(answer);
                    waitUntil = Time.realtimeSinceStartup + device.WaitSeconds;
                    device.WaitSeconds = 0f;
                }
                EngineLoop.Frame();
                next += EngineLoop.FixedStep * 1000.0;
                int sleep = (int)(next - clock.Elapsed.TotalMilliseconds);
                if (sleep > 0)
                    Thread.Sleep(sleep);
            }
            return 0;
        }
    }
}
