// Stand-in for the engine's asset bundles in the stand-in's own format: a bundle file is a text file listing its
// asset names, one a line; its assets load as blank placeholders named as listed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundle : Object
	{
		readonly List< string > _assets = new List< string >();

		/// <summary>The bundle at the path, or null when there is no file.</summary>
		public static AssetBundle LoadFromFile( string path )
		{
			return File.Exists( path ) ? FromBytes( File.ReadAllBytes( path ), Path.GetFileName( path ) ) : null;
		}

		internal static AssetBundle FromBytes( byte[] data, string name )
		{
			AssetBundle bundle = new AssetBundle();
			bundle.name = name;
			foreach( string line in Encoding.UTF8.GetString( data ).TrimStart( '\uFEFF' ).Split( '\n' ) )
			{
				if( line.Trim().Length > 0 ) bundle._assets.Add( line.Trim() );
			}
			return bundle;
		}

		public string[] GetAllAssetNames() { return _assets.ToArray(); }

		public bool Contains( string name ) { return Find( name ) != null; }

		public T LoadAsset< T >( string name ) where T : Object { return (T)LoadAsset( name, typeof( T ) ); }

		/// <summary>A blank asset of the type named as listed; untyped, the type follows the listed extension.</summary>
		public Object LoadAsset( string name, Type type )
		{
			string listed = Find( name );
			if( listed == null ) return null;
			if( type == typeof( Object ) ) type = Placeholders.TypeFor( listed ) ?? typeof( Object );
			return Placeholders.Blank( type, listed );
		}

		/// <summary>Loads at once: the request is done when returned.</summary>
		public AssetBundleRequest LoadAssetAsync( string name )
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.asset = LoadAsset( name, typeof( Object ) );
			request._isDone = true;
			return request;
		}

		// By exact name, then ignoring case, then by the bare file name less its folder and extension.
		string Find( string name )
		{
			if( name == null ) return null;
			string found = _assets.Find( a => a == name ) ?? _assets.Find( a => string.Equals( a, name, StringComparison.OrdinalIgnoreCase ) );
			return found ?? _assets.Find( a => string.Equals( Path.GetFileNameWithoutExtension( a ), name, StringComparison.OrdinalIgnoreCase ) );
		}
	}
}
