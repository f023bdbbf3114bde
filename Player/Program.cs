// The start: plays the Unity player's part. Builds the scene asked for from the game's real classes,
// runs frames and takes the typed commands that README.md lists, one a line on standard input.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Scenes.Install();
			string scene = args.Length > 0 ? args[0] : Scenes.Names[0];
			Engine.LoadScene(scene);
			if (Console.IsInputRedirected)
			{
				string line;
				while (!Commands.QuitAsked && !Engine.QuitRequested && (line = Console.ReadLine()) != null)
				{
					Commands.Run(line);
				}
			}
			else
			{
				RunInteractive();
			}
			if (!Commands.QuitAsked && !Engine.QuitRequested)
			{
				// Input ended: let the game go on a little, as a player left running would, then quit.
				Commands.Run("wait 3");
				Commands.Run("quit");
			}
			return 0;
		}

		// At a terminal the game runs in real time between the commands typed.
		static void RunInteractive()
		{
			var lines = new System.Collections.Concurrent.BlockingCollection<string>();
			var reader = new System.Threading.Thread(() =>
			{
				string l;
				while ((l = Console.ReadLine()) != null) lines.Add(l);
				lines.CompleteAdding();
			}) { IsBackground = true };
			reader.Start();
			var clock = System.Diagnostics.Stopwatch.StartNew();
			long frames = 0;
			while (!Commands.QuitAsked && !Engine.QuitRequested && !lines.IsCompleted)
			{
				if (lines.TryTake(out string line, 1))
				{
					Commands.Run(line);
					clock.Restart();
					frames = 0;
				}
				while (clock.Elapsed.TotalSeconds * 60 > frames)
				{
					Engine.Step();
					frames++;
				}
			}
		}
	}
}
