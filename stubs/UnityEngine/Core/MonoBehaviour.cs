// Stand-in for the Unity engine: MonoBehaviour (scripts: coroutines, Invoke) and the objects a
// coroutine can yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool queuedForStart;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Scheduler.Start(this, routine);
		}

		// A coroutine started by its method's name can be stopped by that name.
		public Coroutine StartCoroutine(string methodName)
		{
			Coroutine c = Scheduler.Start(this, (IEnumerator)Messages.Find(this.GetType(), methodName).Invoke(this, null));
			if (c != null)
			{
				c.methodName = methodName;
			}
			return c;
		}

		// Only coroutines started by name are stopped by name, as in the engine.
		public void StopCoroutine(string methodName)
		{
			Scheduler.Stop(this, delegate(Coroutine c) { return c.methodName == methodName; });
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Scheduler.Stop(this, delegate(Coroutine c) { return c.routine == routine; });
		}

		public void StopCoroutine(Coroutine routine)
		{
			Scheduler.Stop(routine);
		}

		public void StopAllCoroutines()
		{
			Scheduler.StopAll(this);
		}

		public void Invoke(string methodName, float time)
		{
			Scheduler.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Scheduler.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke(string methodName)
		{
			Scheduler.CancelInvoke(this, methodName);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool finished;
		internal Scheduler.Wait wait;
		internal int waitPhase;
		internal double waitUntil;
		internal object waitObject;
		internal List<Coroutine> waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return this.keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float waitUntil;

		public WaitForSecondsRealtime(float time)
		{
			this.waitUntil = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < this.waitUntil; }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;

		public bool isDone
		{
			get { return this.done; }
		}

		public float progress
		{
			// Progress jumps straight from 0 to 1 in this stub, unlike Unity, which reports values
			// in between while the operation runs.
			get { return this.done ? 1f : 0f; }
		}
	}
}
