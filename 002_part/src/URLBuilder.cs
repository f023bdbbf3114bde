using System;

/// <summary>
/// Request URLs of the level server. urlStart must be set (PrimaryController.Start does) before
/// any URL is built; query values are escaped.
/// </summary>
public class URLBuilder
{
	public static string urlStart = string.Empty;
	
	public static string ConnectionTestURL()
	{
		return urlStart + "connectionTest";
	}
	
	public static string IsRegisteredUserURL(UserObject userObj)
	{
		return urlStart + "isRegisteredUser?userID=" + Escape(userObj.UserID);
	}
	
	public static string SaveUserDataURL(UserObject userObj)
	{
		return urlStart + "saveUser?userID=" + Escape(userObj.UserID) + "&username=" + Escape(userObj.Username);
	}
	
	public static string GetLevelListURL(UserObject userObj)
	{
		return urlStart + "getLevelList?userID=" + Escape(userObj.UserID);
	}
	
	public static string GetLevelDataURL(string levelID)
	{
		return urlStart + "getLevelData?levelID=" + Escape(levelID);
	}
	
	public static string GetLevelDetailsURL(string levelID)
	{
		return urlStart + "getLevelDetails?levelID=" + Escape(levelID);
	}
	
	/// <summary>
	/// The level itself goes in the POST form.
	/// </summary>
	public static string SaveLevelDataURL(UserObject userObj)
	{
		return urlStart + "saveLevel?userID=" + Escape(userObj.UserID);
	}
	
	/// <summary>
	/// The name goes in the POST form.
	/// </summary>
	public static string IsLevelNameUniqueURL()
	{
		return urlStart + "isLevelNameUnique";
	}
	
	public static string SetRatingURL(UserObject userObj, int rating, string levelID)
	{
		return urlStart + "setRating?userID=" + Escape(userObj.UserID) + "&rating=" + rating + "&levelID=" + Escape(levelID);
	}
	
	public static string GetTopRatedLevelsURL()
	{
		return urlStart + "getTopRatedLevels";
	}
	
	public static string GetNewestLevelsURL()
	{
		return urlStart + "getNewestLevels";
	}
	
	public static string GetSearchLevelsURL(string searchText)
	{
		return urlStart + "searchLevels?text=" + Escape(searchText);
	}
	
	private static string Escape(string value)
	{
		return Uri.EscapeDataString(value);
	}
}
