using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using Brararia;
using UnityEngine;
using Xunit;

public class DebugTests
{
	[Fact]
	public void TheDebugMenuOpensClearsAndCollapsesTheConsoleAndClearsSavedData()
	{
		string save = Saved("\"firstPlay\":1,\"longestYear\":3");
		using (Game game = new Game(save))
		{
			Assert.DoesNotContain("[ClearLogsButton]", game.Run("wait 3", "screen"));
			game.Run("click OpenCloseButton", "click ClearLogsButton");
			foreach (string line in new string[] { "alpha", "alpha", "beta", "alpha" })
			{
				UnityEngine.Debug.Log(line);
			}
			Assert.Contains("Console: alpha\\nalpha\\nbeta\\nalpha\\n", game.Run("wait 0.1", "screen"));
			// Collapsing hides only the repeats that follow each other.
			Assert.Contains("Console: alpha\\nbeta\\nalpha\\n", game.Run("click CollapseLogsButton", "screen"));
			string cleared = game.Run("click ClearLogsButton", "screen");
			Assert.Contains("[ClearLogsButton]", cleared);
			Assert.DoesNotContain("Console:", cleared);

			game.Run("click ClearPlayerPrefsButton");
			Assert.False(Services.Data.HasKey("longestYear"));
			Assert.DoesNotContain("longestYear", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
			Assert.DoesNotContain("[ClearLogsButton]", game.Run("click OpenCloseButton", "screen"));
		}
	}

	[Fact]
	public void ReloadingContentShowsTheServedLabelsAndWritesTheEditorFiles()
	{
		string served = Served();
		Edit(Path.Combine(served, "Content.json"), "\"button_mainMenu_start\": \"Play\",", "\"button_mainMenu_start\": \"Play now\", \"reloadedKey\": \"Reloaded\",");
		Edit(Path.Combine(served, "Config.json"), "\"antibioticSupplyAmount\": 100,", "\"antibioticSupplyAmount\": 120,");
		Edit(Path.Combine(served, "Config.json"), "\"researchMin\": 4,", "\"researchMin\": 9,");
		Edit(Path.Combine(served, "Config.json"), "\"researchMax\": 10,", "\"researchMax\": 9,");
		string root = CopyOfAssets();
		string resources = Path.Combine(root, "Assets", "Resources", "CMS");
		string constants = Path.Combine(root, "Assets", "Scripts", "Framework", "CMS", "CMSConstants.cs");
		using (Server server = new Server("ContentServer", served))
		using (Game game = InFolder(root, o => { o.Editor = true; o.ContentServer = "http://127.0.0.1:" + server.Port; }))
		{
			game.Run("wait 3", "click OpenCloseButton", "click ReloadCMSDataButton");
			// The downloads finish in real time; the constants are written after the sheets, which follow the content.
			Until(game, () => File.Exists(constants) && game.Output.Contains("Refreshing Config successful"));
			Assert.Contains("[StartButton] Play now", game.Run("screen"));
			Assert.Contains("Play now", File.ReadAllText(Path.Combine(resources, "Content.json.txt")));
			Assert.Contains("\t\treloadedKey,", File.ReadAllText(constants));
			Assert.Equal(120, Services.CMS.GetAllConfigSheetsVOs().Config.antibioticSupplyAmount);
			Assert.Contains("\"antibioticSupplyAmount\":120", File.ReadAllText(Path.Combine(resources, "Config.json.txt")));
			// The next game runs on the served config: its first research gap is the served 9 months.
			PlayerPrefs.SetInt("firstPlay", 1);
			Assert.Contains("NextResearchPointMonth: 9\n", game.Run("click OpenCloseButton", "click StartButton", "wait 1", "screen"));
		}
	}

	[Fact]
	public void ReloadingContentWithNoServerLogsAnErrorAndChangesNothing()
	{
		string root = CopyOfAssets();
		string content = Path.Combine(root, "Assets", "Resources", "CMS", "Content.json.txt");
		string before = File.ReadAllText(content);
		using (Game game = InFolder(root, o => { o.Editor = true; o.ContentServer = "http://127.0.0.1:" + FreePort(); }))
		{
			game.Run("wait 3", "click OpenCloseButton", "click ReloadCMSDataButton");
			Until(game, () => game.Output.Contains("ERROR: "));
			Assert.Contains("[StartButton] Play\n", game.Run("wait 1", "screen").Replace("\r", ""));
			Assert.Equal(before, File.ReadAllText(content));
			Assert.False(Directory.Exists(Path.Combine(root, "Assets", "Scripts")));
			Assert.DoesNotContain("Refreshing", game.Output);
		}
	}

	[Fact]
	public void OnAnErrorTheBotMailsItsRecordsAndTheSceneLoadsAgain()
	{
		string mail = Game.NewFolder();
		using (Server server = new Server("MailServer", mail))
		using (Game game = new Game(Saved("\"firstPlay\":1"), o => { o.Bot = o.Record = true; o.MailHost = "127.0.0.1"; o.MailPort = server.Port; }))
		{
			// The bot starts a game and presses on its own; the game is ended while it holds a press.
			game.Run("wait 3");
			AntibioticDistribution antibiotics = UnityEngine.Object.FindObjectOfType<AntibioticDistribution>();
			for (int supply = 0, i = 0; i < 600 && antibiotics.AmountOfAntibiotics >= supply; i++)
			{
				supply = antibiotics.AmountOfAntibiotics;
				game.Run("wait 0.05");
			}
			Services.Engine.StopGame(true);
			game.Run("wait 8");
			GameEngine engine = Services.Engine;
			Assert.True(engine.InGame());
			Assert.Empty(Directory.GetFiles(mail));

			// The bot's debug key throws: the error line sends the mail, then the scene loads again.
			game.Run("key Alpha1", "wait 1");
			Dictionary<string, byte[]> attached = Attachments(File.ReadAllText(Directory.GetFiles(mail, "*.eml").Single()));
			string[] data = System.Text.Encoding.UTF8.GetString(attached["data"]).Split('\n');
			Assert.Equal(engine.GetRandomSeed().ToString(), data[0]);
			List<JsonElement> inputs = Inputs(data[1]);
			// The new game's records start with a press, and each press is recorded where its release is.
			Assert.True(inputs.Count >= 2);
			Assert.Equal(0, inputs[0].GetProperty("r").GetInt32());
			Assert.Equal(inputs[0].GetProperty("x").GetSingle(), inputs[1].GetProperty("x").GetSingle());
			Assert.NotEmpty(JsonDocument.Parse(data[2]).RootElement.EnumerateObject());
			Assert.Contains("NullReferenceException", System.Text.Encoding.UTF8.GetString(attached["logs"]));
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, attached["ScreenShot"].Take(4));

			game.Run("wait 3");
			Assert.NotSame(engine, Services.Engine);
			Assert.True(Services.Engine.InGame());
		}
	}

