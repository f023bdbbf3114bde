// Stand-in for the game's online level-sharing backend: starts the server on 127.0.0.1 at the port given and runs until stopped.
using System;
using System.Threading;

namespace LevelServer
{
	public static class Program
	{
		/// <summary>
		/// dotnet run --project stubs/LevelServer -- PORT
		/// then point the game at it: LEVELSERVER_URL=http://127.0.0.1:PORT/
		/// </summary>
		public static int Main(string[] args)
		{
			int port;
			if (args.Length != 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: LevelServer PORT");
				return 2;
			}
			using (Server server = new Server(port))
			{
				server.Log = Console.WriteLine;
				server.Start();
				Console.WriteLine("[levelserver] listening on " + server.Url);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
