using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Brararia;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 5, 16, 18 and 19: the life of the bacteria, achievement progress, sound and analytics.
/// </summary>
public class ProgressTests
{
	[Fact]
	public void BacteriaAppearInStrainsCloneIntoFreeSpaceHealTurnResistantAndFillTheBar()
	{
		// Every bacterium rolls for resistance with the same generator, seeded by the game's seed.
		// A seed whose first roll succeeds gives each new bacterium resistance on the background
		// thread's first pass, so it builds up along the clone lines within a minute; at a speed
		// of 20 that thread, sleeping in real time, still gets a pass every game second.
		int seed = 0;
		while (new System.Random(new System.Random(seed).Next(int.MinValue, int.MaxValue)).Next(1, 100) != 1)
		{
			seed++;
		}
		using (Game game = new Game(PlayedBefore(), o => o.Speed = 20f))
		{
			int turned = 0;
			// The game's seed is drawn as the game starts.
			game.Run("wait 3");
			UnityEngine.Random.InitState(seed);
			string before = game.Run("click StartButton", "wait 3", "screen");
			Services.Engine.EventBacteriaBecameResistant += () => turned++;
			BaseBacteria first = Living().OrderBy(b => b.ID).First();
			int firstId = first.ID, firstHealth = first.Health, months = Services.Engine.GetTotalMonthsLasted(), passes = Services.Engine.GetCurrentFrame();
			string after = game.Run("wait 80", "screen");
			// The config's 20 passes a second, 50 to a month.
			Assert.InRange(Services.Engine.GetCurrentFrame() - passes, 1520, 1680);

			Assert.True(Dish(after)[0] > Dish(before)[0] + 30, after);
			List<BaseBacteria> living = Living();
			Assert.True(living.Select(b => b.TypeID).Distinct().Count() >= 4);
			// Clones grow from a grow point of their parent, one no other bacterium covers. The points
			// are trimmed on the background thread, which falls behind above real speed, so now and
			// then a clone takes a point just covered or just gone (then the dish's centre).
			List<BaseBacteria> clones = living.Where(b => b.SpawnPosition != b.Position).ToList();
			Assert.True(clones.Count(b => Mathf.Abs((b.Position - b.SpawnPosition).magnitude - 0.3f) > 0.1f) < clones.Count / 10);
			Assert.True(living.Count(a => living.Any(b => b != a && (a.Position - b.Position).magnitude < 0.1f)) < living.Count / 10);
			Assert.True(first.ID == firstId && first.Health > firstHealth + 100);
			// Resistant bacteria show the resistant colour; each one that turned was heard of.
			Assert.True(Dish(after)[1] > 0 && turned > 0, after);
			Assert.True(Number(after, "Percentage") > Number(before, "Percentage") + 10);
			Assert.Equal(Number(before, "CurrentYear") * 12 + Number(before, "CurrentMonth") + Services.Engine.GetTotalMonthsLasted() - months, Number(after, "CurrentYear") * 12 + Number(after, "CurrentMonth"));
			Assert.True(Services.Engine.GetTotalMonthsLasted() - months >= 30);
		}
	}

	[Fact]
	public void AchievementTotalsCarryOnOverRestartsAndCollectedOnesStayCollected()
	{
		string save = PlayedBefore();
		int killed;
		using (Game game = new Game(save))
		{
			// Not signed in: the counted total is saved, nothing is collected.
			killed = PlayAndKill(game);
			Assert.Equal(killed, Services.Data.GetInt("AchievementTotalKeyColony Crusher"));
			Assert.False(Services.Data.HasKey("AchievementKeyFirst Kill"));
		}
		try
		{
			PlayGamesPlatform.SignInForTest(true);
			using (Game game = new Game(save))
			{
				killed += PlayAndKill(game);
				Assert.Equal(killed, Services.Data.GetInt("AchievementTotalKeyColony Crusher"));
				Assert.Contains(new KeyValuePair<string, double>("ach_example_01", 100.0), PlayGamesPlatform.Instance.ReportedProgress);
				Assert.Contains(new KeyValuePair<string, double>("ach_example_04", 100.0), PlayGamesPlatform.Instance.ReportedProgress);
				Assert.Equal(1, Services.Data.GetInt("AchievementKeyOne Year On"));
			}
			PlayGamesPlatform.SignInForTest(true);
			using (Game game = new Game(save))
			{
				killed += PlayAndKill(game);
				Assert.Equal(killed, Services.Data.GetInt("AchievementTotalKeyColony Crusher"));
				// Collected on the last run: not reported again.
				Assert.DoesNotContain(PlayGamesPlatform.Instance.ReportedProgress, p => p.Key == "ach_example_01" || p.Key == "ach_example_04");
			}
		}
		finally
		{
			PlayGamesPlatform.SignInForTest(false);
		}
	}

