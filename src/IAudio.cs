/*
 * Audio service contract: effects can play, play once or stop by name, and music plays at half
 * volume by default, optionally cross-fading.
 */
using UnityEngine;
using Brararia;

public interface IAudio
{
	void PlaySFX(string name, float volume = 1, float delay = 0, bool loop = false);

	void PlaySFXOnce(string name, float volume = 1, float delay = 0, bool loop = false);

	void StopSFX(string name);
	
	void PlayMusic(string name, float volume = 0.5f, float delay = 0, bool crossFade = false);

	void StopMusic(string name);
}
