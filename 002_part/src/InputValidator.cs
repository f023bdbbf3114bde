using System;

/// <summary>
/// Checks on what a player types for a level before it is stored or submitted.
/// </summary>
public class InputValidator
{
	/// <summary>
	/// A name must not be blank and must not start with "level" in any case, which is how new
	/// levels are named until the player renames them.
	/// </summary>
	public static bool IsLevelNameValid(string levelName)
	{
		if(levelName == null || levelName.Trim() == string.Empty)
			return false;
		
		return !levelName.Trim().StartsWith("level", StringComparison.OrdinalIgnoreCase);
	}
	
	/// <summary>
	/// A level can be submitted only with a valid name and some level data.
	/// </summary>
	public static bool IsLevelInputValid(LevelObject levelObj)
	{
		return IsLevelNameValid(levelObj.Name) && levelObj.Data != string.Empty;
	}
}
