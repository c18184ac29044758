// Stand-in for the game's servers (web API, world, club): the console entry point.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			string minVersion = null;
			bool attend = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out int p))
				{
					port = p;
					i++;
				}
				else if (args[i] == "--min-version" && i + 1 < args.Length)
				{
					minVersion = args[++i];
				}
				else if (args[i] == "--attend")
				{
					attend = true;
				}
				else if (args[i] == "--tutorial")
				{
					AccountStore.StartTutorialDone = false;
				}
			}

			Server server = Server.Start(port);
			if (minVersion != null) server.Accounts.MinVersion = minVersion;
			server.Accounts.AttendanceEvent = attend;
			Console.WriteLine("web API   http://127.0.0.1:{0}/", server.WebPort);
			Console.WriteLine("world     127.0.0.1:{0}", server.WorldPort);
			Console.WriteLine("club      127.0.0.1:{0}", server.ClubPort);
			Console.WriteLine("Ctrl+C (or the end of an input that was open) stops the server; the input line `end-season` ends the ranking season.");

			var done = new ManualResetEventSlim(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			var stdin = new Thread(() =>
			{
				// Input that is empty from the start (e.g. /dev/null under `&`) is ignored: then only Ctrl+C
				// or a signal stops the server. Input that closes later stops it.
				try
				{
					string line = Console.In.ReadLine();
					if (line == null) return;
					for (; line != null; line = Console.In.ReadLine())
						if (line.Trim() == "end-season")
						{
							server.EndSeason();
							Console.WriteLine("season ended");
						}
				}
				catch (Exception) { return; }
				done.Set();
			});
			stdin.IsBackground = true;
			stdin.Start();

			done.Wait();
			server.Stop();
			return 0;
		}
	}
}
