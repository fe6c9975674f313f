// Stand-in for the Unity engine: the player loop (frames, fixed steps, the script messages in the
// engine's order), object lifetimes, activation and scene loading.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	internal static class Engine
	{
		// Above zero while a prefab asset is being built: new objects are assets.
		internal static int assetMode;

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		internal static readonly List<WWW> downloads = new List<WWW>();

		// Clocks: game time is scaled by timeScale, unscaled time is not; both advance per frame.
		internal static double time;
		internal static double fixedTime;
		internal static double unscaledTime;
		internal static double levelLoadTime;
		static double fixedAccumulator;
		internal static float deltaTime;
		internal static float unscaledDeltaTime;
		internal static float fixedDeltaTime = 0.02f;
		internal static float timeScale = 1f;
		internal static int frameCount;
		internal static bool inFixedStep;
		internal static Stopwatch clock = Stopwatch.StartNew();
		// Counts the phases of the loop; a coroutine resumes in a later phase than the one it yielded in.
		internal static int phase;
		static bool inFrame;

		// The time a script sees now: the fixed clock inside a fixed step.
		internal static double Now
		{
			get { return inFixedStep ? fixedTime : time; }
		}

		// For the other parts of the stand-in: animation after Update.
		internal static event Action UpdateHook;

		internal static void RegisterGameObject(GameObject go)
		{
			if (!go.isAsset)
			{
				gameObjects.Add(go);
			}
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !go.isAsset)
			{
				behaviours.Add(mb);
			}
			return c;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: '" + type.Name + "' is not a component that can be added.");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return ReplaceTransform(go, type);
			}
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in required.types)
				{
					if (t != null && !t.IsAbstract && go.GetComponent(t) == null)
					{
						AddComponent(go, t);
					}
				}
			}
			Component c = CreateComponent(go, type);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !go.isAsset && go.activeInHierarchy)
			{
				Awaken(mb);
			}
			return c;
		}

		// AddComponent<RectTransform> turns the plain Transform into a RectTransform in place.
		static Component ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.transformComponent;
			if (type.IsInstanceOfType(old))
			{
				return old;
			}
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.owner = go;
			t.localPositionValue = old.localPositionValue;
			t.localRotationValue = old.localRotationValue;
			t.localScaleValue = old.localScaleValue;
			t.parentTransform = old.parentTransform;
			if ((object)old.parentTransform != null)
			{
				List<Transform> siblings = old.parentTransform.children;
				siblings[siblings.IndexOf(old)] = t;
			}
			foreach (Transform child in old.children)
			{
				child.parentTransform = t;
				t.children.Add(child);
			}
			old.children.Clear();
			old.destroyed = true;
			go.components[0] = t;
			go.transformComponent = t;
			return t;
		}

		static void Awaken(MonoBehaviour mb)
		{
			mb.awoken = true;
			Messages.Call(mb, "Awake");
			if (mb.enabledFlag && !mb.destroyed && mb.owner.activeInHierarchy)
			{
				Enable(mb);
			}
		}

		static void Enable(MonoBehaviour mb)
		{
			Messages.Call(mb, "OnEnable");
			if (!mb.started && !mb.queuedForStart)
			{
				mb.queuedForStart = true;
				startQueue.Add(mb);
			}
		}

		internal static void AwakeScriptableObject(ScriptableObject so)
		{
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.enabledFlag == value)
			{
				return;
			}
			b.enabledFlag = value;
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null || !mb.awoken || mb.destroyed || mb.owner.isAsset || !mb.owner.activeInHierarchy)
			{
				return;
			}
			if (value)
			{
				Enable(mb);
			}
			else
			{
				Messages.Call(mb, "OnDisable");
			}
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeFlag == value)
			{
				return;
			}
			bool wasActive = go.activeInHierarchy;
			go.activeFlag = value;
			ActiveChanged(go, wasActive);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (go.isAsset || go.destroyed)
			{
				return;
			}
			bool nowActive = go.activeInHierarchy;
			if (nowActive && !wasActive)
			{
				ActivateSubtree(go);
			}
			else if (wasActive && !nowActive)
			{
				DeactivateSubtree(go, true);
			}
		}

		// The first activation of a script runs Awake; then OnEnable for the enabled ones.
		internal static void ActivateSubtree(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (!mb.awoken)
				{
					Awaken(mb);
				}
				else if (mb.enabledFlag)
				{
					Enable(mb);
				}
			}
			foreach (Transform child in go.transformComponent.children.ToArray())
			{
				ActivateSubtree(child.owner);
			}
		}

		// OnDisable for the enabled scripts; every coroutine of the subtree stops.
		static void DeactivateSubtree(GameObject go, bool root)
		{
			if (!root && !go.activeFlag)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.destroyed)
				{
					continue;
				}
				if (mb.awoken && mb.enabledFlag)
				{
					Messages.Call(mb, "OnDisable");
				}
				Scheduler.StopAll(mb);
			}
			foreach (Transform child in go.transformComponent.children.ToArray())
			{
				DeactivateSubtree(child.owner, false);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (Object.IsAlive(obj))
			{
				pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Now + delay));
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				if (go.isAsset)
				{
					Debug.LogError("Destroying assets is not permitted to avoid data loss.");
					return;
				}
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.owner.name + "'.");
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null)
				{
					if (mb.awoken && mb.enabledFlag && mb.owner.activeInHierarchy)
					{
						Messages.Call(mb, "OnDisable");
					}
					if (mb.awoken)
					{
						Messages.Call(mb, "OnDestroy");
					}
					Scheduler.StopAll(mb);
				}
				c.destroyed = true;
				c.owner.components.Remove(c);
				return;
			}
			if (obj is ScriptableObject)
			{
				Messages.Call(obj, "OnDisable");
				Messages.Call(obj, "OnDestroy");
			}
			obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.activeInHierarchy)
			{
				DeactivateSubtree(go, true);
			}
			SendDestroy(go);
			Transform t = go.transformComponent;
			if ((object)t.parentTransform != null)
			{
				t.parentTransform.children.Remove(t);
				t.parentTransform = null;
			}
			MarkDestroyed(go);
		}

		static void SendDestroy(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb.awoken && !mb.destroyed)
				{
					Messages.Call(mb, "OnDestroy");
				}
			}
			foreach (Transform child in go.transformComponent.children.ToArray())
			{
				SendDestroy(child.owner);
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null)
				{
					Scheduler.StopAll(mb);
				}
			}
			foreach (Transform child in go.transformComponent.children)
			{
				MarkDestroyed(child.owner);
			}
		}

		// Destroy requests that are due, including the ones made while processing them.
		static void ProcessDestroys()
		{
			for (int pass = 0; pass < 10 && pendingDestroys.Count > 0; pass++)
			{
				List<Object> due = new List<Object>();
				pendingDestroys.RemoveAll(delegate(KeyValuePair<Object, double> p)
				{
					if (p.Value <= time + 1e-6)
					{
						due.Add(p.Key);
						return true;
					}
					return false;
				});
				if (due.Count == 0)
				{
					break;
				}
				foreach (Object o in due)
				{
					DestroyNow(o);
				}
			}
		}

		internal static void RegisterScene(string sceneName, Action build)
		{
			if (!scenes.ContainsKey(sceneName))
			{
				sceneOrder.Add(sceneName);
			}
			scenes[sceneName] = build;
		}

		internal static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!scenes.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		// Everything not kept across loads goes, the scene builds its objects, then OnLevelWasLoaded.
		internal static void LoadScene(string sceneName)
		{
			Action build;
			if (!scenes.TryGetValue(sceneName, out build))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.destroyed && (object)go.transformComponent.parentTransform == null && !go.dontDestroyOnLoad
					&& (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave)
				{
					DestroyGameObject(go);
				}
			}
			levelLoadTime = time;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			int level = sceneOrder.FindIndex(delegate(string s) { return string.Equals(s, sceneName, StringComparison.OrdinalIgnoreCase); });
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.destroyed && mb.awoken && mb.owner.activeInHierarchy)
				{
					Messages.SendLevelLoaded(mb, level);
				}
			}
		}

		static void ProcessSceneLoads()
		{
			// Every queued async load finishes in full at the start of the next frame, whatever
			// the scene holds, while Unity loads in the background and may take several frames.
			while (pendingLoads.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadScene(load.Key);
				load.Value.done = true;
			}
		}

		internal static void Frame()
		{
			if (inFrame)
			{
				return;
			}
			inFrame = true;
			try
			{
				ProcessSceneLoads();
				frameCount++;
				unscaledDeltaTime = EngineHost.FrameTime;
				// The frame time is used uncapped, so a long FrameTime runs as many fixed steps as
				// it covers, unlike Unity, which clamps each frame's delta to
				// Time.maximumDeltaTime (a third of a second by default).
				deltaTime = unscaledDeltaTime * timeScale;
				time += deltaTime;
				unscaledTime += unscaledDeltaTime;

				fixedAccumulator += deltaTime;
				while (fixedAccumulator >= fixedDeltaTime - 1e-7)
				{
					fixedAccumulator -= fixedDeltaTime;
					fixedTime += fixedDeltaTime;
					phase++;
					inFixedStep = true;
					try
					{
						RunStarts();
						CallAll("FixedUpdate");
						Scheduler.Resume(Scheduler.Wait.FixedUpdate);
					}
					finally
					{
						inFixedStep = false;
					}
				}

				phase++;
				RunStarts();
				CallAll("Update");
				foreach (WWW download in downloads.ToArray())
				{
					if (download.Advance())
					{
						downloads.Remove(download);
					}
				}
				Scheduler.ResumeUpdate();
				Scheduler.RunInvokes();
				if (UpdateHook != null)
				{
					UpdateHook();
				}

				phase++;
				CallAll("LateUpdate");

				phase++;
				Scheduler.Resume(Scheduler.Wait.EndOfFrame);
				ProcessDestroys();
				gameObjects.RemoveAll(delegate(GameObject go) { return go.destroyed; });
				behaviours.RemoveAll(delegate(MonoBehaviour mb) { return mb.destroyed; });
				Scheduler.Compact();
			}
			finally
			{
				inFrame = false;
			}
		}

		// Start runs once, before the script's first FixedUpdate or Update.
		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				MonoBehaviour[] batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.queuedForStart = false;
					if (mb.destroyed || mb.started || !mb.enabledFlag || !mb.owner.activeInHierarchy)
					{
						continue;
					}
					mb.started = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && !mb.destroyed && mb.enabledFlag && mb.owner.activeInHierarchy)
				{
					Messages.Call(mb, message);
				}
			}
		}

		internal static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.destroyed && (object)go.transformComponent.parentTransform == null)
				{
					DestroyGameObject(go);
				}
			}
			gameObjects.Clear();
			behaviours.Clear();
			startQueue.Clear();
			pendingDestroys.Clear();
			pendingLoads.Clear();
			downloads.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			Scheduler.Clear();
			Assets.Clear();
			time = 0;
			fixedTime = 0;
			unscaledTime = 0;
			levelLoadTime = 0;
			fixedAccumulator = 0;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
			clock = Stopwatch.StartNew();
		}
	}
}
