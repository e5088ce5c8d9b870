// Stand-in for the engine's renderers, particles and legacy animation: components that keep their values; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public int sortingOrder;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class ParticleSystem : Component
	{
		public float startLifetime = 5f;

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Animation : Behaviour
	{
		/// <summary>A played clip counts as playing until stopped: nothing animates.</summary>
		public bool isPlaying { get; private set; }

		public bool Play( string animation )
		{
			isPlaying = true;
			return true;
		}

		public void Rewind( string name )
		{
		}

		public void Stop() { isPlaying = false; }
	}
}
