using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level's best results as saved under PrefKeys.levelPrefPrefix + the level name: medals won
/// and the best time and surviving cargo.
/// </summary>
public class LevelScore
{
	/// <summary>
	/// Names of the trophy case's medal objects, in medal index order (bronze, silver, gold, visa,
	/// smuggler's run); GetNewScoreDictionary keys new medals by these names.
	/// </summary>
	public static string[] medalObjectNames = new string[] { "bronze", "silver", "gold", "visa", "smuggler" };
	
	/// <summary>
	/// Bronze, silver and gold are counted in order: 2 means bronze and silver.
	/// </summary>
	public int medalsCompleted = 0;
	public int visaCardAchieved = 0;
	public int smugglersRunAchieved = 0;
	/// <summary>
	/// Hundredths of a second; int.MaxValue means the level was never finished.
	/// </summary>
	public int bestTime = int.MaxValue;
	public int bestAliveCargo = 0;
	
	/// <summary>
	/// Reads a string written by ToPrefString; an empty string is a level never played.
	/// </summary>
	public LevelScore(string prefString)
	{
		if (prefString == string.Empty)
			return;
		
		string[] parts = prefString.Split(PrefKeys.prefDelimiter);
		medalsCompleted = int.Parse(parts[0]);
		visaCardAchieved = int.Parse(parts[1]);
		smugglersRunAchieved = int.Parse(parts[2]);
		bestTime = int.Parse(parts[3]);
		bestAliveCargo = int.Parse(parts[4]);
	}
	
	public LevelScore(LevelScore other)
	{
		medalsCompleted = other.medalsCompleted;
		visaCardAchieved = other.visaCardAchieved;
		smugglersRunAchieved = other.smugglersRunAchieved;
		bestTime = other.bestTime;
		bestAliveCargo = other.bestAliveCargo;
	}
	
	/// <summary>
	/// The score of one finished run: timeInMilliseconds from the level timer, aliveCargo the
	/// passengers delivered. A medal is won when the cargo reaches its cargo and the time, in whole
	/// seconds, is within its time.
	/// </summary>
	public LevelScore(LevelObject level, int timeInMilliseconds, int aliveCargo)
	{
		bestTime = timeInMilliseconds / 10;
		bestAliveCargo = aliveCargo;
		
		for (int i = (int)MedalObject.MedalIDs.Bronze; i <= (int)MedalObject.MedalIDs.Gold; i++)
		{
			if (!MedalWon(level.GetMedalWithID(i), timeInMilliseconds, aliveCargo))
				break;
			medalsCompleted = i + 1;
		}
		visaCardAchieved = MedalWon(level.GetMedalWithID((int)MedalObject.MedalIDs.Visa), timeInMilliseconds, aliveCargo) ? 1 : 0;
		smugglersRunAchieved = MedalWon(level.GetMedalWithID((int)MedalObject.MedalIDs.Smuggler), timeInMilliseconds, aliveCargo) ? 1 : 0;
	}
	
	private static bool MedalWon(MedalObject medal, int timeInMilliseconds, int aliveCargo)
	{
		return aliveCargo >= medal.Cargo && timeInMilliseconds / 1000f <= medal.Time;
	}
	
	/// <summary>
	/// Keeps, field by field, the better of this score and other: more medals, less time, more
	/// cargo.
	/// </summary>
	public void AmendWithBetterScores(LevelScore other)
	{
		medalsCompleted = Mathf.Max(medalsCompleted, other.medalsCompleted);
		visaCardAchieved = Mathf.Max(visaCardAchieved, other.visaCardAchieved);
		smugglersRunAchieved = Mathf.Max(smugglersRunAchieved, other.smugglersRunAchieved);
		bestTime = Mathf.Min(bestTime, other.bestTime);
		bestAliveCargo = Mathf.Max(bestAliveCargo, other.bestAliveCargo);
	}
	
	public string ToPrefString()
	{
		return string.Join(PrefKeys.prefDelimiter.ToString(), new string[] {
			medalsCompleted.ToString(), visaCardAchieved.ToString(), smugglersRunAchieved.ToString(),
			bestTime.ToString(), bestAliveCargo.ToString() });
	}
	
	/// <summary>
	/// One merit (player point) for every medal in newScore that oldScore lacks.
	/// </summary>
	public static int CalculateNewMerits(LevelScore oldScore, LevelScore newScore)
	{
		int merits = Mathf.Max(0, newScore.medalsCompleted - oldScore.medalsCompleted);
		merits += Mathf.Max(0, newScore.visaCardAchieved - oldScore.visaCardAchieved);
		merits += Mathf.Max(0, newScore.smugglersRunAchieved - oldScore.smugglersRunAchieved);
		return merits;
	}
	
	/// <summary>
	/// The medals won in newScore but not in oldScore, keyed by the trophy case's medal object names;
	/// each value is the medal's index.
	/// </summary>
	public static Dictionary<string, float> GetNewScoreDictionary(LevelScore oldScore, LevelScore newScore)
	{
		Dictionary<string, float> newScores = new Dictionary<string, float>();
		for (int i = oldScore.medalsCompleted; i < newScore.medalsCompleted; i++)
		{
			newScores.Add(medalObjectNames[i], i);
		}
		if (oldScore.visaCardAchieved == 0 && newScore.visaCardAchieved == 1)
			newScores.Add(medalObjectNames[(int)MedalObject.MedalIDs.Visa], (int)MedalObject.MedalIDs.Visa);
		if (oldScore.smugglersRunAchieved == 0 && newScore.smugglersRunAchieved == 1)
			newScores.Add(medalObjectNames[(int)MedalObject.MedalIDs.Smuggler], (int)MedalObject.MedalIDs.Smuggler);
		return newScores;
	}
}
