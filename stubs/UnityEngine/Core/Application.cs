// Stand-in for the Unity engine: Application, Screen, Time, Debug, LayerMask and Types, the
// static services a script reads (paths and platform come from EngineHost).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		public static string dataPath
		{
			get { return EngineHost.DataPath; }
		}

		public static string persistentDataPath
		{
			get { return EngineHost.PersistentDataPath; }
		}

		public static bool isEditor
		{
			get { return EngineHost.IsEditor; }
		}

		public static RuntimePlatform platform
		{
			get { return EngineHost.Platform; }
		}

		public static string bundleIdentifier
		{
			// A fixed string in this stub, unlike Unity, which gives the identifier from the
			// player settings.
			get { return "com.company.game"; }
		}

		public static bool runInBackground { get; set; }

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			Debug.Log("Application.Quit");
		}

		/// <summary>
		/// Only logs the address here, unlike Unity, which opens it with the platform's default
		/// handler.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>
		/// Writes nothing in this stub, unlike Unity, which saves a PNG screenshot under the given
		/// name.
		/// </summary>
		public static void CaptureScreenshot(string filename)
		{
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are fixed at 1280 by 720 here, unlike Unity, which reports the current
		/// window or screen size.
		/// </summary>
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}
	}

	public static class Time
	{
		// Inside a fixed step, time and deltaTime are those of the fixed clock, as in the engine.
		public static float time
		{
			get { return (float)Engine.Now; }
		}

		public static float deltaTime
		{
			get { return Engine.inFixedStep ? Engine.fixedDeltaTime : Engine.deltaTime; }
		}

		public static float unscaledTime
		{
			get { return (float)Engine.unscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return Engine.unscaledDeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return Engine.fixedDeltaTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)Engine.clock.Elapsed.TotalSeconds; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(Engine.time - Engine.levelLoadTime); }
		}

		public static int frameCount
		{
			get { return Engine.frameCount; }
		}

		public static float timeScale
		{
			get { return Engine.timeScale; }
			set { Engine.timeScale = value; }
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(Text(message));
		}

		public static void LogFormat(string format, params object[] args)
		{
			Console.WriteLine(string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + Text(message));
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}

		/// <summary>
		/// Both DrawRay overloads draw nothing here; in Unity they draw a line in the editor's
		/// Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}

	public struct LayerMask
	{
		// The engine's built-in layers, then the game's (its project settings are not in the repository).
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Unlit", 8 }, { "Character", 9 }, { "Player", 10 }, { "Monster", 11 }, { "Creature", 12 },
			{ "Land", 13 }, { "Prop", 14 }, { "Damage", 15 }, { "Efx", 16 }, { "TrigSolid", 17 },
			{ "ObstructPlayer", 18 }, { "ObstructMonster", 19 }, { "Nav", 20 }, { "GUI", 21 }
		};

		int mask;

		public static implicit operator int(LayerMask mask)
		{
			return mask.mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.mask = intVal;
			return m;
		}

		public static int NameToLayer(string layerName)
		{
			int layer;
			return layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}

	public static class Types
	{
		public static Type GetType(string typeName, string assemblyName)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.GetName().Name == assemblyName)
				{
					return a.GetType(typeName);
				}
			}
			return null;
		}
	}
}
