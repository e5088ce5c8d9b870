using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brararia;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: grow points, harm, heal and resistance of a bacterium; cloning, bathing,
/// the death queue and the full dish in the manager; the game ending past a full dish; the game's
/// calendar, research milestones and replay file; the difficulty curves past t = 1.
/// </summary>
public class RulesTests
{
	private static int _nextType = 100;

	[Fact]
	public void GrowPointsRingTheCellAreHandedOutOnceAndAreTrimmedByNeighboursAndTheRim()
	{
		using (Game game = new Game())
		{
			BacteriaManager m = Paused(game, true);
			Assert.False(m.IsDishFull());
			BaseBacteria a = Place(m, 0f, 0f);
			List<Vector2> ring = Drain(a);
			Assert.Equal(a.PositionSegments, ring.Distinct().Count());
			Assert.Contains(ring, p => (p - (a.Position + new Vector2(0f, a.Height * a.RadiusOffset))).magnitude < 1e-4f);
			Assert.False(a.CanGrowBacteria());
			Assert.Equal(Vector2.zero, a.GetPointToGrowNewBacteriaFrom());
			// No cell can grow: the dish is full and the strain cannot clone.
			Assert.True(m.IsDishFull());
			m.CreateBacteria(a.TypeID, 100, true);
			Assert.Equal(1, m.FullBacteriaCount());
			a.ResetGrowPoints();
			a.ResetGrowPoints();
			Assert.Equal(Sorted(ring), Sorted(Drain(a)));

			BaseBacteria above = Place(m, 0f, 0.6f);
			List<Vector2> free = Drain(a);
			Assert.True(free.Count < ring.Count);
			Assert.Equal(Sorted(ring.Where(p => !above.Rectangle.Contains(p))), Sorted(free));

			// Placed so that, for either shape, one point lies just inside the rim limit and one just beyond.
			BaseBacteria rim = Place(m, 2.53f, 2.99f);
			free = Drain(rim);
			rim.ResetGrowPoints();
			List<Vector2> all = Drain(rim);
			float limit = 4.5f - rim.EdgeRadius * 1.1f;
			Assert.InRange(free.Count, 1, all.Count - 1);
			Assert.Equal(Sorted(all.Where(p => p.magnitude <= limit)), Sorted(free));
			// A cell is not placed within 0.5 of the rim.
			m.CreateBacteriaTutorial(_nextType++, 100, true, new Vector2(0f, 4.2f), 0);
			Assert.Equal(3, m.FullBacteriaCount());
		}
	}

	[Fact]
	public void ACloneTakesItsParentsLookAndResistanceAndANewStrainANewColour()
	{
		using (Game game = new Game())
		{
			BacteriaManager m = Paused(game, false);
			int cloned = 0, strains = 0;
			Services.Engine.EventBacteriaCloned += () => cloned++;
			Services.Engine.EventBacteriaStrainCreated += () => strains++;
			BaseBacteria parent = Cells(m).First(b => b.CanGrowBacteria());
			BaseBacteria[] before = Cells(m);
			foreach (BaseBacteria b in before.Where(b => b.TypeID == parent.TypeID))
			{
				b.Resistance = Services.Config.maximumResistance;
			}
			// A clone is not placed when its parent's chosen point lies within 0.5 of the rim.
			for (int i = 0; i < 20 && m.FullBacteriaCount() == before.Length; i++)
			{
				m.CreateBacteria(parent.TypeID, 100, false);
			}
			BaseBacteria child = Newest(m);
			BaseBacteria from = before.Single(b => b.Position == child.SpawnPosition);
			Assert.Equal(parent.TypeID, from.TypeID);
			Assert.Equal(from.PrefabID, child.PrefabID);
			Assert.Equal(from.OriginalColor, child.OriginalColor);
			Assert.True((child.Position - from.Position).magnitude <= 0.5f * Mathf.Max(from.Width, from.Height) + 1e-4f);
			Assert.True(child.IsResistant());
			Assert.Equal(Services.Colours.ResistantColour, child.BacteriaColor);
			Assert.Equal(new[] { 1, 0 }, new[] { cloned, strains });
			// Its neighbours at once keep no free point inside it.
			Assert.DoesNotContain(before.SelectMany(Drain), p => child.Rectangle.Contains(p));

			int type = _nextType++;
			m.CreateBacteria(type, 100, true);
			BaseBacteria strain = Newest(m);
			Assert.Equal(type, strain.TypeID);
			Assert.True(strain.Position.magnitude < 4f);
			Assert.DoesNotContain(before, b => b.OriginalColor == strain.OriginalColor);
			Assert.Equal(new[] { 1, 1 }, new[] { cloned, strains });
			// A strain that died out does not come back.
			strain.Harm(strain.Health);
			m.CreateBacteria(type, 100, true);
			Assert.Equal(0, m.BacteriaCount(type));
		}
	}

