// Stand-in for the Unity engine: Instantiate. A GameObject is copied with its children and the
// fields of every component, as the engine's serializer copies them: a script's public and
// [SerializeField] fields (strings never null, arrays and lists and [Serializable] objects copied
// deeply, down to 7 levels); the engine's own components copy all their fields but
// [NonSerialized] ones and delegates. References to objects inside the copied hierarchy point at
// their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal sealed class Cloner
	{
		/// <summary>
		/// Unity's serializer stops at 10 levels of nested serializable objects, so this stub
		/// copies fewer levels than Unity does.
		/// </summary>
		const int MaxDepth = 7;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Assembly engineAssembly = typeof(Object).Assembly;
		// The core types whose state the cloner copies itself.
		static readonly HashSet<Type> coreTypes = new HashSet<Type>
		{
			typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
			typeof(Transform), typeof(RectTransform), typeof(GameObject)
		};
		static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

		readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
		readonly Dictionary<object, object> copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (!Object.IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Cloner cloner = new Cloner();
			GameObject go = original as GameObject;
			Component component = original as Component;
			if ((object)component != null)
			{
				go = component.owner;
			}
			if ((object)go != null)
			{
				List<Component> pairs = new List<Component>();
				GameObject root = cloner.CopyHierarchy(go, pairs);
				root.objectName = go.name + "(Clone)";
				for (int i = 0; i < pairs.Count; i += 2)
				{
					cloner.CopyComponent(pairs[i], pairs[i + 1]);
				}
				if (place)
				{
					root.transformComponent.localPositionValue = position;
					root.transformComponent.localRotationValue = rotation;
				}
				if (!root.isAsset)
				{
					Engine.ActivateSubtree(root);
				}
				return cloner.map[original];
			}
			ScriptableObject so = original as ScriptableObject;
			if ((object)so != null)
			{
				ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				copy.objectName = so.name + "(Clone)";
				cloner.map[so] = copy;
				cloner.CopyFields(so, copy, so.GetType(), 0);
				Engine.AwakeScriptableObject(copy);
				return copy;
			}
			Object other = original.CloneMemberwise();
			other.objectName = original.name + "(Clone)";
			return other;
		}

		// Makes the objects and components (no messages yet); pairs holds original, copy, ...
		GameObject CopyHierarchy(GameObject original, List<Component> pairs)
		{
			GameObject copy = new GameObject(original.name, original.transformComponent.GetType());
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.activeFlag = original.activeFlag;
			this.map[original] = copy;
			foreach (Component c in original.components)
			{
				if (c.destroyed)
				{
					continue;
				}
				Component cc = c is Transform ? copy.transformComponent : Engine.CreateComponent(copy, c.GetType());
				this.map[c] = cc;
				pairs.Add(c);
				pairs.Add(cc);
			}
			foreach (Transform child in original.transformComponent.children)
			{
				GameObject childCopy = this.CopyHierarchy(child.owner, pairs);
				childCopy.transformComponent.parentTransform = copy.transformComponent;
				copy.transformComponent.children.Add(childCopy.transformComponent);
			}
			return copy;
		}

		void CopyComponent(Component original, Component copy)
		{
			Transform t = original as Transform;
			if ((object)t != null)
			{
				Transform tc = (Transform)copy;
				tc.localPositionValue = t.localPositionValue;
				tc.localRotationValue = t.localRotationValue;
				tc.localScaleValue = t.localScaleValue;
				RectTransform rt = t as RectTransform;
				if ((object)rt != null)
				{
					((RectTransform)tc).sizeDeltaValue = rt.sizeDeltaValue;
				}
				return;
			}
			Behaviour b = original as Behaviour;
			if ((object)b != null)
			{
				((Behaviour)copy).enabledFlag = b.enabledFlag;
			}
			this.CopyFields(original, copy, original.GetType(), 0);
		}

		// The fields of each class from the most derived down to the core types.
		void CopyFields(object source, object target, Type type, int depth)
		{
			for (Type t = type; t != null && t != typeof(object) && !coreTypes.Contains(t); t = t.BaseType)
			{
				bool engineType = t.Assembly == engineAssembly;
				foreach (FieldInfo f in FieldsOf(t))
				{
					object value = f.GetValue(source);
					f.SetValue(target, engineType ? this.EngineCopy(value) : this.SerializedCopy(value, f.FieldType, depth));
				}
			}
		}

		static FieldInfo[] FieldsOf(Type t)
		{
			FieldInfo[] fields;
			if (!copiedFields.TryGetValue(t, out fields))
			{
				bool engineType = t.Assembly == engineAssembly;
				List<FieldInfo> list = new List<FieldInfo>();
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (engineType ? !HoldsDelegates(f.FieldType) : IsSerialized(f))
					{
						list.Add(f);
					}
				}
				fields = list.ToArray();
				copiedFields[t] = fields;
			}
			return fields;
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true);
		}

		static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract)
			{
				return false;
			}
			if (t.Assembly == engineAssembly)
			{
				return true;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		static bool HoldsDelegates(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return HoldsDelegates(t.GetElementType());
			}
			if (t.IsGenericType)
			{
				foreach (Type a in t.GetGenericArguments())
				{
					if (HoldsDelegates(a))
					{
						return true;
					}
				}
			}
			return false;
		}

		Object Remap(Object o)
		{
			Object copy;
			if ((object)o != null && this.map.TryGetValue(o, out copy))
			{
				return copy;
			}
			return o;
		}

		// A script field's value by the serializer's rules.
		object SerializedCopy(object value, Type declared, int depth)
		{
			if (declared.IsPrimitive || declared.IsEnum)
			{
				return value;
			}
			if (declared == typeof(string))
			{
				return value ?? string.Empty;
			}
			if (typeof(Object).IsAssignableFrom(declared))
			{
				return this.Remap((Object)value);
			}
			if (declared.IsArray)
			{
				Type element = declared.GetElementType();
				Array source = (Array)value;
				Array array = Array.CreateInstance(element, source == null ? 0 : source.Length);
				for (int i = 0; i < array.Length; i++)
				{
					array.SetValue(this.SerializedCopy(source.GetValue(i), element, depth), i);
				}
				return array;
			}
			if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = declared.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(declared);
				if (value != null)
				{
					foreach (object item in (IList)value)
					{
						list.Add(this.SerializedCopy(item, element, depth));
					}
				}
				return list;
			}
			if (declared.Assembly == engineAssembly)
			{
				return value == null ? New(declared) : this.EngineCopy(value);
			}
			if (depth >= MaxDepth)
			{
				return declared.IsValueType ? Activator.CreateInstance(declared) : null;
			}
			// The runtime type of the value is copied, so a subclass instance in a field declared
			// as its base class keeps its subclass and extra fields, unlike Unity's plain
			// serialization, which copies by the declared type and drops them.
			Type type = value == null ? declared : value.GetType();
			object copy = New(type);
			if (value != null)
			{
				this.CopyFields(value, copy, type, depth + 1);
			}
			return copy;
		}

		// A field of the engine's own classes: everything is copied, shared objects once.
		object EngineCopy(object value)
		{
			if (value == null)
			{
				return null;
			}
			Object o = value as Object;
			if ((object)o != null)
			{
				return this.Remap(o);
			}
			Type t = value.GetType();
			if (t.IsValueType || t == typeof(string) || value is Delegate)
			{
				return value;
			}
			object copy;
			if (this.copies.TryGetValue(value, out copy))
			{
				return copy;
			}
			if (t.IsArray)
			{
				Array source = (Array)value;
				Array array = (Array)source.Clone();
				this.copies[value] = array;
				if (!t.GetElementType().IsPrimitive)
				{
					for (int i = 0; i < array.Length; i++)
					{
						array.SetValue(this.EngineCopy(source.GetValue(i)), i);
					}
				}
				return array;
			}
			if (value is IDictionary && t.IsGenericType)
			{
				IDictionary dictionary = (IDictionary)New(t);
				this.copies[value] = dictionary;
				foreach (DictionaryEntry e in (IDictionary)value)
				{
					dictionary[e.Key] = this.EngineCopy(e.Value);
				}
				return dictionary;
			}
			if (value is IList && t.IsGenericType)
			{
				IList list = (IList)New(t);
				this.copies[value] = list;
				foreach (object item in (IList)value)
				{
					list.Add(this.EngineCopy(item));
				}
				return list;
			}
			if (t.Assembly != engineAssembly)
			{
				return value;
			}
			copy = New(t);
			this.copies[value] = copy;
			this.CopyFields(value, copy, t, 0);
			return copy;
		}

		// Also used by JsonUtility: a value type's default, else the parameterless constructor of any
		// visibility, else an uninitialized object.
		internal static object New(Type t)
		{
			if (t.IsValueType)
			{
				return Activator.CreateInstance(t);
			}
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
			{
				return ctor.Invoke(null);
			}
			object o = RuntimeHelpers.GetUninitializedObject(t);
			Object engineObject = o as Object;
			if ((object)engineObject != null)
			{
				engineObject.AssignInstanceId();
			}
			return o;
		}
	}
}
