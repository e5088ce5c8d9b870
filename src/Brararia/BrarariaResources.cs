/*
 * Exposes Unity's Resources loading and unloading through the IResources service interface, mostly
 * as direct pass-throughs. The asynchronous loads run as coroutines on this component, so it must
 * stay active until their callbacks fire.
 */
using UnityEngine;
using System;
using System.Collections;
using Brararia;

namespace Brararia
{
	public class BrarariaResources : AbstractService , IResources
	{
		public override void Setup()
		{
		}

		//Methods
		public UnityEngine.Object Load( string path )
		{
			return Resources.Load( path );
		}
		
		public UnityEngine.Object Load( string path , System.Type type )
		{
			return Resources.Load( path , type );
		}
		
		/// <summary>
		/// Returns UnityEngine.Object rather than T, so callers still cast the result.
		/// </summary>
		public UnityEngine.Object Load< T >( string path ) where T : UnityEngine.Object
		{
			return Resources.Load< T >( path );
		}
		
		public UnityEngine.Object[] LoadAll( string path , Type type )
		{
			return Resources.LoadAll( path , type );
		}
		
		public UnityEngine.Object[] LoadAll< T >( string path ) where T : UnityEngine.Object
		{
			return Resources.LoadAll< T >( path );
		}


		public void LoadAsync( string path, Type type, Action< UnityEngine.Object > callback )
		{
			StartCoroutine( LoadAssetAsync( path, type, callback ) );
		}

		public void LoadAsync< T >( string path, Action< UnityEngine.Object > callback ) where T : UnityEngine.Object
		{
			StartCoroutine( LoadAssetAsync( path, typeof( T ), callback ) );
		}

		/// <summary>
		/// Polls the request once per frame, then hands its asset to the callback. The callback
		/// therefore never runs synchronously, and the asset is null when nothing matched the path
		/// and type.
		/// </summary>
		private IEnumerator LoadAssetAsync( string path, Type type, Action< UnityEngine.Object > callback )
		{
			ResourceRequest request = Resources.LoadAsync( path, type );

			while( request.isDone == false )
			{
				yield return 0;
			}

			//Callback with the assest from within the coroutine process 
			callback( request.asset );
		}
		
		public void Unload( UnityEngine.Object obj )
		{
			Resources.UnloadAsset( obj );
		}
		
		public void UnloadAll()
		{
			Resources.UnloadUnusedAssets();
		}
	}
}
