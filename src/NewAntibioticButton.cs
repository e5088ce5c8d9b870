using Scaffolding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// New antibiotic button.
/// Controls the button that appears to use the new antibiotic
/// </summary>
public class NewAntibioticButton : ScaffoldingUGUIButton
{
	// consts
	const float SIZE = 600f;

	public bool CanAnimate;
	public bool DisableOnClick;

	#region UNITY FUNCTIONS
	/// <summary>
	/// Setup the specified view.
	/// </summary>
	/// <param name="view">View.</param>
	public override void Setup(AbstractView view)
	{
		base.Setup(view);

		Brararia.Services.Engine.EventAntibioticResearched += HandleAntibioticsResearched;
		Brararia.Services.Engine.EventAntibioticsUsed += GameServices_Engine_EventAntibioticsUsed;
		Brararia.Services.Engine.EventGameStarted += HandleGameStarted;
		Brararia.Services.Engine.EventGameStopped += HandleGameStopped;
		Brararia.Services.Engine.EventGameOver += HandleGameOver;

		// Stays hidden after subscribing until an antibiotic is researched.
		gameObject.SetActive(false);
	}

	void HandleGameOver()
	{
		AntibioticsUsed();
	}

	void HandleGameStopped()
	{
		AntibioticsUsed();
	}

	/// <summary>
	/// Ons the event antibiotics used.
	/// </summary>
	/// <param name="animate">If set to <c>true</c> animate.</param>
	void GameServices_Engine_EventAntibioticsUsed(bool animate)
	{
		AntibioticsUsed();
	}
	/// <summary>
	/// Handles the game started.
	/// </summary>
	void HandleGameStarted()
	{
		// Each new game starts with the button hidden and not clickable.
		ToggleEnabledInput(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Handles the antibiotics researched.
	/// </summary>
	private void HandleAntibioticsResearched(bool animate)
	{
		gameObject.SetActive(true);
		ToggleEnabledInput(true);
	}

	/// <summary>
	/// Buttons the pressed.
	/// </summary>
	public override void ButtonPressed()
	{
		base.ButtonPressed();

		// Outside a game the press reports nothing to the engine and leaves the button as it is.
		if (Brararia.Services.Engine.InGame())
		{
			Brararia.Services.Engine.UsedAntibioticUpgrade(true);
			AntibioticsUsed();
		}
	}

	/// <summary>
	/// Antibiotics the used.
	/// </summary>
	void AntibioticsUsed()
	{
		// Input is always disabled. The object itself is hidden only when DisableOnClick is set.
		ToggleEnabledInput(false);

		if (DisableOnClick)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public override void OnDestroy()
	{
		// Must remove every handler added in Setup, so the engine never calls into a destroyed
		// button.
		Brararia.Services.Engine.EventAntibioticResearched -= HandleAntibioticsResearched;
		Brararia.Services.Engine.EventAntibioticsUsed -= GameServices_Engine_EventAntibioticsUsed;
		Brararia.Services.Engine.EventGameStarted -= HandleGameStarted;
		Brararia.Services.Engine.EventGameStopped -= HandleGameStopped;
		Brararia.Services.Engine.EventGameOver -= HandleGameOver;

		base.OnDestroy();
	}
	#endregion
}
