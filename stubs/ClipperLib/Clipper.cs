// Stand-in for the ClipperLib polygon clipper: hands the boolean operations on to the Clipper2 package.
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
	public struct IntPoint
	{
		public long X;
		public long Y;

		/// <summary>
		/// Each coordinate is cut to a whole number, as a cast to long does.
		/// </summary>
		public IntPoint(double x, double y)
		{
			X = (long)x;
			Y = (long)y;
		}
	}

	public class Clipper
	{
		// Indexed by ClipperLib.ClipType: intersection, union, difference, xor.
		private static readonly Clipper2Lib.ClipType[] Operations =
		{
			Clipper2Lib.ClipType.Intersection, Clipper2Lib.ClipType.Union, Clipper2Lib.ClipType.Difference, Clipper2Lib.ClipType.Xor
		};

		private readonly Clipper64 _clipper = new Clipper64();

		/// <summary>
		/// Open paths are only allowed as subjects.
		/// </summary>
		public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
		{
			Paths64 converted = new Paths64();
			foreach (List<IntPoint> path in paths)
			{
				Path64 points = new Path64(path.Count);
				foreach (IntPoint point in path)
				{
					points.Add(new Point64(point.X, point.Y));
				}
				converted.Add(points);
			}
			if (!closed)
			{
				if (polyType == PolyType.ptClip)
				{
					return false;
				}
				_clipper.AddOpenSubject(converted);
			}
			else if (polyType == PolyType.ptSubject)
			{
				_clipper.AddSubject(converted);
			}
			else
			{
				_clipper.AddClip(converted);
			}
			return true;
		}

		/// <summary>
		/// Replaces the solution's contents with the closed polygons of the result, filled even-odd.
		/// </summary>
		public bool Execute(ClipType clipType, List<List<IntPoint>> solution)
		{
			Paths64 result = new Paths64();
			bool succeeded = _clipper.Execute(Operations[(int)clipType], FillRule.EvenOdd, result);
			solution.Clear();
			foreach (Path64 path in result)
			{
				List<IntPoint> points = new List<IntPoint>(path.Count);
				foreach (Point64 point in path)
				{
					points.Add(new IntPoint(point.X, point.Y));
				}
				solution.Add(points);
			}
			return succeeded;
		}
	}
}
