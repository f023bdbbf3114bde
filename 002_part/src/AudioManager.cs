/*
 * Keeps a growing pool of AudioSources, each on its own GameObject that survives scene loads, and
 * plays clips on a free one. Awake registers the one manager, makes it persistent and pre-creates
 * initialObjectCount sources; Singleton finds or creates that manager on demand. The Play
 * overloads default to no loop, volume 1 and pitch 1, take a source from NextFree, and return it
 * so callers can adjust or stop it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AudioManager : UnityEngine.MonoBehaviour {
	
	
	#region Data
	
	
	public int initialObjectCount;
	
	
	#endregion Data
	
	
	#region Properties
		
	private List<UnityEngine.AudioSource> audioSources;
	
	private IEnumerable<UnityEngine.AudioSource> freeAudioSourceQuery;
	/// <summary>
	/// The Where query is deferred, so each FirstOrDefault rescans the current list, including
	/// sources added later; looping sources stay isPlaying and are not handed out again until
	/// stopped. When every source is busy, the pool grows by one.
	/// </summary>
	private UnityEngine.AudioSource NextFree {
		get { 
			if(freeAudioSourceQuery == null)
			{
				// Play can come before Awake, when another script's Awake finds this manager first.
				if(audioSources == null)
					audioSources = new List<UnityEngine.AudioSource>();
				freeAudioSourceQuery = audioSources.Where(item => !item.isPlaying);
			}
			
			UnityEngine.AudioSource audioSource = freeAudioSourceQuery.FirstOrDefault();
		
			if(audioSource == null)
			{
				audioSource = CreateAudioSource();
			}

			return audioSource;
		}
	}
	
	private static AudioManager singleton;
	
	/// <summary>
	/// AddComponent runs the new manager's Awake immediately, which registers it before this getter
	/// assigns it too.
	/// </summary>
	public static AudioManager Singleton
	{
		get 
		{
			if(singleton == null)
			{
				singleton = FindObjectOfType(typeof(AudioManager)) as AudioManager;
				
				if(singleton == null)
				{
					var singletonObject = new UnityEngine.GameObject("AudioManager");
					singleton = singletonObject.AddComponent<AudioManager>();
					
					return singleton;
				}
			}
			
			return singleton;
		}
	}
	
	#endregion Properties
	



	#region Lifetime
	
	private void Awake() {
		if(singleton == null || singleton == this)
		{
			singleton = this;
			UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
		}
		else if(singleton != this)
		{
			// Only the duplicate component is destroyed; its GameObject and other components
			// remain.
			UnityEngine.Object.Destroy(this);
			return;
		}
		
		if(this.audioSources == null)
			this.audioSources = new List<UnityEngine.AudioSource>(initialObjectCount);
		
		for(int i=0; i<initialObjectCount; i++)
			CreateAudioSource();
	}
	

	void OnLevelWasLoaded(int levelIdx)
	{
		// Pooled sources outlive scene loads, so each load clears their clip and resets volume and
		// pitch to 1.
		for(int i=0; i<audioSources.Count; i++)
		{
			UnityEngine.AudioSource src = audioSources[i];
			
			src.clip = null;
			src.volume = 1f;
			src.pitch = 1f;			
		}
	}

	void OnDestroy()
	{
		if(singleton == this)
			singleton = null;
	}
	
	#endregion Lifetime
	

	
	
	#region Methods
		
	private UnityEngine.AudioSource CreateAudioSource() {
		
		UnityEngine.GameObject go = new UnityEngine.GameObject("audioSrc");
		UnityEngine.Object.DontDestroyOnLoad(go);
		
		UnityEngine.AudioSource source = go.AddComponent<UnityEngine.AudioSource>();
		source.playOnAwake = false;
		source.loop = false;
		
		this.audioSources.Add(source);
		
		return source;
	}
	
	public UnityEngine.AudioSource Play(UnityEngine.AudioClip clip, bool loop, float volume, float pitch) {
		
		UnityEngine.AudioSource source = NextFree;
		
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		
		
		source.Play();
		
		return source;
	}
	
	public UnityEngine.AudioSource Play(UnityEngine.AudioClip clip) {
		return Play(clip, false, 1f, 1f);
	}
	
	public UnityEngine.AudioSource Play(UnityEngine.AudioClip clip, float volume) {
		return Play(clip, false, volume, 1f);
	}
	
	public UnityEngine.AudioSource Play(UnityEngine.AudioClip clip, float volume, float pitch) {
		return Play(clip, false, volume, pitch);
	}
	

	#endregion Methods
	
}
