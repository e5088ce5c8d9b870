// Stand-in for the engine's PlayerPrefs: kept as JSON in Application.persistentDataPath + "/PlayerPrefs.json",
// read on first use (and again when that path changes), written by Save and DeleteAll.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary< string, int > Ints { get; set; } = new Dictionary< string, int >();
			public Dictionary< string, float > Floats { get; set; } = new Dictionary< string, float >();
			public Dictionary< string, string > Strings { get; set; } = new Dictionary< string, string >();
		}

		/// <summary>
		/// This lock lets calls come from any thread. In the engine, PlayerPrefs may only be called
		/// from the main thread.
		/// </summary>
		static readonly object _lock = new object();
		static readonly JsonSerializerOptions _options = new JsonSerializerOptions { WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
		static Store _store;
		static string _path;

		static string FilePath { get { return string.IsNullOrEmpty( Application.persistentDataPath ) ? null : Path.Combine( Application.persistentDataPath, "PlayerPrefs.json" ); } }

		static Store Data
		{
			get
			{
				string path = FilePath;
				if( _store == null || path != _path )
				{
					_path = path;
					_store = path != null && File.Exists( path ) ? JsonSerializer.Deserialize< Store >( File.ReadAllText( path ), _options ) : new Store();
				}
				return _store;
			}
		}

		public static void SetInt( string key, int value ) { lock( _lock ) { Remove( key ); Data.Ints[key] = value; } }
		public static void SetFloat( string key, float value ) { lock( _lock ) { Remove( key ); Data.Floats[key] = value; } }
		public static void SetString( string key, string value ) { lock( _lock ) { Remove( key ); Data.Strings[key] = value ?? string.Empty; } }

		public static int GetInt( string key ) { return GetInt( key, 0 ); }
		public static float GetFloat( string key ) { return GetFloat( key, 0f ); }
		public static string GetString( string key ) { return GetString( key, string.Empty ); }

		public static int GetInt( string key, int defaultValue )
		{
			lock( _lock ) { int v; return Data.Ints.TryGetValue( key, out v ) ? v : defaultValue; }
		}

		public static float GetFloat( string key, float defaultValue )
		{
			lock( _lock ) { float v; return Data.Floats.TryGetValue( key, out v ) ? v : defaultValue; }
		}

		public static string GetString( string key, string defaultValue )
		{
			lock( _lock ) { string v; return Data.Strings.TryGetValue( key, out v ) ? v : defaultValue; }
		}

		public static bool HasKey( string key )
		{
			lock( _lock ) { return Data.Ints.ContainsKey( key ) || Data.Floats.ContainsKey( key ) || Data.Strings.ContainsKey( key ); }
		}

		public static void DeleteKey( string key ) { lock( _lock ) { Remove( key ); } }

		public static void DeleteAll()
		{
			lock( _lock )
			{
				_store = new Store();
				_path = FilePath;
				Write();
			}
		}

		public static void Save() { lock( _lock ) { Write(); } }

		// A key holds one type at a time, as in the engine.
		static void Remove( string key )
		{
			Data.Ints.Remove( key );
			Data.Floats.Remove( key );
			Data.Strings.Remove( key );
		}

		static void Write()
		{
			Store data = Data;
			if( _path == null ) return;
			Directory.CreateDirectory( Path.GetDirectoryName( _path ) );
			File.WriteAllText( _path, JsonSerializer.Serialize( data, _options ) );
		}
	}
}
