/*
 * Resets saved progress and settings to their starting values. It blanks the stored entry of each
 * level in every bucket of LevelSelect.gameBuckets, zeroes points and counters, turns music back
 * on, sets the rating countdown to 20 and clears achievements.
 */
using UnityEngine;

public class ClearAllPrefs : MonoBehaviour
{

    public static void ClearPrefs()
    {
        foreach (Bucket b in LevelSelect.gameBuckets)
        {
            for (int j = 0; j < b.levelObjects.Count; j++)
            {
                // Keys join the level prefix to each level's name, so only levels currently listed
                // in the buckets are blanked.
                PlayerPrefs.SetString(PrefKeys.levelPrefPrefix + b.levelObjects[j].Name, string.Empty);
            }
        }

        PlayerPrefs.SetInt(PrefKeys.playerPoints, 0);
        PlayerPrefs.SetString(PrefKeys.lastPlayedLevel, string.Empty);
        PlayerPrefs.SetInt(PrefKeys.musicEnabled, 1);
        PlayerPrefs.SetInt(PrefKeys.tutorialCompleted, 0);
        PlayerPrefs.SetInt(PrefKeys.numTimesEnteredLevelEditorScene, 0);
        PlayerPrefs.SetInt(PrefKeys.numTimesEnteredLevelEditorMenuLS, 0);
        PlayerPrefs.SetString(PrefKeys.customLevelID, string.Empty);
        PlayerPrefs.SetInt(PrefKeys.jumpToLevelSelect, 0);
        PlayerPrefs.SetInt(PrefKeys.safariWarning, 0);
        PlayerPrefs.SetInt(PrefKeys.numTimesUntilShowRating, 20);
        PlayerPrefs.SetInt(PrefKeys.firstLoadHappened, 0);
        PlayerPrefs.SetInt(PrefKeys.levelSelectTutorialShown, 0);
        PlayerPrefs.SetString(PrefKeys.gcAchievementDelayVal, string.Empty);
        PlayerPrefs.SetString(PrefKeys.gcAchievementDelayID, string.Empty);

        Achievement.ClearAllAchievements();
    }
}
