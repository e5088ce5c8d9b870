using Brararia;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Test player. When AUTO_PLAY is set, it taps randomly during games. It always watches the log
/// and, on an error, sends debug data by email, then reloads the first scene.
/// </summary>
public class BotTester : AbstractStartupObject
{
	bool 						_gameRunning	= false;
	bool						_pressing;
	AntibioticDistribution		_antibiotics;
	PetriDish					_petridish;

	public override void Setup ( Brararia.BaseAppController controller )
	{
		base.Setup( controller );
		if( AppConfig.AUTO_PLAY )
		{
			Services.Engine.EventGameStarted 	+= HandleGameStarted;
			Services.Engine.EventGameOver 		+= HandleGameOver;
		}
		// Only the main-thread log callback is hooked: the threaded one also reports main-thread
		// lines, and runs the handler off the main thread for the rest.
		Application.logMessageReceived 		 += HandleLog;
		SetupComplete();
	}

	void HandleGameOver()
	{
		_gameRunning	= false;
		if( _antibiotics != null )
			_antibiotics.InputReleased();
		_pressing		= false;
		// Stopping by string name only works because the coroutine was also started by string
		// name.
		StopCoroutine( "BotInput" );
	}

	void HandleGameStarted ()
	{
		_antibiotics	= FindObjectOfType<AntibioticDistribution>();
		_petridish		= FindObjectOfType<PetriDish>();
		_gameRunning	= true;
		StartCoroutine( "BotInput" );
	}

	void HandleLog(string logString, string stackTrace, LogType type)
	{
		// Only errors, exceptions and failed asserts count; warnings and plain logs are ignored.
		if( type == LogType.Exception || type == LogType.Error || type == LogType.Assert )
		{
			HandleGameOver();
			Services.Engine.EmailDebugData( EmailSent );
		}
	}

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Transform nullObj = transform.FindChild("NULL");
            nullObj.position = Vector3.zero;
        }
    }

    void EmailSent()
	{
		SceneManager.LoadScene( 0 );
	}

	/// <summary>
	/// Alternates press and release with random gaps of 0.2 to 1 second each, and stops once game
	/// over clears _gameRunning.
	/// </summary>
	IEnumerator BotInput()
	{
		while( _gameRunning )
		{
			if( _pressing )
			{
				yield return new WaitForSeconds( Random.Range(0.2f, 1.0f ) );
				_antibiotics.InputReleased();
				_pressing	= false;
			}
			if( !_pressing )
			{
				yield return new WaitForSeconds( Random.Range(0.2f, 1.0f ) );
				_antibiotics.InputPressed( GetPoint(), 0.0f );
				_pressing	= true;
			}
		}

	}

	/// <summary>
	/// Picks a random point for the bot to press, using a random angle and a radius taken as the
	/// dish radius times the square root of a random value, so points spread evenly over the dish.
	/// </summary>
	Vector2 GetPoint()
	{
		Vector2 returnPoint		= Vector2.zero;

		//taken from http://mathworld.wolfram.com/DiskPointPicking.html
		float randAngle			= 0.0f;
		float randRadius		= 0.0f;
		float x					= 0.0f;
		float y					= 0.0f;

		randAngle				= Random.Range( 0.0f, 1.0f ) * Mathf.PI * 2.0f;
		randRadius				= Mathf.Sqrt( Random.Range( 0.0f, 1.0f ) ) * _petridish.Radius;

		x 						= randRadius * Mathf.Cos( randAngle );
		y 						= randRadius * Mathf.Sin( randAngle );

		returnPoint				= new Vector2( x, y );

		return returnPoint;
	}

	void OnDestroy()
	{
		Services.Engine.EventGameStarted -= HandleGameStarted;
		Services.Engine.EventGameOver 		-= HandleGameOver;
		Application.logMessageReceived -= HandleLog;
	}
}
