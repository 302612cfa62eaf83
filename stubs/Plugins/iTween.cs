// Stand-in of the iTween tweening plug-in, in the variant this code uses (delegate callbacks, Complete).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// A tween is this component on its target while it runs. It waits "delay", then each frame sets the eased value
/// (scaled time, or real time with "ignoretimescale"), calls "onupdate", and at the end of each loop "oncomplete".
/// A callback is a method name sent with SendMessage (to "*target" or the tween's object) or an Action / Action&lt;T&gt;.
/// Keys are case-insensitive, ints count as floats, unknown keys and null values are ignored.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	enum Kind { Value, MoveTo, MoveBy, ScaleTo, ScaleBy, RotateTo, RotateAdd, ColorTo, PunchScale, PunchPosition }

	Kind kind;
	Hashtable args;
	EaseType ease;
	LoopType loop;
	float time, wait, elapsed, lastReal;
	bool realTime, local, begun, reverse, stopped;
	object from, to;
	Vector3 a, b;
	Vector3[] path;
	Quaternion startRotation;
	Material[] materials;
	Color[] startColors, endColors;

	static GameObject fade;
	static float fadeAlpha;

	#region static API
	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0) {
			Debug.LogError("iTween.Hash: an even number of arguments (key, value, ...) is needed.");
			return null;
		}
		var h = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) h.Add(args[i], args[i + 1]);
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleBy); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateTo); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateAdd); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ColorTo); }
	public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition); }

	/// <summary>Tweens need no warm-up here.</summary>
	public static void Init(GameObject target) { }

	/// <summary>Ends the tweens on the object without their oncomplete.</summary>
	public static void Stop(GameObject target)
	{
		foreach (var t in target.GetComponents<iTween>()) t.Dispose();
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (var t in target.GetComponents<iTween>())
			if (name == t.args["name"] as string) t.Dispose();
	}

	/// <summary>Jumps each running or waiting tween on the object to its end: sets the final value, calls onupdate and oncomplete once, and ends it.</summary>
	public static void Complete(GameObject target)
	{
		foreach (var t in target.GetComponents<iTween>())
			if (!t.stopped && (t.begun || t.Begin())) t.End();
	}

	/// <summary>A full-screen fade; nothing draws it here, it keeps its alpha.</summary>
	public static GameObject CameraFadeAdd(Texture2D texture)
	{
		if (fade == null) fade = new GameObject("iTween Camera Fade");
		fadeAlpha = 0f;
		return fade;
	}

	public static void CameraFadeFrom(float amount, float time) { CameraFade(amount, 0f, time); }
	public static void CameraFadeTo(float amount, float time) { CameraFade(fadeAlpha, amount, time); }

	static void CameraFade(float start, float end, float time)
	{
		if (fade == null) return;
		Stop(fade);
		fadeAlpha = start;
		ValueTo(fade, Hash("from", start, "to", end, "time", time, "easetype", EaseType.linear, "onupdate", (Action<float>)(v => fadeAlpha = v)));
	}

	/// <summary>The point at percent (0..1) of a Catmull-Rom curve through the points; a path whose ends meet is a closed loop.</summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		int n = path.Length;
		if (n < 2) return path[0];
		var p = new Vector3[n + 2];
		Array.Copy(path, 0, p, 1, n);
		bool closed = n > 2 && path[0] == path[n - 1];
		p[0] = closed ? path[n - 2] : path[0] + (path[0] - path[1]);
		p[n + 1] = closed ? path[1] : path[n - 1] + (path[n - 1] - path[n - 2]);
		int sections = n - 1;
		int i = Mathf.Clamp(Mathf.FloorToInt(percent * sections), 0, sections - 1);
		float u = percent * sections - i;
		Vector3 p0 = p[i], p1 = p[i + 1], p2 = p[i + 2], p3 = p[i + 3];
		return 0.5f * ((-p0 + 3f * p1 - 3f * p2 + p3) * (u * u * u) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (p2 - p0) * u + 2f * p1);
	}
	#endregion

	static void Launch(GameObject target, Hashtable raw, Kind kind)
	{
		if (raw == null) return;
		var h = new Hashtable();
		foreach (DictionaryEntry e in raw) {
			object v = e.Value;
			if (v == null) continue;
			if (v is int || v is double || v is long) v = Convert.ToSingle(v);
			h[e.Key.ToString().ToLowerInvariant()] = v;
		}
		// iTween's own ValueTo also needs an "onupdate" callback and logs an error without one.
		// This stub runs a ValueTo that has only "from" and "to".
		if (kind == Kind.Value && !(h.Contains("from") && h.Contains("to"))) {
			Debug.LogError("iTween.ValueTo needs \"from\" and \"to\".");
			return;
		}
		var t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = h;
		t.time = Mathf.Max(0f, t.Get("time", 1f));
		t.wait = t.Get("delay", 0f);
		// Only EaseType and LoopType values are read for "easetype" and "looptype" here. A name
		// given as a string, such as "linear", falls back to the default, whereas iTween parses it
		// case-insensitively.
		t.ease = t.Get("easetype", kind == Kind.ColorTo ? EaseType.linear : EaseType.easeOutExpo);
		t.loop = t.Get("looptype", LoopType.none);
		t.realTime = t.Get("ignoretimescale", false);
		t.local = t.Get("islocal", false);
		t.lastReal = Time.realtimeSinceStartup;
	}

	T Get<T>(string key, T otherwise)
	{
		object v = args[key];
		return v is T ? (T)v : otherwise;
	}

	Vector3 XYZ(Vector3 v)
	{
		return new Vector3(Get("x", v.x), Get("y", v.y), Get("z", v.z));
	}

	/// <summary>The value at key (a Vector3, or read from a Transform), else the current one with x/y/z replaced.</summary>
	Vector3 Aim(string key, Vector3 current, Func<Transform, Vector3> read)
	{
		object v = args[key];
		if (v is Vector3) return (Vector3)v;
		var t = v as Transform;
		return t != null && read != null ? read(t) : XYZ(current);
	}

	Space ReadSpace()
	{
		object v = args["space"];
		if (v is Space) return (Space)v;
		return v is string && ((string)v).ToLowerInvariant() == "world" ? Space.World : Space.Self;
	}

	void Update()
	{
		if (stopped) return;
		float now = Time.realtimeSinceStartup;
		float dt = realTime ? Mathf.Max(0f, now - lastReal) : Time.deltaTime;
		lastReal = now;
		if (!begun) {
			wait -= dt;
			if (wait > 0f || !Begin()) return;
			dt = 0f;
		}
		elapsed += dt;
		if (elapsed < time) Apply(elapsed / time);
		else if (loop == LoopType.none) End();
		else {
			object final = Final();
			Apply(1f);
			elapsed = 0f;
			if (loop == LoopType.pingPong) reverse = !reverse;
			Fire("oncomplete", final, false);
		}
	}

	/// <summary>Reads the start and end values; a move/scale/rotate/colour/punch tween replaces a running one of its kind, or is dropped if it is the same.</summary>
	bool Begin()
	{
		begun = true;
		if (kind != Kind.Value) {
			foreach (var other in GetComponents<iTween>()) {
				if (other == this || other.stopped || !other.begun || other.kind != kind) continue;
				if (Same(other.args, args)) { Dispose(); return false; }
				other.Dispose();
			}
		}
		var tr = transform;
		Space space = ReadSpace();
		switch (kind) {
		case Kind.Value:
			from = args["from"];
			to = args["to"];
			break;
		case Kind.MoveTo:
			path = args["path"] as Vector3[];
			a = local ? tr.localPosition : tr.position;
			b = Aim("position", a, t => local ? t.localPosition : t.position);
			break;
		case Kind.MoveBy:
			a = tr.position;
			b = Aim("amount", Vector3.zero, null);
			b = a + (space == Space.Self ? tr.rotation * b : b);
			break;
		case Kind.ScaleTo:
			a = tr.localScale;
			b = Aim("scale", a, t => t.localScale);
			break;
		case Kind.ScaleBy:
			a = tr.localScale;
			b = Vector3.Scale(a, Aim("amount", Vector3.one, null));
			break;
		case Kind.RotateTo:
			a = local ? tr.localEulerAngles : tr.eulerAngles;
			b = Aim("rotation", a, t => local ? t.localEulerAngles : t.eulerAngles);
			b = new Vector3(a.x + Turn(a.x, b.x), a.y + Turn(a.y, b.y), a.z + Turn(a.z, b.z));
			break;
		case Kind.RotateAdd:
			startRotation = tr.rotation;
			a = Vector3.zero;
			b = Aim("amount", Vector3.zero, null);
			break;
		case Kind.ColorTo:
			var list = new List<Material>();
			// Only the materials of the renderers found here are coloured, all by this one tween.
			// iTween's ColorTo also colours a GUITexture, GUIText or Light on the object, and this
			// stub leaves those untouched.
			foreach (var r in Get("includechildren", true) ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>())
				if (r.materials != null) list.AddRange(r.materials);
			materials = list.ToArray();
			startColors = new Color[materials.Length];
			endColors = new Color[materials.Length];
			for (int i = 0; i < materials.Length; i++) {
				if (materials[i] == null) continue;
				Color c = startColors[i] = materials[i].color;
				endColors[i] = args["color"] is Color ? (Color)args["color"] : new Color(Get("r", c.r), Get("g", c.g), Get("b", c.b), Get("a", c.a));
			}
			break;
		case Kind.PunchScale:
			a = tr.localScale;
			b = Aim("amount", Vector3.zero, null);
			break;
		case Kind.PunchPosition:
			a = tr.position;
			b = Aim("amount", Vector3.zero, null);
			if (space == Space.Self) b = tr.rotation * b;
			break;
		}
		if (kind != Kind.Value && args["speed"] is float) {
			float distance = (b - a).magnitude;
			if (path != null) {
				distance = 0f;
				for (int i = 1; i < path.Length; i++) distance += Vector3.Distance(path[i - 1], path[i]);
			}
			time = distance / (float)args["speed"];
		}
		Fire("onstart", null, false);
		return !stopped;
	}

	static bool Same(Hashtable x, Hashtable y)
	{
		if (x.Count != y.Count) return false;
		foreach (DictionaryEntry e in x)
			if (!Equals(e.Value, y[e.Key])) return false;
		return true;
	}

	/// <summary>The signed shortest turn from one angle to another, in degrees.</summary>
	static float Turn(float from, float to)
	{
		return ((to - from) % 360f + 540f) % 360f - 180f;
	}

	void Apply(float p)
	{
		float t = reverse ? 1f - p : p;
		float e = Ease(ease, t);
		object value = null;
		var tr = transform;
		switch (kind) {
		case Kind.Value:
			value = Lerp(from, to, e);
			break;
		case Kind.MoveTo:
			Vector3 pos = path != null ? PointOnPath(path, Mathf.Clamp01(e)) : a + (b - a) * e;
			if (local) tr.localPosition = pos; else tr.position = pos;
			break;
		case Kind.MoveBy:
			tr.position = a + (b - a) * e;
			break;
		case Kind.ScaleTo:
		case Kind.ScaleBy:
			tr.localScale = a + (b - a) * e;
			break;
		case Kind.RotateTo:
			Quaternion q = Quaternion.Euler(a + (b - a) * e);
			if (local) tr.localRotation = q; else tr.rotation = q;
			break;
		case Kind.RotateAdd:
			Quaternion turn = Quaternion.Euler(b * e);
			tr.rotation = ReadSpace() == Space.Self ? startRotation * turn : turn * startRotation;
			break;
		case Kind.ColorTo:
			for (int i = 0; i < materials.Length; i++)
				if (materials[i] != null) materials[i].color = startColors[i] + (endColors[i] - startColors[i]) * e;
			break;
		case Kind.PunchScale:
			tr.localScale = a + b * Punch(t);
			break;
		case Kind.PunchPosition:
			tr.position = a + b * Punch(t);
			break;
		}
		Fire("onupdate", value, true);
	}

	object Final()
	{
		return kind == Kind.Value ? (reverse ? from : to) : null;
	}

	void End()
	{
		object final = Final();
		Apply(1f);
		Dispose();
		Fire("oncomplete", final, false);
	}

	void Dispose()
	{
		if (stopped) return;
		stopped = true;
		Destroy(this);
	}

	static object Lerp(object from, object to, float e)
	{
		if (from is float) return (float)from + ((float)to - (float)from) * e;
		if (from is Vector3) return (Vector3)from + ((Vector3)to - (Vector3)from) * e;
		if (from is Vector2) return (Vector2)from + ((Vector2)to - (Vector2)from) * e;
		if (from is Color) return (Color)from + ((Color)to - (Color)from) * e;
		if (from is Rect) {
			Rect r0 = (Rect)from, r1 = (Rect)to;
			return new Rect(r0.x + (r1.x - r0.x) * e, r0.y + (r1.y - r0.y) * e, r0.width + (r1.width - r0.width) * e, r0.height + (r1.height - r0.height) * e);
		}
		return e < 1f ? from : to;
	}

	/// <summary>Calls the callback at key. The argument of a one-parameter delegate is the tween's value or "*params",
	/// whichever fits (value first for onupdate, params first otherwise), else the parameter type's default.</summary>
	void Fire(string key, object value, bool valueFirst)
	{
		object cb = args[key];
		if (cb == null) return;
		object extra = args[key + "params"];
		var name = cb as string;
		if (name != null) {
			var target = args[key + "target"] as GameObject;
			if (target == null) target = gameObject;
			target.SendMessage(name, valueFirst && value != null ? value : extra, SendMessageOptions.DontRequireReceiver);
			return;
		}
		var action = cb as Action;
		if (action != null) { action(); return; }
		var d = cb as Delegate;
		if (d == null) return;
		var ps = d.GetType().GetMethod("Invoke").GetParameters();
		try {
			if (ps.Length == 0) { d.DynamicInvoke(); return; }
			Type pt = ps[0].ParameterType;
			object first = valueFirst ? value : extra, second = valueFirst ? extra : value;
			object arg = pt.IsInstanceOfType(first) ? first : pt.IsInstanceOfType(second) ? second : pt.IsValueType ? Activator.CreateInstance(pt) : null;
			d.DynamicInvoke(arg);
		} catch (TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	#region easing
	static float Punch(float t)
	{
		// This punch is a sine of three full swings whose size falls linearly to 0, unlike
		// iTween's exponentially damped punch. So the values in between differ, though both give 0
		// at t = 0 and t = 1, leaving the start value.
		return t <= 0f || t >= 1f ? 0f : Mathf.Sin(t * Mathf.PI * 6f) * (1f - t);
	}

	/// <summary>Progress 0..1 at time t (0..1); the first 21 types are in/out/in-out of seven curves, then bounce, back and elastic likewise.</summary>
	static float Ease(EaseType type, float t)
	{
		int n = (int)type;
		if (type == EaseType.linear) return t;
		// This spring is a damped cosine, not iTween's own spring formula, so the values in
		// between differ. It still reaches exactly 1 at t = 1, since cos(4.5π) = 0.
		if (type == EaseType.spring) return 1f - Mathf.Cos(t * Mathf.PI * 4.5f) * (float)Math.Exp(-6f * t);
		if (type == EaseType.punch) return Punch(t);
		int curve = n < 21 ? n / 3 : 7 + (n - 23) / 3;
		switch ((n < 21 ? n : n - 23) % 3) {
		case 0: return EaseIn(curve, t);
		case 1: return 1f - EaseIn(curve, 1f - t);
		default: return t < 0.5f ? EaseIn(curve, 2f * t) * 0.5f : 1f - EaseIn(curve, 2f - 2f * t) * 0.5f;
		}
	}

	static float EaseIn(int curve, float t)
	{
		switch (curve) {
		case 0: return t * t;
		case 1: return t * t * t;
		case 2: return t * t * t * t;
		case 3: return t * t * t * t * t;
		case 4: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
		case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case 6: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
		case 7: return 1f - BounceOut(1f - t);
		case 8: return t * t * (2.70158f * t - 1.70158f);
		default: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * Mathf.PI * 2f / 3f);
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
	#endregion
}