	[Fact]
	public void HarmHealAndResistanceRollsFollowTheMaximum()
	{
		using (Game game = new Game())
		{
			BacteriaManager m = Paused(game, true);
			int max = Services.Config.maximumResistance, told = 0;
			Services.Engine.EventBacteriaBecameResistant += () => told++;
			BaseBacteria x = Place(m, -1.5f, 0f, 100, 10);
			BaseBacteria blocked = Place(m, 1.5f, 0f);
			// Resistant, and so unharmed, only at the maximum.
			x.Resistance = max - 1;
			x.Harm(30);
			Assert.Equal(70, x.Health);
			x.Resistance = max;
			x.Harm(1000);
			Assert.Equal(70, x.Health);

			x.Resistance = max - 5;
			for (int i = 0; i < 400 && !x.IsResistant(); i++)
			{
				x.BathedInAntibiotics();
			}
			for (int i = 0; i < 50; i++)
			{
				x.BathedInAntibiotics();
			}
			Assert.Equal(max, x.Resistance);
			Assert.Equal(Services.Colours.ResistantColour, x.BacteriaColor);
			for (int i = 0; i < 100; i++)
			{
				blocked.BathedInAntibiotics();
			}
			Assert.Equal(0, blocked.Resistance);

			// Each update heals a non-resistant cell by 0 or 1; a resistant one never heals.
			blocked.Health = 50;
			for (int i = 0; i < 100; i++)
			{
				m.UpdateLoop();
			}
			Assert.Equal(1, told);
			Assert.InRange(blocked.Health, 51, 150);
			Assert.Equal(70, x.Health);

			x.ReduceResistance();
			Assert.InRange(x.Resistance, max - Services.Config.maxResistanceToRemoveOnNewAntibiotic, max - Services.Config.minResistanceToRemoveOnNewAntibiotic);
			Assert.Equal(x.OriginalColor, x.BacteriaColor);
			blocked.Harm(blocked.Health);
			Assert.Equal(1, m.FullBacteriaCount());

			// A resistant neighbour of another strain adds a roll (3 in 99 against 1 in 99 alone).
			BaseBacteria z = Place(m, 0f, 2f, 100, 10);
			Place(m, 0f, 2.6f, 100, max);
			int gains = 0;
			for (int i = 0; i < 6000; i++)
			{
				z.Resistance = 0;
				z.UpdateResistanceChance();
				gains += z.Resistance > 0 ? 1 : 0;
			}
			Assert.InRange(gains, 120, 400);
		}
	}

	[Fact]
	public void BathingHarmsCellsInRangeAndCountsOnlyTheDead()
	{
		using (Game game = new Game())
		{
			BacteriaManager m = Paused(game, true);
			Place(m, 0f, 0f, 40);
			BaseBacteria hurt = Place(m, 0.8f, 0f);
			BaseBacteria resistant = Place(m, 0f, -0.8f, 100, Services.Config.maximumResistance);
			BaseBacteria outside = Place(m, 2.5f, 0f, 40);
			Assert.Equal(1, m.BatheBacteriaInRange(Vector2.zero, 1.5f));
			Assert.Equal(3, m.FullBacteriaCount());
			Assert.Equal(100 - Services.Config.antibioticDamageRate, hurt.Health);
			Assert.Equal(100, resistant.Health);
			Assert.Equal(40, outside.Health);
		}
	}

