using UnityEngine;
using Xunit;

namespace Tests.Game
{
	// The web build's bucket list: buckets open once the player's points reach their threshold, and the
	// progress bar counts the points from the last open bucket towards the next locked one.
	public class BucketTests : EngineTest
	{
		public override void Dispose()
		{
			LevelSelect.gameBuckets = null;
			base.Dispose();
		}

		[Fact]
		public void PointsUnlockTheLockedBucketOnceAndTheProgressBarCountsTowardsIt()
		{
			LevelSelect.gameBuckets = null;
			PlayerPrefs.SetInt(PrefKeys.playerPoints, 2);
			LevelSelect levelSelect = new GameObject("LevelSelect").AddComponent<LevelSelect>();
			BucketProgressBar bar = null;
			Engine.Build(delegate
			{
				bar = new GameObject("BucketProgressBar").AddComponent<BucketProgressBar>();
				bar.fillT = new GameObject("fill").transform;
				bar.fillT.parent = bar.transform;
				bar.fillT.gameObject.AddComponent<MeshRenderer>();
				bar.fillT.localScale = new Vector3(4, 1, 1);
				bar.ratioText = new GameObject("ratio").AddComponent<TextMesh>();
			});

			Assert.Equal(new[] { "Tutorial", "Easy Rides", "Going Underground" }, LevelSelect.gameBuckets.ConvertAll(b => b.name));
			Assert.Equal("Take It Easy", LevelSelect.gameBuckets[1].levelObjects[0].Name);
			Assert.Equal(1, levelSelect.GetLastUnlockedBucketIndex());
			Assert.True(levelSelect.GetNextLockedBucket().locked);

			bar.Initialize();
			Assert.Equal("2/3", bar.ratioText.text);
			Assert.Equal(4 * 2 / 3f, bar.fillT.localScale.x, 3);

			GameController.AddToPlayerPoints(1);
			Assert.True(levelSelect.UnlockBuckets());
			Assert.False(levelSelect.UnlockBuckets());
			Assert.Null(levelSelect.GetNextLockedBucket());
			bar.Initialize();
			Assert.False(bar.fillT.renderer.enabled);
		}
	}
}
