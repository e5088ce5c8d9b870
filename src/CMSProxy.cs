/*
 * Loads localised text and config sheets from bundled JSON resources, can replace both with
 * downloaded JSON, and serves lookups through the ICMS members. Setup parses the content resource
 * and raises the language events, then fills AllConfigSheets from three per-sheet resources
 * through a reflection mapper that copies each JSON row onto a new value object.
 * RefreshContentDuringRuntime asks the loader component for new JSON, and its download handlers
 * reparse and raise the events again. The current language is static, so instance lookups and the
 * static lookup share it, and changing it raises OnLanguageChanged so listeners redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiniJSON;
using UnityEngine;

[RequireComponent(typeof(CMSLoaderRuntime))]
public class CMSProxy : AbstractService, ICMS  
{
	/// <summary>
	/// Events start with an empty delegate so they can be raised without a null check before anyone
	/// subscribes.
	/// </summary>
	public event ContentEvent OnLanguageDataLoaded = delegate { };
	public event ContentEvent OnLanguageChanged = delegate { };
	public event ConfigEvent OnConfigDataLoaded = delegate { };
	
	/// <summary>
	/// Markup-to-tag table used by both colour parsers: "[color-default]" becomes "^cffff" and
	/// "[color-black]" becomes "^C492d06ff", since values longer than four characters take "^C" and
	/// others "^c".
	/// </summary>
	public static readonly Dictionary<string, string> COLORS = new Dictionary<string, string>()
	{
		{"default", "ffff"},
		{"black", "492d06ff"}
	};
	
	/// <summary>
	/// Static, so every instance and GetLocalisedStringStatic read the same language.
	/// </summary>
	private static CMSConstants.Language CurrentLanguage = CMSConstants.Language.en_GB;
	private IDictionary _deserialisedContentJSON;
	private AllConfigSheets _allConfigSheets;
	/// <summary>
	/// Cache of ContentKey names, filled on the first KeyExists call.
	/// </summary>
	private string[] _contentIDs = null;
	private CMSLoaderRuntime _cmsLoaderRuntime;

	public override void Setup()
	{
		_cmsLoaderRuntime = GetComponent<CMSLoaderRuntime>();
		
		// The events are raised here during Setup, so only subscribers already attached see this
		// first load; the text swappers cover this by drawing themselves in Start.
		LoadContentFromJSON(Resources.Load(CMSLoader.RESOURCES_CONTENT_JSON).ToString());
		
		_allConfigSheets = new AllConfigSheets();		
		// The config sheet is a list whose first row becomes the single ConfigVO.
		_allConfigSheets.Config = LoadFromJSON<ConfigVO>(Resources.Load(CMSLoader.RESOURCES_PATH + "Config.json").ToString());
		_allConfigSheets.Levels = LoadListFromJSON<LevelVO>(Resources.Load(CMSLoader.RESOURCES_PATH + "Levels.json").ToString());
		_allConfigSheets.Achievements = LoadListFromJSON<AchievementsVO>(Resources.Load(CMSLoader.RESOURCES_PATH + "Achievements.json").ToString());
	}

	private void LoadContentFromJSON(string jsonData)
	{
		if (!String.IsNullOrEmpty(jsonData) )
		{	
			// A root that is not a dictionary leaves the field null, and GetDictionaryForLanguage
			// then tries the bundled resource again.
			_deserialisedContentJSON = Json.Deserialize(jsonData) as IDictionary;
			OnLanguageDataLoaded(this, GetCurrentLanguage());
			OnLanguageChanged(this, GetCurrentLanguage());
		}
		else
		{
			Debug.LogError("Could not load JSON data");
		}
	}

	private void LoadConfigFromJSON(string jsonData)
	{
		if (!String.IsNullOrEmpty(jsonData) )
		{	
			// The root maps sheet names to sheet data; each sheet is serialised back to text so
			// the row mapper can parse it alone. Unknown sheet names are skipped, and
			// _allConfigSheets must already exist from Setup.
			Dictionary<string,object> wholeSheet = Json.Deserialize(jsonData) as Dictionary<string,object>;
			
			foreach (KeyValuePair<string, object> sheet in wholeSheet)
			{
				string subSheetJSON = Json.Serialize(sheet.Value);
				
				switch(sheet.Key)
				{
					case "Config":
						_allConfigSheets.Config = LoadFromJSON<ConfigVO>(subSheetJSON);
						break;
					
					case "Levels":
						_allConfigSheets.Levels = LoadListFromJSON<LevelVO>(subSheetJSON);
						break;
					
					case "Achievements": 
						_allConfigSheets.Achievements = LoadListFromJSON<AchievementsVO>(subSheetJSON);
						break;
					
					default:
					break;
				}
			}
			
			// Raised once, after every sheet in the payload has been applied.
			OnConfigDataLoaded(this);
		}
		else
		{
			Debug.LogError("Could not load JSON data");
		}
	}

	private int GetNumberOfLanguages()
	{
		return Enum.GetNames(typeof(CMSConstants.Language)).Length;
	}

	/// <summary>
	/// Returns the language's key-to-text table, reparsing the bundled content resource first if
	/// nothing has been loaded yet; a language absent from the JSON gives null.
	/// </summary>
	private IDictionary GetDictionaryForLanguage(CMSConstants.Language language)
	{
		if (_deserialisedContentJSON == null)
		{
			_deserialisedContentJSON = Json.Deserialize(Resources.Load(CMSLoader.RESOURCES_CONTENT_JSON).ToString()) as IDictionary;
			
			if (_deserialisedContentJSON == null)
			{
				Debug.LogError("Can't access JSON field data because JSON file was not serialized");
				return null;
			}
			
			return (IDictionary)_deserialisedContentJSON[language.ToString()];
		}
		else
		{
			return (IDictionary)_deserialisedContentJSON[language.ToString()];
		}
	}

	public void RefreshContentDuringRuntime()
	{
		// On the web player nothing is fetched.
		if (Application.isWebPlayer == true)
		        return;
		        
		if (Application.isPlaying)
		{
			if (_cmsLoaderRuntime == null)
			{
				_cmsLoaderRuntime = GetComponent<CMSLoaderRuntime>();
			}
			
			// Removing before adding keeps a single subscription however many times a refresh is
			// requested.
			_cmsLoaderRuntime.OnContentDownloaded -= HandleOnContentDownloaded;
			_cmsLoaderRuntime.OnContentDownloaded += HandleOnContentDownloaded;
			_cmsLoaderRuntime.FetchContentJSON();
			
			_cmsLoaderRuntime.OnConfigDownloaded -= HandleOnConfigDownloaded;
			_cmsLoaderRuntime.OnConfigDownloaded += HandleOnConfigDownloaded;
			_cmsLoaderRuntime.FetchConfigJSON();
		}
		else
		{
			// Outside play mode the static loader does the fetch instead of the component.
			CMSLoader.FetchContentJSON();
		}
	}
	
	#region ICMS Members

    public AllConfigSheets GetAllConfigSheetsVOs()
    {
    	return _allConfigSheets;
    }
    
    public ConfigVO GetConfigVO()
    {
    	return _allConfigSheets.Config;
    }
    
    public List<LevelVO> GetLevels()
    {
    	return _allConfigSheets.Levels;
    }
    
    public List<AchievementsVO> GetAchievements()
    {
    	return _allConfigSheets.Achievements;
    }
    	
	public CMSConstants.Language GetCurrentLanguage()
	{
		return CurrentLanguage;
	}

	public void SetCurrentLanguage(CMSConstants.Language newCurrentLanguage)
	{
		CurrentLanguage = newCurrentLanguage;
		OnLanguageChanged(this, CurrentLanguage);
	}

	/// <summary>
	/// Steps to the next enum value and wraps, e.g. with three languages value 2 becomes 3, which
	/// is out of range, so 0; this relies on language values running from 0 without gaps.
	/// </summary>
	public void NextLanguage()
	{
		int newLangInt = (int)CurrentLanguage;
		
		newLangInt++;
		if (newLangInt >= GetNumberOfLanguages())
			newLangInt = 0;

		CurrentLanguage = (CMSConstants.Language)newLangInt;
		OnLanguageChanged(this, CurrentLanguage);
	}

	private void HandleOnContentDownloaded(string jsonData)
	{
		if (!String.IsNullOrEmpty(jsonData) )
		{	
			LoadContentFromJSON(jsonData);
			if (Debug.isDebugBuild) Debug.Log("Refreshing Content successful");
		}
		else
		{
			Debug.LogError("Content data returned from CMS Loader was empty or null");
		}
	}

	private void HandleOnConfigDownloaded(string jsonData)
	{
		if (!String.IsNullOrEmpty(jsonData) )
		{	
			LoadConfigFromJSON(jsonData);
			if (Debug.isDebugBuild) Debug.Log("Refreshing Config successful");
		}
		else
		{
			Debug.LogError("Config data returned from CMS Loader was empty or null");
		}
	}
	
	/// <summary>
	/// Same lookup as the instance path but without instance state: it checks the key against
	/// ContentKey names, reloads and parses the bundled content resource on every call, reads the
	/// current language's table and applies colour tags inline. Unknown keys return MISSING_STRING,
	/// the "none" key returns a fixed placeholder, and parse or lookup failures return "CMSError".
	/// </summary>
	static public string GetLocalisedStringStatic(string key) 
	{
		string localisedText = CMSConfig.MISSING_STRING;
		
		if (KeyExistsStatic(key))
		{
			// Once the key is known the fallback becomes empty rather than MISSING_STRING.
			localisedText = string.Empty;
			
			if (key == "none")
			{
			  return "CMS ID set to none";
			}			
			
			string allJSONTest = Resources.Load(CMSLoader.RESOURCES_CONTENT_JSON).ToString();

			var alldeserialisedContent = Json.Deserialize(allJSONTest) as IDictionary;
			if (alldeserialisedContent == null)
			{
				Debug.LogError("Can't access JSON field data because JSON file was not serialized");
				return "CMSError";
			}

			var deserialisedContent = (IDictionary)alldeserialisedContent[CurrentLanguage.ToString()];

			if (deserialisedContent == null)
			{
				Debug.LogError("Can't access JSON data because JSON field '" + CurrentLanguage.ToString() + "' could not be found");
				return "CMSError";
			}

			var deserialisedText = deserialisedContent[key];
			
			if (deserialisedText == null)
			{
				Debug.LogError("Object returned for key '" + key + "' and language '" + CurrentLanguage.ToString() + "' is null. Maybe the spreadsheet is missing this language or that key has not been translated?");
				return "CMSError";
			}

			localisedText = deserialisedText.ToString();

			if (localisedText == null)
			{
				Debug.LogError("Could not find text for key '" + key);
				localisedText = CMSConfig.MISSING_STRING;
			}
			
			foreach (var localisation in COLORS)
			{
				string colorTag = localisation.Value;
				colorTag = colorTag.Length > 4 ? "^C" + colorTag : "^c" + colorTag;
				localisedText = localisedText.Replace("[color-" + localisation.Key + "]", colorTag);
			}
		}
		else 
		{
			Debug.LogError("The supplied key '" + key + "' does not exist in the content spreadsheet.");
		}
		
		return localisedText;
	}

	public string GetLocalisedString(string key)
	{
		string localisedText = CMSConfig.MISSING_STRING;
		
		if (KeyExists(key))
		{
			// KeyExists has confirmed the string is a ContentKey name, so this parse finds a
			// member.
			CMSConstants.ContentKey enumKey = (CMSConstants.ContentKey)Enum.Parse(typeof(CMSConstants.ContentKey), key);
			localisedText = GetLocalisedString(enumKey);
		}
		else 
		{
			Debug.LogError("The supplied key '" + key + "' does not exist in the content spreadsheet.");
		}
		
		return localisedText;
	}

	public string GetLocalisedString(CMSConstants.ContentKey key)
	{
		return GetLocalisedString(key, CurrentLanguage);
	}

	public string GetLocalisedString(CMSConstants.ContentKey key, CMSConstants.Language language)
	{
		// none is the default key value, so a key that was never set returns MISSING_STRING
		// instead of being looked up.
		if (key == CMSConstants.ContentKey.none)
		{
			Debug.LogError("Key is still set to the default value of CMSConstants.ContentKey.none.");
			return CMSConfig.MISSING_STRING;
		}
		
		var deserialisedContent = GetDictionaryForLanguage(language);

		if (deserialisedContent == null)
		{
			Debug.LogError("Can't access JSON data because JSON field '" + language + "' could not be found");
			return CMSConfig.MISSING_STRING;
		}

		// The enum name is the JSON key, so the content JSON's keys must match ContentKey names
		// exactly.
		var deserialisedText = deserialisedContent[key.ToString()];
		if (deserialisedText == null)
		{
			Debug.LogError("Object returned for key '" + key + "' and language '" + language + "' is null. Maybe the spreadsheet is missing this language or that key has not been translated?");
			return CMSConfig.MISSING_STRING;
		}

		string localisedText = deserialisedText.ToString();

		if (localisedText == null)
		{
			Debug.LogError("Could not find text for key '" + key);
			return CMSConfig.MISSING_STRING;
		}
		
		return ParseStringColourFormatting(localisedText);
	}
	
	public bool KeyExists(string key)
	{
		if (_contentIDs == null)
			_contentIDs = Enum.GetNames(typeof(CMSConstants.ContentKey));
		
		return _contentIDs.Contains(key);
	}
	
	static public bool KeyExistsStatic(string key)
	{
		string[] contentIDs = Enum.GetNames(typeof(CMSConstants.ContentKey));	
		return contentIDs.Contains(key);
	}
	
	/// <summary>
	/// Applies each COLORS entry in turn, replacing every "[color-name]" occurrence; names not in
	/// the table are left as written.
	/// </summary>
	public string ParseStringColourFormatting(string content)
	{
		foreach (var localisation in COLORS)
		{
			string colorTag = localisation.Value;
			colorTag = colorTag.Length > 4 ? "^C" + colorTag : "^c" + colorTag;
			content = content.Replace("[color-" + localisation.Key + "]", colorTag);
		}
		
		return content;
	}

	#endregion

	/// <summary>
	/// Maps every row and keeps only the first.
	/// </summary>
	T LoadFromJSON<T>(string jsonData) where T: new()
	{
		return LoadListFromJSON<T>(jsonData)[0];
	}
	
	/// <summary>
	/// Turns a JSON array of objects into one T per row: each key names a public field of T and its
	/// value is converted to that field's type by reflection, while keys with no matching field are
	/// ignored. A key shaped like name[x] targets a dictionary entry, with x as its key, or an
	/// array element, with x as its index.
	/// </summary>
	List<T> LoadListFromJSON<T>(string jsonData) where T: new()
    {
    	List<T> all = new List<T>();
    	
        List<object> deSerialisedJSON = Json.Deserialize(jsonData) as List<object>;
        
    	// Each array element is cast to a string-keyed dictionary, so the rows must be JSON
    	// objects.
    	foreach (Dictionary<string, object> row in deSerialisedJSON)
    	{
    		T vo = new T();
    		 
    		foreach (KeyValuePair<string, object> field in row)
        	{
        		string fieldName = field.Key;
        		object value = field.Value;
        		
        		// Check for arrays e.g.test[0] 
        		string arrayKey = null;
        		// Splits e.g. "test[12]": startBracket is 4 and the length is 8, so the substring
        		// starts at 5 with length 8 - 6 = 2, giving arrayKey "12" and fieldName "test".
        		if (fieldName.Contains("[") && fieldName.EndsWith("]"))
        		{   			
        			int startBracket = fieldName.IndexOf('[');
        			int endBracket = fieldName.Length;	
        			
        			arrayKey = fieldName.Substring(startBracket+1, endBracket-(startBracket+2));
        			fieldName = fieldName.Substring(0, startBracket);
        		}
        		
        		FieldInfo info = vo.GetType().GetField(fieldName);
        		
        		if (info != null)
        		{ 
        			Type fieldType = info.FieldType;

					// Dictionary fields are handled here only with a bracketed key; without one
					// they fall through to the later branches.
					if (fieldType.GetInterfaces().ToList().Contains(typeof(IDictionary)) && arrayKey != null)
					{
						Type[] typeArgs = fieldType.GetGenericArguments();
						
						// Only the first two generic arguments are read, so the field must be a
						// generic dictionary type such as Dictionary<K,V>.
						Type keyType = typeArgs[0];
						Type valueType = typeArgs[1];
						
						object keyValue;
						
						if (keyType.IsEnum)
							keyValue = Enum.Parse(keyType, arrayKey);
						else
							keyValue = Convert.ChangeType(arrayKey, keyType);
						
						
						object valueValue;
						
						if (valueType.IsEnum)
							valueValue = Enum.Parse(valueType, value.ToString());
						else
							valueValue = Convert.ChangeType(value, valueType);
					
					 
					
						// Adds into the instance the field already holds, so the value object must
						// create its dictionaries itself; a repeated key makes Add throw.
						MethodInfo addMethod = fieldType.GetMethod("Add");
						addMethod.Invoke(info.GetValue(vo), new object[] { keyValue, valueValue });


					}
        			else if (fieldType.IsArray)
        			{   			
						Type elementType = fieldType.GetElementType();
						// Each indexed column rebuilds the array one element longer: "score[2]"
						// makes a three-element array, copies elements 0 and 1 from the current
						// array and puts the new value at 2. Columns for one array must therefore
						// arrive in index order from 0, each one past the last.
						int arraySize = Convert.ToInt32(arrayKey) + 1;
							
						ConstructorInfo arrayConstructor = fieldType.GetConstructors()[0];
						Array array = arrayConstructor.Invoke(new object[] { arraySize }) as Array;
								
						Array oldArray = info.GetValue(vo) as Array;
						
						for (int i = 0; i < arraySize; i++)
						{
							if (i < arraySize - 1)
								array.SetValue(Convert.ChangeType(oldArray.GetValue(i), elementType), i);
							else	
								array.SetValue(Convert.ChangeType(value, elementType), i);
						}
						
						info.SetValue(vo, array);	    			
        			}
        			else if (fieldType.IsEnum) 
        			{
        				// Enum fields take the member named by the value's text.
        				info.SetValue(vo, Enum.Parse(fieldType, value.ToString()));
        			}
        			else
        			{
        				info.SetValue(vo, Convert.ChangeType(value, fieldType));
        			}
        		}
        	}
    		
    		all.Add(vo);
    	}
    	
    	return all;
    }
}