	[Fact]
	public void ACellCreatedOrBathedWhileTheBackgroundPassRunsWaitsForItsEnd()
	{
		using (Game game = new Game())
		{
			BacteriaManager m = Paused(game, true);
			BaseBacteria a = Place(m, 0f, 0f, 100, Services.Config.maximumResistance - 1);
			int main = Environment.CurrentManagedThreadId;
			List<int> seen = new List<int>();
			System.Threading.ManualResetEventSlim midPass = new System.Threading.ManualResetEventSlim();
			// Turning resistant on the background pass, the cell holds that pass a while and reads the dish before and after.
			a.EventDisplayBacteriaResistant += () =>
			{
				if (Environment.CurrentManagedThreadId != main && !midPass.IsSet)
				{
					seen.Add(m.FullBacteriaCount());
					midPass.Set();
					System.Threading.Thread.Sleep(300);
					seen.Add(m.FullBacteriaCount());
				}
			};
			Services.Config.inherentResistanceRate = 100;
			Services.Engine.SetPaused(false);
			Assert.True(midPass.Wait(5000));
			Place(m, 2f, 0f);
			m.BatheBacteriaInRange(Vector2.zero, 10f);
			Assert.Equal(new[] { 1, 1 }, seen);
			Assert.Equal(2, m.FullBacteriaCount());
		}
	}

	[Fact]
	public void TenDeathsWaitOneAnUpdateTheRestGoSilentlyAndARestartDropsTheQueue()
	{
		using (Game game = new Game())
		{
			BacteriaManager m = Paused(game, false);
			int died = 0;
			Services.Engine.EventBacteriaDied += () => died++;
			int killed = KillAll(m, 14);
			Assert.Equal(0, m.FullBacteriaCount());
			Assert.Equal(new[] { killed - 10, 0 }, new[] { Services.Tracker.GetBacteriaDestroyedInSession(), died });
			for (int i = 1; i <= 12; i++)
			{
				m.UpdateLoop();
				Assert.Equal(Math.Min(i, 10), died);
			}
			Assert.Equal(killed, Services.Tracker.GetBacteriaDestroyedInSession());

			KillAll(m, 4);
			Services.Engine.SetPaused(false);
			Services.Engine.Restart();
			game.Run("wait 2");
			// The old game's queued deaths neither sound nor count nor take the new game's cells.
			Assert.Equal(new[] { 10, killed }, new[] { died, Services.Tracker.GetBacteriaDestroyedInSession() });
			Assert.Equal(m.FullBacteriaCount(), Cells(m).Count(b => b.Health > 0));
		}
	}

	[Fact]
	public void APassThatReadsPastAFullDishEndsTheGame()
	{
		using (Game game = new Game())
		{
			BacteriaManager m = Start(game);
			for (int i = 0; i < 3000 && m.TotalBacteria <= 100; i++)
			{
				game.Run("wait 0.1");
			}
			// Past 100 cells the next pass reads about 107 %, skipping 100.
			Services.Config.maxBacteria = Mathf.FloorToInt(m.TotalBacteria / 1.07f);
			string screen = game.Run("wait 0.2", "screen");
			Assert.False(Services.Engine.InGame());
			Assert.Equal(Services.Config.maxBacteria, m.TotalBacteria);
			Assert.Contains("Percentage: 100%", screen);
		}
	}

