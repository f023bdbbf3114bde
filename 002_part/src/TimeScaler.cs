/*
 * Sets the global time scale and keeps the physics step in proportion; Pause leaves the step
 * unchanged, and Resume restores both values.
 */
using UnityEngine;

public class TimeScaler : MonoBehaviour {
  public static float defaultFixedDeltaTime = 0.025f;

  public static void ChangeTimeScale(float newTimeScale) {
    if (Mathf.Approximately(newTimeScale, 0)) {
      Time.timeScale = 0f;
      Time.fixedDeltaTime = 0f;
    }
    else {
      Time.timeScale = newTimeScale;
      // This equals defaultFixedDeltaTime × timeScale, e.g. 0.5 gives 0.0125.
      Time.fixedDeltaTime = defaultFixedDeltaTime / (1 / Time.timeScale);
    }
  }

  public static void Pause() {
    Time.timeScale = 0f;
  }

  public static void Resume() {
    Time.timeScale = 1f;
    Time.fixedDeltaTime = defaultFixedDeltaTime;
  }
}
