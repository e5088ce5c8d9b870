/*
 * Turns a press inside the petri dish into an antibiotic release. While the press is held, a
 * supply counter drains each frame and the ring radius grows with how much has been used since the
 * press. On release the bacteria manager is told, and the counter refills each frame. Input comes
 * either from a single tracked touch via the input service or from the public
 * InputPressed/InputReleased pair, which scripted play can call directly. When recording is on,
 * each press and release is stored as a JSON string for GetInputReplayData, and achievement timers
 * for low and hoarded supply are checked every frame.
 */
using UnityEngine;
using Scaffolding;
using System.Collections.Generic;
using MiniJSON;

public class TouchRecord
{
	public Vector3 Position;
	public bool Released;
	public float Time;
	public float Radius;
}

public class AntibioticDistribution : ManagedMonoBehaviour {

	[HideInInspector]
	public float AntibioticInternalRadius;
	public int AmountOfAntibiotics;

	private PetriDish _petriDish;
    private BacteriaManager _bacteriaManager;
	private InputManager _inputManager;

    private InputTracker _currentTracker;

	private bool _inputHeld;
	private float _antibioticRadius;
	private float _startAntibioticRadius;

	private Vector2 _antibioticStartPosition;
	
	/// <summary>
	/// Set when the supply hits zero mid-hold; growth and draining stop until the press is
	/// released.
	/// </summary>
	private bool _reducingAntibiotics;

	private AntibioticDisplay _display;

    private Dictionary<string, string> _record;

    private float _lastDropTime;
    private bool _achievedLastDrop;
    private float _scrimpTime;
    private bool _achievedScrimp;

    public override void Setup(params Object[] args){
		_petriDish = args[0] as PetriDish;
		
		
		_bacteriaManager = FindObjectOfType<BacteriaManager>();
		_inputManager = Brararia.Services.Input;
		_inputManager.EventPressed += HandleInputPressed;
		_inputManager.EventReleased += HandleInputReleased;
        Brararia.Services.Engine.EventAntibioticsUsed += HandleNewAntibioticsResearched;
		
		Brararia.Services.Engine.EventGameStarted += HandleGameStarted;
        Brararia.Services.Engine.EventGameStopped += HandleGameStopped;

        if (AppConfig.DRAW_VISUALS)
        {
            _display = gameObject.GetComponent<AntibioticDisplay>();
            _display.Setup(_bacteriaManager);
        }

        _record = new Dictionary<string, string>();

		AmountOfAntibiotics = Brararia.Services.Config.antibioticSupplyAmount;
	}

    private void HandleGameStopped()
    {

    }

    private void HandleGameStarted()
    {
        _record = new Dictionary<string, string>();
    }
	
	private void HandleNewAntibioticsResearched(bool animate){
		MaxOutAntibiotics();
	}
	
	private void HandleInputPressed(InputTracker tracker) 
	{
        // Ignores new touches while one is already tracked. It also ignores touches whose start
        // point, converted to world space, lies outside the dish radius.
        if (_currentTracker == null && Brararia.Services.Engine.CanRunInputs())
        {
            _antibioticStartPosition = Camera.main.ScreenToWorldPoint(tracker.StartPosition);
            if (Vector2.Distance(_antibioticStartPosition, _petriDish.Position) < _petriDish.Radius)
            {
                _currentTracker = tracker;
                StartInput();
            }
        }
    }

    private void StartInput()
    {
        InputPressed(_antibioticStartPosition, GetPercentSizeOfAntibiotics());
    }

	/// <summary>
	/// Exposed method to trigger the input, useful for TOD, or other scripted inputs (eg. attract mode)
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="radius">Radius.</param>
	public void InputPressed(Vector2 position, float radius){
        Brararia.Services.Engine.InputUsed();
        _antibioticStartPosition = position;
        if (AppConfig.RECORD_PLAY)
        {
            JSONObject record = new JSONObject(JSONObject.Type.OBJECT);
            record.AddField("x", _antibioticStartPosition.x);
            record.AddField("y", _antibioticStartPosition.y);
            record.AddField("r", 0);
            record.AddField("t", Brararia.Services.Engine.GetCurrentFrame());
            // Keys are the current count as a string, so entries are numbered 0, 1, 2... in order.
            // Here r is 0 for a press and 1 for a release, and t is the engine frame.
            _record.Add(_record.Count.ToString(), record.Print(false));
        }
		
		// Remembers how much of the supply was already used at the press, so growth is measured
		// from this point rather than from zero.
		_startAntibioticRadius = GetPercentSizeOfAntibiotics();

        AntibioticInternalRadius = 0.0f;
        _antibioticRadius = 0.0f;
		
		_inputHeld = true;
		_reducingAntibiotics = false;
		
		if(AppConfig.DRAW_VISUALS){
			Brararia.Services.Engine.ReleasingAntibiotics();
			// Reset must come first: it swaps in a fresh ring, and the start point is then applied
			// to that new ring.
			_display.Reset();
			_display.SetAntibioticsStartPoint(_antibioticStartPosition);
		}
	}
	
