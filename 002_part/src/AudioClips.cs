/*
 * Holds an inspector-assigned array of audio clips on a GameObject.
 */
using UnityEngine;



public class AudioClips : MonoBehaviour {
	
	public AudioClip[] clips;
		
}
