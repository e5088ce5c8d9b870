/*
 * Runs a repeating electric flicker on this object's shared material from the moment an antibiotic
 * is researched until antibiotics are used or the game stops. Each pulse turns the object on and,
 * after a random delay of 0 to 0.5 seconds, tweens _Strength from 1 to 0 over 0.2 seconds. The
 * object then hides, and the next pulse is scheduled by name after a random wait of 0 to 1 second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ElectricityButton : MonoBehaviour {

	Material _electricityMaterial;

	IEnumerator Start()
	{
		_electricityMaterial = transform.GetComponent<Renderer>().sharedMaterial;

		Brararia.Services.Engine.EventAntibioticResearched += HandleNewAntibioticsResearched;
		Brararia.Services.Engine.EventAntibioticsUsed += HandleAntibioticsUsed;
		Brararia.Services.Engine.EventGameStopped += HandleGameStopped;

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		gameObject.SetActive(false);
	}

	void HandleGameStopped()
	{
		HandleAntibioticsUsed(false);
	}

	void HandleAntibioticsUsed(bool animate)
	{
		_electricityMaterial.SetFloat("_Strength", 0f);
		_electricityMaterial.DOKill();
		// Kills both the running tween and any pending Invoke, so the pulse chain cannot start
		// again after this hide.
		CancelInvoke("PulseElectricity");
		gameObject.SetActive(false);
	}

	void HandleNewAntibioticsResearched(bool animate)
	{
		PulseElectricity();
	}

	void PulseElectricity()
	{
		gameObject.SetActive(true);
		_electricityMaterial.SetFloat("_Strength", 1f);
	
		_electricityMaterial.DOFloat(0f, "_Strength", 0.2f).SetEase(Ease.InQuad).
			SetDelay(UnityEngine.Random.Range(0f, 0.5f)).OnComplete(ElectricityComplete);
	}

	void ElectricityComplete()
	{
		gameObject.SetActive(false);

		// The chain continues through ElectricityComplete until HandleAntibioticsUsed cancels it.
		Invoke("PulseElectricity", UnityEngine.Random.Range(0f, 1f));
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
		Brararia.Services.Engine.EventAntibioticResearched -= HandleNewAntibioticsResearched;
		Brararia.Services.Engine.EventAntibioticsUsed -= HandleAntibioticsUsed;
		Brararia.Services.Engine.EventGameStopped -= HandleGameStopped;
	}
}
