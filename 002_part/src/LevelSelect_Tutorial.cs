/*
 * Runs the level select tutorial as a chain of coroutines over serialized steps. Start hides the
 * level list, turns off GUI input and fades the overlay in, then launches the first step. Each
 * step fades out the previous step's text and arrow and can reverse the owlbert pop-in. It skips
 * itself when it is not meant for this platform or needs Game Center, otherwise pops in,
 * highlights an area and fades its texts in one by one. Update bobs the arrow and starts the next
 * step on a tap once a step is done. EndTutorial restores input, fades the overlay out and records
 * completion.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LevelSelect_TutorialStep
{
    /// <summary>
    /// A null or empty array means the step runs everywhere; otherwise it needs the current
    /// platform or a Platform.All entry.
    /// </summary>
    public Platform[] platforms;
    public AnimationClip owlbertPopIn;
    public bool popIn = false;
    public bool popOut = false;

    public TextMesh[] textMeshes;
    /// <summary>
    /// Seconds to wait after each text fades in, matched index by index with textMeshes, so it
    /// needs at least as many entries.
    /// </summary>
    public float[] textDelays;
    public HighlightType highlightType;
    /// <summary>
    /// Its world bounds become the highlight area; when null, a zero-size box at the origin is
    /// passed instead.
    /// </summary>
    public BoxCollider colliderForBounds;

    public bool showArrow;
    /// <summary>
    /// The arrow appears after the text at this index, so 0 shows it after the first text.
    /// </summary>
    public int showArrowIdx;
    public Vector3 arrowLocalPosition;
    public Vector3 arrowLocalEulerAngles;
    /// <summary>
    /// Local direction along which Update bobs the arrow back and forth.
    /// </summary>
    public Vector3 arrowMoveDirection;

    /// <summary>
    /// The step runs only when Game Center is available and jumps to a set level first; without
    /// Game Center it is skipped.
    /// </summary>
    public bool leaderboardStep;
    public bool changeToTrophyLevel;
}

public class LevelSelect_Tutorial : MonoBehaviour
{
    public LevelSelect_Overlay overlay;
    public LevelSelect_TutorialStep[] tutorialSteps;
    public Transform owlbertParentT;
    public Renderer owlbertRenderer;
    public Animation owlbertAnimation;
    public Renderer arrowRenderer;
    private Transform arrowT;
    private Vector3 arrowStartingPosition;
    private float arrowStartTime;
    /// <summary>
    /// The arrow swings this far to either side of its starting position.
    /// </summary>
    private float arrowMoveDistance = 0.4f;
    private Vector3 arrowMoveDirection = Vector3.zero;

    private bool tutorialInProgress = false;
    /// <summary>
    /// Index of the next step to play; once it passes the last step, DoTutorialStep ends the
    /// tutorial.
    /// </summary>
    private int tutorialStepIdx;
    /// <summary>
    /// True while a step runs; Update ignores taps until it clears, so steps never overlap.
    /// </summary>
    private bool tutorialStepInProgress = false;
    /// <summary>
    /// Step whose texts and arrow are faded out when the next one starts; cleared when a step is
    /// skipped so texts already destroyed are not faded again.
    /// </summary>
    private LevelSelect_TutorialStep lastPlayedStep;

    private float fadeTextDuration = 0.5f;

    public static LevelSelect_Tutorial singleton;

    void Awake()
    {
        singleton = this;

        arrowT = arrowRenderer.transform;
    }

    IEnumerator Start()
    {
        if (tutorialInProgress)
        {
            Debug.LogError("Tutorial is already in progress. Someone shouldn't be calling StartTutorial!");
            yield break;
        }

        tutorialInProgress = true;

        if (ObtaNoWebDetection.instance != null && (ObtaNoWebDetection.iphone != null))
        {
            ObtaNoWebDetection.instance.SendString("LSTutorial");
        }

        //turn off the play button's glow until after the tutorial is completed
        LevelSelect.singleton.playButtonGlowAnimation.Stop();

        LevelSelect.singleton.ToggleLevelList(false);
        // Stays off for the whole tutorial; EndTutorial turns it back on.
        GameGUIController.singleton.InputEnabled = false;

        LevelSelect.singleton.SetFadeAmount(0.4f);
        overlay.SetHighlightArea(HighlightType.None, new Bounds(Vector3.zero, Vector3.zero));

        owlbertRenderer.enabled = true;
        // Alpha grows by each frame's elapsed time, so the fade lasts about defaultAlpha seconds
        // (0.7 would take roughly 0.7 s); the loop stops before overshooting and the value is then
        // pinned exactly.
        float alpha = 0;
        overlay.SetAlpha(alpha);
        while (true)
        {
            alpha += Time.deltaTime;
            if (alpha > LevelSelect_Overlay.defaultAlpha)
                break;
            overlay.SetAlpha(alpha);
            yield return null;
        }
        overlay.SetAlpha(LevelSelect_Overlay.defaultAlpha);

        // The first step has to start here, because Update only advances on a tap when
        // tutorialStepIdx is not 0.
        StartCoroutine(DoTutorialStep());
    }

    IEnumerator EndTutorial()
    {
        tutorialInProgress = false;

        LevelSelect.singleton.ToggleLevelList(true);
        GameGUIController.singleton.InputEnabled = true;

        LevelSelect.singleton.SetFadeAmount(0f);
        owlbertRenderer.enabled = false;
        // Mirrors the fade in Start, taking about defaultAlpha seconds to reach zero.
        float alpha = LevelSelect_Overlay.defaultAlpha;
        while (true)
        {
            alpha -= Time.deltaTime;
            if (alpha < 0)
                break;
            overlay.SetAlpha(alpha);
            yield return null;
        }
        overlay.SetAlpha(0f);

        overlay.Hide();

        LevelSelect.singleton.playButtonGlowAnimation.Play();

        //mark the tutorial as completed
        PlayerPrefs.SetInt(PrefKeys.levelSelectTutorialShown, 1);

        if (ObtaNoWebDetection.instance != null && (ObtaNoWebDetection.iphone != null))
        {
            ObtaNoWebDetection.instance.SendString("LevelSelect");
        }
    }

    IEnumerator DoTutorialStep()
    {
        if (!tutorialInProgress)
            yield break;

        // Set before any yield, so a tap during this step's waits cannot make Update start a
        // second step.
        tutorialStepInProgress = true;

        //hide the previous arrow and fade out the previous text
        if (lastPlayedStep != null)
        {
            if (lastPlayedStep.showArrow)
                StartCoroutine(FadeRenderer(arrowRenderer, 1, 0, fadeTextDuration, true, false));
            // Texts are destroyed once faded out, because each step's meshes are shown only once.
            for (int i = 0; i < lastPlayedStep.textMeshes.Length; i++)
                StartCoroutine(FadeRenderer(lastPlayedStep.textMeshes[i].renderer, 1, 0, fadeTextDuration, false, true));

            //delay popping in until the last text has faded out
            yield return new WaitForSeconds(fadeTextDuration);

            // Plays the step's pop-in clip backwards from its end, then waits its full length so
            // any new pop-in starts afterwards.
            if (lastPlayedStep.popOut)
            {
                //play owlbert's last pop animation backwards
                AnimationState lastPopState = owlbertAnimation[lastPlayedStep.owlbertPopIn.name];
                lastPopState.speed = -1; //force it to play backwards
                lastPopState.normalizedTime = 1; //force it to start at the end of the animation
                owlbertAnimation.Play(lastPlayedStep.owlbertPopIn.name);
                yield return new WaitForSeconds(lastPlayedStep.owlbertPopIn.length);
            }
        }

        //this is where we check for the end of the tutorial
        if (tutorialStepIdx >= tutorialSteps.Length)
        {
            // Reached only after the previous step's fade, so its texts are gone before
            // EndTutorial fades the overlay.
            tutorialStepInProgress = false;
            StartCoroutine(EndTutorial());
            yield break;
        }

        LevelSelect_TutorialStep currentStep = tutorialSteps[tutorialStepIdx];

        // Switches the level list to a level picked by platform, with the web player getting a
        // different one.
        if (currentStep.changeToTrophyLevel)
            LevelSelect.singleton.FindAndChangeToLevel(Utilities.platform == Platform.WebPlayer ? "Land Of Twilight" : "See Me Rollin'");

        if (currentStep.platforms != null && currentStep.platforms.Length > 0)
        {
            //check to see if our current platform is the target
            bool platformFound = false;
            for (int i = 0; i < currentStep.platforms.Length; i++)
            {
                if (currentStep.platforms[i] == Utilities.platform || currentStep.platforms[i] == Platform.All)
                {
                    platformFound = true;
                    break;
                }
            }

            //if our target platform was not found, trigger the next tutorial step
            if (!platformFound)
            {
                // A skipped step shows nothing, so the index moves on and a fresh coroutine runs
                // the next step straight away.
                tutorialStepInProgress = false;
                tutorialStepIdx++;
                lastPlayedStep = null;
                StartCoroutine(DoTutorialStep());
                yield break;
            }
        }

        if (currentStep.leaderboardStep)
        {
            if (Options.GameCenterAvailable)
            {
                LevelSelect.singleton.FindAndChangeToLevel("In The Groove");
            }
            else
            {
                tutorialStepInProgress = false;
                tutorialStepIdx++;
                lastPlayedStep = null;
                StartCoroutine(DoTutorialStep());

                yield break;
            }
        }

        // Resets speed and time so the clip plays forwards from the start even after an earlier
        // reverse play.
        if (currentStep.popIn)
        {
            AnimationState popState = owlbertAnimation[currentStep.owlbertPopIn.name];
            popState.speed = 1; //force it to play forwards
            popState.normalizedTime = 0; //force it to start at the beginning of the animation
            owlbertAnimation.Play(currentStep.owlbertPopIn.name);
            yield return new WaitForSeconds(currentStep.owlbertPopIn.length);
        }

        //set overlay bounds
        Bounds bounds = currentStep.colliderForBounds == null ? new Bounds(Vector3.zero, Vector3.zero) : currentStep.colliderForBounds.bounds;
        // The highlight is set after the pop-in has finished, just before the texts appear.
        overlay.SetHighlightArea(currentStep.highlightType, bounds);

        //play through the delays and fade the text in
        for (int i = 0; i < currentStep.textMeshes.Length; i++)
        {
            // Each text fully fades in before the arrow check and its delay, so texts appear one
            // after another.
            yield return StartCoroutine(FadeRenderer(currentStep.textMeshes[i].renderer, 0, 1, fadeTextDuration, false, false));

            // The arrow appears after the text at showArrowIdx (index 1 means after the second
            // text). Because of the enabled check it starts only once per step; the previous
            // step's fade-out hides it again.
            if (currentStep.showArrow && !arrowRenderer.enabled && i >= currentStep.showArrowIdx)
            {
                arrowRenderer.enabled = true;
                arrowStartingPosition = currentStep.arrowLocalPosition;
                // Resets the bob phase, so the arrow starts at the low end of its swing.
                arrowStartTime = Time.time;
                arrowMoveDirection = currentStep.arrowMoveDirection;
                arrowT.localPosition = arrowStartingPosition;
                arrowT.localEulerAngles = currentStep.arrowLocalEulerAngles;
                StartCoroutine(FadeRenderer(arrowRenderer, 0, 1, fadeTextDuration, false, false));
            }

            // Waits out this text's delay, though a tap ends the wait early.
            yield return StartCoroutine(WaitForSecondsInterruptable(currentStep.textDelays[i]));
        }

        // Recorded only for steps that played fully, so the next step fades exactly these texts.
        lastPlayedStep = tutorialSteps[tutorialStepIdx];
        tutorialStepIdx++;

        tutorialStepInProgress = false; //this allows clicks to progress the tutorial
    }

    //this function will be interrupted if the user taps
    IEnumerator WaitForSecondsInterruptable(float delay)
    {
        // Checks once a frame; a click or any touch ends the wait early. A delay of zero or less
        // returns without waiting a frame.
        float endTime = Time.time + delay;
        while (Time.time < endTime)
        {
            if (Input.GetMouseButtonDown(0))
                break;

            //on iOS, we'll just check for any touches and consider that enough input to keep going
            if (ObtaNoWebDetection.iphone != null)
                if (ObtaNoWebDetection.iphone.touches.Length > 0)
                    break;

            yield return null;
        }
    }

    /// <summary>
    /// Fades a renderer's material alpha over a duration, then can hide the renderer or destroy its
    /// GameObject.
    /// </summary>
    IEnumerator FadeRenderer(Renderer rend, float startAlpha, float targetAlpha, float duration, bool hideOnComplete, bool destroyOnComplete)
    {
        rend.enabled = true;

        Material mat = rend.material;
        Color c = mat.color;
        float alpha = startAlpha;
        mat.color = c;

        float startTime = Time.time;

        while (true)
        {
            // Percentage runs from 0 to past 1 over the duration. Each frame the alpha moves that
            // fraction of the way from its last value to the target, and once the percentage
            // exceeds 1 Lerp clamps it onto the target. With a duration of 0.5, at 0.25 s the
            // alpha moves halfway.
            float percentage = (Time.time - startTime) / duration;
            alpha = Mathf.Lerp(alpha, targetAlpha, percentage);
            c.a = alpha;
            mat.color = c;

            if (percentage > 1)
                break;

            yield return null;
        }

        if (hideOnComplete)
            rend.enabled = false;

        // Destroys the whole GameObject, not just the renderer.
        if (destroyOnComplete)
            Destroy(rend.gameObject);
    }

    void Update()
    {
        if (!tutorialInProgress)
            return;

        //do the arrow animation if necessary
        if (arrowRenderer.enabled)
        {
            // PingPong over 0..2, minus 1, gives -1..1, scaled to ±0.4. The arrow moves from one
            // end to the other in 0.5 s; at 0.25 s the offset is 0, its starting position.
            float arrowOffset = (Mathf.PingPong((Time.time - arrowStartTime) * 4f, 2) - 1) * arrowMoveDistance;
            arrowT.localPosition = arrowStartingPosition + (arrowOffset * arrowMoveDirection);
        }

        // The arrow keeps bobbing while a step runs; only the tap check waits for the step to
        // finish.
        if (tutorialStepInProgress)
            return;

        //check for input and progress if necessary
        if (Input.GetMouseButtonDown(0) && tutorialStepIdx != 0)
        {
            StartCoroutine(DoTutorialStep());
            return;
        }
        else if (ObtaNoWebDetection.iphone != null)
        {
            if (ObtaNoWebDetection.iphone.touches.Length > 0 && tutorialStepIdx != 0)
            {
                StartCoroutine(DoTutorialStep());
                return;
            }
        }
    }
}