	/// <summary>
	/// Returns the used fraction of the supply, because the first line reduces to
	/// AmountOfAntibiotics. For example, a supply of 100 with 75 left gives 1 - 0.75 = 0.25.
	/// </summary>
	private float GetPercentSizeOfAntibiotics(){
		float resistance = Brararia.Services.Config.antibioticSupplyAmount - ((float)Brararia.Services.Config.antibioticSupplyAmount - AmountOfAntibiotics);
		float percentResistance = resistance / Brararia.Services.Config.antibioticSupplyAmount;
		percentResistance = 1.0f - percentResistance;
		
		return percentResistance;
	}
	
	private void HandleInputReleased(InputTracker tracker) 
	{
        if (tracker == _currentTracker)
        {
            InputReleased();
        }
	}

    /// <summary>
    /// Exposed method to trigger the input, useful for TOD, or other scripted inputs (eg. attract mode)
    /// </summary>
    public void InputReleased()
    {
        if (AppConfig.RECORD_PLAY)
        {
            JSONObject record = new JSONObject(JSONObject.Type.OBJECT);
            record.AddField("x", _antibioticStartPosition.x);
            record.AddField("y", _antibioticStartPosition.y);
            record.AddField("r", 1);
            record.AddField("t", Brararia.Services.Engine.GetCurrentFrame());
            _record.Add(_record.Count.ToString(), record.Print(false));
        }
        DisperseAntibiotics();
        ResetInput();
    }
	
	private void DisperseAntibiotics(){
		if(Brararia.Services.Engine.CanRunInputs()){
			_bacteriaManager.Released();
		}
	}
	
	private void ResetInput(){
		_inputHeld = false;
        _currentTracker = null;
		// If the supply already ran out, ReduceAntibiotics has released the ring, so it is not
		// released a second time.
		if(!_reducingAntibiotics){
			if(AppConfig.DRAW_VISUALS){
				_display.ReleaseAntibiotics();
			}
		}
		
		CheckIfShouldKillBacteriaForTutorialTapAndHoldStep();
	}

	private void CheckIfShouldKillBacteriaForTutorialTapAndHoldStep(){
		if(Brararia.Services.Engine.IsForcingTapAndHold()){
			// In the forced tap-and-hold tutorial step, holding until the supply is empty clears
			// the bacteria; releasing early counts as a failure.
			if(AmountOfAntibiotics == 0){
				_bacteriaManager.KillAllBacteriaDuringTutorial();
			} else {
				Brararia.Services.Engine.Tutorial().FailedTapAndHoldStep();
			}
		}
	}
	
	public override void UpdateLoop(){
		if(AppConfig.DRAW_VISUALS){
			_display.UpdateLoop();
		}
		
		if(_inputHeld){
			if(!_reducingAntibiotics){
				if(AmountOfAntibiotics > 0){
				// Radius = start + (max - start) * (used now - used at press). For example, with
				// start 1, max 5, 0.25 used at the press and 0.75 used now: 1 + 4 * 0.5 = 3. On
				// the first held frame the difference is 0, so the ring begins at the start
				// radius.
				_antibioticRadius = Brararia.Services.Config.antibioticStartRadius + (Brararia.Services.Config.antibioticMaxRadius - Brararia.Services.Config.antibioticStartRadius) * (GetPercentSizeOfAntibiotics() - _startAntibioticRadius);
                }
                // Draining happens after the radius is computed, so each frame's radius reflects
                // the supply used before that frame's drain.
                ReduceAntibiotics();
				
				Draw();
			} else {
				//METER IS FULL, WAIT
				
			}
		} else {
			AddToAntibiotics();
		}
		
		//Achievement Checks
        CheckIfLastDropComplete();
        CheckIfScrimpComplete();
	}

