// Stand-in for the DG.Tweening library: tweens that advance once a frame on the engine stand-in's Tick.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Each DOTween.To or Add queues a Tweener and hooks Update onto Engine.Tick; each tick, Step
	/// waits out the delay, calls the begin function once to capture the start value, then applies
	/// the eased, looped progress and callbacks, and finished or killed tweens are removed after
	/// the pass.
	/// </summary>
	public delegate void TweenCallback();

	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutBounce }

	public enum LoopType { Restart, Yoyo }

	public enum RotateMode { Fast, FastBeyond360 }

	/// <summary>
	/// Waits its delay, then reads the start value (begin) and moves to the end over its duration.
	/// </summary>
	public abstract class Tween
	{
		internal object _target;
		internal bool _killed;
		internal float _duration;
		internal Func<Action<float>> _begin;
		private Action<float> _apply;
		private float _delay;
		private float _elapsed;
		private int _loops = 1;
		private LoopType _loopType;
		private Ease _ease = Ease.OutQuad;
		private AnimationCurve _curve;
		private TweenCallback _onUpdate;
		private TweenCallback _onComplete;

		/// <summary>
		/// Unlike DOTween, whose setters are generic extension methods returning the tween's own
		/// type, these return Tween, so a chained Tweener comes back as Tween.
		/// </summary>
		public Tween SetEase(Ease ease)
		{
			_ease = ease;
			_curve = null;
			return this;
		}

		public Tween SetEase(AnimationCurve curve)
		{
			_curve = curve;
			return this;
		}

		public Tween SetDelay(float delay)
		{
			_delay = delay;
			return this;
		}

		public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart)
		{
			_loops = loops;
			_loopType = loopType;
			return this;
		}

		public Tween OnUpdate(TweenCallback action)
		{
			_onUpdate = action;
			return this;
		}

		public Tween OnComplete(TweenCallback action)
		{
			_onComplete = action;
			return this;
		}

		internal void Step(float deltaTime)
		{
			UnityEngine.Object unityTarget = _target as UnityEngine.Object;
			if (_target is UnityEngine.Object && unityTarget == null)
			{
				_killed = true;
				return;
			}
			_elapsed += deltaTime;
			if (_elapsed < _delay)
			{
				return;
			}
			if (_apply == null)
			{
				_apply = _begin();
			}
			float progress = _duration > 0f ? (_elapsed - _delay) / _duration : 0f;
			bool done = _duration <= 0f || (_loops >= 0 && progress >= Math.Max(_loops, 1));
			int loop = done ? Math.Max(_loops, 1) - 1 : (int)progress;
			float t = done ? 1f : progress - loop;
			if (_loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				t = 1f - t;
			}
			_apply(Evaluate(t));
			if (_onUpdate != null)
			{
				_onUpdate();
			}
			if (done)
			{
				_killed = true;
				if (_onComplete != null)
				{
					_onComplete();
				}
			}
		}

		private float Evaluate(float t)
		{
			if (_curve != null)
			{
				return _curve.Evaluate(t);
			}
			switch (_ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.OutBounce: return Bounce(t);
				default: return t * (2f - t);
			}
		}

		private static float Bounce(float t)
		{
			if (t < 1f / 2.75f)
			{
				return 7.5625f * t * t;
			}
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}

	public class Tweener : Tween
	{
	}

	public static class DOTween
	{
		private static readonly List<Tween> _tweens = new List<Tween>();
		private static int _frame;

		/// <summary>
		/// A tween with no target, so DOTween.Kill(target) never stops it.
		/// </summary>
		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			return Add(null, duration, () =>
			{
				float from = getter();
				return e => setter(from + (endValue - from) * e);
			});
		}

		/// <summary>
		/// Removes the target's tweens without completing them.
		/// </summary>
		public static int Kill(object target)
		{
			int count = 0;
			foreach (Tween tween in _tweens)
			{
				if (!tween._killed && tween._target != null && ReferenceEquals(tween._target, target))
				{
					tween._killed = true;
					count++;
				}
			}
			_tweens.RemoveAll(t => t._killed);
			return count;
		}

		internal static Tweener Add(object target, float duration, Func<Action<float>> begin)
		{
			// A tick missed since the last frame means Engine.Reset dropped the hook: the old tweens
			// are stale. Hooked again on each creation.
			if (_frame < Time.frameCount - 1 || _frame > Time.frameCount)
			{
				_tweens.Clear();
				_frame = Time.frameCount;
			}
			Engine.Tick -= Update;
			Engine.Tick += Update;
			Tweener tween = new Tweener();
			tween._target = target;
			tween._duration = duration;
			tween._begin = begin;
			_tweens.Add(tween);
			return tween;
		}

		private static void Update()
		{
			_frame = Time.frameCount;
			float deltaTime = Time.deltaTime;
			// Callbacks may create or kill tweens, so a copy is walked.
			foreach (Tween tween in _tweens.ToArray())
			{
				if (!tween._killed)
				{
					tween.Step(deltaTime);
				}
			}
			_tweens.RemoveAll(t => t._killed);
		}
	}
}
