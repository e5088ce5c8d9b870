// Stand-in for the engine's Rect and LayerMask.
namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;

		public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }

		public bool Contains( Vector2 point ) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
		public bool Contains( Vector3 point ) { return Contains( (Vector2)point ); }

		public override string ToString() { return string.Format( System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height ); }
	}

	public struct LayerMask
	{
		static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		public int value;

		/// <summary>
		/// Only the engine's built-in layer names are known here, whereas Unity also finds the
		/// layers a project defines.
		/// </summary>
		public static int NameToLayer( string layerName ) { return layerName == null ? -1 : System.Array.IndexOf( _names, layerName ); }

		public static implicit operator int( LayerMask mask ) { return mask.value; }
		public static implicit operator LayerMask( int intVal ) { LayerMask m; m.value = intVal; return m; }
	}
}
