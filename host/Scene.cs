/*
 * Called through Engine.SceneLoader, Build makes its objects in two phases. First, with
 * Engine.CreatingPrefabs set, it makes the ten views, the two bacteria and the antibiotic ring,
 * which are later handed to managers as prefabs. Then it makes the live objects and wires those
 * prefabs into them, making the App object last. The private builders all go through a few
 * helpers: Child, Label, Button, Image, Popup and Root. These put a RectTransform under a
 * RectTransform, attach content swappers by key and give every button a flow target named after a
 * view's type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brararia;
using Brararia.Games;
using Scaffolding;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds in code the scene the game's code expects: the objects it looks up, binds or is handed,
/// with the components and inspector values they need. Missing art is a blank placeholder.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Order matters throughout: the prefab lists must exist before the managers that take them,
	/// and the app controller comes after every object its startup items use.
	/// </summary>
	public static void Build(HostOptions options)
	{
		List<AbstractView> views;
		List<BaseBacteria> bacteria;
		GameObject ring;
		// Everything made before the finally is made under the flag; the finally clears it even if
		// a builder throws, so no scene object below is made with it set.
		Engine.CreatingPrefabs = true;
		try
		{
			// Index 0, the bare LoadingView root, becomes the starting overlay further down; the
			// other views are reached by the names their buttons target.
			views = new List<AbstractView> { Root<LoadingView>(), GameView(), MainMenu(), PauseView(), HelpView(), AboutThePrizeView(), AreYouSurePopup(), ErrorPopup(), GameOverView(), ResultsView() };
			// Width and height per kind: the circle is 0.6 by 0.6 and the rod 0.5 by 0.7.
			bacteria = new List<BaseBacteria> { Bacteria<RedBacteria, CircleBacteriaDisplay>("CircleBacteria", 0.6f, 0.6f), Bacteria<GreenBacteria, RodBacteriaDisplay>("RodBacteria", 0.5f, 0.7f) };
			ring = new GameObject("AntibioticRing", typeof(AntibioticRing), typeof(SpriteRenderer));
			ring.GetComponent<SpriteRenderer>().sprite = new Sprite { name = "Ring" };
		}
		finally
		{
			Engine.CreatingPrefabs = false;
		}

		GameObject holder = new GameObject("CameraHolder");
		// The holder has a plain Transform, so Child adds no RectTransform to the camera or to the
		// output renderer.
		Camera camera = Child(holder.transform, "Main Camera", typeof(Camera)).GetComponent<Camera>();
		camera.tag = "MainCamera";
		camera.orthographic = true;
		// A portrait screen 8 units high each way shows the whole dish (radius 4.5) across.
		camera.orthographicSize = 8f;
		// Ten units back along z, so objects at z 0 lie in front of the camera.
		camera.transform.localPosition = new Vector3(0f, 0f, -10f);
		MeshRenderer output = Child(holder.transform, "output", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		output.sharedMaterial = new Material { name = "Output" };
		// The output material starts with _Pause at 0.
		output.sharedMaterial.SetFloat("_Pause", 0f);

		GameObject engine = new GameObject("GameEngine", typeof(GameEngine), typeof(TutorialEngine), typeof(DifficultyManager));
		DifficultyManager difficulty = engine.GetComponent<DifficultyManager>();
		// Each curve is a fresh straight line from (0,0) to (1,1), so difficulty grows in
		// proportion to its input.
		difficulty.SpawnRateCurve = Linear();
		difficulty.EnduranceCurve = Linear();
		difficulty.VirulenceCurve = Linear();
		difficulty.ResistanceCurve = Linear();
		difficulty.ResearchCurve = Linear();
		if (options.ReplayFile != null)
		{
			// The replay is read whole into a TextAsset named after the file without its
			// extension: "runs/first.txt" becomes "first".
			engine.GetComponent<GameEngine>().ReplayFile = new TextAsset(File.ReadAllText(options.ReplayFile)) { name = Path.GetFileNameWithoutExtension(options.ReplayFile) };
		}

		// The manager spawns from these two prefabs.
		new GameObject("BacteriaManager", typeof(BacteriaManager)).GetComponent<BacteriaManager>().BacteriaPrefabs = bacteria;

		SuperBugsAudio audio = new GameObject("SuperBugsAudio", typeof(SuperBugsAudio)).GetComponent<SuperBugsAudio>();
		audio.BGMixer = new AudioMixer { name = "Mixer" };
		audio.BGMixerGroup = new AudioMixerGroup { name = "BG", audioMixer = audio.BGMixer };
		// Both groups route into the one mixer.
		audio.SFXMixerGroup = new AudioMixerGroup { name = "SFX", audioMixer = audio.BGMixer };
		// FadeInLowPass weighs the first snapshot fully, FadeOutLowPass the second.
		audio.AllSnapShots = new AudioMixerSnapshot[] { new AudioMixerSnapshot { name = "LowPass" }, new AudioMixerSnapshot { name = "Normal" } };
		foreach (AudioTrigger trigger in Enum.GetValues(typeof(AudioTrigger)))
		{
			// One clip for every AudioTrigger value, each one second long and named after its
			// trigger, so no trigger is left without a clip.
			audio.Clips.Add(new TriggerClip { Trigger = trigger, Clip = new AudioClip { name = trigger.ToString(), length = 1f } });
		}

		ViewManager viewManager = new GameObject("ViewManager", typeof(RectTransform), typeof(ViewManager)).GetComponent<ViewManager>();
		viewManager.ViewPrefabs = views;
		// The LoadingView from index 0.
		viewManager.StartingOverlay = views[0];

		new GameObject("InputManager", typeof(InputManager));
		DebugEmailer emailer = new GameObject("DebugEmailer", typeof(DebugEmailer)).GetComponent<DebugEmailer>();
		emailer.ScreenshotCamera = camera;
		// Without --mail-server the emailer keeps its own SMTP settings; with one it sends
		// unencrypted to the given host and port.
		if (options.MailHost != null)
		{
			emailer.SmtpHost = options.MailHost;
			emailer.SmtpPort = options.MailPort;
			emailer.SmtpSsl = false;
		}
		new GameObject("TwitterManager", typeof(TwitterManager));
		new GameObject("AchievementManager", typeof(AchievementManager));
		new GameObject("StatTracker", typeof(StatTracker));
		new GameObject("SuperBugsAnalytics", typeof(SuperBugsAnalytics));

		GameColours colours = new GameObject("GameColours", typeof(GameColours)).GetComponent<GameColours>();
		// Six bacteria colours and four antibiotic colours; the graph copies the bacteria list
		// rather than sharing it.
		colours.BacteriaColours = new List<Color> { new Color(0.3f, 0.8f, 0.3f), new Color(0.3f, 0.6f, 1f), new Color(1f, 0.8f, 0.2f), new Color(0.7f, 0.4f, 1f), new Color(1f, 0.5f, 0.2f), new Color(0.2f, 0.9f, 0.9f) };
		colours.GraphBacteriaColours = new List<Color>(colours.BacteriaColours);
		colours.AntibioticColours = new List<Color> { new Color(0.3f, 0.7f, 1f), new Color(0.4f, 1f, 0.6f), new Color(1f, 0.9f, 0.3f), new Color(1f, 0.5f, 0.8f) };
		// Commands.Screen counts a bacterium as resistant when its colour equals this one, so it
		// must differ from every entry in BacteriaColours; otherwise ordinary bacteria would be
		// counted too.
		colours.ResistantColour = colours.GraphResistantColour = new Color(0.9f, 0.1f, 0.1f);
		colours.ResistantBlinkColour = Color.white;

		// The 4.5 radius is the one the camera size is chosen to fit.
		new GameObject("PetriDish", typeof(PetriDish)).GetComponent<PetriDish>().Radius = 4.5f;
		// The ring prefab made under the prefab flag above.
		new GameObject("AntibioticDistribution", typeof(AntibioticDistribution), typeof(AntibioticDisplay)).GetComponent<AntibioticDisplay>().AntibioticRingPrefab = ring;

		DebugMenu menu = new GameObject("DebugMenu", typeof(RectTransform), typeof(DebugMenu)).GetComponent<DebugMenu>();
		// The open/close button sits directly under the menu, outside the panel, so it stays
		// reachable while the panel is closed.
		Button(menu.transform, "OpenCloseButton", null);
		menu.Panel = Child(menu.transform, "Panel");
		foreach (string name in new string[] { "ClearPlayerPrefsButton", "ReloadCMSDataButton", "ClearLogsButton", "CollapseLogsButton" })
		{
			Button(menu.Panel.transform, name, null);
		}
		// global:: picks the game's own Console class, not System.Console.
		Child(menu.Panel.transform, "Console", typeof(global::Console));

		// Made last, so its Awake (which starts the app) runs after every other object's.
		GameObject app = new GameObject("App", typeof(MyAppController), typeof(MyAppServices), typeof(AssetBundleLoader), typeof(MemoryHog));
		MyAppController controller = app.GetComponent<MyAppController>();
		controller.WaitForLoadToShowViews = true;
		// Startup runs these items: services, then colours, then the asset bundle loader, then the
		// memory hog.
		controller.StartupItems = new List<AbstractStartupObject> { app.GetComponent<MyAppServices>(), colours, app.GetComponent<AssetBundleLoader>(), app.GetComponent<MemoryHog>() };
		if (options.Bot)
		{
			// With --bot the tester is added as the last startup item.
			controller.StartupItems.Add(app.AddComponent<BotTester>());
		}
	}

	// ---- views ----

	private static GameView GameView()
	{
		GameView view = Root<GameView>();
		// Commands treats a CanvasGroup with alpha at 0 or below as hidden, so fading FrontUI out
		// removes all the game UI from screen listings and from click.
		Transform ui = Child(view.transform, "FrontUI", typeof(CanvasGroup)).transform;
		Transform bars = Child(ui, "UIBars").transform;

		BarDisplay antibioticBar = Bar<BarDisplay>(bars, "AntibioticBar", "copy_antibioticBarTitle");
		AntibioticNotificationDisplay notification = antibioticBar.gameObject.AddComponent<AntibioticNotificationDisplay>();
		notification.TweenTime = 0.5f;
		notification.HideTime = 0.3f;
		notification.TweenCurve = Linear();
		Variant(Image(Child(antibioticBar.transform, "AntibioticPill").transform, "PillColour"), "ui", "antibiotic_pill");
		Transform discovered = Child(antibioticBar.transform, "NewGenerationDiscovered").transform;
		Image(Child(discovered, "AntibioticPill").transform, "PillColourTint");
		Image(discovered, "NewGenerationColourTint");
		Label(discovered, "NewGenerationText", null);
		Label(discovered, "DiscoveredText", null);

		BacteriaBarDisplay bacteriaBar = Bar<BacteriaBarDisplay>(bars, "BacteriaBar", "copy_bacteriaBarTitle");
		// The "Fill Area/Fill" path is the one the Slider helper builds; renaming either part
		// there makes Find return null here and the build fail.
		bacteriaBar.BarImage = bacteriaBar.Bar.transform.Find("Fill Area/Fill").GetComponent<Image>();
		bacteriaBar.SmallBarImage = bacteriaBar.SmallBar.transform.Find("Fill Area/Fill").GetComponent<Image>();
		bacteriaBar.Skull = Variant(Image(bacteriaBar.transform, "Skull"), "ui", "skull_icon");
		// TakeoverText lives inside the bar slider, and the percentage text inside it.
		Label(Label(bacteriaBar.Bar.transform, "TakeoverText", "UI_takeover").transform, "Percentage", null);

		Transform date = Child(ui, "Date").transform;
		foreach (string name in new string[] { "CurrentMonth", "CurrentYear", "NextResearchPoint", "NextResearchPointMonth" })
		{
			Label(date, name, null);
		}
		Label(date, "NextGeneration", "UI_nextGeneration");
		Image(date, "NextgenIcon");

		// Hint carries its own PopupAnimator, so its content sits at Hint/Canvas/BG like a view's.
		Transform hint = Popup(Child(ui, "Hint", typeof(PopupAnimator)).transform);
		Label(hint, "Text", null);
		Button(hint, "NextButton", "button_continue");

		// Flow targets are view names, and Root names each view after its type, so "PauseView"
		// opens the PauseView root as an overlay.
		Button(ui, "PauseButton", "button_game_pause", ViewOpenType.Open, "PauseView");
		Button(ui, "HelpButton", null, ViewOpenType.Open, "HelpView");
		// The type argument makes the component a NewAntibioticButton, which makes the cast hold;
		// with no target its flow opens nothing by name.
		NewAntibioticButton upgrade = (NewAntibioticButton)Button(ui, "NewAntibioticButton", "copy_upgradeAntibiotic", ViewOpenType.Open, null, typeof(NewAntibioticButton));
		upgrade.CanAnimate = true;
		upgrade.DisableOnClick = true;

		Transform cleared = Child(ui, "BoardClearedFX", typeof(BoardClearedFX)).transform;
		Label(cleared, "ClearedText", "copy_board_cleared");
		Label(cleared, "MonthText", null);
		Child(ui, "EngineFPS", typeof(Text), typeof(EngineFPS));

		Child(view.transform, "Electricity", typeof(MeshRenderer), typeof(Electricity)).GetComponent<MeshRenderer>().sharedMaterial = new Material { name = "Electricity" };
		Child(view.transform, "ElectricityButton", typeof(MeshRenderer), typeof(ElectricityButton)).GetComponent<MeshRenderer>().sharedMaterial = new Material { name = "ElectricityButton" };
		return view;
	}

	private static MainMenu MainMenu()
	{
		MainMenu view = Root<MainMenu>();
		Transform bg = Popup(view.transform);
		Variant(Image(bg, "Logo"), "ui", "logo");
		Label(bg, "Title", "copy_gameTitle");
		Label(bg, "Subtitle", "copy_game_subtitle");
		Label(Label(bg, "YourLongestFuture", "copy_longestSurvival").transform, "Life", null);
		// Start simply closes the main menu overlay.
		Button(bg, "StartButton", "button_mainMenu_start", ViewOpenType.Close, "MainMenu");
		Button(bg, "HelpButton", "button_mainMenu_help", ViewOpenType.Open, "HelpView");
		Button(bg, "AboutButton", "buttons_about", ViewOpenType.Open, "AboutThePrizeView");
		Button(bg, "LeaderBoard", null);
		Button(bg, "Achievements", null);
		Button(bg, "ClearDataButton", null);
		return view;
	}

	private static PauseView PauseView()
	{
		PauseView view = Root<PauseView>();
		Transform bg = Popup(view.transform);
		Label(bg, "Title", "title_pause_menu");
		Child(bg, "SFXToggle", typeof(Toggle));
		Child(bg, "MusicToggle", typeof(Toggle));
		Button(bg, "ResumeButton", "button_pauseView_resume", ViewOpenType.Close, "PauseView");
		Button(bg, "HelpButton", "button_pauseView_help", ViewOpenType.Open, "HelpView");
		Button(bg, "QuitButton", "button_pauseView_quit", ViewOpenType.Open, "AreYouSurePopup");
		Button(bg, "RestartButton", "button_restart");
		return view;
	}

	private static HelpView HelpView()
	{
		// The pages are prefabs of their own: the carousel makes its items from them.
		GameCarouselItem[] pages = new GameCarouselItem[2];
		for (int i = 0; i < pages.Length; i++)
		{
			// Each page is a root object of its own, not a child of the view, made under the
			// prefab flag like the views.
			pages[i] = new GameObject("Page" + (i + 1), typeof(RectTransform), typeof(GameCarouselItem)).GetComponent<GameCarouselItem>();
			// Four help texts per page, capped at seven: page 1 gets help1 to help4, page 2 gets
			// help5 to help7.
			for (int help = i * 4 + 1; help <= Math.Min(i * 4 + 4, 7); help++)
			{
				Label(pages[i].transform, "Help" + help, "help" + help);
			}
		}

		HelpView view = Root<HelpView>();
		Transform bg = Popup(view.transform);
		Label(bg, "Title", "title_help");
		GameCarousel carousel = Child(bg, "Carousel", typeof(GameCarousel)).GetComponent<GameCarousel>();
		carousel.CarouselItems = pages;
		carousel.AnimationEase = Linear();
		CarouselPagination pagination = Child(bg, "Pagination", typeof(CarouselPagination)).GetComponent<CarouselPagination>();
		((RectTransform)pagination.transform).sizeDelta = new Vector2(20f, 20f);
		pagination.Spacing = 10f;
		pagination.Carousel = carousel;
		// The dot is made under the pagination object and used as the prefab for every dot.
		pagination.PaginationPrefab = Child(pagination.transform, "Dot", typeof(PaginationItem)).GetComponent<PaginationItem>();
		pagination.PaginationPrefab.SelectedColor = Color.white;
		pagination.PaginationPrefab.DeselectedColor = new Color(1f, 1f, 1f, 0.4f);
		Button(bg, "NextButton", null);
		Button(bg, "PreviousButton", null);
		Button(bg, "ReplayTutorialButton", "buttons_replayTutorial");
		Button(bg, "CloseButton", "buttons_close", ViewOpenType.Close, "HelpView");
		return view;
	}

	private static AboutThePrizeView AboutThePrizeView()
	{
		AboutThePrizeView view = Root<AboutThePrizeView>();
		Transform bg = Popup(view.transform);
		Label(bg, "Title", "title_about_the_prize");
		Label(bg, "Copy", "copy_aboutThePrize");
		Label(bg, "DevelopedBy", "copy_gameDevelopedBy");
		// A URLButton has no view target; its flow names none.
		Button(bg, "LinkButton", "button_longitudeLink", ViewOpenType.Open, null, typeof(URLButton));
		Button(bg, "CloseButton", "buttons_close", ViewOpenType.Close, "AboutThePrizeView");
		return view;
	}

	private static AreYouSurePopup AreYouSurePopup()
	{
		AreYouSurePopup view = Root<AreYouSurePopup>();
		Transform bg = Popup(view.transform);
		// The code sets this title for the tutorial case, so its text is set here, not swapped.
		Baked(bg, "Title", "title_areYouSure");
		Button(bg, "YesButton", "button_areYouSure_yes", ViewOpenType.Close, "AreYouSurePopup");
		// Yes and No both close the popup; anything more they do is the view code's.
		Button(bg, "NoButton", "button_areYouSure_no", ViewOpenType.Close, "AreYouSurePopup");
		return view;
	}

	private static ErrorPopup ErrorPopup()
	{
		ErrorPopup view = Root<ErrorPopup>();
		Transform bg = Popup(view.transform);
		Label(bg, "Title", "copy_errorTitle");
		// The code fills [SERVICES] in the text it finds, so the text is set here, not swapped.
		Baked(bg, "BodyCopy", "copy_errorMessage");
		PlatformGraphicSwapper platform = Child(bg, "ServiceIcon", typeof(PlatformGraphicSwapper)).GetComponent<PlatformGraphicSwapper>();
		platform.AndroidGraphic = Image(platform.transform, "Android").gameObject;
		// The swapper is given one graphic per platform to choose between.
		platform.iosGraphic = Image(platform.transform, "iOS").gameObject;
		Button(bg, "CloseButton", "buttons_close", ViewOpenType.Close, "ErrorPopup");
		return view;
	}

	private static GameOverView GameOverView()
	{
		GameOverView view = Root<GameOverView>();
		Transform bg = Popup(view.transform);
		Label(bg, "Title", "title_game_over");
		Label(bg, "Copy", "copy_gameOverCopy");
		CMSRandomTextSwapper fact = Child(bg, "ScienceFact", typeof(Text), typeof(CMSRandomTextSwapper)).GetComponent<CMSRandomTextSwapper>();
		fact.RandomStart = "sciencefact01";
		// The fact is picked from the content between these two keys.
		fact.RandomEnd = "scienceFactCount";
		return view;
	}

	private static ResultsView ResultsView()
	{
		ResultsView view = Root<ResultsView>();
		Transform bg = Popup(view.transform);
		Label(bg, "Title", "title_results");
		Label(Label(bg, "ScoreBox", "copy_score_youSurvived").transform, "Date", null);
		Label(Label(bg, "BestScore", "copy_score_best").transform, "Date", null);
		GraphDisplay graph = Child(bg, "Graph", typeof(GraphDisplay)).GetComponent<GraphDisplay>();
		graph.GraphMaterial = new Material { name = "Graph" };
		graph.GraphEase = Linear();
		// Left of the centre by half the box, so the year labels (5 to 600 along the box) fall on the screen.
		((RectTransform)graph.transform).anchoredPosition = new Vector2(-300f, 0f);
		Label(graph.transform, "GraphTitle", "copy_graph_bacteria");
		Label(graph.transform, "GraphTop", "copy_graph_100percent");
		((RectTransform)Child(graph.transform, "GraphBox").transform).sizeDelta = new Vector2(600f, 300f);
		((RectTransform)Child(graph.transform, "MaskReveal").transform).sizeDelta = new Vector2(600f, 300f);
		((RectTransform)Label(graph.transform, "YearsText", null).transform).anchoredPosition = new Vector2(0f, -20f);
		((RectTransform)Image(graph.transform, "AntibioticIcon").transform).anchoredPosition = new Vector2(0f, -40f);
		// Sharing and continuing have no flow target; only Replay closes the results.
		Button(bg, "TwitterButton", "button_shareScore");
		Button(bg, "ReplayButton", "button_replay", ViewOpenType.Close, "ResultsView");
		Button(bg, "ContinueButton", "button_continue");
		return view;
	}

	// ---- other prefabs ----

	private static BaseBacteria Bacteria<TBacteria, TDisplay>(string name, float width, float height) where TBacteria : BaseBacteria where TDisplay : BacteriaDisplay
	{
		// The collider is added here so its radius can be set with the edge radius below.
		GameObject go = new GameObject(name, typeof(TBacteria), typeof(TDisplay), typeof(CircleCollider2D));
		BaseBacteria bacteria = go.GetComponent<BaseBacteria>();
		// Radius counts towards the dish's fill (BacteriaManager.TotalBacteria against maxBacteria).
		bacteria.Radius = AppConfig.DEFAULT_BACTERIA_RADIUS;
		// One value sets both the collider radius and EdgeRadius to 0.3.
		bacteria.EdgeRadius = go.GetComponent<CircleCollider2D>().radius = 0.3f;
		bacteria.Width = width;
		bacteria.Height = height;
		// The display finds its Shape itself the first time, so Shape stays unset here.
		BacteriaDisplay display = go.GetComponent<BacteriaDisplay>();
		display.HealthScaleCurve = Linear();
		display.PopCurve = Linear();
		display.PopTimeRange = new Vector2(0.2f, 0.5f);
		AnimationCurve scale = Linear();
		// Only the two display types used above are handled: any TDisplay that is not a circle
		// display is cast to a rod display.
		if (display is CircleBacteriaDisplay)
		{
			((CircleBacteriaDisplay)display).ScaleCurve = scale;
		}
		else
		{
			((RodBacteriaDisplay)display).ScaleCurve = scale;
		}
		Transform shape = Child(go.transform, "Shape").transform;
		// Shape/Color and Shape/Normal each get a blank sprite named after the prefab, e.g.
		// "CircleBacteriaColor".
		Child(shape, "Color", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = new Sprite { name = name + "Color" };
		GameObject normal = Child(shape, "Normal", typeof(SpriteRenderer));
		normal.GetComponent<SpriteRenderer>().sprite = new Sprite { name = name + "Normal" };
		// The pop effect hangs under Normal and lives half a second.
		Child(normal.transform, "PopFX", typeof(ParticleSystem)).GetComponent<ParticleSystem>().startLifetime = 0.5f;
		return bacteria;
	}

	// ---- helpers ----

	/// <summary>
	/// A view's root: a SuperbugsView animates its popup.
	/// </summary>
	private static T Root<T>() where T : AbstractView
	{
		// The object's name is the type's name, which is what button flow targets and Commands'
		// view titles use.
		GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform), typeof(T));
		// Only views deriving from SuperbugsView get animation and a PopupAnimator; LoadingView
		// and others are left bare.
		SuperbugsView popup = go.GetComponent<SuperbugsView>();
		if (popup != null)
		{
			popup.Animate = true;
			go.AddComponent<PopupAnimator>();
		}
		return go.GetComponent<T>();
	}

	/// <summary>
	/// The parts a PopupAnimator animates: Canvas (a CanvasGroup) and Canvas/BG, which is returned.
	/// </summary>
	private static Transform Popup(Transform root)
	{
		// The returned BG is where every popup view puts its content.
		return Child(Child(root, "Canvas", typeof(CanvasGroup)).transform, "BG").transform;
	}

	/// <summary>
	/// A child with the components; it takes a RectTransform under a RectTransform.
	/// </summary>
	private static GameObject Child(Transform parent, string name, params Type[] components)
	{
		List<Type> types = new List<Type>(components);
		if (parent is RectTransform)
		{
			// The RectTransform goes first in the list; under a plain Transform, as for the camera
			// holder, none is added.
			types.Insert(0, typeof(RectTransform));
		}
		GameObject go = new GameObject(name, types.ToArray());
		// With worldPositionStays false the child keeps the local position, rotation and scale it
		// was made with.
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// A text; with a content key it is swapped in from the content.
	/// </summary>
	private static Text Label(Transform parent, string name, string key)
	{
		GameObject go = Child(parent, name, typeof(Text));
		if (key != null)
		{
			// Without a key the text starts empty and is left for the game's code to fill.
			go.AddComponent<CMSTextSwapper>().ContentID = key;
		}
		return go.GetComponent<Text>();
	}

	/// <summary>
	/// A text set once from the content, as the editor fills a label.
	/// </summary>
	private static Text Baked(Transform parent, string name, string key)
	{
		Text text = Label(parent, name, null);
		// The string is read once, at build time, through the static lookup.
		text.text = CMSProxy.GetLocalisedStringStatic(key);
		return text;
	}

	private static Image Image(Transform parent, string name)
	{
		Image image = Child(parent, name, typeof(Image)).GetComponent<Image>();
		// Each image gets a blank sprite named after its object.
		image.sprite = new Sprite { name = name };
		return image;
	}

	/// <summary>
	/// The image's sprite comes from the chosen variant of the asset bundle.
	/// </summary>
	private static T Variant<T>(T graphic, string bundle, string asset) where T : Component
	{
		VariantSpriteSwapper swapper = graphic.gameObject.AddComponent<VariantSpriteSwapper>();
		swapper.AssetBundleName = bundle;
		swapper.AssetName = asset;
		return graphic;
	}

	/// <summary>
	/// A button whose flow opens or closes the target view as an overlay; with a content key it
	/// has a label.
	/// </summary>
	private static AbstractButton Button(Transform parent, string name, string key, ViewOpenType flow = ViewOpenType.Open, string target = null, Type type = null)
	{
		// A given type must derive from AbstractButton for the cast; the default is the
		// scaffolding's UGUI button.
		AbstractButton button = (AbstractButton)Child(parent, name).AddComponent(type ?? typeof(ScaffoldingUGUIButton));
		button.FlowTarget = target;
		button.FlowOpenOrClose = flow;
		// Every flow opens or closes its target as an overlay, never as the main view.
		button.FlowOpenAs = ViewType.Overlay;
		if (key != null)
		{
			// Commands shows a button's first Text child as its label, so this "Label" child is
			// what a screen listing prints beside the button.
			Label(button.transform, "Label", key);
		}
		return button;
	}

	/// <summary>
	/// A bar display with its title and its Bar and SmallBar sliders (0 to 100), each with a fill.
	/// </summary>
	private static T Bar<T>(Transform parent, string name, string key) where T : BarDisplay
	{
		T bar = Child(parent, name, typeof(T)).GetComponent<T>();
		// The cast needs the bar under a RectTransform parent, as all the bars here are.
		bar.Rect = (RectTransform)bar.transform;
		Label(bar.transform, "Title", key);
		bar.Bar = Slider(bar.transform, "Bar");
		bar.SmallBar = Slider(bar.transform, "SmallBar");
		return bar;
	}

	private static Slider Slider(Transform parent, string name)
	{
		Slider slider = Child(parent, name, typeof(Slider)).GetComponent<Slider>();
		// The range runs from the default minimum of 0 up to 100.
		slider.maxValue = 100f;
		Image(Child(slider.transform, "Fill Area").transform, "Fill");
		return slider;
	}

	private static AnimationCurve Linear()
	{
		// Both keys have slope 1, so the curve is y equals x on 0 to 1: evaluating at 0.25 gives
		// 0.25.
		return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
	}
}
