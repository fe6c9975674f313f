// Stand-in for the Unity engine: UnityEngine.Events (runtime listener lists, invoked in the order added).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Runtime listeners are not serialized data: a copy of the owner starts with none.
		[NonSerialized] List<Delegate> calls;
		internal List<Delegate> Calls { get { return this.calls ?? (this.calls = new List<Delegate>()); } }
		// A copy, so that listeners added or removed during a call take effect from the next one.
		internal Delegate[] Snapshot() { return this.Calls.ToArray(); }
		public void RemoveAllListeners() { this.Calls.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { this.Calls.Add(call); }
		public void RemoveListener(UnityAction call) { this.Calls.Remove(call); }
		public void Invoke() { foreach (Delegate d in this.Snapshot()) { ((UnityAction)d)(); } }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { this.Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { this.Calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in this.Snapshot()) { ((UnityAction<T0>)d)(arg0); } }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { this.Calls.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { this.Calls.Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in this.Snapshot()) { ((UnityAction<T0, T1>)d)(arg0, arg1); } }
	}
}
