using System;
using System.Collections.Generic;
using UnityEngine;
using SoundKit;

/// <summary>
/// One clip set in the inspector for a trigger.
/// </summary>
[Serializable]
public class TriggerClip
{
	public AudioTrigger Trigger;
	public AudioClip Clip;
}

/// <summary>
/// Plays the clip set for each trigger on AudioSources of this object; a source is reused once its
/// sound has finished. A trigger with no clip plays a silent placeholder.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private const int PLACEHOLDER_FREQUENCY = 44100;

	public List<TriggerClip> Clips = new List<TriggerClip>();

	private Dictionary<AudioTrigger, AudioClip> _clips;
	private List<SKSound> _sounds;

	public virtual void Setup()
	{
		_clips = new Dictionary<AudioTrigger, AudioClip>();
		_sounds = new List<SKSound>();
		foreach( TriggerClip entry in Clips )
		{
			if( entry.Clip != null )
			{
				_clips[ entry.Trigger ] = entry.Clip;
			}
		}
	}

	public SKSound PlaySound( AudioTrigger trigger, bool loop )
	{
		AudioClip clip;
		if( !_clips.TryGetValue( trigger, out clip ) )
		{
			Debug.LogWarning( "No sound for " + trigger + ", a silent one plays instead" );
			clip = AudioClip.Create( trigger.ToString(), PLACEHOLDER_FREQUENCY, 1, PLACEHOLDER_FREQUENCY, false );
			_clips[ trigger ] = clip;
		}

		SKSound sound = _sounds.Find( s => s.audioSource != null && !s.audioSource.isPlaying );
		if( sound == null )
		{
			sound = new SKSound( gameObject.AddComponent<AudioSource>() );
			_sounds.Add( sound );
		}
		sound.audioSource.pitch = 1f;
		sound.audioSource.outputAudioMixerGroup = null;
		sound.play( clip, 1f, loop );
		return sound;
	}

	public SKSound PlaySoundLooped( AudioTrigger trigger )
	{
		return PlaySound( trigger, true );
	}
}
