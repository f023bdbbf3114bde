/*
 * Holds public static string names and one delimiter character, all shared across the program;
 * none is const or readonly, so any caller can reassign them at runtime.
 */
using UnityEngine;

public class PrefKeys {
  /// <summary>
  /// The two prefix fields below suggest keys built by joining a prefix with other text; only the
  /// strings themselves are defined here.
  /// </summary>
  public static string playerPoints = "playerPoints";
  public static string levelPrefPrefix = "_level";
  public static string custLevelPrefix = "_custom";

  public static string lastPlayedLevel = "LastPlayedLevel";
  public static string lastEditedLevelID = "LastEditedLevel";

  public static string musicEnabled = "music";
  public static string snuggleEnabled = "snuggle";
  public static string gameCenterEnabled = "gameCenter";
  public static string tutorialCompleted = "tutorialCompleted";
  public static string numTimesEnteredLevelEditorScene = "numTimesEnteredLevelEditorScene";
  public static string numTimesEnteredLevelEditorMenuLS = "numTimesEnteredLevelEditorMenuLS";
  public static string customLevelID = "customLevelID";
  public static string jumpToLevelSelect = "jumpToLevelSelect";
  public static string safariWarning = "safariWarning";

  public static string numTimesUntilShowRating = "numTimesUntilShowRating";
  public static string firstLoadHappened = "firstLoadHappened";
  public static string numTimesLaunched = "numTimesLaunched";
  public static string levelSelectTutorialShown = "levelSelectTutorialShown";

  public static string gcAchievementDelayID = "gcAchievementDelayID";
  public static string gcAchievementDelayVal = "gcAchievementDelayVal";
  public static string previousPrefsCleared = "previousPrefsCleared";

  /// <summary>
  /// A single character, '%', kept with the names so code that joins or splits stored values uses
  /// the same separator.
  /// </summary>
  public static char prefDelimiter = '%';
}
