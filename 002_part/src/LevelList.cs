/*
 * Base for level-list views driven by the level select screen. Subclasses lay out buckets of
 * levels, scroll to and select a level, slide the list in or out, and play an unlock animation.
 * The class holds the scroll and drag state that subclasses share, and its setters keep derived
 * values consistent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class LevelList : MonoBehaviour {
	
	public float scrollSpeedModifier;
	
	public bool InputEnabled {
		get { return inputEnabled; }
		set { inputEnabled = value;
			if (!inputEnabled) {
				// Snapshot taken when input turns off, so subclasses can hold the view at this
				// position until input returns.
				currentScrollPosition = scrollPosition;
			}
		}
	}
	
	public virtual bool Draw { 
		get { return draw; }
		set { draw = value; }
	}
	public virtual float FadeAmount {
		get { return fadeAmount; }
		set { fadeAmount = value;
			// Grey tint with full alpha: a fade of 0 gives white (no change), and 0.25 gives 0.75
			// per channel.
			fadedColor = new Color(1 - fadeAmount, 1 - fadeAmount, 1 - fadeAmount, 1);
		}
	}
	
	protected const float inertiaDuration = 1;
	
	protected LevelSelect levelSelect;
	protected float scrollPosition;
	protected float currentScrollPosition;
	protected float deltaPosition;
	protected float lastPosition;
	protected List<Bucket> buckets;
	protected float scrollVelocity;
	protected float timeTouchPhaseEnded;
	protected bool inputEnabled = false;
	protected bool mouseButtonDownObtained = false;
	protected bool draw = false;
	protected float fadeAmount = 0;
	protected Color fadedColor = new Color(1, 1, 1, 1);
	/// <summary>
	/// -1 means no row is selected.
	/// </summary>
	protected int selectedRow = -1;
	protected float totalScrollSize;
	protected Bucket bucketToAnimate;
	protected int levelIdxInAnimatedBucket;
	
	public AudioClip clickSound;
	public AudioClip popSound;
	public GameObject unlockFX;
	
	public abstract void ScrollToLevel(int bucketIdx, int levelIdx, bool selectLevel, bool playAudio);
	
	public abstract void SetBuckets(List<Bucket> _buckets);
	
	public abstract void SnuggleChangeLevelNames();
	
	public abstract void RefreshLastMedalAchieved(int selectedBucketIdx, int selectedLevelIdx);
	
	public abstract void ActivateInput();
	
	public abstract void HideGUI(float offset);
	
	public abstract IEnumerator SlideIn(float offset, AnimationCurve curve);
	
	public abstract IEnumerator AnimateUnlockNewLevels();
}