	[Fact]
	public void AnErrorMailsOnceFromAndToTheSetAddressesAndAFailedSendTakesTheOverlayDown()
	{
		string mail = Game.NewFolder();
		using (Server server = new Server("MailServer", mail))
		using (Game game = new Game(Saved("\"firstPlay\":1"), o => { o.Bot = true; o.MailHost = "127.0.0.1"; o.MailPort = server.Port; }))
		{
			game.Run("wait 3");
			DebugEmailer emailer = UnityEngine.Object.FindObjectOfType<DebugEmailer>();
			// Without a screenshot (whose capture stops the emailer's other sends) each handling of the error mails.
			emailer.TakeScreenshot = false;
			emailer.SenderEmail = "bot@test.example";
			emailer.RecipientEmail = "lead@test.example";
			game.Run("key Alpha1", "wait 1");
			string eml = File.ReadAllText(Directory.GetFiles(mail, "*.eml").Single());
			Assert.Contains("From: bot@test.example", eml);
			Assert.Contains("To: lead@test.example", eml);
		}
		using (Game game = new Game(Saved("\"firstPlay\":1"), o => { o.MailHost = "127.0.0.1"; o.MailPort = FreePort(); }))
		{
			// No server answers: the send fails, and the sending overlay still goes.
			game.Run("wait 3");
			Services.Engine.EmailDebugData(null);
			game.Run("wait 1");
			Assert.Contains("ERROR: SmtpException", game.Output);
			Assert.False((bool)typeof(DebugEmailer).GetField("_takingScreenshot", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<DebugEmailer>()));
		}
	}

