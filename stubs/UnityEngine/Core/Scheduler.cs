// Stand-in for the Unity engine: the coroutine scheduler (every kind of yield) and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scheduler
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			FixedUpdate,
			EndOfFrame,
			Child,
			Custom,
			Async
		}

		sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal MethodInfo method;
			internal double at;
			internal float repeatRate;
			internal bool done;
		}

		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			GameObject go = owner.owner;
			if (owner.destroyed || go.isAsset || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			running.Add(c);
			Step(c);
			return c;
		}

		// Runs the coroutine to its next yield and notes what it waits for.
		static void Step(Coroutine c)
		{
			if (c.finished)
			{
				return;
			}
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.finished)
			{
				return;
			}
			if (!more)
			{
				Finish(c, true);
				return;
			}
			object y = c.routine.Current;
			c.waitPhase = Engine.phase;
			c.waitObject = y;
			c.wait = Wait.NextFrame;
			if (y is WaitForSeconds)
			{
				c.wait = Wait.Seconds;
				c.waitUntil = Engine.Now + ((WaitForSeconds)y).seconds;
			}
			else if (y is WaitForFixedUpdate)
			{
				c.wait = Wait.FixedUpdate;
			}
			else if (y is WaitForEndOfFrame)
			{
				c.wait = Wait.EndOfFrame;
			}
			else if (y is AsyncOperation)
			{
				c.wait = Wait.Async;
			}
			else if (y is Coroutine)
			{
				WaitFor(c, (Coroutine)y);
			}
			else if (y is CustomYieldInstruction)
			{
				c.wait = Wait.Custom;
			}
			else if (y is IEnumerator)
			{
				Coroutine child = new Coroutine(c.owner, (IEnumerator)y);
				running.Add(child);
				Step(child);
				WaitFor(c, child);
			}
		}

		// A child that has already ended lets the parent go on at the next frame.
		static void WaitFor(Coroutine c, Coroutine child)
		{
			if (child.finished)
			{
				c.wait = Wait.NextFrame;
				return;
			}
			c.wait = Wait.Child;
			c.waitObject = child;
			if (child.waiters == null)
			{
				child.waiters = new List<Coroutine>();
			}
			child.waiters.Add(c);
		}

		// A coroutine that runs to its end wakes those waiting for it; a stopped one does not.
		static void Finish(Coroutine c, bool completed)
		{
			c.finished = true;
			c.wait = Wait.None;
			if (completed && c.waiters != null)
			{
				foreach (Coroutine waiter in c.waiters)
				{
					if (!waiter.finished && waiter.wait == Wait.Child && waiter.waitObject == (object)c)
					{
						Step(waiter);
					}
				}
			}
		}

		// Stops the owner's running coroutines that match: by enumerator, by name, or all.
		// A stopped coroutine wakes no waiter, so the list is not changed while it is walked.
		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running)
			{
				if (!c.finished && c.owner == (object)owner && match(c))
				{
					Finish(c, false);
				}
			}
		}

		internal static void Stop(Coroutine c)
		{
			if (c != null && !c.finished)
			{
				Finish(c, false);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			Stop(owner, delegate(Coroutine c) { return true; });
		}

		// Resumes the coroutines waiting for a fixed step or the end of the frame.
		internal static void Resume(Wait kind)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.wait == kind && c.waitPhase < Engine.phase)
				{
					Step(c);
				}
			}
		}

		internal static void ResumeUpdate()
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.waitPhase >= Engine.phase)
				{
					continue;
				}
				bool resume = false;
				switch (c.wait)
				{
					case Wait.NextFrame:
						resume = true;
						break;
					case Wait.Seconds:
						resume = Engine.time >= c.waitUntil - 1e-6;
						break;
					case Wait.Async:
						resume = ((AsyncOperation)c.waitObject).isDone;
						break;
					case Wait.Custom:
						try
						{
							resume = !((CustomYieldInstruction)c.waitObject).keepWaiting;
						}
						catch (Exception e)
						{
							Debug.LogException(e);
							Finish(c, true);
						}
						break;
				}
				if (resume)
				{
					Step(c);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			MethodInfo m = Messages.Find(owner.GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			Invocation inv = new Invocation();
			inv.owner = owner;
			inv.method = m;
			inv.at = Engine.Now + time;
			inv.repeatRate = repeatRate;
			invocations.Add(inv);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation inv in invocations)
			{
				if (inv.owner == (object)owner && inv.method.Name == methodName)
				{
					inv.done = true;
				}
			}
		}

		internal static void RunInvokes()
		{
			foreach (Invocation inv in invocations.ToArray())
			{
				if (inv.done || inv.owner.destroyed)
				{
					inv.done = true;
					continue;
				}
				if (inv.at > Engine.time + 1e-6)
				{
					continue;
				}
				// A negative rate gives a single call here. Unity treats only zero that way and
				// throws for a negative or tiny positive rate.
				if (inv.repeatRate > 0f)
				{
					inv.at += inv.repeatRate;
				}
				else
				{
					inv.done = true;
				}
				Messages.Invoke(inv.owner, inv.method, null);
			}
			invocations.RemoveAll(delegate(Invocation inv) { return inv.done; });
		}

		internal static void Compact()
		{
			running.RemoveAll(delegate(Coroutine c) { return c.finished; });
		}

		internal static void Clear()
		{
			foreach (Coroutine c in running)
			{
				c.finished = true;
			}
			running.Clear();
			invocations.Clear();
		}
	}
}
