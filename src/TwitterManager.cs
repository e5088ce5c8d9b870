using System;
using UnityEngine;

/// <summary>
/// Shares text by opening the tweet page with the text filled in.
/// </summary>
public class TwitterManager : MonoBehaviour
{
	private const string TWEET_URL = "https://twitter.com/intent/tweet?text=";

	public void Tweet( string text )
	{
		Application.OpenURL( TWEET_URL + Uri.EscapeDataString( text ) );
	}
}
