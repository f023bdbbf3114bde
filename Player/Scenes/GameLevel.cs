// The GameLevel scene: GameController with its HUD (pause and death menus, counters, progress bar, the level select
// that the end of a level slides in), the truck (/Car), the passengers (/allImmigrants) and the level built from its
// document through Level; the prefabs the document's types name are placeholders with the parts their scripts use.
using System;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// The additive flag is not used, so the same objects are built whether the scene is loaded
		/// alone or on top of another scene.
		/// </summary>
		static void GameLevel(bool additive)
		{
			GameLevelParts.Build();
		}

		// Kept in their own class so that the other scenes' helpers cannot clash with these names.
		public static class GameLevelParts
		{
			// The truck stands on the start tile: its chassis box on the ground, the wheels feel the ground from 0.1 above it.
			static readonly Vector3 carStart = new Vector3(0, 0.3f, 6);
			// The HUD is far off the level so that its buttons never touch the level's bodies; its camera looks along +x.
			static readonly Vector3 hudOrigin = new Vector3(1000, 0, 0);

			public static void Build()
			{
				// The level templates are filled first. Later Prefab calls for the same names then
				// get the filled objects, such as the crate that DropShip's cargo list uses.
				LevelPrefabs();
				// A new one is made only when no instance has set the singleton, so building the
				// scene again does not add a second one.
				if (PersistentGameController.singleton == null)
				{
					Make("PersistentGameController", null, typeof(PersistentGameController));
				}
				Make("SlowAllAudio", null, typeof(SlowAllAudio));
				Make("TutorialEndGameHandler", null, typeof(TutorialEndGameHandler));
				Make("BoxColliderCreator", null, typeof(BoxColliderCreator));
				LevelThemeManager themes = Themes();

				// The camera is placed at the car's start plus (40, 4, 10). That equals
				// TruckCamera's default offset, so the camera starts where its LateUpdate would
				// aim with no zoom.
				GameObject camGo = Obj("Main Camera", null, carStart + new Vector3(40, 4, 10), typeof(Camera), typeof(TruckCamera));
				camGo.tag = "MainCamera";
				// A yaw of -90 turns the forward axis from +z to -x. From x = +40 the camera then
				// looks back at the level's y/z plane side on.
				camGo.transform.rotation = Quaternion.Euler(0, -90, 0);
				TruckCamera truckCam = camGo.GetComponent<TruckCamera>();

				GameObject car = Car(truckCam);
				// The target is set before the camera's Start runs, so Start snaps the camera to
				// target plus offset.
				truckCam.target = car.transform;
				// The position is read after Car has placed the root at carStart.
				Passengers(car.transform.position);

				GameObject ctrlGo = Make("GameController", null, typeof(AudioSource), typeof(LevelTimer), typeof(GameInput), typeof(Animation), typeof(GameController));
				GameController ctrl = ctrlGo.GetComponent<GameController>();
				// Where the truck shows on screen (GUI coordinates) while the camera follows it: a click there sounds the horn.
				ctrlGo.GetComponent<GameInput>().carRect = new Rect(280, 390, 140, 120);
				GameGUIController gui = Hud(ctrl, car.transform);

				// The source is set to loop and not to play on awake. The clip is not set here;
				// GameController gets the music clip lists below.
				AudioSource music = ctrlGo.GetComponent<AudioSource>();
				music.playOnAwake = false;
				music.loop = true;
				ctrl.guiCtrl = gui;
				ctrl.carRb = car.rigidbody;
				ctrl.carAudio = car.audio;
				ctrl.musicAudio = music;
				ctrl.victorySound = Clip("victory");
				ctrl.drumAnticipation = Clip("drumAnticipation");
				ctrl.babyCatchSound = Clip("babyCatch");
				ctrl.desertMusicClips = new AudioClip[] { Clip("desertMusic") };
				ctrl.undergroundMusicClips = new AudioClip[] { Clip("undergroundMusic") };
				ctrl.forestMusicClips = new AudioClip[] { Clip("forestMusic") };
				ctrl.menuMusicClip = Clip("menuMusic");
				ctrl.clickClip = Clip("click");
				ctrl.levelTimer = ctrlGo.GetComponent<LevelTimer>();
				ctrl.gameCamScript = truckCam;
				ctrl.topHUDAnimation = ctrlGo.GetComponent<Animation>();
				// This reads gui.bottomHUD, which Hud assigned, so it depends on the Hud call
				// above.
				ctrl.bottomHUDAnimation = gui.bottomHUD.GetComponent<Animation>();
				ctrl.levelThemeManager = themes;
				// This is the static field that Hud filled through LevelSelectPanel.
				ctrl.trophyCase = trophyCase;
				DirtDecoSpawner deco = Obj("DirtDecoSpawner", null, new Vector3(0.5f, 0, 0), typeof(DirtDecoSpawner)).GetComponent<DirtDecoSpawner>();
				// The bone and stone templates are only loaded by name here and are never filled.
				deco.decoPrefabs = new GameObject[] { Prefab("bone"), Prefab("stone") };
				ctrl.uDecoSpawner = deco;
			}

			/// <summary>
			/// Builds one theme per level type. The sky object, the clouds parent and the shared
			/// ground, crust and sky materials are also set here.
			/// </summary>
			static LevelThemeManager Themes()
			{
				GameObject go = Make("LevelThemeManager", null, typeof(LevelThemeManager));
				LevelThemeManager m = go.GetComponent<LevelThemeManager>();
				// Underground is built with sky set to false, so it gets no clouds prefab and no
				// sky texture.
				m.levelThemes = new LevelTheme[] { Theme(LevelObject.LevelTypes.desert, true), Theme(LevelObject.LevelTypes.underground, false), Theme(LevelObject.LevelTypes.forest, true) };
				m.cloudsParentT = Make("Clouds", null).transform;
				m.groundMaterial = Mat("ground");
				m.crustMaterial = Mat("crust");
				m.skyMaterial = Mat("sky");
				m.sky = Make("Sky", null, typeof(MeshRenderer));
				return m;
			}

			static LevelTheme Theme(LevelObject.LevelTypes type, bool sky)
			{
				LevelTheme t = new LevelTheme();
				t.levelType = type;
				// Asset names are the enum value's name plus a suffix. For example, desert loads
				// "desertBackground", "desertClouds", "desertSky", "desertGround" and
				// "desertCrust".
				t.backgroundPrefab = Prefab(type + "Background");
				t.cloudsPrefab = sky ? Prefab(type + "Clouds") : null;
				t.skyTexture = sky ? Tex(type + "Sky") : null;
				t.skyTextureScale = Vector2.one;
				t.skyColor = Color.white;
				t.groundTexture = Tex(type + "Ground");
				t.crustTexture = Tex(type + "Crust");
				// The chained assignment gives both the ground and crust scales (1, 1).
				t.groundTextureScale = t.crustTextureScale = Vector2.one;
				return t;
			}

			// /Car: the body (chassis, cab and tailgate around the bed) on layer Car, the wheels, the cargo trigger over the
			// bed, reaching up to where babies wait, and the rocket.
			static GameObject Car(TruckCamera truckCam)
			{
				// The root holds the body and the chassis box, which is 2 wide on x, 0.6 tall and
				// 5 long on z, the driving axis.
				GameObject car = Obj("Car", null, carStart, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(CarUtil));
				car.layer = Layers.carLayer;
				car.rigidbody.mass = 800;
				car.rigidbody.drag = 0.2f;
				car.GetComponent<BoxCollider>().size = new Vector3(2, 0.6f, 5);
				// The cab box spans z 0.5 to 2.5 at the front, the end where wheelFR sits. The
				// tailgate box spans z -2.5 to -2.3 at the back.
				Box("cab", car.transform, new Vector3(0, 0.9f, 1.5f), new Vector3(2, 1.2f, 2), Layers.carLayer, false);
				Box("tailgate", car.transform, new Vector3(0, 0.6f, -2.4f), new Vector3(2, 0.6f, 0.2f), Layers.carLayer, false);
				// The trigger is centred at local y 1.95 and is 3.3 tall, so it spans y 0.3 to
				// 3.6, from the chassis top upward. On z it is centred at -0.9 and is 2.8 long, so
				// it spans -2.3 to 0.5. That runs from the tailgate's inner face to the cab's back
				// face.
				GameObject cargo = Box("cargoTrigger", car.transform, new Vector3(0, 1.95f, -0.9f), new Vector3(2, 3.3f, 2.8f), Layers.cargoTriggerLayer, true);
				cargo.AddComponent<CargoTrigger>();
				AudioSource engine = car.audio;
				engine.clip = Clip("truckEngine");
				engine.loop = true;
				engine.volume = 0;
				car.GetComponent<CarUtil>().hornClip = Clip("horn");

				// The rocket sits at z -2.7, just behind the tailgate. Rocket and RocketPowerup
				// are linked to each other in both directions.
				GameObject rocketGo = Obj("rocket", car.transform, new Vector3(0, 0.5f, -2.7f), typeof(Rocket), typeof(RocketPowerup));
				Rocket rocket = rocketGo.GetComponent<Rocket>();
				rocket.powerup = rocketGo.GetComponent<RocketPowerup>();
				rocket.powerup.rocket = rocket;
				rocket.carRb = car.rigidbody;
				rocket.fireClip = Clip("rocket");

				JControlledCar jcar = car.AddComponent<JControlledCar>();
				// With the car at carStart (y 0.3), local y -0.2 puts the wheel points at world y
				// 0.1. The wheels sit at z +1.8 and -1.8, near the chassis's ends at ±2.5.
				jcar.wheelFR = Obj("wheelFR", car.transform, new Vector3(0, -0.2f, 1.8f)).transform;
				jcar.wheelBR = Obj("wheelBR", car.transform, new Vector3(0, -0.2f, -1.8f)).transform;
				jcar.wheelShineFront = Obj("wheelShineFront", car.transform, Vector3.zero).transform;
				jcar.wheelShineBack = Obj("wheelShineBack", car.transform, Vector3.zero).transform;
				jcar.audioSource = engine;
				jcar.carExhaust = Obj("exhaust", car.transform, new Vector3(0, 0, -2.5f), typeof(ParticleEmitter)).GetComponent<ParticleEmitter>();
				jcar.truckCam = truckCam;
				jcar.tiltSensitivity = 4;
				jcar.accelerationMinMax = new Vector2(-1, 1);
				jcar.impacts = new AudioClip[] { Clip("impact") };
				jcar.impactsGround = new AudioClip[] { Clip("impactGround") };
				return car;
			}

			// /allImmigrants: the manager and nine passengers standing in the truck's bed, three by three.
			static void Passengers(Vector3 carPos)
			{
				// Passengers are built in world space from the car's position and are not parented
				// to the car.
				GameObject all = Make("allImmigrants", null);
				for (int i = 0; i < 9; i++)
				{
					// Columns run across x by i % 3 and rows run along z by the integer i / 3. For
					// example, i = 0 gives offset (-0.7, 0.72, -1.9), i = 4 gives (0, 0.72, -0.9)
					// and i = 8 gives (0.7, 0.72, 0.1). All rows lie inside the cargo trigger's z
					// range of -2.3 to 0.5.
					Vector3 pos = carPos + new Vector3(-0.7f + 0.7f * (i % 3), 0.72f, -1.9f + (i / 3));
					// Names are 1-based: immigrant1 to immigrant9.
					GameObject p = Obj("immigrant" + (i + 1), all.transform, pos);
					Person(p, typeof(Immigrant), new Vector3(0.6f, 0.8f, 0.6f));
				}
				// The manager is added only after all nine children exist under allImmigrants.
				ImmigrantManager m = all.AddComponent<ImmigrantManager>();
				m.screamClips = new AudioClip[] { Clip("scream1"), Clip("scream2"), Clip("scream3") };
				m.babyScreamClips = new AudioClip[] { Clip("babyScream") };
				// There is one snuggle scream per passenger, loaded as snuggleScream1 to
				// snuggleScream9.
				m.screamClipsSnuggle = new AudioClip[9];
				for (int i = 0; i < 9; i++)
				{
					m.screamClipsSnuggle[i] = Clip("snuggleScream" + (i + 1));
				}
				m.babyScreamClipsSnuggle = new AudioClip[] { Clip("snuggleBabyScream") };
			}

			// A passenger's parts: body, box, the in-cargo force and joint, and a mesh whose texture cell picks the face.
			static void Person(GameObject p, Type script, Vector3 size)
			{
				p.layer = Layers.immigrantLayer;
				p.AddComponent<Rigidbody>();
				p.AddComponent<BoxCollider>().size = size;
				p.AddComponent<ConstantForce>();
				p.AddComponent<ConfigurableJoint>();
				p.AddComponent<MeshRenderer>();
				// The quad lies in the x = 0 plane, 0.8 tall on y and 0.5 wide on z, facing the
				// side camera.
				Mesh mesh = NewMesh(new Vector3(0, -0.4f, -0.25f), new Vector3(0, -0.4f, 0.25f), new Vector3(0, 0.4f, -0.25f), new Vector3(0, 0.4f, 0.25f));
				// u runs 0 to 1 across the quad, so WorldUVMesh.SetUVRange can narrow it to one
				// cell. For example, index 2 of count 4 maps u to (2 + 0) / 4 = 0.5 and (2 + 1) /
				// 4 = 0.75.
				mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
				p.AddComponent<MeshFilter>().sharedMesh = mesh;
				// The passenger's own script is added last, after every part listed above is in
				// place.
				p.AddComponent(script);
			}

			/// <summary>
			/// Hud writes this field through LevelSelectPanel and Build reads it. The value is kept
			/// from one build of the scene to the next.
			/// </summary>
			static LevelSelect_TrophyCase trophyCase;

			static GameGUIController Hud(GameController ctrl, Transform car)
			{
				// The HUD camera is orthographic and turned by a yaw of +90, so it looks along +x.
				// Children at local x = 10 are in front of it, and local z moves things across the
				// screen.
				GameObject hud = Obj("HUD", null, hudOrigin);
				Camera cam = Obj("HUDCamera", hud.transform, Vector3.zero, typeof(Camera)).GetComponent<Camera>();
				cam.orthographic = true;
				cam.transform.rotation = Quaternion.Euler(0, 90, 0);

				GameObject bottom = Obj("BottomHUD", hud.transform, new Vector3(10, -4.2f, 0), typeof(Animation));
				// The count sits at z -5.5, to one side of the bottom bar.
				TextMesh count = Text("numCaughtImmigrants", bottom.transform, new Vector3(0, 0, -5.5f), "0");
				count.gameObject.AddComponent<Animation>();
				LevelProgress progress = Obj("progressBar", bottom.transform, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(LevelProgress)).GetComponent<LevelProgress>();
				// The bar mesh has two vertices spanning z -4 to 4, a strip 8 across the screen
				// and 0.2 tall.
				progress.GetComponent<MeshFilter>().sharedMesh = NewMesh(new Vector3(0, -0.1f, -4), new Vector3(0, 0.1f, 4));
				progress.progressRenderer = progress.renderer;
				progress.truckPlane = Obj("truckPlane", bottom.transform, Vector3.zero, typeof(MeshRenderer)).transform;
				progress.car = car;
				progress.babyHUDPrefab = Prefab("babyMarker");
				progress.babyMarkerOffset = new Vector3(-0.5f, 0.3f, 0);

				// The pause button's parent is 4.3 above the HUD centre and 6 across on z.
				GameObject pauseParent = Obj("pauseParent", hud.transform, new Vector3(10, 4.3f, 6));
				Button(pauseParent.transform, "pauseButton", Vector3.zero, "pause");
				// Both points are world positions 10 in front of the HUD camera, with the hidden
				// one 20 higher. The pause and death menus have no parent, so hudOrigin is added
				// here explicitly.
				Vector3 hidden = hudOrigin + new Vector3(10, 20, 0), shown = hudOrigin + new Vector3(10, 0, 0);
				GameObject pause = Obj("pauseMenu", null, hidden);
				Button(pause.transform, "resumeButton", new Vector3(0, 1.5f, 0), "resume");
				Button(pause.transform, "restartButton", new Vector3(0, 0.5f, 0), "restart");
				Button(pause.transform, "levelSelectButton", new Vector3(0, -0.5f, 0), "backtolevelselect");
				Button(pause.transform, "menuButton", new Vector3(0, -1.5f, 0), "backtomenu");
				// The death menu has the same restart, level select and menu buttons as the pause
				// menu, without resume. It also starts at the hidden position.
				GameObject death = Obj("carFlipMenu", null, hidden);
				Button(death.transform, "restartButton", new Vector3(0, 0.5f, 0), "restart");
				Button(death.transform, "levelSelectButton", new Vector3(0, -0.5f, 0), "backtolevelselect");
				Button(death.transform, "menuButton", new Vector3(0, -1.5f, 0), "backtomenu");
				// A GUITexture's position is in viewport units, so (0.5, 0.5) centres it on the
				// screen. It stays disabled until something enables it.
				GUITexture black = Obj("menuBlackBg", null, new Vector3(0.5f, 0.5f, 0), typeof(GUITexture)).GetComponent<GUITexture>();
				black.enabled = false;

				GameObject bubble = Obj("bubbleGroup", hud.transform, new Vector3(10, -2, 0));
				TextMesh quote = Text("bubbleText", bubble.transform, Vector3.zero, "");
				Achievement achievement = Obj("achievement", hud.transform, new Vector3(10, 12, 0), typeof(Achievement)).GetComponent<Achievement>();
				achievement.achievementText = Text("achievementText", achievement.transform, Vector3.zero, "");
				Score score = Obj("score", hud.transform, new Vector3(10, 2.5f, 0), typeof(Score)).GetComponent<Score>();
				score.babyText = Text("babyText", score.transform, Vector3.zero, "Baby caught!");

				// The trophy case is kept in the static field so that Build can hand it to
				// GameController.
				trophyCase = LevelSelectPanel(hud.transform).trophyCase;

				GameGUIController gui = hud.AddComponent<GameGUIController>();
				gui.cam = cam;
				gui.menu = ctrl;
				gui.cameraMoveAxes = new Int3(0, 0, 0);
				gui.bubbleGroup = bubble;
				gui.bubbleText = quote;
				gui.numCaughtImmigrantsText = count;
				// The count effect template holds a renderer, a TextMesh and an Animation. It is
				// filled only the first time it is asked for.
				gui.immigrantCountFXPrefab = Template("immigrantCountFX", p => { p.AddComponent<MeshRenderer>(); p.AddComponent<TextMesh>(); p.AddComponent<Animation>(); });
				gui.initialFXCount = 2;
				gui.positiveCountMaterial = Mat("positiveCount");
				gui.negativeCountMaterial = Mat("negativeCount");
				gui.menuBlackBg = black;
				gui.pauseMenu = pause;
				gui.carFlipMenu = death;
				// The chained assignments give the iPhone menu positions the same values as the
				// general ones.
				gui.menuHiddenPosition = gui.menuHiddenPositioniPhone = hidden;
				gui.menuVisiblePosition = gui.menuVisiblePositioniPhone = shown;
				gui.menuMoveTime = 0.3f;
				gui.bottomHUD = bottom;
				gui.pauseParentT = pauseParent.transform;
				return gui;
			}

			// The level select as the game level has it: its parts start off screen and slide in at the end of a level.
			static LevelSelect LevelSelectPanel(Transform hud)
			{
				// All parts are children of the HUD. The root is 10 in front of the HUD camera.
				GameObject root = Obj("LevelSelect", hud, new Vector3(10, 0, 0));
				Transform top = Obj("TopBanner", root.transform, new Vector3(0, 3.8f, 0)).transform;
				Transform center = Obj("CenterArea", root.transform, new Vector3(0, 0.8f, -3)).transform;
				Transform trophies = Obj("TrophyCase", root.transform, new Vector3(0, -1.8f, -3)).transform;
				Transform bottom = Obj("BottomBanner", root.transform, new Vector3(0, -3.8f, 0)).transform;
				Transform scroller = Obj("ScrollerBackground", root.transform, new Vector3(0, 0, 4), typeof(MeshRenderer)).transform;

				// Both renderer arrays have five slots, one for each medal the loop below makes.
				LevelSelect_TrophyCase trophyCase = trophies.gameObject.AddComponent<LevelSelect_TrophyCase>();
				trophyCase.earnedMedalRenderers = new Renderer[5];
				trophyCase.trophyShadowRenderers = new Renderer[5];
				for (int i = 0; i < 5; i++)
				{
					// Medals go across the screen at z 2, 1, 0, -1 and -2. Each shadow sits at its
					// medal's spot.
					Vector3 at = new Vector3(0, 0, 2 - i);
					// Button actions run from "medal:0" to "medal:4". Object names come from
					// LevelScore.medalObjectNames, and shadows add "Shadow".
					GameObject medal = Button(trophies, LevelScore.medalObjectNames[i], at, "medal:" + i);
					trophyCase.earnedMedalRenderers[i] = medal.renderer;
					trophyCase.trophyShadowRenderers[i] = Obj(LevelScore.medalObjectNames[i] + "Shadow", trophies, at, typeof(MeshRenderer)).renderer;
				}
				trophyCase.tutorialMedalRenderer = Obj("tutorialMedal", trophies, Vector3.zero, typeof(MeshRenderer)).renderer;
				trophyCase.tutorialShadowRenderer = Obj("tutorialShadow", trophies, Vector3.zero, typeof(MeshRenderer)).renderer;
				trophyCase.trophyCaseLabelRenderer = Obj("trophyCaseLabel", trophies, new Vector3(0, 0.8f, 0), typeof(MeshRenderer)).renderer;
				Obj("medalSelector", trophies, Vector3.zero, typeof(MeshRenderer));
				trophyCase.medalSelectorCircleMat = Mat("medalSelectorCircle");
				trophyCase.medalSelectorRectMat = Mat("medalSelectorRect");

				// The next-medal region sits at z -1.5 in the centre area and the best-run region
				// at z +1.5, side by side.
				LevelSelect_NextMedalRegion next = Obj("NextMedalRegion", center, new Vector3(0, 0, -1.5f)).AddComponent<LevelSelect_NextMedalRegion>();
				next.trophyCase = trophyCase;
				// The region's parent is the region object itself.
				next.regionParent = next.gameObject;
				next.nextMedalRenderer = Obj("nextMedal", next.transform, Vector3.zero, typeof(MeshRenderer)).renderer;
				next.nextMedalText = Text("nextMedalText", next.transform, new Vector3(0, 1, 0), "");
				next.medalEarnedText = Text("medalEarnedText", next.transform, new Vector3(0, 1.5f, 0), "");
				next.cargoRequirementText = Text("cargoRequirement", next.transform, new Vector3(0, -0.8f, 0), "");
				next.timeRequirementText = Text("timeRequirement", next.transform, new Vector3(0, -1.2f, 0), "");
				next.infinityRenderer = Obj("infinity", next.transform, new Vector3(0, -1.2f, 0), typeof(MeshRenderer)).renderer;
				next.nextMedalRegionWords = Obj("words", next.transform, new Vector3(0, -1, -1), typeof(MeshRenderer));
				next.tutorialNextMedalDescriptionRenderer = Text("tutorialDescription", next.transform, new Vector3(0, -1, 0), "").renderer;
				next.tutorialMedalMaterial = Mat("tutorialMedal");
				next.visaCardMaterial = Mat("visaMedal");
				next.visaCardSnuggleMaterial = Mat("visaMedalSnuggle");
				next.desertLevelPreviewMat = Mat("desertPreview");
				next.undergroundLevelPreviewMat = Mat("undergroundPreview");
				next.forestLevelPreviewMat = Mat("forestPreview");

				LevelSelect_BestRunRegion best = Obj("BestRunRegion", center, new Vector3(0, 0, 1.5f)).AddComponent<LevelSelect_BestRunRegion>();
				best.regionParent = best.gameObject;
				best.fastestRunLabelText = Text("fastestRunLabel", best.transform, new Vector3(0, 1, 0), "");
				best.bestTimeText = Text("bestTime", best.transform, new Vector3(0, 0.5f, 0), "");
				best.secondsWordT = Obj("secondsWord", best.transform, new Vector3(0, 0.5f, 0), typeof(MeshRenderer)).transform;
				best.bestRunCargoLabelText = Text("bestRunCargoLabel", best.transform, new Vector3(0, 0, 0), "");
				best.bestNumCargoText = Text("bestNumCargo", best.transform, new Vector3(0, -0.5f, 0), "");
				best.cargoWordT = Obj("cargoWord", best.transform, new Vector3(0, -0.5f, 0), typeof(MeshRenderer)).transform;

				LevelListGUI list = Obj("LevelList", root.transform, Vector3.zero).AddComponent<LevelListGUI>();
				LevelListGUI.LevelListGUISettings s = new LevelListGUI.LevelListGUISettings();
				// Only one settings entry is given, for the web player.
				s.platform = Platform.WebPlayer;
				s.levelStyle = new GUIStyle();
				s.selectedLevelStyle = new GUIStyle();
				s.bucketStyle = new GUIStyle();
				s.windowRect = new Rect(40, 150, 260, 420);
				s.levelSize = new Vector2(260, 30);
				s.bucketSize = new Vector2(260, 36);
				s.levelSeparatorSize = new Vector2(240, 2);
				s.lockIconSize = s.medalSize = new Vector2(24, 24);
				s.lockIconOffset = s.medalOffset = new Vector2(230, 3);
				list.settings = new LevelListGUI.LevelListGUISettings[] { s };
				list.optionsSkin = (GUISkin)Resources.Load("optionsSkin", typeof(GUISkin));
				list.bucketBackgroundTexture = Tex("bucketBackground");
				list.levelSeparatorTexture = Tex("levelSeparator");
				list.lockTexture = Tex("lock");
				// There are six icons, medalIcon0 to medalIcon5, one more than the five medal
				// buttons.
				list.medalTextures = new Texture2D[6];
				for (int i = 0; i < 6; i++)
				{
					list.medalTextures[i] = Tex("medalIcon" + i);
				}
				list.clickSound = Clip("click");
				list.popSound = Clip("pop");
				list.unlockFX = Prefab("unlockFX");
				list.scrollSpeedModifier = 1;

				// The progress bar sits under the scroller background, 3 below it.
				BucketProgressBar bar = Obj("BucketProgressBar", scroller, new Vector3(0, -3, 0), typeof(MeshRenderer), typeof(BucketProgressBar)).GetComponent<BucketProgressBar>();
				bar.fillT = Obj("fill", bar.transform, Vector3.zero, typeof(MeshRenderer)).transform;
				bar.ratioText = Text("ratio", bar.transform, new Vector3(0, 0, -1), "");
				bar.unlockFX = Prefab("unlockFX");

				// LevelSelect is added once every part it is wired to exists.
				LevelSelect ls = root.AddComponent<LevelSelect>();
				ls.nextMedalRegion = next;
				ls.bestRunRegion = best;
				ls.trophyCase = trophyCase;
				ls.nextMedalT = next.nextMedalRenderer.transform;
				ls.guestAuthorRegion = Obj("guestAuthorRegion", center, new Vector3(0, -2, 0));
				ls.guestAuthorText = Text("guestAuthor", ls.guestAuthorRegion.transform, Vector3.zero, "");
				ls.lbLevelRegion = Obj("lbLevelRegion", center, new Vector3(0, -2.5f, 0));
				ls.blackBarL = Obj("blackBarL", root.transform, new Vector3(0, 0, 7), typeof(MeshRenderer)).renderer;
				ls.blackBarR = Obj("blackBarR", root.transform, new Vector3(0, 0, -7), typeof(MeshRenderer)).renderer;
				ls.levelNameText = Text("levelName", top, new Vector3(0, 0, 0), "");
				ls.levelDescriptionText = Text("levelDescription", top, new Vector3(0, -0.5f, 0), "");
				// There are six earned materials but only five unearned ones. The loop fills
				// unearned only for i < 5.
				ls.earnedMedalMaterials = new Material[6];
				ls.unearnedMedalMaterials = new Material[5];
				for (int i = 0; i < 6; i++)
				{
					ls.earnedMedalMaterials[i] = Mat("medalEarned" + i);
					if (i < 5)
					{
						ls.unearnedMedalMaterials[i] = Mat("medalUnearned" + i);
					}
				}
				ls.visaMedalOriginal = Mat("visaMedal");
				ls.visaMedalUnearnedOriginal = Mat("visaMedalUnearned");
				ls.visaMedalSnuggle = Mat("visaMedalSnuggle");
				ls.visaMedalUnearnedSnuggle = Mat("visaMedalUnearnedSnuggle");
				// The six texts are in the same index order as the six earned materials; the last
				// one is the tutorial medal's.
				ls.earnedMedalText = new string[] { "Bronze Medal Earned!", "Silver Medal Earned!", "Gold Medal Earned!", "Visa Card Earned!", "Smuggler's Run Earned!", "Tutorial Medal Earned!" };
				// Both keys have tangents of 1, so the curve is linear from (0, 0) to (1, 1). For
				// example, a time of 0.5 gives 0.5.
				ls.scrollerMoveCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
				// The visible play button has no collider. A separate button object with the
				// "play" action takes the clicks.
				ls.playLevelButton = Obj("playButton", bottom, Vector3.zero, typeof(MeshRenderer));
				ls.playlevelButtonColliderGO = Button(bottom, "playButtonCollider", Vector3.zero, "play");
				GameObject glow = Obj("playButtonGlow", bottom, Vector3.zero, typeof(MeshRenderer), typeof(Animation));
				ls.playButtonGlowRenderer = glow.renderer;
				ls.playButtonGlowAnimation = glow.animation;
				ls.playButtonMaterials = new Material[] { Mat("playButton"), Mat("playButtonPressed") };
				ls.editButtonMaterials = new Material[] { Mat("editButton"), Mat("editButtonPressed") };
				// The new-level and delete-level buttons sit at z +3 and -3, either side of play.
				ls.createNewLevelButton = Button(bottom, "newLevelButton", new Vector3(0, 0, 3), "NewLevel");
				ls.deleteLevelButton = Button(bottom, "deleteLevelButton", new Vector3(0, 0, -3), "deleteLevel");
				// Clips are 1-based: medal1 to medal5.
				ls.medalAudio = new AudioClip[5];
				for (int i = 0; i < 5; i++)
				{
					ls.medalAudio[i] = Clip("medal" + (i + 1));
				}
				ls.levelSelectTutorialPrefab = LevelSelectTutorialPrefab();
				// This pairs each of the five parts with a vector: the top banner with +6 on y,
				// the bottom banner with -6, the centre area and trophy case with -12 on z, and
				// the scroller with +12.
				ls.offScreenPositions = new VectorTransformPair[] {
					new VectorTransformPair(new Vector3(0, 6, 0), top), new VectorTransformPair(new Vector3(0, 0, -12), center),
					new VectorTransformPair(new Vector3(0, 0, -12), trophies), new VectorTransformPair(new Vector3(0, -6, 0), bottom),
					new VectorTransformPair(new Vector3(0, 0, 12), scroller) };
				return ls;
			}

			// What the end of the tutorial level brings up over the level select: the overlay and two steps of text.
			static GameObject LevelSelectTutorialPrefab()
			{
				// Built through Template, so the overlay and steps are made only the first time.
				return Template("LevelSelectTutorial", p =>
				{
					LevelSelect_Overlay overlay = Obj("overlay", p.transform, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(LevelSelect_Overlay)).GetComponent<LevelSelect_Overlay>();
					// The overlay mesh has twelve vertices, all at the origin. It has two
					// materials: overlay and highlight.
					overlay.GetComponent<MeshFilter>().sharedMesh = NewMesh(new Vector3[12]);
					overlay.renderer.sharedMaterials = new Material[] { Mat("overlay"), Mat("overlayHighlight") };
					overlay.highlightMaterials = new Material[] { Mat("overlayNone"), Mat("overlayRectangle"), Mat("overlayGizmo") };
					// Index 1 picks overlayRectangle out of the three highlight materials.
					overlay.highlightMaterialIndex = 1;
					LevelSelect_Tutorial tutorial = p.AddComponent<LevelSelect_Tutorial>();
					tutorial.overlay = overlay;
					tutorial.owlbertParentT = Obj("owlbert", p.transform, Vector3.zero, typeof(MeshRenderer), typeof(Animation)).transform;
					tutorial.owlbertRenderer = tutorial.owlbertParentT.renderer;
					tutorial.owlbertAnimation = tutorial.owlbertParentT.animation;
					tutorial.arrowRenderer = Obj("arrow", p.transform, Vector3.zero, typeof(MeshRenderer)).renderer;
					tutorial.tutorialSteps = new LevelSelect_TutorialStep[2];
					for (int i = 0; i < 2; i++)
					{
						LevelSelect_TutorialStep step = new LevelSelect_TutorialStep();
						// There is one text mesh per step. The first step reads "Pick a level from
						// the list." and the second "Press play to drive it."
						step.textMeshes = new TextMesh[] { Text("step" + (i + 1), p.transform, Vector3.zero, i == 0 ? "Pick a level from the list." : "Press play to drive it.") };
						// Each step has a single delay, matching its single text mesh.
						step.textDelays = new float[] { 2 };
						step.highlightType = HighlightType.None;
						tutorial.tutorialSteps[i] = step;
					}
				});
			}

			// The prefabs that level documents name by type, and the placeholders their scripts instantiate.
			public static void LevelPrefabs()
			{
				// The rise is the height gained over the tile's 10 length: 0 for flat tiles, 2 for
				// groundUp and -2 for groundDown.
				Tile("startWithCollider", 0, Tags.groundTag, null);
				Tile("groundFlat", 0, Tags.groundTag, null);
				Tile("groundUp", 2, Tags.groundTag, null);
				Tile("groundDown", -2, Tags.groundTag, null);
				// EndFlag is a flat ground tile with the flag and fireworks added by the callback.
				Tile("EndFlag", 0, Tags.groundTag, end =>
				{
					// The pole stands mid-tile at z 5. Its mesh runs from y -2 to 5.
					GameObject pole = Obj("flagPole", end.transform, new Vector3(0, 0, 5), typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Flag));
					pole.GetComponent<MeshFilter>().sharedMesh = NewMesh(new Vector3(0, -2, 0), new Vector3(0, 5, 0.2f));
					BoxCollider trigger = pole.GetComponent<BoxCollider>();
					trigger.isTrigger = true;
					trigger.center = new Vector3(0, 4, 0);
					// With its centre at y 4, the trigger spans y 0 to 8 and x -4 to 4, the tile's
					// full width. It is 0.5 deep along z, so the truck passes through it at the
					// pole.
					trigger.size = new Vector3(8, 8, 0.5f);
					Flag flag = pole.GetComponent<Flag>();
					flag.flagPoleRenderer = pole.renderer;
					flag.flagT = Obj("flag", pole.transform, new Vector3(0, 0.5f, 0.5f)).transform;
					// flagTop sits at y 5, the top of the pole mesh.
					flag.maxFlagHeightTransform = Obj("flagTop", pole.transform, new Vector3(0, 5, 0)).transform;
					FireworkSpawner fireworks = Obj("fireworks", end.transform, new Vector3(0, 6, 5), typeof(FireworkSpawner)).GetComponent<FireworkSpawner>();
					fireworks.explosions = new GameObject[] { Prefab("fireworkRed"), Prefab("fireworkBlue") };
					fireworks.range = 5;
					flag.fireworkSpawner = fireworks;
				});
				Tile("cave_ceiling_start", 0, Tags.ceilingTag, null);
				Tile("caveCeiling", 0, Tags.ceilingTag, null);

				// A crate is a plain body with a mass of 20.
				Template("crate", p => Body(p, Layers.obstacleLayer, Tags.obstacleTag, 20));
				Template("TNT", p =>
				{
					// TNT uses its own layer but the obstacle tag.
					Body(p, Layers.TNTLayer, Tags.obstacleTag, 20);
					TNT tnt = p.AddComponent<TNT>();
					tnt.explosionPrefab = Prefab("explosion");
					tnt.explosionClip = Clip("explosion");
				});
				// A baby waits in the air, held up by a little more than its weight (the in-cargo force replaces that lift).
				Template("Baby", p =>
				{
					// The baby box is 0.5 on each side, smaller than an immigrant's 0.6 by 0.8 by
					// 0.6.
					Person(p, typeof(Baby), new Vector3(0.5f, 0.5f, 0.5f));
					p.tag = Tags.babyMarkerTag;
					p.rigidbody.drag = 1;
					p.GetComponent<ConstantForce>().force = new Vector3(0, 9.82f, 0);
				});
				Template("TutorialTrigger", p =>
				{
					p.tag = Tags.specialTag;
					// The trigger spans y 0 to 6 and x -4 to 4, and is 1 deep along z.
					Trigger(p, new Vector3(0, 3, 0), new Vector3(8, 6, 1));
					TutorialTrigger t = p.AddComponent<TutorialTrigger>();
					t.bubble = Obj("bubble", p.transform, new Vector3(0, 4, 0));
					GameObject mesh = Obj("bubbleMesh", t.bubble.transform, Vector3.zero, typeof(MeshRenderer));
					TutorialBubble b = mesh.AddComponent<TutorialBubble>();
					b.bubbleText = Text("bubbleText", mesh.transform, Vector3.zero, "");
					// One text is used for all three string variants.
					b.tutString = b.tutStringiOS = b.tutStringBM = "Press Space to go on.";
					t.tutBubble = b;
					t.pressSpace = Obj("pressSpace", p.transform, new Vector3(0, -20, 0));
				});
				Riser("JumpPlatform", typeof(JumpPlatform));
				Riser("Elevator", typeof(Elevator));
				Template("Piston", p =>
				{
					Body(p, Layers.obstacleLayer, Tags.specialTag, 50);
					// The piston's body is kinematic, so physics does not move it.
					p.rigidbody.isKinematic = true;
					p.AddComponent<Piston>();
				});
				Template("DropShip", p =>
				{
					p.tag = Tags.specialTag;
					DropShip ship = p.AddComponent<DropShip>();
					// dropShipImmigrant is filled here on first use. The crate comes from plain
					// Prefab and relies on the crate template filled earlier in this method.
					ship.cargos = new GameObject[] { Template("dropShipImmigrant", c => Person(c, typeof(Immigrant), new Vector3(0.6f, 0.8f, 0.6f))), Prefab("crate") };
					ship.parachutePrefab = Prefab("parachute");
					ship.velocityZRandomness = new Vector2(-1, 1);
				});
			}

			// A ground (or ceiling) tile 10 long rising by rise: its front face reaching 10 below, and surface pieces a unit
			// long on slopes whose mesh colliders BoxColliderCreator turns into the ground's boxes.
			static void Tile(string name, float rise, string tag, Action<GameObject> more)
			{
				Template(name, p =>
				{
					p.tag = tag;
					// Any tag other than the ceiling tag gives the ground layer.
					p.layer = tag == Tags.ceilingTag ? Layers.ceilingLayer : Layers.groundLayer;
					GroundTile tile = p.AddComponent<GroundTile>();
					tile.tileLength = 10;
					tile.startEndHeights = new Vector2(0, rise);
					GameObject front = Obj("front", p.transform, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer));
					front.tag = Tags.frontTag;
					// The front quad's corners are (z 0, y -10), (0, 0), (10, rise) and (10, -10).
					// For groundUp its top edge climbs from y 0 to 2.
					front.GetComponent<MeshFilter>().sharedMesh = NewMesh(new Vector3(0, -10, 0), new Vector3(0, 0, 0), new Vector3(0, rise, 10), new Vector3(0, -10, 10));
					// A flat tile gets one surface piece 10 long. A slope gets ten pieces 1 long.
					int pieces = rise == 0 ? 1 : 10;
					for (int i = 0; i < pieces; i++)
					{
						// For groundUp at i = 3: z0 = 3 and z1 = 4, so the heights are 2 × 3 / 10
						// = 0.6 and 0.8. The piece spans x -4 to 4.
						float z0 = 10f * i / pieces, z1 = 10f * (i + 1) / pieces;
						GameObject piece = Obj("surface" + i, p.transform, Vector3.zero, typeof(MeshCollider));
						// Each piece takes the tile's layer, which was set just above.
						piece.layer = p.layer;
						piece.GetComponent<MeshCollider>().sharedMesh = NewMesh(new Vector3(-4, rise * z0 / 10, z0), new Vector3(4, rise * z0 / 10, z0),
							new Vector3(-4, rise * z1 / 10, z1), new Vector3(4, rise * z1 / 10, z1));
					}
					if (more != null)
					{
						// The callback runs after the tile's own parts, so it can add to a
						// finished tile.
						more(p);
					}
				});
			}

			/// <summary>
			/// Body adds a renderer, a box collider and a rigidbody with the given mass, and sets
			/// the layer and tag.
			/// </summary>
			static void Body(GameObject p, int layer, string tag, float mass)
			{
				p.layer = layer;
				p.tag = tag;
				p.AddComponent<MeshRenderer>();
				p.AddComponent<BoxCollider>();
				p.AddComponent<Rigidbody>().mass = mass;
			}

			// Jump platform and elevator: a platform flush with the ground where they stand, which rises once the truck
			// drives into the trigger over it.
			static void Riser(string name, Type script)
			{
				Template(name, p =>
				{
					p.tag = Tags.specialTag;
					// The trigger spans y 0 to 2 over the platform. It is 8 wide on x and 3 long
					// on z.
					Trigger(p, new Vector3(0, 1, 0), new Vector3(8, 2, 3));
					// The platform box is 0.2 tall and centred at y -0.1, so its top is at y 0.
					GameObject platform = Box("platform", p.transform, new Vector3(0, -0.1f, 0), new Vector3(4, 0.2f, 3), Layers.groundLayer, false);
					MonoBehaviour riser = (MonoBehaviour)p.AddComponent(script);
					// Both scripts get the same speed and height values, but through different
					// field names: platform and elevator.
					if (riser is JumpPlatform)
					{
						JumpPlatform j = (JumpPlatform)riser;
						j.platform = platform.transform;
						j.speed = 2;
						j.heightDelta = 1.5f;
					}
					else
					{
						Elevator e = (Elevator)riser;
						e.elevator = platform.transform;
						e.speed = 2;
						e.heightDelta = 1.5f;
					}
				});
			}

			static void Trigger(GameObject p, Vector3 center, Vector3 size)
			{
				BoxCollider c = p.AddComponent<BoxCollider>();
				c.isTrigger = true;
				c.center = center;
				c.size = size;
			}

			// The template Resources.Load hands out for name, filled once (the stand-in gives a blank object the first time).
			static GameObject Template(string name, Action<GameObject> fill)
			{
				GameObject p = Prefab(name);
				// An object with only its Transform and no children has not been filled yet. Any
				// other object is returned as it stands, so a name's fill runs only while its
				// object is still empty.
				if (p.GetComponents(typeof(Component)).Length == 1 && p.transform.childCount == 0)
				{
					fill(p);
					// MakePrefab is called only after the fill is done.
					Engine.MakePrefab(p);
				}
				return p;
			}

			static GameObject Obj(string name, Transform parent, Vector3 localPosition, params Type[] components)
			{
				GameObject go = Make(name, parent, components);
				go.transform.localPosition = localPosition;
				return go;
			}

			static GameObject Box(string name, Transform parent, Vector3 localPosition, Vector3 size, int layer, bool trigger)
			{
				GameObject go = Obj(name, parent, localPosition, typeof(BoxCollider));
				go.layer = layer;
				BoxCollider c = go.GetComponent<BoxCollider>();
				c.size = size;
				c.isTrigger = trigger;
				return go;
			}

			// A menu button: its action and sound, a box for GUIController's raycast from the HUD camera, and a renderer.
			static GameObject Button(Transform parent, string name, Vector3 localPosition, string action)
			{
				GameObject go = Obj(name, parent, localPosition, typeof(MeshRenderer), typeof(BoxCollider));
				// The box is thin along x, the HUD camera's view axis. It is 0.8 tall and 2 across
				// the screen.
				go.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.8f, 2);
				// Inside this class the name Button refers to this method, so the component type
				// needs global::.
				global::Button b = go.AddComponent<global::Button>();
				b.action = action;
				b.buttonAudioClip = Clip("click");
				return go;
			}

			static TextMesh Text(string name, Transform parent, Vector3 localPosition, string text)
			{
				// The TextMesh object also gets a MeshRenderer.
				TextMesh t = Obj(name, parent, localPosition, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
				t.text = text;
				return t;
			}

			static Mesh NewMesh(params Vector3[] vertices)
			{
				Mesh m = new Mesh();
				// Only vertices are set here. Callers that need uv, such as Person, set it
				// themselves.
				m.vertices = vertices;
				return m;
			}
		}
	}
}
