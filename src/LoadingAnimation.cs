/*
 * Spins its object a full turn around z every two seconds, endlessly.
 */
using UnityEngine;
using DG.Tweening;

public class LoadingAnimation : MonoBehaviour
{
	void Awake()
	{
		transform.DORotate(new Vector3(0, 0, -360), 2, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
	}
}
