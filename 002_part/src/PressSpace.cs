/*
 * Sets the prompt text once for the platform, then removes itself. iOS platforms take precedence
 * over the ObtaNoWebDetection.iphone check.
 */
using UnityEngine;

public class PressSpace : MonoBehaviour {
	
	public TextMesh tm;
	private static string iPhoneText = "Tap anywhere to continue...";
	private static string standaloneText = "Press Space Bar to continue...";
	private static string BMText = "Press Activate to continue...";
	
	// Use this for initialization
	void Start () {
		
		if (Utilities.platform == Platform.iPhone ||
			Utilities.platform == Platform.iPhoneRetina ||
			Utilities.platform == Platform.iPad) {
			tm.text = iPhoneText;
		}
		else if (ObtaNoWebDetection.iphone != null) {
			tm.text = BMText;
		}
		else {
			tm.text = standaloneText;
		}
		
		// Removes only this component; the TextMesh keeps the chosen text.
		Destroy(this);
	}
}
