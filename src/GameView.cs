/*
 * Runs the in-game screen. Setup finds the petri dish and antibiotic distribution in the scene and
 * sets them up. While not paused, each frame advances the dish and refreshes the bars, the date
 * and the milestone countdown. Engine and tutorial events are subscribed once the view finishes
 * showing and unsubscribed when hiding starts. Pause, help and game over grey the output material
 * and fade in the audio low-pass, then wait for the matching overlay to close before restoring
 * them. Tutorial hint text is swapped only after the popup's out-animation completes.
 */
using UnityEngine;
using System;
using Scaffolding;
using DG.Tweening;
using UnityEngine.UI;

public class GameView : AbstractView {
    private PetriDish _pertriDish;
    private AntibioticDistribution _antibioticDistribution;

    private BarDisplay _antibioticBar;
    private BarDisplay _bacteriaBar;
    private Text _currentMonth;
    private Text _currentYear;
    private Text _nextResearchPointYearText;
    private Text _nextResearchPointMonthText;
    private Image _nextResearchIcon;
    /// <summary>
    /// Local copy of the pause state passed to the engine; it gates every per-frame update in
    /// Update.
    /// </summary>
    private bool _gamePaused;
    /// <summary>
    /// Type of overlay whose closing should unpause the game; set only by the pause and help
    /// buttons.
    /// </summary>
    private Type _currentOverlay;
    private float _framesPerSecond;
    private RectTransform _monthTextRect;

    private CanvasGroup _UICanvasGroup;
    private PopupAnimator _hint;
    private ScaffoldingUGUIButton _hintNextButton;
    private Text _hintText;
    /// <summary>
    /// Counts tutorial hints shown; it is reset to 0 on tutorial start and incremented before each
    /// text lookup, so the first hint uses key "firsttimetip1".
    /// </summary>
    private int _hintID;
    private Transform _cameraHolder;
    private Material _outputMaterial;

    public float UIFadeTime = 0.3f;

    public override void Setup(ViewManagerBase manager) {
        base.Setup(manager);
        _pertriDish = FindObjectOfType<PetriDish>();
        _antibioticDistribution = FindObjectOfType<AntibioticDistribution>();

        _antibioticBar = transform.FindChild("FrontUI/UIBars/AntibioticBar").GetComponent<BarDisplay>();
        _bacteriaBar = transform.FindChild("FrontUI/UIBars/BacteriaBar").GetComponent<BarDisplay>();
        _currentMonth = transform.FindChild("FrontUI/Date/CurrentMonth").GetComponent<Text>();
        _currentYear = transform.FindChild("FrontUI/Date/CurrentYear").GetComponent<Text>();
        _nextResearchPointYearText = transform.FindChild("FrontUI/Date/NextResearchPoint").GetComponent<Text>();
        _nextResearchPointMonthText = transform.FindChild("FrontUI/Date/NextResearchPointMonth").GetComponent<Text>();
		_monthTextRect = _nextResearchPointMonthText.GetComponent<RectTransform>();

        _nextResearchIcon = transform.FindChild("FrontUI/Date/NextgenIcon").GetComponent<Image>();
        // The dish is set up with no objects, then passed as the only object to the distribution's
        // setup.
        _pertriDish.Setup(new UnityEngine.Object[] {});
        _antibioticDistribution.Setup(new UnityEngine.Object[] {_pertriDish});
        _UICanvasGroup = transform.FindChild("FrontUI").GetComponent<CanvasGroup>();
        _hint = transform.FindChild("FrontUI/Hint").GetComponent<PopupAnimator>();
        // The camera's parent is both the object shaken on antibiotic use and the holder of the
        // "output" mesh. Tweening its shared material affects every renderer that shares it.
        _cameraHolder = Camera.main.transform.parent;
        _outputMaterial = _cameraHolder.FindChild("output").GetComponent<MeshRenderer>().sharedMaterial;

        // The front UI starts fully transparent without a tween and stays so until the
        // game-started event fades it in.
        _hint.Hide();
        HideUI(false);
        _hintText = _hint.transform.FindChild("Canvas/BG/Text").GetComponent<Text>();
        _hintNextButton = GetButtonForName("NextButton") as ScaffoldingUGUIButton;
        _hintNextButton.ToggleEnabledInput(true);
        _hintNextButton.AddButtonPressedHandlerNoButton(NextButtonPressed);
        // The hint stays inactive until the tutorial-started event reactivates it.
        _hint.gameObject.SetActive(false);
    }

