// Stand-in for the DG.Tweening library: the shortcut tweens on engine objects (Transform, RectTransform, Material, UI).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// Each shortcut gives DOTween.Add a function that reads the start value and returns a setter
	/// that moves from it toward the end value by the fraction e.
	/// </summary>
	public static class ShortcutExtensions
	{
		private static readonly System.Random _random = new System.Random();

		/// <summary>
		/// The snapping argument is ignored here and in every other shortcut that takes it, whereas
		/// DOTween rounds the tweened values to whole numbers.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.Add(target, duration, () =>
			{
				Vector3 from = target.position;
				return e => target.position = from + (endValue - from) * e;
			});
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.Add(target, duration, () =>
			{
				Vector3 from = target.localPosition;
				return e => target.localPosition = from + (endValue - from) * e;
			});
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Add(target, duration, () =>
			{
				float from = target.localPosition.x;
				return e =>
				{
					Vector3 position = target.localPosition;
					position.x = from + (endValue - from) * e;
					target.localPosition = position;
				};
			});
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				Vector3 from = target.localScale;
				return e => target.localScale = from + (endValue - from) * e;
			});
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, false);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, true);
		}

		/// <summary>
		/// Fast takes the shortest way to each end angle; FastBeyond360 turns the whole difference
		/// (0 to -360 is one full turn).
		/// </summary>
		private static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
		{
			return DOTween.Add(target, duration, () =>
			{
				Vector3 from = local ? target.localEulerAngles : target.eulerAngles;
				Vector3 change = endValue - from;
				// Every mode other than Fast turns through the whole difference, whereas DOTween's
				// WorldAxisAdd and LocalAxisAdd add the end value to the current rotation.
				if (mode == RotateMode.Fast)
				{
					change = new Vector3(Mathf.DeltaAngle(from.x, endValue.x), Mathf.DeltaAngle(from.y, endValue.y), Mathf.DeltaAngle(from.z, endValue.z));
				}
				return e =>
				{
					if (local)
					{
						target.localEulerAngles = from + change * e;
					}
					else
					{
						target.eulerAngles = from + change * e;
					}
				};
			});
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false)
		{
			return DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping);
		}

		/// <summary>
		/// Moves to a new random offset from the start each frame, fading out, and ends back on the
		/// start.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false)
		{
			return DOTween.Add(target, duration, () =>
			{
				Vector3 from = target.localPosition;
				return e =>
				{
					// Vibrato and randomness are ignored and a new random offset is drawn on every
					// update, whereas in DOTween vibrato sets how many shakes there are.
					Vector3 offset = new Vector3(Spread(strength.x), Spread(strength.y), Spread(strength.z));
					target.localPosition = from + offset * (1f - e);
				};
			});
		}

		private static float Spread(float strength)
		{
			return strength * (float)(_random.NextDouble() * 2.0 - 1.0);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return DOTween.Add(target, duration, () =>
			{
				Vector2 from = target.anchoredPosition;
				return e => target.anchoredPosition = from + (endValue - from) * e;
			});
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Add(target, duration, () =>
			{
				float from = target.anchoredPosition.y;
				return e => target.anchoredPosition = new Vector2(target.anchoredPosition.x, from + (endValue - from) * e);
			});
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				float from = target.GetFloat(property);
				return e => target.SetFloat(property, from + (endValue - from) * e);
			});
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				float from = target.alpha;
				return e => target.alpha = from + (endValue - from) * e;
			});
		}

		/// <summary>
		/// Text and Image: tweens the colour's alpha only.
		/// </summary>
		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				float from = target.color.a;
				return e =>
				{
					Color color = target.color;
					color.a = from + (endValue - from) * e;
					target.color = color;
				};
			});
		}

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{
			return DOTween.Add(target, duration, () =>
			{
				Color from = target.color;
				return e => target.color = from + (endValue - from) * e;
			});
		}

		public static int DOKill(this Component target)
		{
			return DOTween.Kill(target);
		}

		public static int DOKill(this Material target)
		{
			return DOTween.Kill(target);
		}
	}
}
