// Stand-in for the HOTween tween library (Holoville.HOTween): a small working replacement that
// moves public float and Vector3 fields or properties by name, with the eases, delays,
// callbacks and time-scale-independent updates that the game uses. It ticks once a frame from a
// hidden engine object that it makes itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween
{
	/// <summary>
	/// Only these five eases exist here; HOTween's EaseType has many more, such as the quad, sine,
	/// elastic and bounce families.
	/// </summary>
	public enum EaseType { Linear, EaseInCubic, EaseOutCubic, EaseInBack, EaseOutBack }

	/// <summary>
	/// HOTween also offers LateUpdate and FixedUpdate; here every tween steps in Update, on scaled
	/// time unless TimeScaleIndependentUpdate is chosen.
	/// </summary>
	public enum UpdateType { Update, TimeScaleIndependentUpdate }

	public class TweenParms
	{
		internal List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType ease = EaseType.EaseOutCubic;
		internal float delay;
		internal UpdateType updateType = Holoville.HOTween.UpdateType.Update;
		internal TweenDelegate.TweenCallback onUpdate, onComplete;

		public TweenParms Prop(string propName, object endValue)
		{
			props.Add(new KeyValuePair<string, object>(propName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }

		public TweenParms Delay(float delay) { this.delay = delay; return this; }

		public TweenParms UpdateType(UpdateType updateType) { this.updateType = updateType; return this; }

		public TweenParms OnUpdate(TweenDelegate.TweenCallback callback) { onUpdate = callback; return this; }

		public TweenParms OnComplete(TweenDelegate.TweenCallback callback) { onComplete = callback; return this; }
	}

	public class Tweener
	{
		internal object target;
		internal float duration, elapsed;
		internal TweenParms parms;
		internal MemberInfo[] members;
		internal object[] startValues;
		internal bool started, killed;
	}

	public static class HOTween
	{
		static List<Tweener> tweens = new List<Tweener>();
		static Ticker ticker;

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			if (ticker == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				ticker = go.AddComponent<Ticker>();
			}
			Tweener tweener = new Tweener { target = target, duration = duration, parms = parms };
			Type type = target.GetType();
			tweener.members = parms.props.Select(p => (MemberInfo)type.GetField(p.Key) ?? type.GetProperty(p.Key)).ToArray();
			tweens.Add(tweener);
			return tweener;
		}

		public static int Kill(Tweener tweener)
		{
			if (tweener == null || tweener.killed) return 0;
			tweener.killed = true;
			tweens.Remove(tweener);
			return 1;
		}

		static bool TargetGone(object target)
		{
			UnityEngine.Object obj = target as UnityEngine.Object;
			if (ReferenceEquals(obj, null)) return false;
			Component component = obj as Component;
			return obj == null || (!ReferenceEquals(component, null) && component.gameObject == null);
		}

		static float Ease(EaseType ease, float t)
		{
			const float s = 1.70158f;
			switch (ease)
			{
				case EaseType.EaseInCubic: return t * t * t;
				case EaseType.EaseOutCubic: t -= 1; return t * t * t + 1;
				case EaseType.EaseInBack: return t * t * ((s + 1) * t - s);
				case EaseType.EaseOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
				default: return t;
			}
		}

		static object Get(MemberInfo m, object target)
		{
			return m is FieldInfo ? ((FieldInfo)m).GetValue(target) : ((PropertyInfo)m).GetValue(target);
		}

		static void Set(MemberInfo m, object target, object value)
		{
			if (m is FieldInfo) ((FieldInfo)m).SetValue(target, value);
			else ((PropertyInfo)m).SetValue(target, value);
		}

		/// <summary>
		/// Only float and Vector3 values move here, unlike HOTween, whose plugins also tween
		/// colors, Vector2, quaternions and more.
		/// </summary>
		static object Lerp(object from, object to, float t)
		{
			if (from is Vector3) return Vector3.LerpUnclamped((Vector3)from, (Vector3)to, t);
			float f = (float)from;
			return f + (Convert.ToSingle(to) - f) * t;
		}

		static void Step(Tweener tw)
		{
			if (TargetGone(tw.target))
			{
				Kill(tw);
				return;
			}
			tw.elapsed += tw.parms.updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
			if (tw.elapsed < tw.parms.delay) return;
			if (!tw.started)
			{
				tw.started = true;
				tw.startValues = tw.members.Select(m => Get(m, tw.target)).ToArray();
			}
			float t = tw.duration <= 0 ? 1 : Math.Min(1, (tw.elapsed - tw.parms.delay) / tw.duration);
			float eased = Ease(tw.parms.ease, t);
			for (int i = 0; i < tw.members.Length; i++)
			{
				Set(tw.members[i], tw.target, Lerp(tw.startValues[i], tw.parms.props[i].Value, eased));
			}
			if (tw.parms.onUpdate != null) tw.parms.onUpdate();
			if (t >= 1 && !tw.killed)
			{
				Kill(tw);
				if (tw.parms.onComplete != null) tw.parms.onComplete();
			}
		}

		class Ticker : MonoBehaviour
		{
			void Update()
			{
				foreach (Tweener tw in tweens.ToList())
				{
					if (tw.killed) continue;
					try
					{
						Step(tw);
					}
					catch (Exception e)
					{
						Engine.Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
					}
				}
			}
		}
	}
}
