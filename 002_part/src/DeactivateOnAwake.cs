using UnityEngine;

/*
 * Add to jCar object so that car does not try to jump on first frame, causing a null ref exception.
 */
public class DeactivateOnAwake : MonoBehaviour {

	/// <summary>
	/// Turns off the whole object and its children as soon as it loads; something else must turn it
	/// back on.
	/// </summary>
	void Awake () {
		gameObject.SetActiveRecursively(false);
	}
}
