using UnityEngine;

/// <summary>
/// The HUD's pop-up for a caught baby: its text shows for showTime seconds.
/// </summary>
public class Score : MonoBehaviour {
	
	public TextMesh babyText;
	public float showTime = 1.5f;
	
	public static Score singleton;
	
	void Awake() {
		singleton = this;
		babyText.renderer.enabled = false;
	}
	
	public void ShowBabyText() {
		babyText.renderer.enabled = true;
		// A catch while the text is up shows it for the full time again.
		CancelInvoke("HideBabyText");
		Invoke("HideBabyText", showTime);
	}
	
	void HideBabyText() {
		babyText.renderer.enabled = false;
	}
}
