using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads level documents in the form LevelSerializer.LevelToString writes into LevelObjects.
/// </summary>
public class LevelLoader
{
	/// <summary>
	/// A game level shipped as the text asset of that name; its name and description come from the
	/// document.
	/// </summary>
	public static LevelObject LoadLevelFromResources(string levelName)
	{
		TextAsset levelAsset = Resources.Load(levelName, typeof(TextAsset)) as TextAsset;
		XmlElement levelElement = LevelElement(levelAsset.text);
		
		LevelObject levelObj = new LevelObject(levelName, UserObject.NO_USER_ID, string.Empty, levelElement.GetAttribute("name"),
			levelElement.GetAttribute("description"), string.Empty, LevelObject.StatusType.Unsubmitted, null, LevelObject.NO_RATING);
		levelObj.SetDataFromServerOrLocal(levelAsset.text);
		return levelObj;
	}
	
	/// <summary>
	/// Fills the level from its Data: type, credits, medals (TypeID 0..4; the visa has no time
	/// limit, int.MaxValue), babies, tiles, decorations, obstacles and specials. Name and
	/// description stay as the owner of the level set them. Loaded data is not a local change, so
	/// the level's status is kept.
	/// </summary>
	public static void ProcessLevelData(LevelObject levelObj)
	{
		if (levelObj.Data == string.Empty)
			return;
		
		LevelObject.StatusType status = levelObj.Status;
		XmlElement levelElement = LevelElement(levelObj.Data);
		
		levelObj.LevelType = (LevelObject.LevelTypes)System.Enum.Parse(typeof(LevelObject.LevelTypes), levelElement.GetAttribute("type"));
		levelObj.ContestWinner = levelElement.GetAttribute("contestwinner");
		levelObj.Author = levelElement.GetAttribute("author");
		levelObj.LeaderboardName = levelElement.GetAttribute("leaderboard");
		
		string[] medalNames = new string[] { "bronze", "silver", "gold", "visa", "smuggler" };
		List<MedalObject> medals = new List<MedalObject>(LevelObject.NUM_OF_MEDALS);
		for (int i = 0; i < medalNames.Length; i++)
		{
			XmlElement medal = levelElement["scoreparams"][medalNames[i]];
			int time = medal.HasAttribute("time") ? int.Parse(medal.GetAttribute("time")) : int.MaxValue;
			medals.Add(new MedalObject(i, int.Parse(medal.GetAttribute("cargo")), time));
		}
		levelObj.Medals = medals;
		
		List<Vector3> babies = new List<Vector3>();
		foreach (XmlElement baby in Children(levelElement, "babies"))
		{
			babies.Add(ParseVector(baby.GetAttribute("pos")));
		}
		levelObj.Babies = babies;
		
		levelObj.GroundTiles = ParseTiles(Children(levelElement, "tiles"));
		levelObj.CeilingTiles = ParseTiles(Children(levelElement, "ceilingTiles"));
		levelObj.Decorations = ParseObstacleDecos(Children(levelElement, "decorations"));
		levelObj.Obstacles = ParseObstacleDecos(Children(levelElement, "obstacles"));
		
		List<SpecialInfo> specials = new List<SpecialInfo>();
		foreach (XmlElement special in Children(levelElement, "specials"))
		{
			specials.Add(new SpecialInfo(special.GetAttribute("type"), ParseVector(special.GetAttribute("pos"))));
		}
		levelObj.Specials = specials;
		
		levelObj.OverrideStatus(status);
	}
	
	private static XmlElement LevelElement(string levelData)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(levelData);
		return doc.DocumentElement;
	}
	
	/// <summary>
	/// The child elements of the named list element; none when the document leaves the list out.
	/// </summary>
	private static List<XmlElement> Children(XmlElement levelElement, string listName)
	{
		List<XmlElement> children = new List<XmlElement>();
		XmlElement list = levelElement[listName];
		if (list != null)
		{
			foreach (XmlNode node in list.ChildNodes)
			{
				if (node is XmlElement)
					children.Add((XmlElement)node);
			}
		}
		return children;
	}
	
	private static List<TileInfo> ParseTiles(List<XmlElement> elements)
	{
		List<TileInfo> tiles = new List<TileInfo>(elements.Count);
		foreach (XmlElement tile in elements)
		{
			tiles.Add(new TileInfo(tile.GetAttribute("type"), ParseVector(tile.GetAttribute("pos")), float.Parse(tile.GetAttribute("zscale"), CultureInfo.InvariantCulture)));
		}
		return tiles;
	}
	
	private static List<ObstacleDecoInfo> ParseObstacleDecos(List<XmlElement> elements)
	{
		List<ObstacleDecoInfo> items = new List<ObstacleDecoInfo>(elements.Count);
		foreach (XmlElement item in elements)
		{
			items.Add(new ObstacleDecoInfo(item.GetAttribute("type"), ParseVector(item.GetAttribute("pos")),
				ParseVector(item.GetAttribute("rot")), ParseVector(item.GetAttribute("scale"))));
		}
		return items;
	}
	
	/// <summary>
	/// Reads "x,y,z" as SerializeVector writes it; like the serializer, numbers are in the invariant
	/// culture.
	/// </summary>
	private static Vector3 ParseVector(string s)
	{
		string[] parts = s.Split(',');
		return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
	}
}
