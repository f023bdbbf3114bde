/*
 * Destroys this bubble on the first LevelSelect level change. Removing a new delegate instance
 * works because delegates compare by target and method.
 */
using UnityEngine;

public class TutorialBubbleForLevelSelect : MonoBehaviour {
	
	void Awake () {
		LevelSelect.singleton.ChangeLevelEvent += 
			new LevelSelect.ChangeLevelEventHandler(ChangeLevelEventHandler);
	}
	
	void ChangeLevelEventHandler (string levelName, string levelDescription) {
		DestroyBubble();
	}
	
	public void DestroyBubble () {
		if (LevelSelect.singleton != null) {
			LevelSelect.singleton.ChangeLevelEvent -= 
				new LevelSelect.ChangeLevelEventHandler(ChangeLevelEventHandler);
		}
		
		Destroy (gameObject);
	}
	
}
