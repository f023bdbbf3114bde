// Part of the stand-in for the Unity engine: animation and particle state holders (Animation, AnimationState, AnimationClip, AnimationCurve, ParticleEmitter).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length = 1;
		public WrapMode wrapMode;
	}

	// Time runs from the moment of Play at the state's speed; a clamped state stops (and rewinds) at its end.
	public sealed class AnimationState
	{
		internal bool playing;
		float baseTime, stamp, spd = 1;
		public string name;
		public AnimationClip clip;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 1; } }
		public bool enabled { get { return IsPlaying(); } set { if (value) Start(); else playing = false; } }
		public float time
		{
			get { return playing ? baseTime + (Time.time - stamp) * spd : baseTime; }
			set { baseTime = value; stamp = Time.time; }
		}
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
		public float speed { get { return spd; } set { baseTime = time; stamp = Time.time; spd = value; } }
		internal void Start() { if (!IsPlaying()) { stamp = Time.time; playing = true; } }
		internal void Stop() { playing = false; baseTime = 0; }
		internal bool IsPlaying()
		{
			if (!playing) return false;
			if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return true;
			float t = time;
			if (spd >= 0 ? t >= length : t <= 0) Stop();
			return playing;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public AnimationClip[] animations = new AnimationClip[0];
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		[NonSerialized] Dictionary<string, AnimationState> states;

		internal override void EngineAwake() { if (playAutomatically && clip != null) Play(); }

		public AnimationState this[string name]
		{
			get
			{
				if (states == null) states = new Dictionary<string, AnimationState>();
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState();
					s.name = name;
					s.clip = GetClip(name);
					s.wrapMode = s.clip != null && s.clip.wrapMode != WrapMode.Default ? s.clip.wrapMode : wrapMode;
					states[name] = s;
				}
				return s;
			}
		}
		public AnimationClip GetClip(string name)
		{
			if (clip != null && clip.name == name) return clip;
			foreach (AnimationClip c in animations) if (c != null && c.name == name) return c;
			return null;
		}
		public void AddClip(AnimationClip c, string newName)
		{
			AnimationClip[] a = new AnimationClip[animations.Length + 1];
			animations.CopyTo(a, 0);
			a[animations.Length] = c;
			animations = a;
			this[newName].clip = c;
		}
		public IEnumerator GetEnumerator()
		{
			if (states == null) states = new Dictionary<string, AnimationState>();
			return new List<AnimationState>(states.Values).GetEnumerator();
		}

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			foreach (AnimationState o in this) if (o != s) o.Stop();
			s.Start();
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
		public void Stop() { foreach (AnimationState s in this) s.Stop(); }
		public void Stop(string name) { this[name].Stop(); }
		public void Rewind() { foreach (AnimationState s in this) s.time = 0; }
		public void Rewind(string name) { this[name].time = 0; }
		public void Sample() { }
		public bool isPlaying { get { foreach (AnimationState s in this) if (s.IsPlaying()) return true; return false; } }
		public bool IsPlaying(string name) { return this[name].IsPlaying(); }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public AnimationCurve() : this(new Keyframe[0]) { }
		public int length { get { return keys.Length; } }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			float s = t1 == t0 ? 0 : (v1 - v0) / (t1 - t0);
			return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0));
		}
		// Cubic Hermite between the keys around t; clamped outside them.
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			Keyframe last = keys[keys.Length - 1];
			if (t >= last.time) return last.value;
			int i = 1;
			while (keys[i].time < t) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true, emit = true;
		public float minEmission = 50, maxEmission = 50, minSize = 0.1f, maxSize = 0.1f, minEnergy = 3, maxEnergy = 3;
		public int particleCount;
		public void Emit() { particleCount += (int)Random.Range(minEmission, maxEmission); }
		public void Emit(int count) { particleCount += count; }
		public void ClearParticles() { particleCount = 0; }
	}
}
