/*
 * Records achievement progress in PlayerPrefs, keyed by the enum name, and slides this object's
 * TextMesh banner into view to announce each newly earned one. The EarnAchievement overloads
 * return early in the level editor and pass the value to StoreAchievementString or
 * StoreAchievementInt. Integer saves either keep the higher value or change a rolling total that
 * CheckIfRollingAchievementEarned turns into tiered achievements. A new achievement starts the
 * DisplayAchievement coroutine at once, or joins queuedAchievements while a banner is showing, and
 * Update starts the next one after the banner clears.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Achievement : MonoBehaviour {
	
	[HideInInspector]
	private GameObject achievementPlane;
	public TextMesh achievementText;
	
	[HideInInspector]
	public static Achievement singleton;
	
	/// <summary>
	/// Set true by DisplayAchievement before its first yield and cleared once the banner has slid
	/// back up; while it is true, new achievements are queued.
	/// </summary>
	private bool achievementDisplayInProgress = false;
	
	// we must manually tune the above/below positions for different screen sizes
	private float downPos = 8f;
	private float upPos = 12f;
	
	/// <summary>
	/// Used as a stack: Update takes from the end, so the most recently queued achievement is shown
	/// next.
	/// </summary>
	private List<AchievementTypes> queuedAchievements = new List<AchievementTypes>();
	
	public void Awake() {
		singleton = this;
	}
	
	public void Start()
	{
		achievementPlane = this.gameObject;
		if(Utilities.platform == Platform.iPhone)
			downPos = 7.5f;
	}
	
	public void Update() {
		if(queuedAchievements.Count < 1)
			return;
		
		// Starts at most one banner per frame, and only after the previous one has finished
		// sliding away.
		if(!achievementDisplayInProgress && queuedAchievements.Count > 0)
		{
			AchievementTypes type = queuedAchievements[queuedAchievements.Count - 1];
			queuedAchievements.RemoveAt(queuedAchievements.Count - 1);
			StartCoroutine("DisplayAchievement", type);
		}
	}
	
	public void EarnAchievement(AchievementTypes type, string str)
	{
		if(Utilities.IsLevelEditor)
			return;
		
		StoreAchievementString(type, str);
	}
	
	public void EarnAchievement(AchievementTypes type, int num)
	{
		if(Utilities.IsLevelEditor)
			return;
		
		StoreAchievementInt(type, num, AchievementSaveStyles.IfHigher);
	}
	
	public void EarnAchievement(AchievementTypes type, int num, AchievementSaveStyles style)
	{
		if(Utilities.IsLevelEditor)
			return;
		
		StoreAchievementInt(type, num, style);
	}
	
	/// <summary>
	/// PlayerPrefs.GetInt gives 0 for a missing key, so a first earn needs num of at least 1.
	/// Example: stored 0 and num 1 saves 1 and shows the banner; calling again with 1 only prints
	/// the already-earned message.
	/// </summary>
	private void StoreAchievementInt(AchievementTypes type, int num)
	{
		if(num > PlayerPrefs.GetInt(type.ToString()))
		{
			PlayerPrefs.SetInt(type.ToString(), num);
			
			// cue up message for sending to game center upon bootup
			PlayerPrefs.SetString(PrefKeys.gcAchievementDelayID, PlayerPrefs.GetString(PrefKeys.gcAchievementDelayID) + "%" + type.ToString());
			// The ID and value strings each gain one %-prefixed segment per earn, so the nth
			// segment of one pairs with the nth of the other, e.g. "%flipAchievement" with "%1".
			PlayerPrefs.SetString(PrefKeys.gcAchievementDelayVal, PlayerPrefs.GetString(PrefKeys.gcAchievementDelayVal) + "%" + num);
			
			print("Achievement earned! " + type.ToString() + ", " + num);
			
			// StartCoroutine runs DisplayAchievement up to its first yield before returning, so a
			// second achievement earned in the same frame finds the flag already true and is
			// queued.
			if(!achievementDisplayInProgress)
				StartCoroutine("DisplayAchievement", type);
			else
				queuedAchievements.Add(type);
		}
		else 
			print("Achievement has already been earned: " + type.ToString() + ", " + num);
	}
	
	private void StoreAchievementInt(AchievementTypes type, int num, AchievementSaveStyles style)
	{
		// Both styles change the stored total by num and then test the new total against the
		// tiers; IfHigher goes to the overload that takes no style.
		if(style == AchievementSaveStyles.Additive || style == AchievementSaveStyles.Subtractive)
		{
			if(style == AchievementSaveStyles.Additive)
				PlayerPrefs.SetInt(type.ToString(), PlayerPrefs.GetInt(type.ToString()) + num);
			else
				PlayerPrefs.SetInt(type.ToString(), PlayerPrefs.GetInt(type.ToString()) - num);
			
			int newNum = PlayerPrefs.GetInt(type.ToString());
			
			if(!CheckIfRollingAchievementEarned(type, newNum, style))
				print("Rolling achievement not yet earned for " + type.ToString() + "... currently at " + newNum);
		}
		else if(style == AchievementSaveStyles.IfHigher)
			StoreAchievementInt(type, num);
		else
			print ("Achievement Error: Save style not recognized.");
	}
	
	private void StoreAchievementString(AchievementTypes type, string str)
	{
		PlayerPrefs.SetString(type.ToString(), str);
		
		if(!achievementDisplayInProgress)
			StartCoroutine("DisplayAchievement", type);
		else
			queuedAchievements.Add(type);
	}
	
	/// <summary>
	/// Only fuzzyCatchAchievement has tiers, and a tier is earned only when the total lands exactly
	/// on 10, 50 or 200. Example: 9 plus 1 gives 10 and earns fuzzyCatchAchievement10 through the
	/// IfHigher path; 9 plus 2 gives 11 and earns nothing. The style argument is not read.
	/// </summary>
	private bool CheckIfRollingAchievementEarned(AchievementTypes type, int num, AchievementSaveStyles style)
	{
		if(type == AchievementTypes.fuzzyCatchAchievement)
		{
			if(num == 10)
			{
				EarnAchievement(AchievementTypes.fuzzyCatchAchievement10, 1);
				return true;
			}
			else if(num == 50)
			{
				EarnAchievement(AchievementTypes.fuzzyCatchAchievement50, 1);
				return true;
			}
			else if(num == 200)
			{
				EarnAchievement(AchievementTypes.fuzzyCatchAchievement200, 1);
				return true;
			}
			else
				return false;
		}
		else
		{
			print("Unrecognized rollingachievement");
			return false;
		}
	}
	
	private IEnumerator DisplayAchievement(AchievementTypes type)
	{
		if(Options.SnuggleEnabled)
		{
			if(type == AchievementTypes.fuzzyCatchAchievement10)
				achievementText.text = "10 Fuzzy Catches - Achievement unlocked!";
			if(type == AchievementTypes.fuzzyCatchAchievement50)
				achievementText.text = "50 Fuzzy Catches - Achievement unlocked!";
			if(type == AchievementTypes.fuzzyCatchAchievement200)
				achievementText.text = "200 Fuzzy Catches - Achievement unlocked!";
			if(type == AchievementTypes.flipAchievement)
				achievementText.text = "Truck flip achievement unlocked!";
			if(type == AchievementTypes.longWheelieAchievement)
				achievementText.text = "Wheelie achievement unlocked!";
			if(type == AchievementTypes.highFlier)
				achievementText.text = "High flier achievement unlocked!";
			if(type == AchievementTypes.massacreAchievement)
				achievementText.text = "Horrible driver achievement unlocked!";
			if(type == AchievementTypes.fuzzyRun)
				achievementText.text = "Fuzzy run achievement unlocked!";
		}
		else
		{
			if(type == AchievementTypes.fuzzyCatchAchievement10)
				achievementText.text = "10 Baby Catches - Achievement unlocked!";
			if(type == AchievementTypes.fuzzyCatchAchievement50)
				achievementText.text = "50 Baby Catches - Achievement unlocked!";
			if(type == AchievementTypes.fuzzyCatchAchievement200)
				achievementText.text = "200 Baby Catches - Achievement unlocked!";
			if(type == AchievementTypes.flipAchievement)
				achievementText.text = "Truck flip achievement unlocked!";
			if(type == AchievementTypes.longWheelieAchievement)
				achievementText.text = "Wheelie achievement unlocked!";
			if(type == AchievementTypes.highFlier)
				achievementText.text = "High flier achievement unlocked!";
			if(type == AchievementTypes.massacreAchievement)
				achievementText.text = "Horrible driver achievement unlocked!";
			if(type == AchievementTypes.fuzzyRun)
				achievementText.text = "Baby run achievement unlocked!";
		}
		
		achievementDisplayInProgress = true;
		
		// The tween ignores Time.timeScale, so the banner still moves when game time is scaled
		// down or stopped.
		iTween.MoveTo(achievementPlane, iTween.Hash("y", downPos, "time", .8f, "ignoretimescale", true));
		
		yield return StartCoroutine(Utilities.WaitForRealtime(3f));
		
		iTween.MoveTo(achievementPlane, iTween.Hash("y", upPos, "time", .8f, "ignoretimescale", true));
		
		// The 0.9 second wait lets the 0.8 second slide finish before the flag clears, so the next
		// queued banner never starts mid-slide.
		yield return StartCoroutine(Utilities.WaitForRealtime(.9f));
		
		achievementDisplayInProgress = false;
	}
	
	// for debugging
	public static void ClearAllAchievements()
	{
		// Zeroes the integer keys of the nine listed types, including the rolling
		// fuzzyCatchAchievement total, so IfHigher saves can earn them again.
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement10.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement50.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement200.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.flipAchievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.longWheelieAchievement.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.highFlier.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyRun.ToString(), 0);
		PlayerPrefs.SetInt(AchievementTypes.massacreAchievement.ToString(), 0);
	}
	
	private IEnumerator WaitFor(float waitTime)
	{
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < waitTime)
		{
			yield return null;
		}
	}
}
