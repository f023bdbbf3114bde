/*
 * Holds one level's metadata, medal thresholds, layout lists and serialized data string, and
 * tracks whether local edits differ from a submitted copy. Setters for name, description, medals
 * and layout lists call MarkDetailsDirty, and the Data setter calls MarkDataDirty; either one
 * moves a Submitted level to SubmittedWithLocalChanges, while Submitted() and OverrideStatus set
 * the status directly. SetDataFromServerOrLocal stores raw data and passes the object to
 * LevelLoader.ProcessLevelData. WriteData goes the other way, through
 * LevelSerializer.LevelToString and the Data setter. RefreshLastMedalAchieved derives the best
 * medal index from a LevelScore string kept in PlayerPrefs under the level's name.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class LevelObject
{
	//Constants
	public const string NO_RATING = "N/A";
	
	/// <summary>
	/// Five medal slots, matching MedalIDs 0 to 4; the constructor pads a short list up to this
	/// count and Clone copies exactly this many.
	/// </summary>
	public const int NUM_OF_MEDALS = 5;
	public enum LevelTypes { desert = 0, underground = 1, forest = 2 }
	
	string id;
	string userID;
	string username;
	string name;
	public enum StatusType { Submitted = 0, SubmittedWithLocalChanges = 1, Unsubmitted = 2 }
	string shortDescription = string.Empty;
	LevelTypes levelType;
	string contestWinner = string.Empty;
	string author = string.Empty;
	string leaderboardName = string.Empty;
	string initialDateSubmittedStr;
	string data = string.Empty;
	List<MedalObject> medals;
	List<TileInfo> groundTiles;
	List<TileInfo> ceilingTiles;
	List<ObstacleDecoInfo> obstacles;
	List<ObstacleDecoInfo> decorations;
	List<SpecialInfo> specials;
	List<Vector3> babies;
	/// <summary>
	/// Set true by MarkDataDirty and SetDataFromServerOrLocal; the LevelType getter only logs when
	/// it is still false.
	/// </summary>
	bool hasDataBeenLoaded;
	
	/// <summary>
	/// -1 means no medal reached; it is computed from saved scores by RefreshLastMedalAchieved
	/// rather than stored in the level data.
	/// </summary>
	int lastAchievedMedalIdx = -1;
	string rating = NO_RATING;
	StatusType status = StatusType.Unsubmitted;
	
	//not stored in our data, basically pre-calc'ed from the LevelScore.cs
	public void RefreshLastMedalAchieved()
	{
		// The key is the prefix plus Name, so renaming a level changes which saved score is read;
		// when nothing is stored, an empty string goes to LevelScore.
		string levelScoreStr = PlayerPrefs.GetString(PrefKeys.levelPrefPrefix + this.Name, string.Empty);
		LevelScore myScore = new LevelScore(levelScoreStr);
		lastAchievedMedalIdx = -1;
		// Turns a count into an index, e.g. 3 medals completed gives 2 (gold), and 0 completed
		// gives -1.
		lastAchievedMedalIdx = myScore.medalsCompleted - 1;//3 bronze, silver, gold
		bool visaCardAchieved = myScore.visaCardAchieved == 1;
		bool smugglerAchieved = myScore.smugglersRunAchieved == 1;
		// Index 5 needs all three: the visa, the smuggler's run and gold (index 2).
		if (visaCardAchieved && smugglerAchieved && lastAchievedMedalIdx == 2)
		{
			lastAchievedMedalIdx = 5; //100% everything
		}
		else
		{
			//look for visa card and smuggler's run
			lastAchievedMedalIdx = visaCardAchieved ? 3 : lastAchievedMedalIdx;//3 is the visa
			lastAchievedMedalIdx = smugglerAchieved ? 4 : lastAchievedMedalIdx; //4 is the smuggler
		}
	}
	
	public LevelObject()
	{
	}
	
	public LevelObject(string id, string userID, string username, string name, string shortDescription,
		string initialDateSubmittedStr, StatusType status, List<MedalObject> medalList, string rating)
	{
		this.id = id;
		this.userID = userID;
		this.username = username;
		this.name = name;
		this.shortDescription = shortDescription;
		this.initialDateSubmittedStr = initialDateSubmittedStr;
		this.status = status;
		
		//Init the medals
		if ((medalList == null) || (medalList.Count < NUM_OF_MEDALS))
		{
			medals = new List<MedalObject>(NUM_OF_MEDALS);
			for (int i = 0; i < NUM_OF_MEDALS; i++)
			{
				medals.Add(new MedalObject(i, 0, 0));
			}
		}
		else
		{
			medals = medalList;
		}
		// Goes through the Rating setter so an empty string becomes NO_RATING.
		this.Rating = rating;
		// Reads PlayerPrefs keyed by Name, so name must already be assigned above.
		RefreshLastMedalAchieved();
	}
	
	public string Id
	{
		get { return id; }
		set { id = value; }
	}
	public string UserID
	{
		get { return userID; }
		// Only takes effect while the current ID is NO_USER_ID; a null ID from the parameterless
		// constructor also blocks it. UserIDOverride bypasses this guard.
		set
		{
			if (userID == UserObject.NO_USER_ID)
			{
				userID = value;
			}
		}
	}
	public string Username
	{
		get { return username; }
		// Unlike Name, a username change does not mark the level dirty.
		set
		{
			if (username != value)
			{
				username = value;
			}
		}
	}
	public string Name
	{
		get { return name; }
		set
		{
			if (name != value)
			{
				name = value;
				MarkDetailsDirty();
			}
		}
	}
	public string ShortDescription
	{
		get { return shortDescription; }
		set
		{
			if (shortDescription != value)
			{
				shortDescription = value;
				MarkDetailsDirty();
			}
		}
	}
	public LevelTypes LevelType
	{
		get
		{
			// Only logs; the current field value is still returned.
			if (!hasDataBeenLoaded)
			{
				Debug.Log("Level data hasn't been loaded. Returning whatever level type is now.");
			}
			return levelType;
		}
		set { levelType = value; }
	}
	public string ContestWinner
	{
		get { return contestWinner; }
		set { contestWinner = value; }
	}
	public string Author
	{
		get { return author; }
		set { author = value; }
	}
	public string LeaderboardName
	{
		get { return leaderboardName; }
		set { leaderboardName = value; }
	}
	public string InitialDateSubmittedStr
	{
		get { return initialDateSubmittedStr; }
		set { initialDateSubmittedStr = value; }
	}
	public string Data
	{
		get { return data; }
		set
		{
			// Assigning the same string leaves the status alone; a different one marks data dirty,
			// which also sets hasDataBeenLoaded.
			if (data != value)
			{
				data = value;
				MarkDataDirty();
			}
		}
	}
	public List<MedalObject> Medals
	{
		get
		{
			// Lazily creates an empty list with capacity five; unlike the constructor, it adds no
			// placeholder medals.
			if (medals == null)
			{
				medals = new List<MedalObject>(NUM_OF_MEDALS);
			}
			return medals;
		}
		set
		{
			// Reference comparison, so mutating the existing list in place does not mark details
			// dirty.
			if (medals != value)
			{
				medals = value; MarkDetailsDirty();
			}
		}
	}
	/// <summary>
	/// Linear search returning the first medal whose TypeID matches, or null; the getters below
	/// dereference the result directly, so they rely on each MedalIDs value being present.
	/// </summary>
	public MedalObject GetMedalWithID(int ID)
	{
		foreach (MedalObject medalObject in medals)
		{
			if (medalObject.TypeID == ID)
			{
				return medalObject;
			}
		}
		return null;
	}
	//[3] Medal getters
	public int BronzeTime
	{
		get { return GetMedalWithID((int)MedalObject.MedalIDs.Bronze).Time; }
	}
	public int BronzeCargo
	{
		get { return GetMedalWithID((int)MedalObject.MedalIDs.Bronze).Cargo; }
	}	
	public int SilverTime
	{
		get { return GetMedalWithID((int)MedalObject.MedalIDs.Silver).Time; }
	}
	public int SilverCargo
	{
		get { return GetMedalWithID((int)MedalObject.MedalIDs.Silver).Cargo; }
	}
	public int GoldTime
	{
		get { return GetMedalWithID((int)MedalObject.MedalIDs.Gold).Time; }
	}
	public int GoldCargo
	{
		get { return GetMedalWithID((int)MedalObject.MedalIDs.Gold).Cargo; }
	}
	public int VisaCargo
	{
		get { return GetMedalWithID((int)MedalObject.MedalIDs.Visa).Cargo; }
	}
	public int SmugglerTime
	{
		get { return GetMedalWithID((int)MedalObject.MedalIDs.Smuggler).Time; }
	}
	public int SmugglerCargo
	{
		get { return GetMedalWithID((int)MedalObject.MedalIDs.Smuggler).Cargo; }
	}
	public int LastAchievedMedalIdx
	{
		get { return lastAchievedMedalIdx; }
	}
	//[3]
	public List<TileInfo> GroundTiles
	{
		get { return groundTiles; }
		// These layout setters compare references only, as with Medals.
		set { if (groundTiles != value) { groundTiles = value; MarkDetailsDirty(); } }
	}
	public List<TileInfo> CeilingTiles
	{
		get { return ceilingTiles; }
		set { if (ceilingTiles != value) { ceilingTiles = value; MarkDetailsDirty(); } }
	}
	public List<ObstacleDecoInfo> Obstacles
	{
		get { return obstacles; }
		set { if (obstacles != value) { obstacles = value; MarkDetailsDirty(); } }
	}
	public List<ObstacleDecoInfo> Decorations
	{
		get { return decorations; }
		set { if (decorations != value) { decorations = value; MarkDetailsDirty(); } }
	}
	public List<SpecialInfo> Specials
	{
		get { return specials; }
		set { if (specials != value) { specials = value; MarkDetailsDirty(); } }
	}
	public List<Vector3> Babies
	{
		get { return babies; }
		set { if (babies != value) { babies = value; MarkDetailsDirty(); } }
	}
	public string Rating
	{
		get { return rating; }
		set { rating = value; if (rating == string.Empty) { rating = NO_RATING; } }
	}
	/// <summary>
	/// Read-only here; changed through MarkDetailsDirty, MarkDataDirty, Submitted and
	/// OverrideStatus.
	/// </summary>
	public StatusType Status
	{
		get { return status; }
	}
	
	//[4] Stuff for internal usage only
	public override string ToString()
	{
		string levelStr = "id:" + id + ", userID:" + userID + ", username:" + username + ", name:" + name + ", shortDescription:" + shortDescription + ", initialDateSubmittedStr:" + initialDateSubmittedStr + ", data:" + data;
		if (medals != null)
		{
			levelStr += ", medals:";
			foreach (MedalObject medalObject in medals)
			{
				levelStr += medalObject.ToString();
			}
		}
		return levelStr;
	}
	
	public void MarkDetailsDirty()
	{
		// Only Submitted moves to SubmittedWithLocalChanges; Unsubmitted stays Unsubmitted.
		if (status == StatusType.Submitted)
		{
			status = StatusType.SubmittedWithLocalChanges;
		}
	}
	public void MarkDataDirty()
	{
		hasDataBeenLoaded = true;
		if (status == StatusType.Submitted)
		{
			status = StatusType.SubmittedWithLocalChanges;
		}
	}
	public void WriteData()
	{
		// Uses the Data setter, so a serialization result that differs from the current data marks
		// the level dirty.
		Data = LevelSerializer.LevelToString(this);
	}
	public void Submitted()
	{
		status = StatusType.Submitted;
	}
	public void OverrideStatus(StatusType newStatus)
	{
		status = newStatus;
	}
	public LevelObject Clone()
	{
		// Passing null makes the constructor build five placeholder medals, which the loop then
		// overwrites with copies; data is assigned to the field directly so status is not touched.
		// hasDataBeenLoaded and the layout lists are not copied, and the source needs at least
		// five medals.
		LevelObject clonedLevelObject = new LevelObject(id, userID, username, name, shortDescription, initialDateSubmittedStr, status, null, rating);
		clonedLevelObject.data = data;
		for (int i = 0; i < NUM_OF_MEDALS; i++)
		{
			clonedLevelObject.Medals[i] = medals[i].Clone();
		}
		return clonedLevelObject;
	}
	
	public bool HasDataBeenLoaded
	{
		get { return hasDataBeenLoaded; }
		set { hasDataBeenLoaded = value; }
	}
	public void UserIDOverride(string newUserID)
	{
		this.userID = newUserID;
	}

	//parsing level data
	public void SetDataFromServerOrLocal(string newData)
	{
		// Assigns the field instead of the Data setter, so loading does not change the status.
		data = newData;
		hasDataBeenLoaded = true;
		LevelLoader.ProcessLevelData(this);
	}
}
