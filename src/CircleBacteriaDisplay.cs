/*
 * Draws a round bacterium. The first build looks up the Shape child and its sprite, and later
 * builds reset Radius and recolour the sprite. Each build then grows the shape from zero to full
 * scale with ScaleCurve, unless destruction has begun.
 */
using UnityEngine;
using DG.Tweening;

public class CircleBacteriaDisplay :BacteriaDisplay {

	public AnimationCurve ScaleCurve;
	
	private GameObject _builtShape;
	
	public override void CreateBacteriaShape(){
		if (Shape == null) {
			Shape = transform.FindChild ("Shape");
			_sprite = Shape.FindChild("Color").GetComponent<SpriteRenderer>();
			// The sprite's scale is remembered once, on the first build.
			_localScale = _sprite.transform.localScale;
		} else {
			Radius = 0.0f;
			_sprite.color = _bacteria.BacteriaColor;
		}
		base.CreateBacteriaShape ();
		
		
		Created ();
	}
	
	public override void UpdateLoop (){
		base.UpdateLoop ();
	}
	
	public void Created(){
	
		if (!_destroying) {
				
			_animating = true;
			transform.position = _bacteria.Position;
			Shape.SetParent (transform);

			Shape.localScale = Vector3.zero;
			// _animating stays true until this 0.8 second scale tween completes.
			Shape.DOScale (Vector2.one, 0.8f)
				.SetEase(ScaleCurve)
				.OnComplete(AnimationComplete);
		}
	}
	
	private void AnimationComplete(){
		_animating = false;
	}
	
	public override void Shake (){
		base.Shake ();
	}
	
	public override void Destroy (){
		// Tweens are killed before base teardown so none of them touch the shape afterwards.
		Shape.DOKill ();
		DOTween.Kill (this);
		_destroying = true;
		base.Destroy ();
	}
}
