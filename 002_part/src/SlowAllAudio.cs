using UnityEngine;
using System.Collections;

/// <summary>
/// Slows every playing sound down with the slow-motion shots.
/// </summary>
public class SlowAllAudio : MonoBehaviour {
	
	/// <summary>
	/// Real seconds the pitch takes to reach its new value.
	/// </summary>
	public float slowDuration = 1f;
	
	public static SlowAllAudio singleton;
	
	void Awake() {
		singleton = this;
	}
	
	/// <summary>
	/// Run as a coroutine: brings the pitch of every AudioSource to pitch over slowDuration of real
	/// time, since game time is being slowed meanwhile.
	/// </summary>
	public IEnumerator SlowAudio(float pitch) {
		AudioSource[] sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		float[] startPitches = new float[sources.Length];
		for(int i = 0; i < sources.Length; i++) {
			startPitches[i] = sources[i].pitch;
		}
		
		float startTime = Time.realtimeSinceStartup;
		float progress = 0;
		while(progress < 1) {
			progress = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / slowDuration);
			for(int i = 0; i < sources.Length; i++) {
				if(sources[i] != null) {
					sources[i].pitch = Mathf.Lerp(startPitches[i], pitch, progress);
				}
			}
			yield return null;
		}
	}
}
