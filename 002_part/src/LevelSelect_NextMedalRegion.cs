/*
 * Drives the level-select panel that shows a medal image, its name and its time and cargo
 * requirements, either for the next medal to earn or for one the player picks. CalculateNextMedal
 * must run before HandleNextMedal, because it fills the cached index, name and requirements that
 * HandleNextMedal shows, while ShowMedalData reads requirements straight from the level and moves
 * the trophy case selector. Name tables follow Options.SnuggleEnabled, and SnuggleSwitchHandler
 * swaps them and rewrites the label when that setting changes. Two coroutines delay the next-medal
 * display and show, then optionally fade, an earned-medal message.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelSelect_NextMedalRegion : MonoBehaviour
{
    #region Enum

    /// <summary>
    /// Values 0 to 4 line up with the five entries of each name table and with the medal indices
    /// passed to the material arrays and GetMedalWithID. NextMedal is 5, one past the end of the
    /// name tables, and it means no single medal is picked.
    /// </summary>
    public enum ShownMedal
    {
        Bronze, Silver, Gold, Visa, SmugglersRun, NextMedal
    }

    #endregion

    #region Constants

    /// <summary>
    /// Each table holds five names in ShownMedal order. The default and snuggle tables differ only
    /// in their last two entries.
    /// </summary>
    static string[] defaultMedalNames = new string[]{"Bronze Medal", "Silver Medal", "Gold Medal", "Visa Card", "Smuggler's Run"};
    static string[] defaultNextMedalNames = new string[]{"Bronze", "Silver", "Gold", "Visa", "Smuggler's Run"};

    static string[] snuggleMedalNames = new string[]{"Bronze Medal", "Silver Medal", "Gold Medal", "Ark Medal", "Speed Run"};
    static string[] snuggleNextMedalNames = new string[]{"Bronze", "Silver", "Gold", "Ark", "Speed Run"};

    /// <summary>
    /// SnuggleSwitchHandler looks for this prefix to tell whether the label currently shows a next
    /// medal, so every next-medal label built here must start with it.
    /// </summary>
    static string nextMedalPrefix = "Next medal: ";

    #endregion

    #region Members

    private Renderer[] renderers;
    /// <summary>
    /// Set by CalculateNextMedal to 0 through 4, or to -1 once every medal on the level is earned.
    /// HandleNextMedal and SnuggleSwitchHandler both branch on -1.
    /// </summary>
    private int nextMedalIdx = -1;
    /// <summary>
    /// The text shown after the prefix. It is rebuilt from the active table in CalculateNextMedal
    /// and again in SnuggleSwitchHandler.
    /// </summary>
    private string nextMedalName = string.Empty;
    private string[] nextMedalNames = defaultNextMedalNames;
    private string[] medalNames = defaultMedalNames;

    // needed for animation
    private Vector3 originalNextMedalScale =  new Vector3(20, 1, 20);

    /// <summary>
    /// The medal the panel currently shows. ShowMedalData compares against it, so the punch
    /// animation and the selector move happen only on a change. HandleNextMedal resets it to
    /// NextMedal.
    /// </summary>
    [HideInInspector]
    public ShownMedal shownMedal;

    /// <summary>
    /// Receives ShowMedalSelector and HideMedalSelector calls whenever shownMedal changes.
    /// </summary>
    public LevelSelect_TrophyCase trophyCase;

    public GameObject regionParent;

    private int nextMedalTimeRequirement;
    private int nextMedalCargoRequirement;
    private float timeOfAnimationStart = 0f;

    // the nexgt medal content -- time, cargo
    public TextMesh cargoRequirementText;
    public TextMesh timeRequirementText;
    public Renderer infinityRenderer;

    public Material tutorialMedalMaterial;
    public Renderer nextMedalRenderer;
    public TextMesh nextMedalText;
    public TextMesh medalEarnedText;
    public GameObject nextMedalRegionWords;

    //Material for Snuggle Version
    public Material visaCardMaterial;
    /// <summary>
    /// SnuggleSwitchHandler swaps between visaCardMaterial and this one when the setting flips
    /// while a Visa medal is displayed.
    /// </summary>
    public Material visaCardSnuggleMaterial;

    public Material desertLevelPreviewMat;
    public Material undergroundLevelPreviewMat;
    public Material forestLevelPreviewMat;

    public Renderer tutorialNextMedalDescriptionRenderer;

    #endregion

    #region Awake

    void Awake()
    {
        // The list is collected once here. Hide and ShowCustomLevelType switch off exactly these
        // renderers.
        renderers = GetComponentsInChildren<Renderer>();
        medalNames = Options.SnuggleEnabled ? snuggleMedalNames : defaultMedalNames;
        nextMedalNames = Options.SnuggleEnabled ? snuggleNextMedalNames : defaultNextMedalNames;
    }

    #endregion

    #region Start
    void Start()
    {
        // PersistentGameController.singleton must exist by Start. The matching unsubscribe is in
        // OnDestroy.
        PersistentGameController.singleton.SnuggleEvent += SnuggleSwitchHandler;
    }
    #endregion

    #region OnDestroy
    void OnDestroy()
    {
        // Unity's overloaded == treats a destroyed controller as null, so the unsubscribe is
        // skipped when the controller is already gone during teardown.
        if (PersistentGameController.singleton != null)
        {
            PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
        }
    }
    #endregion

    #region SnuggleSwitchHandler
    void SnuggleSwitchHandler()
    {
        // Both checks run against the old tables, before the swap, because the label was built
        // from them. Example: with Gold (2) shown and the label reading "Gold Medal", medalShown
        // is true. With NextMedal (5), i is out of range, so the && stops before indexing.
        int i = (int)shownMedal;
        var medalShown = (i > -1 && i < medalNames.Length && nextMedalText.text == medalNames[(int)shownMedal]);
        var nextMedalShown = (nextMedalText.text.StartsWith(nextMedalPrefix) && nextMedalIdx != -1);

        medalNames = Options.SnuggleEnabled ? snuggleMedalNames : defaultMedalNames;
        nextMedalNames = Options.SnuggleEnabled ? snuggleNextMedalNames : defaultNextMedalNames;

        // The cached name is re-read from the new table, so a next-medal label switches between,
        // for example, "Visa" and "Ark".
        if (nextMedalIdx != -1)
        {
            nextMedalName = nextMedalNames[nextMedalIdx];
        }

        if (medalShown)
        {
            nextMedalText.text = medalNames[(int)shownMedal];
        }
        else if (nextMedalShown)
        {
            nextMedalText.text = nextMedalPrefix + nextMedalName;
        }

        // Only the two Visa materials are exchanged. Any other medal material on the renderer
        // stays as it is.
        if (nextMedalRenderer.sharedMaterial == visaCardMaterial && Options.SnuggleEnabled)
        {
            nextMedalRenderer.sharedMaterial = visaCardSnuggleMaterial;
        }
        else if (nextMedalRenderer.sharedMaterial == visaCardSnuggleMaterial && !Options.SnuggleEnabled)
        {
            nextMedalRenderer.sharedMaterial = visaCardMaterial;
        }
    }
    #endregion

    #region ShowCustomLevelType

    /// <summary>
    /// Maps the three known level types to a preview material and a label. Any other type falls to
    /// default and keeps a null material and an empty label. Every renderer is then switched off
    /// before the medal renderer and its text come back on.
    /// </summary>
    public void ShowCustomLevelType(
            LevelObject.LevelTypes levelType)
    {
        Material renderTextureMaterial = null;
        string levelTypeDescription = string.Empty;
        switch (levelType)
        {
            case LevelObject.LevelTypes.desert:
                {
                    renderTextureMaterial = desertLevelPreviewMat;
                    levelTypeDescription = "Desert";
                    break;
                }
            case LevelObject.LevelTypes.underground:
                {
                    renderTextureMaterial = undergroundLevelPreviewMat;
                    levelTypeDescription = "Underground";
                    break;
                }
            case LevelObject.LevelTypes.forest:
                {
                    renderTextureMaterial = forestLevelPreviewMat;
                    levelTypeDescription = "Forest";
                    break;
                }
            default:
                { break; }
        }

        // turn off all meshes
        foreach (Renderer r in renderers)
            r.enabled = false;

        // turn on certain text meshes
        nextMedalRenderer.enabled = true;

        // show the medalnext medal
        nextMedalRenderer.sharedMaterial = renderTextureMaterial;

        // display message next cargo
        nextMedalText.renderer.enabled = true;
        nextMedalText.text = levelTypeDescription;
    }

    #endregion

    #region HandleNextMedal
    public void HandleNextMedal(
            string selectedLevelName)
    {
        // set shown medal, hide selector
        shownMedal = ShownMedal.NextMedal;
        // The selector is hidden here because shownMedal has just been reset to NextMedal, which
        // matches no single slot in the case.
        trophyCase.HideMedalSelector();

        // show tutorial medal
        if (selectedLevelName == "Tutorial")
        {
            // show the tutorial medal
            nextMedalRenderer.enabled = true;
            // The tutorial uses its own medal material and has no requirements, so the word
            // labels, both requirement texts and the infinity mark are all hidden.
            nextMedalRenderer.sharedMaterial = tutorialMedalMaterial;

            // hide the next medal words
            Renderer[] allRendereres = nextMedalRegionWords.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in allRendereres)
            {
                r.enabled = false;
            }


            // hide the requirements text
            timeRequirementText.renderer.enabled = false;
            cargoRequirementText.renderer.enabled = false;
            infinityRenderer.enabled = false;

            // The level counts as completed only when the stored value is 1. A missing key reads
            // as 0 and shows the "Complete the Tutorial" prompt.
            if (PlayerPrefs.GetInt(PrefKeys.tutorialCompleted, 0) == 1)
            {
                // dont show next medal description
                tutorialNextMedalDescriptionRenderer.enabled = false;

                nextMedalText.text = "Tutorial completed!";
            }
            else
            {
                tutorialNextMedalDescriptionRenderer.enabled = true;
                tutorialNextMedalDescriptionRenderer.GetComponent<TextMesh>().text = "Complete the Tutorial";
                nextMedalText.text = nextMedalPrefix + "Tutorial";
            }
        }
        // show free/full name of next medal
        else if (LevelSelect.singleton.IsMyBuckets ||
                 selectedLevelName == "Only In Full Version!")
        {
            // hide the next medal words
            Renderer[] allRendereres = nextMedalRegionWords.GetComponentsInChildren<Renderer>();
            // When LevelSelect.singleton.IsMyBuckets is set, or the entry is the full-version
            // placeholder, everything in the region is hidden, including the medal itself.
            foreach (Renderer r in allRendereres)
            {
                r.enabled = false;
            }

            // hide the next medal
            nextMedalRenderer.enabled = false;

            // hide the requirements text
            timeRequirementText.renderer.enabled = false;
            cargoRequirementText.renderer.enabled = false;
            infinityRenderer.enabled = false;

            // show custom text
            nextMedalText.text = string.Empty;
        }
        else
        {
            // show the next medal, requirements text
            nextMedalRenderer.enabled = true;
            tutorialNextMedalDescriptionRenderer.enabled = false;

            // These values come from CalculateNextMedal, so it must already have run for the
            // selected level. Otherwise the previous level's requirements appear.
            if (nextMedalIdx != -1)
            {
                Renderer[] allRendereres = nextMedalRegionWords.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in allRendereres)
                {
                    r.enabled = true;
                }
                timeRequirementText.renderer.enabled = true;
                cargoRequirementText.renderer.enabled = true;

                cargoRequirementText.text = nextMedalCargoRequirement.ToString();

                // A time requirement of int.MaxValue is drawn as the infinity mark instead of a
                // number.
                if (nextMedalTimeRequirement == int.MaxValue)
                {
                    infinityRenderer.enabled = true;
                    timeRequirementText.renderer.enabled = false;
                }
                else
                {
                    infinityRenderer.enabled = false;
                    timeRequirementText.renderer.enabled = true;
                    timeRequirementText.text = nextMedalTimeRequirement.ToString();
                }

                // show the next medal
                nextMedalRenderer.sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[nextMedalIdx];

                // show the name
                nextMedalText.text = nextMedalPrefix + nextMedalName;
                // nextMedalNames[4] is the last name in whichever table is active, so the smaller
                // scale applies in both modes. Every other name resets the scale to one, because
                // this text object is reused across medals.
                if (nextMedalName == nextMedalNames[4])
                {
                    // workaround - trying to 'indent' this word for phrasing puposes
                    nextMedalText.transform.localScale = new Vector3(.8f, .8f, .8f);

                }
                else
                {
                    nextMedalText.transform.localScale = Vector3.one;
                }
            }
            else
            {
                // set to last medal (even though its not used)
                nextMedalRenderer.sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[5];

                // show custom text
                nextMedalText.text = "All medals obtained!";

                Renderer[] allRendereres = nextMedalRegionWords.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in allRendereres)
                {
                    r.enabled = false;
                }
                timeRequirementText.renderer.enabled = false;
                cargoRequirementText.renderer.enabled = false;
                infinityRenderer.enabled = false;
            }
        }
    }

    #endregion

    #region ShowMedalData

    /// <summary>
    /// Shows a picked medal's material, name and requirements read from the level, unlike
    /// HandleNextMedal, which shows cached values. medalIdx must be 0 to 4 because it indexes the
    /// five-entry name table.
    /// </summary>
    public void ShowMedalData(
            int medalIdx,
            LevelScore selectedLevelScore,
            LevelObject levelObj)
    {
        int timeVal = 0;
        int cargoVal = 0;

        // show the next medal
        Renderer[] allRendereres = nextMedalRegionWords.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in allRendereres)
        {
            r.enabled = true;
        }

        // The cast result is kept for the change check below, which decides whether to animate and
        // move the selector.
        ShownMedal localMedalEnumValue = (ShownMedal)medalIdx;

        // show the next medal
        nextMedalRenderer.sharedMaterial = LevelSelect.singleton.earnedMedalMaterials[medalIdx];

        // show word label
        nextMedalText.text = medalNames[medalIdx];

        // show req text
        MedalObject medal = levelObj.GetMedalWithID(medalIdx);
        timeVal = medal.Time;
        cargoVal = medal.Cargo;

        // center nextMedalText
        nextMedalText.transform.localScale = Vector3.one;

        if (timeVal == int.MaxValue)
        {
            infinityRenderer.enabled = true;
            timeRequirementText.renderer.enabled = false;
        }
        else
        {
            infinityRenderer.enabled = false;
            timeRequirementText.renderer.enabled = true;
            timeRequirementText.text = timeVal.ToString();
        }

        cargoRequirementText.renderer.enabled = true;
        cargoRequirementText.text = cargoVal.ToString();

        // Clicking the same medal again skips this block. On a change, any running tween is
        // stopped and the scale is reset to the stored original before the punch. Without that,
        // repeated clicks would start a new punch from a partly scaled size.
        if (localMedalEnumValue != shownMedal)
        {
            // stop the renderer from performing any active actions before showing another one
            iTween.Stop(nextMedalRenderer.gameObject);
            // The punch adds up to 15 on x and z over half a second and settles back to this (20,
            // 1, 20) scale.
            nextMedalRenderer.transform.localScale = originalNextMedalScale;
            iTween.PunchScale(nextMedalRenderer.gameObject,
                              iTween.Hash("x", 15,
                                          "z", 15,
                                          "time", .5f));

            // update the medal selector in the case
            this.shownMedal = localMedalEnumValue;
            trophyCase.ShowMedalSelector(shownMedal);
        }
    }

    #endregion

    #region CalculateNextMedal

    /// <summary>
    /// medalsCompleted values 0, 1 and 2 map directly to Bronze, Silver and Gold. At 3 or more,
    /// Visa comes next, then smuggler's run once Visa is earned, then -1 when both are earned.
    /// Example: a count of 3 with visa 1 and smugglers 0 gives 4. A smuggler's run earned without
    /// the Visa card gives 3.
    /// </summary>
    public void CalculateNextMedal(
            LevelScore selectedLevelScore,
            LevelObject levelObj)
    {
        // set the next medal to them same as bronze
        nextMedalIdx = 0;

        if (selectedLevelScore.medalsCompleted < 3)
        {
            nextMedalIdx = selectedLevelScore.medalsCompleted;
        }
        else
        {
            // check if visa card earned
            if (selectedLevelScore.visaCardAchieved == 1 &&
                    selectedLevelScore.smugglersRunAchieved == 1)
            {
                // no more presents!
                nextMedalIdx = -1;
            }
            else if (selectedLevelScore.visaCardAchieved == 1)
            {
                // set next present to smugglers run
                nextMedalIdx = 4;
            }
            else
            {
                // set next present to visa card
                nextMedalIdx = 3;
            }
        }

        // update next medal requirement values
        nextMedalTimeRequirement = 0;
        // Reset first, so a fully earned level leaves zero requirements and the first name instead
        // of the previous level's values.
        nextMedalCargoRequirement = 0;
        nextMedalName = nextMedalNames[0];

        if (nextMedalIdx != -1)
        {
            MedalObject medalObj = levelObj.GetMedalWithID(nextMedalIdx);
            nextMedalTimeRequirement = medalObj.Time;
            nextMedalCargoRequirement = medalObj.Cargo;
            nextMedalName = nextMedalNames[nextMedalIdx];
        }
    }

    #endregion

    #region Hide
    public void Hide()
    {
        // turn off all meshes
        foreach (Renderer r in renderers)
        {
            r.enabled = false;
        }
    }
    #endregion

    #region DelayedShowNextMedalText

    /// <summary>
    /// Started as a coroutine. After the wait it turns the label on and rebuilds the whole
    /// next-medal display from the cached values.
    /// </summary>
    public IEnumerator DelayedShowNextMedalText(
            float time,
            string selectedLevelName)
    {
        yield return new WaitForSeconds(time);
        nextMedalText.renderer.enabled = true;
        HandleNextMedal(selectedLevelName);
    }
    #endregion

    #region DelayedShowMedalEarnedText

    public IEnumerator DelayedShowMedalEarnedText(
            string text,
            float initialDelay,
            bool fade,
            float fullAlphaDelay,
            float fadeDelay)
    {
        yield return new WaitForSeconds(initialDelay);
		medalEarnedText.renderer.enabled = true;
        medalEarnedText.text = text;

        // renderer.material gives this renderer its own material instance, so changing alpha here
        // leaves other objects sharing the source material untouched.
        Material mat = medalEarnedText.renderer.material;
        Color c = mat.color;
        // Alpha is forced to 1 so a message shown after an earlier fade starts fully visible.
        c.a = 1f;
        mat.color = c;

        // Without a fade, the text stays on until Hide or another call turns it off.
        if (!fade)
        {
            yield break;
        }

        yield return new WaitForSeconds(fullAlphaDelay);

        // The wait that follows lasts as long as the fade, so the renderer is switched off only
        // after the text has reached zero alpha.
        iTween.FadeTo(medalEarnedText.gameObject, 0, fadeDelay);

        yield return new WaitForSeconds(fadeDelay);
        medalEarnedText.renderer.enabled = false;

        // reset the alpha
        c.a = 1;
        // c still holds alpha 1, so restoring it after hiding leaves the next message visible when
        // it is enabled.
        medalEarnedText.renderer.material.color = c;
    }
    #endregion
}
