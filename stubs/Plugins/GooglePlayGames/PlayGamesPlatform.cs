// Stand-in for the Google Play Games sign-in plug-in (GooglePlayGames.PlayGamesPlatform): never signed in.
using System;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform s_Instance;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_Instance == null)
					s_Instance = new PlayGamesPlatform();
				return s_Instance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		// There is no Play Games account here: the answer, on the next frame, is "not signed in".
		public void Authenticate(Action<bool> callback)
		{
			if (callback != null)
				EngineLoop.Post(() => callback(false));
		}

		// Not signed in, so nothing is reported.
		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			if (callback != null)
				EngineLoop.Post(() => callback(false));
		}

		// Not signed in, so no leaderboard opens.
		public void ShowLeaderboardUI(string leaderboardId)
		{
		}
	}
}
