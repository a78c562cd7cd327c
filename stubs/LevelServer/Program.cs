// Part of the stand-in for the game's levels server (see Server.cs): its start from the command line.
using System;
using System.Threading;

namespace LevelServer
{
	/// <summary>
	/// Starts the levels server stand-in: `dotnet run --project stubs/LevelServer -- PORT`. It serves
	/// http://127.0.0.1:PORT/php/ until it is stopped, and prints every request it answers.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port)) {
				Console.Error.WriteLine("usage: LevelServer PORT");
				return 1;
			}
			
			Server server = new Server(port);
			server.Log = Console.Out;
			server.Start();
			Console.WriteLine("Levels server stand-in at " + server.URL);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
