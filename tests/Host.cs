using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ServerStandIn;

namespace Tests
{
	/// <summary>
	/// The server stand-in, one for the whole test run, on a free port of 127.0.0.1.
	/// </summary>
	public static class Server
	{
		static readonly Lazy<GameServer> server = new Lazy<GameServer>(delegate()
		{
			GameServer s = new GameServer(FreePort());
			s.Start();
			AppDomain.CurrentDomain.ProcessExit += delegate { s.Dispose(); };
			return s;
		});

		public static string Url { get { return server.Value.Url.TrimEnd('/'); } }

		// A port of 127.0.0.1 that nothing listens on now.
		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}
	}

	/// <summary>
	/// A device running the start program as the README does: a process of its own with its own
	/// saves folder, fed commands on standard input; returns what it printed.
	/// </summary>
	public sealed class Device
	{
		public readonly string SavesFolder = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));

		// Variables set for the program's process (e.g. FB_ACCESS_TOKEN, the Facebook sign-in).
		public readonly Dictionary<string, string> Environment = new Dictionary<string, string>();

		// The server the program talks to; null = the shared stand-in.
		public string ServerUrl;

		public string Run(params string[] commands)
		{
			string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
			ProcessStartInfo start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				WorkingDirectory = Repository
			};
			start.ArgumentList.Add(host);
			start.ArgumentList.Add(this.SavesFolder);
			start.ArgumentList.Add(this.ServerUrl ?? Server.Url);
			foreach (KeyValuePair<string, string> variable in this.Environment)
			{
				start.Environment[variable.Key] = variable.Value;
			}
			using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
			{
				System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
				System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
				foreach (string command in commands)
				{
					process.StandardInput.WriteLine(command);
				}
				process.StandardInput.WriteLine("quit");
				process.StandardInput.Close();
				if (!process.WaitForExit(180000))
				{
					process.Kill(true);
				}
				return output.Result + error.Result;
			}
		}

		/// <summary>
		/// The folder holding Resources/, where the README starts the program.
		/// </summary>
		public static string Repository
		{
			get
			{
				foreach (System.Reflection.AssemblyMetadataAttribute a in typeof(Device).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false))
				{
					if (a.Key == "Repository")
					{
						return a.Value;
					}
				}
				throw new DirectoryNotFoundException("Repository");
			}
		}
	}
}
