/*
 * 0.8 real seconds after something enters this trigger, shows and scales up the child bubble. It
 * then hides the bubble once the parent bubble is no longer popped.
 */
using UnityEngine;
using System.Collections;

public class TutorialSingleBubble : MonoBehaviour {
	
	public GameObject myBubble; // the object to enable
	public TutorialBubble parentBubble;
	
	void Awake () {
		myBubble.transform.localScale = new Vector3(.05f, .05f, .05f);
		myBubble.renderer.enabled = false;
	}
	
	public IEnumerator OnTriggerEnter() {
		yield return StartCoroutine(Utilities.WaitForRealtime(0.8f));
		
		myBubble.renderer.enabled = true;
		// The negative x scale mirrors the bubble horizontally.
		iTween.ScaleTo(myBubble, iTween.Hash("scale", new Vector3(-19.63f, 19.63f, 19.63f), "time", 0.5f, "ignoretimescale", true));
		
		// Checks the parent's flag once per frame.
		while (true) {
			if (!parentBubble.bubblePopped) {
				CloseBubble();
				break;
			}
			
			yield return null;
		}
	}
	
	void CloseBubble () {
		myBubble.SetActiveRecursively(false);
	}

}
