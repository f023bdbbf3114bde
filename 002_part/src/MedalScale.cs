/*
 * Each Space press presents the next medal plane in order. The medal flies in large, gets a scale
 * punch, then settles into a row below.
 */
using UnityEngine;

public class MedalScale : MonoBehaviour {

	public GameObject[] medalPlanes;
	int medalsShown;

	
	void PresentMedal (GameObject medal) {
		medal.renderer.enabled = true;
		
		iTween.MoveFrom (medal, iTween.Hash("position", new Vector3(-7f, 7f, 0f), "time", 1.0f));
		iTween.ScaleFrom (medal, iTween.Hash("scale", new Vector3(32f, 32f, 32f), "time", 1, "easetype", iTween.EaseType.easeOutQuad));
		iTween.PunchScale (medal, iTween.Hash("amount", new Vector3(15, 15, 15), "delay", 0.75f, "time", 1));
		
		// The row x is -4 + 1.7 × medalsShown, read before Update increments it, so the first
		// medal lands at -4 and the third at -0.6. The 1.8-second delay starts after the punch
		// ends at 1.75 seconds.
		iTween.MoveTo(medal, iTween.Hash("position", new Vector3(-4f + (medalsShown*1.7f), -5f, 0f), "time", 1.5f, "delay", 1.8f));
		iTween.ScaleTo(medal, iTween.Hash("scale", new Vector3(5f, 5f, 5f), "time", 1.5f, "delay", 1.8f));
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Space)) {
			if (medalsShown < medalPlanes.Length) {
				PresentMedal (medalPlanes[medalsShown]);
				
				medalsShown++;
			}
		}
		
		
	}


}
