/*
 * Walks the player through a fixed tutorial sequence. Each step, chosen from TutorialSteps by a
 * switch, spawns or changes bacteria through the GameEngine, blocks or allows input, and raises
 * EventNewTutorialStep. The last step tells the engine the tutorial is done and raises
 * EventTutorialEnded. Setup must supply the engine before StartGame. Steps move on either through
 * outside calls to NextStep or through BacteriKilled once a step's kill target is reached.
 */
using UnityEngine;
using Brararia;

public class TutorialEngine : MonoBehaviour {

	/// <summary>
	/// The order matters: NextStep moves to the value one higher, so reordering or inserting
	/// members changes the sequence.
	/// </summary>
	public enum TutorialSteps
	{
		FirstBacteria,
		UseAntibiotics,
		SecondBacteria,
		BacteriaReproduce,
		BacteriaResistant,	
		ResistanceSpread,	
		NewStrain,	
		ResistanceSpreadsToNewStrain,	
		NewAntibioticResearched,	
		KillBacteria,	
		StartGame
	};

	public delegate void	TutorialEvent(bool usesButton);
	public event			TutorialEvent EventNewTutorialStep;
	public event			TutorialEvent EventTutorialEnded;
	public event			TutorialEvent EventTapAndHoldFailed;

	private TutorialSteps			_currentStep;
	private GameEngine				_engine;

	/// <summary>
	/// Kill target for the current step; 0 until a step that waits for kills sets it.
	/// </summary>
	private int						_bacteriaNeedToKillForStep;
	private int						_bacteriaKilled;

	public void Setup( GameEngine engine )
	{
		_engine				= engine;
		_currentStep		= TutorialSteps.FirstBacteria;
	}

	public void StartGame()
	{
		_bacteriaKilled				= 0;
		_bacteriaNeedToKillForStep	= 0;
		_currentStep				= TutorialSteps.FirstBacteria;
		RunStep();
	}

	public void FailedTapAndHoldStep()
	{
		if( EventTapAndHoldFailed != null )
			EventTapAndHoldFailed( false );
	}

	public void NextStep()
	{
		// The month advances before the step changes. Past StartGame the value lies outside the
		// enum, matches no case, and RunStep does nothing.
		_engine.AdvanceMonth();
		_currentStep	= _currentStep + 1;
		RunStep();
	}

	private void RunStep()
	{
		switch( _currentStep )
		{
		case TutorialSteps.FirstBacteria:
			RunFirstBacteria();
			break;
		case TutorialSteps.UseAntibiotics:
			RunUseAntibitoics();
			break;
		case TutorialSteps.SecondBacteria:
			RunSecondBacteria();
			break;
		case TutorialSteps.BacteriaReproduce:
			RunBacteriaReproduce();
			break;
		case TutorialSteps.BacteriaResistant:
			RunBacteriaResistant();
			break;		
		case TutorialSteps.ResistanceSpread:
			RunResistanceSpread();
			break;		
		case TutorialSteps.NewStrain:
			RunNewStrain();
			break;		
		case TutorialSteps.ResistanceSpreadsToNewStrain:
			RunResistanceSpreadsToNewStrain();
			break;		
		case TutorialSteps.NewAntibioticResearched:
			RunNewAntibioticResearched();
			break;		
		case TutorialSteps.KillBacteria:
			RunKillBacteria();
			break;		
		case TutorialSteps.StartGame:
			RunStartGame();
			break;		
		}
	}

	private void RunFirstBacteria()
	{
		_engine.SpawnBacteriaTutorial( 0, true, Vector2.zero, 0 );
		_engine.BlockInput();
		if( EventNewTutorialStep != null )
			EventNewTutorialStep( true );
	}

	private void RunUseAntibitoics()
	{
		_engine.AllowInput();
		_engine.ForceTapAndHold();
		// Steps that wait on kills set a target and zero the count; steps that don't wait on kills
		// leave both as they were.
		_bacteriaNeedToKillForStep	= 1;
		_bacteriaKilled				= 0;
		if (EventNewTutorialStep != null)
			EventNewTutorialStep(false);
	}

	private void RunSecondBacteria()
	{
		_engine.SpawnBacteriaTutorial( 1, true, Vector2.zero, 0 );
		_engine.BlockInput();
		if( EventNewTutorialStep != null )
			EventNewTutorialStep( true );
	}

	private void RunBacteriaReproduce()
	{
		_engine.SpawnBacteriaTutorial (1, true, Vector2.zero, 90);
		_engine.AllowInput();
		_bacteriaNeedToKillForStep	= 1;
		_bacteriaKilled				= 0;
		if (EventNewTutorialStep != null)
			EventNewTutorialStep(false);
	}

	private void RunBacteriaResistant()
	{
		_engine.BlockInput();
		if( EventNewTutorialStep != null )
			EventNewTutorialStep( true );
	}

	private void RunResistanceSpread()
	{
		_engine.SpawnBacteriaTutorial (1, true, Vector2.zero, 100);
		_engine.SpawnBacteriaTutorial (1, true, Vector2.zero, 100);
		_engine.SpawnBacteriaTutorial (1, true, Vector2.zero, 100);
		_engine.BlockInput();
		if( EventNewTutorialStep != null )
			EventNewTutorialStep( true );
	}

	private void RunNewStrain()
	{
		_engine.SpawnBacteriaTutorial (2, true, new Vector2(-1.0f, 0.0f), 0);
		_engine.SpawnBacteriaTutorial (2, true, Vector2.zero, 0);
		_engine.SpawnBacteriaTutorial (2, true, Vector2.zero, 95);
		_engine.SpawnBacteriaTutorial (2, true, Vector2.zero, 0);
		_engine.BlockInput();
		if( EventNewTutorialStep != null )
			EventNewTutorialStep( true );
	}

	private void RunResistanceSpreadsToNewStrain()
	{
		_engine.SetAllResistant();
		_engine.BlockInput();
		if( EventNewTutorialStep != null )
			EventNewTutorialStep( true );
	}

	private void RunNewAntibioticResearched()
	{
		_engine.TutorialAntibioticsResearched();
		_engine.BlockInput();
		if( EventNewTutorialStep != null )
			EventNewTutorialStep( false );
	}

	private void RunKillBacteria()
	{
		_engine.AllowInput();
		// Eight kills are needed here before the automatic move to StartGame.
		_bacteriaNeedToKillForStep	= 8;
		_bacteriaKilled				= 0;
		if (EventNewTutorialStep != null)
			EventNewTutorialStep(false);
	}

	private void RunStartGame()
	{
		_engine.TutorialCompleted();
		if( EventTutorialEnded != null )
			EventTutorialEnded( true );
	}

	/// <summary>
	/// Counts a kill and, on the kill that exactly meets the target, schedules NextStep one second
	/// later. Only equality is checked, so kills during steps without a new target push the count
	/// past it without triggering. For example, after UseAntibiotics (target 1, count 1), further
	/// kills give 2, 3 and never match.
	/// </summary>
	public void BacteriKilled()
	{
		_bacteriaKilled++;
		if( _bacteriaKilled == _bacteriaNeedToKillForStep )
		{
			Invoke( "NextStep", 1.0f );
		}
	}




}
