/*
 * Drives the game through its menus and pause screen with scripted commands, then checks the
 * overlays listed by the "screen" dump, the engine's frame and month counters, the audio mixer,
 * saved player data, recorded analytics events and reported achievement progress. Most tests build
 * a Game on a save folder from PlayedBefore, so Play starts a normal game and skips the tutorial.
 * Each test runs its commands in order and asserts after each step. Tests that sign in to the
 * play-games platform sign out again in a finally block, so the next test starts signed out.
 */
using System.IO;
using System.Linq;
using Brararia;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 10 to 15 but 13: pause, quitting a game, help, about the prize, leaderboard and achievements.
/// </summary>
public class MenuTests
{
	[Fact]
	public void PauseStopsTheClockAndItsTogglesAreSavedAndSetTheMixer()
	{
		// The second Game below reuses this save folder, so its toggle assertions only pass if the
		// clicks made here were saved.
		string save = PlayedBefore();
		using (Game game = new Game(save))
		{
			UnityEngine.Audio.AudioMixer mixer = Object.FindObjectOfType<SuperBugsAudio>().BGMixer;
			// The game view's pause button is faded out under the menu.
			Assert.Contains("no active button or toggle PauseButton", game.Run("wait 3", "click PauseButton"));
			game.Run("click StartButton", "wait 3", "click PauseButton");
			// The frame is read right after pausing and must not change over the next five
			// seconds, which shows the paused engine runs no frames.
			int frame = Services.Engine.GetCurrentFrame();
			string paused = game.Run("wait 5", "screen");
			Assert.Contains("overlay PauseView", paused);
			Assert.Contains("SFXToggle [on]", paused);
			Assert.Equal(frame, Services.Engine.GetCurrentFrame());

			game.Run("click SFXToggle", "click MusicToggle");
			// Switching a toggle off sets its mixer parameter to -80, and switching music back on
			// sets BGVolume to 9.
			Assert.Equal(-80f, Volume(mixer, "SFXVolume"));
			Assert.Equal(-80f, Volume(mixer, "BGVolume"));
			game.Run("click MusicToggle");
			Assert.Equal(9f, Volume(mixer, "BGVolume"));

			string resumed = game.Run("click ResumeButton", "wait 2", "screen");
			Assert.DoesNotContain("PauseView", resumed);
			// Two seconds after resuming, more than 20 frames must have passed, so the clock
			// really restarted.
			Assert.True(Services.Engine.GetCurrentFrame() > frame + 20);
		}
		// A new Game on the same save shows SFX still off and music still on, read back from the
		// saved data.
		using (Game game = new Game(save))
		{
			string paused = game.Run("wait 3", "click StartButton", "wait 1", "click PauseButton", "screen");
			Assert.Contains("SFXToggle [off]", paused);
			Assert.Contains("MusicToggle [on]", paused);
		}
	}

	[Fact]
	public void RestartStartsAFreshGameAndGoingToTheBackgroundPauses()
	{
		using (Game game = new Game(PlayedBefore()))
		{
			// Thirty seconds of play gets past 5 months, so the drop to 0 after the restart can be
			// seen.
			game.Run("wait 3", "click StartButton", "wait 30");
			Assert.True(Services.Engine.GetTotalMonthsLasted() > 5);
			string restarted = game.Run("click PauseButton", "click RestartButton", "wait 1", "screen");
			Assert.DoesNotContain("PauseView", restarted);
			Assert.Equal(0, Services.Engine.GetTotalMonthsLasted());
			// Two GamePlayed events are expected: the first start and the restart.
			Assert.Equal(2, UnityEngine.Analytics.Analytics.Events.Count(e => e.Key == "GamePlayed"));
			Assert.True(Services.Engine.GetCurrentFrame() > 5 && Services.Engine.CanRunInputs());

			// Going to the background opens the pause view on its own. The frame read here stays
			// fixed through the foreground command and the wait, so returning does not resume the
			// game; only ResumeButton does.
			string background = game.Run("background", "screen");
			int frame = Services.Engine.GetCurrentFrame();
			Assert.Contains("overlay PauseView", background);
			game.Run("foreground", "wait 3");
			Assert.Equal(frame, Services.Engine.GetCurrentFrame());
			game.Run("click ResumeButton", "wait 1");
			Assert.True(Services.Engine.GetCurrentFrame() > frame);
		}
	}

	[Fact]
	public void QuittingAsksFirstAndYesEndsTheGameOnTheMenu()
	{
		using (Game game = new Game(PlayedBefore()))
		{
			string asked = game.Run("wait 3", "click StartButton", "wait 3", "click PauseButton", "wait 1", "click QuitButton", "wait 1", "screen");
			Assert.Contains("overlay AreYouSurePopup\n  Title: " + Services.CMS.GetLocalisedString(CMSConstants.ContentKey.title_areYouSure), asked);
			string kept = game.Run("click NoButton", "wait 1", "screen");
			Assert.DoesNotContain("AreYouSurePopup", kept);
			Assert.Contains("overlay PauseView", kept);
			// No keeps the game running under the pause view. Yes then leaves the game without a
			// GameEnded event or a saved longest month.
			Assert.True(Services.Engine.InGame());

			string menu = game.Run("click QuitButton", "wait 1", "click YesButton", "wait 1", "screen");
			Assert.False(Services.Engine.InGame());
			Assert.DoesNotContain("PauseView", menu);
			Assert.Contains("overlay MainMenu", menu);
			Assert.Contains("dish: 0 bacteria", menu);
			Assert.DoesNotContain(UnityEngine.Analytics.Analytics.Events, e => e.Key == "GameEnded");
			Assert.False(Services.Data.HasKey("longestMonth"));

			// The next game runs unpaused.
			game.Run("click StartButton", "wait 3");
			// The next game must run inputs and advance frames, so the pause from the quit flow
			// does not carry over.
			Assert.True(Services.Engine.CanRunInputs() && Services.Engine.GetCurrentFrame() > 20);
		}
	}

