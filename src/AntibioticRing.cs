/*
 * Animates one antibiotic ring and kills bacteria inside it. While active, its radius eases each
 * frame toward the radius set by Grow, and bacteria inside it are bathed. After
 * ReleaseAntibiotics, a tween shrinks the ring to near zero, bathing on each tween step, and then
 * the ring hands itself back to the display.
 */
using UnityEngine;
using System.Collections.Generic;
using MeshTools;
using DG.Tweening;

public class AntibioticRing : MonoBehaviour {
	
	public float AntibioticInternalRadius;
	public float _antibioticRadius;

	private float _targetRadius;
	
	private Vector2 _antibioticStartPosition;
	
	private Shape _shape;
	private PetriDish _petriDish;
	
	
	private List<Vector2> _points;
	
	private bool _hiding;
	private bool _running;
	
	private BacteriaManager _bacteriaManager;
	private AntibioticDisplay _display;
	
	private SpriteRenderer _sprite;
	
	private int _totalKilled;
	
	public void Setup(AntibioticDisplay display, BacteriaManager manager, Vector2 position){
		_display = display;
		_antibioticStartPosition = position;
		
		transform.localPosition = new Vector3(position.x, position.y, -7.0f);
		transform.localScale = Vector2.zero;
		
		_bacteriaManager = manager;
		
		_sprite = GetComponent<SpriteRenderer>();
		_sprite.color = Brararia.Services.Colours.GetCurrentAntibioticColour();
		
		_running = true;
		_hiding = false;
	}
	
	public void ReleaseAntibiotics(){
		_hiding = true;
		
		DOTween.Kill(this);
		// Shrinks to 0.01 over the configured time with an InQuad ease. Hide runs on completion
		// and returns the ring to the pool through the display.
		DOTween.To(()=> _antibioticRadius, x=> _antibioticRadius = x, 0.01f, Brararia.Services.Config.timeForAntibioticRingToShrink).SetEase(Ease.InQuad).OnComplete(Hide).OnUpdate(BatheBacteria);
	}
	
	private void BatheBacteria(){
		if(_hiding){
			// While shrinking, the bathing radius follows the tweened radius, so the killing area
			// contracts with the visible ring.
			_targetRadius = _antibioticRadius;
		}
		int amountOfBacteriaKilled = _bacteriaManager.BatheBacteriaInRange(_antibioticStartPosition, _targetRadius);
		// The BugBlast achievement is reported on every call while this ring's running total stays
		// above the target.
		_totalKilled += amountOfBacteriaKilled;

        if (_totalKilled > Brararia.Services.Config.achievementBugBlastTarget)
        {
            Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.BugBlast);
        }
	}
	
	public void Hide(){
		DOTween.Kill(this);
		_display.DestroyRing(this);
	}
	
	public void Grow(float radius){
		_targetRadius = radius;
	}
	
	public void UpdateLoop(){
		if(_running){
			if(!_hiding){
				// SmoothStep with t = 0.3 moves about 21.6% of the remaining gap per frame, since
				// 0.3 smoothed gives 0.216. For example, growing from 0 toward 3 gives 0.648 after
				// one frame.
				_antibioticRadius = Mathf.SmoothStep(_antibioticRadius, _targetRadius, 0.3f);
				BatheBacteria();
			}

            //ASSUMES THE PREFAB IS A CIRCLE OF DIAMETER 2.5
            transform.localScale = new Vector3(_antibioticRadius / 2.5f, _antibioticRadius / 2.5f, 0.0f);
		}
	}
}
