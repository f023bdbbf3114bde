/*
 * Keeps a component only when running inside the Unity editor and removes it in built players.
 * Otherwise it subscribes an empty handler to the level editor's mode change and unsubscribes it
 * on destroy.
 */
using UnityEngine;

public class LevelEditorLevelLoader : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		if(!Application.isEditor) {
			Destroy(this);
		}
	}
	
	void Start() {
		if(Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
			
	}
	
	private void OnDestroy() {
		if(Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged; 
		}
	}
}
