/*
 * Keeps the antibiotic HUD in step with game events. It tints the pill and both bars with the
 * current unused antibiotic colour, and shows or hides a "new generation discovered" panel using
 * DOTween scale and position tweens. Awake must find the child objects before GetGenerationStats
 * records the panel's resting scale and position and parks it hidden, because showing and hiding
 * tween between those two recorded poses. A timed Invoke swaps the panel's text two seconds after
 * it appears, and hiding cancels that swap.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using Brararia;

public class AntibioticNotificationDisplay : MonoBehaviour
{
	/// <summary>
	/// Offset of the hidden pose from the resting pose: a panel resting at (0, 0) hides at (80,
	/// -120).
	/// </summary>
	const float X_OFFSET = 80.0f;
	const float Y_OFFSET = 120.0f;

	public float				TweenTime;
	public float				HideTime;
	public AnimationCurve		TweenCurve;

	Image						PillGraphic;
	Image						AntibioticBar;
	Image						AntibioticBarSmall;

	Image						NewAntibioticPill;
	Image						NewAntibioticBG;
	RectTransform				NewGenerationDiscovered;
	Text						_newGenerationText;
	Text						_discoveredText;
	
	Vector3						_newGenerationScale;
	Vector2						_newGenerationPosition;
	Vector2						_newGenerationOffScreenPosition;

	public void Awake()
	{
		PillGraphic				= transform.FindChild( "AntibioticPill/PillColour" ).GetComponent< Image >();
		AntibioticBar 			= transform.FindChild( "Bar/Fill Area/Fill" ).GetComponent< Image >();
		AntibioticBarSmall 		= transform.FindChild( "SmallBar/Fill Area/Fill" ).GetComponent< Image >();

		NewAntibioticPill		= transform.FindChild( "NewGenerationDiscovered/AntibioticPill/PillColourTint" ).GetComponent< Image >();
		NewAntibioticBG			= transform.FindChild( "NewGenerationDiscovered/NewGenerationColourTint" ).GetComponent< Image >();
		NewGenerationDiscovered	= transform.FindChild( "NewGenerationDiscovered" ).GetComponent< RectTransform >();
		_newGenerationText		= transform.FindChild( "NewGenerationDiscovered/NewGenerationText" ).GetComponent< Text >();
		_discoveredText			= transform.FindChild( "NewGenerationDiscovered/DiscoveredText" ).GetComponent< Text >();

		Services.Engine.EventAntibioticsUsed 		+= HandleAntibioticsUsed;
		Services.Engine.EventAntibioticResearched 	+= HandleAntibioticsResearched;
		Services.Engine.EventGameStarted			+= HandleGameStarted;
		Services.Engine.EventGameOver 				+= HandleGameOver;

		// Must follow the lookups above, because it reads NewGenerationDiscovered's scale and
		// position as laid out in the scene.
		GetGenerationStats();
	}

	void HandleGameOver ()
	{
		HideNewGenerationImage();
	}

	void HandleAntibioticsResearched( bool animate )
	{
		if( animate )
			AnimateNewGenerationImage();
	}

	void GetGenerationStats()
	{
		_newGenerationScale				= NewGenerationDiscovered.transform.localScale;
		_newGenerationPosition			= NewGenerationDiscovered.anchoredPosition;

		_newGenerationOffScreenPosition	= new Vector2( _newGenerationPosition.x + X_OFFSET, _newGenerationPosition.y - Y_OFFSET );

		// Starting at zero scale and off position keeps the panel hidden until the first research
		// animation.
		NewGenerationDiscovered.localScale		= Vector3.zero;
		NewGenerationDiscovered.anchoredPosition	= _newGenerationOffScreenPosition;
	}

	void HandleGameStarted ()
	{
		Services.Colours.ResetAntibioticColours();
		// Passing false reuses the colour refresh and hiding for a fresh game, after the colours
		// have been reset.
		HandleAntibioticsUsed( false );
	}

	void HandleAntibioticsUsed ( bool animate = true)
	{
		Color pillColour		= Services.Colours.GetUnusedAntibioticColor();
		PillGraphic.color 		= pillColour; 
		AntibioticBar.color 	= pillColour; 
		AntibioticBarSmall.color 	= pillColour; 
		HideNewGenerationImage();
	}

	void AnimateNewGenerationImage()
	{
		// Restores the first pair of texts, which an earlier ChangeText may have replaced.
		ResetText();
		NewGenerationDiscovered.DOScale( _newGenerationScale, TweenTime ).SetEase( TweenCurve );
		NewGenerationDiscovered.DOAnchorPos( _newGenerationPosition, TweenTime ).SetEase( TweenCurve );

		Color pillColour		= Services.Colours.GetNextAntibioticColour();
		NewAntibioticPill.color	= pillColour;
		NewAntibioticBG.color	= pillColour;

		// Replaces the texts after two seconds; HideNewGenerationImage cancels this if the panel
		// is hidden first.
		Invoke( "ChangeText", 2.0f );
	}

	void ResetText()
	{
		_newGenerationText.text 		= Services.CMS.GetLocalisedString( CMSConstants.ContentKey.copy_newGenerationTitile );
		_discoveredText.text	 		= Services.CMS.GetLocalisedString( CMSConstants.ContentKey.copy_newGenerationDiscovered );
	}

	void ChangeText()
	{
		_newGenerationText.text 		= Services.CMS.GetLocalisedString( CMSConstants.ContentKey.copy_newGenerationTitile2 );
		_discoveredText.text	 		= Services.CMS.GetLocalisedString( CMSConstants.ContentKey.copy_newGenerationDiscovered2 );
	}

	void HideNewGenerationImage()
	{
		// Cancelling first stops a pending swap from changing the text of a panel that is already
		// shrinking away.
		CancelInvoke( "ChangeText" );
		NewGenerationDiscovered.DOScale( Vector3.zero, HideTime ).SetEase( Ease.InQuad );
		NewGenerationDiscovered.DOAnchorPos( _newGenerationOffScreenPosition, HideTime ).SetEase( Ease.InQuad );
	}

	void OnDestroy()
	{
		// Detaches the four handlers added in Awake, so the engine no longer calls into this
		// destroyed component.
		Services.Engine.EventAntibioticsUsed 		-= HandleAntibioticsUsed;
		Services.Engine.EventGameStarted			-= HandleGameStarted;
		Services.Engine.EventAntibioticResearched 	-= HandleAntibioticsResearched;
		Services.Engine.EventGameOver 				-= HandleGameOver;
	}

}
