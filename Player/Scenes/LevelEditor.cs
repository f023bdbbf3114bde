// The level editor scene: LevelEditorController (it loads GameLevel additively and sets the editor up on it a frame
// later), LevelEditor, LevelEditorCam, LevelEditorGUIController with its top bar and side bar of Buttons in front of
// GameLevel's HUD camera, TabManager with the placeable prefabs of each level type, and the persistent
// LevelEditorDialogs and PrimaryController with its LocalStorage (the main menu's copies take over when the editor is
// reached from there).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void LevelEditorScene()
		{
			LevelEditorParts.Build();
		}

		static class LevelEditorParts
		{
			// GameLevel's HUD camera is orthographic (size 5) at x 1000 looking along +x, so a screen pixel (sx, sy) lies
			// at y = (sy - 384) / 76.8 and z = -(sx - 512) / 76.8; the bars stand at x 1010, in the strips that
			// LevelEditor leaves to the HUD: the top 120 pixels and the right 101.
			const float pixelsPerUnit = 76.8f;
			const float hudX = 1010;
			const float topBarY = 708, sideBarX = 973;

			// The top bar's buttons, left to right from x 185, 95 pixels apart (the HUD's pause button is at the top
			// left).
			static readonly string[] topBarActions = {
				"PlayLevel", "EndPlayMode", "SaveLevel", "ClearLevel", "SettingsAndSubmission", "SubmitLevel", "Help", "BackToMainMenu" };
			// The side bar: the tabs, then the item buttons TabManager fills, then the arrows that scroll the items.
			static readonly string[] tabActions = { "GroundTab", "ObstaclesTab", "DecorationsTab", "SpecialsTab" };
			static readonly float[] tabY = { 600, 550, 500, 450 };
			static readonly float[] itemY = { 380, 300, 220 };
			const float arrowY = 140;

			public static void Build()
			{
				GameLevelParts.LevelPrefabs();
				AudioClip click = Clip("editorClick");

				GameObject primary = Make("PrimaryController", null, typeof(LocalStorage), typeof(PrimaryController));
				primary.GetComponent<PrimaryController>().localStorage = primary.GetComponent<LocalStorage>();
				LevelEditorDialogs dialogs = Make("LevelEditorDialogs", null, typeof(LevelEditorDialogs)).GetComponent<LevelEditorDialogs>();
				dialogs.dialogStyle = new GUIStyle();
				dialogs.clickSound = click;
				dialogs.desertPreview = Tex("desertPreview", 128);
				dialogs.undergroundPreview = Tex("undergroundPreview", 128);
				dialogs.forestPreview = Tex("forestPreview", 128);
				dialogs.spinnerTexture = Tex("spinner", 32);

				GameObject topBar = Make("LevelEditorTopBar", null);
				topBar.transform.position = HudPoint(512, topBarY);
				for (int i = 0; i < topBarActions.Length; i++)
				{
					Btn(topBarActions[i], topBar.transform, 185 + 95 * i, topBarY, 90, 50, click);
				}
				GameObject sideBar = Make("LevelEditorSideBar", null);
				sideBar.transform.position = HudPoint(sideBarX, 384);
				for (int i = 0; i < tabActions.Length; i++)
				{
					Btn(tabActions[i], sideBar.transform, sideBarX, tabY[i], 90, 40, click);
				}
				Button[] itemButtons = new Button[itemY.Length];
				for (int i = 0; i < itemY.Length; i++)
				{
					// An item is dragged out of the bar: its button acts on the press.
					itemButtons[i] = Btn(TabManager.itemPrefix, sideBar.transform, sideBarX, itemY[i], 90, 70, null).GetComponent<Button>();
					itemButtons[i].name = "item" + (i + 1);
					itemButtons[i].actionOnDown = true;
				}
				Btn("ListArrowLeft", sideBar.transform, sideBarX - 25, arrowY, 40, 40, null);
				Btn("ListArrowRight", sideBar.transform, sideBarX + 25, arrowY, 40, 40, null);

				TabManager tabs = Make("TabManager", null, typeof(TabManager)).GetComponent<TabManager>();
				tabs.itemButtons = itemButtons;
				GameObject[] tiles = { Prefab("groundFlat"), Prefab("groundUp"), Prefab("groundDown") };
				GameObject[] obstacles = { Prefab("crate"), Prefab("TNT") };
				GameObject[] specials = { Prefab("Baby"), Prefab("JumpPlatform"), Prefab("Elevator"), Prefab("Piston") };
				tabs.tabs = new TabManager.ItemTab[] {
					Tab("GroundTab", tiles, new GameObject[] { tiles[0], tiles[1], tiles[2], Prefab("caveCeiling") }, tiles),
					Tab("ObstaclesTab", obstacles, obstacles, obstacles),
					Tab("DecorationsTab", new GameObject[] { Decoration("cactus", 8, 16), Decoration("desertRock", 10, 8) },
						new GameObject[] { Decoration("stalagmite", 6, 16), Decoration("crystal", 8, 10) },
						new GameObject[] { Decoration("pineTree", 10, 20), Decoration("bush", 10, 8) }),
					Tab("SpecialsTab", specials, specials, specials) };

				GameObject ctrlGo = Make("LevelEditorController", null, typeof(LevelEditorController), typeof(LevelEditorGUIController),
					typeof(LevelEditor), typeof(LevelEditorCam));
				LevelEditorController ctrl = ctrlGo.GetComponent<LevelEditorController>();
				ctrl.positiveClick = Clip("positiveClick");
				ctrl.negativeClick = Clip("negativeClick");

				LevelEditorGUIController gui = ctrlGo.GetComponent<LevelEditorGUIController>();
				gui.menu = ctrl;
				gui.cameraMoveAxes = new Int3(0, 0, 0);
				gui.levelEditorTopBar = topBar;
				gui.levelEditorSideBar = sideBar;
				// x: where the bar stands in edit mode, y: where it waits off screen in play mode.
				gui.levelEditorTopBarOffscreenPos = new Vector2(topBar.transform.position.y, topBar.transform.position.y + 3);
				gui.levelEditorSideBarOffscreenPos = new Vector2(sideBar.transform.position.z, sideBar.transform.position.z - 3);
				gui.gameHUDHideClip = AnimClip("hideHUD");
				gui.gameHUDShowClip = AnimClip("showHUD");
				ctrl.guiCtrl = gui;

				LevelEditor editor = ctrlGo.GetComponent<LevelEditor>();
				editor.deleteTexture = Tex("delete", 24);
				editor.dashedLineTexture = Tex("dashedLine", 2);
				editor.activeDashedLineTexture = Tex("activeDashedLine", 6);
				editor.rotateTexture = Tex("rotate", 16);
				editor.cursorPanTexture = Tex("cursorPan", 32);
				editor.cursorMoveTexture = Tex("cursorMove", 32);
				editor.cursorRotateTexture = Tex("cursorRotate", 32);
				editor.cursorScaleTexture = Tex("cursorScale", 32);
				editor.edgeRectangleExtent = 8;
				editor.dashCornerSize = 4;
				editor.dashLineHeight = 3;
				editor.dashLineSpaceHeight = 2;
				editor.dropSound = Clip("drop");
				editor.clickSound = Clip("select");
				editor.cancelDropSound = Clip("cancelDrop");

				LevelEditorCam editorCam = ctrlGo.GetComponent<LevelEditorCam>();
				editorCam.camPanSensitivity = 1;
				editorCam.camZoomSpeed = 10;
				editorCam.camZoomSpeediPad = 1;
			}

			// The HUD camera's world point in front of screen pixel (sx, sy).
			static Vector3 HudPoint(float sx, float sy)
			{
				return new Vector3(hudX, (sy - 384) / pixelsPerUnit, -(sx - 512) / pixelsPerUnit);
			}

			// A Button centred on screen pixel (sx, sy), w by h pixels, under a bar.
			static GameObject Btn(string action, Transform bar, float sx, float sy, float w, float h, AudioClip sound)
			{
				GameObject go = Make(action, bar, typeof(MeshRenderer), typeof(BoxCollider), typeof(Button));
				go.transform.position = HudPoint(sx, sy);
				go.GetComponent<BoxCollider>().size = new Vector3(0.1f, h / pixelsPerUnit, w / pixelsPerUnit);
				Button b = go.GetComponent<Button>();
				b.action = action;
				b.buttonAudioClip = sound;
				return go;
			}

			static TabManager.ItemTab Tab(string action, GameObject[] desert, GameObject[] underground, GameObject[] forest)
			{
				TabManager.ItemTab tab = new TabManager.ItemTab();
				tab.action = action;
				tab.desertItems = desert;
				tab.undergroundItems = underground;
				tab.forestItems = forest;
				return tab;
			}

			// A decoration: a box of mesh w long (z) and h high standing on its position; the editor gives it its collider.
			static GameObject Decoration(string name, float w, float h)
			{
				GameObject p = Prefab(name);
				if (p.GetComponents(typeof(Component)).Length == 1 && p.transform.childCount == 0)
				{
					p.tag = Tags.decorationTag;
					Mesh mesh = new Mesh();
					Vector3[] corners = new Vector3[8];
					for (int i = 0; i < 8; i++)
					{
						corners[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? 0 : h, (i & 4) == 0 ? -w / 2 : w / 2);
					}
					mesh.vertices = corners;
					p.AddComponent<MeshFilter>().sharedMesh = mesh;
					p.AddComponent<MeshRenderer>();
					Engine.MakePrefab(p);
				}
				return p;
			}

			static AnimationClip AnimClip(string name)
			{
				return (AnimationClip)Resources.Load(name, typeof(AnimationClip));
			}

			// A square texture of the given size (the editor places its handles and cursor by the textures' sizes).
			static Texture2D Tex(string name, int size)
			{
				Texture2D t = new Texture2D(size, size);
				t.name = name;
				return t;
			}
		}
	}
}
