// Stand-in for the engine's audio: sources, the mixer, its groups and snapshots keep their values; nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public AudioMixerGroup outputAudioMixerGroup;

		bool _playing;
		float _startTime;

		/// <summary>True from Play (with a clip) until Stop, or until a clip that doesn't loop has run its length on the game clock.</summary>
		public bool isPlaying
		{
			get { return _playing && clip != null && ( loop || Time.time - _startTime < clip.length / System.Math.Max( pitch, 0.01f ) ); }
		}

		public void Play()
		{
			_playing = true;
			_startTime = Time.time;
		}

		public void Stop() { _playing = false; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		Dictionary<string, float> _floats = new Dictionary<string, float>();

		/// <summary>The snapshots, weights and time of the last TransitionToSnapshots call.</summary>
		public AudioMixerSnapshot[] lastSnapshots;
		public float[] lastWeights;
		public float lastTransitionTime;

		public bool SetFloat( string name, float value )
		{
			_floats[name] = value;
			return true;
		}

		public bool GetFloat( string name, out float value ) { return _floats.TryGetValue( name, out value ); }

		public void TransitionToSnapshots( AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach )
		{
			lastSnapshots = snapshots;
			lastWeights = (float[])weights.Clone();
			lastTransitionTime = timeToReach;
		}
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}

	public class AudioMixerSnapshot : Object
	{
	}
}
