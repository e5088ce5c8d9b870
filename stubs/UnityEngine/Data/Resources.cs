// Stand-in for the engine's Resources: assets are files under Application.dataPath + "/Resources"; text files load as
// TextAssets, other files as blank placeholders of the requested type.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>The file at path less its last extension ("CMS/Content.json" finds "CMS/Content.json.txt"), as type.</summary>
		public static Object Load( string path, Type type )
		{
			string full = Path.Combine( Application.dataPath + "/Resources", path );
			string dir = Path.GetDirectoryName( full ), stem = Path.GetFileName( full );
			if( !Directory.Exists( dir ) ) return null;
			foreach( string file in Files( dir, SearchOption.TopDirectoryOnly ) )
			{
				if( !string.Equals( Path.GetFileNameWithoutExtension( file ), stem, StringComparison.OrdinalIgnoreCase ) ) continue;
				Object asset = Placeholders.FromFile( file, type );
				if( asset != null ) return asset;
			}
			return null;
		}

		public static Object Load( string path ) { return Load( path, typeof( Object ) ); }
		public static T Load< T >( string path ) where T : Object { return (T)Load( path, typeof( T ) ); }

		/// <summary>Every asset of the type in the folder and the folders below it.</summary>
		public static Object[] LoadAll( string path, Type type )
		{
			List< Object > found = new List< Object >();
			string dir = Path.Combine( Application.dataPath + "/Resources", path );
			if( Directory.Exists( dir ) )
			{
				foreach( string file in Files( dir, SearchOption.AllDirectories ) )
				{
					Object asset = Placeholders.FromFile( file, type );
					if( asset != null ) found.Add( asset );
				}
			}
			return found.ToArray();
		}

		public static Object[] LoadAll( string path ) { return LoadAll( path, typeof( Object ) ); }
		public static T[] LoadAll< T >( string path ) where T : Object { return Array.ConvertAll( LoadAll( path, typeof( T ) ), o => (T)o ); }

		/// <summary>Loads at once: the request is done when returned.</summary>
		public static ResourceRequest LoadAsync( string path, Type type )
		{
			ResourceRequest request = new ResourceRequest();
			request.asset = Load( path, type );
			request._isDone = true;
			return request;
		}

		public static ResourceRequest LoadAsync( string path ) { return LoadAsync( path, typeof( Object ) ); }

		public static void UnloadAsset( Object assetToUnload )
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation done = new AsyncOperation();
			done._isDone = true;
			return done;
		}

		static List< string > Files( string dir, SearchOption option )
		{
			List< string > files = new List< string >( Directory.GetFiles( dir, "*", option ) );
			files.RemoveAll( f => f.EndsWith( ".meta", StringComparison.OrdinalIgnoreCase ) );
			files.Sort( StringComparer.Ordinal );
			return files;
		}
	}

	/// <summary>Makes the blank stand-in assets that loads return.</summary>
	internal static class Placeholders
	{
		static readonly string[] Text = { ".txt", ".json", ".csv", ".xml", ".bytes", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] Images = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp", ".tif", ".tiff" };
		static readonly string[] Sounds = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

		/// <summary>The asset type an untyped load gives for the file's extension, or null.</summary>
		internal static Type TypeFor( string file )
		{
			string ext = Path.GetExtension( file ).ToLowerInvariant();
			if( Array.IndexOf( Text, ext ) >= 0 ) return typeof( TextAsset );
			if( Array.IndexOf( Images, ext ) >= 0 ) return typeof( Texture2D );
			if( Array.IndexOf( Sounds, ext ) >= 0 ) return typeof( AudioClip );
			if( ext == ".mat" ) return typeof( Material );
			if( ext == ".anim" ) return typeof( AnimationClip );
			return null;
		}

		/// <summary>The file as an asset of the type named after the file less its last extension: a text file only as a TextAsset.</summary>
		internal static Object FromFile( string file, Type type )
		{
			string name = Path.GetFileNameWithoutExtension( file );
			Type natural = TypeFor( file );
			if( natural == typeof( TextAsset ) )
			{
				if( type != null && !type.IsAssignableFrom( typeof( TextAsset ) ) ) return null;
				TextAsset text = new TextAsset( File.ReadAllBytes( file ) );
				text.name = name;
				return text;
			}
			if( type == null || type == typeof( Object ) ) type = natural;
			return type == typeof( TextAsset ) ? null : Blank( type, name );
		}

		/// <summary>A blank asset of the type with the name; null for scene types (GameObject, components) and abstract ones.</summary>
		internal static Object Blank( Type type, string name )
		{
			if( type == null || type.IsAbstract || !typeof( Object ).IsAssignableFrom( type ) ) return null;
			if( typeof( GameObject ).IsAssignableFrom( type ) || typeof( Component ).IsAssignableFrom( type ) ) return null;
			Object asset = (Object)Activator.CreateInstance( type, true );
			asset.name = name;
			return asset;
		}
	}
}