	[Fact]
	public void AMailedRecordPlaysBackItsInputsAndSpawnsFrameByFrame()
	{
		string mail = Game.NewFolder();
		string file = Path.Combine(Game.NewFolder(), "data.txt");
		List<string> recorded = new List<string>(), strains = new List<string>();
		using (Server server = new Server("MailServer", mail))
		using (Game game = new Game(Saved("\"firstPlay\":1"), o => { o.Record = true; o.MailHost = "127.0.0.1"; o.MailPort = server.Port; }))
		{
			// The record is of the scene's third game, its seed drawn as it starts.
			game.Run("wait 3", "click StartButton", "wait 2", "click PauseButton", "click RestartButton", "wait 2", "click PauseButton");
			Strains(recorded);
			UnityEngine.Random.InitState(FarApartStrains());
			game.Run("click RestartButton", "wait 2", "press 1 1", "wait 1", "release", "wait 1", "press -1 -2", "wait 0.5", "release", "wait 1");
			// What the bot's error handler does.
			Services.Engine.EmailDebugData(null);
			game.Run("wait 1");
			File.WriteAllBytes(file, Attachments(File.ReadAllText(Directory.GetFiles(mail, "*.eml").Single()))["data"]);
		}
		string[] data = File.ReadAllLines(file);
		List<int> presses = Inputs(data[1]).Where(r => r.GetProperty("r").GetInt32() == 0).Select(r => r.GetProperty("t").GetInt32()).ToList();
		List<int> spawnFrames = JsonDocument.Parse(data[2]).RootElement.EnumerateObject().Select(p => int.Parse(p.Name)).ToList();
		Assert.Equal(2, presses.Count);
		Assert.Throws<ArgumentException>(() => HostOptions.Parse(new[] { "--editor", "--replay", file + ".missing" }));

		using (Game game = new Game(Saved("\"firstPlay\":1"), o => { o.Editor = true; o.ReplayFile = file; }))
		{
			List<int> pressed = new List<int>(), spawned = new List<int>();
			game.Run("wait 3");
			Services.Engine.EventInputUsed += () => pressed.Add(Services.Engine.GetCurrentFrame());
			Services.Engine.EventBacteriaStrainCreated += () => spawned.Add(Services.Engine.GetCurrentFrame());
			Services.Engine.EventBacteriaCloned += () => spawned.Add(Services.Engine.GetCurrentFrame());
			Strains(strains);
			game.Run("click StartButton");
			for (int i = 0; i < 20 && !game.Output.Contains("PLAYBACK COMPLETE"); i++)
			{
				game.Run("wait 0.5");
			}
			Assert.Contains("ERROR: PLAYBACK COMPLETE", game.Output);
			Assert.Equal(presses, pressed);
			Assert.Contains(spawnFrames.Min(), spawned);
			Assert.All(spawned, frame => Assert.Contains(frame, spawnFrames));
			// The recorded game's strains come again at the same frames, with the same look and place.
			Assert.NotEmpty(strains);
			Assert.Equal(recorded.Take(strains.Count), strains);
		}
	}

	// ---- helpers ----

	/// <summary>
	/// An engine seed whose game draws its first two strains' places more than 3 apart. A strain moves to its next
	/// draw where a bacterium covers the place, and where clones grow is decided on the background thread in real
	/// time; so far apart, no clone of the first strain reaches the second's place, and both land as recorded.
	/// </summary>
	private static int FarApartStrains()
	{
		for (int seed = 0; ; seed++)
		{
			// BacteriaManager's place generators, seeded from the game's seed; places fall within 4 of the centre.
			int game = new System.Random(seed).Next(int.MinValue, int.MaxValue);
			System.Random angle = new System.Random(game), radius = new System.Random(game / 2);
			Vector2[] places = new Vector2[2];
			for (int i = 0; i < 2; i++)
			{
				double a = angle.NextDouble() * Math.PI * 2, r = 4 * radius.NextDouble();
				places[i] = new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
			}
			if ((places[0] - places[1]).magnitude > 3f)
			{
				return seed;
			}
		}
	}