	[Fact]
	public void GameEventsPlayTheirSoundsAndTheMusicFollowsTheBarAndThePause()
	{
		// A save that muted both: the mixer starts muted, and the pause toggles unmute it.
		string save = PlayedBefore();
		File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"Ints\":{\"firstPlay\":1,\"SFXMuted\":1,\"BGMuted\":1}}");
		using (Game game = new Game(save))
		{
			SuperBugsAudio audio = UnityEngine.Object.FindObjectOfType<SuperBugsAudio>();
			HashSet<string> heard = new HashSet<string>();
			Engine.Tick += () =>
			{
				foreach (AudioSource s in audio.GetComponentsInChildren<AudioSource>())
				{
					if (s.isPlaying && !s.loop && s.outputAudioMixerGroup == audio.SFXMixerGroup)
					{
						heard.Add(s.clip.name);
					}
				}
			};
			game.Run("wait 3");
			Assert.Equal(new[] { -80f, -80f }, Volumes(audio));
			game.Run("click StartButton", "wait 3");
			Assert.Equal("BackgroundMusic=1 BackgroundLevel1=0 BackgroundLevel2=0", Layers(audio));
			Assert.Equal(new[] { 0f, 1f }, audio.BGMixer.lastWeights);
			game.Run("click PauseButton", "wait 1");
			Assert.Equal(new[] { 1f, 0f }, audio.BGMixer.lastWeights);
			game.Run("click SFXToggle", "click MusicToggle");
			Assert.Equal(new[] { 0f, 9f }, Volumes(audio));
			game.Run("click ResumeButton", "wait 1");
			Assert.Equal(new[] { 0f, 1f }, audio.BGMixer.lastWeights);

			PlayAndKill(game);
			game.Run("click NewAntibioticButton", "wait 1");
			Assert.Subset(heard, new HashSet<string> { "BacteriaAppeared", "BacteriaReproduce", "ApplyAntibiotics", "BacteriaDie", "NewAntibioticsAvailable", "NewAntibioticResearched" });

			WaitForBar(game, 60);
			Assert.Equal("BackgroundMusic=0 BackgroundLevel1=1 BackgroundLevel2=0", Layers(audio));
			WaitForBar(game, 75);
			Assert.Equal("BackgroundMusic=0 BackgroundLevel1=0 BackgroundLevel2=1", Layers(audio));
			game.Run("wait 60");
			Assert.False(Services.Engine.InGame());
			Assert.Contains("GameOver", heard);
			Assert.Equal("BackgroundMusic=1 BackgroundLevel1=0 BackgroundLevel2=0", Layers(audio));
			Assert.Equal(new[] { 1f, 0f }, audio.BGMixer.lastWeights);
		}
	}

	[Fact]
	public void TheMusicStepsDownWithTheBarFromEachTier()
	{
		using (Game game = new Game(PlayedBefore()))
		{
			SuperBugsAudio audio = UnityEngine.Object.FindObjectOfType<SuperBugsAudio>();
			// Paused, the game view leaves the bar alone, so the test sets its percent.
			game.Run("wait 3", "click StartButton", "wait 3", "click PauseButton");
			BacteriaBarDisplay bar = UnityEngine.Object.FindObjectOfType<BacteriaBarDisplay>();
			string[] expected = { "0 1 0", "0 0 1", "0 0 1", "0 0 1", "0 1 0", "1 0 0" };
			int[] percents = { 65, 80, 95, 80, 70, 40 };
			for (int i = 0; i < percents.Length; i++)
			{
				bar.Percent = percents[i];
				game.Run("wait 1.5");
				Assert.Equal(percents[i] + ": " + expected[i], percents[i] + ": " + Regex.Replace(Layers(audio), "[A-Za-z0-9]+=", ""));
			}
		}
	}

	[Fact]
	public void EachTrackedMomentRecordsItsAnalyticsEventWithItsValues()
	{
		using (Game game = new Game())
		{
			game.Run("wait 3");
			Assert.Equal("TRUE", Event("GameStarted")["FirstTimePlaying"]);
		}
		using (Game game = new Game(PlayedBefore()))
		{
			game.Run("wait 3");
			Assert.Equal("FALSE", Event("GameStarted")["FirstTimePlaying"]);
			game.Run("click StartButton", "wait 3", "click HelpButton", "click CloseButton", "wait 200");
			Assert.Equal(Services.Engine.GetTotalMonthsLasted(), Event("GameEnded")["MonthsLasted"]);
			game.Run("click TwitterButton", "click ContinueButton", "wait 1", "click AboutButton", "wait 1", "click LinkButton", "background");
			Dictionary<string, object> session = Event("SessionData");
			Assert.Equal(1, session["GamesPlayedInSession"]);
			Assert.Equal(0, session["BacteriaDestroyedInSession"]);
			Assert.Equal(1, session["AntibioticsCreatedInSession"]);
			Assert.Equal(0, session["BoardsCleared"]);
			Assert.True((int)session["SessionDurationInSeconds"] >= 0);
			game.Run("foreground", "quit");
			Assert.Equal(new[] { "GameStarted", "GamePlayed", "HelpViewed", "GameEnded", "TweetSent", "LongitudePageViewed", "SessionData", "SessionData" },
				UnityEngine.Analytics.Analytics.Events.Select(e => e.Key));
		}
	}

	/// <summary>A save of a player who did the tutorial: the menu's Play starts a normal game.</summary>
	private static string PlayedBefore()
	{
		string save = Game.NewFolder();
		File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"Ints\":{\"firstPlay\":1}}");
		return save;
	}

	private static float[] Volumes(SuperBugsAudio audio)
	{
		return new[] { MenuTests.Volume(audio.BGMixer, "SFXVolume"), MenuTests.Volume(audio.BGMixer, "BGVolume") };
	}

	private static List<BaseBacteria> Living()
	{
		return UnityEngine.Object.FindObjectOfType<BacteriaManager>().GetComponentsInChildren<BaseBacteria>().Where(b => b.Health > 0).ToList();
	}

	/// <summary>The screen's dish line: bacteria, resistant.</summary>
	private static int[] Dish(string screen)
	{
		Match m = Regex.Match(screen, "dish: (\\d+) bacteria, (\\d+) resistant");
		return new[] { int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value) };
	}

	private static int Number(string screen, string name)
	{
		return int.Parse(Regex.Match(screen, name + ": /?(\\d+)").Groups[1].Value);
	}

	/// <summary>Starts a game, holds the antibiotics on a bacterium for 2 s and plays on past a year; returns the kills.</summary>
	private static int PlayAndKill(Game game)
	{
		if (!Services.Engine.InGame())
		{
			game.Run("wait 3", "click StartButton");
		}
		int before = Services.Tracker.GetBacteriaDestroyedInSession();
		game.Run("wait 5");
		Vector2 at = Living().First().Position;
		game.Run(string.Format(CultureInfo.InvariantCulture, "press {0} {1}", at.x, at.y), "wait 2", "release", "wait 40");
		int killed = Services.Tracker.GetBacteriaDestroyedInSession() - before;
		Assert.True(killed > 0);
		return killed;
	}

	private static void WaitForBar(Game game, int percent)
	{
		BacteriaBarDisplay bar = UnityEngine.Object.FindObjectOfType<BacteriaBarDisplay>();
		for (int i = 0; i < 300 && bar.Percent < percent; i++)
		{
			game.Run("wait 0.5");
		}
		// The layers cross-fade over a second.
		game.Run("wait 1.5");
	}

	/// <summary>The three music layers with their volumes.</summary>
	private static string Layers(SuperBugsAudio audio)
	{
		return string.Join(" ", audio.GetComponentsInChildren<AudioSource>().Where(s => s.loop && s.isPlaying && s.outputAudioMixerGroup == audio.BGMixerGroup)
			.Select(s => s.clip.name + "=" + s.volume.ToString("0.#", CultureInfo.InvariantCulture)));
	}

	private static Dictionary<string, object> Event(string name)
	{
		return UnityEngine.Analytics.Analytics.Events.Last(e => e.Key == name).Value;
	}
}
