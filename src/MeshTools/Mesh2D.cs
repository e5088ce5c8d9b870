using UnityEngine;
using System.Collections.Generic;

namespace MeshTools
{
	/// <summary>
	/// Turns a polygon into a flat mesh: the outline is cut into triangles by ear clipping and every
	/// vertex takes the colour.
	/// </summary>
	public class Mesh2D : MonoBehaviour
	{
		static Mesh2D _instance;

		/// <summary>
		/// Uses an existing component in the scene, or creates a GameObject holding one on first
		/// access.
		/// </summary>
		public static Mesh2D Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<Mesh2D>();
					if (_instance == null)
					{
						_instance = new GameObject("Mesh2D").AddComponent<Mesh2D>();
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Makes a new object with a MeshFilter holding the polygon, a MeshRenderer and a Shape, and
		/// hands the Shape to the callback.
		/// </summary>
		public void Build(List<Vector2> points, System.Action<Shape> callback, Color color, Material material = null)
		{
			GameObject go = new GameObject("Shape");
			MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
			if (material != null)
			{
				meshRenderer.sharedMaterial = material;
			}
			ReBuild(go, points, callback, color);
		}

		/// <summary>
		/// Replaces the object's mesh with the polygon and updates its Shape.
		/// </summary>
		public void ReBuild(GameObject obj, List<Vector2> points, System.Action<Shape> callback, Color color)
		{
			MeshFilter filter = obj.GetComponent<MeshFilter>();
			if (filter == null)
			{
				filter = obj.AddComponent<MeshFilter>();
			}
			Shape shape = obj.GetComponent<Shape>();
			if (shape == null)
			{
				shape = obj.AddComponent<Shape>();
			}

			Vector3[] vertices = new Vector3[points.Count];
			Color[] colors = new Color[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				vertices[i] = points[i];
				colors[i] = color;
			}

			Mesh mesh = new Mesh();
			mesh.vertices = vertices;
			mesh.colors = colors;
			mesh.triangles = Triangulate(points);
			mesh.RecalculateBounds();
			filter.mesh = mesh;

			shape.Points = points.ToArray();
			shape.BuiltGameObject = obj;
			shape.Col = color;

			if (callback != null)
			{
				callback(shape);
			}
		}

		/// <summary>
		/// Ear clipping: cuts off, one at a time, a convex corner holding no other vertex, until one
		/// triangle is left. Repeated points (such as a closing copy of the first) are skipped. The
		/// triangles wind clockwise, the engine's front face.
		/// </summary>
		static int[] Triangulate(List<Vector2> points)
		{
			List<int> left = new List<int>();
			float area = 0;
			for (int i = 0; i < points.Count; i++)
			{
				if (left.Count == 0 || (points[i] != points[left[left.Count - 1]] && (i < points.Count - 1 || points[i] != points[left[0]])))
				{
					left.Add(i);
				}
				Vector2 next = points[(i + 1) % points.Count];
				area += points[i].x * next.y - next.x * points[i].y;
			}
			float turn = area > 0 ? 1f : -1f;

			List<int> triangles = new List<int>();
			while (left.Count > 2)
			{
				int n = left.Count;
				int ear = 0;
				for (int i = 0; i < n; i++)
				{
					if (IsEar(points, left, i, turn))
					{
						ear = i;
						break;
					}
				}
				// With no clean ear (a degenerate outline) the first corner is cut anyway, so this ends.
				int a = left[(ear + n - 1) % n], b = left[ear], c = left[(ear + 1) % n];
				triangles.Add(a);
				triangles.Add(turn > 0 ? c : b);
				triangles.Add(turn > 0 ? b : c);
				left.RemoveAt(ear);
			}
			return triangles.ToArray();
		}

		static bool IsEar(List<Vector2> points, List<int> left, int i, float turn)
		{
			int n = left.Count;
			Vector2 a = points[left[(i + n - 1) % n]], b = points[left[i]], c = points[left[(i + 1) % n]];
			if (Cross(a, b, c) * turn <= 0)
			{
				return false;
			}
			for (int j = 0; j < n; j++)
			{
				Vector2 p = points[left[j]];
				if (p == a || p == b || p == c)
				{
					continue;
				}
				if (Cross(a, b, p) * turn >= 0 && Cross(b, c, p) * turn >= 0 && Cross(c, a, p) * turn >= 0)
				{
					return false;
				}
			}
			return true;
		}

		static float Cross(Vector2 a, Vector2 b, Vector2 c)
		{
			return (b.x - a.x) * (c.y - b.y) - (b.y - a.y) * (c.x - b.x);
		}
	}
}
