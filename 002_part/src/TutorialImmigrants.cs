/*
 * The first time ImmigrantManager reports that a caught immigrant died, shows a tutorial bubble
 * near the camera, pauses time and moves the press-space prompt into view.
 */
using UnityEngine;

public class TutorialImmigrants : MonoBehaviour {

	public bool triggeredImmigrantBubble;
	
	public GameObject bubble;
	
	public GameObject pressSpace;
	
	TutorialBubble tutorialBubble;
	
	
	void Start () {
		ImmigrantManager.Singleton.CaughtImmigrantDiedEvent += new ImmigrantManager.ImmigrantDiedHandler (ImmigrantDied);
	}
	
	void ImmigrantDied (Immigrant immigrant) {
		
		if (!triggeredImmigrantBubble) {
			triggeredImmigrantBubble = true;
			SpawnBubble ();
		}
	}
	
	void OnDestroy () {
		if (ImmigrantManager.Singleton != null) {
			ImmigrantManager.Singleton.CaughtImmigrantDiedEvent -= new ImmigrantManager.ImmigrantDiedHandler (ImmigrantDied);
		}
	}
	
	void SpawnBubble () {
		// Both positions are taken from the main camera: the bubble goes at x -7.5, 3 above, and
		// the prompt at x 2, 5 below.
		Vector3 vec = Camera.main.transform.position;
		vec.x = -7.5f;
		vec.y += 3f;
		
		GameObject go = Instantiate(bubble, vec, Quaternion.identity) as GameObject;
		
		tutorialBubble = go.GetComponentInChildren<TutorialBubble>();
		
		// Time is paused before PopupBubble, whose tweens ignore time scale.
		TimeScaler.Pause();
		
		tutorialBubble.PopupBubble();
		
		ShowPressSpace();
	}
	
	void ShowPressSpace () {
		Vector3 vec = Camera.main.transform.position;
		vec.x = 2f;
		vec.y -= 5f;
		pressSpace.transform.position = vec;
	}
}
