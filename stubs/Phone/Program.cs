// Stand-in for the phone app's screen: typed commands play the player's fingers, tilt and buttons.
using System;
using System.Globalization;
using System.Net;
using System.Threading;

namespace Phone
{
	/// <summary>
	/// dotnet run --project stubs/Phone -- [--uid UID] [--target 127.0.0.1] [--id phone-1] [--name Phone]
	/// then, one a line on standard input:
	///   touch X Y [PHASE] [ID]   PHASE began|moved|stationary|ended|cancelled (default began)
	///   notouch                  all fingers lifted (an empty touch set)
	///   accel X Y Z              tilt, in g
	///   string TEXT              a string (e.g. play, pausegame, powerup)
	///   wait S | wait connected  pause S seconds / until a game has connected (at most 30 s)
	///   quit                     (also at the end of the input)
	/// </summary>
	public static class Program
	{
		static readonly string[] phases = { "", "began", "moved", "stationary", "ended", "cancelled" };

		public static int Main(string[] args)
		{
			string uid = "ObtaNoGame", target = "127.0.0.1", id = "phone-1", name = "Phone";
			for (int i = 0; i + 1 < args.Length; i += 2) {
				switch (args[i]) {
					case "--uid": uid = args[i + 1]; break;
					case "--target": target = args[i + 1]; break;
					case "--id": id = args[i + 1]; break;
					case "--name": name = args[i + 1]; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			using (PhoneApp phone = new PhoneApp(uid, IPAddress.Parse(target), id, name, 1000)) {
				phone.Print += line => Console.WriteLine("[phone] " + line);
				Console.WriteLine("[phone] " + name + " (" + id + ") pinging the game at " + target + ":" + PhoneApp.GAME_PORT + " with UID " + uid);
				string line;
				while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
					try {
						Run(phone, line.Trim());
					} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
						Console.WriteLine("[phone] cannot read: " + line);
					}
				}
			}
			return 0;
		}

		static void Run(PhoneApp phone, string line)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (w.Length > 0 ? w[0] : "") {
				case "":
					break;
				case "touch":
					int phase = w.Length > 3 ? Phase(w[3]) : 1;
					phone.SendTouch(float.Parse(w[1]), float.Parse(w[2]), phase, w.Length > 4 ? int.Parse(w[4]) : 0);
					Console.WriteLine("[phone] sent touch " + w[1] + " " + w[2] + " " + phases[phase]);
					break;
				case "notouch":
					phone.SendNoTouches();
					Console.WriteLine("[phone] sent no touches");
					break;
				case "accel":
					phone.SendAcceleration(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3]));
					Console.WriteLine("[phone] sent acceleration " + w[1] + " " + w[2] + " " + w[3]);
					break;
				case "string":
					string text = line.Substring("string".Length).Trim();
					phone.SendString(text);
					Console.WriteLine("[phone] sent string " + text);
					break;
				case "wait":
					if (w[1] == "connected") {
						if (!phone.WaitConnected(30000)) Console.WriteLine("[phone] no game connected");
					} else {
						Thread.Sleep((int)(double.Parse(w[1]) * 1000));
					}
					break;
				default:
					Console.WriteLine("[phone] unknown command: " + line);
					break;
			}
		}

		static int Phase(string word)
		{
			int phase = Array.IndexOf(phases, word);
			return phase > 0 ? phase : int.Parse(word);
		}
	}
}