	/// <summary>A save folder holding these saved whole numbers.</summary>
	private static string Saved(string ints)
	{
		string save = Game.NewFolder();
		File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"Ints\":{" + ints + "}}");
		return save;
	}

	/// <summary>A content server's folder seeded from the game's data, as the README does.</summary>
	private static string Served()
	{
		string served = Game.NewFolder();
		foreach (string file in Directory.GetFiles(Path.Combine(Game.RepoRoot(), "Assets", "Resources", "CMS"), "*.json.txt"))
		{
			File.Copy(file, Path.Combine(served, Path.GetFileNameWithoutExtension(file)));
		}
		return served;
	}

	private static void Edit(string file, string from, string to)
	{
		string text = File.ReadAllText(file);
		Assert.Contains(from, text);
		File.WriteAllText(file, text.Replace(from, to));
	}

	/// <summary>A temporary folder holding a copy of the repository's Assets, so the editor's writes never touch it.</summary>
	private static string CopyOfAssets()
	{
		string root = Game.NewFolder();
		string assets = Path.Combine(Game.RepoRoot(), "Assets");
		foreach (string file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(root, "Assets", Path.GetRelativePath(assets, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		return root;
	}

	/// <summary>A game started from the folder (the host finds Assets above the current folder), which is then left again.</summary>
	private static Game InFolder(string root, Action<HostOptions> configure)
	{
		string previous = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(root);
		try
		{
			return new Game(null, configure);
		}
		finally
		{
			Directory.SetCurrentDirectory(previous);
		}
	}

	/// <summary>Runs game time until the condition holds, for what happens in real time (downloads).</summary>
	private static void Until(Game game, Func<bool> condition)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition() && clock.Elapsed.TotalSeconds < 30)
		{
			game.Run("wait 0.1");
			Thread.Sleep(10);
		}
		Assert.True(condition(), "timed out; output:\n" + game.Output);
	}

	/// <summary>Adds "frame prefab position" for each new strain the engine spawns from now on.</summary>
	private static void Strains(List<string> strains)
	{
		Transform dish = UnityEngine.Object.FindObjectOfType<BacteriaManager>().transform;
		Services.Engine.EventBacteriaStrainCreated += () =>
		{
			// The new bacterium is the dish's last child.
			BaseBacteria b = dish.GetChild(dish.childCount - 1).GetComponent<BaseBacteria>();
			strains.Add(Services.Engine.GetCurrentFrame() + " " + b.PrefabID + " " + b.Position);
		};
	}

	/// <summary>The input records of a replay file's second line, in order.</summary>
	private static List<JsonElement> Inputs(string line)
	{
		return JsonDocument.Parse(line).RootElement.EnumerateObject().Select(p => JsonDocument.Parse(p.Value.GetString()).RootElement).ToList();
	}

	/// <summary>A mail's base64 attachments by the letters their names start with (the names carry the date).</summary>
	private static Dictionary<string, byte[]> Attachments(string eml)
	{
		Dictionary<string, byte[]> attached = new Dictionary<string, byte[]>();
		foreach (Match m in Regex.Matches(eml, "name=\"([A-Za-z]+)[^\\r\\n]*(?:\\r?\\n[^\\r\\n]+)*\\r?\\n\\r?\\n([A-Za-z0-9+/=\\r\\n]+)"))
		{
			attached[m.Groups[1].Value] = Convert.FromBase64String(m.Groups[2].Value.Replace("\r", "").Replace("\n", ""));
		}
		return attached;
	}

	private static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>A stand-in server (stubs/NAME) run as a process on a free loopback port until disposed.</summary>
	private sealed class Server : IDisposable
	{
		public readonly int Port = FreePort();
		private readonly Process _process;

		public Server(string name, string folder)
		{
			// Built beside the tests: artifacts/bin/NAME/PIVOT, or stubs/NAME/bin/CONFIGURATION/FRAMEWORK.
			DirectoryInfo here = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
			string dll = new string[] { Path.Combine(here.Parent.Parent.FullName, name, here.Name), Path.Combine(Game.RepoRoot(), "stubs", name, "bin", here.Parent.Name, here.Name) }
				.Select(dir => Path.Combine(dir, name + ".dll")).First(File.Exists);
			ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string arg in new string[] { dll, Port.ToString(), folder })
			{
				start.ArgumentList.Add(arg);
			}
			ManualResetEventSlim listening = new ManualResetEventSlim();
			_process = new Process { StartInfo = start };
			_process.OutputDataReceived += (sender, e) => listening.Set();
			_process.Start();
			_process.BeginOutputReadLine();
			if (!listening.Wait(TimeSpan.FromSeconds(30)))
			{
				Dispose();
				Assert.Fail(name + " did not start");
			}
		}

		public void Dispose()
		{
			_process.Kill();
			_process.WaitForExit();
			_process.Dispose();
		}
	}
}
