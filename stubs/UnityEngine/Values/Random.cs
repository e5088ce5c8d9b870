// Stand-in for the engine's Random: one seeded generator shared by every caller.
namespace UnityEngine
{
	public static class Random
	{
		static readonly object _lock = new object();
		static System.Random _rand = new System.Random();

		public static void InitState( int seed )
		{
			lock( _lock ) { _rand = new System.Random( seed ); }
		}

		/// <summary>The maximum is excluded; it gives min when max is not above it.</summary>
		public static int Range( int min, int max )
		{
			if( max <= min ) return min;
			lock( _lock ) { return _rand.Next( min, max ); }
		}

		/// <summary>Both ends are included.</summary>
		public static float Range( float min, float max ) { return min + ( max - min ) * value; }

		/// <summary>0 to 1, both included.</summary>
		public static float value
		{
			get { lock( _lock ) { return _rand.Next( 0, 16777217 ) / 16777216f; } }
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while( true )
				{
					Vector3 v = new Vector3( Range( -1f, 1f ), Range( -1f, 1f ), Range( -1f, 1f ) );
					if( v.sqrMagnitude <= 1f ) return v;
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while( true )
				{
					Vector2 v = new Vector2( Range( -1f, 1f ), Range( -1f, 1f ) );
					if( v.sqrMagnitude <= 1f ) return v;
				}
			}
		}
	}
}
