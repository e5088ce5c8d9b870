/*
 * Routes game audio through two mixer groups, with sound effects going to SFXMixerGroup and music
 * to BGMixerGroup. Setup applies the saved mute settings and subscribes one handler per engine
 * event, and each handler plays a single effect; OnDestroy removes the same nine handlers.
 * PlayBackgroundMusic starts three looped tracks, and the intensity methods cross-fade between
 * them by list index, so PlayBackgroundMusic must run before any intensity call. The low-pass
 * methods blend the weights of the first two entries of AllSnapShots on BGMixer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using SoundKit;
using Brararia;

public class SuperBugsAudio : AudioManager
{
	public AudioMixer BGMixer;
	public AudioMixerGroup BGMixerGroup;
	public AudioMixerGroup SFXMixerGroup;
	public AudioMixerSnapshot[] AllSnapShots;
	
	List<SoundKit.SKSound> _backgroundSounds;
	int _intensity = 0;
	
	public override void Setup ()
	{
		base.Setup ();

		// The saved mutes (1 = muted) reach the mixer before anything plays.
		MuteSFX(Services.Data.GetInt(PauseView.SFX_MUTED_KEY) == 0);
		MuteMusic(Services.Data.GetInt(PauseView.BG_MUTED_KEY) == 0);
		
		// Each += here has a matching -= in OnDestroy, and any new handler needs both, or the
		// engine keeps a reference to this component after it is destroyed.
		Services.Engine.EventGameAllBacteriaCleared += GameServices_Engine_EventGameAllBacteriaCleared;
		Services.Engine.EventAntibioticsUsed += GameServices_Engine_EventAntibioticUsed;
		Services.Engine.EventAntibioticResearched += GameServices_Engine_EventAntibioticResearched;
		Services.Engine.EventBacteriaDied += GameServices_Engine_EventBacteriaDied;
		Services.Engine.EventGameOver += GameServices_Engine_EventGameOver;
		Services.Engine.EventBacteriaStrainCreated += GameServices_Engine_EventBacteriaStrainCreated;
		Services.Engine.EventBacteriaCloned += GameServices_Engine_EventBacteriaCloned;
		Services.Engine.EventBacteriaBecameResistant += GameServices_Engine_EventBacteriaBecameResistant;
		Services.Engine.EventReleasingAntibiotics += GameServices_Engine_EventReleasingAntibiotics;
	}
	
	public void PlaySFX(AudioTrigger trigger)
	{
		// Setting the output group on the returned sound's AudioSource sends the effect through
		// the mixer where MuteSFX sets SFXVolume.
		PlaySound(trigger, false).audioSource.outputAudioMixerGroup = SFXMixerGroup;
	}
	
	public void PlaySFX(AudioTrigger trigger, float pitch)
	{
		SKSound sound = PlaySound(trigger, false);
		sound.audioSource.outputAudioMixerGroup = SFXMixerGroup;
		// AudioSource pitch is a playback rate: 1 is unchanged, 2 is an octave up, and 0.5 is an
		// octave down.
		sound.audioSource.pitch = pitch;
	}
	
	void GameServices_Engine_EventAntibioticResearched (bool animate)
	{
		PlaySFX(AudioTrigger.NewAntibioticsAvailable);
	}

	void GameServices_Engine_EventReleasingAntibiotics ()
	{
		PlaySFX(AudioTrigger.ApplyAntibiotics);
	}

	void GameServices_Engine_EventBacteriaBecameResistant ()
	{
		PlaySFX(AudioTrigger.BacteriaBecameResistant);
	}

	void GameServices_Engine_EventBacteriaCloned ()
	{
		PlaySFX(AudioTrigger.BacteriaReproduce);
	}
	
	void GameServices_Engine_EventBacteriaStrainCreated ()
	{
		PlaySFX(AudioTrigger.BacteriaAppeared);
	}

	void GameServices_Engine_EventGameOver ()
	{
		PlaySFX(AudioTrigger.GameOver);
	}

	void GameServices_Engine_EventBacteriaDied ()
	{
		PlaySFX(AudioTrigger.BacteriaDie);
	}

	void GameServices_Engine_EventAntibioticUsed (bool animate)
	{
		PlaySFX(AudioTrigger.NewAntibioticResearched);
	}

	void GameServices_Engine_EventGameAllBacteriaCleared ()
	{
		PlaySFX(AudioTrigger.BoardCleared);
	}

	public void MuteSFX(bool muteState)
	{
		// Passing true sets the exposed SFXVolume to 0 dB and passing false sets it to -80 dB.
		// Setup passes true when the saved value is 0, so an unmuted save plays at full volume.
		SFXMixerGroup.audioMixer.SetFloat("SFXVolume", muteState ? 0 : -80);
	}
	
	public void MuteMusic(bool muteState)
	{
		// Works like MuteSFX, except that true sets BGVolume to 9 dB instead of 0 dB.
		BGMixerGroup.audioMixer.SetFloat("BGVolume", muteState ? 9 : -80);
	}
	
	public void PlayBackgroundMusic()
	{
		// List order is the intensity order: index 0 is the base music, and indexes 1 and 2 are
		// the level layers.
		_backgroundSounds = new List<SKSound>();
		
		SKSound backgroundmusic = PlaySoundLooped(AudioTrigger.BackgroundMusic);
		// Only this first track is faded in. The other two loop from the same start at volume 0,
		// so a later cross-fade brings them in mid-track rather than from the beginning.
		backgroundmusic.audioSource.volume = 0;
		backgroundmusic.fadeInMusic(2.0f, 1.0f, null);
		backgroundmusic.audioSource.outputAudioMixerGroup = BGMixerGroup;
		_backgroundSounds.Add(backgroundmusic);
		
		backgroundmusic = PlaySoundLooped(AudioTrigger.BackgroundLevel1);
		backgroundmusic.audioSource.outputAudioMixerGroup = BGMixerGroup;
		backgroundmusic.audioSource.volume = 0;
		_backgroundSounds.Add(backgroundmusic);
			
		backgroundmusic = PlaySoundLooped(AudioTrigger.BackgroundLevel2);
		backgroundmusic.audioSource.outputAudioMixerGroup = BGMixerGroup;
		backgroundmusic.audioSource.volume = 0;
		_backgroundSounds.Add(backgroundmusic);
	}
	
	public void IncreaseBackgroundInensity ()
	{
		// This bound keeps _intensity within 0..Count-1. With three tracks, calls step it from 0
		// to 1 and then to 2, and a further call does nothing. Each step fades the current track
		// out and the next one in.
		if(_intensity < _backgroundSounds.Count-1)
		{
			_backgroundSounds[_intensity].fadeOut(1);
			_intensity++;
			_backgroundSounds[_intensity].fadeInMusic(1, 1.0f, null);
		}
	}
	
	public void LowerBackgroundInensity ()
	{
		// Mirrors IncreaseBackgroundInensity, stopping at 0.
		if(_intensity > 0)
		{
			_backgroundSounds[_intensity].fadeOut(1);
		    _intensity--;
			_backgroundSounds[_intensity].fadeInMusic(1, 1.0f, null);
		}
	}
	
	public void ResetBackgroundInensity ()
	{
		// Goes straight back to track 0 from any higher level with a single cross-fade, and does
		// nothing when already at 0.
		if(_intensity > 0)
		{
			_backgroundSounds[_intensity].fadeOut(1);
		    _intensity = 0;
			_backgroundSounds[_intensity].fadeInMusic(1, 1.0f, null);
		}
	}

	public void BlendBetweenSnapShots(float[] weights, float speed)
	{
		// Each weight pairs by index with an entry of AllSnapShots, so the two arrays must have
		// the same length and order.
		BGMixer.TransitionToSnapshots(AllSnapShots, weights, speed);
	}
	
	public void FadeOutLowPass()
	{
		// Puts full weight on the second snapshot and none on the first, reached over 1 second;
		// FadeInLowPass does the reverse.
		float[] weights = new float[]
		{
			0.0f,
			1.0f
		};
		
		BlendBetweenSnapShots(weights, 1.0f);
	}
	
	public void FadeInLowPass()
	{
		float[] weights = new float[]
		{
			1.0f,
			0.0f
		};
		
		BlendBetweenSnapShots(weights, 1.0f);
	}
	
	void OnDestroy()
	{
		Services.Engine.EventGameAllBacteriaCleared -= GameServices_Engine_EventGameAllBacteriaCleared;
		Services.Engine.EventAntibioticsUsed -= GameServices_Engine_EventAntibioticUsed;
		Services.Engine.EventAntibioticResearched -= GameServices_Engine_EventAntibioticResearched;
		Services.Engine.EventBacteriaDied -= GameServices_Engine_EventBacteriaDied;
		Services.Engine.EventGameOver -= GameServices_Engine_EventGameOver;
		Services.Engine.EventBacteriaStrainCreated -= GameServices_Engine_EventBacteriaStrainCreated;
		Services.Engine.EventBacteriaCloned -= GameServices_Engine_EventBacteriaCloned;
		Services.Engine.EventBacteriaBecameResistant -= GameServices_Engine_EventBacteriaBecameResistant;
		Services.Engine.EventReleasingAntibiotics -= GameServices_Engine_EventReleasingAntibiotics;
	}
}
