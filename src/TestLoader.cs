/*
 * Logs any object passed to AssetLoaded; Start and Update do nothing.
 */
using UnityEngine;

public class TestLoader : MonoBehaviour {
	
	
	void Start () {
	
	}
	
	
	
	void AssetLoaded(Object obj) {
		Debug.Log(obj);
	}
	
	void Update () {
	}
	
}
