/*
 * Each frame, moves two sliders halfway toward targets derived from Percent, filling the small bar
 * below 15 and the main bar from 15 up.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BarDisplay : MonoBehaviour
{
	private const int SCREEN_SIZE = 1024;
	public RectTransform Rect;
	public float standardXPos;
	public Slider Bar;
	public Slider SmallBar;
	[Range(0, 100)] public int Percent;

	public int dir = 1;
	public float amount = 0.5f;

	public virtual void Update()
	{
		if (Percent < 15) {
			Bar.value = 0;
			SmallBar.value = Mathf.Lerp (SmallBar.value, Percent * 10, 0.5f);
		} else {
			SmallBar.value = 100;
			// For example, Percent 15 targets 6.6 and Percent 100 targets 100.1.
			Bar.value = Mathf.Lerp (Bar.value, (Percent - 9) * 1.1f, 0.5f);
		}
	}
}
