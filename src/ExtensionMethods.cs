using UnityEngine;

/// <summary>
/// Small helpers on vectors and transforms, seen from every namespace.
/// </summary>
public static class ExtensionMethods
{
	public static Vector3 SetX( this Vector3 vector, float x )
	{
		vector.x = x;
		return vector;
	}

	public static Vector3 SetY( this Vector3 vector, float y )
	{
		vector.y = y;
		return vector;
	}

	/// <summary>
	/// Puts the transform exactly on its parent: no offset, rotation or scale of its own.
	/// </summary>
	public static void ResetToParent( this Transform transform )
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Makes a copy of the prefab as a child of this transform, sitting on it.
	/// </summary>
	public static T InstantiateChild<T>( this Transform parent, T prefab ) where T : Component
	{
		T instance = Object.Instantiate( prefab );
		instance.transform.SetParent( parent, false );
		instance.transform.ResetToParent();
		return instance;
	}

	/// <summary>
	/// Moves the object and everything under it to the layer.
	/// </summary>
	public static void SetLayer( this Transform transform, int layer )
	{
		transform.gameObject.layer = layer;
		foreach( Transform child in transform )
		{
			child.SetLayer( layer );
		}
	}

	/// <summary>
	/// The names from the root down to this transform, joined by "/".
	/// </summary>
	public static string GetPath( this Transform transform )
	{
		return transform.parent == null ? transform.name : transform.parent.GetPath() + "/" + transform.name;
	}
}
