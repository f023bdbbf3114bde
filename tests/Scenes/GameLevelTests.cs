/*
 * Plays the game scene end to end. Each test picks a level, loads the game scene and then drives
 * the truck only through Player commands: axes, keys, button presses and timed waits. It then
 * checks scene objects, singletons and PlayerPrefs. Tests that need an edited level assign
 * GameController.levelObj themselves and call Play(null), which leaves that level in place. The
 * accessors look objects up by hierarchy path on every call, so they always read the scene as it
 * stands after the latest wait.
 */
using System.Collections.Generic;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Scenes
{
	// GameLevel as the Player builds it, played through the Player's commands.
	public class GameLevelTests : EngineTest
	{
		// Starts GameLevel on the named level (null: directly, on the default one).
		static void Play(string levelName)
		{
			// With null no level is loaded here, so whatever GameController.levelObj already holds
			// is used; the gadget and wheelie tests rely on this after building their own level.
			if (levelName != null)
			{
				GameController.levelObj = LevelLoader.LoadLevelFromResources(levelName);
			}
			Engine.LoadScene(LevelNames.game);
			// Two frames let the freshly loaded scene run its start-up before any test reads it.
			Commands.Run("frames 2");
		}

		static GameObject Find(string path)
		{
			return GameObject.Find(path);
		}

		static Rigidbody Car
		{
			// GameObject.Find returns null once the truck is gone, so reading this after the
			// finish (see the /Car null check) throws.
			get { return Find("/Car").rigidbody; }
		}

		static string Count
		{
			// The HUD shows the caught count as text, so tests compare it as a string, e.g. "9".
			get { return Find("/HUD/BottomHUD/numCaughtImmigrants").GetComponent<TextMesh>().text; }
		}

		static bool OnScreen(string path)
		{
			// An exact comparison with one fixed point: a menu anywhere else, even slightly off,
			// counts as not shown.
			return Find(path).transform.position == new Vector3(1010, 0, 0);
		}

		[Fact]
		public void StartedDirectlyTheDefaultLevelIsBuiltFromItsDocument()
		{
			Play(null);

			Assert.Equal("Take It Easy", GameController.levelObj.Name);
			Assert.NotNull(PersistentGameController.singleton);
			Level level = GameController.level;
			Assert.Equal(9, level.groundTiles.Count);
			Assert.Equal(3, level.decorations.Count);
			Assert.Equal(2, level.babies.Count);
			Assert.NotNull(Find("/Level/crate(Clone)"));
			Assert.NotNull(Find("/Level/EndFlag(Clone)/flagPole"));
			Assert.True(Find("/GroundBoxColliders").transform.childCount > 0);
			Assert.NotNull(Find("/desertBackground(Clone)"));
			// The level type's music is expected on the controller's audio source once the level
			// is built.
			Assert.Equal("desertMusic", Find("/GameController").audio.clip.name);
			// Ten under the lowest ground's front face, which reaches 10 below the tiles at height 0.
			Assert.Equal(-20, GameController.singleton.deathHeight, 3);
			// The passengers standing in the bed are counted by the cargo trigger.
			Assert.Equal(9, ImmigrantManager.Singleton.CaughtImmigrantCount);
			Assert.Equal("9", Count);
		}

		[Fact]
		public void TheAxesDriveBrakeReverseAndTiltTheTruck()
		{
			Play(null);
			float barStart = Find("/HUD/BottomHUD/truckPlane").transform.position.z;

			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 3");
			float z = Car.position.z;
			Assert.True(z > 11, "drove to " + z);
			// After three seconds at full throttle the gearbox has shifted up to gear 2.
			Assert.Equal(2, Car.GetComponent<JCar>().CurrentGear);
			// The progress marker on the HUD bar moves toward lower z as the truck advances.
			Assert.True(Find("/HUD/BottomHUD/truckPlane").transform.position.z < barStart);

			Commands.Run("axis CarAcceleration -1");
			// Speed is sampled twice 0.3 s apart under full reverse; the second reading must be
			// lower, which shows braking before the truck rolls backwards.
			Commands.Run("wait 0.3");
			float speed = Car.velocity.z;
			Commands.Run("wait 0.3");
			Assert.True(Car.velocity.z < speed);
			Commands.Run("wait 1");
			Assert.True(Car.velocity.z < 0);
			// Once moving backwards the gear reads 0.
			Assert.Equal(0, Car.GetComponent<JCar>().CurrentGear);

			Commands.Run("axis CarAcceleration 0");
			Commands.Run("axis CarTilt -1");
			Commands.Run("wait 0.4");
			// Full negative tilt for 0.4 s must lift the front-right wheel more than 0.5 above the
			// back-right one.
			Assert.True(Find("/Car/wheelFR").transform.position.y > Find("/Car/wheelBR").transform.position.y + 0.5f);
		}

		[Fact]
		public void AnAccelerationChangedByAFactorLastsWhileDriving()
		{
			Play(null);
			JControlledCar car = Car.GetComponent<JControlledCar>();
			car.ChangeCarAccelerationByFactor(2, true);
			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 1");
			// The doubled acceleration set before driving must still be 2 after a second of
			// throttle, not reset by driving.
			Assert.Equal(2, car.acceleration);
		}

		[Fact]
		public void TheTntThrowsPassengersOutAndThoseHittingTheGroundDie()
		{
			Play("Land Of Twilight");
			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 5");

			// Five seconds of driving on this level reach the TNT, which is gone from the scene
			// once it has gone off.
			Assert.Null(Find("/Level/TNT(Clone)"));
			int alive = 0;
			foreach (Immigrant i in Find("/allImmigrants").GetComponentsInChildren<Immigrant>())
			{
				alive += i.alive ? 1 : 0;
			}
			// Fewer than the nine passengers are alive, so at least one throw was fatal.
			Assert.True(alive < 9);
			// Whatever survived, the HUD must match the manager's count.
			Assert.Equal(ImmigrantManager.Singleton.CaughtImmigrantCount.ToString(), Count);
		}

		[Fact]
		public void NearTheEndTheBorderIsAnnouncedAndReachingTheFlagRaisesItStopsTheTimerSavesTheRunAndSlidesTheLevelSelectIn()
		{
			Play(null);
			Vector3 flag = Find("/Level/EndFlag(Clone)/flagPole/flag").transform.position;
			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 6");
			// At 6 s the bubble is still empty; by 7 s the border message has appeared.
			Assert.Equal("", Find("/HUD/bubbleGroup/bubbleText").GetComponent<TextMesh>().text);
			Commands.Run("wait 1");
			Assert.Equal("Border approaching!", Find("/HUD/bubbleGroup/bubbleText").GetComponent<TextMesh>().text);
			Commands.Run("wait 2");
			// The time is taken at 9 s, after the flag; six more seconds with the same reading
			// show that the timer stopped.
			int time = GameController.singleton.levelTimer.CurrentTimeInMilliseconds;
			Commands.Run("wait 6");

			Assert.Equal(time, GameController.singleton.levelTimer.CurrentTimeInMilliseconds);
			Assert.True(Find("/Level/EndFlag(Clone)/flagPole/flag").transform.position.y > flag.y + 1);
			Assert.NotNull(Find("fireworkRed(Clone)") ?? Find("fireworkBlue(Clone)"));
			Assert.Equal(new Vector3(0, 3.8f, 0), Find("/HUD/LevelSelect/TopBanner").transform.localPosition);
			Assert.Null(Find("/Car"));
			// Gold, smuggler's run, the time in hundredths and the 9 passengers; a point a medal and one more for a
			// level finished before the tutorial.
			Assert.Equal("3%0%1%" + time / 10 + "%9", PlayerPrefs.GetString("_levelTake It Easy"));
			Assert.Equal(5, PlayerPrefs.GetInt(PrefKeys.playerPoints));
			Assert.Equal(0, PlayerPrefs.GetInt(PrefKeys.tutorialCompleted));
		}

		[Fact]
		public void AFinishKeepsTheBetterOfTheSavedAndTheNewResultsAndPaysOnlyNewMedals()
		{
			// A saved run with a bronze-level first field, 3.00 s and 12 passengers, plus 10
			// points and a finished tutorial.
			PlayerPrefs.SetString("_levelTake It Easy", "1%0%0%300%12");
			PlayerPrefs.SetInt(PrefKeys.playerPoints, 10);
			PlayerPrefs.SetInt(PrefKeys.tutorialCompleted, 1);
			Play(null);
			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 9");

			// The first and third fields rise to 3 and 1, but the saved 300 and 12 are kept over
			// this run's time and its 9 passengers.
			Assert.Equal("3%0%1%300%12", PlayerPrefs.GetString("_levelTake It Easy"));
			// Points go from 10 to 13.
			Assert.Equal(13, PlayerPrefs.GetInt(PrefKeys.playerPoints));
		}

		[Fact]
		public void EscapePausesAndResumesRPlaysAgainAndThePauseMenuLeaves()
		{
			Play(null);
			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 1");

			Commands.Run("key Escape");
			Commands.Run("wait 0.5");
			float z = Car.position.z;
			Assert.True(GameController.singleton.gamePaused);
			// With time scale 0 physics stands still, so the car's z must be unchanged after
			// another second.
			Assert.Equal(0, Time.timeScale);
			Assert.True(OnScreen("/pauseMenu"));
			Commands.Run("wait 1");
			Assert.Equal(z, Car.position.z);

			Commands.Run("press resume");
			Commands.Run("wait 0.5");
			Assert.False(GameController.singleton.gamePaused);
			Assert.Equal(1, Time.timeScale);
			// Resuming must also put the fixed physics step back to its default, not just the time
			// scale.
			Assert.Equal(TimeScaler.defaultFixedDeltaTime, Time.fixedDeltaTime);
			Assert.False(OnScreen("/pauseMenu"));
			Assert.True(Car.position.z > z);

			Commands.Run("key R");
			// R restarts at once: the truck is back at its start z of 6 with no wait.
			Assert.Equal(6, Car.position.z, 3);
			Commands.Run("key Escape");
			Commands.Run("wait 0.5");
			Commands.Run("press backtolevelselect");
			Assert.Equal(LevelNames.mainMenu, Application.loadedLevelName);
			// Leaving from the pause menu must not carry the paused time scale into the menu
			// scene.
			Assert.Equal(1, Time.timeScale);
		}

		[Fact]
		public void BackingOffTheStartShowsTheDeathMenuAndStopsTime()
		{
			Play(null);
			Commands.Run("axis CarAcceleration -1");
			Commands.Run("wait 3");
			// Three seconds of reversing is not yet enough to fall; two more take the truck below
			// the death height.
			Assert.False(OnScreen("/carFlipMenu"));
			Commands.Run("wait 2");

			Assert.True(Car.position.y < GameController.singleton.deathHeight);
			Assert.True(OnScreen("/carFlipMenu"));
			Assert.Equal(0, Time.timeScale);
			Assert.False(GameController.singleton.gameEventsEnabled);
			Commands.Run("press restart");
			Assert.Equal(1, Time.timeScale);
			// Restart also puts time back to 1 and the truck back at z 6.
			Assert.Equal(6, Car.position.z, 3);
		}

		[Fact]
		public void WhenEveryPassengerAndBabyDiesTogetherTheDeathMenuShowsWithTheMassacreAchievement()
		{
			Play(null);
			Commands.Run("wait 0.5");
			Immigrant[] all = ImmigrantManager.Singleton.AllImmigrants;
			// Eleven: the nine passengers and the level's two babies.
			Assert.Equal(11, all.Length);
			foreach (Immigrant i in all)
			{
				// y -30 is below the level's death height of -20, and kinematic bodies stay there
				// instead of being pushed back up.
				i.transform.position = new Vector3(0, -30, 0);
				i.rigidbody.isKinematic = true;
			}
			Commands.Run("wait 0.2");
			Assert.DoesNotContain(all, i => i.alive);
			// With everyone dead the HUD count drops to "0".
			Assert.Equal("0", Count);
			Assert.Equal(1, PlayerPrefs.GetInt("massacreAchievement"));
			// The death menu follows the massacre after a delay, so it is checked 3 s later.
			Commands.Run("wait 3");

			Assert.True(OnScreen("/carFlipMenu"));
			Assert.Equal(0, Time.timeScale);
		}

		[Fact]
		public void TheTutorialsBubblesStopTimeUntilSpaceAndFinishingItMarksItCompleted()
		{
			Play("Tutorial");
			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 1.5");
			// The first bubble has frozen time 1.5 s in; the car's z is then checked over another
			// second to prove it.
			Assert.Equal(0, Time.timeScale);
			float z = Car.position.z;
			Commands.Run("wait 1");
			Assert.Equal(z, Car.position.z);
			Commands.Run("key Space");
			Assert.Equal(1, Time.timeScale);
			Commands.Run("wait 4");
			// A second bubble freezes time again and needs another Space press.
			Assert.Equal(0, Time.timeScale);
			Commands.Run("wait 1");
			Commands.Run("key Space");
			Commands.Run("wait 4");

			Assert.Equal(1, PlayerPrefs.GetInt(PrefKeys.tutorialCompleted));
			// Finishing the tutorial from scratch leaves exactly one point.
			Assert.Equal(1, PlayerPrefs.GetInt(PrefKeys.playerPoints));
		}

		[Fact]
		public void APhoneTouchWhileTheLevelSelectTutorialFadesInLeavesItsStepsInTurn()
		{
			Play("Tutorial");
			Object.Instantiate(LevelSelect.singleton.levelSelectTutorialPrefab);
			ObtaNo.Devices.TouchDevice phone = new ObtaNo.Devices.TouchDevice("phone", "1");
			// A single touch is fed in for two frames only and then removed, so the tutorial sees
			// one short tap while it fades in.
			phone.TouchManager.touches = new[] { new ObtaNo.Devices.TouchState() };
			ObtaNoWebDetection.iphone = phone;
			Commands.Run("frames 2");
			ObtaNoWebDetection.iphone = null;
			Commands.Run("wait 4");
			Commands.Run("click 500 300");
			Commands.Run("wait 1");
			// After the later click, step1 has been removed and step2 is showing.
			Assert.Null(Find("LevelSelectTutorial(Clone)/step1"));
			Assert.True(Find("LevelSelectTutorial(Clone)/step2").renderer.enabled);
		}

		[Fact]
		public void GadgetsInALevelAct()
		{
			LevelObject level = LevelLoader.LoadLevelFromResources("Take It Easy");
			// The level's specials are replaced before it is handed to GameController, so
			// Play(null) builds these four gadgets.
			level.Specials = new List<SpecialInfo> {
				new SpecialInfo("Elevator", new Vector3(0, 0, 8)), new SpecialInfo("Piston", new Vector3(0, 6, 30)),
				new SpecialInfo("DropShip", new Vector3(0, 10, 1)), new SpecialInfo("JumpPlatform", new Vector3(0, 0, 20)) };
			GameController.levelObj = level;
			Play(null);
			// The piston's height is taken right after start, so the one-second check measures
			// only its own movement.
			float piston = Find("/Level/Piston(Clone)").transform.position.y;
			Commands.Run("wait 1");

			Assert.True(Find("/Level/Elevator(Clone)/platform").transform.position.y > 1);
			Assert.True(Find("/Level/Piston(Clone)").transform.position.y < piston - 1);
			Assert.True(Find("/Level/DropShip(Clone)").GetComponent<DropShip>().dropped);
			Assert.NotNull(Find("parachute(Clone)"));
			// The jump platform rests at -0.1 until the truck reaches it at z 20; after 3 s of
			// driving it has risen above 0.3.
			Assert.Equal(-0.1f, Find("/Level/JumpPlatform(Clone)/platform").transform.position.y, 3);
			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 3");
			Assert.True(Find("/Level/JumpPlatform(Clone)/platform").transform.position.y > 0.3f);
		}

		[Fact]
		public void AHighFlierAndAFullCargoAtTheFlagAreSavedAsAchievements()
		{
			Play(null);
			// A baby caught in the air fills the cargo to twelve with the nine passengers and the level's two babies.
			GameObject extra = (GameObject)Object.Instantiate(Resources.Load("Baby", typeof(GameObject)), new Vector3(0, 3, 40), Quaternion.identity);
			foreach (Transform baby in GameController.level.babies)
			{
				// Each baby is registered as caught directly, without having to drive to it.
				ImmigrantManager.Singleton.ImmigrantCaught(baby.GetComponent<Immigrant>(), true);
			}
			ImmigrantManager.Singleton.ImmigrantCaught(extra.GetComponent<Immigrant>(), true);

			// A passenger thrown up out of the bed comes back after more than 3.5 s in the air.
			Find("/allImmigrants/immigrant5").rigidbody.velocity = new Vector3(0, 25, 0);
			// Launched at 25 upward, the passenger is checked after 5.6 s, by which time it has
			// landed back in the bed.
			Commands.Run("wait 5.6");
			Assert.Equal(1, PlayerPrefs.GetInt("highFlier"));

			// All twelve still aboard when the truck, passengers with it, is set down at the flag.
			Assert.Equal(12, ImmigrantManager.Singleton.CaughtImmigrantCount);
			// The offset is taken before the truck moves and applied to every passenger and to the
			// truck alike, so the cargo stays in the bed.
			Vector3 toFlag = new Vector3(0, 0.3f, 84) - Car.position;
			foreach (Immigrant i in Find("/allImmigrants").GetComponentsInChildren<Immigrant>())
			{
				i.transform.position += toFlag;
			}
			Car.position += toFlag;
			// Three frames are enough for the flag to register the finish and save the cargo
			// count.
			Commands.Run("frames 3");
			Assert.Equal(12, PlayerPrefs.GetInt("fuzzyRun"));
		}

		[Fact]
		public void AWheelieOfOverAHundredUnitsIsSavedWhenTheFrontWheelComesDown()
		{
			// A flat level 160 long, and no passengers to fall out of the tilted bed.
			LevelObject level = LevelLoader.LoadLevelFromResources("Take It Easy");
			List<TileInfo> tiles = new List<TileInfo>();
			for (int i = 0; i < 16; i++)
			{
				// Sixteen tiles 10 apart, z 0 to 150, with the flag tile last at 150.
				tiles.Add(new TileInfo(i == 15 ? "EndFlag" : "groundFlat", new Vector3(0, 0, 10 * i), 1));
			}
			level.GroundTiles = tiles;
			level.Obstacles = new List<ObstacleDecoInfo>();
			level.Babies = new List<Vector3>();
			GameController.levelObj = level;
			Play(null);
			// Removing the passengers means a cargo falling out of the tilted bed cannot affect
			// the run.
			Object.Destroy(Find("/allImmigrants"));

			// A quick back tilt then forward tilt, 0.25 s each, lifts one wheel before the
			// throttle opens.
			Commands.Run("axis CarTilt -1");
			Commands.Run("wait 0.25");
			Commands.Run("axis CarTilt 1");
			Commands.Run("wait 0.25");
			Commands.Run("axis CarTilt 0");
			Commands.Run("axis CarAcceleration 1");
			Commands.Run("wait 9.5");
			JCar car = Car.GetComponent<JCar>();
			Assert.False(car.wheels[0].floorcontact);
			Assert.True(car.wheels[1].floorcontact);
			// wheels[0] is still in the air and wheels[1] on the ground, and nothing is saved
			// while the wheelie lasts.
			Assert.Equal(0, PlayerPrefs.GetInt("longWheelieAchievement"));

			Commands.Run("axis CarTilt 1");
			Commands.Run("wait 0.25");
			Commands.Run("axis CarTilt -1");
			Commands.Run("wait 0.25");
			Commands.Run("axis CarTilt 0");
			Commands.Run("wait 0.5");
			// Reversing the tilt brings wheels[0] down, and the saved distance must exceed 100.
			Assert.True(PlayerPrefs.GetInt("longWheelieAchievement") > 100);
		}

		[Fact]
		public void AFullTurnInTheAirIsSavedAsAFlipWhenTheTruckLands()
		{
			Play(null);
			// Lifted 70 units, the truck has time for 3.14 s of spin plus a 0.5 s counter-tilt
			// before it lands.
			Car.position += new Vector3(0, 70, 0);
			Commands.Run("axis CarTilt -1");
			Commands.Run("wait 3.14");
			Commands.Run("axis CarTilt 1");
			Commands.Run("wait 0.5");
			Commands.Run("axis CarTilt 0");
			// The flip is written only on landing: still 0 just after the spin, 1 a second later.
			Assert.Equal(0, PlayerPrefs.GetInt("flipAchievement"));
			Commands.Run("wait 1");
			Assert.Equal(1, PlayerPrefs.GetInt("flipAchievement"));
		}
	}
}
