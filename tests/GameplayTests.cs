using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Brararia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests
{
	[Fact]
	public void TheTutorialShowsItsHintsInTurnAndEndsInASavedNormalGame()
	{
		string save = Game.NewFolder();
		using (Game game = new Game(save))
		{
			game.Run("wait 3", "click StartButton", "wait 1");
			AssertHint(game, 1, "1 bacteria, 0");
			game.Run("click NextButton", "wait 1");
			AssertHint(game, 2, "1 bacteria, 0");
			// Letting go before the whole supply is spent fails the step and spares the bacterium.
			game.Run(Press(Middle()), "wait 1", "release", "wait 1");
			Assert.Equal(Services.CMS.GetLocalisedString("firsttimetipFailed"), Hint(game));
			Assert.Single(Living());
			// Held until the supply is spent it kills; held on past the next step, the new bacterium lives.
			game.Run(Press(Middle()), "wait 6", "release", "wait 1");
			AssertHint(game, 3, "1 bacteria, 0");
			game.Run("click NextButton", "wait 1");
			// Resistance is rolled on the game's background thread too, in real time: a roll may come early.
			AssertHint(game, 4, "2 bacteria, [01]");
			// One of the two survives the dose by turning resistant.
			game.Run(Press(Middle()), "wait 2", "release", "wait 2");
			AssertHint(game, 5, "1 bacteria, 1");
			game.Run("click NextButton", "wait 1");
			AssertHint(game, 6, "4 bacteria, 4");
			game.Run("click NextButton", "wait 1");
			AssertHint(game, 7, "8 bacteria, [45]");
			game.Run("click NextButton", "wait 1");
			AssertHint(game, 8, "8 bacteria, 8");
			game.Run("click NextButton", "wait 1");
			AssertHint(game, 9, "8 bacteria, 8");
			Assert.Contains("[NewAntibioticButton]", game.Run("screen"));
			game.Run("click NewAntibioticButton", "wait 1");
			AssertHint(game, 10, "8 bacteria, 0");
			game.Run(Press(Middle()));
			for (int i = 0; i < 80 && Hint(game) != Tip(11); i++)
			{
				game.Run("wait 0.1");
			}
			Assert.Equal(Tip(11), Hint(game));
			// The normal game fills the dish; quitting right after writes the saved data.
			Assert.True(Living().Count >= 3);
			game.Run("release", "quit");
			Assert.Contains("\"firstPlay\": 1", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
		}
		using (Game game = new Game(save))
		{
			game.Run("wait 3", "click StartButton", "wait 1");
			Assert.Null(Hint(game));
			Assert.True(Living().Count > 1);
			int month = Services.Engine.GetTotalMonthsLasted();
			game.Run("wait 6");
			Assert.True(Services.Engine.GetTotalMonthsLasted() > month);
			Assert.Contains("GameStarted {FirstTimePlaying=FALSE}", game.Output);
		}
	}

	[Fact]
	public void HeldAntibioticsDrainTheSupplyAndKillTheBacteriaInsideTheRing()
	{
		using (Game game = Playing())
		{
			BaseBacteria target = Living()[0];
			int health = target.Health;
			Vector2 at = target.Position;
			List<int> near = Living().Where(b => Vector2.Distance(b.Position, at) < 0.4f).Select(b => b.ID).ToList();
			List<int> far = Living().Where(b => Vector2.Distance(b.Position, at) > 3f).Select(b => b.ID).ToList();
			List<int> before = Living().Select(b => b.ID).ToList();
			game.Run(Press(at), "wait 0.2");
			Assert.True(target.Health < health);
			game.Run("wait 0.3");
			Assert.Contains("ApplyAntibiotics", Sounds());
			Assert.Contains("BacteriaDie", Sounds());
			game.Run("wait 0.5");
			float held = AntibioticBar(game);
			Assert.True(held < 90f);
			game.Run("release", "wait 2");
			Assert.True(AntibioticBar(game) > held + 10f);
			List<int> living = Living().Select(b => b.ID).ToList();
			Assert.Empty(near.Intersect(living));
			Assert.Equal(far, far.Intersect(living));
			int killed = before.Except(living).Count();
			Assert.True(killed >= near.Count && killed > 0);
			game.Run("background");
			Match session = Regex.Match(game.Output, "SessionData \\{.*BacteriaDestroyedInSession=(\\d+)");
			Assert.True(int.Parse(session.Groups[1].Value) >= killed);
		}
	}

	[Fact]
	public void PressesOutsideTheDishOrBegunWhilePausedReleaseNothing()
	{
		using (Game game = Playing())
		{
			game.Run("press 0 6", "wait 1");
			Assert.Equal(100f, AntibioticBar(game));
			Assert.DoesNotContain("ApplyAntibiotics", Sounds());
			// Held on into the resumed game, a press begun while paused still releases nothing.
			game.Run("release", "click PauseButton", "wait 1", Press(Living()[0].Position), "click ResumeButton", "wait 1");
			Assert.DoesNotContain("overlay", game.Run("screen"));
			Assert.Equal(100f, AntibioticBar(game));
			Assert.DoesNotContain("ApplyAntibiotics", Sounds());
		}
	}

	[Fact]
	public void TheResearchMilestoneOffersANewAntibioticThatRefillsAndWeakens()
	{
		using (Game game = Playing())
		{
			string screen = game.Run("wait 8", "screen");
			for (int i = 0; i < 20 && !screen.Contains("[NewAntibioticButton]"); i++)
			{
				screen = game.Run("wait 0.5", "screen");
			}
			Assert.Contains("NewGenerationText: " + Services.CMS.GetLocalisedString("copy_newGenerationTitile"), screen);
			Assert.Contains("NextResearchPointMonth: " + Services.CMS.GetLocalisedString("copy_antibiotics_available"), screen);
			Assert.Contains("[NewAntibioticButton]", screen);
			Transform bar = Object.FindObjectOfType<AntibioticNotificationDisplay>().transform;
			Color pill = bar.Find("AntibioticPill/PillColour").GetComponent<Image>().color;
			Color offered = bar.Find("NewGenerationDiscovered/NewGenerationColourTint").GetComponent<Image>().color;
			Assert.NotEqual(pill, offered);
			game.Run(Press(Living()[0].Position), "wait 2", "release", "wait 1.2");
			Assert.True(AntibioticBar(game) < 80f);
			Dictionary<int, int> resistance = Living().ToDictionary(b => b.ID, b => b.Resistance);
			screen = game.Run("click NewAntibioticButton", "screen");
			// Each loses 40 to 79; the game's background thread may roll one back up meanwhile.
			Assert.InRange(Living().Where(b => resistance.ContainsKey(b.ID)).Average(b => resistance[b.ID] - b.Resistance), 30, 80);
			Assert.DoesNotContain("[NewAntibioticButton]", screen);
			// The next gap: 4 to 10 months along the research curve, 0.1 further for each use.
			Assert.Contains("NextResearchPoint: " + Services.CMS.GetLocalisedString("month_plural") + "\n  NextResearchPointMonth: 5\n", screen);
			screen = game.Run("wait 1", "screen");
			Assert.DoesNotContain("NewGenerationText", screen);
			Assert.Equal(100f, AntibioticBar(game));
			Assert.Equal(offered, bar.Find("AntibioticPill/PillColour").GetComponent<Image>().color);
		}
	}

	[Fact]
	public void ClearingTheBoardAddsBonusMonthsOneByOneAndRefillsWithMoreStrains()
	{
		using (Game game = Playing())
		{
			Assert.Equal(2, Strains());
			// A released ring shrinks for a second, killing what lands in it: one gone at once spares the refill,
			// whose death would be a second clear.
			Services.Config.timeForAntibioticRingToShrink = 0f;
			int cleared = 0, month = 0;
			Services.Engine.EventGameAllBacteriaCleared += () => { cleared++; month = Services.Engine.GetTotalMonthsLasted(); };
			for (int i = 0; i < 10 && cleared == 0; i++)
			{
				// The middle of the biggest strain, held long enough to kill it before it turns resistant, released
				// the frame after the clear.
				game.Run(Press(Middle(Living().GroupBy(b => b.TypeID).OrderByDescending(g => g.Count()).First())));
				for (int f = 0; f < 100 && cleared == 0; f++)
				{
					game.Run(f == 40 ? "release" : "wait 0.034");
				}
			}
			game.Run("release");
			Assert.Equal(1, cleared);
			// 6 months, plus 2 more for each clear.
			Assert.Contains("MonthText: " + Services.CMS.GetLocalisedString("copy_month_added").Replace("[TIME]", "8"), game.Run("screen"));
			Assert.True(Services.Engine.GetTotalMonthsLasted() < month + 8);
			game.Run("wait 2");
			Assert.InRange(Services.Engine.GetTotalMonthsLasted(), month + 8, month + 9);
			Assert.Equal(1, cleared);
			Assert.True(Strains() >= 3);
		}
	}

	[Fact]
	public void ReplayTutorialStartsItFromTheMenuAndInAGameAfterConfirming()
	{
		using (Game game = new Game())
		{
			PlayerPrefs.SetInt("firstPlay", 1);
			game.Run("wait 3", "click HelpButton", "wait 1", "click ReplayTutorialButton", "wait 1");
			AssertHint(game, 1, "1 bacteria, 0");
			Assert.DoesNotContain("overlay", game.Run("screen"));
		}
		using (Game game = Playing())
		{
			string screen = game.Run("click HelpButton", "wait 1", "click ReplayTutorialButton", "wait 1", "screen");
			Assert.Contains("overlay AreYouSurePopup\n  Title: " + Services.CMS.GetLocalisedString("title_replayTutorial"), screen);
			game.Run("click YesButton", "wait 1");
			AssertHint(game, 1, "1 bacteria, 0");
			Assert.DoesNotContain("overlay", game.Run("screen"));
			// The game runs again: the next step takes a press.
			game.Run("click NextButton", "wait 1", Press(Middle()), "wait 1");
			Assert.True(AntibioticBar(game) < 90f);
		}
	}

	/// <summary>A game on a save that has seen the tutorial, started from the menu.</summary>
	private static Game Playing()
	{
		Game game = new Game();
		PlayerPrefs.SetInt("firstPlay", 1);
		game.Run("wait 3", "click StartButton", "wait 1.5");
		return game;
	}

	private static List<BaseBacteria> Living()
	{
		return Object.FindObjectOfType<BacteriaManager>().GetComponentsInChildren<BaseBacteria>().Where(b => b.Health > 0).ToList();
	}

	/// <summary>The middle of the living bacteria, where the player aims.</summary>
	private static Vector2 Middle(IEnumerable<BaseBacteria> bacteria = null)
	{
		List<BaseBacteria> aimed = (bacteria ?? Living()).ToList();
		return aimed.Aggregate(Vector2.zero, (sum, b) => sum + b.Position) / aimed.Count;
	}

	private static int Strains()
	{
		return Living().Select(b => b.TypeID).Distinct().Count();
	}

	private static string Press(Vector2 at)
	{
		return string.Format(CultureInfo.InvariantCulture, "press {0} {1}", at.x, at.y);
	}

	private static string Hint(Game game)
	{
		Match hint = Regex.Match(game.Run("screen"), "\n  Text: (.*)\n");
		return hint.Success ? hint.Groups[1].Value : null;
	}

	private static string Tip(int step)
	{
		return Services.CMS.GetLocalisedString("firsttimetip" + step).Replace("[DATE]", Services.Engine.GetCurrentMonth()).Replace("[MILESTONE]", Services.Engine.GetNextMilestoneMonth());
	}

	/// <summary>The step's hint shows, over a dish matching the pattern ("N bacteria, N" resistant).</summary>
	private static void AssertHint(Game game, int step, string dish)
	{
		Assert.Equal(Tip(step), Hint(game));
		Assert.Matches("dish: " + dish + " resistant$", game.Run("screen").Trim());
	}

	private static float AntibioticBar(Game game)
	{
		return float.Parse(Regex.Match(game.Run("screen"), "Title: " + Services.CMS.GetLocalisedString("copy_antibioticBarTitle") + "\n  Bar = ([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
	}

	private static List<string> Sounds()
	{
		return Object.FindObjectOfType<SuperBugsAudio>().GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToList();
	}
}
