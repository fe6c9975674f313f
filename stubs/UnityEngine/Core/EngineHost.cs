// Stand-in for the Unity engine: EngineHost, the API through which the start program and the
// tests drive the engine (paths, prefabs and scenes, missing assets, the frame loop).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string resourcesPath;
		static string dataPath;
		static string persistentDataPath;

		static EngineHost()
		{
			Platform = RuntimePlatform.Android;
			FrameTime = 1f / 60f;
			MissingResource = Assets.MissingResource;
			BundleAsset = Assets.BundleAsset;
		}

		// Default: the nearest folder named Resources up from the current directory, then from the program's.
		public static string ResourcesPath
		{
			get
			{
				if (resourcesPath == null)
				{
					resourcesPath = FindResources(Directory.GetCurrentDirectory()) ?? FindResources(AppContext.BaseDirectory);
				}
				return resourcesPath;
			}
			set
			{
				resourcesPath = value;
				Assets.absent.Clear();
			}
		}

		static string FindResources(string start)
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				string candidate = Path.Combine(d.FullName, "Resources");
				if (Directory.Exists(candidate))
				{
					return candidate;
				}
			}
			return null;
		}

		// Default: the folder that holds the Resources folder, as the engine's data folder holds it.
		public static string DataPath
		{
			get
			{
				if (dataPath == null)
				{
					string resources = ResourcesPath;
					dataPath = resources != null ? Path.GetDirectoryName(resources) : AppContext.BaseDirectory.TrimEnd('/', '\\');
				}
				return dataPath;
			}
			set { dataPath = value; }
		}

		// Default: a folder under the machine's temporary folder, made when first asked for.
		public static string PersistentDataPath
		{
			get
			{
				if (persistentDataPath == null)
				{
					persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent-data");
					Directory.CreateDirectory(persistentDataPath);
				}
				return persistentDataPath;
			}
			set { persistentDataPath = value; }
		}

		public static bool IsEditor { get; set; }

		public static RuntimePlatform Platform { get; set; }

		// Set by Application.Quit.
		public static bool QuitRequested { get; set; }

		public static Func<string, Type, Object> MissingResource { get; set; }

		public static Func<string, string, Type, Object> BundleAsset { get; set; }

		public static float FrameTime { get; set; }

		public static void RegisterPrefab(string resourcePath, Action<GameObject> build)
		{
			Assets.prefabs[resourcePath] = build;
			Assets.absent.Remove(resourcePath);
		}

		public static void RegisterScene(string sceneName, Action build)
		{
			Engine.RegisterScene(sceneName, build);
		}

		public static void LoadScene(string name)
		{
			Engine.LoadScene(name);
		}

		public static void Frame()
		{
			Engine.Frame();
		}

		// Frames for that much time; when realtime, each frame waits for the wall clock to catch up.
		public static void Run(float seconds, bool realtime = true)
		{
			Stopwatch watch = Stopwatch.StartNew();
			double elapsed = 0;
			while (elapsed < seconds - 1e-6)
			{
				Engine.Frame();
				elapsed += FrameTime;
				if (realtime)
				{
					Pace(watch, elapsed);
				}
			}
		}

		// Frames paced by the wall clock until the condition holds or the timeout passes.
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			double elapsed = 0;
			while (!condition())
			{
				if (elapsed >= timeoutSeconds)
				{
					return false;
				}
				Engine.Frame();
				elapsed += FrameTime;
				Pace(watch, elapsed);
			}
			return true;
		}

		static void Pace(Stopwatch watch, double elapsed)
		{
			int wait = (int)((elapsed - watch.Elapsed.TotalSeconds) * 1000.0);
			if (wait > 0)
			{
				Thread.Sleep(wait);
			}
		}

		public static IEnumerable<GameObject> Objects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject go in Engine.gameObjects)
			{
				if (!go.destroyed)
				{
					live.Add(go);
				}
			}
			return live;
		}

		public static void Reset()
		{
			Engine.Reset();
			QuitRequested = false;
			MissingResource = Assets.MissingResource;
			BundleAsset = Assets.BundleAsset;
		}
	}
}
