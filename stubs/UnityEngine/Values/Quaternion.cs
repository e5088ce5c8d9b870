// Stand-in for the engine's Quaternion (Euler angles in the engine's Z, then X, then Y order).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion( 0f, 0f, 0f, 1f ); } }

		public static Quaternion Euler( float x, float y, float z )
		{
			float h = Mathf.Deg2Rad * 0.5f;
			Quaternion qx = new Quaternion( (float)Math.Sin( x * h ), 0f, 0f, (float)Math.Cos( x * h ) );
			Quaternion qy = new Quaternion( 0f, (float)Math.Sin( y * h ), 0f, (float)Math.Cos( y * h ) );
			Quaternion qz = new Quaternion( 0f, 0f, (float)Math.Sin( z * h ), (float)Math.Cos( z * h ) );
			return qy * qx * qz;
		}

		public static Quaternion Euler( Vector3 euler ) { return Euler( euler.x, euler.y, euler.z ); }

		public Vector3 eulerAngles
		{
			get
			{
				float m12 = 2f * ( y * z - w * x ), m02 = 2f * ( x * z + w * y ), m22 = 1f - 2f * ( x * x + y * y );
				float m10 = 2f * ( x * y + w * z ), m11 = 1f - 2f * ( x * x + z * z );
				float ax = (float)Math.Asin( Mathf.Clamp( -m12, -1f, 1f ) ), ay, az;
				if( Math.Abs( m12 ) < 0.99999f )
				{
					ay = (float)Math.Atan2( m02, m22 );
					az = (float)Math.Atan2( m10, m11 );
				}
				else
				{
					ay = (float)Math.Atan2( -2f * ( x * z - w * y ), 1f - 2f * ( y * y + z * z ) );
					az = 0f;
				}
				return new Vector3( Wrap( ax * Mathf.Rad2Deg ), Wrap( ay * Mathf.Rad2Deg ), Wrap( az * Mathf.Rad2Deg ) );
			}
			set { this = Euler( value ); }
		}

		static float Wrap( float angle )
		{
			angle %= 360f;
			return angle < 0f ? angle + 360f : angle;
		}

		public static Quaternion operator *( Quaternion a, Quaternion b )
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z );
		}

		public static Vector3 operator *( Quaternion q, Vector3 v )
		{
			// t = 2 * (q.xyz x v); v' = v + w * t + q.xyz x t
			float tx = 2f * ( q.y * v.z - q.z * v.y ), ty = 2f * ( q.z * v.x - q.x * v.z ), tz = 2f * ( q.x * v.y - q.y * v.x );
			return new Vector3(
				v.x + q.w * tx + q.y * tz - q.z * ty,
				v.y + q.w * ty + q.z * tx - q.x * tz,
				v.z + q.w * tz + q.x * ty - q.y * tx );
		}

		/// <summary>
		/// Unity requires the dot product itself to be above 0.999999, while the absolute value
		/// here also counts q and its negation as equal.
		/// </summary>
		public static bool operator ==( Quaternion a, Quaternion b ) { return Math.Abs( a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w ) > 0.999999f; }
		public static bool operator !=( Quaternion a, Quaternion b ) { return !( a == b ); }

		public override bool Equals( object other ) { return other is Quaternion && x.Equals( ( (Quaternion)other ).x ) && y.Equals( ( (Quaternion)other ).y ) && z.Equals( ( (Quaternion)other ).z ) && w.Equals( ( (Quaternion)other ).w ); }
		public override int GetHashCode() { return x.GetHashCode() ^ ( y.GetHashCode() << 2 ) ^ ( z.GetHashCode() >> 2 ) ^ ( w.GetHashCode() >> 1 ); }
		public override string ToString() { return string.Format( CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w ); }
	}
}
