// Stand-in for the SoundKit library's SKSound: one AudioSource that plays a clip and fades its volume over frames.
using System;
using UnityEngine;

namespace SoundKit
{
	public class SKSound
	{
		public AudioSource audioSource;

		private bool _fading;
		private float _fadeFrom;
		private float _fadeTo;
		private float _fadeDuration;
		private float _fadeTime;
		private Action _onComplete;

		public SKSound(AudioSource audioSource)
		{
			this.audioSource = audioSource;
		}

		/// <summary>
		/// Starts the clip from the beginning at the given volume, ending any fade in progress.
		/// </summary>
		public void play(AudioClip clip, float volume, bool loop)
		{
			StopFade();
			audioSource.clip = clip;
			audioSource.volume = volume;
			audioSource.loop = loop;
			audioSource.Play();
		}

		/// <summary>
		/// Moves the volume from where it is now to the given volume over duration seconds.
		/// </summary>
		public void fadeInMusic(float duration, float volume, Action onComplete)
		{
			Fade(volume, duration, onComplete);
		}

		/// <summary>
		/// Moves the volume to 0 over duration seconds; the source keeps playing silently.
		/// </summary>
		public void fadeOut(float duration)
		{
			Fade(0f, duration, null);
		}

		private void Fade(float volume, float duration, Action onComplete)
		{
			if (!_fading)
			{
				Engine.Tick += Step;
				_fading = true;
			}
			_fadeFrom = audioSource.volume;
			_fadeTo = volume;
			_fadeDuration = duration;
			_fadeTime = 0f;
			_onComplete = onComplete;
		}

		private void Step()
		{
			if (audioSource == null)
			{
				StopFade();
				return;
			}
			_fadeTime += Time.deltaTime;
			float t = _fadeDuration <= 0f ? 1f : Math.Min(1f, _fadeTime / _fadeDuration);
			audioSource.volume = _fadeFrom + (_fadeTo - _fadeFrom) * t;
			if (t >= 1f)
			{
				Action onComplete = _onComplete;
				StopFade();
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}

		private void StopFade()
		{
			if (_fading)
			{
				Engine.Tick -= Step;
				_fading = false;
			}
			_onComplete = null;
		}
	}
}
