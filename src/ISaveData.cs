/*
 * Key-value store for floats, ints and strings. The views call Save after changing values to
 * persist them.
 */
using UnityEngine;

public interface ISaveData {
	
	void SetFloat(string key, float data);
	void SetInt(string key, int data);
	void SetString(string key, string data);
	
	float GetFloat(string key);
	int GetInt(string key);
	string GetString(string key);
	
	bool HasKey(string key);
	
	void Save();
	void Clear();
}
