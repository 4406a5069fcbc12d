// Stand-in for the web service the app signs in to and syncs with (not available here): the
// command line that starts it.
using System;
using System.Threading;

namespace Server
{
	/// <summary>
	/// dotnet run --project stubs/Server -- --port PORT [--data FILE] [--version 6.0.0] [--seed FILE]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			string data = null, version = "6.0.0", seed = null;
			for (int i = 0; i < args.Length; i++)
			{
				var value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--port":
						port = int.Parse(value);
						i++;
						break;
					case "--data":
						data = value;
						i++;
						break;
					case "--version":
						version = value;
						i++;
						break;
					case "--seed":
						seed = value;
						i++;
						break;
					default:
						Console.Error.WriteLine("usage: Server --port PORT [--data FILE] [--version 6.0.0] [--seed FILE]");
						return 2;
				}
			}
			var server = StandInServer.Start(port, data, version, seed);
			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.Wait();
			server.Stop();
			return 0;
		}
	}
}
