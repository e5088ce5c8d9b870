using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Brararia;
using Scaffolding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns one run of the game: sets the engine's figures, builds the scene and runs the typed
/// commands, each giving its answer text.
/// </summary>
public class Commands
{
	private static readonly string DefaultContentServer = CMSLoader.SERVER_URL;

	private readonly HostOptions _options;
	private readonly Stopwatch _clock = Stopwatch.StartNew();
	private Vector3 _mouse;

	public Commands(HostOptions options)
	{
		_options = options;
		Engine.Reset();
		Application.isEditor = options.Editor;
		Application.platform = RuntimePlatform.Android;
		Application.dataPath = FindAssets();
		Application.streamingAssetsPath = null;
		Application.persistentDataPath = options.SaveDir ?? Directory.CreateTempSubdirectory("host-save-").FullName;
		Directory.CreateDirectory(Application.persistentDataPath);
		UnityEngine.Screen.width = 1080;
		UnityEngine.Screen.height = 1920;
		UnityEngine.Screen.dpi = 320f;
		SystemInfo.graphicsMemorySize = 2048;
		AppConfig.RECORD_PLAY = options.Record;
		AppConfig.AUTO_PLAY = options.Bot;
		AppConfig.DEBUG_DRAW = options.DebugDraw;
		CMSLoader.SERVER_URL = options.ContentServer ?? DefaultContentServer;
		Engine.SceneLoader = () => Scene.Build(options);
		Engine.Build(Engine.SceneLoader);
	}

