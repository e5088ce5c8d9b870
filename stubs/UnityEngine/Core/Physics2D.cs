// Stand-in for the engine's 2D colliders and Physics2D.OverlapCircle (a real test against circle colliders).
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~4;

		/// <summary>The first active, enabled circle collider on the layers whose circle meets this one.</summary>
		public static Collider2D OverlapCircle( Vector2 point, float radius, int layerMask = DefaultRaycastLayers )
		{
			foreach( Component c in Engine.SceneComponents( typeof( CircleCollider2D ) ) )
			{
				CircleCollider2D circle = (CircleCollider2D)c;
				if( !circle.enabled || ( layerMask & ( 1 << circle.gameObject.layer ) ) == 0 ) continue;
				Vector3 scale = circle.transform.lossyScale;
				float size = Math.Max( Math.Abs( scale.x ), Math.Abs( scale.y ) );
				Vector3 centre = circle.transform.position;
				float dx = centre.x + circle.offset.x * size - point.x, dy = centre.y + circle.offset.y * size - point.y;
				float reach = radius + circle.radius * size;
				if( dx * dx + dy * dy <= reach * reach ) return circle;
			}
			return null;
		}
	}
}
