// Stand-in for the Google Play Games plugin: never signed in, unless a test calls SignInForTest.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		private static PlayGamesPlatform _instance;
		private static bool _signedIn;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get { return _instance ?? (_instance = new PlayGamesPlatform()); }
		}

		/// <summary>
		/// Achievement progress reported while signed in, as (achievement id, percent).
		/// </summary>
		public readonly List<KeyValuePair<string, double>> ReportedProgress = new List<KeyValuePair<string, double>>();
		/// <summary>
		/// Scores reported while signed in, as (leaderboard id, score).
		/// </summary>
		public readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();

		/// <summary>
		/// For tests only: signs in (or out) and empties both report lists.
		/// </summary>
		public static void SignInForTest(bool signedIn = true)
		{
			_signedIn = signedIn;
			Instance.ReportedProgress.Clear();
			Instance.ReportedScores.Clear();
		}

		public static PlayGamesPlatform Activate()
		{
			UnityEngine.Social.Active = Instance;
			return Instance;
		}

		public bool IsAuthenticated()
		{
			return _signedIn;
		}

		public ILocalUser localUser { get { return this; } }

		void ILocalUser.Authenticate(Action<bool> callback)
		{
			callback?.Invoke(_signedIn);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (_signedIn)
			{
				ReportedProgress.Add(new KeyValuePair<string, double>(achievementID, progress));
			}
			callback?.Invoke(_signedIn);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (_signedIn)
			{
				ReportedScores.Add(new KeyValuePair<string, long>(board, score));
			}
			callback?.Invoke(_signedIn);
		}

		// There is no service screen to open.
		public void ShowAchievementsUI()
		{
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
		}
	}
}
