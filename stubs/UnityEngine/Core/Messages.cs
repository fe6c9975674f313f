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

		// Per type and name: the most derived method without a parameter and the one with one.
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Lookup(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				cache[type] = byName;
			}
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				found = new MethodInfo[2];
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Declared))
					{
						if (m.Name != name || m.IsGenericMethodDefinition)
						{
							continue;
						}
						int count = m.GetParameters().Length;
						if (count < 2 && found[count] == null)
						{
							found[count] = m;
						}
					}
				}
				byName[name] = found;
			}
			return found;
		}

		internal static MethodInfo Find(Type type, string name, int parameterCount)
		{
			return Lookup(type, name)[parameterCount];
		}

		internal static void Call(Object target, string name)
		{
			MethodInfo m = Lookup(target.GetType(), name)[0];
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
				MethodInfo[] methods = Lookup(mb.GetType(), name);
				if (hasValue && methods[1] != null && Accepts(methods[1].GetParameters()[0].ParameterType, value))
				{
					received = true;
					Invoke(mb, methods[1], new object[] { value });
				}
				else if (methods[0] != null)
				{
					received = true;
					Invoke(mb, methods[0], null);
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
			MethodInfo[] methods = Lookup(mb.GetType(), "OnLevelWasLoaded");
			if (methods[1] != null && methods[1].GetParameters()[0].ParameterType == typeof(int))
			{
				Invoke(mb, methods[1], new object[] { level });
			}
			else if (methods[0] != null)
			{
				Invoke(mb, methods[0], null);
			}
		}
	}
}
