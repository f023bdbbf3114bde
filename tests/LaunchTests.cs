/*
 * Drives the Loader scene: the launch counter and rating countdown kept in PlayerPrefs, the timed
 * load of the main menu, and a click that skips the wait.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LaunchTests : EngineTest
	{
		[Fact]
		public void SplashCountsLaunchesSetsFirstLoadKeysOnceAndLoadsTheMenuAfterTwoAndAHalfSeconds()
		{
			Engine.LoadScene("Loader");
			Assert.Equal(1, PlayerPrefs.GetInt(PrefKeys.numTimesLaunched));
			Assert.Equal(20, PlayerPrefs.GetInt(PrefKeys.numTimesUntilShowRating));

			// A second run reads the saved file: one launch more, first-load keys left alone.
			PlayerPrefs.SetInt(PrefKeys.numTimesUntilShowRating, 5);
			// The second load counts 2 and keeps the countdown of 5, so the prefs set in the first
			// run survive quit and reset.
			Commands.Run("quit");
			Engine.Reset();
			Engine.LoadScene("Loader");
			Assert.Equal(2, PlayerPrefs.GetInt(PrefKeys.numTimesLaunched));
			Assert.Equal(5, PlayerPrefs.GetInt(PrefKeys.numTimesUntilShowRating));

			// After 2.4 s the 2.5 s delay has not run out, so the scene is still Loader; another
			// 0.2 s passes it.
			Commands.Run("wait 2.4");
			Assert.Equal("Loader", Application.loadedLevelName);
			Commands.Run("wait 0.2");
			Assert.Equal(LevelNames.mainMenu, Application.loadedLevelName);
		}

		[Fact]
		public void AClickLoadsTheMenuAtOnce()
		{
			Engine.LoadScene("Loader");
			Commands.Run("click 10 10");
			Assert.Equal(LevelNames.mainMenu, Application.loadedLevelName);
			Assert.True(Time.time < 0.5f);
		}
	}
}
