/*
 * Value struct pairing an ID with an interval and a last timestamp.
 */
using UnityEngine;

public struct BacteriaInfo
{
	public int ID;
	public float TimeBetweenBacteria;
	public float LastTimeStamp;
}
