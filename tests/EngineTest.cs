using System;
using System.IO;
using UnityEngine;

namespace Tests
{
	// Each test starts from an empty world with its own PlayerPrefs file, the Player's scenes installed.
	public abstract class EngineTest : IDisposable
	{
		protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

		protected EngineTest()
		{
			Engine.PrefsPath = prefsPath;
			Engine.Out = TextWriter.Null;
			Engine.Reset();
			Player.Commands.QuitAsked = false;
			Player.Scenes.Install();
		}

		public virtual void Dispose()
		{
			// As the player's process ends: OnApplicationQuit closes what the scene opened (the phone sockets).
			Application.Quit();
			Engine.Reset();
			File.Delete(prefsPath);
		}
	}
}
