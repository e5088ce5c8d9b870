using Brararia;
using Scaffolding;
using UnityEngine;
using UnityEngine.UI;

public class AreYouSurePopup : SuperbugsView
{
	public const string SHOW_TUTORIAL = "ShowTutorial";

	// Not Serialized
	private bool _showTutorial;
	private Text _titleText;

	public AreYouSurePopup()
	{
	}

	public override void Setup(ViewManagerBase manager)
	{
		base.Setup(manager);

		_titleText = transform.FindChild("Canvas/BG/Title").GetComponent<Text>();
	}

	public override void OnShowStart(SObject data)
	{
		base.OnShowStart(data);

		// With null data the flag keeps its previous value, so pass it every time to reset it.
		if (data != null)
		{
			_showTutorial = data.GetBool(SHOW_TUTORIAL);
		}

		// The title is only overwritten for the tutorial case; otherwise it keeps its current
		// text.
		if (_showTutorial)
		{
			_titleText.text = Services.CMS.GetLocalisedString(CMSConstants.ContentKey.title_replayTutorial);
		}
	}

	public override void OnShowComplete()
	{
		GetButtonForName("YesButton").AddButtonPressedHandlerNoButton(HandleGameQuit);
		base.OnShowComplete();
	}

	void HandleGameQuit()
	{
		if (_showTutorial)
		{
			Brararia.Services.Engine.ReplayTutorial();
			this.RequestOverlayClose<HelpView>();
		}
		else
		{
			Brararia.Services.Engine.StopGame(false);
			this.RequestOverlayClose<PauseView>();
			this.RequestOverlay<MainMenu>();
		}
	}

	public override void OnHideStart()
	{
		base.OnHideStart();
	}

	public override void OnHideComplete()
	{
		base.OnHideComplete();
	}
}
