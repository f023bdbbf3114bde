/*
 * Connects the level editor UI with local storage and a remote level server, and is kept as one
 * object that survives scene loads. Start builds the level lists from local storage. A
 * connectivity test, when it is called and succeeds, leads to user validation or registration, and
 * both of those end by loading the user's server levels, which are merged into
 * completeUserLevelList by level Id. Each server call uses a loader component that is added on
 * first use, and its completion callback reads back the level or user id stored on that loader. A
 * call made while its loader is busy is dropped. The edit setters act on selectedLevel, turning a
 * submitted level into a local copy before they change it, and they save one field at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrimaryController : MonoBehaviour {
    private const string URL_START_PATH = "http://levels.example/smuggle_truck/backend/";
    /// <summary>
    /// CurrLevelListName reports this name whenever currLevelList points at completeUserLevelList.
    /// The other list routines set their own display names.
    /// </summary>
    private const string USER_LEVEL_LIST_NAME = "User Level List";

    /// <summary>
    /// Only a successful connectivity test sets this to true, and DebugDisableInternetAccess clears
    /// it. While it is false, the sign-in routines skip server validation.
    /// </summary>
    private bool isInternetAvailable = false;
    private bool wasServerLevelsLoaded = false;

    /// <summary>
    /// Each loader is a component on this GameObject. Start adds testInternetLoader and initLoader,
    /// and each of the others is added by its routine on first use.
    /// </summary>
    private URLLoader testInternetLoader;
	private URLLoader initLoader;
	private HTMLLoaderWithUserID levelListLoader;
	private HTMLLoader sharedLevelLoader;
	private HTMLLoaderWithLevelObject levelDataLoader;
    private HTMLLoaderWithLevelObject levelSubmitLoader;
    private HTMLLoaderWithLevelObject levelNameValidatorLoader;
    private HTMLLoader saveUserLoader;
    private HTMLLoaderWithLevelObject ratingLevelLoader;
    private URLLoader searchLoader;
	
	public LocalStorage localStorage;
	
	/// <summary>
	/// Master list of the user's levels: local copies, merged server levels and loaded friend
	/// levels, matched by Id. selectedLevel normally points at one of its entries.
	/// </summary>
	public List<LevelObject> completeUserLevelList;
	/// <summary>
	/// LoadLocalLevelList fills this with stored levels that carry the friend user id or whose Id
	/// was already in the master list.
	/// </summary>
	private List<LevelObject> prevPlayedLevelList;
	private List<LevelObject> localLevelList;
	private List<LevelObject> serverUserLevelList;
	private List<LevelObject> friendsLevelList;

    /// <summary>
    /// Holds whichever list the UI shows: the same instance as completeUserLevelList or
    /// prevPlayedLevelList, or a new list built from search results.
    /// </summary>
    public List<LevelObject> currLevelList;

    public LevelObject selectedLevel;
    private UserObject userObj;
    private string currLevelListName = USER_LEVEL_LIST_NAME;

    /// <summary>
    /// In the editor, while this is true, TestInternetConnection goes straight to the failure path
    /// and sends no request. DebugEnableInternetAccess turns it off.
    /// </summary>
    private bool debugOffline = true;
    /// <summary>
    /// When this is true in the editor, Start signs in as debugUserObj instead of the guest user.
    /// </summary>
    private bool debugIsUserSignedAtStart = false;
    public UserObject debugUserObj = new UserObject("20", "TesterA");
    public UserObject debugUserObj2 = new UserObject("67", "TesterB");

    //PRIMARY DATA ACCESS
    public UserObject UserObj { get { return userObj; } }

    public string CurrLevelListName { get { return currLevelListName; } }
    public bool IsInternetAvailable { get { return isInternetAvailable; } }

    //SINGLETON STUFF
    private static PrimaryController singleton;
    public static PrimaryController Singleton
    {
        get {
            // Falls back to searching the scene when this is read before Awake has run. It returns
            // null if no instance exists.
            if (singleton == null)
            {
                singleton = FindObjectOfType(typeof(PrimaryController)) as PrimaryController;
            }
            return singleton;
        }
    }
    
    void Awake () {
        // The getter above may already have stored this instance, which is why "== this" also
        // counts as the first instance. The first instance persists across scene loads, and any
        // later duplicate destroys its own GameObject, so one controller and its lists survive
        // scene changes.
        if (singleton == null || singleton == this)
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }
        else if(singleton != this)
        {
            Destroy(gameObject);
        }
	}
	
	public void Start(){
		// Takes the server base URL from the LEVELSERVER_URL environment variable when it is set,
		// and otherwise from the built-in constant.
		URLBuilder.urlStart = System.Environment.GetEnvironmentVariable("LEVELSERVER_URL") ?? URL_START_PATH;
		testInternetLoader = gameObject.AddComponent<URLLoader>();
		testInternetLoader.Complete += ConnectTestComplete;
		testInternetLoader.Error += ConnectTestFailed;
		initLoader = gameObject.AddComponent<URLLoader>();
		initLoader.Complete += ValidateUserComplete;
		initLoader.Error += ValidateUserFailed;
		// Every session starts as a guest, so no server validation happens until a user is
		// assigned.
		userObj = new UserObject(UserObject.NO_USER_ID, UserObject.GUEST_STR);

        if(Application.isEditor && debugIsUserSignedAtStart)
        {
            userObj = debugUserObj;
        }

		// Fills the lists from local storage only. Server levels are merged later, after a
		// connectivity test and user validation succeed.
		RefreshLevelLists();
	}

    public void RefreshLevelLists()
    {
        // Discards every list, including server and friend levels, then refills them only from
        // local storage. currLevelList is pointed at the new master list so it does not keep
        // showing a discarded one.
        completeUserLevelList = new List<LevelObject>();
        localLevelList = new List<LevelObject>();
        serverUserLevelList = new List<LevelObject>();
        friendsLevelList = new List<LevelObject>();
        prevPlayedLevelList = new List<LevelObject>();
        currLevelList = completeUserLevelList;
        LoadLocalLevelList();
    }

	//STARTING ROUTINES
	public void TestInternetConnection(){
        if (Application.isEditor && debugOffline)
        {
            // ConnectTestFailed never reads its sender argument, so initLoader is passed only to
            // match the signature.
            ConnectTestFailed(initLoader);
        }
        else
        {
            testInternetLoader.Load(URLBuilder.ConnectionTestURL());
        }
    }

	public void ConnectTestComplete(URLLoader sender){
        isInternetAvailable = true;
        Debug.Log("Connection Complete");
        // A guest stays unvalidated. A signed-in user goes on to ValidateUser, which leads to
        // loading the server level list.
        if(!userObj.IsGuest())
        {
            ValidateUser();
        }
    }
	
	public void ConnectTestFailed(URLLoader sender){
		Debug.Log("No Internet");
	}


    private void ValidateUser(){
        Debug.Log("ValidateUser");
        if(!userObj.IsGuest())
        {
            initLoader.Load(URLBuilder.IsRegisteredUserURL(userObj));
        }
        else
        {
            Debug.Log("User Is Guest");
        }
	}
	
	private void ValidateUserComplete(URLLoader sender){
		// A success flag means the user is already registered, so server levels can be loaded.
		// Otherwise the user is registered through SaveUserToServer, whose success also ends in
		// LoadServerLevelList.
		bool success = CustomParser.GetSuccessFromXML(sender.Download.text);
		
		Debug.Log(sender.Download.text);
		
		if(success){
			userObj.DoesExistOnServer = true;
			LoadServerLevelList();
		}else{
            SaveUserToServer(userObj);
		}
	}
	private void ValidateUserFailed(URLLoader sender){
		Debug.Log("Validate User Failed - Most likely no internet");
	}

    //LEVELS LIST LOAD ROUTINES
	public void LoadLocalLevelList(){
        bool alreadyInList = false;
		// Replaces localLevelList with whatever storage returns. completeUserLevelList is merged
		// into, not cleared, so a clean rebuild has to go through RefreshLevelLists.
		localLevelList = localStorage.GetAllLevelsFromLocalStorage();

        foreach (LevelObject localLevel in localLevelList)
        {
            alreadyInList = false;
            // Every entry with the same Id is overwritten by the stored version, so local data
            // replaces what the master list held.
            for(int i=0;i<completeUserLevelList.Count;i++)
            {
                LevelObject listedLevel = completeUserLevelList[i];
                if(localLevel.Id==listedLevel.Id)
                {
                    completeUserLevelList[i] = localLevel;
                    alreadyInList = true;
                }
            }
            // Friend-tagged levels and levels whose Id was already listed go to
            // prevPlayedLevelList. For example, a stored level whose Id is already in the master
            // list replaces that entry and is also added to prevPlayedLevelList.
            if(!alreadyInList && localLevel.UserID != UserObject.RANDOM_FRIEND_USER_ID){
                completeUserLevelList.Add(localLevel);
            }
            else
            {
                prevPlayedLevelList.Add(localLevel);
            }
        }
    }

    public void LoadServerLevelList()
    {
        Debug.Log("Load Server Level List");
        // Created once and then reused. The handler reads userID back from the loader instead of
        // from userObj, so the parsed levels are tagged with the id the request was sent for.
        if(levelListLoader == null)
        {
            levelListLoader = gameObject.AddComponent<HTMLLoaderWithUserID>();
            levelListLoader.LoadComplete += ServerLevelListLoadComplete;
        }

        // A request made while another is in flight is ignored, not queued.
        if(!levelListLoader.IsBusy)
        {
            levelListLoader.userID = userObj.UserID;
            levelListLoader.Load(URLBuilder.GetLevelListURL(userObj));
        }
    }

    private void ServerLevelListLoadComplete()
    {
        bool alreadyInList = false;
        Debug.Log("Server Level List Load Complete");

        // A non-empty server list means an earlier load already merged server levels. The lists
        // are therefore rebuilt from local storage first, so server entries are not added twice.
        if(serverUserLevelList.Count > 0)
        {
            RefreshLevelLists();
        }

        if (!levelListLoader.IsError)
        {
            // The parsed levels are tagged with the user id the request was made for.
            serverUserLevelList = CustomParser.GetLevelsFromXML(levelListLoader.Response, levelListLoader.userID);

            foreach (LevelObject serverLevel in serverUserLevelList)
            {
                alreadyInList = false;
                for (int i = 0; i < completeUserLevelList.Count; i++)
                {
                    LevelObject listedLevel = completeUserLevelList[i];
                    if (serverLevel.Id == listedLevel.Id)
                    {
                        alreadyInList = true;
                        // A listed entry is replaced by the server object only when its status is
                        // Submitted, and the listed Data is copied onto that object. Entries with
                        // other statuses, such as SubmittedWithLocalChanges, stay in place.
                        if (listedLevel.Status==LevelObject.StatusType.Submitted)
                        {
                            serverLevel.SetDataFromServerOrLocal(completeUserLevelList[i].Data);
                            completeUserLevelList[i] = serverLevel;
                        }
                    }
                }
                if (!alreadyInList)
                {
                    completeUserLevelList.Add(serverLevel);
                }
            }
            // Keeps the selection if it is still in the master list, and otherwise selects the
            // first entry. An empty list leaves the selection as it was.
            if(completeUserLevelList.IndexOf(selectedLevel) < 0 && completeUserLevelList.Count > 0)
            {
                selectedLevel = completeUserLevelList[0];
            }
            wasServerLevelsLoaded = true;
            currLevelList = completeUserLevelList;
            currLevelListName = USER_LEVEL_LIST_NAME;
        }
        else
        {
            Debug.Log("Failure Loading Server Level List - Most likely internet connection was dropped");
        }
    }


    //LEVEL DATA LOAD ROUTINE
    public void LoadLevelData(LevelObject levelObj)
    {
        if (levelDataLoader == null)
        {
            levelDataLoader = gameObject.AddComponent<HTMLLoaderWithLevelObject>();
            levelDataLoader.LoadComplete += LevelDataLoadComplete;
        }
		
        if(!levelDataLoader.IsBusy)
        {
            // The handler writes the downloaded data into this same object, so the caller's
            // LevelObject is updated in place.
            levelDataLoader.levelObj = levelObj;
            levelDataLoader.Load(URLBuilder.GetLevelDataURL(levelObj.Id));
        }
    }

    private void LevelDataLoadComplete()
    {
        string xml = string.Empty;
        string error = string.Empty;
		if (!levelDataLoader.IsError)
		{
            xml = levelDataLoader.Response;
            // A response can arrive without a transport error and still hold an error document. An
            // empty result from XMLErrorContentAtStart is taken to mean the data is valid.
            error = CustomParser.XMLErrorContentAtStart(xml);
			if(error!=string.Empty){
				Debug.Log("LevelDataLoad Error: " + error);
			}else{
                levelDataLoader.levelObj.SetDataFromServerOrLocal(levelDataLoader.Response);
                
                Debug.Log("HERE?");
                //If the level is loaded during the server level load, need to update and overwrite the serverUserLevelList
                if(levelDataLoader.levelObj.Status != LevelObject.StatusType.Unsubmitted && serverUserLevelList.IndexOf(levelDataLoader.levelObj) < 0){
                    for (int i = 0; i < serverUserLevelList.Count; i++)
                    {
                        if(serverUserLevelList[i].Id == levelDataLoader.levelObj.Id)
                        {
                            Debug.Log("Add Load Level Data");
                            serverUserLevelList[i].SetDataFromServerOrLocal(levelDataLoader.Response);
                        }
                    }
                }
                // The updated level is written to local storage whether or not a server list entry
                // was updated.
                SaveChangesLocally(levelDataLoader.levelObj);
            }
		}
		else
		{
            Debug.Log("Failure Loading Level Data - Most likely due to drop in internet connection");
		}
	}

    //EDIT ROUTINES
    public void CreateNewLevel()
    {
        CreateNewLevel(string.Empty);
    }

    public void CreateNewLevel(string sourceLevelName){
		// Storage creates and returns the new level. sourceLevelName is passed through, and the
		// parameterless overload passes an empty string.
		LevelObject newLevelObj = localStorage.CreateNewLevel(userObj.UserID, sourceLevelName);
		localLevelList.Add(newLevelObj);
		// The new level is added to both lists, the master list is shown, and the new level
		// becomes the selection.
		completeUserLevelList.Add(newLevelObj);
		currLevelList = completeUserLevelList;
		selectedLevel = newLevelObj;
    }

    public void SaveChangesLocally(LevelObject levelObj)
    {
        localStorage.SaveLevel(levelObj);
    }
    

    /// <summary>
    /// Only saves the level locally. Server submission goes through SubmitLevel.
    /// </summary>
    public void SubmitToServer(LevelObject levelObj){
        SaveChangesLocally(levelObj);
    }
    
    public void DeleteLocalLevelReplaceWithServerLevel(LevelObject localLevel)
    {
        // This is -1 when the level is not in the master list.
        int localLevelIndex = completeUserLevelList.IndexOf(localLevel);
        
        int serverLevelIndex = -1;
        // The loop does not break, so when several server entries share the Id, the last one is
        // used.
        for(int i=0;i<serverUserLevelList.Count;i++){
            if(serverUserLevelList[i].Id == localLevel.Id){
                serverLevelIndex = i;
            }
        }
        
        // When both are found, the local copy is deleted and the server version takes its slot at
        // the same index, so list order is kept.
        if(localLevelIndex>=0 && serverLevelIndex>=0)
        {
            localStorage.DeleteLevelFromLocalStorage(localLevel.Id);
            localLevelList.Remove(localLevel);
            completeUserLevelList[localLevelIndex] = serverUserLevelList[serverLevelIndex];
            if(localLevel==selectedLevel)
            {
                selectedLevel = completeUserLevelList[localLevelIndex];
            }
        }
        else
        {
            // With no server version, or with the level not listed, the level is removed outright.
            // The selection is then reset to the first remaining level or to null, even if the
            // deleted level was not the selected one.
            localStorage.DeleteLevelFromLocalStorage(localLevel.Id);
            localLevelList.Remove(localLevel);
            completeUserLevelList.Remove(localLevel);
            if(completeUserLevelList.Count>0)
            {
                selectedLevel = completeUserLevelList[0];
            }
            else
            {
                selectedLevel = null;
            }
        }
    }

    public void DeleteLocalLevel(LevelObject localLevel)
    {
        localStorage.DeleteLevelFromLocalStorage(localLevel.Id);
        localLevelList.Remove(localLevel);
        completeUserLevelList.Remove(localLevel);
        // The selection changes only when the deleted level was the selected one.
        if(localLevel==selectedLevel)
        {
            if(completeUserLevelList != null && completeUserLevelList.Count>0)
            {
                selectedLevel = completeUserLevelList[0];
            }
            else
            {
                selectedLevel = null;
            }
        }
    }

    public bool CanEditLevel(LevelObject levelObj)
    {
        // Always returns true, so the edit setters below are gated only by whether the value
        // changed.
        return true;
    }
    
	public LevelObject CreateLocalCopyIfRequired(LevelObject levelObj){
		LevelObject editableLevel = levelObj;
		
		// A submitted level with no stored local copy is cloned and marked
		// SubmittedWithLocalChanges, so edits never change the submitted object. Any other level
		// is returned unchanged.
		if(levelObj.Status == LevelObject.StatusType.Submitted && !localStorage.DoesLocalLevelExist(levelObj.Id)){
			editableLevel = levelObj.Clone();
            editableLevel.OverrideStatus(LevelObject.StatusType.SubmittedWithLocalChanges);
			// levelObj must be in completeUserLevelList, because the clone replaces it at its
			// index and an index of -1 would throw.
			localLevelList.Add(editableLevel);
			
			//in the master list
			completeUserLevelList[completeUserLevelList.IndexOf(levelObj)] = editableLevel;
			
			//save levelObj
			localStorage.SaveLevel(editableLevel);
		}
		return editableLevel;
	}

    //SUBMIT LEVEL ROUTINE
    public void SubmitLevel(LevelObject levelObj) 
    {
        // Trimming happens before validation, and the trimmed values stay on the object even when
        // submission is refused.
        levelObj.Name = levelObj.Name.Trim();
        levelObj.ShortDescription = levelObj.ShortDescription.Trim();

        // The checks run in order (guest, user not yet registered on the server, invalid input),
        // and each failure only logs.
        if (userObj.IsGuest())
        {
            Debug.Log("NOT SIGNED IN CAN NOT SUBMIT LEVEL");
        }
        else if (!userObj.DoesExistOnServer)
        {
            Debug.Log("DOESN'T EXIST ON SERVER SHOULD SAVE USER FIRST");
        }
        else if (!InputValidator.IsLevelInputValid(levelObj))
        {
            Debug.Log("Error Level Input Invalid");
        }
        else if (levelObj.Status == LevelObject.StatusType.Unsubmitted)
        {
            // A new level first has its name checked for uniqueness, and that check's handler
            // submits the level only on success. Levels that were already submitted skip the
            // check.
            IsLevelNameUnique(levelObj);    //will also submit the level if necessary
        }
        else
        {
            SubmitLevelInternal(levelObj);
        }
    }

    private void SubmitLevelInternal(LevelObject levelObj)
    {
        if (levelSubmitLoader == null)
        {
            levelSubmitLoader = gameObject.AddComponent<HTMLLoaderWithLevelObject>();
            levelSubmitLoader.LoadComplete += LevelSubmitComplete;
        }

        if (!levelSubmitLoader.IsBusy)
        {
            levelSubmitLoader.levelObj = levelObj;
            WWWForm form = new WWWForm();
            // An Unsubmitted level sends no levelID. Any other level sends its Id.
            if(levelObj.Status != LevelObject.StatusType.Unsubmitted){
                form.AddField("levelID", levelObj.Id);
            }
            form.AddField("name", levelObj.Name);
            form.AddField("shortDescription", levelObj.ShortDescription);
            form.AddField("levelData", levelObj.Data);
            // Medal fields are numbered from 1. With five medals, this sends medal1Cargo and
            // medal1Time up to medal5Cargo and medal5Time.
            for (int i = 0; i < levelObj.Medals.Count; i++)
            {
                form.AddField("medal" + (i + 1) + "Cargo", levelObj.Medals[i].Cargo);
                form.AddField("medal" + (i + 1) + "Time", levelObj.Medals[i].Time);
            }
            // The request URL is built from the current userObj.
            levelSubmitLoader.Load(URLBuilder.SaveLevelDataURL(userObj), form);
        }
    }
    

    public void LevelSubmitComplete()
    {
        string xml = string.Empty;
        bool success = false;
        if (!levelSubmitLoader.IsError)
        {
            Debug.Log(levelSubmitLoader.Response);
            xml = levelSubmitLoader.Response; 
            success = CustomParser.GetSuccessFromXML(xml);
            if (success)
            {
                //We know it's a valid submit so we should save the serverLevelID locally
                string levelID = CustomParser.GetLevelIDFromXML(levelSubmitLoader.Response);
                // An empty id means the success response held no level id, and in that case
                // nothing is saved.
                if( levelID != string.Empty)
                {
                    LevelObject submittedLevelObj = levelSubmitLoader.levelObj;
                    // Before it is stored, the submitted level is stamped with the current user
                    // and marked submitted.
                    submittedLevelObj.UserID = userObj.UserID;
                    submittedLevelObj.Username = userObj.Username;
                    submittedLevelObj.Submitted();
                    bool found = false;
                    // Matches on the level's Id before it is replaced by the server id below. If
                    // the matching entry was selected, the selection moves to the submitted
                    // object.
                    for (int i = 0; i < serverUserLevelList.Count; i++)
                    {
                        if (serverUserLevelList[i].Id == levelSubmitLoader.levelObj.Id)
                        {
                            if(serverUserLevelList[i]==selectedLevel){
                                selectedLevel = submittedLevelObj;
                            }
                            serverUserLevelList[i] = submittedLevelObj;
                            found = true;
                        }
                    }
                    if(!found){
                        serverUserLevelList.Add(submittedLevelObj);
                    }
					
					// The stored copy is deleted under the old Id first. Only then is the Id
					// changed to the server's and the level saved again, so the entry under the
					// old Id is the one removed.
					localStorage.DeleteLevelFromLocalStorage(submittedLevelObj.Id);
					submittedLevelObj.Id = levelID;
					localStorage.SaveLevel(submittedLevelObj);
                }
                else
                {
                    Debug.Log("Error in save data");
                }
            }
            else
            {
                Debug.Log("Save Data Error: " + CustomParser.XMLErrorContentAtStart(xml));
            }
        }
        else
        {
            Debug.Log("Failure Submitting Level Data - Most likely due to internet failure");
        }
    }

    private void IsLevelNameUnique(LevelObject levelObj)
    {
        if(levelNameValidatorLoader == null)
        {
            levelNameValidatorLoader = gameObject.AddComponent<HTMLLoaderWithLevelObject>();
            levelNameValidatorLoader.LoadComplete += IsLevelNameUniqueLoadComplete;
        }

        if(!levelNameValidatorLoader.IsBusy)
        {
            levelNameValidatorLoader.levelObj = levelObj;
            // The name is trimmed again and checked locally before any request. A failed local
            // check only logs, and submission stops there.
            levelObj.Name = levelObj.Name.Trim();
            if(InputValidator.IsLevelNameValid(levelObj.Name))
            {
                WWWForm form = new WWWForm();
                form.AddField("name", levelObj.Name);
                levelNameValidatorLoader.Load(URLBuilder.IsLevelNameUniqueURL(), form);
            }
            else
            {
                Debug.Log("Basic Name Validation Check Failure");
            }
        }
    }

    private void IsLevelNameUniqueLoadComplete()
    {
        bool success = false;
        if(!levelNameValidatorLoader.IsError)
        {
            // A success response means the name is free, and the level object stored on this
            // loader is then submitted. Any other response stops submission without a log.
            success = CustomParser.GetSuccessFromXML(levelNameValidatorLoader.Response);
            if(success)
            {
                SubmitLevelInternal(levelNameValidatorLoader.levelObj);
            }
        }
        else
        {
            Debug.Log("Failure Checking Is Level Name Unique - Most likely due to internet connection failure");
        }
    }

    //OTHER SERVER ROUTINES
    private void SaveUserToServer(UserObject userObj)
    {
        if (saveUserLoader == null)
        {
            saveUserLoader = gameObject.AddComponent<HTMLLoader>();
            saveUserLoader.LoadComplete += SaveUserToServerLoadComplete;
        }

        if (!saveUserLoader.IsBusy)
        {
            // Registers the user. On success, the user is marked as existing and the server level
            // list loads, the same end as a successful validation.
            saveUserLoader.Load(URLBuilder.SaveUserDataURL(userObj));
        }
    }

    private void SaveUserToServerLoadComplete()
    {
        bool success = false;
        if (!saveUserLoader.IsError)
        {
            success = CustomParser.GetSuccessFromXML(saveUserLoader.Response);
            if (success)
            {
                userObj.DoesExistOnServer = true;
                LoadServerLevelList();
            }
            else
            {
                Debug.Log("Error In Saving User Details to Server");
            }
        }
        else
        {
            Debug.Log("Failure Saving User - Most likely due to internet connection failure");
        }
    }

    public void LoadFriendsLevel(string levelID)
    {
        if (sharedLevelLoader == null)
        {
            sharedLevelLoader = gameObject.AddComponent<HTMLLoader>();
            sharedLevelLoader.LoadComplete += FriendsLevelLoadComplete;
        }

        if (!sharedLevelLoader.IsBusy)
        {
            sharedLevelLoader.Load(URLBuilder.GetLevelDetailsURL(levelID));
        }
    }

    private void FriendsLevelLoadComplete()
    {
        // The response is read before the error check, but it is only parsed when the request
        // succeeded.
        string xml = sharedLevelLoader.Response;
        LevelObject friendLevelObj;
        string error = string.Empty;

        if (!sharedLevelLoader.IsError)
        {
            error = CustomParser.XMLErrorContentAtStart(xml);
            if(error == string.Empty)
            {
                // Friend levels carry the friend user id, so if one is later stored locally,
                // LoadLocalLevelList routes it into prevPlayedLevelList instead of the master
                // list.
                friendLevelObj = CustomParser.GetLevelObjFromXML(xml, UserObject.RANDOM_FRIEND_USER_ID);
                // Each successful load appends the level to both lists and makes it the selection.
                friendsLevelList.Add(friendLevelObj);
                completeUserLevelList.Add(friendLevelObj);
                selectedLevel = friendLevelObj;
            }
            else
            {
                Debug.Log("Error in loading Friend's Level:" + error);
            }
        }
        else
        {
            Debug.Log("Failure Loading Friend Level - Most likely due to internet connection failure");
        }
    }

    public void RateLevel(LevelObject levelObj, int rating)
    {
        if (ratingLevelLoader == null)
        {
            ratingLevelLoader = gameObject.AddComponent<HTMLLoaderWithLevelObject>();
            ratingLevelLoader.LoadComplete += RateLevelLoadComplete;
        }

        if (!ratingLevelLoader.IsBusy)
        {
            ratingLevelLoader.levelObj = levelObj;
            // The rating and the level Id go into the request URL, and the handler updates this
            // same level object afterwards.
            ratingLevelLoader.Load(URLBuilder.SetRatingURL(userObj, rating, levelObj.Id));
        }
    }

    public void RateLevelLoadComplete()
    {
        bool success = false;
        string avgRating = string.Empty;
        if (!ratingLevelLoader.IsError)
        {
            success = CustomParser.GetSuccessFromXML(ratingLevelLoader.Response);
            if (success)
            {
                // The server returns the new average, which is stored as a string on the level and
                // saved locally. The rating that was sent is not stored.
                avgRating = CustomParser.GetAvgRatingFromXML(ratingLevelLoader.Response);
                ratingLevelLoader.levelObj.Rating = avgRating;
                localStorage.SaveRating(ratingLevelLoader.levelObj);
            }
            else
            {
                Debug.Log("Error In Setting Rating");
            }
        }
        else
        {
            Debug.Log("Failure Setting Rating - Most likely due to internet connection failure");
        }
    }

    //OTHER LIST ROUTINES
    public UserObject GetUserObj()
    {
        return userObj;
    }

    public bool IsInternetAvailableAndUserSignedIn()
    {
        // False for a guest even when a connection is available.
        return (isInternetAvailable && !userObj.IsGuest());
    }

    /// <summary>
    /// Clears the editor offline flag and reruns the connectivity test, which can then go on to
    /// validate a signed-in user.
    /// </summary>
    public void DebugEnableInternetAccess()
    {
        debugOffline = false;
        TestInternetConnection();
    }

    public void DebugDisableInternetAccess()
    {
        // Only clears the flag, and the loaded lists stay as they are.
        isInternetAvailable = false;
    }

    public void DebugSignIn()
    {
        Debug.Log(isInternetAvailable);
        // Switches to the first debug user. Validation runs only if a connectivity test has
        // already succeeded.
        userObj = debugUserObj;
        if(isInternetAvailable)
        {
            ValidateUser();
        }
    }

    public void DebugSignInDifferentUser()
    {
        // Alternates between the two debug users.
        if (userObj == debugUserObj)
        {
            userObj = debugUserObj2;
        }
        else
        {
            userObj = debugUserObj;
        }
        SignInDifferentUser();
    }

    public void SignInDifferentUser()
    {
        // Drops the previous user's server and friend levels by rebuilding from local storage
        // before the new user is validated.
        RefreshLevelLists();
        currLevelListName = USER_LEVEL_LIST_NAME;
        if (isInternetAvailable)
        {
            ValidateUser();
        }
    }

    public void SelectUserLevelsList()
    {
        currLevelListName = USER_LEVEL_LIST_NAME;
        this.currLevelList = completeUserLevelList;
    }

    public void LoadTopRatedList()
    {
        SetupSearchLoaderIfNecessary();
        // The list name changes at once, but currLevelList changes only when the search completes.
        // A pending or failed search therefore leaves the previous list showing under the new
        // name.
        currLevelListName = "Top Rated List";
        searchLoader.Load(URLBuilder.GetTopRatedLevelsURL());
        Debug.Log("Load Top Rated");
    }

    public void LoadNewestList()
    {
        SetupSearchLoaderIfNecessary();
        currLevelListName = "Newest List";
        searchLoader.Load(URLBuilder.GetNewestLevelsURL());
    }

    public void SearchForList(string searchText)
    {
        SetupSearchLoaderIfNecessary();
        currLevelListName = "Search List";
        searchLoader.Load(URLBuilder.GetSearchLevelsURL(searchText));
    }

    public void LoadPrevPlayed()
    {
        currLevelListName = "Prev. Played List";
        // currLevelList becomes the same List instance, so later additions to prevPlayedLevelList
        // appear in it directly.
        currLevelList = prevPlayedLevelList;
    }

    private void SetupSearchLoaderIfNecessary()
    {
        // One shared loader serves the top rated, newest and search requests, and all of their
        // results arrive in SearchComplete.
        if(searchLoader == null)
        {
            searchLoader = gameObject.AddComponent<URLLoader>();
            searchLoader.Complete += SearchComplete;
            searchLoader.Error += SearchFailed;
        }
    }

    private void SearchComplete(URLLoader sender)
    {
        // Results are tagged with the friend user id. Any result whose Id matches a master-list
        // level then takes that level's user id and data, so the user's own or locally edited
        // version is shown.
        currLevelList = CustomParser.GetLevelsFromXML(sender.Download.text, UserObject.RANDOM_FRIEND_USER_ID);
        foreach (LevelObject level in currLevelList)
        {
            foreach (LevelObject localLevel in completeUserLevelList)
            {
                if (level.Id == localLevel.Id)
                {
                    level.UserIDOverride(localLevel.UserID);
                    level.SetDataFromServerOrLocal(localLevel.Data);
                }
            }
        }
        // The selection moves to the first result, and an empty result keeps the previous
        // selection.
        if(currLevelList != null && currLevelList.Count > 0)
        {
            selectedLevel = currLevelList[0];
        }
        Debug.Log("Search Complete");
    }

    private void SearchFailed(URLLoader sender)
    {
        Debug.Log("Search Failed - Most likely internet connection failure");
    }

    public bool UserLevelsContainName(string levelName)
    {
        if (completeUserLevelList == null)
        {
            return false;
        }

        foreach (LevelObject level in completeUserLevelList)
        {
            // Ordinal and case-insensitive, so "My Level" matches "my level".
            if (level.Name.Equals(levelName, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    //EDITING ROUTINES
    public string EditName { 
        set{ 
            // Each edit setter skips an unchanged value, swaps selectedLevel for a local copy when
            // it is a submitted level, then sets the field and saves only that field.
            // selectedLevel must not be null.
            if(selectedLevel.Name != value && CanEditLevel(selectedLevel)){
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.Name = value;
                localStorage.SaveLevelName(selectedLevel);
            }
        }
    }
    
    public string EditShortDescription { 
        set{ 
            if(selectedLevel.ShortDescription != value && CanEditLevel(selectedLevel)){
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.ShortDescription = value;
                localStorage.SaveLevelShortDescription(selectedLevel);
            }
        }
    }

    public string EditData { 
        set{ 
            if(selectedLevel.Data != value && CanEditLevel(selectedLevel)){
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.Data = value;
                localStorage.SaveLevelData(selectedLevel);
            }
        }
    }
    
    public string EditMedalBronzeCargo { 
        // Medal indices are bronze 0, silver 1, gold 2, green card 3 and smuggler's run 4, so
        // Medals needs at least five entries for all of these setters.
        set{ EditMedalCargoByMedalIndex(value, 0); }
    }

    public string EditMedalBronzeTime { 
        set{ EditMedalTimeByMedalIndex(value, 0); }
    }
    
    public string EditMedalSilverCargo { 
        set{ EditMedalCargoByMedalIndex(value, 1); }
    }

    public string EditMedalSilverTime { 
        set{ EditMedalTimeByMedalIndex(value, 1); }
    }
    
    public string EditMedalGoldCargo { 
        set{ EditMedalCargoByMedalIndex(value, 2); }
    }

    public string EditMedalGoldTime { 
        set{ EditMedalTimeByMedalIndex(value, 2); }
    }
    
    public string EditMedalGreenCardCargo { 
        set{ EditMedalCargoByMedalIndex(value, 3); }
    }

    public string EditMedalGreenCardTime { 
        set{ EditMedalTimeByMedalIndex(value, 3); }
    }
    
    public string EditMedalSmugglersRunCargo { 
        set{ EditMedalCargoByMedalIndex(value, 4); }
    }

    public string EditMedalSmugglersRunTime { 
        set{ EditMedalTimeByMedalIndex(value, 4); }
    }

    private void EditMedalTimeByMedalIndex(string value, int medalIndex)
    {
        // First compares the text form of the stored time with the input. Empty input counts as 0,
        // and input that does not parse is ignored. For example, with a stored 30, the input "030"
        // passes the text check but parses to 30 and saves nothing, while "" becomes 0 and is
        // saved.
        if(string.Empty + selectedLevel.Medals[medalIndex].Time != value){
            if(value==string.Empty){
                value="0";
            }
            int newTime;
            if(int.TryParse(value, out newTime) && selectedLevel.Medals[medalIndex].Time != newTime && CanEditLevel(selectedLevel)){
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.Medals[medalIndex].Time = newTime;
                localStorage.SaveMedals(selectedLevel);
            }
        }
    }

    private void EditMedalCargoByMedalIndex(string value, int medalIndex)
    {
        // Follows the same rules as the time editor, applied to cargo.
        if(string.Empty + selectedLevel.Medals[medalIndex].Cargo != value){
            if(value==string.Empty){
                value="0";
            }
            int newCargo;
            if(int.TryParse(value, out newCargo) && selectedLevel.Medals[medalIndex].Cargo != newCargo && CanEditLevel(selectedLevel)){
                selectedLevel = CreateLocalCopyIfRequired(selectedLevel);
                selectedLevel.Medals[medalIndex].Cargo = newCargo;
                localStorage.SaveMedals(selectedLevel);
            }
        }
    }
}
