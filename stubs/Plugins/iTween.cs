// Stand-in for iTween, the third-party tweening script: each tween is an iTween component added to its target and driven by its own Update.
using System.Collections;
using UnityEngine;

/// <summary>
/// Only the calls the game makes: MoveTo/MoveFrom, ScaleTo/ScaleFrom, PunchScale, FadeTo and Stop,
/// with the arguments "position", "scale", "amount", "x", "y", "z", "alpha", "time" (default 1 s),
/// "delay", "islocal", "ignoretimescale" and "easetype" (default easeOutExpo). A tween that starts
/// stops the running tweens of the same kind on its target.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutQuad, easeInOutCubic, easeInOutSine, easeOutExpo, easeOutBack, spring }

	enum Kind { Move, Scale, PunchScale, Fade }

	Kind kind;
	bool from;
	Hashtable args;
	float time = 1f, delay, elapsed, lastRealTime;
	bool isLocal, ignoreTimeScale, running;
	EaseType easeType = EaseType.easeOutExpo;
	Vector3 startValue, endValue;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, false, args); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, Kind.Move, true, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, false, args); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, Kind.Scale, true, args); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.PunchScale, false, args); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.Fade, false, args); }
	public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }

	/// <summary>
	/// Stops every tween on the target where it stands.
	/// </summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.Finish();
	}

	static void Launch(GameObject target, Kind kind, bool from, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.from = from;
		tween.args = args;
		if (args.Contains("time")) tween.time = ToFloat(args["time"]);
		if (args.Contains("delay")) tween.delay = ToFloat(args["delay"]);
		if (args.Contains("islocal")) tween.isLocal = (bool)args["islocal"];
		if (args.Contains("ignoretimescale")) tween.ignoreTimeScale = (bool)args["ignoretimescale"];
		if (args.Contains("easetype")) tween.easeType = (EaseType)args["easetype"];
		tween.lastRealTime = Time.realtimeSinceStartup;
	}

	static float ToFloat(object value)
	{
		return System.Convert.ToSingle(value);
	}

	void Update()
	{
		float deltaTime = ignoreTimeScale ? Time.realtimeSinceStartup - lastRealTime : Time.deltaTime;
		lastRealTime = Time.realtimeSinceStartup;

		if (!running)
		{
			delay -= deltaTime;
			if (delay > 0)
				return;
			deltaTime = -delay;
			Begin();
		}

		elapsed += deltaTime;
		float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(t);
		if (t >= 1f)
			Finish();
	}

	/// <summary>
	/// Takes the start and end values when the delay is over; a From tween puts the target at the
	/// given value and goes back to where it was.
	/// </summary>
	void Begin()
	{
		running = true;
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other.running && other.kind == kind)
				other.Finish();
		}

		Transform t = transform;
		if (kind == Kind.Move)
		{
			startValue = isLocal ? t.localPosition : t.position;
			endValue = Target("position", startValue);
		}
		else if (kind == Kind.Scale)
		{
			startValue = t.localScale;
			endValue = Target("scale", startValue);
		}
		else if (kind == Kind.PunchScale)
		{
			startValue = t.localScale;
			endValue = Target("amount", Vector3.zero);
		}
		else
		{
			startValue = new Vector3(CurrentAlpha(), 0, 0);
			endValue = new Vector3(args.Contains("alpha") ? ToFloat(args["alpha"]) : 0f, 0, 0);
		}

		if (from)
		{
			Vector3 swap = startValue;
			startValue = endValue;
			endValue = swap;
		}
	}

	/// <summary>
	/// The whole vector under key, else current with any "x", "y", "z" given replaced.
	/// </summary>
	Vector3 Target(string key, Vector3 current)
	{
		if (args.Contains(key))
			return (Vector3)args[key];
		if (args.Contains("x")) current.x = ToFloat(args["x"]);
		if (args.Contains("y")) current.y = ToFloat(args["y"]);
		if (args.Contains("z")) current.z = ToFloat(args["z"]);
		return current;
	}

	void Apply(float t)
	{
		Transform tr = transform;
		if (kind == Kind.PunchScale)
		{
			tr.localScale = startValue + endValue * Punch(t);
			return;
		}

		Vector3 value = startValue + (endValue - startValue) * Ease(easeType, t);
		if (kind == Kind.Move)
		{
			if (isLocal) tr.localPosition = value;
			else tr.position = value;
		}
		else if (kind == Kind.Scale)
		{
			tr.localScale = value;
		}
		else
		{
			SetAlpha(value.x);
		}
	}

	float CurrentAlpha()
	{
		GUITexture guiTexture = GetComponent<GUITexture>();
		if (guiTexture != null)
			return guiTexture.color.a;
		Renderer rend = GetComponentInChildren<Renderer>();
		return rend != null ? rend.material.color.a : 1f;
	}

	void SetAlpha(float alpha)
	{
		GUITexture guiTexture = GetComponent<GUITexture>();
		if (guiTexture != null)
		{
			Color c = guiTexture.color;
			c.a = alpha;
			guiTexture.color = c;
		}
		foreach (Renderer rend in GetComponentsInChildren<Renderer>())
		{
			foreach (Material mat in rend.materials)
			{
				Color c = mat.color;
				c.a = alpha;
				mat.color = c;
			}
		}
	}

	void Finish()
	{
		running = false;
		enabled = false;
		Destroy(this);
	}

	/// <summary>
	/// A shake that dies away and ends at 0.
	/// </summary>
	static float Punch(float t)
	{
		if (t <= 0f || t >= 1f)
			return 0f;
		return Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / 0.3f);
	}

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInOutSine: return 0.5f - 0.5f * Mathf.Cos(Mathf.PI * t);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeOutBack: return 1f + 2.70158f * Mathf.Pow(t - 1f, 3f) + 1.70158f * Mathf.Pow(t - 1f, 2f);
			case EaseType.spring: return 1f - Mathf.Cos(t * Mathf.PI * 4.5f) * Mathf.Pow(1f - t, 3f);
			default: return t;
		}
	}
}
