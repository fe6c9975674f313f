// Stand-in for the game's server (which is not part of this code): a small console program that
// answers the client's requests on http://127.0.0.1:<port>/ from state it keeps in memory for the
// run. Usage: Server [port] [--version N]  (port default 8380; N is the client version /Check
// accepts, default 6 as the client's compareVersion).
using System;
using System.Threading;

namespace ServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8380;
			int version = 6;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--version" && i + 1 < args.Length)
				{
					version = int.Parse(args[++i]);
				}
				else if (args[i] == "--port" && i + 1 < args.Length)
				{
					port = int.Parse(args[++i]);
				}
				else
				{
					port = int.Parse(args[i]);
				}
			}
			using (GameServer server = new GameServer(port, version))
			{
				server.Start();
				Console.WriteLine("Stand-in for the game's server listening on " + server.Url + " (version " + version + "); Ctrl+C stops it.");
				ManualResetEvent stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (sender, e) =>
				{
					e.Cancel = true;
					stop.Set();
				};
				stop.WaitOne();
			}
		}
	}
}
