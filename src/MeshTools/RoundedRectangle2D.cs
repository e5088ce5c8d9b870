using UnityEngine;
using System.Collections.Generic;
using MeshTools;

namespace MeshTools
{
	public class RoundedRectangle2D : MonoBehaviour
	{
		Material _material;
		Material _basicMaterial;
		Color32 _vertexColor;

		// Static
		static RoundedRectangle2D _instance;

		// Callback
		System.Action<Shape> _completeCallback;

		/// <summary>
		/// Uses an existing component in the scene, or creates a GameObject holding one on first
		/// access.
		/// </summary>
		public static RoundedRectangle2D Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<RoundedRectangle2D>();
					if (_instance == null)
					{
						var go = new GameObject { name = "RoundedRectangle2D" };
						_instance = go.AddComponent<RoundedRectangle2D>();
					}
				}
				return _instance;
			}
		}

		public void Build(System.Action<Shape> completeCallback, float radius, int segments, float width, float height, Color color)
		{
			BuildCircle(completeCallback, GeneratePointList(radius, segments, width, height), color, null);
		}

		public void Rebuild(GameObject obj, System.Action<Shape> completeCallback, float radius, int segments, float width, float height, Color color)
		{
			Mesh2D.Instance.ReBuild(obj, GeneratePointList(radius, segments, width, height), completeCallback, color);
		}

		// Regenerate shape according to the size provided
		List<Vector2> GeneratePointList(float rad, int seg, float width, float height)
		{
			// Corners take 2*rad from each side. For example, width 10, height 6 and rad 1 give
			// straight edges of 8 and 4, and the outline spans x -9..1, y -5..1 around the
			// top-right corner's centre.
			width = width - rad*2;
			height = height - rad*2;
			float radius = rad;
			int vertices = 40;

			// Vector holding the results
			List <Vector2> arr = new List <Vector2>();
			// Always 40 vertices at 9 degrees, starting at the top and running clockwise. Every
			// tenth vertex ends a quarter arc.
			float stepCount = 360/vertices;
			float nextStepPos = stepCount;
			float angleCount = 0;

			int i;
			int c = vertices;
			int j = c/4;
			int k = j;
			int h = 0;

			// Number of vertices is divisible by four
			c = (j) * 4;

			// Run the loop once more than the vertex count to complete the shape
			float tX = 0.0f;
			float tY = 0.0f;

			for (i = 0; i < c+1; ++i)
			{
				// Calculate the next vertex position
				Vector2 newVert = new Vector2(tX+radius * Mathf.Sin(angleCount*Mathf.Deg2Rad), tY+radius * Mathf.Cos(angleCount*Mathf.Deg2Rad));

				// Add the vertex to the vector
				arr.Add(newVert);

				// Move the second part of the rectangle
				if(i==k)
				{
					// This copy of the arc's end, shifted by a straight edge, starts the next
					// corner, and tX/tY move that corner's centre. The last copy lands on the
					// first point, closing a 45-point outline.
					Vector2 newV = arr[arr.Count-1];

					if(h == 0)
					{
						newV.y -= height;
						tY += newV.y;
					}
					if(h == 1)
					{
						newV.x -= width;
						tX += newV.x;

					}
					if(h == 2)
					{
						newV.y += height;
						tY = 0;
					}
					if(h == 3)
					{
						newV.x += width;
						tX = 0;
					}
					arr.Add(newV);
					k +=j;
					h++;
				}

				// Calculate the angle of the next vertex position
				angleCount = angleCount + nextStepPos;
			}
			return arr;
		}

		void BuildCircle(System.Action<Shape> callback, List<Vector2> _points, Color color, Material material)
		{
			// Only one callback is held, so a Build issued before MeshBuilt runs replaces it.
			_completeCallback = callback;

			Mesh2D.Instance.Build(_points, MeshBuilt, color, material);
		}

		void MeshBuilt(Shape s)
		{
			_completeCallback(s);
		}
	}
}
