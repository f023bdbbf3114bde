// The main menu scene: its screens, buttons, level select and the persistent controllers, from the game's real classes.
using System;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void MainMenu()
		{
			MainMenuParts.Build();
		}

		static class MainMenuParts
		{
			// Screens lie side by side in the x/y plane; the camera looks along +z and moves in x and y to a screen.
			public static void Build()
			{
				// The phone discovery of ObtaNoWebDetection pings this address only.
				ObtaNo.SettingsManager.BROADCAST_ADDRESS = System.Net.IPAddress.Loopback;
				// The one click sound for the menu's buttons and the level editor dialogs; buttons
				// given null instead (the list's input area, the trophy medals, the background
				// catch-all) play none.
				AudioClip click = Clip("buttonClick");

				// Created first so its Update (the buttons' raycast) runs before the level list's in each frame.
				GameObject camGo = Place("Main Camera", null, 0, 0, -10, typeof(Camera), typeof(MenuGUIController));
				// The MainCamera tag is what Camera.main looks up, so other code reaching for the
				// main camera gets this one.
				camGo.tag = "MainCamera";
				Camera cam = camGo.GetComponent<Camera>();
				// Only the projection is switched; the orthographic size stays at Unity's default,
				// which frames the screens' buttons laid out between about -4.2 and 4.5 in y.
				cam.orthographic = true;
				// As a child at local z 1, the fade plane stays one unit in front of the camera
				// wherever MenuGUIController moves it, so it covers every screen alike.
				Renderer fade = Place("FadePlane", camGo.transform, 0, 0, 1, typeof(MeshRenderer), typeof(FadePlane)).renderer;
				fade.sharedMaterial = Mat("fadeBlack");
				// Disabled at start so the menu is not drawn over; the FadePlane component on the
				// same object is the one that can turn it on.
				fade.enabled = false;

				Make("PersistentGameController", null, typeof(PersistentGameController));
				Make("AudioManager", null, typeof(AudioManager)).GetComponent<AudioManager>().initialObjectCount = 4;
				// This lookup must run before the next line: at this point only a
				// PrimaryController carried over from an earlier scene, such as the level editor's
				// persistent one, can be found, and null means none was kept.
				PrimaryController kept = (PrimaryController)UnityEngine.Object.FindObjectOfType(typeof(PrimaryController));
				GameObject primary = Make("PrimaryController", null, typeof(LocalStorage), typeof(PrimaryController));
				// The same wiring as in the level editor scene, pointing the controller at the
				// LocalStorage on its own object.
				primary.GetComponent<PrimaryController>().localStorage = primary.GetComponent<LocalStorage>();
				// The level-select panel drives the kept PrimaryController (this scene's copy destroys itself when one was kept).
				Make("LevelSelectGUI", null, typeof(LevelSelectGUI)).GetComponent<LevelSelectGUI>().primaryController = kept != null ? kept : primary.GetComponent<PrimaryController>();
				Make("ModalDialog", null, typeof(ModalDialog)).GetComponent<ModalDialog>().dialogStyle = new GUIStyle();
				// The same setup as the editor's dialogs, except that the preview and spinner
				// textures are made here with no size given.
				LevelEditorDialogs dialogs = Make("LevelEditorDialogs", null, typeof(LevelEditorDialogs)).GetComponent<LevelEditorDialogs>();
				dialogs.dialogStyle = new GUIStyle();
				dialogs.clickSound = click;
				dialogs.desertPreview = Tex("desertPreview");
				dialogs.undergroundPreview = Tex("undergroundPreview");
				dialogs.forestPreview = Tex("forestPreview");
				dialogs.spinnerTexture = Tex("spinner");

				// Each screen is 40 units to the right of the previous one (start 0, credits 40,
				// legal 80, level select 120), so with the camera at x 0 only the start screen is
				// in view.
				Transform start = Make("StartScreen", null).transform;
				Transform credits = Place("CreditsScreen", null, 40, 0, 0).transform;
				Transform legal = Place("LegalScreen", null, 80, 0, 0).transform;
				Transform select = Place("LevelSelectScreen", null, 120, 0, 0).transform;

				// The start screen's main column: five 3 by 1 buttons stepping down 1.3 units,
				// from y 1.5 to y -3.7.
				Btn("startgame", start, 0, 1.5f, 3, 1, click);
				Btn("credits", start, 0, 0.2f, 3, 1, click);
				Btn("legalimmigration", start, 0, -1.1f, 3, 1, click);
				Btn("story", start, 0, -2.4f, 3, 1, click);
				Btn("quit", start, 0, -3.7f, 3, 1, click);
				Btn("resetgame", start, 5, -4, 1.5f, 1, click);
				// Only the renderer is kept; it goes to MainMenu together with the optionOn and
				// optionOff materials.
				Renderer musicToggle = Btn("musicToggle", start, -5, -4, 1, 1, click).renderer;
				Renderer gameCenterToggle = Btn("gameCenterToggle", start, -3.5f, -4, 1, 1, click).renderer;
				// A plain mesh, not a button, 0.8 above the toggle; MainMenu receives it as
				// gameCenterWord.
				GameObject gameCenterWord = Place("GameCenterWord", start, -3.5f, -3.2f, 0, typeof(MeshRenderer));
				Btn("BMIcon", start, 5, 4, 1, 1, click);

				// The credits start 17 units below the credits screen's centre, well under its
				// buttons at y -4; MainMenu gets this transform and a topHeightScrollingCredits of
				// 0.
				Transform scrollingCredits = Place("ScrollingCredits", credits, 0, -17, 0).transform;
				// The credits and legal screens each have a "gotostart" button, so both lead back
				// by the same action.
				Btn("gotostart", credits, -5.5f, -4, 1.5f, 1, click);
				Btn("lorvevellabs", credits, 5.5f, -4, 1.5f, 1, click);
				Btn("gotostart", legal, -5.5f, -4, 1.5f, 1, click);
				Btn("gotoquit", legal, 5.5f, -4, 1.5f, 1, click);
				Btn("smuggletruck.com", legal, -2, -4, 3, 1, click);
				Btn("lorvevellabs.com", legal, 2, -4, 3, 1, click);

				// Built before the MainMenu object, so the level select's components exist before
				// any of the menu's own.
				LevelSelectParts(select, click);

				GameObject menuGo = Make("MainMenu", null, typeof(AudioSource), typeof(MainMenu), typeof(MenuCarLauncher));
				AudioSource music = menuGo.GetComponent<AudioSource>();
				music.clip = Clip("menuMusic");
				music.loop = true;
				music.volume = 0.8f;
				// Parented to the level select screen, the car sits at world (124, -2, 0);
				// kinematic, so neither gravity nor collisions move it on their own, and
				// MenuCarLauncher gets its Rigidbody.
				Rigidbody car = Place("MenuCar", select, 4, -2, 0, typeof(MeshRenderer), typeof(Rigidbody)).rigidbody;
				car.isKinematic = true;
				menuGo.GetComponent<MenuCarLauncher>().car = car;

				GameObject detectionGo = Make("ObtaNoWebDetection", null, typeof(ObtaNoWebDetection), typeof(IphonesAvailable));
				ObtaNoWebDetection detection = detectionGo.GetComponent<ObtaNoWebDetection>();
				detection.AppUID = "ObtaNoGame";
				detection.connectedAudioClip = Clip("phoneConnected");
				// Four logo materials, all handed to the detection component, which swaps between
				// them.
				detection.bmLogoMat = Mat("bmLogo");
				detection.bmLogoWithDeviceMat = Mat("bmLogoWithDevice");
				detection.bmLogoErrorMat = Mat("bmLogoError");
				detection.bmLogoWithConnectionMat = Mat("bmLogoWithConnection");

				MainMenu menu = menuGo.GetComponent<MainMenu>();
				menu.musicToggleRenderer = musicToggle;
				menu.gameCenterToggleRenderer = gameCenterToggle;
				menu.gameCenterWord = gameCenterWord;
				menu.optionOn = Mat("optionOn");
				menu.optionOff = Mat("optionOff");
				menu.snugglePlushChar = Mat("snugglePlushChar");
				menu.smuggleImmigrantChar = Mat("smuggleImmigrantChar");
				menu.smuggleWord = Mat("smuggleWord");
				menu.snuggleWord = Mat("snuggleWord");
				menu.scrollingCredits = scrollingCredits;
				// Together with scrollingCredits this sets where the credit roll is measured from.
				menu.topHeightScrollingCredits = 0;
				menu.clickClip = Clip("medalClick");
				menu.bmDetection = detection;

				MenuGUIController gui = camGo.GetComponent<MenuGUIController>();
				gui.cam = cam;
				gui.menu = menu;
				// Unlike the editor's (0, 0, 0), this lets the camera move in x and y to reach a
				// screen.
				gui.cameraMoveAxes = new Int3(1, 1, 0);
				// The keys "credits" and "legalimmigration" are the same strings as two
				// start-screen buttons' actions; "startgame" is not among them.
				gui.screens = new StringTransformPair[] {
					new StringTransformPair("start", start), new StringTransformPair("credits", credits),
					new StringTransformPair("legalimmigration", legal), new StringTransformPair("levelselect", select) };
				// Closes the loop: the GUI controller refers to the menu and the menu back to it.
				menu.guiCtrl = gui;
			}

			// The level select screen. The level list is made before the trophy case and both before LevelSelect,
			// whose Start needs their Starts done; the list's camera and items lie far off at x = 1000.
			static void LevelSelectParts(Transform screen, AudioClip click)
			{
				// At the screen's origin, so it lies at world x 120, and everything below is
				// placed relative to it.
				GameObject selectGo = Place("LevelSelect", screen, 0, 0, 0);

				// The list's viewport on screen is its bounds' rect; a press there lets the list take the click.
				GameObject bounds = Btn("LevelListInput", selectGo.transform, -3.5f, 0.25f, 5.5f, 7.5f, null);
				// Renamed after Btn; the Button's action stays "LevelListInput".
				bounds.name = "ScrollerBackground";
				bounds.GetComponent<Button>().actionOnDown = true;
				// The empty mesh gives the renderer a mesh filter; the list reads its viewport
				// from this renderer through boundsRenderer.
				bounds.AddComponent<MeshFilter>().sharedMesh = new Mesh();
				bounds.transform.localScale = new Vector3(5.5f, 7.5f, 0.1f);
				// Under the 5.5 by 7.5 scale a unit collider covers exactly that area, where
				// keeping the size given to Btn would multiply it by the scale a second time.
				bounds.GetComponent<BoxCollider>().size = Vector3.one;

				// Local x 880 under the screen at x 120 puts the list's camera at world x 1000,
				// far from every screen, so its items never show in the main camera.
				GameObject listGo = Place("LevelList", selectGo.transform, 880, 0, 0, typeof(Camera), typeof(LevelListNew));
				Camera listCam = listGo.GetComponent<Camera>();
				// The orthographic size set in mySettings below, 3.75, is half the 7.5-unit height
				// of the bounds, so the list's view and its on-screen area have the same height.
				listCam.orthographic = true;
				LevelListNew list = listGo.GetComponent<LevelListNew>();
				list.cam = listCam;
				list.camT = listGo.transform;
				list.boundsRenderer = bounds.renderer;
				list.scrollSpeedModifier = 0.01f;
				list.scrollWheelSpeedModifier = 0.5f;
				// Starting counts of the pooled bucket and level items.
				list.initialBucketItemCount = 3;
				list.initialLevelItemCount = 8;
				list.clickSound = Clip("levelClick");
				list.popSound = Clip("pop");
				// An empty object turned into a template; the progress bar later reuses this same
				// prefab.
				list.unlockFX = Prefab(Make("UnlockFX", null));
				// Mats appends the index, giving listMedal0 to listMedal6.
				list.medalMaterials = Mats("listMedal", 7);
				list.mySettings = new LevelListNew.LevelListNewSettings();
				list.mySettings.orthographicSize = 3.75f;
				list.mySettings.normalFont = Font("normalFont");
				list.mySettings.boldFont = Font("boldFont");
				list.mySettings.normalBlackFontMaterial = Mat("normalBlackFont");
				list.mySettings.boldBlackFontMaterial = Mat("boldBlackFont");
				list.mySettings.boldWhiteFontMaterial = Mat("boldWhiteFont");
				// Matches the -2.5 at which the item prefabs place their text; a selected row's
				// text sits 0.2 further right.
				list.mySettings.normalTextPos = -2.5f;
				list.mySettings.selectedTextPos = -2.3f;
				list.mySettings.levelItemGap = 0.6f;
				list.mySettings.bucketItemGap = 0.8f;

				// Item prefabs: a row's collider spans the list's width.
				GameObject levelItemGo = Make("LevelItem", null, typeof(BoxCollider), typeof(LevelItem));
				LevelItem levelItem = levelItemGo.GetComponent<LevelItem>();
				// 5.5 wide, the same width as the list's bounds, so a click anywhere across a row
				// hits its item.
				levelItemGo.GetComponent<BoxCollider>().size = new Vector3(5.5f, 0.5f, 0.1f);
				levelItem.itemCollider = levelItemGo.collider;
				levelItem.levelText = Text("Text", levelItemGo.transform, -2.5f, 0);
				levelItem.levelTextRenderer = levelItem.levelText.renderer;
				// Across the row the medal sits at the right end (2.3) and the lock at the left
				// (-2.6), just past the text's start at -2.5.
				levelItem.medalRenderer = Place("Medal", levelItemGo.transform, 2.3f, 0, 0, typeof(MeshRenderer)).renderer;
				levelItem.lockRenderer = Place("Lock", levelItemGo.transform, -2.6f, 0, 0, typeof(MeshRenderer)).renderer;
				list.levelItemPrefab = Prefab(levelItemGo);
				GameObject bucketItemGo = Make("BucketItem", null, typeof(BucketItem));
				BucketItem bucketItem = bucketItemGo.GetComponent<BucketItem>();
				bucketItem.bucketText = Text("Text", bucketItemGo.transform, -2.5f, 0);
				bucketItem.bucketTextRenderer = bucketItem.bucketText.renderer;
				bucketItem.bucketBgRenderer = Make("Bg", bucketItemGo.transform, typeof(MeshRenderer)).renderer;
				// Each bucket template starts with its own empty list of level items.
				bucketItem.levelItems = new System.Collections.Generic.List<LevelItem>();
				list.bucketItemPrefab = Prefab(bucketItemGo);
				list.levelSeparatorPrefab = Prefab(Make("LevelSeparator", null, typeof(MeshRenderer)));

				// The trophy case's medals are named as LevelScore keys them and are the medal:N buttons.
				GameObject caseGo = Place("TrophyCase", selectGo.transform, 3, 2.5f, 0, typeof(LevelSelect_TrophyCase));
				LevelSelect_TrophyCase trophyCase = caseGo.GetComponent<LevelSelect_TrophyCase>();
				// Both arrays hold five entries, filled by the loop below, one per medal.
				trophyCase.earnedMedalRenderers = new Renderer[5];
				trophyCase.trophyShadowRenderers = new Renderer[5];
				for (int i = 0; i < 5; i++)
				{
					// Medals i = 0 to 4 sit at x -2 to 2, one unit apart, so each 0.9-wide button
					// leaves a 0.1 gap; their actions run from "medal:0" to "medal:4".
					GameObject medal = Btn("medal:" + i, caseGo.transform, i - 2, 0, 0.9f, 0.9f, null);
					// LevelScore.medalObjectNames needs at least five entries, or this indexing
					// throws.
					medal.name = LevelScore.medalObjectNames[i];
					trophyCase.earnedMedalRenderers[i] = medal.renderer;
					// At z 0.1 each shadow is just behind its medal, since the camera looks along
					// +z.
					trophyCase.trophyShadowRenderers[i] = Place(medal.name + "Shadow", caseGo.transform, i - 2, 0, 0.1f, typeof(MeshRenderer)).renderer;
				}
				trophyCase.tutorialMedalRenderer = Place("TutorialMedal", caseGo.transform, 0, 0, 0, typeof(MeshRenderer)).renderer;
				trophyCase.tutorialShadowRenderer = Place("TutorialShadow", caseGo.transform, 0, 0, 0.1f, typeof(MeshRenderer)).renderer;
				trophyCase.trophyCaseLabelRenderer = Place("TrophyCaseLabel", caseGo.transform, 0, 0.8f, 0, typeof(MeshRenderer)).renderer;
				trophyCase.medalSelectorCircleMat = Mat("medalSelectorCircle");
				trophyCase.medalSelectorRectMat = Mat("medalSelectorRect");
				// At z -0.5 the selector is in front of the medals; it is not assigned to any
				// field here.
				Place("medalSelector", caseGo.transform, 0, 0, -0.5f, typeof(MeshRenderer));

				// Groups the two regions, 1 unit above (next medal) and 1 below (best run) a point
				// at (3, -0.5).
				GameObject center = Place("CenterArea", selectGo.transform, 3, -0.5f, 0);
				GameObject nextGo = Place("NextMedalRegion", center.transform, 0, 1, 0, typeof(LevelSelect_NextMedalRegion));
				LevelSelect_NextMedalRegion next = nextGo.GetComponent<LevelSelect_NextMedalRegion>();
				next.trophyCase = trophyCase;
				next.regionParent = nextGo;
				next.nextMedalRenderer = Place("NextMedal", nextGo.transform, -1.5f, 0, 0, typeof(MeshRenderer)).renderer;
				next.nextMedalText = Text("NextMedalText", nextGo.transform, 0, 0.5f);
				next.medalEarnedText = Text("MedalEarnedText", nextGo.transform, 0, 1);
				// The word labels sit at x 1, on the same rows (y -0.2 and -0.6) as the
				// requirement texts at x 0.
				next.nextMedalRegionWords = Place("NextMedalWords", nextGo.transform, 0, 0, 0);
				Place("TimeWord", next.nextMedalRegionWords.transform, 1, -0.2f, 0, typeof(MeshRenderer));
				Place("CargoWord", next.nextMedalRegionWords.transform, 1, -0.6f, 0, typeof(MeshRenderer));
				next.timeRequirementText = Text("TimeRequirement", nextGo.transform, 0, -0.2f);
				next.cargoRequirementText = Text("CargoRequirement", nextGo.transform, 0, -0.6f);
				// On the time row, at the same spot as the time requirement text.
				next.infinityRenderer = Place("Infinity", nextGo.transform, 0, -0.2f, 0, typeof(MeshRenderer)).renderer;
				next.tutorialNextMedalDescriptionRenderer = Text("TutorialDescription", nextGo.transform, 0, -0.4f).renderer;
				next.tutorialMedalMaterial = Mat("tutorialMedal");
				next.visaCardMaterial = Mat("visaCard");
				next.visaCardSnuggleMaterial = Mat("visaCardSnuggle");
				next.desertLevelPreviewMat = Mat("desertLevelPreview");
				next.undergroundLevelPreviewMat = Mat("undergroundLevelPreview");
				next.forestLevelPreviewMat = Mat("forestLevelPreview");

				GameObject bestGo = Place("BestRunRegion", center.transform, 0, -1, 0, typeof(LevelSelect_BestRunRegion));
				LevelSelect_BestRunRegion best = bestGo.GetComponent<LevelSelect_BestRunRegion>();
				best.regionParent = bestGo;
				// Two rows, at y 0 and -0.5: label at -1.5, value at 0.5 and unit word at 1.5.
				best.fastestRunLabelText = Text("FastestRunLabel", bestGo.transform, -1.5f, 0);
				best.bestTimeText = Text("BestTime", bestGo.transform, 0.5f, 0);
				best.secondsWordT = Place("SecondsWord", bestGo.transform, 1.5f, 0, 0, typeof(MeshRenderer)).transform;
				best.bestRunCargoLabelText = Text("BestRunCargoLabel", bestGo.transform, -1.5f, -0.5f);
				best.bestNumCargoText = Text("BestNumCargo", bestGo.transform, 0.5f, -0.5f);
				best.cargoWordT = Place("CargoWord", bestGo.transform, 1.5f, -0.5f, 0, typeof(MeshRenderer)).transform;

				GameObject top = Place("TopBanner", selectGo.transform, 0, 0, 0);
				GameObject bottom = Place("BottomBanner", selectGo.transform, 0, 0, 0);
				Btn("GameLevels", top.transform, -4.5f, 4.5f, 2, 0.6f, click);
				Btn("MyLevels", top.transform, -2, 4.5f, 2, 0.6f, click);
				Btn("unlockbucket", top.transform, 6, 4.5f, 1, 0.6f, click);
				Btn("backtomenu", bottom.transform, -5, -4.2f, 1.5f, 0.6f, click);
				// Clicks that hit no other button land on the screen's background.
				Btn("selectNothing", selectGo.transform, 0, 0, 13.4f, 10, null).transform.localPosition = new Vector3(0, 0, 1);

				// Centred at x -3.5, the same x as the list's bounds, just below the list.
				BucketProgressBar bar = Place("BucketProgressBar", bottom.transform, -3.5f, -3.75f, 0, typeof(BucketProgressBar)).GetComponent<BucketProgressBar>();
				bar.fillT = Place("Fill", bar.transform, 0, 0, 0, typeof(MeshRenderer)).transform;
				bar.fillT.localScale = new Vector3(5, 0.2f, 1);
				bar.ratioText = Text("Ratio", bar.transform, 2.8f, 0);
				bar.unlockFX = list.unlockFX;

				// LevelSelect last: its Awake loads the buckets and its Start needs the parts above started.
				LevelSelect levelSelect = selectGo.AddComponent<LevelSelect>();
				levelSelect.nextMedalRegion = next;
				levelSelect.bestRunRegion = best;
				levelSelect.trophyCase = trophyCase;
				levelSelect.levelNameText = Text("LevelName", top.transform, 3, 4.2f);
				levelSelect.levelDescriptionText = Text("LevelDescription", top.transform, 3, 3.7f);
				levelSelect.guestAuthorRegion = Place("GuestAuthorRegion", top.transform, 3, 3.3f, 0);
				levelSelect.guestAuthorText = Text("GuestAuthor", levelSelect.guestAuthorRegion.transform, 0, 0);
				levelSelect.lbLevelRegion = Place("LeaderboardRegion", top.transform, 5, 3.3f, 0, typeof(MeshRenderer));
				levelSelect.leaderboardButton = Place("LeaderboardButton", top.transform, 6, 3.3f, 0, typeof(MeshRenderer));
				levelSelect.playLevelButton = Place("PlayButton", bottom.transform, 4.5f, -3.3f, 0, typeof(MeshRenderer));
				// The clickable "play" button shares the spot of the PlayButton mesh; LevelSelect
				// keeps both.
				levelSelect.playlevelButtonColliderGO = Btn("play", bottom.transform, 4.5f, -3.3f, 2.5f, 1, click);
				// At z 0.1 the glow is just behind the play button; its Animation component is
				// passed on in the next line.
				levelSelect.playButtonGlowRenderer = Place("PlayButtonGlow", bottom.transform, 4.5f, -3.3f, 0.1f, typeof(MeshRenderer), typeof(Animation)).renderer;
				levelSelect.playButtonGlowAnimation = levelSelect.playButtonGlowRenderer.animation;
				// Two materials each, named playButton0 and playButton1, and editButton0 and
				// editButton1.
				levelSelect.playButtonMaterials = Mats("playButton", 2);
				levelSelect.editButtonMaterials = Mats("editButton", 2);
				levelSelect.createNewLevelButton = Btn("NewLevel", bottom.transform, -2.5f, -4.2f, 1.5f, 0.6f, click);
				levelSelect.deleteLevelButton = Btn("deleteLevel", bottom.transform, -0.9f, -4.2f, 1.2f, 0.6f, click);
				// Six earned materials against five unearned; the six earnedMedalText lines below
				// match the six earned materials one to one.
				levelSelect.earnedMedalMaterials = Mats("earnedMedal", 6);
				levelSelect.unearnedMedalMaterials = Mats("unearnedMedal", 5);
				levelSelect.visaMedalSnuggle = Mat("visaMedalSnuggle");
				levelSelect.visaMedalUnearnedSnuggle = Mat("visaMedalUnearnedSnuggle");
				levelSelect.visaMedalOriginal = Mat("visaMedalOriginal");
				levelSelect.visaMedalUnearnedOriginal = Mat("visaMedalUnearnedOriginal");
				levelSelect.earnedMedalText = new string[] { "Bronze Medal Earned!", "Silver Medal Earned!", "Gold Medal Earned!", "Visa Card Earned!", "Smuggler's Run Earned!", "Tutorial Medal Earned!" };
			}

			static TextMesh Text(string name, Transform parent, float x, float y)
			{
				// Every label is a TextMesh with its MeshRenderer at z 0 in its parent's plane.
				return Place(name, parent, x, y, 0, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
			}

			// Out of the scene, as a template; pooled copies that the list does not use stay out of sight at its place.
			static GameObject Prefab(GameObject go)
			{
				// At y -1000 the template and any copies the list leaves unused stay far below
				// every screen and the list's camera.
				go.transform.position = new Vector3(0, -1000, 0);
				return Engine.MakePrefab(go);
			}

			/// <summary>
			/// Resources.Load returns null for a missing name, and the cast then yields a null
			/// Font.
			/// </summary>
			static Font Font(string name) { return (Font)Resources.Load(name, typeof(Font)); }

			static Material[] Mats(string name, int count)
			{
				// Names run from name + 0 to name + (count - 1), e.g. earnedMedal0 to earnedMedal5
				// for 6; a count of 0 gives an empty array.
				Material[] mats = new Material[count];
				for (int i = 0; i < count; i++)
				{
					mats[i] = Mat(name + i);
				}
				return mats;
			}
		}
	}
}
