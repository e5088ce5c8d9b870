using UnityEngine;
using System.Collections.Generic;

namespace De.Bug{
	/// <summary>
	/// Keeps debug shapes and draws them as the engine's debug lines every frame. An auto-deleted
	/// shape is drawn for one frame only.
	/// </summary>
	public static class Draw {
		private const int CIRCLE_SEGMENTS = 32;

		private static List<DebugDrawVO> _entries = new List<DebugDrawVO>();
		private static Drawer _drawer;

		public static void Line(Color color, List<Vector3> points, bool autoDelete){
			// The drawer goes with its scene; a new one starts with no shapes from the old scene.
			if (_drawer == null) {
				_entries.Clear();
				_drawer = new GameObject("DebugDraw").AddComponent<Drawer>();
			}
			DebugDrawVO vo = ScriptableObject.CreateInstance<DebugDrawVO>();
			vo.Color = color;
			vo.Points = points;
			vo.AutoDelete = autoDelete;
			_entries.Add(vo);
		}

		public static void Circle(Color color, Vector2 centre, float radius, Quaternion rotation, bool autoDelete){
			List<Vector3> points = new List<Vector3>();
			for (int i = 0; i <= CIRCLE_SEGMENTS; i++) {
				float angle = i * Mathf.PI * 2f / CIRCLE_SEGMENTS;
				points.Add((Vector3)centre + rotation * new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0));
			}
			Line(color, points, autoDelete);
		}

		/// <summary>
		/// Hidden per-frame hook that draws the kept shapes.
		/// </summary>
		private class Drawer : MonoBehaviour {
			void Update(){
				for (int i = _entries.Count - 1; i >= 0; i--) {
					DebugDrawVO vo = _entries[i];
					for (int p = 1; p < vo.Points.Count; p++) {
						Debug.DrawLine(vo.Points[p - 1], vo.Points[p], vo.Color);
					}
					if (vo.AutoDelete) {
						_entries.RemoveAt(i);
						Destroy(vo);
					}
				}
			}
		}
	}
}
