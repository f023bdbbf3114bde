/*
 * A tutorial bubble that picks its text by platform and starts either popped up or shrunk and
 * hidden. Its pop-up tweens ignore time scale, so they run while time is paused. A static
 * timestamp shared by all bubbles gates closing: CloseBubble acts only 0.8 real seconds after the
 * latest pop-up, then calls TimeScaler.Resume and clears bubblePopped. A close can come from a
 * touch, from Space, or from the ObtaNoWebDetection powerup event; the event only sets a flag that
 * Update reads.
 */
using UnityEngine;

public class TutorialBubble : MonoBehaviour {
	
	public 	TextMesh 		bubbleText;
	public 	string 			tutString;
	public  string    		tutStringiOS;
 	public  string    		tutStringBM;
	/*defaults to false unless otherwise set */
	public 	bool 			bubblePopped;
	
	public 	bool 			autoPopBubble;
	
	/// <summary>
	/// float.MaxValue means no pop-up is pending, so the elapsed time is negative and CloseBubble
	/// does nothing.
	/// </summary>
	private static float	timeOfBubblePopup = float.MaxValue;
	
	private bool powerupEvent;
	
	void Awake () {
		ApplyText();
		if (autoPopBubble) {
			PopupBubble();
		}
		else {
			HideBubble();
		}
		if (ObtaNoWebDetection.instance != null) {
			ObtaNoWebDetection.instance.PowerupEvent += PowerupEventHandler;
		}
	}
	
	void OnDestroy() {
		if (ObtaNoWebDetection.instance != null) {
			ObtaNoWebDetection.instance.PowerupEvent -= PowerupEventHandler;
		}
	}
	
	private void PowerupEventHandler() {
		powerupEvent = true;
	}
	
	void ApplyText () {
		
		// Later checks overwrite earlier ones. iOS platforms get tutStringiOS, or tutStringBM when
		// ObtaNoWebDetection.iphone is set. Other platforms end with tutString. The tutorialSign4
		// case overrides everything.
		if (Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPad || Utilities.platform == Platform.iPhoneRetina) {
			bubbleText.text = tutStringiOS;
		}
				
		if (ObtaNoWebDetection.iphone != null) {
			bubbleText.text = tutStringBM;
		}
		
		if (!(Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPad || Utilities.platform == Platform.iPhoneRetina)) {
			bubbleText.text = tutString;
		}
		
		if (Options.SnuggleEnabled && transform.parent.name == "tutorialSign4") {
			bubbleText.text = "The zoo is straight\nahead... Gun it!";
		}
	}
	
	void HideBubble () {
		transform.localScale = new Vector3(.05f, .05f, .05f);
		renderer.enabled = false;
	}

	public void PopupBubble() {
		bubblePopped = true;
		
		renderer.enabled = true;
		
		if (Utilities.platform == Platform.iPhone) {
			iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(3.5f, 3.5f, 3.5f), "time", 0.5f, "ignoretimescale", true));
		}
		else {
			iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(2.0f, 2.0f, 2.0f), "time", 0.5f, "ignoretimescale", true));
		}
		
		// tutorial bubbles need to be closer to camera in this style.
		if (Utilities.platform == Platform.iPhone) {
			iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0.2f, 0f, 0.2f), "time", 0.5f, "ignoretimescale", true, "islocal", true));
		}
		else {
			iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0.2f, 0f, 0.2f), "time", 0.5f, "ignoretimescale", true, "islocal", true));
		}
		
		
		
		
		// Real time is used because the callers pause time before popping the bubble.
		timeOfBubblePopup = Time.realtimeSinceStartup;
		
	}
	
	void Update () {
		if (Utilities.platform == Platform.iPad || Utilities.platform == Platform.iPhone || Utilities.platform == Platform.iPhoneRetina) {
			// On touch platforms any new touch attempts a close even when no bubble is open; the
			// time gate in CloseBubble filters these out.
			foreach (Touch touch in Input.touches) {
				if (touch.phase == TouchPhase.Began) {
					CloseBubble();	
				}
			}
		}
		else if (Input.GetKeyDown(KeyCode.Space) && bubblePopped) {
			CloseBubble();
		}
		
		if (powerupEvent) {
			powerupEvent = false;
			CloseBubble();
		}
		
	}
	
	public void CloseBubble() {
		if (Time.realtimeSinceStartup - timeOfBubblePopup > 0.8f) {
			timeOfBubblePopup = float.MaxValue;
			TimeScaler.Resume();

			bubblePopped = false;
		}
	}
}
