// Stand-in for the Unity engine: Resources (prefabs registered by the host, then files of the
// Resources folder), TextAsset, AssetBundle, WWW (no network: downloads complete by themselves)
// and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Assets.Load(path, null);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return Assets.Load(path, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Assets.Load(path, typeof(T)) as T;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(this.data); }
		}

		public byte[] bytes
		{
			get { return this.data; }
		}
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal AssetBundle(string bundleName)
		{
			this.objectName = bundleName;
		}

		public static AssetBundle LoadFromFile(string path)
		{
			// Never checks the file, so a path that does not exist still gives a bundle. Unity
			// returns null there.
			return new AssetBundle(Path.GetFileName(path));
		}

		public Object mainAsset
		{
			get { return this.LoadAsset(string.Empty, typeof(Object)); }
		}

		public Object LoadAsset(string name, Type type)
		{
			string key = name + "|" + type.FullName;
			Object asset;
			if (!this.loaded.TryGetValue(key, out asset))
			{
				asset = EngineHost.BundleAsset(this.objectName, name, type);
				this.loaded[key] = asset;
			}
			return asset;
		}

		// A scene bundle is named after its scene: asb_<scene name in lower case>.unity3d.
		public string[] GetAllScenePaths()
		{
			List<string> paths = new List<string>();
			string bundle = Path.GetFileNameWithoutExtension(this.objectName);
			foreach (string scene in Engine.scenes.Keys)
			{
				if (string.Equals(bundle, "asb_" + scene, StringComparison.OrdinalIgnoreCase))
				{
					paths.Add("Assets/Scenes/" + scene + ".unity");
				}
			}
			return paths.ToArray();
		}
	}

	public class WWW : CustomYieldInstruction
	{
		readonly string url;
		float progressValue;
		AssetBundle bundle;

		public WWW(string url)
		{
			this.url = url;
			Engine.downloads.Add(this);
		}

		public float progress
		{
			get { return this.progressValue; }
		}

		public bool isDone
		{
			get { return this.progressValue >= 1f; }
		}

		public string error
		{
			// Always null here, since no download fails in this stub. Unity gives the error text
			// of a failed request.
			get { return null; }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (this.bundle == null)
				{
					string path = this.url;
					int query = path.IndexOf('?');
					if (query >= 0)
					{
						path = path.Substring(0, query);
					}
					this.bundle = new AssetBundle(path.Substring(path.LastIndexOf('/') + 1));
				}
				return this.bundle;
			}
		}

		public override bool keepWaiting
		{
			get { return !this.isDone; }
		}

		// Called once a frame: a download takes four frames.
		internal bool Advance()
		{
			this.progressValue = Math.Min(1f, this.progressValue + 0.25f);
			return this.isDone;
		}
	}

	public static class Caching
	{
		public static bool CleanCache()
		{
			// Clears nothing and always reports success. Unity can return false while a cached
			// bundle is in use.
			return true;
		}
	}
}
