/// <summary>
/// Each value's name is the PlayerPrefs key its progress is saved under, so renaming one loses
/// saved progress.
/// </summary>
public enum AchievementTypes
{
	fuzzyCatchAchievement,
	fuzzyCatchAchievement10,
	fuzzyCatchAchievement50,
	fuzzyCatchAchievement200,
	flipAchievement,
	longWheelieAchievement,
	highFlier,
	massacreAchievement,
	fuzzyRun
}
