/*
 * Keeps the list of registered immigrants and the subset that has been caught. It raises events
 * when one is caught, when one dies and when a caught one dies. Immigrant.Awake registers each
 * immigrant, and Immigrant.Die reports through ImmigrantDied, which tracks a rapid-death chain.
 * Once no immigrant is alive, ImmigrantDied runs a slow-motion fatality sequence ending in the
 * death menu. The class also assigns each adult child a cell of a shared texture sheet plus an
 * audio index, chooses scream clips for snuggle or normal mode, and rebuilds these choices when
 * the snuggle setting changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImmigrantManager : MonoBehaviour {
	
	/// <summary>
	/// 14 is only the initial capacity; both lists grow as needed.
	/// </summary>
	private List<Immigrant> immigrants = new List<Immigrant>(14);
	private List<Immigrant> caughtImmigrants = new List<Immigrant>(14);
	
	private int rapidDeathComboChain = 0; // How many guys have died near each other in a close time
	private float lastImmigrantDeathTime = 0f; // Used to work out the startTime for a rapidDeathComboChain
	
	public float lastCollisionAudioTime;
	
    public delegate void ImmigrantDiedHandler(Immigrant immigrant);
    public event ImmigrantDiedHandler ImmigrantDiedEvent;

	public event ImmigrantDiedHandler CaughtImmigrantDiedEvent;
	
	public delegate void ImmigrantCaughtHandler(Immigrant immigrant, bool immigrantAlreadyCaught);
	public event ImmigrantCaughtHandler ImmigrantCaughtEvent;
	
    //UV stuff
    public int numberOfImmigrantsInSheet = 9;

    Sequence immigrantSheetSequence;
    int[] immigrantSheetChoices;
	
    //Screams
	public AudioClip[] screamClips;
	public AudioClip[] babyScreamClips;
	
	public AudioClip[] screamClipsSnuggle;
	public AudioClip[] babyScreamClipsSnuggle;
	
	private ElementSequence<AudioClip> screamSequence;
	private ElementSequence<AudioClip> babyScreamSequence;
	
	/// <summary>
	/// AllImmigrants and CaughtImmigrants return copies. CaughtImmigrantsList exposes the live
	/// list, so changes made through it alter CaughtImmigrantCount.
	/// </summary>
	public Immigrant[] AllImmigrants {
		get { return immigrants.ToArray(); }
	}
	
	public Immigrant[] CaughtImmigrants {
		get { return caughtImmigrants.ToArray(); }
	}
	
	public List<Immigrant> CaughtImmigrantsList {
		get { return caughtImmigrants; }
	}
	
	public int CaughtImmigrantCount {
		get { return caughtImmigrants.Count; }
	}
	
	private static ImmigrantManager singleton;
	public static ImmigrantManager Singleton {
		get {
			// Falls back to a scene search when no instance has run Awake yet, so other objects'
			// Awake can reach the manager early.
			if(singleton == null) {
				singleton = FindObjectOfType(typeof(ImmigrantManager)) as ImmigrantManager;
			}
			return singleton;
		}
	}
	
	private void Awake(){
	    singleton = this;
        SetupUVParams(); 
	}
	
	private void Start() {
		UVChars ();
		if (Utilities.IsGameLevel) {
			GameController.singleton.GameEndEvent += EndGameHandler;
		}
		
		PersistentGameController.singleton.SnuggleEvent += SnuggleSwitchHandler;
	}
	
	/// <summary>
	/// Snuggle mode uses a 9-cell sheet indexed in child order. Normal mode uses 24 cells and draws
	/// 9 choices from a Sequence once, keeping them across later calls, so UVChars can map at most
	/// nine adult children. The scream sequences are built only in normal mode.
	/// </summary>
	private void SetupUVParams()
    {
        if (Options.SnuggleEnabled)
        {
            numberOfImmigrantsInSheet = 9;
        }
        else
        {
            numberOfImmigrantsInSheet = 24;
            if (immigrantSheetSequence == null )
            {
                immigrantSheetSequence = new Sequence(numberOfImmigrantsInSheet);
                immigrantSheetChoices = new int[9];
                for (int i = 0; i < 9; i++)
                {
                    immigrantSheetChoices[i] = immigrantSheetSequence.GetNext();
                }
            }

            screamSequence = new ElementSequence<AudioClip>(screamClips);
            babyScreamSequence = new ElementSequence<AudioClip>(babyScreamClips);
        }
    }
	
	private void UVChars()
    {
        int idx = 0;
	    foreach (Transform child in transform)
        {
		    if(child.GetComponent<Baby>() == null){
                               
                // Babies are skipped and do not advance idx, so indices count adults only. The
                // same idx becomes the audioIdx that selects snuggle screams.
                int sheetIdx = (Options.SnuggleEnabled) ? idx : immigrantSheetChoices[idx];
			    WorldUVMesh.SetUVRange(child.GetComponentInChildren<MeshFilter>().mesh, sheetIdx, numberOfImmigrantsInSheet);

				Immigrant imm = child.GetComponent<Immigrant>();
				if(imm){
					imm.audioIdx = idx;
				}
				idx++;
		    }
	    }   
    }
    
    private void ResetCharUVs()
    {
        foreach (Transform child in transform)
        {
            // Every child, babies included, is reset to cell 0 of a one-cell sheet before UVChars
            // maps them again.
            WorldUVMesh.SetUVRange(child.GetComponentInChildren<MeshFilter>().mesh, 0, 1);
		}
    }
    
    private void SnuggleSwitchHandler()
    {
        // The order matters: the old mapping is cleared, then the mode's sheet parameters are
        // chosen, and only then are the cells applied.
        ResetCharUVs();
        SetupUVParams();
        UVChars();
    }
	
	public void RegisterImmigrant(Immigrant immigrant) {
		// Repeat registrations are ignored, so each immigrant appears once.
		if(!immigrants.Contains(immigrant)) {
			immigrants.Add(immigrant);
		}
	}
	
	public void ImmigrantDied(Immigrant immigrant) {

		// Deaths less than 0.2 s apart extend the chain; a longer gap resets it to 0. For example,
		// nine deaths 0.1 s apart bring the chain to 8 on the ninth death.
		float timeSinceLastImmigrantDied = Time.time - lastImmigrantDeathTime;
		if(timeSinceLastImmigrantDied < 0.2f) {
			rapidDeathComboChain += 1;
		} else {
			rapidDeathComboChain = 0;
		}

		
		// A caught immigrant leaves the caught list before the events fire, so handlers already
		// see the reduced count.
		if(caughtImmigrants.Contains(immigrant)) {
			caughtImmigrants.Remove(immigrant);
			if(CaughtImmigrantDiedEvent != null) {
				CaughtImmigrantDiedEvent(immigrant);
			}
		}
		
		if(ImmigrantDiedEvent != null) {
			ImmigrantDiedEvent(immigrant);
		}
		
		// Because Die only reports while alive is still true, each immigrant's death passes
		// through here once.
		if(CheckAllImmigrantsDied()) {
			if(rapidDeathComboChain >=8) {
				Achievement.singleton.EarnAchievement(AchievementTypes.massacreAchievement, 1);
			}
			
			// Play special fatality snapshot for the last immigrant to die
			StartCoroutine(Fatality(immigrant));
			GameController.singleton.AllImmigrantsDied();
		}

		lastImmigrantDeathTime = Time.time;
	}

	/// <summary>
	/// Points the camera at the last victim, slows audio, and lowers the time scale each frame
	/// until it falls below 0.1. It then shows the death menu and restores the camera's target and
	/// offset. Input and pausing are switched off while this runs.
	/// </summary>
	IEnumerator Fatality (Immigrant immigrant)
	{
		GameGUIController.singleton.InputEnabled = false;
		GameController.singleton.pauseAllowed = false;
		
		TruckCamera truckCam = Camera.main.GetComponent<TruckCamera>();
		Transform initialTarget = truckCam.target;
		Vector3 initialOffset = truckCam.offset;
		truckCam.target = immigrant.transform;
		
		SlowAllAudio.singleton.StartCoroutine(SlowAllAudio.singleton.SlowAudio(0.4f));

		while (true) {
			Vector3 offset = truckCam.offset;
			offset.x = Mathf.Lerp (offset.x, 30f, 0.1f);
			offset.z = 0f;
			truckCam.offset = offset;

			// deltaTime itself shrinks as the time scale drops, so each step is smaller than the
			// last and the slowdown eases out.
			TimeScaler.ChangeTimeScale(Time.timeScale - Time.deltaTime);

			if(Time.timeScale < 0.1f) {
				break;
			} else {
				yield return null;
			}
		}

		GameController.singleton.ShowDeathMenu();
		
		truckCam.target = initialTarget;
		truckCam.offset = initialOffset;

		//Player will swipe the death menu to respawn
		GameGUIController.singleton.InputEnabled = true;

	}
		
	private bool CheckAllImmigrantsDied() {
		foreach(Immigrant immigrant in immigrants) {
			if(immigrant.alive) {
				return false;
			}
		}
		
		return true;
	}
	
	public void ImmigrantCaught(Immigrant immigrant, bool forceCaught) {
	    // A dead immigrant is ignored unless forceCaught is true.
	    if (!forceCaught && !immigrant.alive)
        {
            return;
	    }

		
		// A repeat catch still raises the event, but with the already-caught flag set, which
		// GameGUIController ignores. The baby achievement counts only a first catch.
		bool markImmigrantAsAlreadyCaught = caughtImmigrants.Contains(immigrant);
		if(!markImmigrantAsAlreadyCaught) {
			caughtImmigrants.Add(immigrant);
			if(immigrant.GetType() == typeof(Baby)) {
				Achievement.singleton.EarnAchievement(AchievementTypes.fuzzyCatchAchievement, 1, AchievementSaveStyles.Additive);
				Score.singleton.ShowBabyText();
			}
		}

		if(ImmigrantCaughtEvent != null) {
			ImmigrantCaughtEvent(immigrant, markImmigrantAsAlreadyCaught);
		}
	}
	
	public void RemoveImmigrant(Immigrant immigrant) {
		if(immigrants.Contains(immigrant)) {
			immigrants.Remove(immigrant);
		}
	}
	
	public void PlayRandomScreamClip(Immigrant immigrant){
		AudioClip screamClip;
		bool hisAndHers = false;
		
		// Snuggle mode picks clips by audioIdx, with babies always getting the first baby clip.
		// Audio indices 0, 1 and 3 play at a random pitch between 0.9 and 1.5. Normal mode steps
		// through the scream sequences at default settings.
		if(Options.SnuggleEnabled)
		{
			if(immigrant.GetType() == typeof(Baby)) {
				screamClip = babyScreamClipsSnuggle[0];
			}else{
				screamClip = screamClipsSnuggle[immigrant.audioIdx];
			}
			
			if(immigrant.audioIdx == 0 || immigrant.audioIdx == 1 || immigrant.audioIdx == 3){
				hisAndHers = true;
			}else{
				hisAndHers = false;
			}
		}
		else
		{			
			if(immigrant.GetType() == typeof(Baby)) {
				screamClip = babyScreamSequence.GetNext();
			} else {
            	screamClip = screamSequence.GetNext();
			}
		}
		
		if (hisAndHers)
        {
            float pitch = Random.Range(0.9f, 1.5f);
            AudioManager.Singleton.Play(screamClip, 1.0f, pitch); //   Play at a higher pitch if it's hers or his audio.
        }
        else
        {
            AudioManager.Singleton.Play(screamClip);
        }
	}
	
	private void EndGameHandler() {
		// Twelve or more caught immigrants at game end earn fuzzyRun, with the caught count as the
		// amount.
		if(CaughtImmigrantCount>=12) {
			Achievement.singleton.EarnAchievement(AchievementTypes.fuzzyRun, CaughtImmigrantCount);
		}
	}
	
	private void OnDestroy() {
		// Both removals are null-checked, since the controllers may already be destroyed when this
		// object goes away.
		if (Utilities.IsGameLevel && GameController.singleton != null) {
			GameController.singleton.GameEndEvent -= EndGameHandler;	
		}
	
		if (PersistentGameController.singleton != null) {
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;	
		}
	}
}
