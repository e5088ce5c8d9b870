// Stand-in for the engine's Time: the stand-in's clock, advanced by Engine.Frame.
namespace UnityEngine
{
	public static class Time
	{
		static double _time, _realtime;

		public static float time { get { return (float)_time; } }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)_realtime; } }
		public static int frameCount { get; private set; }

		internal static void Advance( float seconds )
		{
			frameCount++;
			deltaTime = seconds;
			// Unlike the engine, real time moves only with frames, not the wall clock.
			_realtime += seconds;
			_time += seconds;
		}

		internal static void Reset()
		{
			_time = _realtime = 0;
			deltaTime = 0f;
			frameCount = 0;
		}
	}
}
