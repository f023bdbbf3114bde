/// <summary>
/// IfHigher keeps the larger of the saved and new values; Additive and Subtractive change a rolling
/// counter.
/// </summary>
public enum AchievementSaveStyles
{
	IfHigher,
	Additive,
	Subtractive
}
