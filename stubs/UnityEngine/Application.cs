// Stand-in for the game engine (UnityEngine): Application (platform, paths, version, Quit, OpenURL, log event, URL rewrite).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		static int s_TargetFrameRate = -1;

		/// <summary>
		/// Fixed to Android here; Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string version
		{
			get
			{
				// From GAME_VERSION here; Unity returns the player settings version.
				string v = Environment.GetEnvironmentVariable("GAME_VERSION");
				return string.IsNullOrEmpty(v) ? "1.0.0" : v;
			}
		}

		public static string identifier { get { return "com.example.game"; } }

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
		}

		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = ".game-data";
				dir = Path.GetFullPath(dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>
		/// Fixed here; Unity reports actual network reachability.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// <summary>
		/// Fixed to English here; Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static int targetFrameRate
		{
			get { return s_TargetFrameRate; }
			set { s_TargetFrameRate = value; }
		}

		public static void Quit()
		{
			EngineLoop.RequestQuit();
		}

		public static void OpenURL(string url)
		{
			// Only logs the URL, unlike Unity, which opens it.
			Debug.Log("OpenURL " + url);
		}

		/// <summary>Points every URL whose host ends in ".example" at GAME_SERVER_URL (scheme, host and port), when that is set.</summary>
		public static string RewriteUrl(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(url))
				return url;
			Uri target, to;
			if (!Uri.TryCreate(url, UriKind.Absolute, out target) || !Uri.TryCreate(server, UriKind.Absolute, out to))
				return url;
			string host = target.Host;
			if (!host.EndsWith(".example", StringComparison.OrdinalIgnoreCase) && !host.Equals("example", StringComparison.OrdinalIgnoreCase))
				return url;
			return to.GetLeftPart(UriPartial.Authority) + target.PathAndQuery + target.Fragment;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handlers = logMessageReceived;
			if (handlers == null)
				return;
			foreach (LogCallback h in handlers.GetInvocationList())
			{
				try
				{
					h(condition, stackTrace, type);
				}
				catch (Exception e)
				{
					EngineLoop.Sink?.Invoke("logMessageReceived handler failed: " + e.GetType().Name + ": " + e.Message, LogType.Error);
				}
			}
		}

		internal static void ResetState()
		{
			logMessageReceived = null;
			s_TargetFrameRate = -1;
		}
	}
}
