/*
 * Pause overlay with sound toggles and a restart button. Mute state is stored per channel under
 * SFXMuted and BGMuted, 0 for on and 1 for off. Setup sets each toggle from it, and the listeners
 * attach only in OnShowComplete, so that first assignment runs no handler. Each change goes to the
 * audio service and is saved at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Scaffolding;
using Brararia;

public class PauseView : SuperbugsView
{
	public static string SFX_MUTED_KEY = "SFXMuted";
	public static string BG_MUTED_KEY = "BGMuted";

	private Toggle _SFXToggle;
	private Toggle _musicToggle;

    public override void Setup(Scaffolding.ViewManagerBase manager)
	{	
		// link up UI
		_SFXToggle = transform.FindChild("Canvas/BG/SFXToggle").GetComponent<Toggle>();
		_musicToggle = transform.FindChild("Canvas/BG/MusicToggle").GetComponent<Toggle>();

		// set toggle values correctly
		_SFXToggle.isOn = (Services.Data.GetInt(SFX_MUTED_KEY) == 0 ? true : false);
		_musicToggle.isOn = (Services.Data.GetInt(BG_MUTED_KEY) == 0 ? true : false);

		base.Setup(manager);

		GetButtonForName("RestartButton").AddButtonPressedHandlerNoButton(RestartGame);
    }
   
    #region ---- HANDLE SHOW / HIDE ----
    
    public override void OnShowStart( SObject data )
    {	 	
        base.OnShowStart(data);
    }
    
    public override void OnShowComplete()
    {
		base.OnShowComplete();

		// Toggle calls can only be made after everything has been initialised because the toggle needs a value to be set
		// via code before the event is hooked up. 
		_SFXToggle.onValueChanged.AddListener(SFXToggled);
		_musicToggle.onValueChanged.AddListener(MusicToggled);
    }
    #endregion
    
    #region ---- BUTTON HANDLERS ----

	private void RestartGame()
	{
		Services.Engine.Restart();
		RequestOverlayClose<PauseView>();
	}

	void SFXToggled(bool toggleState)
	{
		Services.Audio.MuteSFX(toggleState);
		// On stores 0 and off stores 1, matching how Setup reads the value back.
		Services.Data.SetInt(SFX_MUTED_KEY, (toggleState) ? 0 : 1);
		Services.Data.Save();
	}

	void MusicToggled(bool toggleState)
	{
		Services.Audio.MuteMusic(toggleState);
		Services.Data.SetInt(BG_MUTED_KEY, (toggleState) ? 0 : 1);
		Services.Data.Save();
	}
	
    #endregion
    
    #region ---- HANDLE SHOW / HIDE ----
        
    public override void OnHideStart()
    {
        base.OnHideStart();
    }
    
    public override void OnHideComplete()
    {
        base.OnHideComplete();
    }
    
	#endregion
}
