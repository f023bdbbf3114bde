// The phone's controller scene, what the phone shows while it drives the game: ObtaNoController over the phone's native
// controller layer (the stand-in in stubs/PhoneNative, fed by the `game` command), ObtaNoMenuController with
// ObtaNoGUIController and a screen of Buttons for each screen name the game sends, and ObtaNoGameScreen with its brake,
// accelerate and powerup touch areas (the `touch` command).
using System;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void ObtaNoControllerScene()
		{
			ObtaNoControllerParts.Build();
		}

		static class ObtaNoControllerParts
		{
			// The camera is orthographic (size 3.84) and looks along +z, so a world unit is 100 pixels: a point x, y from a
			// screen's centre is the screen point (512 + 100 x, 384 + 100 y). Screens stand 20 apart in x.
			public static void Build()
			{
				PhoneNative.PhoneLayer.Install(typeof(ObtaNoController).Assembly);
				AudioClip click = Clip("buttonClick");

				GameObject camGo = Make("Main Camera", null, typeof(Camera), typeof(ObtaNoGUIController));
				camGo.tag = "MainCamera";
				camGo.transform.position = new Vector3(0, 0, -10);
				Camera cam = camGo.GetComponent<Camera>();
				cam.orthographic = true;
				cam.orthographicSize = 3.84f;

				Make("ObtaNoController", null, typeof(ObtaNoController));
				ObtaNoMenuController menu = Make("ObtaNoMenu", null, typeof(ObtaNoMenuController)).GetComponent<ObtaNoMenuController>();
				menu.connectedAudioClip = Clip("phoneConnected");

				string[] names = { "MainMenuScreen", "LevelSelectScreen", "LSTutorialScreen", "GameScreen", "PauseScreen", "DeathScreen" };
				StringTransformPair[] screens = new StringTransformPair[names.Length];
				for (int i = 0; i < names.Length; i++)
				{
					screens[i] = new StringTransformPair(names[i], Place(names[i], null, 20 * i, 0, 0).transform);
				}
				Transform start = screens[0].t, select = screens[1].t, game = screens[3].t, pause = screens[4].t, death = screens[5].t;
				// The tutorial screen has no buttons: a tap goes on with the tutorial, and the phone's layer sends taps as touches.
				Btn("selectlevel", start, 0, 1, 4, 1.2f, click);
				Btn("gotomainmenu", start, 0, -1, 4, 1.2f, click);
				Btn("previouslevel", select, -3.5f, 0, 2, 2, click);
				Btn("play", select, 0, 0, 3, 2, click);
				Btn("nextlevel", select, 3.5f, 0, 2, 2, click);
				Btn("backtomenu", select, -4, 3, 2, 1, click);
				Btn("pausegame", game, 0, 3.2f, 2, 1, click);
				Btn("resume", pause, 0, 1.5f, 4, 1.2f, click);
				Btn("restart", pause, 0, 0, 4, 1.2f, click);
				Btn("backtomenu", pause, 0, -1.5f, 4, 1.2f, click);
				Btn("restart", death, 0, 0.75f, 4, 1.2f, click);
				Btn("backtomenu", death, 0, -0.75f, 4, 1.2f, click);

				// Brake at the left (screen x 12-312), accelerate at the right (712-1012), both y 84-484; powerup in the
				// middle (x 412-612, y 384-584). Off until the game screen shows, which measures the areas on screen.
				ObtaNoGameScreen touch = Make("TouchAreas", game, typeof(ObtaNoGameScreen)).GetComponent<ObtaNoGameScreen>();
				touch.enabled = false;
				touch.brakeRenderer = Area("Brake", game, -3.5f, -1, 3, 4);
				touch.accelerateRenderer = Area("Accelerate", game, 3.5f, -1, 3, 4);
				touch.powerupRenderer = Area("Powerup", game, 0, 1, 2, 2);

				ObtaNoGUIController gui = camGo.GetComponent<ObtaNoGUIController>();
				gui.cam = cam;
				gui.menu = menu;
				gui.cameraMoveAxes = new Int3(1, 1, 0);
				gui.screens = screens;
				menu.guiCtrl = gui;
			}

			// A touch area: a renderer whose bounds span w by h.
			static Renderer Area(string name, Transform parent, float x, float y, float w, float h)
			{
				GameObject go = Place(name, parent, x, y, 0, typeof(MeshFilter), typeof(MeshRenderer));
				Mesh mesh = new Mesh();
				mesh.vertices = new Vector3[] { new Vector3(-w / 2, -h / 2, 0), new Vector3(w / 2, h / 2, 0) };
				go.GetComponent<MeshFilter>().sharedMesh = mesh;
				return go.renderer;
			}
		}
	}
}
