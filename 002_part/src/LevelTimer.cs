using UnityEngine;

/// <summary>
/// Times the run from the level's start (in the level editor, from each switch to play mode) until
/// StopTimer. Game time is used, so pauses and slow motion count as they pass.
/// </summary>
public class LevelTimer : MonoBehaviour {
	
	private float startTime;
	private float stopTime;
	private bool running;
	
	/// <summary>
	/// The time run so far in milliseconds (LevelScore keeps it as bestTime in hundredths of a
	/// second, which the best-run panel shows as bestTime/100 seconds).
	/// </summary>
	public int CurrentTimeInMilliseconds {
		get { return Mathf.FloorToInt(((running ? Time.time : stopTime) - startTime) * 1000f); }
	}
	
	void Start() {
		StartTimer();
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged(bool editModeEntered) {
		if(editModeEntered) {
			StopTimer(true);
		} else {
			StartTimer();
		}
	}
	
	void StartTimer() {
		startTime = Time.time;
		running = true;
	}
	
	/// <summary>
	/// Stops the timer; with reset the time also goes back to zero.
	/// </summary>
	public void StopTimer(bool reset) {
		if(running) {
			stopTime = Time.time;
			running = false;
		}
		if(reset) {
			stopTime = startTime;
		}
	}
}
