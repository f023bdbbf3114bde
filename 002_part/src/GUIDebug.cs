/*
 * Shows recent log messages in the bottom-left corner for a set number of seconds, and also sends
 * each one to Debug.Log. The static Log methods use the instance kept in singleton, so a GUIDebug
 * must have run Awake first. Update counts each message down by Time.deltaTime, and OnGUI draws
 * what remains with the oldest at the top.
 */
using UnityEngine;
using System.Collections.Generic;



public class GUIDebug : MonoBehaviour {
	
	private class StringFloatPair
	{
		public string message;
		public float timeLeft;
		
		public StringFloatPair(string _message, float _timeLeft)
		{
			message= _message;timeLeft=_timeLeft;
		}
	}
	
	
	/* PRIVATE MEMBERS   */
	#region Private Members
	private List<StringFloatPair> debugMessages;
	/// <summary>
	/// Expired entries are collected here during the index loop and removed after it, so no removal
	/// shifts entries the loop has yet to visit.
	/// </summary>
	private List<StringFloatPair> messagesToRemove;
	
	private static float defaultMessageTime = 8f;
	private static int messageHeight = 20;
	private static int messageWidth = 800;
	#endregion
	
	/* MONOBEHAVIOUR METHODS   */
	#region MonoBehaviour 
	
	private static GUIDebug singleton;
	
	private void Awake()
	{
		if(singleton == null)
			singleton = this;
		else if(singleton != this)
			GameObject.Destroy(this);
		
		debugMessages = new List<StringFloatPair>(5);
		messagesToRemove = new List<StringFloatPair>(5);
	}
	
	
	private void Update()
	{
		if(debugMessages == null || debugMessages.Count == 0)
			return;
		
		for(int i=0; i<debugMessages.Count; i++)
		{
			StringFloatPair pair = debugMessages[i];
			pair.timeLeft -= Time.deltaTime;
			if(pair.timeLeft < 0)
				messagesToRemove.Add(pair);
		}
		
		if(messagesToRemove != null && messagesToRemove.Count > 0)
		{
			foreach(StringFloatPair pair in messagesToRemove)
			{
				debugMessages.Remove(pair);
			}
			messagesToRemove.Clear();
		}
	}
	
	
	private void OnGUI()
	{
		if(debugMessages == null || debugMessages.Count == 0)
			return;
		
		int i = 0;
		GUI.Box(new Rect(0, Screen.height - debugMessages.Count * messageHeight, 300, debugMessages.Count * messageHeight), string.Empty);
		foreach(StringFloatPair pair in debugMessages)
		{
			// Alpha is timeLeft minus 1, clamped to 0..1: a message fades between 2 and 1 seconds
			// left (1.5 gives 0.5) and is invisible for its last second before Update drops it.
			GUI.color = new Color(1, 1, 1, Mathf.Clamp(pair.timeLeft-1, 0, 1));
			GUI.Label(new Rect(5, Screen.height - (debugMessages.Count - i) * messageHeight, messageWidth, messageHeight), pair.message);
			i++;
		}
	}
	
	#endregion
	
	
	#region Public Methods
	
	public static void Log(string message){ Log(message, defaultMessageTime); }
	
	public static void Log(string message, float time)
	{
		singleton.debugMessages.Add(new StringFloatPair(message, time));
		
		Debug.Log(message);
	}
	
	#endregion
	
}
