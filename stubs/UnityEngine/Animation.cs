// Part of the stand-in for the Unity engine: animation and particle state holders (Animation, AnimationState, AnimationClip, AnimationCurve, ParticleEmitter).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1;
	}

	// Time runs from the moment of Play at the state's speed; a state stops (and rewinds) at its end.
	public sealed class AnimationState
	{
		internal bool playing;
		float baseTime, stamp, spd = 1;
		/// <summary>
		/// Length is fixed at 1 in this stub, while Unity reports the clip's length.
		/// </summary>
		public float length { get { return 1; } }
		public float time
		{
			get { return playing ? baseTime + (Time.time - stamp) * spd : baseTime; }
			set { baseTime = value; stamp = Time.time; }
		}
		public float normalizedTime { set { time = value * length; } }
		public float speed { set { baseTime = time; stamp = Time.time; spd = value; } }
		internal void Start() { if (!IsPlaying()) { stamp = Time.time; playing = true; } }
		internal void Stop() { playing = false; baseTime = 0; }
		internal bool IsPlaying()
		{
			if (!playing) return false;
			float t = time;
			if (spd >= 0 ? t >= length : t <= 0) Stop();
			return playing;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		[NonSerialized] Dictionary<string, AnimationState> states;

		public AnimationState this[string name]
		{
			get
			{
				if (states == null) states = new Dictionary<string, AnimationState>();
				AnimationState s;
				// An unknown name gets a new state here, whereas Unity gives null for a clip that
				// is not on the component.
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState();
					states[name] = s;
				}
				return s;
			}
		}
		public IEnumerator GetEnumerator()
		{
			if (states == null) states = new Dictionary<string, AnimationState>();
			return new List<AnimationState>(states.Values).GetEnumerator();
		}

		/// <summary>
		/// Play with no name does nothing and returns false in this stub, unlike Unity, which plays
		/// the default clip.
		/// </summary>
		public bool Play() { return false; }
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			foreach (AnimationState o in this) if (o != s) o.Stop();
			s.Start();
			return true;
		}
		public void Stop() { foreach (AnimationState s in this) s.Stop(); }
		public bool isPlaying { get { foreach (AnimationState s in this) if (s.IsPlaying()) return true; return false; } }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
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
		public bool emit = true;
		public float minEmission = 50, maxEmission = 50, minSize = 0.1f, maxSize = 0.1f;
	}
}
