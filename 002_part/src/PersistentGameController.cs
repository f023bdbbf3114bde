using UnityEngine;

/// <summary>
/// Survives scene loads and carries the snuggle switch to every screen subscribed to SnuggleEvent.
/// The first instance is kept; later copies destroy themselves.
/// </summary>
public class PersistentGameController : MonoBehaviour
{
	public delegate void SnuggleEventHandler();
	public event SnuggleEventHandler SnuggleEvent;
	
	public static PersistentGameController singleton;
	
	void Awake()
	{
		if (singleton == null)
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Flips the saved snuggle option, then tells the subscribers, which read the new value.
	/// </summary>
	public void FireSnuggleEvent()
	{
		Options.SnuggleEnabled = !Options.SnuggleEnabled;
		
		if (SnuggleEvent != null)
		{
			SnuggleEvent();
		}
	}
}
