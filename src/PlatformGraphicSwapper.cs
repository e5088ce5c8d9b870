/*
 * Shows the Android graphic on Android, and the iOS graphic on every other platform (including the
 * editor), hiding the other one.
 */
using UnityEngine;

public class PlatformGraphicSwapper : MonoBehaviour
{
	public GameObject AndroidGraphic;
	public GameObject iosGraphic;

    void Start()
    {
		if (Application.platform == RuntimePlatform.Android)
		{
			EnableAndroid();
		}
		else
		{
			EnableIos();
		}
    }

	void EnableIos()
	{
		AndroidGraphic.SetActive(false);
		iosGraphic.SetActive(true);
	}

	void EnableAndroid()
	{
		AndroidGraphic.SetActive(true);
		iosGraphic.SetActive(false);
	}
}
