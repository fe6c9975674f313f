// Stand-in for the Unity engine: script messages found by name (Awake, Update, SendMessage,
// Invoke...), private or public, with their lookups cached per type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Per type and name: the most derived method without a parameter and the one with one (with
		// its parameter's type).
		sealed class Receivers
		{
			internal MethodInfo none;
			internal MethodInfo one;
			internal Type oneType;
		}

		static readonly Dictionary<Type, Dictionary<string, Receivers>> cache = new Dictionary<Type, Dictionary<string, Receivers>>();

		static Receivers Lookup(Type type, string name)
		{
			Dictionary<string, Receivers> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, Receivers>();
				cache[type] = byName;
			}
			Receivers found;
			if (!byName.TryGetValue(name, out found))
			{
				found = new Receivers();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Declared))
					{
						if (m.Name != name || m.IsGenericMethodDefinition)
						{
							continue;
						}
						ParameterInfo[] parameters = m.GetParameters();
						if (parameters.Length == 0 && found.none == null)
						{
							found.none = m;
						}
						else if (parameters.Length == 1 && found.one == null)
						{
							found.one = m;
							found.oneType = parameters[0].ParameterType;
						}
					}
				}
				byName[name] = found;
			}
			return found;
		}

		internal static MethodInfo Find(Type type, string name)
		{
			return Lookup(type, name).none;
		}

		// The parameter type of the one-parameter method, or null when there is none.
		internal static Type ParameterType(Type type, string name)
		{
			return Lookup(type, name).oneType;
		}

		internal static void Call(Object target, string name)
		{
			MethodInfo m = Lookup(target.GetType(), name).none;
			if (m != null)
			{
				Invoke(target, m, null);
			}
		}

		// An exception in a script is logged and the loop goes on.
		internal static void Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.destroyed)
				{
					continue;
				}
				Receivers methods = Lookup(mb.GetType(), name);
				if (hasValue && methods.one != null && Accepts(methods.oneType, value))
				{
					received = true;
					Invoke(mb, methods.one, new object[] { value });
				}
				else if (methods.none != null)
				{
					received = true;
					Invoke(mb, methods.none, null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		static bool Accepts(Type parameterType, object value)
		{
			if (value == null)
			{
				return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
			}
			return parameterType.IsInstanceOfType(value);
		}

		internal static void SendLevelLoaded(MonoBehaviour mb, int level)
		{
			Receivers methods = Lookup(mb.GetType(), "OnLevelWasLoaded");
			if (methods.one != null && methods.oneType == typeof(int))
			{
				Invoke(mb, methods.one, new object[] { level });
			}
			else if (methods.none != null)
			{
				Invoke(mb, methods.none, null);
			}
		}
	}
}
