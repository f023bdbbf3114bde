// Part of the stand-in for the Unity engine: audio state holders (AudioClip, AudioSource); playing prints "Sound <clip>".
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, playOnAwake = true;
		float endsAt = -1;

		internal override void EngineAwake() { if (playOnAwake && en && clip != null) Play(); }
		// Playing lasts the clip's length in real time; a looping source plays until stopped.
		public bool isPlaying { get { return endsAt >= 0 && (loop || Time.realtimeSinceStartup < endsAt); } }
		public void Play()
		{
			if (clip == null) return;
			Engine.Print("Sound " + clip.name);
			endsAt = Time.realtimeSinceStartup + clip.length / System.Math.Max(System.Math.Abs(pitch), 0.01f);
		}
		public void Stop() { endsAt = -1; }
	}
}
