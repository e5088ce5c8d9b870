using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of a prefab: destroyPooled deactivates an instance and keeps it for the next
/// createPooled of the same prefab.
/// </summary>
public static class ObjectPoolManager
{
	private static Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();
	private static Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

	public static GameObject createPooled( GameObject prefab, Vector3 position, Quaternion rotation )
	{
		List<GameObject> pool;
		if( !_pools.TryGetValue( prefab, out pool ) )
		{
			Prune();
			pool = new List<GameObject>();
			_pools[ prefab ] = pool;
		}

		GameObject go = null;
		// Instances destroyed with their scene are dropped on the way.
		while( go == null && pool.Count > 0 )
		{
			go = pool[ pool.Count - 1 ];
			pool.RemoveAt( pool.Count - 1 );
			if( go == null )
				_prefabOf.Remove( go );
		}

		if( go == null )
		{
			go = Object.Instantiate( prefab, position, rotation );
			_prefabOf[ go ] = prefab;
		}

		go.transform.position = position;
		go.transform.rotation = rotation;
		go.SetActive( true );
		return go;
	}

	public static void destroyPooled( GameObject go )
	{
		GameObject prefab;
		List<GameObject> pool;
		if( !_prefabOf.TryGetValue( go, out prefab ) || !_pools.TryGetValue( prefab, out pool ) )
		{
			Object.Destroy( go );
			return;
		}

		go.SetActive( false );
		// An instance given back twice stays in the pool once.
		if( !pool.Contains( go ) )
		{
			pool.Add( go );
		}
	}

	/// <summary>
	/// A new prefab usually comes with a new scene: pools and instances that are gone are forgotten.
	/// </summary>
	private static void Prune()
	{
		foreach( GameObject key in new List<GameObject>( _pools.Keys ) )
			if( key == null ) _pools.Remove( key );
		foreach( GameObject key in new List<GameObject>( _prefabOf.Keys ) )
			if( key == null ) _prefabOf.Remove( key );
	}
}
