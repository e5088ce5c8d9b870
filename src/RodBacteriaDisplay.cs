/*
 * Draws a rod-shaped bacterium. The first build records the starting Width and Height, and later
 * builds restore them before colouring the sprite. Each build moves the object from the spawn
 * position to Position over 0.3 seconds. At the same time it scales the shape up from zero and
 * tilts it by a random angle between -30 and 30 degrees.
 */
using UnityEngine;
using DG.Tweening;

public class RodBacteriaDisplay : BacteriaDisplay {
	
	public AnimationCurve ScaleCurve;
	
	public float Height = 0.1f;
	public float Width = 0.1f;
	
	private float _startHeight;
	private float _startWidth;
	
	
	public override void CreateBacteriaShape(){
		

		if (Shape == null) {
			_startHeight = Height;
			_startWidth = Width;
			Shape = transform.FindChild ("Shape");
			_sprite = Shape.FindChild("Color").GetComponent<SpriteRenderer>();
		} else {
			Height = _startHeight;
			Width = _startWidth;
		}
		
		_sprite.color = _bacteria.BacteriaColor;
		
				
		base.CreateBacteriaShape ();
		
		Created ();
	}
	
	public override void UpdateLoop (){
		base.UpdateLoop ();
	}
	
	
	public override void SpawnFrom (){
		// Both tweens drive Width: it first widens to Height over 0.4 seconds, then after a 0.4
		// second delay it bounces back to the starting width.
		DOTween.To (()=>{return Width;}, (x)=>{Width = x;}, Height, 0.4f)
			.OnUpdate(UpdateBacteriaShape)
				.SetEase(Ease.OutQuad);
		DOTween.To (()=>{return Width;}, (x)=>{Width = x;}, _startWidth, 0.5f)
			.OnUpdate(UpdateBacteriaShape)
				.SetDelay(0.4f)
				.SetEase(Ease.OutBounce);
	}
	
	public void Created(){
		UpdateBacteriaShape ();
		_animating = true;
		transform.position = _bacteria.SpawnPosition;
		Shape.localPosition = Vector3.zero;
		Shape.localRotation = Quaternion.Euler (_bacteria.SpawnRotation);

		transform.DOMove (_bacteria.Position, 0.3f)
			.SetEase(Ease.InOutQuad);
		Shape.localScale = Vector3.zero;
		float scaleAmount = 1.0f;
		Shape.DOScale (new Vector3( scaleAmount, scaleAmount, scaleAmount)  , 0.5f).SetEase(ScaleCurve);
		// _animating clears when this 0.3 second rotation ends, even though the 0.5 second scale
		// tween is still running.
		Shape.DOLocalRotate (new Vector3(0, 0, Random.Range(-30, 30)), 0.3f )
			.OnComplete(AnimationComplete)
				.SetEase(Ease.InOutQuad);
	}
	
	private void UpdateBacteriaShape(){
		if (!_destroying) {
		}
	}
	
	private void AnimationComplete(){
		_animating = false;
	}
	
	private void ShapeRebuilt(MeshTools.Shape s){

	}
	
	public override void Shake (){
		base.Shake ();
	}
	
	public override void Destroy (){
		Shape.DOKill ();
		DOTween.Kill (this);
		_destroying = true;
		base.Destroy ();
	}
}
