// Stand-in for the Unity engine: Object, the base of every engine object (identity, name,
// "fake null" after destruction, Destroy, Instantiate, DontDestroyOnLoad).
using System;
using System.Threading;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object
	{
		static int nextInstanceId;

		internal int instanceId;
		internal bool destroyed;
		internal string objectName = string.Empty;

		public Object()
		{
			this.instanceId = Interlocked.Increment(ref nextInstanceId);
		}

		// A member-wise copy with an identity of its own.
		internal Object CloneMemberwise()
		{
			Object copy = (Object)this.MemberwiseClone();
			copy.instanceId = Interlocked.Increment(ref nextInstanceId);
			return copy;
		}

		// For objects made without running a constructor.
		internal void AssignInstanceId()
		{
			this.instanceId = Interlocked.Increment(ref nextInstanceId);
		}

		public string name
		{
			get { return this.GetObjectName(); }
			set { this.SetObjectName(value); }
		}

		public HideFlags hideFlags { get; set; }

		internal virtual string GetObjectName()
		{
			return this.objectName;
		}

		internal virtual void SetObjectName(string value)
		{
			this.objectName = value;
		}

		public int GetInstanceID()
		{
			return this.instanceId;
		}

		// True for a real reference whose object has not been destroyed.
		internal static bool IsAlive(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xAlive = IsAlive(x);
			bool yAlive = IsAlive(y);
			// Two different destroyed objects compare equal here, since both count as dead. Unity
			// compares two non-null references by instance ID, so it calls them unequal.
			if (!xAlive || !yAlive)
			{
				return xAlive == yAlive;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			// The overloaded == lets a destroyed Object argument pass this test too, so
			// x.Equals(x) gives false once x is destroyed. Unity skips this early return for
			// Object arguments.
			if (o == null && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return this.instanceId;
		}

		public override string ToString()
		{
			return this.name + " (" + this.GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			Engine.ScheduleDestroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if ((object)c != null)
			{
				go = c.gameObject;
			}
			if ((object)go != null)
			{
				go.dontDestroyOnLoad = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, true, position, rotation);
		}
	}
}
