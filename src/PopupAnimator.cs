/*
 * Shows or hides a popup by fading a child CanvasGroup and scaling the Canvas/BG child together
 * over Time seconds, and Hide snaps straight to the hidden state without tweening. The stored
 * callback runs when the scale tween finishes.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class PopupAnimator : MonoBehaviour
{
	CanvasGroup _group;
	public Vector2 StartScale = new Vector2(0.8f, 0.8f);
	public float Time = 0.3f;
	Action _callback;
	Transform _bg;
	
	void Awake()
	{
		_group = GetComponentInChildren<CanvasGroup>();
		_bg = transform.FindChild("Canvas/BG");
	}
	
	public void AnimateIn(Action complete)
	{
		_callback = complete;
		_group.DOFade(1, Time).SetEase(Ease.InOutQuad);
		// Only the scale tween reports completion, and both tweens share Time, so they finish
		// together.
		_bg.transform.DOScale(Vector3.one, Time).SetEase(Ease.InOutQuad).OnComplete(AnimationComplete);
	}
	
	public void AnimateOut(Action complete)
	{
		_callback = complete;
		_group.DOFade(0, Time).SetEase(Ease.InOutQuad);
		_bg.transform.DOScale(StartScale, Time).SetEase(Ease.InOutQuad).OnComplete(AnimationComplete);
	}
	
	public void Hide()
	{
		_group.alpha = 0;
		_bg.transform.localScale = StartScale;
	}
	
	void AnimationComplete()
	{
		if(_callback != null)
		{
			_callback();
		}
	}
}
