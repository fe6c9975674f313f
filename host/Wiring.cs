// The start program that stands in for the engine's player: the wiring of the scenes and prefabs
// it builds. In the editor each serialized field of a component points at an object of the scene;
// here one routine gives every unassigned field a blank object of its type, as the scene would
// have held it, so that the game's code finds what it reads.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Wiring
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Arrays get this many elements unless the table below says otherwise: more than any
		// constant index the code uses on a wired array.
		const int DefaultLength = 16;

		// Arrays whose length the code reads as a count (Type.field).
		static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
		{
			// Head and body (DataBaseCharacter.parts).
			{ "PreSetupCharacter.partsRenderer", 2 }
		};

		// The game's components a panel holds as parts of its own (list entries, scroll areas,
		// buttons, sliding texts, spawn points), with the widget each part works on; a field of
		// another game type points at a component of that type in the same scene or prefab, or
		// stays empty for the code to fill.
		static readonly Dictionary<Type, Type[]> partTypes = new Dictionary<Type, Type[]>
		{
			{ typeof(UIElementCollector), new Type[0] },
			{ typeof(UIScrollArea), new Type[0] },
			{ typeof(UIButtonEvent), new Type[] { typeof(Image) } },
			{ typeof(UIAnimateTextSlide), new Type[] { typeof(Text) } },
			{ typeof(GuestSpawnPoint), new Type[0] }
		};

		// GameObject fields that hold a prefab (an asset the code instantiates) or a placed
		// instance of one (the code uses it in place): Type.field -> resource path.
		static readonly Dictionary<string, string> prefabFields = new Dictionary<string, string>
		{
			{ "UICharacterManager.shopObject", Scenes.ShopPrefab },
			{ "UICustomize.shopObject", Scenes.ShopPrefab },
			{ "UIPlay.shopObject", Scenes.ShopPrefab }
		};
		static readonly Dictionary<string, string> instanceFields = new Dictionary<string, string>
		{
			{ "UICharacterManager.avpChaObject", Scenes.CharacterPrefab },
			{ "Pathfinder.lobbyAvatarPreview_ChaObject", Scenes.CharacterPrefab },
			{ "Pathfinder.lobbyGuest_ChaObject", Scenes.CharacterPrefab },
			{ "Pathfinder.lobbyPlayer_ChaObject", Scenes.CharacterPrefab }
		};

		// Parts declared after a row of groups that sit in one panel of that row, shown and hidden
		// with it: Type.field -> the group field (with an index for an array of groups), or the
		// panel object they sit in.
		static readonly Dictionary<string, string> panelFields = new Dictionary<string, string>
		{
			{ "UICustomize.questUI", "profileTabContentGroup[0]" },
			{ "UICustomize.rankScrollArea", "rankShareContentGroup" },
			{ "UICustomize.leaderLeagueObject", "rankShareContentGroup" },
			{ "UICustomize.leaderLeagueText", "rankShareContentGroup" },
			// The upgrade's detail texts, declared after the group of its success effect.
			{ "UICustomize.upgradeUP_Text", "upgradeShareContentGroup" },
			// The mail and group panels' texts: counts and the selected mail; the friend or member
			// profile and 3D view, the guild forms.
			{ "UICustomize.mailContentText", "mailShareContentGroup" },
			{ "UICustomize.groupListTotalText", "groupShareContentGroup" },
			{ "UICustomize.groupProfileTexts", "groupProfileObject" },
			{ "UICustomize.groupInspectText", "groupInspectObject" },
			{ "UICustomize.groupGuildCreateText", "groupGuildCreateObject" },
			{ "UICustomize.groupGuildProfileText", "groupShareContentGroup" }
		};

		// Widgets of a list row that sit inside another object of the row, shown and hidden with
		// it: Type.field of the row -> the holding object, then the widgets.
		static readonly Dictionary<string, string[]> rowParts = new Dictionary<string, string[]>
		{
			// A character slot: name, level and experience show only while it holds a character.
			{ "UICharacterManager.selectList_UICollector", new string[] { "uiGameObject[0]", "uiText[0]", "uiText[1]", "uiText[2]" } }
		};

		// Wires every game component under the roots (one scene, or one prefab).
		public static void Wire(params GameObject[] roots)
		{
			List<Component> all = new List<Component>();
			foreach (GameObject root in roots)
			{
				all.AddRange(root.GetComponentsInChildren<Component>(true));
			}
			Context context = new Context(all);
			foreach (Component c in all.ToArray())
			{
				if (c is MonoBehaviour && IsGameType(c.GetType()))
				{
					context.WireComponent(c);
				}
			}
		}

		// An asset's values as its file would give them: no null string, list or nested class.
		public static void FillValues(object asset)
		{
			new Context(new List<Component>()).FillNested(asset);
		}

		static bool IsGameType(Type t)
		{
			return t.Assembly != typeof(GameObject).Assembly && t.Assembly != typeof(Wiring).Assembly;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		sealed class Context
		{
			readonly List<Component> components;

			public Context(List<Component> components)
			{
				this.components = components;
			}

			public void WireComponent(Component c)
			{
				List<Type> chain = new List<Type>();
				for (Type t = c.GetType(); t != null && IsGameType(t); t = t.BaseType)
				{
					chain.Insert(0, t);
				}
				// Panel parts sit under the group (CanvasGroup) declared last before them, as a
				// panel's texts and buttons sit under its group, so they show and hide with it. A
				// row of groups declared one after another lists panels whose parts are declared
				// elsewhere; the fields after such a row sit on the component's own object.
				Transform group = null;
				bool afterGroup = false;
				foreach (Type t in chain)
				{
					FieldInfo[] fields = t.GetFields(Declared);
					Array.Sort(fields, delegate(FieldInfo a, FieldInfo b) { return a.MetadataToken.CompareTo(b.MetadataToken); });
					foreach (FieldInfo f in fields)
					{
						bool isGroup = f.FieldType == typeof(CanvasGroup);
						if (!IsSerialized(f))
						{
							afterGroup = false;
							continue;
						}
						string key = c.GetType().Name + "." + f.Name;
						string declaredKey = t.Name + "." + f.Name;
						Transform holder = group != null && !isGroup ? group : c.transform;
						string panel;
						if (panelFields.TryGetValue(key, out panel))
						{
							holder = Panel(c, panel);
						}
						object value = f.GetValue(c);
						object filled = this.Fill(value, f.FieldType, f.Name, holder, c.transform, lengths.ContainsKey(declaredKey) ? declaredKey : key, true);
						if (!ReferenceEquals(filled, value))
						{
							f.SetValue(c, filled);
						}
						if (isGroup && filled != null)
						{
							group = afterGroup ? null : ((CanvasGroup)filled).transform;
						}
						afterGroup = isGroup;
					}
				}
			}

			// The object of a group (or panel object) field already wired: "name" or "name[index]".
			static Transform Panel(Component c, string panel)
			{
				int bracket = panel.IndexOf('[');
				object value = c.GetType().GetField(bracket < 0 ? panel : panel.Substring(0, bracket)).GetValue(c);
				if (bracket >= 0)
				{
					value = ((Array)value).GetValue(int.Parse(panel.Substring(bracket + 1, panel.Length - bracket - 2)));
				}
				return value is GameObject ? ((GameObject)value).transform : ((Component)value).transform;
			}

			// Returns the value the scene would hold for a field whose current value is value.
			object Fill(object value, Type type, string name, Transform holder, Transform own, string key, bool wireObjects)
			{
				if (type == typeof(string))
				{
					return value ?? string.Empty;
				}
				if (type == typeof(AnimationCurve))
				{
					return value ?? new AnimationCurve();
				}
				if (type.IsArray)
				{
					return this.FillArray((Array)value, type.GetElementType(), name, holder, own, key, wireObjects);
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					return value ?? Activator.CreateInstance(type);
				}
				if (typeof(UnityEngine.Object).IsAssignableFrom(type))
				{
					if (!wireObjects || (UnityEngine.Object)value != null)
					{
						return value;
					}
					return this.Placeholder(type, name, holder, own, key);
				}
				if (value == null && IsSerializableClass(type))
				{
					value = Activator.CreateInstance(type, true);
				}
				if (value != null && IsSerializableClass(type))
				{
					this.FillNested(value);
				}
				return value;
			}

			object FillArray(Array array, Type element, string name, Transform holder, Transform own, string key, bool wireObjects)
			{
				bool objects = typeof(UnityEngine.Object).IsAssignableFrom(element);
				// An empty array from the field's initializer is one the scene fills.
				if (array == null || (array.Length == 0 && objects && wireObjects))
				{
					int length;
					if (!lengths.TryGetValue(key, out length))
					{
						length = objects && wireObjects && this.CanMake(element) ? DefaultLength : 0;
					}
					array = Array.CreateInstance(element, length);
				}
				for (int i = 0; i < array.Length; i++)
				{
					object item = array.GetValue(i);
					object filled = this.Fill(item, element, name + "[" + i + "]", holder, own, key, wireObjects);
					if (!ReferenceEquals(item, filled))
					{
						array.SetValue(filled, i);
					}
				}
				return array;
			}

			// Nested serializable classes are created with their values; their object references
			// stay as the code set them.
			public void FillNested(object value)
			{
				for (Type t = value.GetType(); t != null && t != typeof(object) && t != typeof(ScriptableObject) && t != typeof(UnityEngine.Object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Declared))
					{
						if (!IsSerialized(f) || f.FieldType == value.GetType())
						{
							continue;
						}
						object v = f.GetValue(value);
						object filled = this.Fill(v, f.FieldType, f.Name, null, null, string.Empty, false);
						if (!ReferenceEquals(v, filled))
						{
							f.SetValue(value, filled);
						}
					}
				}
			}

			static bool IsSerializableClass(Type type)
			{
				return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
					&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
			}

			bool CanMake(Type type)
			{
				if (type == typeof(GameObject) || IsAsset(type))
				{
					return true;
				}
				if (!IsConcreteComponent(type))
				{
					return false;
				}
				return !IsGameType(type) || partTypes.ContainsKey(type);
			}

			static bool IsAsset(Type type)
			{
				return !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(ScriptableObject).IsAssignableFrom(type);
			}

			static bool IsConcreteComponent(Type type)
			{
				return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component);
			}

			UnityEngine.Object Placeholder(Type type, string name, Transform holder, Transform own, string key)
			{
				if (type == typeof(GameObject))
				{
					string path;
					if (prefabFields.TryGetValue(key, out path))
					{
						return Resources.Load<GameObject>(path);
					}
					if (instanceFields.TryGetValue(key, out path))
					{
						// A placed prefab is an object of the world, not of the panel; it waits
						// inactive until the code takes it into use.
						GameObject prefab = Resources.Load<GameObject>(path);
						prefab.SetActive(false);
						GameObject placed = UnityEngine.Object.Instantiate(prefab);
						prefab.SetActive(true);
						placed.name = name;
						return placed;
					}
					return Child(name, holder, holder is RectTransform).gameObject;
				}
				if (IsAsset(type))
				{
					return Blank(type, name);
				}
				if (!IsConcreteComponent(type))
				{
					return null;
				}
				// A field of a kind the object itself holds (its canvas, its camera) points at it.
				if (own != null && type != typeof(Transform) && type != typeof(RectTransform))
				{
					Component same = own.GetComponent(type);
					if (same != null)
					{
						return same;
					}
				}
				// A part is the panel's own; another game type is found in the scene or prefab.
				if (IsGameType(type) && !partTypes.ContainsKey(type))
				{
					foreach (Component c in this.components)
					{
						if (type.IsInstanceOfType(c))
						{
							return c;
						}
					}
					return null;
				}
				bool ui = holder is RectTransform || typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(RectTransform)
					|| type == typeof(CanvasGroup) || type == typeof(Canvas) || type == typeof(CanvasRenderer);
				Transform child = Child(name, holder, ui);
				if (type == typeof(Transform) || type == typeof(RectTransform))
				{
					return child;
				}
				if (IsGameType(type))
				{
					foreach (Type widget in partTypes[type])
					{
						child.gameObject.AddComponent(widget);
					}
				}
				Component made = child.gameObject.AddComponent(type);
				if (IsGameType(type))
				{
					this.components.Add(made);
					this.WireComponent(made);
					string[] nested;
					if (rowParts.TryGetValue(key, out nested))
					{
						for (int i = 1; i < nested.Length; i++)
						{
							Panel(made, nested[i]).SetParent(Panel(made, nested[0]));
						}
					}
				}
				return made;
			}

			static Transform Child(string name, Transform holder, bool ui)
			{
				GameObject go = new GameObject(name);
				if (ui)
				{
					go.AddComponent<RectTransform>();
				}
				go.transform.SetParent(holder);
				return go.transform;
			}
		}

		// A blank asset of the type: what the engine's default for a missing resource gives, or a
		// new empty object.
		public static UnityEngine.Object Blank(Type type, string name)
		{
			UnityEngine.Object blank = EngineHost.MissingResource(name, type);
			if (blank == null)
			{
				ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (type.IsAbstract || ctor == null)
				{
					return null;
				}
				blank = (UnityEngine.Object)ctor.Invoke(null);
				blank.name = name;
			}
			return blank;
		}
	}
}
