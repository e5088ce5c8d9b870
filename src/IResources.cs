/*
 * Resource-loading contract with synchronous, bulk and callback-based asynchronous loads, plus
 * unloading. Even the generic Load<T> and LoadAll<T> return UnityEngine.Object, so callers must
 * cast the result.
 */
using System;
using UnityEngine;


public interface IResources
{
	UnityEngine.Object Load (string path);
	UnityEngine.Object Load (string path, Type type);
	UnityEngine.Object Load<T>(string path) where T : UnityEngine.Object;
	UnityEngine.Object[] LoadAll (string path, Type type);
	UnityEngine.Object[] LoadAll<T> (string path) where T :UnityEngine.Object;
	void LoadAsync (string path, Type type, System.Action<UnityEngine.Object> callback);
	void LoadAsync<T> (string path, System.Action<UnityEngine.Object> callback) where T : UnityEngine.Object;
	void Unload (UnityEngine.Object obj);
	void UnloadAll ();
}
