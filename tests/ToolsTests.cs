using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Brararia;
using Brararia.StateMachine;
using MeshTools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ToolsTests
{
	[Fact]
	public void StartUpPreloadsTheHdBundlesAndSwapsInTheirSprites()
	{
		using (Game game = new Game())
		{
			game.Run("wait 3");
			Assert.Equal("assets/art/hd/logo.png", Part<Image>("Logo").sprite.name);
			// MemoryHog holds every asset of both hd bundles, preloaded before the views started.
			object held = typeof(MemoryHog).GetField("_allItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<MemoryHog>());
			Assert.Equal(new[] { "antibiotic_pill", "logo", "petri_dish", "skull_icon" }, ((List<UnityEngine.Object[]>)held).SelectMany(a => a).Select(o => o.name.Substring(14).Replace(".png", string.Empty)).OrderBy(n => n));
			game.Run("click LeaderBoard", "wait 1");
			PlatformGraphicSwapper icon = UnityEngine.Object.FindObjectOfType<PlatformGraphicSwapper>();
			Assert.True(icon.AndroidGraphic.activeSelf && !icon.iosGraphic.activeSelf);
			Assert.DoesNotContain("ERROR", game.Output);
		}
	}

	[Fact]
	public void HdNeedsMoreThan512OfGraphicsMemoryOrMoreThan250WithAScreenAbove250Dpi()
	{
		using (Game game = new Game())
		{
			Assert.Equal("sd", Variant(game, 300f, 250));
			Assert.Equal("hd", Variant(game, 300f, 251));
			Assert.Equal("sd", Variant(game, 250f, 512));
			Assert.Equal("hd", Variant(game, 100f, 513));
			Assert.Equal("assets/art/hd/skull_icon.png", Part<Image>("Skull").sprite.name);
			// An asset the bundle lacks is reported and gives nothing.
			Assert.Null(AssetBundleLoader.LoadAsset<Sprite>("ui/missing"));
			Assert.Contains("ERROR: No asset found called missing in AssetBundles/ui.hd", game.Output);
		}
	}

	[Fact]
	public void PlayShowsTheBoardClearedEffectTheBarFlashTheBannerAndTheElectricity()
	{
		using (Game game = InGame())
		{
			ClearDish(game);
			Assert.Equal(Content(CMSConstants.ContentKey.copy_month_added).Replace("[TIME]", Services.Engine.GetBonusClearTime().ToString()), Part<Text>("MonthText").text);
			Assert.True(Part<Text>("ClearedText").gameObject.activeSelf);

			// A low first tier lets the bacteria bar flash within seconds.
			Services.Config.percentAtWhichToFlashBacteriaBarTierOne = 5;
			for (int i = 0; i < 60 && !Part<NewAntibioticButton>("NewAntibioticButton").gameObject.activeSelf; i++)
			{
				game.Run("wait 0.5");
			}
			// Research: the banner grows in, the bar flashes, the button's electricity pulses, the banner's text swaps after 2 s.
			Assert.Equal(Content(CMSConstants.ContentKey.copy_newGenerationTitile), Part<Text>("NewGenerationText").text);
			// The bar flashes once the refilled dish reaches the tier; unpressed, the bacteria only grow.
			BacteriaBarDisplay bar = Part<BacteriaBarDisplay>("BacteriaBar");
			for (int i = 0; i < 60 && bar.Percent < Services.Config.percentAtWhichToFlashBacteriaBarTierOne; i++)
			{
				game.Run("wait 0.5");
			}
			Assert.True(Flashes(game, () => bar.Skull.color.g, 1.3f) >= 1);
			Assert.Equal(Vector3.one, Part<RectTransform>("NewGenerationDiscovered").localScale);
			// Each frame counts the engine's last wait: at 30 frames a second the 20 passes wait 0.05 s and 0.033 s in turn.
			Assert.Matches("^Engine:23\\.3[0-9] FPS$", Part<Text>("EngineFPS").text);
			Material glow = Part<ElectricityButton>("ElectricityButton").GetComponent<Renderer>().sharedMaterial;
			Assert.True(Flashes(game, () => glow.GetFloat("_Strength"), 2f) >= 1);
			Assert.Equal(Content(CMSConstants.ContentKey.copy_newGenerationTitile2), Part<Text>("NewGenerationText").text);

			// Use: the view's electricity flashes once, the button's stops, the banner hides.
			game.Run("click NewAntibioticButton");
			Electricity flash = Part<Electricity>("Electricity");
			Assert.True(flash.gameObject.activeSelf);
			Assert.Equal(1f, flash.GetComponent<Renderer>().sharedMaterial.GetFloat("_Strength"));
			Assert.Equal(0, Flashes(game, () => glow.GetFloat("_Strength"), 2f));
			Assert.False(flash.gameObject.activeSelf);
			Assert.Equal(Vector3.zero, Part<RectTransform>("NewGenerationDiscovered").localScale);
		}
	}

	[Fact]
	public void TheBacteriaBarFlashesFasterAtEachTierAndStopsBelowTheFirst()
	{
		using (Game game = InGame())
		{
			// Paused, the game view leaves the bar's percent alone.
			game.Run("click PauseButton");
			BacteriaBarDisplay bar = Part<BacteriaBarDisplay>("BacteriaBar");
			// Tiers at 60, 75 and 90 flash every 1.2, 0.8 and 0.4 s; back at the first tier it slows again,
			// and from any tier straight below the first it stops.
			Assert.Equal(new[] { 2, 3, 6, 2, 0, 2, 3, 0, 2, 3, 6, 0 }, new[] { 65, 80, 95, 70, 10, 65, 80, 10, 65, 80, 95, 10 }.Select(percent =>
			{
				bar.Percent = percent;
				return Flashes(game, () => bar.BarImage.color.g, 2.3f);
			}));
			Assert.Equal(Color.white, bar.BarImage.color);
		}
	}

	[Fact]
	public void TheResultsGraphStacksOneMeshLayerPerBacteriaKind()
	{
		using (Game game = InGame())
		{
			game.Run("wait 40");
			Services.View.RequestOverlay<ResultsView>();
			game.Run("wait 1");
			List<Shape> layers = UnityEngine.Object.FindObjectOfType<GraphDisplay>().GetComponentsInChildren<Shape>().OrderBy(l => l.transform.localPosition.z).ToList();
			Assert.Equal(new[] { Services.Colours.GraphResistantColour }.Concat(Services.Colours.GraphBacteriaColours), layers.Select(l => l.GetComponent<MeshFilter>().mesh.colors[0]));
			for (int k = 0; k < layers.Count; k++)
			{
				// The mesh fills the outline: baseline, a top point a column, back along the baseline.
				Vector2[] outline = layers[k].Points;
				Assert.Equal(Math.Abs(Area(outline)), MeshArea(layers[k]), 2);
				for (int c = 1; k > 0 && c < outline.Length - 2; c++)
				{
					// Each kind's top sits on the kinds below, a kind absent from the month included.
					Assert.True(outline[c].y >= layers[k - 1].Points[c].y - 0.01f, "layer " + k + " column " + c);
				}
			}
		}
	}

	[Fact]
	public void RoundedRectanglesBuildAndShapesUniteAndSubtractWhereTheyStand()
	{
		using (Game game = new Game())
		{
			Shape rounded = null;
			RoundedRectangle2D.Instance.Build(s => rounded = s, 1f, 10, 10f, 6f, Color.white);
			Vector3[] v = rounded.GetComponent<MeshFilter>().mesh.vertices;
			Assert.Equal(new[] { -9f, 1f, -5f, 1f }, new[] { v.Min(p => p.x), v.Max(p => p.x), v.Min(p => p.y), v.Max(p => p.y) }.Select(f => (float)Math.Round(f, 3)));
			// 10 by 6 less what the corners' quarter arcs, of 10 straight steps each, cut off.
			Assert.Equal(60 - 4 * (1 - 5 * Math.Sin(Math.PI / 20)), MeshArea(rounded), 3);

			// Both shapes stand at x 10: the union covers x 10..16 there.
			Shape united = Square(0, 0, 4, 4, 10);
			united.Add(Square(2, 0, 6, 4, 10), null);
			Assert.Equal("10-16", WorldX(united));
			Assert.Equal(24, MeshArea(united), 3);
			// A cut through the middle leaves two pieces, each where it was.
			List<Shape> pieces = new List<Shape>();
			Square(0, 0, 6, 2, 10).Subtract(Square(2, -1, 4, 3, 10), pieces.Add);
			Assert.Equal(new[] { "10-12", "14-16" }, pieces.Select(WorldX).OrderBy(r => r));
			// Nothing left: the shape's object goes.
			Shape gone = Square(0, 0, 2, 2, 0);
			Assert.Empty(gone.Subtract(Square(-1, -1, 3, 3, 0), null));
			game.Run("wait 0.1");
			Assert.True(gone == null);
		}
	}

	[Fact]
	public void AStateMachineRunsItsTransitionsAndRefusesTheSameState()
	{
		using (Game game = new Game())
		{
			List<string> log = new List<string>();
			StateMachine<Phase> machine = new StateMachine<Phase>();
			foreach (Phase phase in Enum.GetValues(typeof(Phase)))
			{
				State state = machine.GetState(phase);
				state.EventEnterState += from => log.Add("enter " + state + " from " + from);
				state.EventExitState += to => log.Add("exit " + state + " to " + to);
			}
			machine.GetTransition(Phase.Menu, Phase.Play).EventTransition += (from, to) => log.Add(from + ">" + to);
			game.Run("wait 1");
			machine.StartStateMachine(Phase.Menu);
			game.Run("wait 1");
			machine.DoTransition(Phase.Play);
			machine.DoTransition(Phase.Play);
			Assert.Equal(new[] { "enter Menu from ", "exit Menu to Play", "Menu>Play", "enter Play from Menu" }, log);
			Assert.Equal("Play", machine.CurrentState.Name);
			Assert.Contains("Try to transition to Play but this is already the same state", game.Output);
			Assert.Equal(1f, machine.GetState(Phase.Menu).EndTime - machine.GetState(Phase.Menu).StartTime, 3);
		}
	}

	[Fact]
	public void StateHooksSeeTheOldStateCurrentTimesFollowAndOnlyAddedTransitionsRun()
	{
		using (Game game = new Game())
		{
			List<string> log = new List<string>();
			StateMachine<Phase> machine = new StateMachine<Phase>(true, false);
			machine.GetState(Phase.Play).UpdateFunction = () => log.Add("update Play");
			machine.AddTransition(Phase.Menu, Phase.Play).EventTransition += (from, to) => log.Add("current " + machine.CurrentState);
			// An equal pair is not stored again, so its hook never runs; a state from elsewhere is refused.
			machine.AddTransition(Phase.Menu, Phase.Play).EventTransition += (from, to) => log.Add("duplicate");
			Assert.Null(machine.AddTransition(machine.GetState(Phase.Play), new State { Name = "Elsewhere" }));
			game.Run("wait 1");
			machine.StartStateMachine(Phase.Menu);
			game.Run("wait 2");
			machine.DoTransition(Phase.Play);
			machine.Update();
			machine.DoTransition(Phase.Over);
			Assert.Contains("Could not find actual transition: Transition From: Play to: Over", game.Output);
			Assert.Equal(new[] { "current Play", "update Play" }, log);
			game.Run("wait 1");
			State menu = machine.GetState(Phase.Menu), play = machine.GetState(Phase.Play);
			Assert.True(play.IsActive && !menu.IsActive);
			Assert.Equal(new[] { 1f, 1f, 3f }, new[] { play.DurationActive, menu.DurationInactive, play.StartTime }.Select(t => (float)Math.Round(t, 2)));
		}
	}

	[Fact]
	public void AStateEnterHandlerChainsIntoAFollowUpState()
	{
		using (Game game = new Game())
		{
			List<string> log = new List<string>();
			StateMachine<Phase> machine = new StateMachine<Phase>(true, false);
			machine.AddTransition(Phase.Menu, Phase.Play);
			machine.AddTransition(Phase.Play, Phase.Over);
			machine.GetState(Phase.Play).EventEnterState += from => machine.DoTransition(Phase.Over);
			machine.GetState(Phase.Play).EventExitState += to => log.Add("exit Play to " + to);
			machine.GetState(Phase.Over).UpdateFunction = () => log.Add("update Over");
			machine.StartStateMachine(Phase.Menu);
			machine.DoTransition(Phase.Play);
			machine.Update();
			Assert.Equal("Over", machine.CurrentState.Name);
			Assert.Equal(new[] { "exit Play to Over", "update Over" }, log);
		}
	}

	[Fact]
	public void TheResourcesServiceLoadsByPathAtOnceAndThroughCallbacks()
	{
		using (Game game = new Game())
		{
			game.Run("wait 3");
			TextAsset config = (TextAsset)Services.Resources.Load<TextAsset>("CMS/Config.json");
			Assert.Contains("\"maxBacteria\": 130", config.text);
			Assert.Contains(Services.Resources.LoadAll<TextAsset>("CMS"), a => a.name == "Levels.json");
			List<string> loaded = new List<string>();
			Services.Resources.LoadAsync<TextAsset>("CMS/Levels.json", o => loaded.Add(o.name));
			Services.Resources.LoadAsync("Nothing/Here", typeof(TextAsset), o => loaded.Add(o == null ? "null" : o.name));
			new GameObject("Loader").AddComponent<ResourcesLoader>().LoadAssetAsync("Android", o => loaded.Add(((TextAsset)o).text.Split('\n')[0]));
			game.Run("wait 0.1");
			Assert.Equal(new[] { "Levels.json", "null", "ManifestFileVersion: 0" }, loaded);
			Services.Resources.Unload(config);
			Services.Resources.UnloadAll();
			Assert.Equal(config.text, ((TextAsset)Services.Resources.Load("CMS/Config.json")).text);
		}
	}

	[Fact]
	public void DebugDrawShowsTheBacteriaTheirGrowPointsTheDishAndTheAntibioticCircle()
	{
		using (Game game = InGame(true, true))
		{
			List<Debug.Line> lines = new List<Debug.Line>();
			string screen = game.Run("press 1 1", "wait 0.5", "screen");
			lines.AddRange(Debug.Lines);
			Assert.Contains("debug lines: " + lines.Count + "\n", screen);
			// The living bacteria are drawn by the next passes (two in three frames), each frame showing the last pass's
			// lines; a dying one is drawn no more, and one may turn resistant on the background thread meanwhile.
			BaseBacteria[] bacteria = UnityEngine.Object.FindObjectsOfType<BaseBacteria>().Where(b => b.Health > 0).ToArray();
			for (int frame = 0; frame < 4; frame++)
			{
				game.Run("wait 0.034");
				lines.AddRange(Debug.Lines);
			}
			AppConfig.DEBUG_DRAW = false;
			bacteria = bacteria.Where(b => b.Health > 0).ToArray();
			Assert.All(bacteria, b => Assert.True(lines.Count(l => l.Color == b.BacteriaColor || l.Color == b.OriginalColor) >= 4));
			Assert.Contains(lines, l => l.Color == Color.white && bacteria.Any(b => (Vector2)l.Start == b.Position));
			Assert.True(Circle(lines, Vector3.zero, 4.5f, 4.5f) >= 32);
			Assert.True(Circle(lines, new Vector3(1f, 1f, 0f), 0.6f, 2.5f) >= 32);
			Assert.DoesNotContain("debug lines", game.Run("wait 0.1", "screen"));
			Assert.Empty(Debug.Lines);
		}
	}

	private enum Phase { Menu, Play, Over }

	/// <summary>Lines with both ends equally far from the centre, that far within the range.</summary>
	private static int Circle(List<Debug.Line> lines, Vector3 centre, float min, float max)
	{
		return lines.Count(l => Math.Abs((l.Start - centre).magnitude - (l.End - centre).magnitude) < 0.01f && (l.Start - centre).magnitude > min - 0.01f && (l.Start - centre).magnitude < max + 0.01f);
	}

	/// <summary>A normal game (not the tutorial) started from the menu.</summary>
	private static Game InGame(bool editor = false, bool debugDraw = false)
	{
		Game game = new Game(null, options => { options.Editor = editor; options.DebugDraw = debugDraw; });
		game.Run("wait 3");
		Services.Data.SetInt(AppConfig.FIRST_TIME_PLAY_KEY, 1);
		game.Run("click StartButton", "wait 0.5");
		return game;
	}

	/// <summary>
	/// Presses on the leftmost living bacterium again and again until the dish is cleared, then releases and counts
	/// at once: the shrinking ring may still kill the refill, which is a second clear some frames later.
	/// </summary>
	private static void ClearDish(Game game)
	{
		int cleared = 0;
		Services.Engine.EventGameAllBacteriaCleared += () => cleared++;
		for (int i = 0; i < 30 && cleared == 0; i++)
		{
			BaseBacteria b = UnityEngine.Object.FindObjectsOfType<BaseBacteria>().Where(x => x.Health > 0).OrderBy(x => x.Position.x).FirstOrDefault();
			game.Run(b == null ? "wait 0" : string.Format(CultureInfo.InvariantCulture, "press {0} {1}", b.Position.x, b.Position.y));
			for (int frame = 0; frame < 39 && cleared == 0; frame++)
			{
				game.Run(frame == 30 ? "release" : "wait 0.034");
			}
			game.Run("release");
		}
		Assert.Equal(1, cleared);
	}

	/// <summary>Times the 0..1 value falls through its middle in these seconds, frame by frame.</summary>
	private static int Flashes(Game game, Func<float> value, float seconds)
	{
		int count = 0;
		for (int frame = 0; frame < seconds * 30; frame++)
		{
			bool high = value() > 0.55f;
			game.Run("wait 0.034");
			count += high && value() <= 0.55f ? 1 : 0;
		}
		return count;
	}

	/// <summary>A rectangle shape from corner to corner, its object then moved to x.</summary>
	private static Shape Square(float x0, float y0, float x1, float y1, float x)
	{
		Shape shape = null;
		Mesh2D.Instance.Build(new List<Vector2> { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x1, y1), new Vector2(x0, y1) }, s => shape = s, Color.white);
		shape.transform.position = new Vector3(x, 0f, 0f);
		return shape;
	}

	private static string WorldX(Shape shape)
	{
		Vector3[] v = shape.GetComponent<MeshFilter>().mesh.vertices;
		return (v.Min(p => p.x) + shape.transform.position.x) + "-" + (v.Max(p => p.x) + shape.transform.position.x);
	}

	private static double Area(IList<Vector2> p)
	{
		return Enumerable.Range(0, p.Count).Sum(i => (p[i].x * p[(i + 1) % p.Count].y - p[(i + 1) % p.Count].x * p[i].y) / 2.0);
	}

	private static double MeshArea(Shape shape)
	{
		Mesh mesh = shape.GetComponent<MeshFilter>().mesh;
		return Enumerable.Range(0, mesh.triangles.Length / 3).Sum(t => Math.Abs(Area(new Vector2[] { mesh.vertices[mesh.triangles[3 * t]], mesh.vertices[mesh.triangles[3 * t + 1]], mesh.vertices[mesh.triangles[3 * t + 2]] })));
	}

	private static string Content(CMSConstants.ContentKey key)
	{
		return Services.CMS.GetLocalisedString(key);
	}

	/// <summary>The views' part of that name, active or not.</summary>
	private static T Part<T>(string name) where T : Component
	{
		return Services.View.GetComponentsInChildren<T>(true).Single(c => c.name == name);
	}

	/// <summary>The variant folder of the menu's logo once the scene loads again on a device with these figures.</summary>
	private static string Variant(Game game, float dpi, int graphicsMemory)
	{
		UnityEngine.Screen.dpi = dpi;
		SystemInfo.graphicsMemorySize = graphicsMemory;
		SceneManager.LoadScene(0);
		game.Run("wait 3");
		return Part<Image>("Logo").sprite.name.Split('/')[2];
	}
}
