/*
 * Turns a LevelObject into indented ASCII XML: a level root with name, type and leaderboard
 * attributes, medal thresholds under scoreparams, then optional lists of babies, tiles,
 * decorations, obstacles and specials. LevelToString builds the text in a memory stream.
 * SaveLevelToFile writes it to disk without the XML declaration, and SaveLevelToPlayerPref stores
 * it under a key built from the level name. Vectors become comma-separated invariant-culture
 * numbers, and type names lose the "(Clone)" suffix.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Text;
using System;
using System.Globalization;

public class LevelSerializer : MonoBehaviour
{
    public static string LevelToString(LevelObject level)
    {
        // A null level yields an empty string.
        if (level == null)
        {
            Debug.Log("Given level is null, can't save.");
            return string.Empty;
        }

		//our stream containing the whole XML file
		MemoryStream xmlMemoryStream = new MemoryStream();
		
		//our writer object, which takes instructions on how to make the XML document and builds it into xmlMemoryStream
		XmlTextWriter writer = new XmlTextWriter(xmlMemoryStream, Encoding.ASCII);

		// Indentation puts each node on its own line, which SaveLevelToFile relies on when it
		// drops the declaration line by line.
		writer.Formatting = Formatting.Indented;
		writer.WriteStartDocument();
		writer.WriteStartElement("level");
			writer.WriteAttributeString("name", level.Name);
			writer.WriteAttributeString("description", level.ShortDescription);
            writer.WriteAttributeString("contestwinner", level.ContestWinner);
            writer.WriteAttributeString("author", level.Author);
			writer.WriteAttributeString("type", level.LevelType.ToString());
			// Every file is stamped with the same version, whatever the level holds.
			writer.WriteAttributeString("fileversion", "0.1");
            writer.WriteAttributeString("leaderboard", level.LeaderboardName);

			writer.WriteStartElement("scoreparams");
				writer.WriteStartElement("bronze");
					writer.WriteAttributeString("time", level.BronzeTime.ToString());
					writer.WriteAttributeString("cargo", level.BronzeCargo.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("silver");
					writer.WriteAttributeString("time", level.SilverTime.ToString());
					writer.WriteAttributeString("cargo", level.SilverCargo.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("gold");
					writer.WriteAttributeString("time", level.GoldTime.ToString());
					writer.WriteAttributeString("cargo", level.GoldCargo.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("visa");
					writer.WriteAttributeString("cargo", level.VisaCargo.ToString());
				writer.WriteEndElement();
				writer.WriteStartElement("smuggler");
					writer.WriteAttributeString("time", level.SmugglerTime.ToString());
					writer.WriteAttributeString("cargo", level.SmugglerCargo.ToString());
				writer.WriteEndElement();
			writer.WriteEndElement();

			// Each list is written only when non-null; an empty list still produces an empty
			// element.
			if (level.Babies != null)
			{
				writer.WriteStartElement("babies");
                for (int i = 0; i < level.Babies.Count; i++)
				{
					writer.WriteStartElement("baby");
					    writer.WriteAttributeString("pos", SerializeVector(level.Babies[i]));
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

			if (level.GroundTiles != null)
			{
				writer.WriteStartElement("tiles");
				foreach (TileInfo item in level.GroundTiles)
				{
					string pos = SerializeVector(item.pos);
					// The invariant culture keeps a dot decimal separator, so 1.5 never becomes
					// "1,5" and clashes with the comma-separated vectors.
					string scale = item.zScale.ToString(CultureInfo.InvariantCulture);
					writer.WriteStartElement("tile");
						writer.WriteAttributeString("type", CleanName(item.type));
						writer.WriteAttributeString("pos", pos);
						writer.WriteAttributeString("zscale", scale);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			
			// Ceiling tiles are written only for underground levels; other level types drop them
			// even when the list is set.
			if (level.LevelType == LevelObject.LevelTypes.underground && level.CeilingTiles != null)
			{
				writer.WriteStartElement("ceilingTiles");
				foreach (TileInfo item in level.CeilingTiles)
				{
					string pos = SerializeVector(item.pos);
					string scale = item.zScale.ToString(CultureInfo.InvariantCulture);
					writer.WriteStartElement("tile");
						writer.WriteAttributeString("type", CleanName(item.type));
						writer.WriteAttributeString("pos", pos);
						writer.WriteAttributeString("zscale", scale);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

			if (level.Decorations != null)
			{
				writer.WriteStartElement("decorations");
				foreach (ObstacleDecoInfo item in level.Decorations)
				{
					string pos = SerializeVector(item.pos);
					string rot = SerializeVector(item.rot);
					string scale = SerializeVector(item.scale);
					writer.WriteStartElement("decoration");
						writer.WriteAttributeString("type", CleanName(item.type));
						writer.WriteAttributeString("pos", pos);
						writer.WriteAttributeString("rot", rot);
						writer.WriteAttributeString("scale", scale);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			
			if (level.Obstacles != null)
			{
				writer.WriteStartElement("obstacles");
				foreach (ObstacleDecoInfo item in level.Obstacles)
				{
					string pos = SerializeVector(item.pos);
					string rot = SerializeVector(item.rot);
					string scale = SerializeVector(item.scale);
					writer.WriteStartElement("obstacle");
						writer.WriteAttributeString("type", CleanName(item.type));
						writer.WriteAttributeString("pos", pos);
						writer.WriteAttributeString("rot", rot);
						writer.WriteAttributeString("scale", scale);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			
			if (level.Specials != null)
			{
				writer.WriteStartElement("specials");
				foreach (SpecialInfo item in level.Specials)
				{
					string pos = SerializeVector(item.pos);
					writer.WriteStartElement("special");
						writer.WriteAttributeString("type", CleanName(item.type));
						writer.WriteAttributeString("pos", pos);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

        writer.WriteEndElement();

		writer.WriteEndDocument();
		// Pushes buffered output into the stream before it is rewound and read; otherwise the
		// string could come out incomplete.
		writer.Flush();

        //read the XML document we made back out of the stream into a string
		xmlMemoryStream.Seek(0, SeekOrigin.Begin);
		// StreamReader decodes as UTF-8 by default, which reads the ASCII bytes unchanged.
		StreamReader xmlStreamReader = new StreamReader(xmlMemoryStream);
		string xml = xmlStreamReader.ReadToEnd();
		
		//clean everything up, send our string back
		writer.Close();

        return xml;
    }

    public static void SaveLevelToFile(LevelObject level, string filePath)
    {
        string levelString = LevelToString(level);
        if (level == null)
            return;

        // FileMode.Create replaces any existing file at this path.
        FileStream fs = new FileStream(filePath, FileMode.Create);

        //bgscripts don't seem to like the first line, <?xml... so we'll scan that out here
        string line = null;
        string junk = "<?xml";
        using (StringReader reader = new StringReader(levelString))
        {
            using (StreamWriter writer = new StreamWriter(fs))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    // Skips every line containing "<?xml"; with indented output that is only the
                    // declaration line.
                    if (line.Contains(junk))
                        continue;

                    writer.WriteLine(line);
                }
            }
        }
        fs.Close();
    }

    public static void SaveLevelToPlayerPref(LevelObject level)
    {
        string levelString = LevelToString(level);
        if (level == null)
            return;

        // A level saved under the same name overwrites the earlier entry.
        PlayerPrefs.SetString(PrefKeys.custLevelPrefix + level.Name, levelString);
    }

	public static string CleanName(string _name)
	{
		// Instantiated objects carry "(Clone)" in their names; removing it (so "Rock(Clone)"
		// becomes "Rock") stores the plain type name.
		if (_name.Contains("(Clone)"))
		{
			_name = _name.Replace("(Clone)", string.Empty);
		}
		return _name;
	}

    /// <summary>
    /// Helper function to turn a vector3 into a format that XML will respect
    /// </summary>
    public static string SerializeVector(Vector3 pos)
    {
        // Components are joined with commas and no spaces.
        StringBuilder sb = new StringBuilder();
        // F3 keeps three decimals, so (1.23456, 0, -2) becomes "1.235,0.000,-2.000", in any
        // culture.
        sb.Append(pos.x.ToString("F3", CultureInfo.InvariantCulture));
        sb.Append(',');
        sb.Append(pos.y.ToString("F3", CultureInfo.InvariantCulture));
        sb.Append(',');
        sb.Append(pos.z.ToString("F3", CultureInfo.InvariantCulture));
        return sb.ToString();
    }

    /// <summary>
    /// Helper function to turn a vector2 into a format that XML will respect
    /// </summary>
    public static string SerializeVector(Vector2 pos)
    {
        // Same format with two components, so (0.5, 2) gives "0.500,2.000".
        StringBuilder sb = new StringBuilder();
        sb.Append(pos.x.ToString("F3", CultureInfo.InvariantCulture));
        sb.Append(',');
        sb.Append(pos.y.ToString("F3", CultureInfo.InvariantCulture));
        return sb.ToString();
    }
}

/// <summary>
/// One tile's type name, position and z-axis scale, written as a tile element.
/// </summary>
public struct TileInfo
{
	public string type;
	public Vector3 pos;
	public float zScale;
	public TileInfo(string type, Vector3 pos, float zScale)
	{
		this.type = type;
		this.pos = pos;
		this.zScale = zScale;
	}
}

/// <summary>
/// Type name, position, rotation and scale of one decoration or obstacle, each vector written with
/// SerializeVector.
/// </summary>
public struct ObstacleDecoInfo
{
	public string type;
	public Vector3 pos;
	public Vector3 rot;
	public Vector3 scale;
	public ObstacleDecoInfo(string type, Vector3 pos, Vector3 rot, Vector3 scale)
	{
		this.type = type;
		this.pos = pos;
		this.rot = rot;
		this.scale = scale;
	}
}

/// <summary>
/// Type name and position of one special item.
/// </summary>
public struct SpecialInfo
{
	public string type;
	public Vector3 pos;
	public SpecialInfo(string type, Vector3 pos)
	{
		this.type = type;
		this.pos = pos;
	}
}