	[Fact]
	public void HelpPausesTheGameTurnsItsPagesAndReopensOnTheLastPage()
	{
		using (Game game = new Game(PlayedBefore()))
		{
			game.Run("wait 3", "click StartButton", "wait 3");
			string first = game.Run("click HelpButton", "wait 1", "screen");
			// Taken with help open, this frame stays the same while paging and only rises after
			// closing, so help pauses the game.
			int frame = Services.Engine.GetCurrentFrame();
			Assert.Contains("overlay HelpView", first);
			Assert.Contains("Help1: ", first);
			Assert.DoesNotContain("Help5: ", first);
			Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "HelpViewed");

			string second = game.Run("click NextButton", "wait 1", "screen");
			Assert.Contains("Help5: " + Services.CMS.GetLocalisedString("help5"), second);
			Assert.DoesNotContain("Help1: ", second);
			Assert.Equal(frame, Services.Engine.GetCurrentFrame());

			Assert.DoesNotContain("HelpView", game.Run("click CloseButton", "wait 1", "screen"));
			Assert.True(Services.Engine.GetCurrentFrame() > frame);

			// Reopening help shows Help5 again, so the view keeps the page it was closed on;
			// PreviousButton then goes back to Help1.
			string again = game.Run("click HelpButton", "wait 1", "screen");
			Assert.Contains("Help5: ", again);
			Assert.Contains("Help1: ", game.Run("click PreviousButton", "wait 1", "screen"));
		}
	}

	[Fact]
	public void AboutCountsItsAchievementAndOpensTheTrackedWebsite()
	{
		try
		{
			// Signing in before the game starts lets opening About report achievement progress.
			PlayGamesPlatform.SignInForTest(true);
			using (Game game = new Game())
			{
				string about = game.Run("wait 3", "click AboutButton", "wait 1", "screen");
				Assert.Contains("overlay AboutThePrizeView", about);
				Assert.Contains("Copy: " + Services.CMS.GetLocalisedString("copy_aboutThePrize"), about);
				Assert.Contains(new System.Collections.Generic.KeyValuePair<string, double>("ach_example_15", 100.0), PlayGamesPlatform.Instance.ReportedProgress);
				Assert.Equal(1, Services.Data.GetInt("AchievementKeyGood Cause"));

				game.Run("click LinkButton");
				Assert.Contains("OpenURL: " + Services.CMS.GetLocalisedString(CMSConstants.ContentKey.website_URL), game.Output);
				// The link click must be the most recent analytics event.
				Assert.Equal("LongitudePageViewed", UnityEngine.Analytics.Analytics.Events.Last().Key);
				string closed = game.Run("click CloseButton", "wait 1", "screen");
				Assert.DoesNotContain("AboutThePrizeView", closed);
				Assert.Contains("overlay MainMenu", closed);
			}
		}
		finally
		{
			PlayGamesPlatform.SignInForTest(false);
		}
	}

	[Fact]
	public void LeaderboardAndAchievementsAskToSignInToTheDevicesService()
	{
		try
		{
			using (Game game = new Game())
			{
				string board = game.Run("wait 3", "click LeaderBoard", "wait 1", "screen");
				Assert.Contains("overlay ErrorPopup", board);
				Assert.Contains("BodyCopy: Sign in to " + Services.CMS.GetLocalisedString(CMSConstants.ContentKey.copy_androidService) + " ", board);
				Assert.DoesNotContain("ErrorPopup", game.Run("click CloseButton", "wait 1", "screen"));

				// Setting the platform to iPhone switches the sign-in message from the Android
				// service name to the iOS one.
				Application.platform = RuntimePlatform.IPhonePlayer;
				string achievements = game.Run("click Achievements", "wait 1", "screen");
				Assert.Contains("BodyCopy: Sign in to " + Services.CMS.GetLocalisedString(CMSConstants.ContentKey.copy_iosService) + " ", achievements);

				// Signed in, the service's own screens open instead.
				PlayGamesPlatform.SignInForTest(true);
				// Once signed in, neither button raises the error popup.
				Assert.DoesNotContain("ErrorPopup", game.Run("click CloseButton", "wait 1", "click LeaderBoard", "click Achievements", "wait 1", "screen"));
			}
		}
		finally
		{
			PlayGamesPlatform.SignInForTest(false);
		}
	}

	/// <summary>A save of a player who did the tutorial: the menu's Play starts a normal game.</summary>
	private static string PlayedBefore()
	{
		string save = Game.NewFolder();
		// A firstPlay value of 1 makes the game treat this player as having finished the tutorial.
		File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"Ints\":{\"firstPlay\":1}}");
		return save;
	}

	/// <summary>
	/// ProgressTests reuses this helper. It asserts that the mixer exposes the named parameter
	/// before returning the value.
	/// </summary>
	internal static float Volume(UnityEngine.Audio.AudioMixer mixer, string name)
	{
		float value;
		Assert.True(mixer.GetFloat(name, out value));
		return value;
	}
}
