using System;
using UnityEngine;

public class triggerGeneric : MonoBehaviour {
	public GameObject[] objects;
	public AnimationClip[] animations;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// The argument takes the form "objectIndex clipIndex", for example "1 0" plays the first clip
	/// on the second object.
	/// </summary>
	void trigger(string i)
	{
		string[] s = i.Split(' ');
		
		objects[Convert.ToInt32(s[0])].GetComponent<Animation>().Play(animations[Convert.ToInt32(s[1])].name);
		// Rewinding right after Play restarts the clip from the beginning even if it was already
		// playing.
		objects[Convert.ToInt32(s[0])].GetComponent<Animation>().Rewind(animations[Convert.ToInt32(s[1])].name);
	}

}
