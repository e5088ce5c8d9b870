// Stand-in for the engine's AnimationCurve and Keyframe: Hermite curves through keys, held flat outside them.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Keyframe also carries tangent weights and a weighted mode, which are absent here, so
	/// every segment is a plain cubic Hermite.
	/// </summary>
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe( float time, float value ) : this( time, value, 0f, 0f ) { }

		public Keyframe( float time, float value, float inTangent, float outTangent )
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] _keys;

		public AnimationCurve() : this( new Keyframe[0] ) { }
		public AnimationCurve( params Keyframe[] keys ) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])_keys.Clone(); }
			set
			{
				_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort( _keys, ( a, b ) => a.time.CompareTo( b.time ) );
			}
		}

		public int length { get { return _keys.Length; } }

		public float Evaluate( float time )
		{
			if( _keys.Length == 0 ) return 0f;
			if( time <= _keys[0].time ) return _keys[0].value;
			Keyframe last = _keys[_keys.Length - 1];
			if( time >= last.time ) return last.value;
			int i = 1;
			while( _keys[i].time < time ) i++;
			Keyframe k0 = _keys[i - 1], k1 = _keys[i];
			float dt = k1.time - k0.time;
			// An infinite tangent makes a step: the value holds until the next key.
			if( dt <= 0f || float.IsInfinity( k0.outTangent ) || float.IsInfinity( k1.inTangent ) ) return k0.value;
			float t = ( time - k0.time ) / dt, t2 = t * t, t3 = t2 * t;
			return ( 2f * t3 - 3f * t2 + 1f ) * k0.value + ( t3 - 2f * t2 + t ) * dt * k0.outTangent
				+ ( -2f * t3 + 3f * t2 ) * k1.value + ( t3 - t2 ) * dt * k1.inTangent;
		}
	}
}
