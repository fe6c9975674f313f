// Stand-in for the Unity engine: the asset store behind Resources.Load and AssetBundle.LoadAsset
// (registered prefabs, files of the Resources folder, blank placeholders for missing art).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Assets
	{
		internal static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> missing = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		// Paths with neither a registration nor a file, so that repeated loads skip the folder search.
		internal static readonly HashSet<string> absent = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Type> scriptTypes = new Dictionary<string, Type>();

		internal static Object Load(string path, Type type)
		{
			Object found;
			if ((!loaded.TryGetValue(path, out found) || !Object.IsAlive(found)) && !absent.Contains(path))
			{
				found = LoadUncached(path);
				if ((object)found != null)
				{
					loaded[path] = found;
				}
				else
				{
					absent.Add(path);
				}
			}
			if ((object)found != null)
			{
				return type == null || type.IsInstanceOfType(found) ? found : null;
			}
			string key = path + "|" + (type == null ? string.Empty : type.FullName);
			if (!missing.TryGetValue(key, out found) || !Object.IsAlive(found))
			{
				// A path with no registration and no file gives the placeholder from
				// EngineHost.MissingResource, cached per path and type, unlike Unity, where
				// Resources.Load gives null for a missing asset.
				found = EngineHost.MissingResource(path, type);
				missing[key] = found;
			}
			return found;
		}

		static Object LoadUncached(string path)
		{
			Action<GameObject> build;
			if (prefabs.TryGetValue(path, out build))
			{
				GameObject root;
				Engine.assetMode++;
				try
				{
					root = new GameObject(Path.GetFileName(path));
					build(root);
				}
				finally
				{
					Engine.assetMode--;
				}
				return root;
			}
			string file = FindFile(path);
			if (file == null)
			{
				return null;
			}
			Object asset;
			if (string.Equals(Path.GetExtension(file), ".asset", StringComparison.OrdinalIgnoreCase))
			{
				asset = LoadScriptableObject(file);
			}
			else
			{
				// Any file other than .asset loads here as a TextAsset of its raw bytes, unlike
				// Unity, which gives the imported asset type, such as a Texture2D for an image.
				asset = new TextAsset(File.ReadAllBytes(file));
			}
			if ((object)asset != null)
			{
				asset.objectName = Path.GetFileNameWithoutExtension(file);
			}
			return asset;
		}

		// Resource paths ignore case and extension; a ScriptableObject (.asset) wins over other files.
		static string FindFile(string path)
		{
			string dir = EngineHost.ResourcesPath;
			if (dir == null || !Directory.Exists(dir))
			{
				return null;
			}
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				string next = null;
				foreach (string d in Directory.GetDirectories(dir))
				{
					if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						next = d;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				dir = next;
			}
			string name = parts[parts.Length - 1];
			string found = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetExtension(f), ".meta", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				if (string.Equals(Path.GetExtension(f), ".asset", StringComparison.OrdinalIgnoreCase))
				{
					return f;
				}
				if (found == null || string.CompareOrdinal(f, found) < 0)
				{
					found = f;
				}
			}
			return found;
		}

		// JsonUtility JSON with "m_Script" naming the class.
		static Object LoadScriptableObject(string file)
		{
			string json = File.ReadAllText(file);
			string script;
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				JsonElement element;
				script = doc.RootElement.TryGetProperty("m_Script", out element) ? element.GetString() : null;
			}
			Type type = script == null ? null : ScriptType(script);
			if (type == null)
			{
				Debug.LogError("The asset '" + file + "' names no known ScriptableObject class: " + script);
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.objectName = Path.GetFileNameWithoutExtension(file);
			JsonUtility.FromJsonOverwrite(json, so);
			Engine.AwakeScriptableObject(so);
			return so;
		}

		static Type ScriptType(string name)
		{
			Type found;
			if (scriptTypes.TryGetValue(name, out found))
			{
				return found;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.Name == name || t.FullName == name) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
					{
						found = t;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			if (found != null)
			{
				scriptTypes[name] = found;
			}
			return found;
		}

		// The default of EngineHost.MissingResource: art by the requested type or the file's prefix.
		internal static Object MissingResource(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == null)
			{
				string lower = name.ToLowerInvariant();
				if (lower.StartsWith("mat", StringComparison.Ordinal))
				{
					type = typeof(Material);
				}
				else if (lower.StartsWith("tex", StringComparison.Ordinal))
				{
					type = typeof(Texture2D);
				}
				else if (lower.StartsWith("sfx", StringComparison.Ordinal) || lower.StartsWith("bgm", StringComparison.Ordinal))
				{
					type = typeof(AudioClip);
				}
				else if (lower.StartsWith("stm", StringComparison.Ordinal))
				{
					type = typeof(Mesh);
				}
				else if (lower.StartsWith("spr", StringComparison.Ordinal))
				{
					type = typeof(Sprite);
				}
				else if (lower.StartsWith("obj", StringComparison.Ordinal))
				{
					type = typeof(GameObject);
				}
				else
				{
					return null;
				}
			}
			if (type == typeof(Material) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(AudioClip)
				|| type == typeof(Mesh) || type == typeof(Sprite) || type == typeof(PhysicMaterial) || type == typeof(GameObject))
			{
				return Placeholder(type, name);
			}
			return null;
		}

		// The default of EngineHost.BundleAsset: a blank object of the requested type.
		internal static Object BundleAsset(string bundleName, string assetName, Type type)
		{
			// Gives a blank object for any asset name, unlike Unity, where AssetBundle.LoadAsset
			// gives null for an asset the bundle lacks.
			return Placeholder(type, assetName);
		}

		internal static Object Placeholder(Type type, string name)
		{
			Object o;
			if (type == typeof(GameObject))
			{
				Engine.assetMode++;
				try
				{
					o = new GameObject(name);
				}
				finally
				{
					Engine.assetMode--;
				}
				return o;
			}
			if (type == typeof(Texture))
			{
				type = typeof(Texture2D);
			}
			if (type == typeof(Material))
			{
				o = new Material(new Shader());
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				o = ScriptableObject.CreateInstance(type);
			}
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type)
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				o = (Object)Activator.CreateInstance(type, true);
			}
			else
			{
				return null;
			}
			o.objectName = name;
			return o;
		}

		internal static void Clear()
		{
			prefabs.Clear();
			loaded.Clear();
			missing.Clear();
			absent.Clear();
		}
	}
}
