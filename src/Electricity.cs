/*
 * Flashes an electric shader effect once each time the engine raises its antibiotics-used event:
 * the object switches on, its material's _Strength tweens from 1 to 0, and the object switches off
 * again. While it is visible, the noise offsets are re-randomised every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Electricity : MonoBehaviour
{
	Material _electricityMaterial;

	IEnumerator Start()
	{
		// Because this is sharedMaterial, the property changes below reach every renderer that
		// uses this material.
		_electricityMaterial = transform.GetComponent<Renderer>().sharedMaterial;

		Brararia.Services.Engine.EventAntibioticsUsed += HandleNewAntibioticsResearched;

		// The object stays active for two frames after it subscribes, and only then hides itself.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		gameObject.SetActive(false);
	}

	void HandleNewAntibioticsResearched(bool animate)
	{
		gameObject.SetActive(true);
		_electricityMaterial.SetFloat("_Strength", 1f);

		_electricityMaterial.DOFloat(0f, "_Strength", 0.5f).SetEase(Ease.InQuad).
			SetDelay(0.2f).OnComplete(ElectricityComplete);
	}

	void ElectricityComplete()
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (gameObject.activeSelf)
		{
			_electricityMaterial.SetFloat("_NoiseX", UnityEngine.Random.Range(-2f, 2f));
			_electricityMaterial.SetFloat("_NoiseY", UnityEngine.Random.Range(-2f, 2f));	
		}
	}

	void OnDestroy()
	{
		Brararia.Services.Engine.EventAntibioticsUsed -= HandleNewAntibioticsResearched;
	}
}
