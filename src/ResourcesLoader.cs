using UnityEngine;
using System.Collections;

public class ResourcesLoader : MonoBehaviour {
	
	public Object LoadAsset(string path) {
		return Resources.Load(path);
	}
	
	// Take in a callback Action so we know when the asset is loaded
	public void LoadAssetAsync(string path, System.Action<Object> callback) {
		// The coroutine runs on this component, so disabling or destroying it stops the load and
		// the callback never fires.
		StartCoroutine(LoadAsync(path, callback));
	}
	
	/// <summary>
	/// Receives null when nothing exists at the path.
	/// </summary>
	IEnumerator LoadAsync(string path, System.Action<Object> callback) {
		// Load asynchronously
		ResourceRequest request = Resources.LoadAsync(path);
		
		// Wait until it's done loading
		yield return request;
		
		// Send the loaded asset in the callback function
		callback(request.asset);
	}
	
	

	public Object[] LoadAll(string path) {
		return Resources.LoadAll(path);
	}
}
