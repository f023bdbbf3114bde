using UnityEngine;

/// <summary>
/// Bar under the level list showing the player's points from the last unlocked bucket's
/// threshold towards the next locked bucket's, as a fill and as "points/goal" text.
/// </summary>
public class BucketProgressBar : MonoBehaviour
{
	public Transform fillT;
	public TextMesh ratioText;
	public GameObject unlockFX;
	
	private float percentage;
	private float fullFillScaleX;
	
	public static BucketProgressBar Singleton;
	
	public float Percentage
	{
		get { return percentage; }
	}
	
	void Awake()
	{
		Singleton = this;
		fullFillScaleX = fillT.localScale.x;
	}
	
	void Start()
	{
		Initialize();
	}
	
	/// <summary>
	/// Sets the bar from the saved points and the game buckets' thresholds; with thresholds 10 and
	/// 25 and 16 points it shows 6/15. It is hidden when no bucket is left to unlock.
	/// </summary>
	public void Initialize()
	{
		Bucket lastUnlockedBucket = LevelSelect.singleton.GetLastUnlockedBucket();
		Bucket nextLockedBucket = LevelSelect.singleton.GetNextLockedBucket();
		if (lastUnlockedBucket == null || nextLockedBucket == null)
		{
			SetVisible(false);
			return;
		}
		
		int relativePoints = PlayerPrefs.GetInt(PrefKeys.playerPoints, 0) - lastUnlockedBucket.pointsToUnlock;
		int relativePointsToUnlock = nextLockedBucket.pointsToUnlock - lastUnlockedBucket.pointsToUnlock;
		SetRatio(relativePoints, relativePointsToUnlock);
		SetPercentage((float)relativePoints / (float)relativePointsToUnlock);
		SetVisible(true);
	}
	
	/// <summary>
	/// The fill's x scale follows the fraction, clamped to 0..1.
	/// </summary>
	public void SetPercentage(float newPercentage)
	{
		percentage = newPercentage;
		Vector3 scale = fillT.localScale;
		scale.x = fullFillScaleX * Mathf.Clamp01(percentage);
		fillT.localScale = scale;
	}
	
	public void SetRatio(int points, int pointGoal)
	{
		ratioText.text = points + "/" + pointGoal;
	}
	
	public void SetVisible(bool visible)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = visible;
		}
	}
	
	public void BucketUnlockedFX()
	{
		Instantiate(unlockFX, transform.position, transform.rotation);
	}
}
