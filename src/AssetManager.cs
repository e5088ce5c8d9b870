/*
 * A MonoBehaviour whose Start and Update hooks are empty.
 */
using UnityEngine;

public class AssetManager : MonoBehaviour {

    void Start() {
	
    }
	
    void Update() {
	
    }
}
