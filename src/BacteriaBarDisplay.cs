using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BacteriaBarDisplay : BarDisplay
{
	public Image BarImage;
	public Image SmallBarImage;
	public Image Skull;

	private Text _takerOverPercentText;
	private bool _animating;
	
	private bool _animatingTierOne;
	private bool _animatingTierTwo;
	private bool _animatingTierThree;

	private void Start()
	{
		_takerOverPercentText = transform.FindChild ("Bar/TakeoverText/Percentage").GetComponent<Text>();
		#if !UNITY_EDITOR
		Brararia.Services.Engine.EventGameOver += HandleGameOver;
		Brararia.Services.Engine.EventGameStarted += HandleGameStarted;
		#endif
	}

	private void HandleGameStarted ()
	{
		StopAnimatingBar ();
	}

	private void HandleGameOver ()
	{
		StopAnimatingBar ();
	}

	public override void Update ()
	{
		base.Update ();
		if (Application.isPlaying) {
			_takerOverPercentText.text = Percent + "%";
			if (Percent >= Brararia.Services.Config.percentAtWhichToFlashBacteriaBarTierThree) {
				if (_animatingTierTwo && ! _animatingTierThree) {
					_animatingTierOne = false;
					_animatingTierTwo = false;
					_animatingTierThree = true;
					AnimateBar (Brararia.Services.Config.flashSpeedTierThree);
				}
			} else if (Percent >= Brararia.Services.Config.percentAtWhichToFlashBacteriaBarTierTwo) {
				if (_animatingTierOne && !_animatingTierTwo) {
					Brararia.Services.Audio.IncreaseBackgroundInensity();
					_animatingTierOne = false;
					_animatingTierTwo = true;
					_animatingTierThree = false;
					AnimateBar (Brararia.Services.Config.flashSpeedTierTwo);
				}
			} else if (Percent >= Brararia.Services.Config.percentAtWhichToFlashBacteriaBarTierOne) {
				if(!_animatingTierOne)
				{
					// From any layer, down from a higher tier or up from below, tier one plays the first layer.
					Brararia.Services.Audio.ResetBackgroundInensity();
					Brararia.Services.Audio.IncreaseBackgroundInensity();
					_animatingTierOne = true;
					_animatingTierTwo = false;
					_animatingTierThree = false;
					AnimateBar ( Brararia.Services.Config.flashSpeedTierOne );
				}
			} else {
				if(_animatingTierOne || _animatingTierTwo || _animatingTierThree)
				{
					Brararia.Services.Audio.ResetBackgroundInensity();
					_animatingTierOne = false;
					_animatingTierTwo = false;
					_animatingTierThree = false;
					StopAnimatingBar();
				}
			}
		}
	}

	private void AnimateBar ( float speed )
	{
		BarImage.DOKill ();
		SmallBarImage.DOKill ();
		Skull.DOKill ();

		BarImage.color = Color.white;
		SmallBarImage.color = Color.white;
		Skull.color = Color.white;

		BarImage.DOColor ( Brararia.Services.Colours.ResistantColour, speed ).SetEase (Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
		SmallBarImage.DOColor ( Brararia.Services.Colours.ResistantColour, speed ).SetEase (Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
		Skull.DOColor ( Brararia.Services.Colours.ResistantColour, speed ).SetEase (Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
	}

	private void StopAnimatingBar ()
	{
		BarImage.DOKill ();
		SmallBarImage.DOKill ();
		Skull.DOKill ();

		BarImage.DOColor ( Color.white, 0.2f ).SetEase (Ease.InOutQuad);
		SmallBarImage.DOColor ( Color.white, 0.2f ).SetEase (Ease.InOutQuad);
		Skull.DOColor ( Color.white, 0.2f ).SetEase (Ease.InOutQuad);
	}

	private void OnDestroy()
	{
		#if !UNITY_EDITOR
		Brararia.Services.Engine.EventGameOver -= HandleGameOver;
		Brararia.Services.Engine.EventGameStarted -= HandleGameStarted;
		#endif
	}
}
