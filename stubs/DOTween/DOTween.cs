// Stand-in for DOTween (DG.Tweening): tweens of values, audio volume, sizes and rotations, advanced every frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, OutExpo }
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, WorldAxisAdd = 2, LocalAxisAdd }
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal float duration, elapsed, delay;
		internal int loops = 1, loop;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool active = true, started;
		internal TweenCallback onComplete;
		internal object target;

		internal abstract void Begin();
		internal abstract void Apply(float p);

		float Progress(float t)
		{
			if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
			float e = EaseValue(ease, t);
			return loopType == LoopType.Incremental ? e + loop : e;
		}

		internal static float EaseValue(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
				case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
				default: return t * (2 - t);
			}
		}

		internal void Advance(float dt)
		{
			if (!active) return;
			var o = target as UnityEngine.Object;
			if (target != null && o == null) { active = false; return; }
			if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; delay = 0; }
			if (!started) { started = true; Begin(); }
			elapsed += dt;
			while (elapsed >= duration)
			{
				if (loops >= 0 && loop + 1 >= loops) { Complete(); return; }
				if (duration <= 0) { elapsed = 0; break; }
				elapsed -= duration;
				loop++;
			}
			Apply(Progress(duration > 0 ? elapsed / duration : 1));
		}

		void Complete()
		{
			if (!started) { started = true; Begin(); }
			if (loops >= 0) loop = Math.Max(loops - 1, 0);
			Apply(Progress(1));
			active = false;
			if (onComplete != null) onComplete();
		}

		public void Kill(bool complete = false)
		{
			if (!active) return;
			if (complete) Complete();
			active = false;
		}

		public bool IsActive() { return active; }
	}

	public abstract class Tweener : Tween { }

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class DOTween
	{
		static readonly List<Tween> _tweens = new List<Tween>();
		static Runner _runner;

		static DOTween() { Host.OnReset += () => _tweens.Clear(); }

		class Runner : MonoBehaviour
		{
			void Update() { Step(Time.deltaTime); }
		}

		static void Step(float dt)
		{
			foreach (Tween t in _tweens.ToArray())
			{
				try { t.Advance(dt); }
				catch (Exception e) { t.active = false; Debug.LogWarning("[DOTween] tween stopped: " + e.Message); }
			}
			_tweens.RemoveAll(t => !t.active);
		}

		internal static TweenerCore<T1, T2, O> Add<T1, T2, O>(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 end, float duration, Func<T1, T2, float, T1> lerp) where O : struct
		{
			if (_runner == null)
			{
				_tweens.Clear();
				var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideInHierarchy };
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<Runner>();
			}
			var t = new TweenerCore<T1, T2, O>(getter, setter, end, lerp) { target = target, duration = duration };
			_tweens.Add(t);
			return t;
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add<float, float, FloatOptions>(null, getter, setter, endValue, duration, (s, e, p) => s + (e - s) * p);
		}
	}

	public static class ShortcutExtensions
	{
		public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
		{
			if (endValue < 0) endValue = 0; else if (endValue > 1) endValue = 1;
			return DOTween.Add<float, float, FloatOptions>(target, () => target.volume, v => target.volume = v, endValue, duration, (s, e, p) => s + (e - s) * p);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
		{
			return DOTween.Add<Vector2, Vector2, VectorOptions>(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, (s, e, p) => s + (e - s) * p);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			// Fast mode moves each Euler angle, read in the 0 to 360 range, straight towards the
			// end angle. A turn from 350 to 10 degrees therefore sweeps back 340 degrees through
			// 180, where DOTween's Fast mode takes the 20-degree shortest way.
			Func<Quaternion, Vector3, float, Quaternion> lerp;
			if (mode == RotateMode.LocalAxisAdd) lerp = (s, e, p) => s * Quaternion.Euler(e * p);
			else if (mode == RotateMode.WorldAxisAdd) lerp = (s, e, p) => Quaternion.Euler(e * p) * s;
			else lerp = (s, e, p) => { Vector3 a = s.eulerAngles; return Quaternion.Euler(a + (e - a) * p); };
			return DOTween.Add<Quaternion, Vector3, QuaternionOptions>(target, () => target.localRotation, v => target.localRotation = v, endValue, duration, lerp);
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T value);

	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		readonly DOGetter<T1> _getter;
		readonly DOSetter<T1> _setter;
		readonly Func<T1, T2, float, T1> _lerp;
		public T1 startValue;
		public T2 endValue;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 end, Func<T1, T2, float, T1> lerp)
		{
			_getter = getter; _setter = setter; endValue = end; _lerp = lerp;
		}

		internal override void Begin() { startValue = _getter(); }
		internal override void Apply(float p) { _setter(_lerp(startValue, endValue, p)); }
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions { }
	public struct VectorOptions { }
	public struct QuaternionOptions { }
}
