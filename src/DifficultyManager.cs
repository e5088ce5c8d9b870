using UnityEngine;
using Brararia;

/// <summary>
/// Maps a time value t onto config min/max ranges through designer curves. At t 1 or below the
/// curve value is used as is.
/// </summary>
public class DifficultyManager : MonoBehaviour {

	public AnimationCurve				SpawnRateCurve;
	public float						SpawnSampleTime;

	public AnimationCurve 				EnduranceCurve;
	public AnimationCurve 				VirulenceCurve;
	public AnimationCurve 				ResistanceCurve;

	public AnimationCurve 				ResearchCurve;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public float GetSpawnValueAtTime( float t )
	{
		float returnVal		= 0.0f; //defualt to lowest difficulty
		float spawnVal		= SpawnRateCurve.Evaluate( t ); //get the difficulty at the given time
		if( t > 1.0f )
		{
			//need to get extra 
			float tAdjust	= t - 1.0f;
			// Beyond t = 1 the curve value is scaled by t, e.g. a value of 0.8 at t = 1.5 becomes
			// 0.8 + 0.8 × 0.5 = 1.2.
			spawnVal		+= spawnVal * tAdjust;
		}
		// Mathf.Lerp clamps its factor to the range 0 to 1, so the extra past 1 cannot push the
		// result above spawnRateMax.
		returnVal			= Mathf.Lerp( Services.Config.spawnRateMin, Services.Config.spawnRateMax, spawnVal );
		return returnVal;
	}

	public float GetVirulenceValueAtTime( float t )
	{
		float returnVal		= 0.0f; //defualt to lowest difficulty
		float value			= VirulenceCurve.Evaluate( t ); //get the difficulty at the given time
		if( t > 1.0f )
		{
			//need to get extra 
			float tAdjust	= t - 1.0f;
			value			+= value * tAdjust;
		}
		returnVal			= Mathf.Lerp( Services.Config.virulenceMin, Services.Config.virulenceMax, value );
		return returnVal;
	}

	public int GetEnduranceValueAtTime( float t )
	{
		int returnVal		= 0; //defualt to lowest difficulty
		float value			= EnduranceCurve.Evaluate( t ); //get the difficulty at the given time
		if( t > 1.0f )
		{
			//need to get extra 
			float tAdjust	= t - 1.0f;
			value			+= value * tAdjust;
		}
		// Rounded to a whole number of endurance.
		returnVal			= Mathf.RoundToInt( Mathf.Lerp( Services.Config.enduranceMin, Services.Config.enduranceMax, value ) );
		return returnVal;
	}

	public int GetNextResearchMilestone( float t )
	{
		int returnVal		= 0; //defualt to lowest difficulty
		float value			= ResearchCurve.Evaluate( t ); //get the difficulty at the given time
		if( t > 1.0f )
		{
			//need to get extra 
			float tAdjust	= t - 1.0f;
			value			+= value * tAdjust;
		}
		// Rounded to a whole number, e.g. a lerp result of 12.5 rounds to the even value 12.
		returnVal			= Mathf.RoundToInt( Mathf.Lerp( Services.Config.researchMin, Services.Config.researchMax, value ) );
		return returnVal;
	}

}
