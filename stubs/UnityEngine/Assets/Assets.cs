// Stand-in for the engine's asset types: materials, meshes, text, audio and animation clips keep their values; nothing is drawn or played.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, float> _floats = new Dictionary<string, float>();

		public Material()
		{
			color = Color.white;
		}

		public Material( Material source )
		{
			name = source.name;
			color = source.color;
			_floats = new Dictionary<string, float>( source._floats );
		}

		public Color color { get; set; }

		public void SetFloat( string propertyName, float value ) { _floats[propertyName] = value; }

		public float GetFloat( string propertyName )
		{
			float value;
			return _floats.TryGetValue( propertyName, out value ) ? value : 0f;
		}
	}

	public class Mesh : Object
	{
		/// <summary>
		/// Unity's getters return a copy of each array, while these return the stored array itself,
		/// so editing the returned array changes the mesh here but not in Unity.
		/// </summary>
		public Vector3[] vertices { get; set; }
		public int[] triangles { get; set; }
		public Color[] colors { get; set; }

		/// <summary>
		/// Empty here, whereas Unity recomputes the mesh's bounds from its vertices.
		/// </summary>
		public void RecalculateBounds()
		{
		}
	}

	public class TextAsset : Object
	{
		byte[] _bytes;

		public TextAsset() : this( string.Empty ) { }

		public TextAsset( string text ) { _bytes = Encoding.UTF8.GetBytes( text ?? string.Empty ); }

		internal TextAsset( byte[] bytes ) { _bytes = bytes; }

		public string text { get { return Encoding.UTF8.GetString( _bytes ).TrimStart( '\uFEFF' ); } }

		public byte[] bytes { get { return _bytes; } }

		public override string ToString() { return text; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }

		/// <summary>A silent clip lengthSamples / frequency seconds long.</summary>
		public static AudioClip Create( string name, int lengthSamples, int channels, int frequency, bool stream )
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}
}