	[Fact]
	public void MonthsAndYearsCountOnFromTodaysDate()
	{
		using (Game game = new Game())
		{
			Paused(game, false);
			GameEngine e = Services.Engine;
			int toJanuary = 13 - DateTime.Now.Month;
			Advance(toJanuary);
			Assert.Equal(1, e.GetCurrentMonthNumber());
			Assert.Equal((DateTime.Now.Year + 1).ToString(), e.GetCurrentYear());
			string screen = game.Run("wait 0.1", "screen");
			Assert.Contains("CurrentMonth: 1\n", screen);
			Assert.Contains("CurrentYear: /" + (DateTime.Now.Year + 1), screen);
			Advance(23 - toJanuary);
			Assert.Equal(new[] { 1, 11, 23 }, new[] { e.GetYearsLasted(), e.GetMonthsLasted(), e.GetTotalMonthsLasted() });
			Assert.Equal(DateTime.Now.AddMonths(23).Month, e.GetCurrentMonthNumber());
			Assert.Equal(DateTime.Now.AddMonths(23).Year.ToString(), e.GetCurrentYear());
		}
	}

	[Fact]
	public void ResearchMilestonesHoldUntilUsedAndTheNextGapCountsFromTheUse()
	{
		using (Game game = new Game())
		{
			Start(game);
			GameEngine e = Services.Engine;
			int researched = 0;
			e.EventAntibioticResearched += animate => researched++;
			Assert.Equal(4, e.GetMonthsUntilMilestone());
			Assert.Equal(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Now.AddMonths(4).Month), e.GetNextMilestoneMonth());
			Advance(3);
			game.Run("wait 0.2");
			Assert.Equal(new[] { 0, 1 }, new[] { researched, e.GetMonthsUntilMilestone() });
			Advance(3);
			game.Run("wait 0.2");
			Assert.Equal(new[] { 1, 0 }, new[] { researched, e.GetMonthsUntilMilestone() });
			// Gaps from the research curve at 0.1, 0.2, 0.3: 4.6, 5.2 and 5.8 months, rounded.
			List<int> gaps = new List<int>();
			for (int i = 0; i < 3; i++)
			{
				e.UsedAntibioticUpgrade();
				gaps.Add(e.GetMonthsUntilMilestone());
				Advance(gaps[i]);
				game.Run("wait 0.2");
			}
			Assert.Equal(new[] { 5, 5, 6 }, gaps);
			Assert.Equal(4, researched);
		}
	}

	[Fact]
	public void DifficultyCurvesScaleWithTPastOneButStopAtTheMaximum()
	{
		using (Game game = new Game())
		{
			game.Run("wait 3");
			DifficultyManager d = UnityEngine.Object.FindObjectOfType<DifficultyManager>();
			Assert.Equal(new[] { 100, 200, 300, 300 }, new[] { 0f, 0.5f, 1f, 2f }.Select(d.GetEnduranceValueAtTime));
			Assert.Equal(60f, d.GetSpawnValueAtTime(3f), 3);
			Assert.Equal(0.8f, d.GetVirulenceValueAtTime(1.5f), 3);
			Assert.Equal(10, d.GetNextResearchMilestone(2f));
			// A curve ending at 0.5 gains half its value again by t = 1.5 and reaches the maximum at 2.
			d.EnduranceCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 0.5f));
			Assert.Equal(new[] { 200, 200, 250, 300, 300 }, new[] { 0.5f, 1f, 1.5f, 2f, 3f }.Select(d.GetEnduranceValueAtTime));
		}
	}

	[Fact]
	public void TheReplayFilesLinesGiveTheSeedTheInputsAndTheSpawnFrames()
	{
		// Line 2 holds a quick tap, pressed and released on frame 5: the press as a JSON string, the
		// release as an object. Line 3 spawns strains 0 and 1 on frame 3 and clones strain 0 on frame 7.
		string file = Path.Combine(Game.NewFolder(), "replay.txt");
		File.WriteAllText(file, "12345\n{\"0\":\"{\\\"x\\\":9,\\\"y\\\":9,\\\"r\\\":0,\\\"t\\\":5}\",\"1\":{\"x\":9,\"y\":9,\"r\":1,\"t\":5}}\n{\"3\":[0,1],\"7\":[0]}\n");
		using (Game game = new Game(null, o => { o.Editor = true; o.ReplayFile = file; }))
		{
			Menu(game);
			int inputs = 0;
			Services.Engine.EventInputUsed += () => inputs++;
			game.Run("click StartButton");
			BacteriaManager m = UnityEngine.Object.FindObjectOfType<BacteriaManager>();
			Func<int, int> countAt = frame =>
			{
				while (Services.Engine.GetCurrentFrame() < frame)
				{
					game.Run("wait 0.03");
				}
				return m.FullBacteriaCount();
			};
			Assert.Equal(new[] { 0, 2, 2, 3 }, new[] { countAt(2), countAt(3), countAt(6), countAt(7) });
			game.Run("wait 1");
			Assert.Equal(12345, Services.Engine.GetRandomSeed());
			Assert.Equal(new[] { 1, 2, 1 }, new[] { inputs, m.BacteriaCount(0), m.BacteriaCount(1) });
			Assert.Contains("PLAYBACK COMPLETE", game.Output);
		}
	}

	/// <summary>Waits for the main menu, marking the tutorial as played.</summary>
	private static void Menu(Game game)
	{
		for (int i = 0; i < 20 && !game.Run("screen").Contains("[StartButton]"); i++)
		{
			game.Run("wait 0.5");
		}
		Services.Data.SetInt("firstPlay", 1);
	}

	/// <summary>Starts a game past the tutorial, one game second in.</summary>
	private static BacteriaManager Start(Game game)
	{
		Menu(game);
		Assert.Contains("clicked", game.Run("click StartButton", "wait 1"));
		return UnityEngine.Object.FindObjectOfType<BacteriaManager>();
	}

	/// <summary>Starts a game and pauses it, with an empty dish if asked.</summary>
	private static BacteriaManager Paused(Game game, bool empty)
	{
		BacteriaManager m = Start(game);
		Services.Engine.SetPaused(true);
		// Lets a background overlap pass that is under way end before the test reads grow points.
		System.Threading.Thread.Sleep(150);
		if (empty)
		{
			Services.Engine.KillAllBacteria();
		}
		return m;
	}

	private static BaseBacteria Place(BacteriaManager m, float x, float y, int health = 100, int resistance = 0)
	{
		m.CreateBacteriaTutorial(_nextType++, health, true, new Vector2(x, y), resistance);
		return Newest(m);
	}

	/// <summary>Fills the dish to at least count cells with new strains, then kills them all in one dose.</summary>
	private static int KillAll(BacteriaManager m, int count)
	{
		for (int i = 0; i < 40 && m.FullBacteriaCount() < count; i++)
		{
			m.CreateBacteria(_nextType++, 1, true);
		}
		foreach (BaseBacteria b in Cells(m))
		{
			b.Health = 1;
			b.Resistance = 0;
		}
		int killed = m.BatheBacteriaInRange(Vector2.zero, 10f);
		Assert.True(killed >= count);
		return killed;
	}

	private static BaseBacteria[] Cells(BacteriaManager m)
	{
		return m.GetComponentsInChildren<BaseBacteria>();
	}

	private static BaseBacteria Newest(BacteriaManager m)
	{
		return Cells(m).OrderBy(b => b.ID).Last();
	}

	private static List<Vector2> Drain(BaseBacteria b)
	{
		List<Vector2> points = new List<Vector2>();
		for (Vector2 p = b.GetPointToGrowNewBacteriaFrom(); p != Vector2.zero; p = b.GetPointToGrowNewBacteriaFrom())
		{
			points.Add(p);
		}
		return points;
	}

	private static List<Vector2> Sorted(IEnumerable<Vector2> points)
	{
		return points.OrderBy(p => p.x).ThenBy(p => p.y).ToList();
	}

	private static void Advance(int months)
	{
		for (int i = 0; i < months; i++)
		{
			Services.Engine.AdvanceMonth();
		}
	}
}