    /// <summary>
    /// Game over leaves _currentOverlay untouched. Its closing is handled by the GameOverView
    /// branch of HandleOverlayClosed, which hides the UI instead of unpausing.
    /// </summary>
    void GameServices_Engine_EventGameOver() {
        Brararia.Services.Audio.ResetBackgroundInensity();

        FadeOutAudio();
        FadeBacteriaColourToGreyscale();
        RequestOverlay<GameOverView>();
        ViewManagerBase.OverlayClosed += HandleOverlayClosed;
    }

    public override void OnShowStart(SObject data) {
        base.OnShowStart(data);
    }

    public override void OnShowComplete() {
        base.OnShowComplete();

        GetButtonForName("PauseButton").AddButtonPressedHandlerNoButton(PauseButtonPressed);
        GetButtonForName("HelpButton").AddButtonPressedHandlerNoButton(HelpButtonPressed);
        // Invoke looks the method up by its string name, so renaming ShowMainMenu would stop the
        // menu overlay from appearing after the 0.5 second delay.
        Invoke("ShowMainMenu", 0.5f);
        Brararia.Services.Engine.EventGameOver += GameServices_Engine_EventGameOver;
        Brararia.Services.Engine.EventGameStarted += GameServices_Engine_EventGameStarted;
        Brararia.Services.Engine.EventGameStopped += GameServices_Engine_EventGameStopped;
        Brararia.Services.Engine.EventTutorialStarted += GameServices_Engine_EventTutorialStarted;
        Brararia.Services.Engine.EventAntibioticsUsed += GameServices_Engine_EventAntibioticResearched;
        Brararia.Services.Engine.AddUpdateCallback(_antibioticDistribution.UpdateLoop);
        Brararia.Services.Engine.Tutorial().EventNewTutorialStep += HandleNextTutorialStep;
        Brararia.Services.Engine.Tutorial().EventTutorialEnded += HandleTutorialEnded;
        Brararia.Services.Engine.Tutorial().EventTapAndHoldFailed += HandleTutorialStepFailed;
        Brararia.Services.Engine.EventInputUsed += GameServices_Engine_EventInputUsed;
        Brararia.Services.Audio.PlayBackgroundMusic();
    }

    void GameServices_Engine_EventInputUsed() {
        // After the tutorial's final hint, any input dismisses the popup.
        if (_tutorialEnded) {
            DisableTutorialPopup();
        }
    }

    void GameServices_Engine_EventAntibioticResearched (bool animate) {
        // Shakes the camera holder for 1 second with strength 0.1, vibrato 70, randomness 90 and
        // no snapping.
        _cameraHolder.DOShakePosition (1, 0.1f, 70, 90, false);
    }

    void GameServices_Engine_EventTutorialStarted() {
        _hint.gameObject.SetActive(true);
        _hintID = 0;
    }

    /// <summary>
    /// Runs as the AnimateOut completion callback, so the text changes while the popup is hidden.
    /// With _hintID at 2 it becomes 3 and reads key "firsttimetip3", then fills in the [DATE] and
    /// [MILESTONE] placeholders from the engine.
    /// </summary>
    void ShowNextHint() {
        _hint.AnimateIn(null);
        _hintID++;
        if (_usesButton) {
            _hintNextButton.ToggleEnabledInput(true);
            _hintNextButton.gameObject.SetActive (true);
        } else {
            _hintNextButton.gameObject.SetActive (false);
        }
        _hintText.text = Brararia.Services.CMS.GetLocalisedString("firsttimetip" + _hintID);
        _hintText.text = _hintText.text.Replace ("[DATE]", Brararia.Services.Engine.GetCurrentMonth ());
        _hintText.text = _hintText.text.Replace ("[MILESTONE]", Brararia.Services.Engine.GetNextMilestoneMonth ());
    }

    /// <summary>
    /// Shows the failure text without changing _hintID, so the next regular step continues the
    /// numbering where it left off.
    /// </summary>
    void ShowTutorialFailedText() {
        _hint.AnimateIn(null);
        if (_usesButton) {
            _hintNextButton.ToggleEnabledInput(true);
            _hintNextButton.gameObject.SetActive (true);
        } else {
            _hintNextButton.gameObject.SetActive (false);
        }
        _hintText.text = Brararia.Services.CMS.GetLocalisedString("firsttimetipFailed");
    }

