// Stand-in for the engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): hands each call to the active platform.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		private static ISocialPlatform _active;

		/// <summary>
		/// The play-games platform is the only one here, so it is active until another is set.
		/// </summary>
		public static ISocialPlatform Active
		{
			get { return _active ?? GooglePlayGames.PlayGamesPlatform.Instance; }
			set { _active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}
	}
}
