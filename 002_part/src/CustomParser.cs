using System.Collections.Generic;

/// <summary>
/// Reads the level server's replies with TinyXmlReader. Replies are plain elements with text
/// content: "&lt;success&gt;1&lt;/success&gt;" with optional levelID and avgRating elements, an
/// "&lt;error&gt;" element on failure, or "&lt;level&gt;" elements holding id, username, name,
/// shortDescription, dateSubmitted, rating and medal1Cargo/medal1Time to medal5Cargo/medal5Time.
/// </summary>
public class CustomParser
{
	public static bool GetSuccessFromXML(string xml)
	{
		return GetContent(xml, "success") == "1";
	}
	
	/// <summary>
	/// The server's Id for a submitted level, or an empty string.
	/// </summary>
	public static string GetLevelIDFromXML(string xml)
	{
		return GetContent(xml, "levelID");
	}
	
	public static string GetAvgRatingFromXML(string xml)
	{
		return GetContent(xml, "avgRating");
	}
	
	/// <summary>
	/// The message of an error element that opens the reply, or an empty string when the reply
	/// starts with anything else.
	/// </summary>
	public static string XMLErrorContentAtStart(string xml)
	{
		TinyXmlReader reader = new TinyXmlReader(xml);
		if (reader.Read() && reader.isOpeningTag && reader.tagName == "error")
		{
			return Decode(reader.content);
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Every level listed in the reply, as submitted levels owned by userID; their data is loaded
	/// separately.
	/// </summary>
	public static List<LevelObject> GetLevelsFromXML(string xml, string userID)
	{
		List<LevelObject> levels = new List<LevelObject>();
		TinyXmlReader reader = new TinyXmlReader(xml);
		while (reader.Read())
		{
			if (reader.isOpeningTag && reader.tagName == "level")
			{
				levels.Add(ReadLevel(reader, userID));
			}
		}
		return levels;
	}
	
	/// <summary>
	/// The first level in the reply, or null when there is none.
	/// </summary>
	public static LevelObject GetLevelObjFromXML(string xml, string userID)
	{
		List<LevelObject> levels = GetLevelsFromXML(xml, userID);
		return levels.Count > 0 ? levels[0] : null;
	}
	
	private static LevelObject ReadLevel(TinyXmlReader reader, string userID)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		while (reader.Read("level"))
		{
			if (reader.isOpeningTag)
			{
				fields[reader.tagName] = Decode(reader.content);
			}
		}
		
		List<MedalObject> medals = new List<MedalObject>(LevelObject.NUM_OF_MEDALS);
		for (int i = 0; i < LevelObject.NUM_OF_MEDALS; i++)
		{
			medals.Add(new MedalObject(i, int.Parse(Field(fields, "medal" + (i + 1) + "Cargo", "0")), int.Parse(Field(fields, "medal" + (i + 1) + "Time", "0"))));
		}
		
		return new LevelObject(Field(fields, "id", string.Empty), userID, Field(fields, "username", string.Empty), Field(fields, "name", string.Empty),
			Field(fields, "shortDescription", string.Empty), Field(fields, "dateSubmitted", string.Empty), LevelObject.StatusType.Submitted,
			medals, Field(fields, "rating", string.Empty));
	}
	
	private static string Field(Dictionary<string, string> fields, string name, string defaultValue)
	{
		string value;
		return fields.TryGetValue(name, out value) ? value : defaultValue;
	}
	
	/// <summary>
	/// Content of the first element with that name, or an empty string.
	/// </summary>
	private static string GetContent(string xml, string tagName)
	{
		TinyXmlReader reader = new TinyXmlReader(xml);
		while (reader.Read())
		{
			if (reader.isOpeningTag && reader.tagName == tagName)
			{
				return Decode(reader.content);
			}
		}
		return string.Empty;
	}
	
	private static string Decode(string content)
	{
		return System.Net.WebUtility.HtmlDecode(content);
	}
}
