/*
 * Destroys its GameObject on the first frame its Animation stops playing.
 */
using UnityEngine;

public class DestroyUponAnimationEnd : MonoBehaviour {
	
	[HideInInspector]
	private Animation anim;
	
	void Awake()
	{
		anim = this.animation;
	}
	
	void Update () {
		if(!anim.isPlaying)
			GameObject.Destroy(this.gameObject);
	}
}