    public string GetInputReplayData()
    {
        return Json.Serialize(_record);
    }
	
	private void Draw(){
		
		if(Application.isEditor && AppConfig.DEBUG_DRAW){
			De.Bug.Draw.Circle(Color.white, _antibioticStartPosition, _antibioticRadius, Quaternion.identity, true);
		}
		
		if(AppConfig.DRAW_VISUALS){
			_display.GrowAntibiotics(_antibioticRadius);
		}
	}
	
	private void ReduceAntibiotics(){
		AmountOfAntibiotics -= Brararia.Services.Config.antibioticSupplyReleaseRate;
		// Clamping keeps the counter within 0..supply, so a release rate larger than what is left
		// still lands exactly on 0 and triggers the branch below.
		AmountOfAntibiotics = Mathf.Clamp(AmountOfAntibiotics, 0, Brararia.Services.Config.antibioticSupplyAmount);
		if(AmountOfAntibiotics == 0){
			// Reaching zero ends the hold early: the tutorial check runs now, growth stops, and
			// the ring starts shrinking even though the touch is still down.
			CheckIfShouldKillBacteriaForTutorialTapAndHoldStep();
			_reducingAntibiotics = true;
			if(AppConfig.DRAW_VISUALS){
				_display.ReleaseAntibiotics();
			}
		}
	}
	
	private void AddToAntibiotics(){
		AmountOfAntibiotics += Brararia.Services.Config.antibioticSupplyRefillRate;
		AmountOfAntibiotics = Mathf.Clamp(AmountOfAntibiotics, 0, Brararia.Services.Config.antibioticSupplyAmount);
	}
	
	private void MaxOutAntibiotics(){
		AmountOfAntibiotics = Brararia.Services.Config.antibioticSupplyAmount;
	}

    public override void Destroy()
    {
        if (!Application.isEditor)
        {
            if (AppConfig.DRAW_VISUALS)
            {
                _display.Destroy();
            }
        }

		// These five removals mirror the five subscriptions made in Setup, so none of those
		// callbacks reach this object after Destroy.
		_inputManager.EventPressed -= HandleInputPressed;
		_inputManager.EventReleased -= HandleInputReleased;
		Brararia.Services.Engine.EventAntibioticsUsed -= HandleNewAntibioticsResearched;
		Brararia.Services.Engine.EventGameStarted -= HandleGameStarted;
		Brararia.Services.Engine.EventGameStopped -= HandleGameStopped;
	}

    //Achievement Checks
    void CheckIfLastDropComplete()
    {
        // LastDrop is awarded once the supply has stayed at or below its target for longer than
        // the configured time; any frame above the target restarts the timer.
        if (AmountOfAntibiotics <= Brararia.Services.Config.achievementLastDropTarget)
        {
            // PauseTime is subtracted at both ends, once when the timestamp was stored and again
            // here, so any growth of PauseTime during the interval is not counted.
            if ((Time.realtimeSinceStartup - _lastDropTime) - Brararia.Services.Engine.PauseTime() > Brararia.Services.Config.achievementLastDropTimeTarget && !_achievedLastDrop)
            {
                Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.LastDrop);
                _achievedLastDrop = true;
            }
        }
        else
        {
            _lastDropTime = Time.realtimeSinceStartup - Brararia.Services.Engine.PauseTime();
        }
    }
    void CheckIfScrimpComplete()
    {
        // ScrimpAndSave needs the supply to stay at or above its target but below full for the
        // configured time; a full meter restarts the timer just as a low one does.
        if (AmountOfAntibiotics >= Brararia.Services.Config.achievementScrimpTarget && AmountOfAntibiotics != Brararia.Services.Config.antibioticSupplyAmount)
        {
            if ((Time.realtimeSinceStartup - _scrimpTime) - Brararia.Services.Engine.PauseTime() > Brararia.Services.Config.achievementScrimpTimeTarget && !_achievedScrimp)
            {
                Brararia.Services.Achievements.AddToAchievement(AppConfig.AchievementTypes.ScrimpAndSave);
                _achievedScrimp = true;
            }
        }
        else
        {
            _scrimpTime = Time.realtimeSinceStartup - Brararia.Services.Engine.PauseTime();
        }
    }
}
