/*
 * Wraps PlayerPrefs as the ISaveData service. Getters on a missing key return 0, 0f or an empty
 * string, so only HasKey tells a stored zero from an absent key.
 */
using UnityEngine;
using Brararia;

namespace Brararia
{
	public class SaveData : AbstractService, ISaveData
	{
		public override void Setup()
		{
			//Nothing to Setup just now
		}
		
		// Stores Data
		public void SetFloat( string key, float data ){ PlayerPrefs.SetFloat(key, data);	}
		public void SetInt( string key, int data ){ PlayerPrefs.SetInt(key, data);	}
		public void SetString( string key, string data ){ PlayerPrefs.SetString(key, data);	}
		
		//Retreives Data
		public float GetFloat( string key){ return PlayerPrefs.GetFloat(key);	}
		public int GetInt( string key){ return PlayerPrefs.GetInt(key);	}
		public string GetString( string key){ return PlayerPrefs.GetString(key);	}

		public bool HasKey( string key ){ return PlayerPrefs.HasKey( key );}
		public void Save(){ PlayerPrefs.Save();	}
		/// <summary>
		/// Saves right after deleting, so the wipe reaches disk without waiting for a later Save.
		/// </summary>
		public void Clear(){ PlayerPrefs.DeleteAll(); Save(); }
	}
}
