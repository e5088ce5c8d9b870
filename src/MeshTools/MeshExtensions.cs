/*
 * Merges or cuts two shapes' outlines with Clipper boolean operations and rebuilds the first
 * shape's mesh from the result. Each method shifts every point by its shape's BuiltGameObject
 * position so both outlines share world space, closes each path by repeating its first point, and
 * runs a union or difference. The first result path is turned back into Vector2 values, made local
 * to the first object, and passed with the callback and colour to Mesh2D.Instance.ReBuild.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MeshTools
{
	public static class MeshExtensions
	{
		public static List<Vector2> Add(this Shape shape, Shape secondShape, System.Action<Shape> completed)
		{
			var merge = new List<Vector2>();

			ClipperLib.Clipper clipper = new ClipperLib.Clipper ();
			List<List<ClipperLib.IntPoint>> subj = new List<List<ClipperLib.IntPoint>>();
			List<List<ClipperLib.IntPoint>> clip = new List<List<ClipperLib.IntPoint>>();
			List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>>();

			List<ClipperLib.IntPoint> subj1 = new List<ClipperLib.IntPoint>();
			List<ClipperLib.IntPoint> clip1 = new List<ClipperLib.IntPoint>();

			for (int i = 0, j = shape.Points.Length; i<j; i++)
			{
				Vector2 srcPos = shape.BuiltGameObject.transform.position;
				ClipperLib.IntPoint point = new ClipperLib.IntPoint(shape.Points[i].x + srcPos.x, shape.Points[i].y + srcPos.y);
				subj1.Add (point);
			}
			// Closes the ring by repeating the first point; an empty Points array makes this index
			// throw.
			subj1.Add(subj1[0]);

			Vector2 dstPos = secondShape.BuiltGameObject.transform.position;

			for (int i = 0, j = secondShape.Points.Length; i<j; i++)
			{
				ClipperLib.IntPoint point = new ClipperLib.IntPoint(secondShape.Points[i].x + dstPos.x, secondShape.Points[i].y + dstPos.y);
				clip1.Add (point);
			}
			clip1.Add (clip1[0]);

			subj.Add(subj1);
			clip.Add(clip1);

			clipper.AddPaths(subj, ClipperLib.PolyType.ptSubject, true);
			clipper.AddPaths(clip, ClipperLib.PolyType.ptClip, true);
			// Both paths go in as closed polygons, so the union fills their shared area into one
			// outline when they overlap.
			clipper.Execute(ClipperLib.ClipType.ctUnion, solution);

			// Only the first solution path is used; if the union produces no path, solution[0]
			// throws.
			for(int i = 0, j = solution[0].Count; i <j; i++)
			{
				float x = System.Convert.ToSingle(solution[0][i].X);
				float y = System.Convert.ToSingle(solution[0][i].Y);
				merge.Add(new Vector2(x, y));
			}

			// Subtracting the object's position turns the world-space result back into points
			// relative to the object being rebuilt.
			Mesh2D.Instance.ReBuild (shape.BuiltGameObject, merge.ConvertAll(p => p - (Vector2)shape.BuiltGameObject.transform.position), completed, shape.Col);

			return merge;
		}

		public static List<Vector2> Subtract(this Shape shape, Shape secondShape, System.Action<Shape> completed)
		{

			var merge = new List<Vector2>();

			ClipperLib.Clipper clipper = new ClipperLib.Clipper();
			List<List<ClipperLib.IntPoint>> subj = new List<List<ClipperLib.IntPoint>>();
			List<List<ClipperLib.IntPoint>> clip = new List<List<ClipperLib.IntPoint>>();
			List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>>();

			List<ClipperLib.IntPoint> subj1 = new List<ClipperLib.IntPoint>();
			List<ClipperLib.IntPoint> clip1 = new List<ClipperLib.IntPoint>();

			for (int i = 0, j = shape.Points.Length; i<j; i++)
			{
				Vector2 srcPos = shape.BuiltGameObject.transform.position;
				ClipperLib.IntPoint point = new ClipperLib.IntPoint(shape.Points[i].x + srcPos.x, shape.Points[i].y + srcPos.y);
				subj1.Add (point);
			}
			subj1.Add(subj1[0]);

			Vector2 dstPos = secondShape.BuiltGameObject.transform.position;

			for (int i = 0, j = secondShape.Points.Length; i<j; i++)
			{
				ClipperLib.IntPoint point = new ClipperLib.IntPoint(secondShape.Points[i].x + dstPos.x, secondShape.Points[i].y + dstPos.y);
				clip1.Add (point);
			}
			clip1.Add(clip1[0]);

			subj.Add(subj1);
			clip.Add(clip1);

			clipper.AddPaths(subj, ClipperLib.PolyType.ptSubject, true);
			clipper.AddPaths(clip, ClipperLib.PolyType.ptClip, true);
			clipper.Execute(ClipperLib.ClipType.ctDifference, solution);

			// An empty difference means nothing of the first shape is left, so its object is
			// destroyed and an empty list is returned.
			if(solution.Count == 0)
			{
				UnityEngine.Object.Destroy(shape.BuiltGameObject);
			}

			for(int m = 0, n = solution.Count; m < n; m++)
			{
				merge = new List<Vector2>();

				for(int i = 0, j = solution[m].Count; i <j; i++)
				{
					merge.Add(new Vector2(solution[m][i].X, solution[m][i].Y));
				}

				// The first piece reuses the existing object; later pieces become new meshes built
				// from their unshifted coordinates.
				if(m == 0)
				{
					Mesh2D.Instance.ReBuild (shape.BuiltGameObject, merge.ConvertAll(p => p - (Vector2)shape.BuiltGameObject.transform.position), completed, shape.Col);
				} 
				else
				{
					Mesh2D.Instance.Build(merge, completed, shape.Col);
				}
			}
			// Only the last piece's points are returned.
			return merge;
		}
	}
}