	/// <summary>
	/// Runs one command line and returns its answer.
	/// </summary>
	public string Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return string.Empty;
		}
		try
		{
			switch (words[0])
			{
				case "wait":
					float seconds = words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f;
					Step(Mathf.RoundToInt(seconds * FrameRate()));
					return "waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s";
				case "press":
					Vector3 world = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f);
					_mouse = Camera.main.WorldToScreenPoint(world);
					Engine.SetMouse(_mouse, true);
					Step(1);
					return "pressed " + words[1] + " " + words[2];
				case "release":
					Engine.SetMouse(_mouse, false);
					Step(1);
					return "released";
				case "click":
					return Click(words[1]);
				case "key":
					KeyCode key;
					if (!Enum.TryParse(words[1], true, out key))
					{
						return "error: no key " + words[1];
					}
					Engine.PressKey(key);
					Step(1);
					return "pressed key " + key;
				case "background":
				case "foreground":
					Engine.SendApplicationPause(words[0] == "background");
					Step(1);
					return "app in the " + words[0];
				case "screen":
					return Screen();
				case "quit":
					Application.Quit();
					return "quit";
			}
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
		{
			return "error: bad arguments for " + words[0];
		}
		return "error: unknown command " + words[0] + " (wait S, press X Y, release, click NAME, key NAME, background, foreground, screen, quit)";
	}

	/// <summary>
	/// Runs frames, paced in real time divided by the speed (not paced from speed 1000 up).
	/// </summary>
	private void Step(int frames)
	{
		double due = _clock.Elapsed.TotalSeconds;
		for (int i = 0; i < frames && !Engine.QuitRequested; i++)
		{
			Engine.Frame();
			if (_options.Speed < 1000f)
			{
				due += 1.0 / FrameRate() / _options.Speed;
				double ahead = due - _clock.Elapsed.TotalSeconds;
				if (ahead > 0)
				{
					Thread.Sleep(TimeSpan.FromSeconds(ahead));
				}
			}
		}
	}

	private static int FrameRate()
	{
		return Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
	}

	/// <summary>
	/// Clicks the topmost shown button (or else toggle) of that name: the overlays from the top,
	/// then the view, then the rest of the scene.
	/// </summary>
	private string Click(string name)
	{
		ViewManager manager = UnityEngine.Object.FindObjectOfType<ViewManager>();
		List<AbstractView> views = new List<AbstractView>(manager.OpenOverlays);
		views.Reverse();
		views.Add(manager.CurrentView);
		List<Button> buttons = new List<Button>();
		List<Toggle> toggles = new List<Toggle>();
		foreach (AbstractView view in views)
		{
			if (view != null)
			{
				buttons.AddRange(view.GetComponentsInChildren<Button>());
				toggles.AddRange(view.GetComponentsInChildren<Toggle>());
			}
		}
		buttons.AddRange(UnityEngine.Object.FindObjectsOfType<Button>());
		toggles.AddRange(UnityEngine.Object.FindObjectsOfType<Toggle>());

		Button button = buttons.Find(b => b.name == name && Shown(b.transform));
		Toggle toggle = toggles.Find(t => t.name == name && Shown(t.transform));
		if (button != null)
		{
			button.onClick.Invoke();
		}
		else if (toggle != null)
		{
			toggle.isOn = !toggle.isOn;
		}
		else
		{
			return "no active button or toggle " + name;
		}
		Step(1);
		return "clicked " + name;
	}

	/// <summary>
	/// The open view and overlays in order with what shows on each, the debug menu, then the dish.
	/// </summary>
	private string Screen()
	{
		StringBuilder screen = new StringBuilder();
		ViewManager manager = UnityEngine.Object.FindObjectOfType<ViewManager>();
		if (manager.CurrentView != null)
		{
			Section(screen, "view " + manager.CurrentView.name, manager.CurrentView.transform);
		}
		foreach (AbstractView overlay in manager.OpenOverlays)
		{
			Section(screen, "overlay " + overlay.name, overlay.transform);
		}
		DebugMenu menu = UnityEngine.Object.FindObjectOfType<DebugMenu>();
		if (menu != null)
		{
			Section(screen, "debug menu", menu.transform);
		}

		int count = 0, resistant = 0;
		BacteriaManager bacteria = UnityEngine.Object.FindObjectOfType<BacteriaManager>();
		if (bacteria != null && Services.Colours != null)
		{
			// A living bacterium shows its colour; a resistant one shows the resistant colour.
			foreach (BaseBacteria b in bacteria.GetComponentsInChildren<BaseBacteria>())
			{
				if (b.Health > 0)
				{
					count++;
					resistant += b.BacteriaColor == Services.Colours.ResistantColour ? 1 : 0;
				}
			}
		}
		if (UnityEngine.Debug.Lines.Count > 0)
		{
			screen.AppendLine("debug lines: " + UnityEngine.Debug.Lines.Count);
		}
		return screen.Append("dish: " + count + " bacteria, " + resistant + " resistant").ToString();
	}

	private static void Section(StringBuilder screen, string title, Transform root)
	{
		screen.AppendLine(title);
		Walk(screen, root, -root.localPosition);
	}

	/// <summary>
	/// Active objects, skipping faded-out or zero-scaled ones and leaving out off-screen ones (by
	/// their offset from the view's centre in screen units): buttons with their label, toggles,
	/// sliders and texts.
	/// </summary>
	private static void Walk(StringBuilder screen, Transform t, Vector3 offset)
	{
		if (Hidden(t))
		{
			return;
		}
		offset += t.localPosition;
		if (Mathf.Abs(offset.x) <= UnityEngine.Screen.width / 2f && Mathf.Abs(offset.y) <= UnityEngine.Screen.height / 2f)
		{
			Describe(screen, t);
		}
		foreach (Transform child in t)
		{
			Walk(screen, child, offset);
		}
	}

	/// <summary>
	/// Inactive, faded out or scaled to zero: what the screen skips, with all below it.
	/// </summary>
	private static bool Hidden(Transform t)
	{
		CanvasGroup group = t.GetComponent<CanvasGroup>();
		return !t.gameObject.activeSelf || (group != null && group.alpha <= 0f) || t.localScale.x == 0f || t.localScale.y == 0f;
	}

	/// <summary>
	/// Neither the object nor any above it is hidden.
	/// </summary>
	private static bool Shown(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			if (Hidden(t))
			{
				return false;
			}
		}
		return true;
	}

	private static void Describe(StringBuilder screen, Transform t)
	{
		Button button = t.GetComponent<Button>();
		Toggle toggle = t.GetComponent<Toggle>();
		Slider slider = t.GetComponent<Slider>();
		Text text = t.GetComponent<Text>();
		if (button != null)
		{
			Text label = t.GetComponentInChildren<Text>();
			screen.AppendLine("  [" + t.name + "]" + (label != null && label.text.Length > 0 ? " " + OneLine(label.text) : string.Empty));
		}
		else if (toggle != null)
		{
			screen.AppendLine("  " + t.name + " [" + (toggle.isOn ? "on" : "off") + "]");
		}
		else if (slider != null)
		{
			screen.AppendLine("  " + t.name + " = " + slider.value.ToString("0.#", CultureInfo.InvariantCulture));
		}
		else if (text != null && text.text.Length > 0 && text.color.a > 0f && (t.parent == null || t.parent.GetComponent<Button>() == null))
		{
			screen.AppendLine("  " + t.name + ": " + OneLine(text.text));
		}
	}

	private static string OneLine(string text)
	{
		return text.Replace("\r", string.Empty).Replace("\n", "\\n");
	}

	/// <summary>
	/// The Assets folder (holding Resources) above the current folder or the program's.
	/// </summary>
	private static string FindAssets()
	{
		foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources")))
				{
					return Path.Combine(dir.FullName, "Assets");
				}
			}
		}
		throw new DirectoryNotFoundException("No Assets/Resources folder above " + Directory.GetCurrentDirectory());
	}
}
