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
		// Added once here, as HelpView adds its own, so one press quits or replays once.
		GetButtonForName("YesButton").AddButtonPressedHandlerNoButton(HandleGameQuit);
	}

	public override void OnShowStart(SObject data)
	{
		base.OnShowStart(data);

		// Null data, as the pause menu's quit sends, is a plain quit.
		_showTutorial = false;
		if (data != null)
		{
			_showTutorial = data.GetBool(SHOW_TUTORIAL);
		}

		// The title is set for both cases, so a quit after a tutorial replay reads as a quit.
		if (_showTutorial)
		{
			_titleText.text = Services.CMS.GetLocalisedString(CMSConstants.ContentKey.title_replayTutorial);
		}
		else
		{
			_titleText.text = Services.CMS.GetLocalisedString(CMSConstants.ContentKey.title_areYouSure);
		}
	}

	public override void OnShowComplete()
	{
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
