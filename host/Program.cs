// The host program: plays Unity's part. It starts the game at its Title scene, runs frames and
// reads commands (tap, type, wait, show, open, quit), one a line, from standard input.
using System;

namespace GALTETOR.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = null, server = null, photo = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--data": data = args[i + 1]; break;
					case "--server": server = args[i + 1]; break;
					case "--photo": photo = args[i + 1]; break;
					default:
						Console.Error.WriteLine("usage: Host [--data DIR] [--server URL] [--photo FILE]");
						return 2;
				}
			}
			var game = new Game(data, server, photo);
			game.Start();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line == "quit") break;
				Console.WriteLine("> " + line);
				Console.Write(game.Run(line));
			}
			game.Stop();
			return 0;
		}
	}
}
