// Stand-in for the engine's Camera (an orthographic projection, nothing drawn) and 3D Physics (no colliders, no hits).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }

		/// <summary>Width over height, the screen's.</summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The first active, enabled camera in the scene tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach( Component c in Engine.SceneComponents( typeof( Camera ) ) )
				{
					if( c.CompareTag( "MainCamera" ) && ( (Camera)c ).enabled ) return (Camera)c;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint( Vector3 screen )
		{
			Vector3 centre = transform.position;
			return new Vector3( centre.x + ( screen.x / Screen.width - 0.5f ) * 2f * orthographicSize * aspect,
				centre.y + ( screen.y / Screen.height - 0.5f ) * 2f * orthographicSize, centre.z + screen.z );
		}

		public Vector3 WorldToScreenPoint( Vector3 world )
		{
			Vector3 centre = transform.position;
			return new Vector3( ( ( world.x - centre.x ) / ( 2f * orthographicSize * aspect ) + 0.5f ) * Screen.width,
				( ( world.y - centre.y ) / ( 2f * orthographicSize ) + 0.5f ) * Screen.height, world.z - centre.z );
		}

		public Ray ScreenPointToRay( Vector3 screen )
		{
			return new Ray( ScreenToWorldPoint( new Vector3( screen.x, screen.y, 0.3f ) ), transform.rotation * Vector3.forward );
		}

		/// <summary>Nothing is drawn.</summary>
		public void Render() { }
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }

		public Ray( Vector3 origin, Vector3 direction ) : this()
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Transform transform { get; set; }
	}

	public static class Physics
	{
		/// <summary>There are no 3D colliders, so nothing is hit.</summary>
		public static bool Raycast( Ray ray, out RaycastHit hitInfo )
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
