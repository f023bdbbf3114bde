/*
 * Awards one player point at game end while the tutorialCompleted pref is still 0, and records at
 * Start whether it was already 1.
 */
using UnityEngine;

public class TutorialEndGameHandler : MonoBehaviour {
	
	[HideInInspector]
	public bool 	tutorialCompletedAtStart;
	
	void Awake () {
		if (Application.loadedLevelName == LevelNames.mainMenu) {
			gameObject.SetActiveRecursively (false);
		}
	}
	
	void Start () {
		GameController.singleton.GameEndEvent += new GameController.GameEndHandler(EndGameHandler);
		tutorialCompletedAtStart = PlayerPrefs.GetInt(PrefKeys.tutorialCompleted, 0) == 1;
	}
	
	void EndGameHandler () {
		if (PlayerPrefs.GetInt(PrefKeys.tutorialCompleted, 0) == 0) {
			GameController.AddToPlayerPoints(1);
		}
	}
	
	void OnDestroy () {
		// In the main menu, Awake deactivates the object, so Start never subscribed and there is
		// nothing to remove.
		if (Application.loadedLevelName != LevelNames.mainMenu && GameController.singleton != null) {
			GameController.singleton.GameEndEvent -= new GameController.GameEndHandler(EndGameHandler);
		}
	}
}
