// The start program that stands in for the engine's player: it sets up the engine stand-in (paths,
// scenes, prefabs, assets), loads the first scene and runs the typed commands that stand in for
// the screen and its buttons. The tests drive the same start in-process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class GameHost
	{
		// Set by the quit command.
		public static bool QuitRequested { get; private set; }

		// A device build reading the repository's Resources folder; the saves go to the given folder.
		public static void Setup(string persistentDataPath)
		{
			EngineHost.Reset();
			Directory.CreateDirectory(persistentDataPath);
			EngineHost.PersistentDataPath = persistentDataPath;
			EngineHost.ResourcesPath = null;
			EngineHost.IsEditor = false;
			QuitRequested = false;
			Scenes.Register();
			Content.Register();
		}

		// The engine loads the first scene of the build; a server address given here replaces the
		// one the settings name (the first scene has loaded them, and asks the server after its splash).
		public static void Start(string server = null)
		{
			EngineHost.LoadScene("scn000_Initialize");
			if (server != null)
			{
				Config.systemConfig.server = server;
			}
		}

		// One command line; returns what it printed. "<Component>.<method> [args]" calls that public
		// method on the live component (a button's click); "type <text>" types on the open touch
		// keyboard; "tap <text>" taps the row or label showing that text; "wait <seconds>" runs
		// frames; "texts" prints the screen; "quit" ends.
		public static string Execute(string commandLine)
		{
			List<string> words = Split(commandLine);
			if (words.Count == 0)
			{
				return string.Empty;
			}
			string command = words[0];
			words.RemoveAt(0);
			if (command == "quit")
			{
				QuitRequested = true;
				return string.Empty;
			}
			if (command == "wait")
			{
				EngineHost.Run(words.Count > 0 ? float.Parse(words[0], CultureInfo.InvariantCulture) : 0f);
				return string.Empty;
			}
			if (command == "texts")
			{
				return Texts();
			}
			if (command == "type")
			{
				return TypeOnKeyboard(string.Join(" ", words));
			}
			if (command == "tap")
			{
				return Tap(string.Join(" ", words));
			}
			int dot = command.IndexOf('.');
			if (dot > 0)
			{
				return Call(command.Substring(0, dot), command.Substring(dot + 1), words);
			}
			return "Unknown command: " + command + Environment.NewLine;
		}

		// Types the text on the open touch keyboard and closes it (done), as the player would.
		static string TypeOnKeyboard(string text)
		{
			foreach (GameObject go in EngineHost.Objects())
			{
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				{
					for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					{
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							TouchScreenKeyboard keyboard = f.FieldType == typeof(TouchScreenKeyboard) ? (TouchScreenKeyboard)f.GetValue(mb) : null;
							if (keyboard != null && !keyboard.done)
							{
								keyboard.text = text;
								keyboard.done = true;
								return string.Empty;
							}
						}
					}
				}
			}
			return "No touch keyboard is open" + Environment.NewLine;
		}

		// Taps what shows the text, as a finger on it would: the press and release go to the touch
		// area (a pointer handler) of the row or label holding the first shown UI Text whose line
		// of "texts" ("path: text") contains it.
		static string Tap(string shown)
		{
			foreach (KeyValuePair<string, Text> line in Shown())
			{
				if (line.Value == null || !Line(line.Key, line.Value).Contains(shown))
				{
					continue;
				}
				Transform row = line.Value.transform.parent;
				if (row == null || row.parent == null)
				{
					continue;
				}
				foreach (MonoBehaviour area in row.GetComponentsInChildren<MonoBehaviour>())
				{
					if (area is UnityEngine.EventSystems.IPointerUpHandler)
					{
						UnityEngine.EventSystems.PointerEventData data = new UnityEngine.EventSystems.PointerEventData(null);
						if (area is UnityEngine.EventSystems.IPointerDownHandler)
						{
							((UnityEngine.EventSystems.IPointerDownHandler)area).OnPointerDown(data);
						}
						((UnityEngine.EventSystems.IPointerUpHandler)area).OnPointerUp(data);
						return string.Empty;
					}
				}
			}
			return "Nothing to tap shows " + shown + Environment.NewLine;
		}

		// Words split at spaces; double quotes keep a string with spaces together.
		static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			bool quoted = false;
			foreach (char ch in line.Trim())
			{
				if (ch == '"')
				{
					quoted = !quoted;
					word = word ?? new StringBuilder();
				}
				else if (char.IsWhiteSpace(ch) && !quoted)
				{
					if (word != null)
					{
						words.Add(word.ToString());
						word = null;
					}
				}
				else
				{
					word = (word ?? new StringBuilder()).Append(ch);
				}
			}
			if (word != null)
			{
				words.Add(word.ToString());
			}
			return words;
		}

		// Calls a public method of the live component of that type, as a button wired in the scene would.
		static string Call(string typeName, string methodName, List<string> args)
		{
			MonoBehaviour target = null;
			foreach (GameObject go in EngineHost.Objects())
			{
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				{
					if (mb.GetType().Name == typeName && (target == null || (Live(mb) && !Live(target))))
					{
						target = mb;
					}
				}
			}
			if (target == null)
			{
				return "No live component " + typeName + Environment.NewLine;
			}
			foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				ParameterInfo[] parameters = m.GetParameters();
				if (m.Name != methodName || parameters.Length != args.Count)
				{
					continue;
				}
				object[] values = new object[args.Count];
				bool converted = true;
				for (int i = 0; i < args.Count && converted; i++)
				{
					converted = Convert(args[i], parameters[i].ParameterType, out values[i]);
				}
				if (!converted)
				{
					continue;
				}
				object result;
				try
				{
					result = m.Invoke(target, values);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
					return string.Empty;
				}
				if (result is IEnumerator)
				{
					target.StartCoroutine((IEnumerator)result);
					return string.Empty;
				}
				return m.ReturnType == typeof(void) ? string.Empty : result + Environment.NewLine;
			}
			return "No public method " + typeName + "." + methodName + " taking " + args.Count + " argument(s) of these values" + Environment.NewLine;
		}

		static bool Live(MonoBehaviour mb)
		{
			return mb.enabled && mb.gameObject.activeInHierarchy;
		}

		// int, float, bool and string; a parameter of type object (a button's boxed value) takes
		// the first of these the word reads as.
		static bool Convert(string word, Type type, out object value)
		{
			int i;
			float f;
			bool b;
			value = null;
			if (type == typeof(string))
			{
				value = word;
			}
			else if (type == typeof(int) && int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				value = i;
			}
			else if (type == typeof(float) && float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				value = f;
			}
			else if (type == typeof(bool) && bool.TryParse(word, out b))
			{
				value = b;
			}
			else if (type == typeof(object))
			{
				if (!Convert(word, typeof(int), out value) && !Convert(word, typeof(float), out value) && !Convert(word, typeof(bool), out value))
				{
					value = word;
				}
			}
			else if (type.IsEnum && int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				value = Enum.ToObject(type, i);
			}
			else
			{
				return false;
			}
			return true;
		}

		// The screen: each shown panel (an active CanvasGroup, not counting those inside another)
		// in brackets and the text of each active UI Text, by its place in the hierarchy.
		static string Texts()
		{
			StringBuilder screen = new StringBuilder();
			foreach (KeyValuePair<string, Text> line in Shown())
			{
				screen.AppendLine(line.Value == null ? "[" + line.Key + "]" : Line(line.Key, line.Value));
			}
			return screen.ToString();
		}

		// What the screen shows, in hierarchy order: (path, null) for a panel, (path, Text) for a text.
		static List<KeyValuePair<string, Text>> Shown()
		{
			List<KeyValuePair<string, Text>> shown = new List<KeyValuePair<string, Text>>();
			foreach (GameObject go in EngineHost.Objects())
			{
				if (go.transform.parent == null && go.activeSelf)
				{
					Walk(go.transform, go.name, false, shown);
				}
			}
			return shown;
		}

		static void Walk(Transform t, string path, bool inPanel, List<KeyValuePair<string, Text>> shown)
		{
			if (t.GetComponent<CanvasGroup>() != null && !inPanel)
			{
				shown.Add(new KeyValuePair<string, Text>(path, null));
				inPanel = true;
			}
			Text text = t.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			{
				shown.Add(new KeyValuePair<string, Text>(path, text));
			}
			foreach (Transform child in t)
			{
				if (child.gameObject.activeSelf)
				{
					Walk(child, path + "/" + child.name, inPanel, shown);
				}
			}
		}

		// A text's line of "texts".
		static string Line(string path, Text text)
		{
			return path + ": " + text.text.Replace("\n", "\\n");
		}
	}
}
