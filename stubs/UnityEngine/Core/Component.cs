// Stand-in for the Unity engine: Component and Behaviour, the parts a GameObject is made of.
using System;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return this.owner; }
		}

		public Transform transform
		{
			get { return this.owner.transform; }
		}

		public string tag
		{
			get { return this.owner.tag; }
			// Any string is stored as the tag here, unlike Unity, which throws for a tag not
			// defined in the tag manager.
			set { this.owner.tag = value; }
		}

		internal override string GetObjectName()
		{
			return this.owner.name;
		}

		internal override void SetObjectName(string value)
		{
			this.owner.name = value;
		}

		public bool CompareTag(string tag)
		{
			return this.owner.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return this.owner.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return this.owner.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return this.owner.GetComponents<T>();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return this.owner.GetComponentsInChildren(type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.owner.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return this.owner.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			this.owner.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			this.owner.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			this.owner.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			this.owner.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return this.enabledFlag; }
			set { Engine.SetEnabled(this, value); }
		}
	}
}
