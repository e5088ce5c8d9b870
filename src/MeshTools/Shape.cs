using UnityEngine;

namespace MeshTools
{
	/// <summary>
	/// Sits on an object Mesh2D built: the polygon its mesh was made from, the object and its colour.
	/// </summary>
	public class Shape : MonoBehaviour
	{
		public Vector2[] Points;
		public GameObject BuiltGameObject;
		public Color Col;
	}
}