    /// <summary>
    /// Fades the front UI out with a tween and muffles the audio, but does not change the
    /// material's _Pause value.
    /// </summary>
    void GameServices_Engine_EventGameStopped() {
        Brararia.Services.Audio.ResetBackgroundInensity();
        HideUI(true);
        FadeOutAudio();
    }

    void ShowMainMenu() {
        RequestOverlay<MainMenu>();
    }

    void GameServices_Engine_EventGameStarted() {
        FadeBacteriaColourToColour();
        ShowUI();
    }

    bool _usesButton;
    /// <summary>
    /// The flag is stored before AnimateOut, because ShowNextHint and ShowTutorialFailedText read
    /// it only when the callback fires.
    /// </summary>
    void HandleNextTutorialStep(bool usesButton) {
        _usesButton = usesButton;
        _hint.AnimateOut(ShowNextHint);
    }

    void HandleTutorialStepFailed(bool usesButton) {
        _usesButton = usesButton;
        _hint.AnimateOut(ShowTutorialFailedText);
    }

    bool _tutorialEnded;
    /// <summary>
    /// Shows one more hint with the Next button hidden. The flag set afterwards lets the next input
    /// dismiss that hint.
    /// </summary>
    void HandleTutorialEnded(bool usesButton) {
        HandleNextTutorialStep(false);
        _tutorialEnded = true;
    }

    void DisableTutorialPopup() {
        _hint.AnimateOut(null);
    }

