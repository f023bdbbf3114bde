using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's own levels kept in PlayerPrefs. PrefKeys.customLevelID holds the stored level Ids
/// joined by PrefKeys.prefDelimiter; each field of a level is saved under
/// PrefKeys.custLevelPrefix + Id + the field's name, so each Save* call writes only its field.
/// </summary>
public class LocalStorage : MonoBehaviour
{
	private const string localIDPrefix = "local";
	
	public List<LevelObject> GetAllLevelsFromLocalStorage()
	{
		List<LevelObject> levels = new List<LevelObject>();
		foreach (string id in GetLevelIDs())
		{
			LevelObject levelObj = new LevelObject(id, Get(id, "userID"), Get(id, "username"), Get(id, "name"), Get(id, "description"),
				Get(id, "date"), (LevelObject.StatusType)int.Parse(Get(id, "status")), null, Get(id, "rating"));
			string data = Get(id, "data");
			if (data != string.Empty)
			{
				levelObj.SetDataFromServerOrLocal(data);
			}
			// The medals are applied after the data, because the data's own medals may be older than
			// the ones edited since.
			string[] medalValues = Get(id, "medals").Split(PrefKeys.prefDelimiter);
			for (int i = 0; i < LevelObject.NUM_OF_MEDALS; i++)
			{
				levelObj.Medals[i].Cargo = int.Parse(medalValues[i * 2]);
				levelObj.Medals[i].Time = int.Parse(medalValues[i * 2 + 1]);
			}
			levels.Add(levelObj);
		}
		return levels;
	}
	
	/// <summary>
	/// Makes and stores a new unsubmitted level named after its new Id ("Level 3" for "local3"),
	/// so the player must rename it before it can be submitted. With a source level name, the
	/// new level starts as a copy of that shipped level's data.
	/// </summary>
	public LevelObject CreateNewLevel(string userID, string sourceLevelName)
	{
		int number = 1;
		while (DoesLocalLevelExist(localIDPrefix + number))
		{
			number++;
		}
		
		LevelObject levelObj = new LevelObject(localIDPrefix + number, userID, string.Empty, "Level " + number, string.Empty,
			string.Empty, LevelObject.StatusType.Unsubmitted, null, LevelObject.NO_RATING);
		if (sourceLevelName != string.Empty)
		{
			levelObj.SetDataFromServerOrLocal(LevelLoader.LoadLevelFromResources(sourceLevelName).Data);
			levelObj.WriteData();
		}
		SaveLevel(levelObj);
		return levelObj;
	}
	
	public void SaveLevel(LevelObject levelObj)
	{
		List<string> ids = GetLevelIDs();
		if (!ids.Contains(levelObj.Id))
		{
			ids.Add(levelObj.Id);
			PlayerPrefs.SetString(PrefKeys.customLevelID, string.Join(PrefKeys.prefDelimiter.ToString(), ids.ToArray()));
		}
		
		Set(levelObj, "userID", levelObj.UserID);
		Set(levelObj, "username", levelObj.Username);
		Set(levelObj, "date", levelObj.InitialDateSubmittedStr);
		SaveRating(levelObj);
		SaveLevelName(levelObj);
		SaveLevelShortDescription(levelObj);
		SaveLevelData(levelObj);
		SaveMedals(levelObj);
	}
	
	public void DeleteLevelFromLocalStorage(string id)
	{
		List<string> ids = GetLevelIDs();
		ids.Remove(id);
		PlayerPrefs.SetString(PrefKeys.customLevelID, string.Join(PrefKeys.prefDelimiter.ToString(), ids.ToArray()));
		
		foreach (string field in new string[] { "userID", "username", "date", "status", "rating", "name", "description", "data", "medals" })
		{
			PlayerPrefs.DeleteKey(PrefKeys.custLevelPrefix + id + field);
		}
	}
	
	public bool DoesLocalLevelExist(string id)
	{
		return GetLevelIDs().Contains(id);
	}
	
	public void SaveRating(LevelObject levelObj)
	{
		Set(levelObj, "rating", levelObj.Rating);
	}
	
	public void SaveLevelName(LevelObject levelObj)
	{
		Set(levelObj, "name", levelObj.Name);
	}
	
	public void SaveLevelShortDescription(LevelObject levelObj)
	{
		Set(levelObj, "description", levelObj.ShortDescription);
	}
	
	public void SaveLevelData(LevelObject levelObj)
	{
		Set(levelObj, "data", levelObj.Data);
	}
	
	/// <summary>
	/// Saved as cargo and time for each medal in order, joined by PrefKeys.prefDelimiter.
	/// </summary>
	public void SaveMedals(LevelObject levelObj)
	{
		List<string> values = new List<string>();
		foreach (MedalObject medal in levelObj.Medals)
		{
			values.Add(medal.Cargo.ToString());
			values.Add(medal.Time.ToString());
		}
		Set(levelObj, "medals", string.Join(PrefKeys.prefDelimiter.ToString(), values.ToArray()));
	}
	
	private List<string> GetLevelIDs()
	{
		List<string> ids = new List<string>();
		foreach (string id in PlayerPrefs.GetString(PrefKeys.customLevelID, string.Empty).Split(PrefKeys.prefDelimiter))
		{
			if (id != string.Empty)
				ids.Add(id);
		}
		return ids;
	}
	
	private static string Get(string id, string field)
	{
		return PlayerPrefs.GetString(PrefKeys.custLevelPrefix + id + field, string.Empty);
	}
	
	/// <summary>
	/// The status is saved with every field, since editing a submitted level's name, description or
	/// data marks it changed.
	/// </summary>
	private static void Set(LevelObject levelObj, string field, string value)
	{
		PlayerPrefs.SetString(PrefKeys.custLevelPrefix + levelObj.Id + field, value);
		PlayerPrefs.SetString(PrefKeys.custLevelPrefix + levelObj.Id + "status", ((int)levelObj.Status).ToString());
	}
}
