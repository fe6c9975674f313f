// Stand-in for the Unity engine: GameObject, a named, tagged, layered holder of components in
// the Transform hierarchy, active or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool activeFlag = true;
		// An asset (a registered prefab) gets no messages and is never updated nor destroyed by a scene load.
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, typeof(Transform))
		{
		}

		public GameObject(string name, params Type[] components) : this(name, typeof(Transform))
		{
			foreach (Type t in components)
			{
				this.AddComponent(t);
			}
		}

		// Used by the cloner, which may need a RectTransform from the start.
		internal GameObject(string name, Type transformType)
		{
			this.objectName = name;
			this.isAsset = Engine.assetMode > 0;
			Transform t = (Transform)Activator.CreateInstance(transformType, true);
			t.owner = this;
			this.transformComponent = t;
			this.components.Add(t);
			Engine.RegisterGameObject(this);
		}

		public Transform transform
		{
			get { return this.transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer { get; set; }

		public string tag
		{
			get { return this.tagValue; }
			// Any string is accepted as a tag here, unlike Unity, which throws for a tag not
			// defined in the tag manager.
			set { this.tagValue = value; }
		}

		public bool CompareTag(string tag)
		{
			return this.tagValue == tag;
		}

		public bool activeSelf
		{
			get { return this.activeFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = this.transformComponent; (object)t != null; t = t.parentTransform)
				{
					if (!t.owner.activeFlag)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			Engine.SetActive(this, value);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		/// <summary>
		/// A T that is neither a component nor an interface gives default(T) in this stub, unlike
		/// Unity, which throws an ArgumentException.
		/// </summary>
		public T GetComponent<T>()
		{
			foreach (Component c in this.components)
			{
				if (c is T && !c.destroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in this.components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in this.components)
			{
				if (c is T && !c.destroyed)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			this.CollectInChildren(type, false, found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			this.CollectInChildren(typeof(T), includeInactive, found);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (T)(object)found[i];
			}
			return result;
		}

		// Self first, then the children depth-first; inactive objects only when asked.
		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !this.activeInHierarchy)
			{
				return;
			}
			this.CollectSubtree(type, includeInactive, found);
		}

		void CollectSubtree(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !this.activeFlag)
			{
				return;
			}
			foreach (Component c in this.components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					found.Add(c);
				}
			}
			foreach (Transform child in this.transformComponent.children)
			{
				child.owner.CollectSubtree(type, includeInactive, found);
			}
		}

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messages.Send(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options);
		}
	}
}