    /// <summary>
    /// Unity calls this when the application is suspended or resumed. During a game it requests the
    /// pause overlay and runs the pause-button steps, so closing that overlay unpauses as usual.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if (pause && Brararia.Services.Engine.InGame()) {
            RequestOverlay<PauseView>();
            PauseButtonPressed();
        }
    }

    void PauseButtonPressed() {
        FadeOutAudio();
        FadeBacteriaColourToGreyscale();
        _currentOverlay = typeof(PauseView);
        // HandleOverlayClosed removes this subscription once an overlay of type _currentOverlay
        // closes.
        ViewManagerBase.OverlayClosed += HandleOverlayClosed;
        SetPaused(true);
    }

    void HelpButtonPressed() {
        FadeOutAudio();
        FadeBacteriaColourToGreyscale();
        _currentOverlay = typeof(HelpView);
        ViewManagerBase.OverlayClosed += HandleOverlayClosed;
        SetPaused(true);
    }

    void FadeBacteriaColourToGreyscale() {
        // Tweens the shader float _Pause to 1 over 0.3 seconds. FadeBacteriaColourToColour tweens
        // it back to 0.
        _outputMaterial.DOFloat(1, "_Pause", 0.3f).SetEase (Ease.InOutQuad);
    }

    void FadeBacteriaColourToColour() {
        _outputMaterial.DOFloat(0, "_Pause", 0.3f).SetEase (Ease.InOutQuad);
    }

    void NextButtonPressed() {
        Brararia.Services.Engine.NextTutorialStep();
    }

    /// <summary>
    /// The two checks are independent. A closing overlay of the stored type unpauses and restores
    /// colour, and restores audio only if the engine still reports a game in progress. A closing
    /// GameOverView unsubscribes and fades the UI out.
    /// </summary>
    void HandleOverlayClosed(AbstractView changedView) {
        if (changedView.GetType() == _currentOverlay) {
            ViewManagerBase.OverlayClosed -= HandleOverlayClosed;
            SetPaused(false);
            FadeBacteriaColourToColour();
            if (Brararia.Services.Engine.InGame()) {
                FadeInAudio();
            }
        }

        if (changedView.GetType() == typeof(GameOverView)) {
            ViewManagerBase.OverlayClosed -= HandleOverlayClosed;
            HideUI(true);
        }
    }

    /// <summary>
    /// Audio fades back in by fading the low-pass effect out. FadeOutAudio does the reverse.
    /// </summary>
    void FadeInAudio() {
        Brararia.Services.Audio.FadeOutLowPass();
    }

    void FadeOutAudio() {
        Brararia.Services.Audio.FadeInLowPass();
    }

    void SetPaused(bool paused) {
        Brararia.Services.Engine.SetPaused(paused);
        _gamePaused = paused;
    }

    void Update() {
        if (!_gamePaused) {
            _pertriDish.UpdateLoop();

            // The float cast makes the division fractional; for example, 30 antibiotics with a
            // supply amount of 120 gives 0.25 × 100 = 25.
            _antibioticBar.Percent = Mathf.RoundToInt((float)_antibioticDistribution.AmountOfAntibiotics / Brararia.Services.Config.antibioticSupplyAmount * 100);
            _bacteriaBar.Percent = Brararia.Services.Engine.BacteriaPercent();
            _currentMonth.text = "" + Brararia.Services.Engine.GetCurrentMonthNumber();
            _currentYear.text = "/" + Brararia.Services.Engine.GetCurrentYear();
            var monthsUntilMilestone = Brararia.Services.Engine.GetMonthsUntilMilestone();
            // With months remaining, the month text shows the count in a 200-wide centred box, and
            // the year text shows the unit word. For example, 1 uses month_singular and 3 uses
            // month_plural. The icon and both texts take the next antibiotic's colour.
            if (monthsUntilMilestone > 0) {
				_monthTextRect.sizeDelta = new Vector2(200, _monthTextRect.sizeDelta.y);
				_nextResearchPointMonthText.alignment = TextAnchor.UpperCenter;
                _nextResearchPointMonthText.text = monthsUntilMilestone.ToString();
                _nextResearchPointYearText.text = monthsUntilMilestone == 1 ? Brararia.Services.CMS.GetLocalisedString(CMSConstants.ContentKey.month_singular) : Brararia.Services.CMS.GetLocalisedString(CMSConstants.ContentKey.month_plural);
                Color nextResearch = Brararia.Services.Colours.GetNextAntibioticColour();
				_nextResearchIcon.color = nextResearch;
				_nextResearchPointYearText.color = nextResearch;
				_nextResearchPointMonthText.color = nextResearch;
            } else {
				// At zero or fewer months, the box widens to 450 and is right-aligned to fit the
				// "antibiotics available" copy, and the unit text is cleared.
				_monthTextRect.sizeDelta = new Vector2(450, _monthTextRect.sizeDelta.y);
				_nextResearchPointMonthText.alignment = TextAnchor.UpperRight;
                _nextResearchPointMonthText.text = Brararia.Services.CMS.GetLocalisedString (CMSConstants.ContentKey.copy_antibiotics_available);
				_nextResearchPointYearText.text = string.Empty;
			}
        }
    }

    /// <summary>
    /// Reverses the subscriptions and update callback from OnShowComplete after destroying the dish
    /// and distribution, then calls the base.
    /// </summary>
    public override void OnHideStart() {
        _pertriDish.Destroy();
        _antibioticDistribution.Destroy();
        Brararia.Services.Engine.EventGameOver -= GameServices_Engine_EventGameOver;
        Brararia.Services.Engine.EventGameStarted -= GameServices_Engine_EventGameStarted;
        Brararia.Services.Engine.EventGameStopped -= GameServices_Engine_EventGameStopped;
        Brararia.Services.Engine.EventAntibioticsUsed -= GameServices_Engine_EventAntibioticResearched;
        Brararia.Services.Engine.EventTutorialStarted -= GameServices_Engine_EventTutorialStarted;
        Brararia.Services.Engine.Tutorial().EventNewTutorialStep -= HandleNextTutorialStep;
        Brararia.Services.Engine.Tutorial().EventTutorialEnded -= HandleTutorialEnded;
        Brararia.Services.Engine.Tutorial().EventTapAndHoldFailed -= HandleTutorialStepFailed;
        Brararia.Services.Engine.EventInputUsed -= GameServices_Engine_EventInputUsed;
        Brararia.Services.Engine.RemoveUpdateCallback(_antibioticDistribution.UpdateLoop);
        base.OnHideStart();
    }

    /// <summary>
    /// With animate false the alpha is set immediately, as Setup needs. In either case the hint
    /// object is deactivated.
    /// </summary>
    void HideUI(bool animate = true) {
        if (animate) {
            _UICanvasGroup.DOFade(0, UIFadeTime).SetEase(Ease.InOutQuad);
        } else {
            _UICanvasGroup.alpha = 0;
        }
        _hint.gameObject.SetActive(false);
    }

    void ShowUI() {
        _UICanvasGroup.DOFade(1, UIFadeTime).SetEase(Ease.InOutQuad);
    }

    public override void OnHideComplete() {
        base.OnHideComplete();
    }
}
