/*
 * Draws the level browser and editor with Unity's immediate-mode GUI, rebuilding everything on
 * each OnGUI call. One column lists levels from primaryController.currLevelList with share and
 * delete buttons. Another panel shows the selected level; each frame its text fields are written
 * back to primaryController's Edit* properties. Submitting, rating, loading, list switching and
 * deleting are all delegated to PrimaryController. Delete requests are recorded during the list
 * loop and carried out only after drawing finishes. Popups are driven by flags that their window
 * callbacks clear; IsNotValidNamePopup and LevelInputError are public so other code can raise
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectGUI : MonoBehaviour
{	
	public PrimaryController primaryController;
	
	//GUI stuff
	public List<LevelObject> levelList = null;
	
	/// <summary>
	/// Holds the level Id captured when Share is pressed, shown in ShareURLWindow.
	/// </summary>
	string shareURL = string.Empty;
	bool isNotValidNamePopup = false;
	bool isShareURLPopup = false;
	public bool IsNotValidNamePopup
	{
		get { return isNotValidNamePopup; }
		set { isNotValidNamePopup = value; }
	}
	bool debugSignInPopup = false;
	bool levelInputError = false;
	public bool LevelInputError
	{
		get { return levelInputError; }
		set { levelInputError = value; }
	}
	string searchText = string.Empty;
	
	void OnGUI()
	{
		float listStart = 10f;
		
		//load internet buttons
		if (primaryController.IsInternetAvailable)
		{
			searchText = GUI.TextField(new Rect(10, 10, 120, 25), searchText);
			if (GUI.Button(new Rect(140, 10, 70, 25), "Search"))
			{
				primaryController.SearchForList(searchText);
			}
		}
		if (GUI.Button(new Rect(10, 45, 100, 25), "User Levels"))
		{
			primaryController.SelectUserLevelsList();
		}
		if (GUI.Button(new Rect(120, 45, 100, 25), "Prev. Played"))
		{
			primaryController.LoadPrevPlayed();
		}
		if (primaryController.IsInternetAvailable)
		{
			if (GUI.Button(new Rect(10, 75, 80, 25), "Top Rated"))
			{
				primaryController.LoadTopRatedList();
			}
			if (GUI.Button(new Rect(100, 75, 60, 25), "Newest"))
			{
				primaryController.LoadNewestList();
			}
		}
		
		LevelObject currLevelObject = null;
		LevelObject deleteLevelObject = null;
		LevelObject deleteLocalLevelReplaceWithServerLevel = null;
		if ((primaryController.currLevelList != null) && (primaryController.currLevelList.Count > 0))
		{
			// Defaults the selection to the first entry, so the editor panel below always has a
			// level when the list is non-empty.
			if (primaryController.selectedLevel == null)
			{
				primaryController.selectedLevel = primaryController.currLevelList[0];
			}
			GUI.Label(new Rect(20, 105, 100, 25), primaryController.CurrLevelListName);
			
			for (int i = 0; i < primaryController.currLevelList.Count; i++)
			{
				currLevelObject = primaryController.currLevelList[i];
				// Each entry is 95 px tall starting at y=135, e.g. i=2 gives 325; the 90 px box
				// leaves a 5 px gap.
				listStart = 135 + i * 95;
				GUI.Box(new Rect(10, listStart, 200, 90), string.Empty);
				if (GUI.Button(new Rect(20, listStart, 180, 20), currLevelObject.Name))
				{
					primaryController.selectedLevel = currLevelObject;
				}
				GUI.Label(new Rect(40, listStart + 15, 200, 20), currLevelObject.UserID + ":" + currLevelObject.Username);
				
				// Share appears only for levels with a server copy; the popup shows the level's
				// Id.
				if ((currLevelObject.Status == LevelObject.StatusType.Submitted) || (currLevelObject.Status == LevelObject.StatusType.SubmittedWithLocalChanges))
				{
					//share button
					if (GUI.Button(new Rect(40, listStart + 35, 140, 20), "Share"))
					{
						shareURL = currLevelObject.Id;
						isShareURLPopup = true;
					}
				}
				
				//delete local changes button
				if ((currLevelObject.Status == LevelObject.StatusType.SubmittedWithLocalChanges) || (currLevelObject.Status == LevelObject.StatusType.Unsubmitted))
				{
					if (primaryController.CanEditLevel(currLevelObject))
					{
						if (currLevelObject.Status == LevelObject.StatusType.SubmittedWithLocalChanges)
						{
							if (GUI.Button(new Rect(40, listStart + 60, 140, 20), "Delete Local Changes"))
							{
								// Only records the request; the deletion runs after the list has
								// been fully drawn.
								deleteLocalLevelReplaceWithServerLevel = currLevelObject;
							}
						}						
						else
						{
							//delete button
							if (GUI.Button(new Rect(40, listStart + 60, 140, 20), "Delete"))
							{
								deleteLevelObject = currLevelObject;
							}
						}
					}
				}//delete, share
			}
			//[2] selected level stuff
			if (primaryController.selectedLevel.Status != LevelObject.StatusType.Unsubmitted)
			{
				GUI.Label(new Rect(250, 10, 200, 30), primaryController.selectedLevel.Name);
			}
			else
			{
				// The field is redrawn from selectedLevel.Name each frame, so what shows next
				// frame depends on what the controller does with EditName.
				primaryController.EditName = GUI.TextField(new Rect(250, 10, 200, 30), primaryController.selectedLevel.Name);
			}
			//editing level description
			primaryController.EditShortDescription = GUI.TextArea(new Rect(250, 40, 200, 40), primaryController.selectedLevel.ShortDescription);
			//bronze
			GUI.Label(new Rect(250, 100, 300, 20), "Bronze-     Cargo:                  Time:");
			// Medals are indexed 0 to 4 directly in MedalIDs order, so the selected level needs
			// all five entries; concatenating with an empty string turns the numbers into text.
			primaryController.EditMedalBronzeCargo = GUI.TextField(new Rect(360, 100, 50, 20), string.Empty + primaryController.selectedLevel.Medals[0].Cargo);
			primaryController.EditMedalBronzeTime = GUI.TextField(new Rect(470, 100, 50, 20), string.Empty + primaryController.selectedLevel.Medals[0].Time);
			//silver
			GUI.Label(new Rect(250, 150, 300, 20), "Silver-     Cargo:                  Time:");
			primaryController.EditMedalSilverCargo = GUI.TextField(new Rect(360, 150, 50, 20), string.Empty + primaryController.selectedLevel.Medals[1].Cargo);
			primaryController.EditMedalSilverTime = GUI.TextField(new Rect(470, 150, 50, 20), string.Empty + primaryController.selectedLevel.Medals[1].Time);
			//gold
			GUI.Label(new Rect(250, 200, 300, 20), "Gold-       Cargo:                  Time:");
			primaryController.EditMedalGoldCargo = GUI.TextField(new Rect(360, 200, 50, 20), string.Empty + primaryController.selectedLevel.Medals[2].Cargo);
			primaryController.EditMedalGoldTime = GUI.TextField(new Rect(470, 200, 50, 20), string.Empty + primaryController.selectedLevel.Medals[2].Time);
			//visa
			GUI.Label(new Rect(250, 250, 300, 20), "Green Card- Cargo:                  Time:");
			primaryController.EditMedalGreenCardCargo = GUI.TextField(new Rect(360, 250, 50, 20), string.Empty + primaryController.selectedLevel.Medals[3].Cargo);
			primaryController.EditMedalGreenCardTime = GUI.TextField(new Rect(470, 250, 50, 20), string.Empty + primaryController.selectedLevel.Medals[3].Time);
			//smuggler's run
			GUI.Label(new Rect(210, 300, 300, 20), "Smuggler's Run - Cargo:                  Time:");
			primaryController.EditMedalSmugglersRunCargo = GUI.TextField(new Rect(360, 300, 50, 20), string.Empty + primaryController.selectedLevel.Medals[4].Cargo);
			primaryController.EditMedalSmugglersRunTime = GUI.TextField(new Rect(470, 300, 50, 20), string.Empty + primaryController.selectedLevel.Medals[4].Time);
			
			//rating
			GUI.Label(new Rect(250, 325, 300, 30), "Avg Rating:" + primaryController.selectedLevel.Rating);
			
			// Rating buttons need an online, signed-in user, a level that has an owner, and a
			// viewer who is not that owner.
			if (primaryController.IsInternetAvailableAndUserSignedIn() && (primaryController.selectedLevel.UserID != UserObject.NO_USER_ID) && (primaryController.selectedLevel.UserID != primaryController.UserObj.UserID))
			{
				if (GUI.Button(new Rect(250, 355, 20, 25), "1"))
				{
					primaryController.RateLevel(primaryController.selectedLevel, 1);
				}
				if (GUI.Button(new Rect(275, 355, 20, 25), "2"))
				{
					primaryController.RateLevel(primaryController.selectedLevel, 2);
				}
				if (GUI.Button(new Rect(300, 355, 20, 25), "3"))
				{
					primaryController.RateLevel(primaryController.selectedLevel, 3);
				}
				if (GUI.Button(new Rect(325, 355, 20, 25), "4"))
				{
					primaryController.RateLevel(primaryController.selectedLevel, 4);
				}
				if (GUI.Button(new Rect(350, 355, 20, 25), "5"))
				{
					primaryController.RateLevel(primaryController.selectedLevel, 5);
				}
			}
			
			// The raw data string is editable here and handed to EditData each frame.
			primaryController.EditData = GUI.TextArea(new Rect(250,400,200,80), primaryController.selectedLevel.Data);
			
			if (primaryController.IsInternetAvailableAndUserSignedIn())
			{
				//for publishing levels, if there are user has internet connection
				if ((primaryController.selectedLevel.Status != LevelObject.StatusType.Submitted) && primaryController.CanEditLevel(primaryController.selectedLevel))
				{
					if (GUI.Button(new Rect(460,50,100,30), primaryController.selectedLevel.Status == LevelObject.StatusType.SubmittedWithLocalChanges ? "Resubmit" : "Submit"))
					{
						Debug.Log("Submit Level");
						primaryController.SubmitLevel(primaryController.selectedLevel);
					}
				}
			}
			//load data regardless of internet connection if its stored locally
			if ((primaryController.selectedLevel.Data == string.Empty) && (primaryController.selectedLevel.Status != LevelObject.StatusType.Unsubmitted))
			{
				if (GUI.Button(new Rect(460,400,100,30), "Load Data"))
				{
					primaryController.LoadLevelData(primaryController.selectedLevel);
				}
			}
		}
		
		//create new level button
		if (GUI.Button(new Rect(460, 10, 100, 30), "Create New"))
		{
			Debug.Log("Create New Level");
			primaryController.CreateNewLevel();
		}
		
		//debug buttons that allow us to turn on/off access to internet
		if (primaryController.IsInternetAvailable)
		{
			if (GUI.Button(new Rect(560, 300, 120, 30), "Disable Internet"))
			{
				primaryController.DebugDisableInternetAccess();
			}
		}
		else
		{
			if (GUI.Button(new Rect(560, 300, 120, 30), "Enable Internet"))
			{
				primaryController.DebugEnableInternetAccess();
			}
		}
		//display username
		if (primaryController.UserObj != null)
		{
			GUI.Label(new Rect(560, 330, 120, 30), primaryController.UserObj.UserID);
		}
		//debug buttons that allow us to sign in and sign in with a different user
		if (primaryController.UserObj.IsGuest())
		{
			if (GUI.Button(new Rect(560, 350, 120, 30), "Sign In User"))
			{
				primaryController.DebugSignIn();
			}
		}
		else
		{
			if (GUI.Button(new Rect(560, 350, 120, 30), "Sign In Different User"))
			{
				primaryController.DebugSignInDifferentUser();
			}
		}
		if (GUI.Button(new Rect(600, 400, 140, 30), "Delete Local Storage"))
		{
			// Clears every PlayerPrefs key, including the saved scores that
			// RefreshLastMedalAchieved reads.
			PlayerPrefs.DeleteAll();
		}
		
		//popup    stuff
		ShowPopups();
		
		//delete level after current list is fully shown
		if (deleteLevelObject != null)
		{
			primaryController.DeleteLocalLevel(deleteLevelObject);
		}
		//delete local level stuff that will be replaced with the server level
		if (deleteLocalLevelReplaceWithServerLevel != null)
		{
			primaryController.DeleteLocalLevelReplaceWithServerLevel(deleteLocalLevelReplaceWithServerLevel);
		}
	}
	
	//show different popups based on conditions
	void ShowPopups()
	{
		// Each popup is redrawn every frame until its Ok or Done button clears its flag.
		if (isNotValidNamePopup)
		{
			GUI.Window(0, new Rect(200, 200, 200, 100), OkWindowNameNotValid, "Level name not unique");
		}
		if (isShareURLPopup)
		{
			GUI.Window(1, new Rect(100, 200, 400, 140), ShareURLWindow, "Share Level");
		}
		if (debugSignInPopup)
		{
			GUI.Window(0, new Rect(200, 200, 200, 100), OkWindowDebugSignIn, "Debug - Sign In Window Appear Here");
		}
		if (levelInputError)
		{
			GUI.Window(0, new Rect(200, 200, 200, 100), OkWindowLevelInputError, "Level Input Error");
		}
	}
	
	void OkWindowNameNotValid(int windowID)
	{
		if (GUI.Button(new Rect(50, 50, 100, 25), "Ok"))
		{
			isNotValidNamePopup = false;
		}
	}
	void OkWindowDebugSignIn(int windowID)
	{
		if (GUI.Button(new Rect(50, 50, 100, 25), "Ok"))
		{
			debugSignInPopup = false;
		}
	}
	void OkWindowLevelInputError(int windowID)
	{
		if (GUI.Button(new Rect(50, 50, 100, 25), "Ok"))
		{
			levelInputError = false;
		}
	}
	void ShareURLWindow(int windowID)
	{
		// The return value is discarded, so the field always shows the captured Id and the user
		// can copy it.
		GUI.TextField(new Rect(25, 40, 350, 30), shareURL);
		if (GUI.Button(new Rect(150, 80, 100, 30), "Done"))
		{
			isShareURLPopup = false;
		}
	}
}
