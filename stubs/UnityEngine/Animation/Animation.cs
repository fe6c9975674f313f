// Stand-in for the Unity engine: legacy Animation as a clock. Each component holds a table of clips
// (name, length, wrap mode, events); playing a state advances its time by Time.deltaTime each frame,
// a non-looping state stops at its end, queued states start when their turn comes, and animation
// events are sent to the GameObject as their times pass. No pose is computed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public string stringParameter { get; set; } = "";
		public Object objectReferenceParameter { get; set; }
		public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.RequireReceiver;
		internal AnimationEvent Copy() { return (AnimationEvent)this.MemberwiseClone(); }
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> events = new List<AnimationEvent>();
		// Clip data is absent, so the host states the length in place of the clip's curves.
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		// Stores a copy, kept in time order, as the engine does; the clip asset is shared by every user.
		public void AddEvent(AnimationEvent evt)
		{
			int i = 0;
			while (i < this.events.Count && this.events[i].time <= evt.time) { i++; }
			this.events.Insert(i, evt.Copy());
		}
		internal AnimationEvent[] Events() { return this.events.ToArray(); }
		internal AnimationClip Renamed(string newName)
		{
			AnimationClip c = new AnimationClip { name = newName, length = this.length, wrapMode = this.wrapMode };
			c.events.AddRange(this.events);
			return c;
		}
	}

	public sealed class AnimationState
	{
		internal readonly AnimationState queuedFrom;
		internal bool playing, pending, fresh, crossFadeOnStart, stopAtZero;
		internal float fadeLength, targetWeight, fadeRate;
		internal QueueMode queueMode;
		internal PlayMode playMode;
		internal float t;
		internal AnimationState(AnimationClip clip, string name, AnimationState queuedFrom)
		{
			this.clip = clip;
			this.name = name;
			this.queuedFrom = queuedFrom;
			this.layer = queuedFrom != null ? queuedFrom.layer : 0;
		}
		public AnimationClip clip { get; private set; }
		public string name { get; private set; }
		public int layer { get; set; }
		public float weight { get; internal set; }
		public float length { get { return this.clip.length; } }
		// Setting the time jumps there without sending the events in between.
		public float time { get { return this.t; } set { this.t = value; this.fresh = true; } }
		public float normalizedTime
		{
			get { return this.clip.length > 0f ? this.t / this.clip.length : 0f; }
			set { this.time = value * this.clip.length; }
		}
		internal string BaseName { get { return this.queuedFrom != null ? this.queuedFrom.name : this.name; } }
		internal bool Loops { get { return this.clip.wrapMode == WrapMode.Loop || this.clip.wrapMode == WrapMode.PingPong; } }
		internal void Start() { this.playing = true; this.pending = false; this.stopAtZero = false; this.fresh = true; }
		internal void Stop() { this.playing = false; this.stopAtZero = false; this.fadeRate = 0f; this.t = 0f; this.fresh = true; }
		internal void FadeTo(float target, float length, bool stop)
		{
			this.targetWeight = target;
			this.stopAtZero = stop && target <= 0f;
			this.fadeRate = length > 0f ? 1f / length : 0f;
			if (length <= 0f) { this.weight = target; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		// Serialized, as the engine keeps them: the default clip and the clip table.
		[SerializeField] AnimationClip m_Animation;
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		// Runtime states, made from the clip table on first use (a copy of the component makes its own).
		[NonSerialized] List<AnimationState> states;
		[NonSerialized] List<AnimationState> queued;

		public AnimationCullingType cullingType { get; set; }

		public AnimationClip clip
		{
			get { return this.m_Animation; }
			set { this.m_Animation = value; if (value != null && this.Find(value.name) == null) { this.AddClip(value, value.name); } }
		}

		List<AnimationState> States
		{
			get
			{
				if (this.states == null)
				{
					this.states = new List<AnimationState>();
					this.queued = new List<AnimationState>();
					foreach (AnimationClip c in this.m_Animations)
					{
						if (c != null) { this.states.Add(new AnimationState(c, c.name, null)); }
					}
					if (this.m_Animation != null && this.Find(this.m_Animation.name) == null) { this.states.Add(new AnimationState(this.m_Animation, this.m_Animation.name, null)); }
				}
				return this.states;
			}
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in this.States) { if (s.name == name) { return s; } }
			return null;
		}

		// The state of that name; a clip that no asset provides is a state of length 0 that is not playing.
		public AnimationState this[string name] { get { return this.Find(name) ?? new AnimationState(new AnimationClip { name = name }, name, null); } }

		public IEnumerator GetEnumerator() { return this.States.ToArray().GetEnumerator(); }

		public void AddClip(AnimationClip clip, string newName)
		{
			this.RemoveClip(newName);
			AnimationClip c = clip.name == newName ? clip : clip.Renamed(newName);
			List<AnimationClip> table = new List<AnimationClip>(this.m_Animations) { c };
			this.m_Animations = table.ToArray();
			this.States.Add(new AnimationState(c, newName, null));
		}

		public void RemoveClip(string clipName)
		{
			this.States.RemoveAll(s => s.name == clipName);
			this.queued.RemoveAll(s => s.BaseName == clipName);
			this.m_Animations = Array.FindAll(this.m_Animations, c => c == null || c.name != clipName);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in this.States) { if (s.playing) { return true; } }
				foreach (AnimationState s in this.queued) { if (s.playing) { return true; } }
				return false;
			}
		}

		// True while the state, or a queued copy of it, plays.
		public bool IsPlaying(string name)
		{
			foreach (AnimationState s in this.States) { if (s.playing && s.name == name) { return true; } }
			foreach (AnimationState s in this.queued) { if (s.playing && s.BaseName == name) { return true; } }
			return false;
		}

		public bool Play() { return this.Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return this.m_Animation != null && this.Play(this.m_Animation.name, mode); }
		public bool Play(string animation) { return this.Play(animation, PlayMode.StopSameLayer); }

		// Starts the state at once; one that is already playing keeps its time.
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this.Find(animation);
			if (s == null) { return false; }
			this.StartState(s, mode, 0f, false);
			return true;
		}

		public void CrossFade(string animation) { this.CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { this.CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState s = this.Find(animation);
			if (s != null) { this.StartState(s, mode, fadeLength, true); }
		}

		// Moves one state's weight; the others are left alone.
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState s = this.Find(animation);
			if (s == null) { return; }
			if (!s.playing) { s.Start(); }
			s.FadeTo(targetWeight, fadeLength, false);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue) { return this.Queue(animation, queue, PlayMode.StopSameLayer, 0f, false); }
		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode) { return this.Queue(animation, queue, mode, 0f, false); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return this.Queue(animation, queue, PlayMode.StopSameLayer, fadeLength, true); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return this.Queue(animation, queue, mode, fadeLength, true); }

		// Queueing plays a copy of the state, so that a clip can follow (or restart over) itself.
		AnimationState Queue(string animation, QueueMode queue, PlayMode mode, float fadeLength, bool crossFade)
		{
			AnimationState s = this.Find(animation);
			if (s == null) { return null; }
			AnimationState q = new AnimationState(s.clip, s.name + " - Queued Clone", s);
			q.queueMode = queue;
			q.playMode = mode;
			q.fadeLength = fadeLength;
			q.crossFadeOnStart = crossFade;
			q.pending = true;
			this.queued.Add(q);
			if (queue == QueueMode.PlayNow) { this.StartState(q, mode, fadeLength, crossFade); }
			return q;
		}

		public void Stop()
		{
			foreach (AnimationState s in this.States) { s.Stop(); }
			this.queued.Clear();
		}

		public void Stop(string name)
		{
			AnimationState s = this.Find(name);
			if (s != null) { s.Stop(); }
			this.queued.RemoveAll(q => q.playing && q.BaseName == name);
		}

		public void Sample() { }
		public void SyncLayer(int layer) { }

		bool Affects(AnimationState other, AnimationState started, PlayMode mode)
		{
			return other != started && (mode == PlayMode.StopAll || other.layer == started.layer);
		}

		void StartState(AnimationState s, PlayMode mode, float fadeLength, bool crossFade)
		{
			bool wasPlaying = s.playing;
			if (!crossFade || fadeLength <= 0f)
			{
				foreach (AnimationState o in this.States) { if (o.playing && this.Affects(o, s, mode)) { o.Stop(); } }
				this.queued.RemoveAll(o => !o.pending && this.Affects(o, s, mode));
				s.FadeTo(1f, 0f, false);
			}
			else
			{
				foreach (AnimationState o in this.States) { if (o.playing && this.Affects(o, s, mode)) { o.FadeTo(0f, fadeLength, true); } }
				foreach (AnimationState o in this.queued) { if (o.playing && this.Affects(o, s, mode)) { o.FadeTo(0f, fadeLength, true); } }
				if (!wasPlaying) { s.weight = 0f; }
				s.FadeTo(1f, fadeLength, false);
			}
			if (!wasPlaying) { s.Start(); }
			else { s.stopAtZero = false; }
		}

		// A pending queued state waits until nothing else plays on its layer (or at all, with StopAll).
		bool Blocked(AnimationState q)
		{
			if (q.queueMode == QueueMode.PlayNow) { return false; }
			foreach (AnimationState o in this.States) { if (o.playing && this.Affects(o, q, q.playMode)) { return true; } }
			foreach (AnimationState o in this.queued) { if (o.playing && this.Affects(o, q, q.playMode)) { return true; } }
			return false;
		}

		// The engine samples animation after the Update pass and its coroutines, before LateUpdate.
		static Animation() { Engine.UpdateHook += UpdateAll; }

		static void UpdateAll()
		{
			List<Animation> live = new List<Animation>();
			foreach (GameObject go in Engine.gameObjects)
			{
				if (go.destroyed || !go.activeInHierarchy) { continue; }
				foreach (Component c in go.components)
				{
					Animation a = c as Animation;
					if ((object)a != null && !a.destroyed && a.enabledFlag) { live.Add(a); }
				}
			}
			foreach (Animation a in live)
			{
				if (!a.destroyed && a.enabledFlag && a.gameObject.activeInHierarchy) { a.Step(); }
			}
		}

		void Step()
		{
			float dt = Time.deltaTime;
			List<AnimationState> all = new List<AnimationState>(this.States);
			all.AddRange(this.queued);
			foreach (AnimationState s in all)
			{
				if (s.playing) { this.Advance(s, dt); }
			}
			this.queued.RemoveAll(q => !q.playing && !q.pending);
			foreach (AnimationState q in this.queued.ToArray())
			{
				if (q.pending && !this.Blocked(q)) { this.StartState(q, q.playMode, q.fadeLength, q.crossFadeOnStart); }
			}
		}

		void Advance(AnimationState s, float dt)
		{
			if (s.fadeRate > 0f)
			{
				s.weight = Mathf.MoveTowards(s.weight, s.targetWeight, s.fadeRate * dt);
				if (s.weight == s.targetWeight)
				{
					s.fadeRate = 0f;
					if (s.stopAtZero) { s.Stop(); return; }
				}
			}
			float from = s.t, to = from + dt, len = s.length;
			bool inclusive = s.fresh;
			s.fresh = false;
			s.t = to;
			if (s.Loops && len > 0f)
			{
				for (float start = Mathf.Floor(from / len) * len; start <= to; start += len)
				{
					this.Fire(s, from - start, to - start, inclusive && start <= from);
				}
			}
			else
			{
				this.Fire(s, from, Mathf.Min(to, len), inclusive);
				if (to >= len && s.clip.wrapMode != WrapMode.ClampForever) { s.Stop(); }
			}
		}

		// Sends the events whose times lie in (from, to], or [from, to] on a state's first step.
		void Fire(AnimationState s, float from, float to, bool inclusive)
		{
			foreach (AnimationEvent e in s.clip.Events())
			{
				if ((e.time > from || (inclusive && e.time == from)) && e.time <= to) { this.Send(e); }
			}
		}

		// The engine passes the parameter that the receiving method takes.
		void Send(AnimationEvent e)
		{
			object arg = null;
			foreach (MonoBehaviour mb in this.gameObject.GetComponents<MonoBehaviour>())
			{
				Type pt = Messages.ParameterType(mb.GetType(), e.functionName);
				if (pt == null) { continue; }
				if (pt == typeof(float)) { arg = e.floatParameter; }
				else if (pt == typeof(int)) { arg = e.intParameter; }
				else if (pt == typeof(string)) { arg = e.stringParameter; }
				else if (pt == typeof(AnimationEvent)) { arg = e; }
				else { arg = e.objectReferenceParameter; }
				break;
			}
			this.gameObject.SendMessage(e.functionName, arg, e.messageOptions);
		}
	}

	// Mecanim animator (inert).
	public sealed class Animator : Behaviour
	{
		public void Play(string stateName, int layer, float normalizedTime) { }
		public void Stop() { }
	}
}
