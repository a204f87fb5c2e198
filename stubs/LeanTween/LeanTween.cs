// Stand-in for the LeanTween tweening plug-in: tweens reach their end value over their time, driven by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	linear, easeOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeOutSine,
	easeInBack, easeOutBack, easeInExpo, easeOutExpo, easeOutCirc
}

public partial class LeanTween
{
	// Hidden object whose Update advances every tween by Time.deltaTime; made again after the engine resets.
	internal class Runner : MonoBehaviour
	{
		internal readonly List<LTDescr> tweens = new List<LTDescr>();

		void Update()
		{
			foreach (var tween in tweens.ToArray())
			{
				if (!tweens.Contains(tween)) continue;
				if (tween.target == null || tween.Step(Time.deltaTime)) tweens.Remove(tween);
			}
		}
	}

	static Runner runner;

	static LTDescr Add(GameObject target, float time, Vector4 to, Func<Vector4> get, Action<Vector4, float> set)
	{
		if (runner == null)
		{
			var go = new GameObject("~LeanTween");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		var tween = new LTDescr { target = target, time = time, to = to, get = get, set = set };
		runner.tweens.Add(tween);
		return tween;
	}

	public static void cancel(GameObject target)
	{
		if (runner != null) runner.tweens.RemoveAll(t => t.target == target);
	}

	public static LTDescr value(GameObject target, float from, float to, float time)
	{
		return Add(target, time, new Vector4(to, 0, 0, 0), () => new Vector4(from, 0, 0, 0), null);
	}

	public static LTDescr value(GameObject target, Action<float> callback, float from, float to, float time)
	{
		return Add(target, time, new Vector4(to, 0, 0, 0), () => new Vector4(from, 0, 0, 0), (v, r) => callback(v.x));
	}

	public static LTDescr value(GameObject target, Action<float, float> callback, float from, float to, float time)
	{
		return Add(target, time, new Vector4(to, 0, 0, 0), () => new Vector4(from, 0, 0, 0), (v, r) => callback(v.x, r));
	}

	public static LTDescr alphaCanvas(CanvasGroup group, float to, float time)
	{
		return Add(group.gameObject, time, new Vector4(to, 0, 0, 0), () => new Vector4(group.alpha, 0, 0, 0), (v, r) => group.alpha = v.x);
	}

	public static LTDescr alpha(RectTransform rect, float to, float time)
	{
		return GraphicColor(rect.GetComponent<Graphic>(), rect.gameObject, null, to, time);
	}

	public static LTDescr alphaText(RectTransform rect, float to, float time)
	{
		return GraphicColor(rect.GetComponent<Text>(), rect.gameObject, null, to, time);
	}

	public static LTDescr colorText(RectTransform rect, Color to, float time)
	{
		return GraphicColor(rect.GetComponent<Text>(), rect.gameObject, to, to.a, time);
	}

	// Tweens a graphic's colour (only its alpha when color is null); no graphic: the tween only takes its time.
	static LTDescr GraphicColor(Graphic graphic, GameObject target, Color? color, float alpha, float time)
	{
		Func<Color> current = () => graphic != null ? graphic.color : Color.clear;
		Color end = color ?? new Color(current().r, current().g, current().b, alpha);
		return Add(target, time, new Vector4(end.r, end.g, end.b, end.a),
			() => { var c = current(); return new Vector4(c.r, c.g, c.b, c.a); },
			(v, r) => { if (graphic != null) graphic.color = color.HasValue ? new Color(v.x, v.y, v.z, v.w) : new Color(graphic.color.r, graphic.color.g, graphic.color.b, v.w); });
	}

	public static LTDescr scale(RectTransform rect, Vector3 to, float time)
	{
		return scale(rect.gameObject, to, time);
	}

	public static LTDescr scale(GameObject target, Vector3 to, float time)
	{
		Transform t = target.transform;
		return Add(target, time, new Vector4(to.x, to.y, to.z, 0), () => new Vector4(t.localScale.x, t.localScale.y, t.localScale.z, 0),
			(v, r) => t.localScale = new Vector3(v.x, v.y, v.z));
	}

	public static LTDescr move(GameObject target, Vector3 to, float time)
	{
		Transform t = target.transform;
		return Add(target, time, new Vector4(to.x, to.y, to.z, 0), () => new Vector4(t.position.x, t.position.y, t.position.z, 0),
			(v, r) => t.position = new Vector3(v.x, v.y, v.z));
	}
}

// One running tween: setters chain; Step returns true once it has finished.
public partial class LTDescr
{
	internal GameObject target;
	internal float time, passed;
	internal Vector4 from, to;
	internal Func<Vector4> get;
	internal Action<Vector4, float> set;
	bool started, hasFrom, pingPong;
	int repeat, pass;
	LeanTweenType ease = LeanTweenType.linear;
	Action onComplete;
	Action<float> onUpdate;

	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
	public LTDescr setFrom(Vector3 from) { this.from = new Vector4(from.x, from.y, from.z, 0); hasFrom = true; return this; }
	// Number of passes (-1: endless); with ping-pong every other pass runs backwards.
	public LTDescr setRepeat(int repeat) { this.repeat = repeat; return this; }
	public LTDescr setLoopPingPong() { pingPong = true; if (repeat == 0) repeat = -1; return this; }

	internal bool Step(float dt)
	{
		if (!started)
		{
			started = true;
			if (!hasFrom && get != null) from = get();
		}
		passed += dt;
		float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
		float e = Ease(ease, pingPong && pass % 2 == 1 ? 1f - ratio : ratio);
		if (set != null) set(new Vector4(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e, from.w + (to.w - from.w) * e), ratio);
		// Passes onUpdate the linear time ratio from 0 to 1, whereas in LeanTween a float value
		// tween's onUpdate receives the current tweened value.
		if (onUpdate != null) onUpdate(ratio);
		if (ratio < 1f) return false;
		pass++;
		if (repeat < 0 || pass < repeat)
		{
			passed = 0f;
			return false;
		}
		if (onComplete != null) onComplete();
		return true;
	}

	static float Ease(LeanTweenType type, float t)
	{
		const float c1 = 1.70158f, c3 = c1 + 1f;
		float u = 1f - t;
		switch (type)
		{
			case LeanTweenType.easeOutQuad: return 1f - u * u;
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return 1f - u * u * u;
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (2f * u) * (2f * u) * (2f * u) / 2f;
			case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case LeanTweenType.easeInBack: return c3 * t * t * t - c1 * t * t;
			case LeanTweenType.easeOutBack: return 1f - c3 * u * u * u + c1 * u * u;
			case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
			case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case LeanTweenType.easeOutCirc: return Mathf.Sqrt(1f - u * u);
			default: return t;
		}
	}
}
