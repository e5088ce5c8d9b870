/*
 * Drives the visuals of one bacterium from events raised by its BaseBacteria. Setup subscribes to
 * those events, which set resistance and damage flags; the per-frame update turns the flags into
 * jitter, colour blinking and swelling. Destroy unsubscribes from every event, then either plays a
 * particle death and reports back after the particles' lifetime, or reports back at once.
 * Subclasses can override the virtual hooks for shape creation, cloning and pausing.
 */
using UnityEngine;
using DG.Tweening;
using MeshTools;

public class BacteriaDeathObject
{

    public BaseBacteria b;
    public bool notify;
    public bool playSound;
}

public class BacteriaDisplay : ManagedMonoBehaviour{
	
    [HideInInspector]
    public float Radius;
	
	public Transform Shape;
	
	public Material BaseMaterial;
	public Material DeathMaterial;
	
	public Vector2 DeathEffectOffset;

	public AnimationCurve HealthScaleCurve;

    public AnimationCurve PopCurve;
	public Vector2 PopTimeRange;
	
	protected BaseBacteria _bacteria;
	protected Shape _bacteriaShape;
	
	protected bool _destroying;
	protected bool _animating;
	protected bool _resistant;
	protected bool _beingDamaged;
	
	protected SpriteRenderer _sprite;
    protected SpriteRenderer _normalSprite;
	
	private Color _cachedColor;

    private ParticleSystem _particleEffect;


    protected Vector3 _localScale = Vector3.one;

    public override void Setup(params Object[] args)
    {
        _bacteria = args[0] as BaseBacteria;
        _bacteria.EventDisplayShake += Shake;
        _bacteria.EventDisplayUpdateLoop += UpdateLoop;
        _bacteria.EventDisplayDestroy += Destroy;
        _bacteria.EventDisplayBacteriaResistant += BacteriaBecameResistant;
        _bacteria.EventDisplayBacteriaNonResistant += BacteriaBecameNonResistant;
        _bacteria.EventDisplayCloned += SpawnFrom;
        _bacteria.EventDisplayBacteriaDamaged += BacteriaDamaged;
        _bacteria.EventDisplayPaused += PauseGame;
        _bacteria.EventDisplayUnpaused += UnPauseGame;

        _normalSprite = transform.FindChild("Shape/Normal").GetComponent<SpriteRenderer>();

        _particleEffect = transform.FindChild("Shape/Normal/PopFX").GetComponent<ParticleSystem>();

        _destroying = false;
        
        // A bacterium that is already resistant when this display is set up starts blinking
        // straight away.
        if (_bacteria.IsResistant())
        {
            BacteriaBecameResistant();
        }
        
        CreateBacteriaShape();
    }


    void _bacteria_EventDisplayBacteriaKilled()
    {
        _particleEffect.Play();
        // DisplayFinishedKill is deferred until the particles have lived out their start lifetime,
        // so the bacterium is told only after the effect has played.
        Invoke("DeathAnimationComplete", _particleEffect.startLifetime);

        

        // The outer sprite is doubled while the normal sprite is hidden by scaling it to zero.
        _sprite.transform.localScale = _localScale * 2.0f;
        _normalSprite.transform.localScale = Vector2.zero;
    }

    void DeathAnimationComplete()
    {
        _bacteria.DisplayFinishedKill();
    }

    void BacteriaDamaged()
    {
        _beingDamaged = true;
    }
	
	public virtual void BacteriaBecameResistant(){
		_resistant = true;
	}
	
	public virtual void BacteriaBecameNonResistant(){
		_resistant = false;
		_sprite.color = _bacteria.BacteriaColor;
	}
	
	public virtual void CreateBacteriaShape(){
        _sprite.transform.localScale = _normalSprite.transform.localScale = _localScale;
	}
	
	public virtual void SpawnFrom(){
	}
	
	public virtual void PauseGame(){
		
	}
	
	public virtual void UnPauseGame(){
		
	}
	
	public override void UpdateLoop(){
		base.UpdateLoop();
		
		if(_resistant && !_animating){
			Vector3 newPos = (Vector3)_bacteria.Position;
			// Resistant bacteria jitter up to 0.04 units around their logical position each frame,
			// keeping the shape's current z.
			newPos += Random.insideUnitSphere * 0.04f;
			
			newPos.z = Shape.position.z;
			
			Shape.position = newPos;
		}
		if(_resistant){
			// PingPong ramps 0 to 1 over one second and back, blending between a colour halfway
			// toward the blink colour and the bacterium's own colour.
			float time = Mathf.PingPong(Time.time * 1.0f, 1.0f);
			Color standard = Color.Lerp(Brararia.Services.Colours.ResistantBlinkColour, _bacteria.BacteriaColor, 0.5f);
			_sprite.color = Color.Lerp(standard, _bacteria.BacteriaColor, time);
		}
		
		if(_beingDamaged && !_animating){
			Vector3 newPos = (Vector3)_bacteria.Position;
			newPos += Random.insideUnitSphere * 0.05f;
			
			newPos.z = Shape.position.z;
			
			Shape.position = newPos;
			
			// Health is read on a 0-100 scale: the damage fraction (100 - Health) / 100 goes
			// through the curve, and half the result is added to the base scale. For example,
			// Health 40 evaluates curve(0.6), and a curve value of 1 adds 0.5.
			float newScale = _localScale.x + (HealthScaleCurve.Evaluate((100f - _bacteria.Health)/100f) * 0.5f);
			_sprite.transform.localScale = _normalSprite.transform.localScale = new Vector3(newScale, newScale, newScale);	
		}
		
		// Cleared every frame, so jitter and swelling happen only on frames that follow a damage
		// event.
		_beingDamaged = false;
	}
	
	public virtual void Shake(){
		if(!_destroying){
			Shape.DOShakePosition(0.5f, new Vector3(0.02f, 0.02f, 0.0f), 10, 90, false);
		}
	}
	
	public void Destroy(bool notify, bool playsound){
		_resistant = false;
		_beingDamaged = false;
		_destroying = true;

        _bacteria.EventDisplayShake -= Shake;
        _bacteria.EventDisplayUpdateLoop -= UpdateLoop;
        _bacteria.EventDisplayDestroy -= Destroy;
        _bacteria.EventDisplayBacteriaResistant -= BacteriaBecameResistant;
        _bacteria.EventDisplayBacteriaNonResistant -= BacteriaBecameNonResistant;
        _bacteria.EventDisplayCloned -= SpawnFrom;
        _bacteria.EventDisplayBacteriaDamaged -= BacteriaDamaged;
        _bacteria.EventDisplayPaused -= PauseGame;
        _bacteria.EventDisplayUnpaused -= UnPauseGame;
        base.Destroy();

        // Only a kill that both notifies and plays sound gets the death animation; any other
        // combination finishes immediately.
        if (notify && playsound)
        {
            _bacteria_EventDisplayBacteriaKilled();
        }
        else
        {
            DeathAnimationComplete();
        }
	}
}
