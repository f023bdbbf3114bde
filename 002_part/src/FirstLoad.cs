/*
 * Only while the first-load pref reads 0, stores 20 under the rating key and sets that pref to 1.
 */
using UnityEngine;

public class FirstLoad : MonoBehaviour {
	void Awake () {
		if(PlayerPrefs.GetInt(PrefKeys.firstLoadHappened) == 0) {
			// happens first load
			
			PlayerPrefs.SetInt(PrefKeys.numTimesUntilShowRating, 20);
			PlayerPrefs.SetInt(PrefKeys.firstLoadHappened, 1);
		}
	}
}
