/*
 * The first time a car-layer collider enters this trigger, pauses time, pops up the assigned
 * bubble and moves the press-space prompt to x 2, 5 below the camera.
 */
using UnityEngine;
using System.Collections;

public class TutorialTrigger : MonoBehaviour {
	
	public GameObject bubble;
	
	public TutorialBubble tutBubble;
	
	public bool completed;
	
	public GameObject pressSpace;
	
	void OnTriggerEnter(Collider col) {
		if (!completed && col.gameObject.layer == Layers.carLayer) {
			// completed is set first so that any later entries are ignored.
			completed = true;
			
			PauseTime();
			
			tutBubble.PopupBubble();
			
			ShowPressSpace();
		}
	}
	
	void ShowPressSpace () {
		Vector3 vec = Camera.main.transform.position;
		vec.x = 2f;
		vec.y -= 5f;
		pressSpace.transform.position = vec;
	}
	
	IEnumerator WaitFor(float waitTime) {
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < waitTime) {
			yield return null;
		}
	}
	
	void PauseTime () {
		TimeScaler.Pause();
	}
}
