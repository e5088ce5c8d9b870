/*
 * Models one bacterium on a petri dish, which is managed by a BacteriaManager passed to Setup. It
 * keeps its health, its resistance and a padded bounding rectangle. It also keeps a ring of grow
 * points where new bacteria may spawn. Callers narrow those points with neighbour rectangles and
 * the dish edge, then take them one at a time. Resistance rises by random rolls from antibiotics,
 * inherent chance and resistant neighbours of another type. Visual changes are not drawn here but
 * raised as events for an attached BacteriaDisplay, and removal finishes through a callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MeshTools;

public class BaseBacteria:ManagedMonoBehaviour {
	
	[HideInInspector]
	public int PrefabID;
	[HideInInspector]
	public int TypeID;
	[HideInInspector]
	public int ID;
	[HideInInspector]
	public Rect Rectangle;
	[HideInInspector]
	public Vector2 Position;
	[HideInInspector]
	public Vector2 SpawnPosition;
	[HideInInspector]
	public Vector3 SpawnRotation;
	[HideInInspector]
	public int Resistance = 0;

	[HideInInspector]
	public int Health = 100;

	[HideInInspector]
	public BacteriaDisplay Display;
	
	public delegate void BacteriaDisplayEvent();
	public event BacteriaDisplayEvent EventDisplayUpdateLoop;
	public event BacteriaDisplayEvent EventDisplayShake;
	public event BacteriaDisplayEvent EventDisplayBacteriaResistant;
	public event BacteriaDisplayEvent EventDisplayBacteriaNonResistant;
	public event BacteriaDisplayEvent EventDisplayBacteriaDamaged;
	public event BacteriaDisplayEvent EventDisplayCloned;
	public event BacteriaDisplayEvent EventDisplayPaused;
	public event BacteriaDisplayEvent EventDisplayUnpaused;

	public delegate void BacteriaDisplayNotifyEvent(bool notify, bool playSound);
	public event BacteriaDisplayNotifyEvent EventDisplayDestroy;
	
	/// <summary>
	/// Taken from args[0] on the first Setup only and kept when the object is set up again.
	/// </summary>
	private BacteriaManager _manager;
	private List<Vector2> _growPoints;
	/// <summary>
	/// Holds the full ring of points so ResetGrowPoints can restore points that were taken or
	/// culled.
	/// </summary>
	private List<Vector2> _growPointsReference;
	/// <summary>
	/// Neighbours of a different TypeID whose rectangles cover one of this bacterium's grow points;
	/// resistant ones can pass on resistance.
	/// </summary>
	private List<BaseBacteria> _bacteriaInRange;
	private System.Random _updateRand;
	private System.Random _reduceRand;
	private System.Random _growPointsRand;
	private System.Random _healRand;
	private bool _blockResitance = false;

	private Action<BaseBacteria, bool> _callback;
	private bool _notify;

	private bool _sentResistance;
	private bool _sentNonResistance;
	
	public Color BacteriaColor = Color.white;
	public Color OriginalColor = Color.white;

	[Header("Actual radius of shape, usually the height")]
	public float Radius = 0.3f;
	
	[Header("Radius used to detect if its near the edge")]
	public float EdgeRadius = 0.3f;

	[Header("Shape width, you can see this clearly with debug mode on")]
	public float Width = 0.6f;

	[Header("Shape height, you can see this clearly with debug mode on")]
	public float Height = 0.6f;

	[Header("by default this is 0.5f. It sets how far away from the center each spawn point is.")]
	public float RadiusOffset = 0.5f;

	[Header("How many spawn points this shape has")]
	public int PositionSegments = 5;
	
	public override void Setup (params UnityEngine.Object[] args){

		if (_manager == null) {
			_manager = args [0] as BacteriaManager;
			_bacteriaInRange = new List<BaseBacteria> ();
		}
	
		// The four generators are reseeded on every Setup so that each use draws its own
		// independent sequence.
		_updateRand = new System.Random(Brararia.Services.Engine.GetRandomSeed());
		_reduceRand = new System.Random (Brararia.Services.Engine.GetRandomSeed ());
		_growPointsRand = new System.Random (Brararia.Services.Engine.GetRandomSeed ());
		_healRand = new System.Random (Brararia.Services.Engine.GetRandomSeed ());

		// Pads the shape by 0.05 on each side; with Position (0,0) and a 0.6 by 0.6 shape the
		// rectangle spans -0.35 to 0.35 on both axes.
		Rectangle = new Rect(Position.x-(Width*0.5f)-0.05f, Position.y-(Height*0.5f) - 0.05f, Width+0.1f, Height+0.1f);

		_blockResitance = false;
		
		SetAllPointsToGrowBacteriaFrom();
		// Called without notify, so a bacterium that starts fully resistant never reports to the
		// manager.
		CheckIfResistant();
	}
	
	private void SetAllPointsToGrowBacteriaFrom(){
		_growPoints = new List<Vector2>();
		_growPointsReference = new List<Vector2> ();
		
		int numb = PositionSegments;
		// Integer division: 5 segments give 72 degrees, so points sit at 0, 72, 144, 216 and 288
		// degrees.
		int degrees = 360 / numb;
		
		float rotateDegrees = 0.0f;
		
		for (int i=0;i<numb;i++){
		
			// Sin drives x and cos drives y, so the first point lies straight above the centre;
			// with Width 0.6 and RadiusOffset 0.5 it is offset by 0.3.
			Vector2 point = new Vector2(Position.x + (Width*RadiusOffset*Mathf.Sin(rotateDegrees * (Mathf.PI/180))), Position.y + (Height*RadiusOffset*Mathf.Cos(rotateDegrees * (Mathf.PI/180))));
			_growPoints.Add(point);
			_growPointsReference.Add(point);
			rotateDegrees += degrees;
		}
	}
	
	public bool CanGrowBacteria(){
		return (_growPoints.Count>0);
	}
	
	/// <summary>
	/// Picks a random remaining point and removes it so it is not used twice; returns Vector2.zero
	/// when none are left, so check CanGrowBacteria first.
	/// </summary>
	public Vector2 GetPointToGrowNewBacteriaFrom(){
		Vector2 point = Vector2.zero;
		
		lock (_growPoints) {
			if(_growPoints.Count > 0){
				int index = _growPointsRand.Next(0, _growPoints.Count);	
				point = _growPoints[index];
				_growPoints.Remove(point);
			}
		}
		
		return point;
	}
	
	public void ResetGrowPoints(){
		lock (_bacteriaInRange)
		{
			_bacteriaInRange = new List<BaseBacteria>();
		}
		
		lock (_growPoints)
		{
			// Re-adds only the reference points that are missing, so no point appears twice.
			for (int i = _growPointsReference.Count - 1; i > -1; i--){
				if(_growPoints.Contains(_growPointsReference[i]) == false){
					_growPoints.Add(_growPointsReference[i]);
				}
			}
		}
	}
	
	public void UpdateGrowPointsWithBacteriaRange(BaseBacteria b){
		lock (_growPoints) {
			for (int i = _growPoints.Count - 1; i > -1; i--) {
				Vector2 point = Vector2.zero;
				point = _growPoints [i];
				
				// A point inside b's rectangle is dropped, and b is recorded as in range once for
				// each such point it covers.
				if (this.Overlaps (point, b)) {
					_growPoints.RemoveAt (i);
					lock (_bacteriaInRange) {
						if (b.TypeID != TypeID) {
							_bacteriaInRange.Add (b);
						}
					}
				}
			}
		}
	}
	
	private bool Overlaps(Vector3 point, BaseBacteria b2){
		return (b2.Rectangle.Contains (point));
	}

	public void UpdateGrowPointsWithDistanceToEdge(PetriDish dish){

		lock (_growPoints) {
			for (int i = _growPoints.Count - 1; i > -1; i--) {
				// Multiplication binds first: with dish Radius 4.5 and EdgeRadius 0.3, points
				// farther than 4.17 from the dish centre are removed.
				if (Vector3.Distance (dish.Position, _growPoints [i]) > dish.Radius-EdgeRadius * 1.1f) {
					lock (_growPoints) {
						_growPoints.RemoveAt (i);
					}
				}
			}
		}
	}
	
	public override void UpdateLoop (){

		if (AppConfig.DEBUG_DRAW) {
			List<Vector3> points = new List<Vector3>();

			// Five corners, with the first repeated, close the outline of Rectangle.
			points.Add (new Vector3(Rectangle.x, Rectangle.y,0));
			points.Add (new Vector3(Rectangle.x+Rectangle.width, Rectangle.y,0));
			points.Add (new Vector3(Rectangle.x+Rectangle.width, Rectangle.y+Rectangle.height,0));
			points.Add (new Vector3(Rectangle.x, Rectangle.y+Rectangle.height,0));
			points.Add (new Vector3(Rectangle.x, Rectangle.y,0));

			De.Bug.Draw.Line(BacteriaColor, points, true);

			try{
				for (int i=0;i<_growPoints.Count;i++){
					De.Bug.Draw.Line(Color.white, new List<Vector3> { Position, _growPoints[i]}, true);
				}
			}
			catch{}
		}

		if (AppConfig.DRAW_VISUALS) {
			if (EventDisplayUpdateLoop != null) {
				EventDisplayUpdateLoop ();
			}
		}
		// Runs every loop whatever the draw settings, so non-resistant bacteria regain health
		// steadily.
		Heal ();
	}

	public void SetPaused(bool pause){
		if (pause) {
			if (EventDisplayPaused != null)
				EventDisplayPaused ();
		} else {
			if (EventDisplayUnpaused != null)
				EventDisplayUnpaused ();
		}
	}

	public void BlockResistance(){
		_blockResitance = true;
	}
	
	public void UpdateResistanceChance(){
		if (_blockResitance) 
			return;


		// Fully resistant bacteria skip the rolls entirely.
		if (IsResistant () == false) {
		
			InherantResistance ();

			if (_bacteriaInRange.Count > 0) {
				BaseBacteria _closestBacteria = _bacteriaInRange[0];
				// Only the first maxBacteriaInRangeToAffect entries are checked, and each
				// resistant one gives a separate acquired-resistance roll.
				int max = Mathf.Clamp(_bacteriaInRange.Count, 0, Brararia.Services.Config.maxBacteriaInRangeToAffect);
				for(int i=0;i<max;i++){
					_closestBacteria = _bacteriaInRange[i];
					if(_closestBacteria != null) {
						try{
							if(_closestBacteria.IsResistant() == true){
								TouchingResistantBacteria();
							}
						}
						catch{
							Debug.LogError("Index out of range! "+ transform.name + " at " + i + " is out of range of length " + _bacteriaInRange.Count );
						}
					}
				}
			}
		}
	}
	
	public void NewGrowth(){
		if (AppConfig.DRAW_VISUALS) {
			if (EventDisplayShake != null)
				EventDisplayShake ();
		}
	}

	public void Harm(int damage){
		// Fully resistant bacteria take no damage at all.
		if (Resistance < Brararia.Services.Config.maximumResistance) {
			Health = Health - damage;
			
			if (EventDisplayBacteriaDamaged != null)
				EventDisplayBacteriaDamaged();
			
			CheckHealthStatus();
		}
	}
	
	private void Heal(){
		if (IsResistant () == false) {
			// System.Random.Next excludes its upper bound, so the gain ranges from the min up to
			// max minus one.
			Health = Health + _healRand.Next (Brararia.Services.Config.bacteriaHealRateMin, Brararia.Services.Config.bacteriaHealRateMax);
		}
	}
	
	private void CheckHealthStatus(){
		// Removal goes through the manager, which later triggers Destroy.
		if (Health <= 0)
			_manager.Remove (this, true);
	}
	
	public void BathedInAntibiotics(){
		// Antibiotic and inherent rolls tell the manager when resistance is reached; touching a
		// resistant neighbour does not.
		UpdateResistance (Brararia.Services.Config.selectiveResistanceRate, true);
	}

	public void TouchingResistantBacteria(){
		UpdateResistance(Brararia.Services.Config.acquiredResistanceRate, false);
	}
	
	public void InherantResistance(){
		UpdateResistance (Brararia.Services.Config.inherentResistanceRate, true);
	}
	
	private void UpdateResistance(int percentChance, bool notifyOnResitant){
		if (_blockResitance) 
			return;

		// Values run from 1 to 99; with percentChance 10 only values 1 to 9 pass, which is 9 of
		// the 99.
		int numb = _updateRand.Next (1, 100);
		if (numb < percentChance) {
			Resistance += Brararia.Services.Config.resistanceAmount;
			Resistance = Mathf.Clamp(Resistance, 0, Brararia.Services.Config.maximumResistance);
		}
		
		CheckIfResistant(notifyOnResitant);
	}

	public void ReduceResistance(){
		// Not clamped here, so Resistance can fall below zero.
		Resistance -= _reduceRand.Next(Brararia.Services.Config.minResistanceToRemoveOnNewAntibiotic, Brararia.Services.Config.maxResistanceToRemoveOnNewAntibiotic);
		CheckIfResistant ();
	}
	
	/// <summary>
	/// The two sent flags make each display event fire only when the state flips, not on every
	/// check.
	/// </summary>
	public void CheckIfResistant(bool notifyOnResitant = false){
		
		if (IsResistant ()) {
			BacteriaColor = Brararia.Services.Colours.ResistantColour;
			if (_sentResistance == false) {
				if (EventDisplayBacteriaResistant != null)
					EventDisplayBacteriaResistant ();

				_sentNonResistance = false;
				_sentResistance = true;

				if (notifyOnResitant) {
					_manager.BacteriaBecameResistant ();
				}
			}
		} else {
			BacteriaColor = OriginalColor;
			if(_sentNonResistance == false){
				if (EventDisplayBacteriaNonResistant != null)
					EventDisplayBacteriaNonResistant();
				
				_sentResistance = false;
				_sentNonResistance = true;
			}
		}
	}
	
	public bool IsResistant(){
		// Resistant means exactly at the maximum, not merely above zero.
		return (Resistance == Brararia.Services.Config.maximumResistance);
	}
	
	public void Cloned(){
		if (EventDisplayCloned != null)
			EventDisplayCloned ();
	}
	
	/// <summary>
	/// With visuals on, the callback is stored and only runs when the display calls
	/// DisplayFinishedKill after its animation; without visuals it runs immediately.
	/// </summary>
	public void Destroy(Action<BaseBacteria, bool> callback, bool notify, bool playsound){
		Health = 0;
		Resistance = 0;

		if (AppConfig.DRAW_VISUALS) {
			_callback = callback;
			_notify = notify;
			if (EventDisplayDestroy != null)
				EventDisplayDestroy (notify, playsound);
		} else {
			callback(this, notify);
		}
	}

	/// <summary>
	/// Valid only after a Destroy call made while visuals were on, since that is when the callback
	/// is stored.
	/// </summary>
	public void DisplayFinishedKill(){
		_callback (this, _notify);
	}
}
