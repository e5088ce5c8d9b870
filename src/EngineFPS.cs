using UnityEngine;
using UnityEngine.UI;
using Brararia;

/// <summary>
/// Shows the average FPS based on the engine's own delta time rather than Unity's frame time.
/// </summary>
public class EngineFPS : MonoBehaviour
{
	Text text;
	// Attach this to a Text to make a frames/second indicator.
	//
	// It calculates frames/second over each updateInterval,
	// so the display does not keep changing wildly.
	//
	// It is also fairly accurate at very low FPS counts (<10).
	// We do this not by simply counting frames per interval, but
	// by accumulating FPS for each frame. This way we end up with
	// correct overall FPS even if the interval renders something like
	// 5.5 frames.
	 
	public float updateInterval = 0.5F;
 
	private float accum   = 0; // FPS accumulated over the interval
	private int   frames  = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
 
	void Start()
	{
		text	= GetComponent< Text >();
	}
 
	void Update()
	{
		float dt	= Services.Engine.EngineDeltaTime();
		timeleft	-= dt;
		// A delta time of zero would make this value infinite.
		accum		+= 1.0f / dt;
		++frames;
 
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fps		= accum / frames;
			string format 	= System.String.Format("{0:F2} FPS",fps);
			text.text	= "Engine:" + format;
			
			timeleft	= updateInterval;
			accum		= 0.0f;
			frames		= 0;
		}
	}
}
