/*
 * Fetches CMS content, worksheet names and config as JSON from the content server and writes them
 * as .txt files under a Resources/CMS folder. In the editor it also generates a CMSConstants C#
 * source file of enums from the downloaded data. LoadFromServer returns an empty string on
 * failure, and callers test for that before saving anything. CMSLoaderRuntime reuses these URLs,
 * file names and save helpers for its coroutine version.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class CMSLoader
{
	public static string SERVER_URL = "http://contentpipeline.example";
	/// <summary>
	/// Each URL is rebuilt from SERVER_URL on every read, so changing SERVER_URL redirects all four
	/// endpoints.
	/// </summary>
	public static string SERVER_CONTENT_DOWNLOAD_URL { get { return SERVER_URL + "/content/get?id=YOUR_CONTENT_SHEET_ID"; } }
	public static string SERVER_CONTENT_SHEETS_URL { get { return SERVER_URL + "/content/sheets?id=YOUR_CONTENT_SHEET_ID"; } }
	public static string SERVER_CONTENT_UPLOAD_URL { get { return SERVER_URL + "/content/add"; } }
	public static string SERVER_CONFIG_URL { get { return SERVER_URL + "/config/get?id=YOUR_CONFIG_SHEET_ID"; } }

	public const string CONTENT_FILENAME = "Content.json";
	public const string CONTENT_SHEETS_FILENAME = "ContentSheets.json";

	public const string CONSTANTS_FOLDER = "/Scripts/Framework/CMS/";
	public const string CONSTANTS_NAME = "CMSConstants";
	public const string RESOURCES_PATH = "CMS/";

	/// <summary>
	/// Resource paths keep the .json part because the saved file is Content.json.txt and
	/// Resources.Load drops only the final extension.
	/// </summary>
	public const string RESOURCES_CONTENT_JSON = RESOURCES_PATH + CONTENT_FILENAME;
	public const string RESOURCES_CONTENT_SHEETS_JSON = RESOURCES_PATH + CONTENT_SHEETS_FILENAME;

	public static string FetchContentJSON()
	{
		string jsonData		 = LoadFromServer( SERVER_CONTENT_DOWNLOAD_URL );
		string jsonSheetData = LoadFromServer( SERVER_CONTENT_SHEETS_URL );

		// Both downloads must succeed, so a half-fetched pair never overwrites the saved files.
		// The content JSON is still returned when only the sheets request failed, and an empty
		// string is returned when the content request failed.
		if( jsonData.Length > 0 && jsonSheetData.Length > 0)
		{
			SaveToResources( CONTENT_FILENAME, jsonData );
			SaveToResources( CONTENT_SHEETS_FILENAME, jsonSheetData );

			if(Application.isEditor)
			{
				SaveCMSConstantsCSharpFile( jsonData, jsonSheetData );
			}
		}

		return jsonData;
	}

	public static void FetchConfigJSON()
	{
		string jsonData = LoadFromServer( SERVER_CONFIG_URL );

		// Config is split into files only in the editor; elsewhere the downloaded text is dropped.
		if( jsonData.Length > 0 && Application.isEditor )
		{
			SplitAndSaveToResources( jsonData );
		}
	}

	public static void SaveCMSConstantsCSharpFile( string jsonData, string jsonSheetsData )
	{
		List< string > languages = new List< string >();
		List< string > keys = new List< string >();
		List< string > worksheets = new List< string >();

		// Content maps each language to an object of keys. Languages come from the top-level keys,
		// and content keys from the union of inner keys in first-seen order: {en:{a,b}, fr:{b,c}}
		// gives languages en, fr and keys a, b, c.
		Dictionary< string, object > data = MiniJSON.Json.Deserialize( jsonData ) as Dictionary<string, object>;
		Dictionary< string, object > sheetsDictionary = MiniJSON.Json.Deserialize( jsonSheetsData ) as Dictionary<string, object>;

		
		foreach( KeyValuePair< string, object > k in data )
		{
			languages.Add( k.Key );
			
			Dictionary<string, object> d = k.Value as Dictionary<string, object>;
			foreach( KeyValuePair< string, object > i in d )
			{
				if( !keys.Contains( i.Key ) )
				{
					keys.Add( i.Key );
				}
			}
		}

		// Each sheets entry holds a list of worksheet names, and all the lists are flattened into
		// one.
		foreach( KeyValuePair< string, object > o in sheetsDictionary )
		{
			List< object > l = o.Value as List<object>;

			foreach( var entry in l )
			{
				worksheets.Add( entry as string );
			}
		}
		
		SaveCMSConstantsCSharpFile( languages, keys, worksheets );
	}

	/// <summary>
	/// Names are written verbatim as enum members, so each must be a valid C# identifier for the
	/// generated file to compile. Worksheet and ContentKey begin with none, so their first real
	/// member is 1, while Language begins at 0.
	/// </summary>
	public static void SaveCMSConstantsCSharpFile( List<string> languages, List<string> keys, List<string> worksheets )
	{
		System.IO.Directory.CreateDirectory( Application.dataPath + CONSTANTS_FOLDER );
		FileStream stream = File.Create( Application.dataPath + CONSTANTS_FOLDER + CONSTANTS_NAME + ".cs" );
		
		string resultant = string.Empty;
		resultant += "public static class " + CONSTANTS_NAME + "\n";
		resultant += "{\n";
		resultant += "\tpublic enum Language\n";
		resultant += "\t{\n";
		
		foreach( string l in languages )
		{
			resultant += "\t\t" + l + ",\n";
		}
		resultant += "\t}\n";
		resultant += "\n";

		resultant += "    public enum Worksheet\n";
		resultant += "    {\n";
		resultant += "        none,\n";

		foreach( string w in worksheets )
		{
			resultant += "        " + w + ",\n";
		}

		resultant += "    }\n";
		resultant += "\n";

		resultant += "\tpublic enum ContentKey\n";
		resultant += "\t{\n";
		resultant += "\t\tnone,\n";
		
		foreach( string k in keys )
		{
			resultant += "\t\t" + k + ",\n";
		}
		resultant += "\t}\n";

		resultant += "}\n";


		byte[] test = new UTF8Encoding( ).GetBytes( resultant );
		stream.Write( test, 0, test.Length );
		stream.Close();
	}

	public static void SaveToResources( string fileName, string fileContent )
	{
		string basePath;
		
		if(Application.isEditor)
		{
			basePath = Application.dataPath;
		}
		else
		{
			basePath = Application.persistentDataPath;
		}

		basePath += "/Resources/" + RESOURCES_PATH;
		

		System.IO.Directory.CreateDirectory( basePath );
		// File.Create replaces any existing file, and the .txt suffix lets Unity import it as a
		// TextAsset.
		FileStream stream = File.Create( basePath + fileName + ".txt" );
		
		byte[] test = new UTF8Encoding( ).GetBytes( fileContent );
		stream.Write( test, 0, test.Length );
		stream.Close();
	}

	public static void SplitAndSaveToResources( string jsonData )
	{
		Dictionary< string, object > data = MiniJSON.Json.Deserialize( jsonData ) as Dictionary<string, object>;

		foreach( KeyValuePair< string, object > k in data )
		{
			// Each top-level key gets its own file: {Config:{...}} is saved as Config.json.txt,
			// holding that inner object re-serialized.
			SaveToResources( k.Key + ".json", MiniJSON.Json.Serialize( k.Value ) );
		}
	}

	public static bool SentNewEntryToServer( WWWForm newEntryForm )
	{

		WWW www = new WWW( SERVER_CONTENT_UPLOAD_URL, newEntryForm );
		
		while ( !www.isDone );
		
		// Blocks the calling thread until the request finishes; success means the STATUS header
		// contains "200", and a failed request may have no headers at all.
		if ( !www.responseHeaders.ContainsKey( "STATUS" ) || !www.responseHeaders["STATUS"].Contains( "200" ) )
		{
			Debug.LogError( www.error );
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns an empty string rather than null on failure, which is what the Length checks in the
	/// fetch methods rely on.
	/// </summary>
	private static string LoadFromServer( string path )
	{
		WWW www = new WWW( path );
		while ( !www.isDone );
		
		if ( !www.responseHeaders.ContainsKey( "STATUS" ) || !www.responseHeaders["STATUS"].Contains( "200" ) )
		{
			Debug.LogError( www.error );
			return string.Empty;
		}

		return www.text;
	}
}
