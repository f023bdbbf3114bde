using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Tests
{
	// Each test starts from an empty world with its own PlayerPrefs file, the Player's scenes installed.
	public abstract class EngineTest : IDisposable
	{
		// What the game printed, for the tests that read the Player's output.
		protected readonly StringWriter output = new StringWriter();
		protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

		protected EngineTest()
		{
			Engine.PrefsPath = prefsPath;
			Engine.Out = output;
			Engine.Reset();
			ForgetStatics();
			Player.Commands.QuitAsked = false;
			Player.Scenes.Install();
		}

		public virtual void Dispose()
		{
			// As the player's process ends: OnApplicationQuit closes what the scene opened (the phone sockets).
			Application.Quit();
			Engine.Reset();
			ForgetStatics();
			File.Delete(prefsPath);
		}

		// Clicks the centre of the GUI button that the last frame drew with this text.
		protected static void ClickGui(string text)
		{
			Rect r = Engine.GuiDrawn.First(g => g.kind == "Button" && g.text == text).rect;
			Player.Commands.Click(r.center.x, Screen.height - r.center.y);
		}

		// Whether the main camera stands at the screen's x.
		protected static bool CameraOn(string screen)
		{
			return Camera.main.transform.position.x == GameObject.Find(screen).transform.position.x;
		}

		// What a new process starts without: cached options, the phone link, the tutorial's bubbles, the loaded bucket
		// lists, the level passed between scenes.
		protected static void ForgetStatics()
		{
			typeof(Options).TypeInitializer.Invoke(null, null);
			typeof(ObtaNoWebDetection).TypeInitializer.Invoke(null, null);
			// The phone link's statics that the type initializer leaves alone (initialised to their defaults).
			typeof(ObtaNoWebDetection).GetField("brassInitialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			ObtaNoWebDetection.iphone = null;
			typeof(TutorialBubble).TypeInitializer.Invoke(null, null);
			LevelSelect.gameBuckets = null;
			LevelSelect.myBuckets = null;
			GameController.levelObj = null;
		}
	}
}
