/*
 * Shows the trophy case's five medal slots for the selected level, choosing earned or unearned
 * materials from LevelSelect.singleton according to a LevelScore. It places a selector over one
 * slot when LevelSelect_NextMedalRegion picks a medal. Start subscribes to the snuggle event,
 * records each medal's starting position and finds the child named medalSelector, so the selector
 * methods need Start to have run. HideAchievedMedals hides slots newly earned between two scores,
 * and ShowMedals turns every slot back on with the matching material.
 */
using UnityEngine;

public class LevelSelect_TrophyCase : MonoBehaviour
{
    // medal starting positions
    public Renderer[] earnedMedalRenderers;//Size - bronze, silver, gold, visa, smugglers
    [HideInInspector]
    public Vector3[] earnedMedalStartingPositions;

    public Renderer[] trophyShadowRenderers;//size - bronze, silver, gold, Visa, smugglers
    public Renderer tutorialMedalRenderer;
    public Renderer tutorialShadowRenderer;
    private Renderer medalSelectorRenderer;
    public Material medalSelectorCircleMat;
    public Material medalSelectorRectMat;
    public Renderer trophyCaseLabelRenderer;

    void Start()
    {
        PersistentGameController.singleton.SnuggleEvent += SnuggleSwitchHandler;
        // Called directly once, so slot 3 matches the current setting before any switch event
        // fires.
        SnuggleSwitchHandler();

        earnedMedalStartingPositions = new Vector3[earnedMedalRenderers.Length];
        for (int i = 0; i < earnedMedalRenderers.Length; i++)
        {
            earnedMedalStartingPositions[i] = earnedMedalRenderers[i].transform.position;
        }

        // Found by name, so a child called medalSelector with a renderer must exist, or this line
        // throws.
        medalSelectorRenderer = transform.FindChild("medalSelector").renderer;
    }

    void OnDestroy()
    {
        if (PersistentGameController.singleton != null)
        {
            PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
        }
    }

    public void SnuggleSwitchHandler()
    {
        // The saved score for the selected level is parsed again on every call, so slot 3 reflects
        // the stored Visa flag rather than any score held by a caller. A missing key yields
        // string.Empty.
        string medalComparisonInfo = PlayerPrefs.GetString(PrefKeys.levelPrefPrefix + LevelSelect.singleton.SelectedLevelName, string.Empty);
        LevelScore currentLevelScore = new LevelScore(medalComparisonInfo);
        int visaCardAchieved = currentLevelScore.visaCardAchieved;

        // Four materials are in play, earned and unearned, each in a snuggle and an original form.
        // Only slot 3 is changed.
        if (Options.SnuggleEnabled)
        {
            if (visaCardAchieved == 1)
            {
                earnedMedalRenderers[3].material = LevelSelect.singleton.visaMedalSnuggle;
            }
            else
            {
                earnedMedalRenderers[3].material = LevelSelect.singleton.visaMedalUnearnedSnuggle;
            }
        }
        else
        {
            if (visaCardAchieved == 1)
            {
                earnedMedalRenderers[3].material = LevelSelect.singleton.visaMedalOriginal;
            }
            else
            {
                earnedMedalRenderers[3].material = LevelSelect.singleton.visaMedalUnearnedOriginal;
            }
        }
    }
	#region HideAchievedMedals
	
	/// <summary>
	/// Compares the score from before play with the current one and, for each medal gained in
	/// between, sets its earned material and hides its slot. Example: a starting medalsCompleted of
	/// 1 and a selected count of 3 hide slots 1 and 2 but leave slot 0. The Visa and smuggler's run
	/// slots react only to a flag moving from 0 to 1.
	/// </summary>
	public void HideAchievedMedals(
		LevelScore startingLevelScore,
		LevelScore selectedLevelScore)
	{
        if (startingLevelScore.medalsCompleted <= 0 && selectedLevelScore.medalsCompleted > 0)
        {
            earnedMedalRenderers[0].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[0];
            earnedMedalRenderers[0].enabled = false;
        }
        if (startingLevelScore.medalsCompleted <= 1 && selectedLevelScore.medalsCompleted > 1)
        {
            earnedMedalRenderers[1].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[1];
            earnedMedalRenderers[1].enabled = false;
        }
        if (startingLevelScore.medalsCompleted <= 2 && selectedLevelScore.medalsCompleted > 2)
        {
            earnedMedalRenderers[2].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[2];
            earnedMedalRenderers[2].enabled = false;
        }

        // this is our saving device to make sure a medal only shows once
        if (startingLevelScore.visaCardAchieved == 0 && selectedLevelScore.visaCardAchieved == 1)
        {
            earnedMedalRenderers[3].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[3];
            earnedMedalRenderers[3].enabled = false;
        }
        
        if(startingLevelScore.smugglersRunAchieved == 0 && selectedLevelScore.smugglersRunAchieved == 1)
        {
			earnedMedalRenderers[4].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[4];
			earnedMedalRenderers[4].enabled = false;
		}
	}
	
	#endregion
	
	#region ShowMedals
	
