/*
 * Holds one debug polyline: its points, its colour and whether it is deleted automatically.
 */
using UnityEngine;
using System.Collections.Generic;

namespace De.Bug{
	public class DebugDrawVO : ScriptableObject {
		public List<Vector3> Points;
		public Color Color;
		public bool AutoDelete;
	}
}
