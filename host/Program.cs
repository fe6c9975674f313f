// The start program that stands in for the engine's player: it loads the first scene and runs
// frames in real time until told to quit, taking one command a line from standard input (see
// GameHost.Execute); the game's debug output goes to standard output.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		// Arguments: the folder for the device's saves (default: under the user's local data), and
		// a server address in place of the one in Resources/Config/SystemConfig.
		public static void Main(string[] args)
		{
			string persistentDataPath = args.Length > 0 ? args[0]
				: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-host");
			GameHost.Setup(persistentDataPath);
			GameHost.Start(args.Length > 1 ? args[1] : null);

			// Lines are read on a thread of their own, so frames go on while nobody types; the end
			// of the input quits.
			ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
			Thread reader = new Thread(delegate()
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					lines.Enqueue(line);
				}
				lines.Enqueue("quit");
			});
			reader.IsBackground = true;
			reader.Start();

			while (!GameHost.QuitRequested && !EngineHost.QuitRequested)
			{
				string line;
				if (lines.TryDequeue(out line))
				{
					Console.Write(GameHost.Execute(line));
					Console.Out.Flush();
				}
				else
				{
					EngineHost.Run(EngineHost.FrameTime);
				}
			}
		}
	}
}
