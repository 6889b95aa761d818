// Stand-in for the DOTween package (DG.Tweening): the shortcuts the scripts call. Tweens are
// advanced by the engine's frame loop from the value at their start to the target, after the delay.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum Ease { Unset, Linear, InOutSine, InQuart, OutCirc, InBack, OutBack, OutQuad }
	public delegate void TweenCallback();

	public class Tween
	{
		internal object target;
		internal float delay, duration, elapsed;
		internal int loops = 1;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal Action begin;
		internal Action<float> apply;
		internal bool killed;
	}

	public class Tweener : Tween { }

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		/// <summary>
		/// complete is ignored in this stub, so tweens stop where they stand. DOTween, given true,
		/// first completes each tween and fires its OnComplete.
		/// </summary>
		public static int Kill(object target, bool complete = false)
		{
			var found = tweens.Where(t => ReferenceEquals(t.target, target)).ToList();
			foreach (var t in found) { t.killed = true; tweens.Remove(t); }
			return found.Count;
		}

		internal static void Clear() { tweens.Clear(); }

		internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
		{
			var t = new Tweener { target = target, duration = duration };
			t.begin = () => { T start = get(); t.apply = k => set(lerp(start, end, k)); };
			tweens.Add(t);
			return t;
		}

		internal static Tweener To(object target, Func<float> get, Action<float> set, float end, float duration)
		{
			return To(target, get, set, end, duration, (a, b, k) => a + (b - a) * k);
		}

		static float Eval(Ease ease, float t)
		{
			const float c1 = 1.70158f, c3 = c1 + 1f;
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
				case Ease.InBack: return c3 * t * t * t - c1 * t * t;
				case Ease.OutBack: return 1f + c3 * (t - 1f) * (t - 1f) * (t - 1f) + c1 * (t - 1f) * (t - 1f);
				default: return 1f - (1f - t) * (1f - t);
			}
		}

		internal static void Step(float dt)
		{
			foreach (var t in tweens.ToList())
			{
				if (t.killed) continue;
				if (t.target is UnityEngine.Object o && !o) { Kill(t.target); continue; }
				t.elapsed += dt;
				if (t.elapsed < t.delay) continue;
				float k = t.duration <= 0 ? 1f : Math.Min(1f, (t.elapsed - t.delay) / t.duration);
				if (!Engine.Run(() => { if (t.apply == null) t.begin(); t.apply(Eval(t.ease, k)); })) { tweens.Remove(t); continue; }
				if (k < 1f) continue;
				if (t.loops < 0 || --t.loops > 0) { t.elapsed = t.delay; continue; }
				tweens.Remove(t);
				if (t.onComplete != null) Engine.Run(() => t.onComplete());
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		static Vector2 Lerp(Vector2 a, Vector2 b, float k) { return a + (b - a) * k; }

		/// <summary>
		/// The snapping argument is ignored by these shortcuts in this stub; DOTween, given true,
		/// rounds the animated values to whole numbers.
		/// </summary>
		public static Tweener DOAnchorPosY(this RectTransform rt, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(rt, () => rt.anchoredPosition.y, y => rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y), endValue, duration);
		}
		public static Tweener DOAnchorPosX(this RectTransform rt, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(rt, () => rt.anchoredPosition.x, x => rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y), endValue, duration);
		}
		public static Tweener DOSizeDelta(this RectTransform rt, Vector2 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(rt, () => rt.sizeDelta, v => rt.sizeDelta = v, endValue, duration, Lerp);
		}
		public static Tweener DOFillAmount(this Image image, float endValue, float duration)
		{
			return DOTween.To(image, () => image.fillAmount, v => image.fillAmount = v, endValue, duration);
		}
		public static Tweener DOFade(this Image image, float endValue, float duration)
		{
			return DOTween.To(image, () => image.color.a, a => image.color = new Color(image.color.r, image.color.g, image.color.b, a), endValue, duration);
		}
		public static Tweener DOFloat(this Material material, float endValue, string property, float duration)
		{
			return DOTween.To(material, () => material.GetFloat(property), v => material.SetFloat(property, v), endValue, duration);
		}
		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration);
		}
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration);
		}
		public static Tweener DOOrthoSize(this Camera camera, float endValue, float duration)
		{
			return DOTween.To(camera, () => camera.orthographicSize, v => camera.orthographicSize = v, endValue, duration);
		}
		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
	}
}

namespace DG.Tweening.Plugins.Core.PathCore
{
	/// <summary>Only so that a script's using of this namespace resolves.</summary>
	public class Path { }
}
