// Stand-in for the Unity engine: JsonUtility, JSON with the engine serializer's field rules
// (public or [SerializeField] instance fields, [Serializable] nested types, arrays and List<T>,
// enums as numbers, engine object references as {"instanceID":id}).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		// Below this many nested objects a missing (null) object is not written out any more.
		const int MaxDepth = 10;

		static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
		static readonly object NoValue = new object();

		public static T FromJson<T>(string json)
		{
			return (T)JsonUtility.FromJson(json, typeof(T));
		}

		// A new instance made by its constructor (so field initializers stay for absent keys), then
		// filled from the JSON object.
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (type.IsAbstract || type.IsSubclassOf(typeof(Object)))
			{
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			}
			using (JsonDocument document = JsonUtility.Parse(json))
			{
				object target = Cloner.New(type);
				JsonUtility.ReadObject(document.RootElement, target, type);
				return target;
			}
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			if (objectToOverwrite == null)
			{
				throw new ArgumentNullException("objectToOverwrite");
			}
			using (JsonDocument document = JsonUtility.Parse(json))
			{
				JsonUtility.ReadObject(document.RootElement, objectToOverwrite, objectToOverwrite.GetType());
			}
		}

		public static string ToJson(object obj)
		{
			return JsonUtility.ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			JsonUtility.WriteObject(sb, obj, obj.GetType(), prettyPrint, 0, 0);
			return sb.ToString();
		}

		static JsonDocument Parse(string json)
		{
			JsonDocument document;
			try
			{
				document = JsonDocument.Parse(json);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			if (document.RootElement.ValueKind != JsonValueKind.Object)
			{
				document.Dispose();
				throw new ArgumentException("JSON must represent an object type.");
			}
			return document;
		}

		#region Which fields and types the serializer handles

		static FieldInfo[] Fields(Type type)
		{
			return JsonUtility.fieldCache.GetOrAdd(type, JsonUtility.FindFields);
		}

		// Base classes first; the engine's own object classes contribute nothing.
		static FieldInfo[] FindFields(Type type)
		{
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				bool engineObject = typeof(Object).IsAssignableFrom(t);
				if (engineObject && t.Assembly == typeof(Object).Assembly)
				{
					break;
				}
				if (t != type && !engineObject && !t.IsDefined(typeof(SerializableAttribute), false))
				{
					break;
				}
				chain.Insert(0, t);
			}
			List<FieldInfo> fields = new List<FieldInfo>();
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
					{
						continue;
					}
					if (!JsonUtility.IsSerializable(f.FieldType))
					{
						continue;
					}
					fields.Add(f);
				}
			}
			return fields.ToArray();
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsPrimitive || type == typeof(string) || type.IsEnum)
			{
				return type != typeof(IntPtr) && type != typeof(UIntPtr);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			Type element = JsonUtility.ElementType(type);
			if (element != null)
			{
				return JsonUtility.ElementType(element) == null && JsonUtility.IsSerializable(element);
			}
			return JsonUtility.IsSerializableComposite(type);
		}

		// A [Serializable] class or struct of the game or the engine (not of the runtime library).
		static bool IsSerializableComposite(Type type)
		{
			if (type.IsAbstract || type.IsInterface || type.IsPointer || type.ContainsGenericParameters)
			{
				return false;
			}
			if (typeof(Delegate).IsAssignableFrom(type) || !type.IsDefined(typeof(SerializableAttribute), false))
			{
				return false;
			}
			string assembly = type.Assembly.GetName().Name;
			return assembly != "System.Private.CoreLib" && assembly != "mscorlib" && assembly != "netstandard" && !assembly.StartsWith("System.", StringComparison.Ordinal);
		}

		// The element type of T[] or List<T>; null for anything else.
		static Type ElementType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 ? type.GetElementType() : null;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return type.GetGenericArguments()[0];
			}
			return null;
		}

		#endregion

		#region Reading

		static void ReadObject(JsonElement json, object target, Type type)
		{
			FieldInfo[] fields = JsonUtility.Fields(type);
			foreach (JsonProperty property in json.EnumerateObject())
			{
				for (int i = 0; i < fields.Length; i++)
				{
					if (fields[i].Name == property.Name)
					{
						object value = JsonUtility.ReadValue(property.Value, fields[i].FieldType, fields[i].GetValue(target));
						if (value != JsonUtility.NoValue)
						{
							fields[i].SetValue(target, value);
						}
						break;
					}
				}
			}
		}

		// NoValue when the JSON value does not fit the type: the field then keeps its value.
		static object ReadValue(JsonElement json, Type type, object current)
		{
			if (type == typeof(string))
			{
				return json.ValueKind == JsonValueKind.String ? json.GetString() : JsonUtility.NoValue;
			}
			if (type == typeof(bool))
			{
				if (json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False)
				{
					return json.GetBoolean();
				}
				return JsonUtility.NoValue;
			}
			if (type.IsPrimitive || type.IsEnum)
			{
				return JsonUtility.ReadNumber(json, type);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				// References to engine objects are not restored.
				return JsonUtility.NoValue;
			}
			Type element = JsonUtility.ElementType(type);
			if (element != null)
			{
				if (json.ValueKind != JsonValueKind.Array)
				{
					return JsonUtility.NoValue;
				}
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				foreach (JsonElement item in json.EnumerateArray())
				{
					object value = JsonUtility.ReadValue(item, element, null);
					list.Add(value == JsonUtility.NoValue ? JsonUtility.DefaultOf(element) : value);
				}
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(element, list.Count);
					list.CopyTo(array, 0);
					return array;
				}
				return list;
			}
			if (json.ValueKind != JsonValueKind.Object)
			{
				return JsonUtility.NoValue;
			}
			object target = current ?? Cloner.New(type);
			JsonUtility.ReadObject(json, target, type);
			return target;
		}

		static object DefaultOf(Type type)
		{
			if (type.IsValueType)
			{
				return Activator.CreateInstance(type);
			}
			if (type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return null;
			}
			return Cloner.New(type);
		}

		// Integers read from whole or fractional numbers; floats also from "NaN"/"Infinity" strings.
		static object ReadNumber(JsonElement json, Type type)
		{
			Type numeric = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
			double d;
			if (json.ValueKind == JsonValueKind.Number)
			{
				d = json.GetDouble();
			}
			else if (json.ValueKind == JsonValueKind.String && (numeric == typeof(float) || numeric == typeof(double)) && double.TryParse(json.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
			{
			}
			else
			{
				return JsonUtility.NoValue;
			}
			object value;
			if (numeric == typeof(float))
			{
				value = (float)d;
			}
			else if (numeric == typeof(double))
			{
				value = d;
			}
			else
			{
				long l;
				ulong ul;
				if (json.TryGetInt64(out l))
				{
					ul = unchecked((ulong)l);
				}
				else if (json.TryGetUInt64(out ul))
				{
					l = unchecked((long)ul);
				}
				else
				{
					l = (long)d;
					ul = unchecked((ulong)l);
				}
				switch (Type.GetTypeCode(numeric))
				{
					case TypeCode.SByte: value = unchecked((sbyte)l); break;
					case TypeCode.Byte: value = unchecked((byte)l); break;
					case TypeCode.Int16: value = unchecked((short)l); break;
					case TypeCode.UInt16: value = unchecked((ushort)l); break;
					case TypeCode.Char: value = unchecked((char)l); break;
					case TypeCode.Int32: value = unchecked((int)l); break;
					case TypeCode.UInt32: value = unchecked((uint)l); break;
					case TypeCode.UInt64: value = ul; break;
					default: value = l; break;
				}
			}
			return type.IsEnum ? Enum.ToObject(type, value) : value;
		}

		#endregion

		#region Writing

		static void WriteObject(StringBuilder sb, object obj, Type type, bool pretty, int level, int depth)
		{
			FieldInfo[] fields = JsonUtility.Fields(type);
			if (fields.Length == 0)
			{
				sb.Append("{}");
				return;
			}
			sb.Append('{');
			for (int i = 0; i < fields.Length; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				JsonUtility.NewLine(sb, pretty, level + 1);
				JsonUtility.WriteString(sb, fields[i].Name);
				sb.Append(pretty ? ": " : ":");
				JsonUtility.WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, level + 1, depth + 1);
			}
			JsonUtility.NewLine(sb, pretty, level);
			sb.Append('}');
		}

		static void NewLine(StringBuilder sb, bool pretty, int level)
		{
			if (pretty)
			{
				sb.Append('\n');
				sb.Append(' ', level * 4);
			}
		}

		static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int level, int depth)
		{
			if (type == typeof(string))
			{
				JsonUtility.WriteString(sb, (string)value ?? "");
			}
			else if (type == typeof(bool))
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (type == typeof(float))
			{
				JsonUtility.WriteReal(sb, ((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (type == typeof(double))
			{
				JsonUtility.WriteReal(sb, ((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (type == typeof(char))
			{
				sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
			}
			else if (type.IsPrimitive || type.IsEnum)
			{
				sb.Append(Convert.ToString(type.IsEnum ? Convert.ChangeType(value, Enum.GetUnderlyingType(type)) : value, CultureInfo.InvariantCulture));
			}
			else if (typeof(Object).IsAssignableFrom(type))
			{
				Object reference = value as Object;
				sb.Append('{');
				JsonUtility.NewLine(sb, pretty, level + 1);
				sb.Append(pretty ? "\"instanceID\": " : "\"instanceID\":");
				sb.Append((reference == (object)null ? 0 : reference.GetInstanceID()).ToString(CultureInfo.InvariantCulture));
				JsonUtility.NewLine(sb, pretty, level);
				sb.Append('}');
			}
			else if (JsonUtility.ElementType(type) != null)
			{
				Type element = JsonUtility.ElementType(type);
				IList list = value as IList;
				if (list == null || list.Count == 0)
				{
					sb.Append("[]");
					return;
				}
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
					{
						sb.Append(',');
					}
					JsonUtility.NewLine(sb, pretty, level + 1);
					JsonUtility.WriteValue(sb, list[i], element, pretty, level + 1, depth + 1);
				}
				JsonUtility.NewLine(sb, pretty, level);
				sb.Append(']');
			}
			else if (value == null)
			{
				// The serializer has no null objects: a missing one is written with its defaults.
				if (depth >= JsonUtility.MaxDepth)
				{
					sb.Append("{}");
					return;
				}
				JsonUtility.WriteObject(sb, Cloner.New(type), type, pretty, level, depth);
			}
			else
			{
				JsonUtility.WriteObject(sb, value, type, pretty, level, depth);
			}
		}

		// Whole numbers keep a ".0"; NaN and the infinities are written as strings.
		static void WriteReal(StringBuilder sb, string text)
		{
			if (text == "NaN" || text == "Infinity" || text == "-Infinity")
			{
				sb.Append('"').Append(text).Append('"');
				return;
			}
			sb.Append(text);
			if (text.IndexOf('.') < 0 && text.IndexOf('E') < 0)
			{
				sb.Append(".0");
			}
		}

		static void WriteString(StringBuilder sb, string text)
		{
			sb.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}

		#endregion
	}
}
