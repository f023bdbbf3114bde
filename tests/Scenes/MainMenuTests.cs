/*
 * These tests drive the main menu scene through the Player's text commands ("press", "key",
 * "wait", "frames", "quit"), then check camera position, TextMesh text, material names,
 * PlayerPrefs and the captured output log. Each test that needs saved progress writes PlayerPrefs
 * before calling Start or StartWith, so the scene reads them as it loads. NewRun quits and
 * relaunches on the prefs that were saved. The helpers find scene objects by hierarchy path, so
 * renaming objects in the scene breaks these lookups.
 */
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Scenes
{
	// The main menu as the Player builds it, driven by the Player's commands: presses reach the game's
	// Buttons through MenuGUIController's raycast, level rows through the level list's own camera.
	public class MainMenuTests : EngineTest
	{
		/// <summary>
		/// Prefix for paths under the level select panel. Child paths are appended straight to it,
		/// so the trailing slash is required.
		/// </summary>
		const string select = "LevelSelectScreen/LevelSelect/";

		/// <summary>
		/// Loads the menu, then runs two frames before returning so the tests inspect a running
		/// scene.
		/// </summary>
		static void Start()
		{
			Engine.LoadScene(LevelNames.mainMenu);
			Commands.Run("frames 2");
		}

		// Starts the main menu with a call made after the scene is built and before its Awakes, as another script's Awake
		// that runs first would make it.
		static void StartWith(System.Action beforeAwakes)
		{
			// Keeps the current builder so it can be wrapped for one load and then put back.
			System.Func<string, bool, bool> build = Engine.SceneBuilder;
			// The wrapper runs the saved builder first, then the hook, and passes the builder's
			// result through unchanged.
			Engine.SceneBuilder = (name, additive) => { bool built = build(name, additive); beforeAwakes(); return built; };
			Engine.LoadScene(LevelNames.mainMenu);
			// Restored right after the load, so later LoadScene calls, including those in NewRun,
			// build scenes without the hook.
			Engine.SceneBuilder = build;
			Commands.Run("frames 2");
		}

		// Quit (prefs saved), then start the program again on the saved prefs.
		static void NewRun()
		{
			// Order matters: quit runs while the scene still exists, then engine and statics are
			// cleared, then Start loads again. Later asserts rely on PlayerPrefs surviving the
			// Reset.
			Commands.Run("quit");
			Engine.Reset();
			ForgetStatics();
			Start();
		}

		static string Text(string path)
		{
			return GameObject.Find(path).GetComponent<TextMesh>().text;
		}

		static Vector3 CameraPosition()
		{
			return Camera.main.transform.position;
		}

		static LevelListNew List()
		{
			return (LevelListNew)Object.FindObjectOfType(typeof(LevelListNew));
		}

		// Clicks a level row where the level list's camera shows it.
		static void ClickRow(int bucket, int level)
		{
			// Rows are named "bucket:level" under LevelListItems; for example, ClickRow(2, 0)
			// looks up "LevelListItems/2:0".
			Vector3 p = List().cam.WorldToScreenPoint(GameObject.Find("LevelListItems/" + bucket + ":" + level).transform.position);
			Commands.Click(p.x, p.y);
		}

		[Fact]
		public void ButtonsMoveTheCameraBetweenScreensTheCreditsScrollBackToStartAndTheStoryLinkOpensItsPage()
		{
			Start();
			Commands.Run("press startgame");
			// Each screen has its own camera spot: start at x 0, credits at 40, the legal screen
			// at 80 and level select at 120. Every spot keeps z at -10.
			Assert.Equal(new Vector3(120, 0, -10), CameraPosition());
			Commands.Run("press backtomenu");
			Assert.Equal(new Vector3(0, 0, -10), CameraPosition());
			Commands.Run("press legalimmigration");
			Assert.Equal(80, CameraPosition().x);
			Commands.Run("press gotostart");
			Commands.Run("press story");
			// The story link is checked through the OpenURL line it writes to the output log.
			Assert.Contains("OpenURL http://cargoride.example", output.ToString());

			Commands.Run("press credits");
			Assert.Equal(40, CameraPosition().x);
			Transform credits = GameObject.Find("CreditsScreen/ScrollingCredits").transform;
			Assert.InRange(credits.position.y, -17f, -16.9f);
			Commands.Run("wait 5");
			// The credits start near -16.95; after 5 s at 1.2 units a second they are near -16.95
			// + 6 = -10.95, inside the range.
			Assert.InRange(credits.position.y, -11.1f, -10.8f);
			// The camera stays on the credits while they are still scrolling.
			Assert.Equal(40, CameraPosition().x);
			// At 1.2 units a second the credits reach their top (0) about 14 s after they start.
			Commands.Run("wait 9.5");
			// After 14.5 s in total the credits have passed their top, and the camera is back on
			// the start screen.
			Assert.Equal(0, CameraPosition().x);
		}

		[Fact]
		public void ScreensChangeByNameInTheChosenAxesOnlyAndTheLevelListShowsOnlyOnLevelSelect()
		{
			Start();
			Camera listCam = List().cam;
			// At start the level list's camera and its input are both off.
			Assert.False(listCam.enabled);
			Assert.False(List().InputEnabled);

			MenuGUIController.singleton.GoToScreen("nowhere");
			// An unknown screen name leaves the camera where it was.
			Assert.Equal(new Vector3(0, 0, -10), CameraPosition());
			GameObject.Find("LevelSelectScreen").transform.position = new Vector3(120, 3, 7);
			Commands.Run("press startgame");
			// The screen was moved to (120, 3, 7); the camera takes its x and y but keeps its own
			// z of -10.
			Assert.Equal(new Vector3(120, 3, -10), CameraPosition());
			Assert.True(listCam.enabled);
			Assert.True(List().InputEnabled);

			MenuGUIController.singleton.GoToScreen("credits");
			// Leaving level select turns the list camera and its input off again.
			Assert.False(listCam.enabled);
			Assert.False(List().InputEnabled);
		}

		[Fact]
		public void AButtonFiresOnlyWhenReleasedOverTheButtonItWasPressedOn()
		{
			Start();
			Camera cam = Camera.main;
			Vector3 startgame = cam.WorldToScreenPoint(GameObject.Find("StartScreen/startgame").transform.position);
			Vector3 credits = cam.WorldToScreenPoint(GameObject.Find("StartScreen/credits").transform.position);
			Input.SetMousePosition(startgame);
			Input.SetMouseButton(0, true);
			Commands.Frames(1);
			Input.SetMousePosition(credits);
			Commands.Frames(1);
			Input.SetMouseButton(0, false);
			Commands.Frames(1);
			// Startgame would move the camera to x 120 and credits to x 40. Staying at 0 shows
			// that neither button fired.
			Assert.Equal(0, CameraPosition().x);
		}

		[Fact]
		public void TheMusicToggleFadesTheMusicOutSavesTheOptionAndANewRunStartsMuted()
		{
			Start();
			AudioSource music = GameObject.Find("MainMenu").audio;
			// Music starts at volume 0.8 when it is enabled.
			Assert.Equal(0.8f, music.volume);
			Commands.Run("press musicToggle");
			Commands.Run("wait 1");
			Assert.Equal(0f, music.volume);
			// After the toggle and the fade, the option is stored as 0.
			Assert.Equal(0, PlayerPrefs.GetInt(PrefKeys.musicEnabled));
			Assert.Equal("optionOff", GameObject.Find("StartScreen/musicToggle").renderer.sharedMaterial.name);

			NewRun();
			music = GameObject.Find("MainMenu").audio;
			// On a new run with music off, the volume is already 0 at start.
			Assert.Equal(0f, music.volume);
			Assert.Equal("optionOff", GameObject.Find("StartScreen/musicToggle").renderer.sharedMaterial.name);
			Commands.Run("press musicToggle");
			Commands.Run("wait 1");
			Assert.Equal(0.8f, music.volume);
			Assert.Equal(1, PlayerPrefs.GetInt(PrefKeys.musicEnabled));
		}

		[Fact]
		public void GameCenterIsUnavailableHereSoItsToggleAndWordAreGoneAtStartBesideTheMusicToggle()
		{
			Start();
			Assert.Null(GameObject.Find("StartScreen/gameCenterToggle"));
			Assert.Null(GameObject.Find("StartScreen/GameCenterWord"));
			Assert.NotNull(GameObject.Find("StartScreen/musicToggle"));
			Commands.Run("press gameCenterToggle");
			// Pressing an absent button logs a message instead of failing. The Game Center pref is
			// never written.
			Assert.Contains("no button on screen with action gameCenterToggle", output.ToString());
			Assert.False(PlayerPrefs.HasKey(PrefKeys.gameCenterEnabled));
		}

		[Fact]
		public void ResetAsksFirstAndWhileAskingTheMenuIsDeafCancelKeepsTheProgressAndResetClearsIt()
		{
			// Setting previousPrefsCleared first keeps the first-run wipe (see the last test) from
			// erasing the seeded progress.
			PlayerPrefs.SetInt(PrefKeys.previousPrefsCleared, 1);
			PlayerPrefs.SetInt(PrefKeys.playerPoints, 40);
			PlayerPrefs.SetInt(PrefKeys.tutorialCompleted, 1);
			PlayerPrefs.SetString(PrefKeys.levelPrefPrefix + "Take It Easy", "2%0%0%4567%3");
			PlayerPrefs.SetString(PrefKeys.lastPlayedLevel, "Take It Easy");
			Start();
			Commands.Run("press resetgame");
			Commands.Run("frames 1");
			// While the reset prompt is up, other buttons are ignored, so the camera stays on the
			// start screen.
			Commands.Run("press startgame");
			Assert.Equal(0, CameraPosition().x);
			ClickGui("Cancel");
			Assert.Equal(40, PlayerPrefs.GetInt(PrefKeys.playerPoints));
			Assert.Equal("2%0%0%4567%3", PlayerPrefs.GetString(PrefKeys.levelPrefPrefix + "Take It Easy"));

			Commands.Run("press resetgame");
			Commands.Run("frames 1");
			ClickGui("Reset");
			Assert.Equal(0, PlayerPrefs.GetInt(PrefKeys.playerPoints));
			Assert.Equal(0, PlayerPrefs.GetInt(PrefKeys.tutorialCompleted));
			Assert.Equal("", PlayerPrefs.GetString(PrefKeys.levelPrefPrefix + "Take It Easy"));
			// After a reset the selection falls back to Tutorial, and menu buttons respond again.
			Assert.Equal("Tutorial", Text(select + "TopBanner/LevelName"));
			Commands.Run("press startgame");
			Assert.Equal(120, CameraPosition().x);
		}

		[Fact]
		public void TheLockedBucketStaysShutToKeysAndClicksUntilThePlayerHasItsPoints()
		{
			PlayerPrefs.SetInt(PrefKeys.previousPrefsCleared, 1);
			PlayerPrefs.SetInt(PrefKeys.playerPoints, 2);
			Start();
			Commands.Run("press startgame");
			// The progress bar counts the points from the last open bucket towards the locked one.
			Assert.Equal("2/3", Text(select + "BottomBanner/BucketProgressBar/Ratio"));
			// The fill's full x scale is 5, so 2 of 3 points gives 5 * 2 / 3 ≈ 3.333, compared to
			// three decimals.
			Assert.Equal(5 * 2 / 3f, GameObject.Find(select + "BottomBanner/BucketProgressBar/Fill").transform.localScale.x, 3);
			Assert.Equal("Tutorial", Text(select + "TopBanner/LevelName"));
			// Arrow keys cannot move into the locked bucket, so four presses from Tutorial stop on
			// Land Of Twilight.
			for (int i = 0; i < 4; i++)
			{
				Commands.Run("key DownArrow");
			}
			Assert.Equal("Land Of Twilight", Text(select + "TopBanner/LevelName"));
			Assert.Equal("Locked", Text("LevelListItems/2:0/Text"));
			// Clicking the locked row leaves the selection unchanged.
			ClickRow(2, 0);
			Assert.Equal("Land Of Twilight", Text(select + "TopBanner/LevelName"));

			// With 3 points the bucket opens when the menu is built on the next run.
			PlayerPrefs.SetInt(PrefKeys.playerPoints, 3);
			NewRun();
			Commands.Run("press startgame");
			Assert.Equal("Into The Dark", Text("LevelListItems/2:0/Text"));
			ClickRow(2, 0);
			Assert.Equal("Into The Dark", Text(select + "TopBanner/LevelName"));
			Assert.Contains("Sound levelClick", output.ToString());
			// Opened once; with no bucket left to open the bar is hidden.
			Assert.False(LevelSelect.singleton.UnlockBuckets());
			Assert.False(GameObject.Find(select + "BottomBanner/BucketProgressBar/Fill").renderer.enabled);
		}

		[Fact]
		public void AClickedLevelShowsItsMedalsBestRunAndNextMedalAndAMedalPressShowsThatMedal()
		{
			PlayerPrefs.SetInt(PrefKeys.previousPrefsCleared, 1);
			PlayerPrefs.SetString(PrefKeys.levelPrefPrefix + "Take It Easy", "1%0%0%4567%3");
			Start();
			Commands.Run("press startgame");
			ClickRow(1, 0);
			Assert.Equal("Take It Easy", Text(select + "TopBanner/LevelName"));
			Assert.Equal("A gentle ride over the dunes.", Text(select + "TopBanner/LevelDescription"));
			// Bronze shows as earned and silver as unearned for the seeded level.
			Assert.Equal("earnedMedal0", GameObject.Find(select + "TrophyCase/bronze").renderer.sharedMaterial.name);
			Assert.Equal("unearnedMedal1", GameObject.Find(select + "TrophyCase/silver").renderer.sharedMaterial.name);
			Assert.Equal("45.67", Text(select + "CenterArea/BestRunRegion/BestTime"));
			Assert.Equal("3", Text(select + "CenterArea/BestRunRegion/BestNumCargo"));
			Assert.Equal("Next medal: Silver", Text(select + "CenterArea/NextMedalRegion/NextMedalText"));
			Assert.Equal("60", Text(select + "CenterArea/NextMedalRegion/TimeRequirement"));
			Assert.Equal("6", Text(select + "CenterArea/NextMedalRegion/CargoRequirement"));

			// Pressing a medal shows that medal's own name and requirements in the next-medal
			// region. selectNothing brings back the default view.
			Commands.Run("press medal:4");
			Assert.Contains("Sound medalClick", output.ToString());
			Assert.Equal("Smuggler's Run", Text(select + "CenterArea/NextMedalRegion/NextMedalText"));
			Assert.Equal("20", Text(select + "CenterArea/NextMedalRegion/TimeRequirement"));
			Assert.Equal("1", Text(select + "CenterArea/NextMedalRegion/CargoRequirement"));
			Commands.Run("press selectNothing");
			Assert.Equal("Next medal: Silver", Text(select + "CenterArea/NextMedalRegion/NextMedalText"));

			Commands.Run("key DownArrow");
			Assert.Equal("Land Of Twilight", Text(select + "TopBanner/LevelName"));
			// A level with no saved pref shows the not-played label, and its next medal is Bronze.
			Assert.Equal("Level not yet played", Text(select + "CenterArea/BestRunRegion/FastestRunLabel"));
			Assert.Equal("Next medal: Bronze", Text(select + "CenterArea/NextMedalRegion/NextMedalText"));
		}

		[Fact]
		public void PlayThrowsTheMenuCarFadesTheMusicAndLoadsTheGameWithTheSelectedLevel()
		{
			Start();
			Commands.Run("press startgame");
			// One press from Tutorial selects Take It Easy, the level the game later loads.
			Commands.Run("key DownArrow");
			AudioSource music = GameObject.Find("MainMenu").audio;
			Transform car = GameObject.Find("LevelSelectScreen/MenuCar").transform;
			Vector3 carStart = car.position;
			Commands.Run("press play");
			// Input is turned off as soon as play is pressed, so no second press can act during
			// the throw.
			Assert.False(MenuGUIController.singleton.InputEnabled);
			Commands.Run("wait 1");
			// After one second the car has moved more than 10 units along z.
			Assert.True(car.position.z > carStart.z + 10);
			Assert.Equal(0f, music.volume);
			// At one second the menu is still loaded. The game scene's LoadLevel appears after 1.6
			// s in total.
			Assert.Equal(LevelNames.mainMenu, Application.loadedLevelName);
			Commands.Run("wait 0.6");
			Assert.Contains("LoadLevel " + LevelNames.game, output.ToString());
			Assert.Equal("Take It Easy", GameController.levelObj.Name);
			Assert.Equal("Take It Easy", PlayerPrefs.GetString(PrefKeys.lastPlayedLevel));
		}

		[Fact]
		public void APrimaryControllerReadBeforeItsAwakeOutlivesTheSceneLoad()
		{
			// The hook runs before any Awake, so the getter must already return an instance. That
			// same instance must still be the singleton after the game scene loads.
			StartWith(() => Assert.NotNull(PrimaryController.Singleton));
			PrimaryController primary = PrimaryController.Singleton;
			Engine.LoadScene(LevelNames.game);
			Assert.Same(primary, PrimaryController.Singleton);
		}

		[Fact]
		public void ASoundPlayedBeforeTheAudioManagersAwakePlays()
		{
			// A clip played before the AudioManager's Awake still shows up as a Sound line in the
			// output.
			StartWith(() => AudioManager.Singleton.Play(new AudioClip { name = "early" }));
			Assert.Contains("Sound early", output.ToString());
		}

		[Fact]
		public void TheFirstRunWipesOldPrefsOnceAndTheJumpFlagOpensTheMenuOnLevelSelectOnce()
		{
			PlayerPrefs.SetInt(PrefKeys.playerPoints, 40);
			Start();
			// Without previousPrefsCleared the first run wipes the prefs and then sets the flag to
			// 1.
			Assert.Equal(0, PlayerPrefs.GetInt(PrefKeys.playerPoints));
			Assert.Equal(1, PlayerPrefs.GetInt(PrefKeys.previousPrefsCleared));

			PlayerPrefs.SetInt(PrefKeys.playerPoints, 40);
			PlayerPrefs.SetInt(PrefKeys.jumpToLevelSelect, 1);
			// On the second run the flag is already set, so the points survive. The jump flag
			// opens level select with its list camera on, then is reset to 0 so it acts only once.
			NewRun();
			Assert.Equal(40, PlayerPrefs.GetInt(PrefKeys.playerPoints));
			Assert.Equal(120, CameraPosition().x);
			Assert.True(List().cam.enabled);
			Assert.Equal(0, PlayerPrefs.GetInt(PrefKeys.jumpToLevelSelect));
		}
	}
}