	/// <summary>
	/// Slots 0 to 2 follow medalsCompleted as a count, so a count of 2 earns bronze and silver.
	/// Slots 3 and 4 count as earned only when their flag is exactly 1.
	/// </summary>
	public void ShowMedals(LevelScore selectedLevelScore)
	{
		// show earned medals
        foreach (Renderer r in earnedMedalRenderers)
		    r.enabled = true;
		
		// show medal texture
		if(selectedLevelScore.medalsCompleted > 0)
			earnedMedalRenderers[0].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[0];
		else
			earnedMedalRenderers[0].sharedMaterial = LevelSelect.singleton.unearnedMedalMaterials[0];
		
		if(selectedLevelScore.medalsCompleted > 1)
			earnedMedalRenderers[1].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[1];
		else
			earnedMedalRenderers[1].sharedMaterial = LevelSelect.singleton.unearnedMedalMaterials[1];
		
		if(selectedLevelScore.medalsCompleted > 2)
			earnedMedalRenderers[2].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[2];
		else
			earnedMedalRenderers[2].sharedMaterial = LevelSelect.singleton.unearnedMedalMaterials[2];
		
		if(selectedLevelScore.visaCardAchieved == 1)
			earnedMedalRenderers[3].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[3];
		else
			earnedMedalRenderers[3].sharedMaterial = LevelSelect.singleton.unearnedMedalMaterials[3];
		
		if(selectedLevelScore.smugglersRunAchieved == 1)
			earnedMedalRenderers[4].sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[4];
		else
			earnedMedalRenderers[4].sharedMaterial = LevelSelect.singleton.unearnedMedalMaterials[4];
		

        // hide tutorial
        tutorialMedalRenderer.enabled = false;
        // The shadows come on together with the slots, while the tutorial medal stays off.
        foreach (Renderer r in trophyShadowRenderers)
        {
            r.enabled = true;
        }

	}
	
	#endregion
    
    #region ShowMedalSelector
    /// <summary>
    /// The three round medals get the circle material, and Visa and smuggler's run get the
    /// rectangle. NextMedal matches no branch and leaves the parent transform null, so callers must
    /// pass one of the five medal values.
    /// </summary>
    public void ShowMedalSelector(LevelSelect_NextMedalRegion.ShownMedal shownMedal)
    {
        // have to show it now
        medalSelectorRenderer.enabled = true;
        
        // set material
        Material selectorMat = null;
        Transform medalSelectorParentTransform = null;
        
        if(shownMedal == LevelSelect_NextMedalRegion.ShownMedal.Bronze)
        {
            selectorMat = medalSelectorCircleMat;
            medalSelectorParentTransform = earnedMedalRenderers[0].transform;
        }
        else if(shownMedal == LevelSelect_NextMedalRegion.ShownMedal.Silver)
        {
            selectorMat = medalSelectorCircleMat;
            medalSelectorParentTransform = earnedMedalRenderers[1].transform;
        }
        else if(shownMedal == LevelSelect_NextMedalRegion.ShownMedal.Gold)
        {
            selectorMat = medalSelectorCircleMat;
			medalSelectorParentTransform = earnedMedalRenderers[2].transform;
		}
        else if(shownMedal == LevelSelect_NextMedalRegion.ShownMedal.Visa)
        {
            selectorMat = medalSelectorRectMat;
            medalSelectorParentTransform = earnedMedalRenderers[3].transform;
        }
        else if(shownMedal == LevelSelect_NextMedalRegion.ShownMedal.SmugglersRun)
        {
            selectorMat = medalSelectorRectMat;
            medalSelectorParentTransform = earnedMedalRenderers[4].transform;
        }
        
        // update material
        medalSelectorRenderer.sharedMaterial = selectorMat;

        // update position
        Vector3 pos = medalSelectorRenderer.transform.position;
        // The axes that follow the medal depend on the scene: x and y in the main menu, z and y in
        // a game level. The remaining axis keeps the selector's own value, and in any other scene
        // the position is left unchanged.
        if(Utilities.IsMainMenu)
        {
            pos.x = medalSelectorParentTransform.position.x;
            pos.y = medalSelectorParentTransform.position.y;
        }
        else if(Utilities.IsGameLevel)
        {
            pos.z = medalSelectorParentTransform.position.z;
            pos.y = medalSelectorParentTransform.position.y;
        }
        medalSelectorRenderer.transform.position = pos;
    }
    #endregion
    
    #region HideMedalSelector
    public void HideMedalSelector()
    {
        // never show it
        medalSelectorRenderer.enabled = false;
    }
    #endregion
    
    #region Hide
    /// <summary>
    /// Only the label, the shadows and the medal slots go off here. The tutorial medal and the
    /// selector keep their current state.
    /// </summary>
    public void Hide()
    {
        trophyCaseLabelRenderer.enabled = false;
        
        // set renderers to void
        foreach (Renderer r in trophyShadowRenderers)
        {
            r.enabled = false;
        }
        foreach (Renderer r in earnedMedalRenderers)
        {
            r.enabled = false;
        }
    }
    #endregion
}
